/*
 * Implements a set of reference-type items over a power-of-two bucket array with chained links. An
 * item's bucket is its hash code masked by the array length minus one. Add and Member walk that
 * chain looking for a link with the same hash and the same reference, and Add appends only when
 * none is found. The array never grows, so chains lengthen as items are added. The enumerator
 * visits buckets in index order and each chain from front to back.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Highscores2
{
    public class HashSet<T>:IEnumerable<T> where T:class
    {
        // ---------------------------------------- Link -------------------------------------

        class Link // aka bucket
        {
            internal int Hash;
            internal T T;
            internal Link Next;
        }

        // --------------------------------------- ValueEnumerator ----------------------------

        struct ValueEnumerator:IEnumerator<T>
        {
            readonly Link[] ar;
            int _n;
            Link _l;

            internal ValueEnumerator(Link[] a)
            {
                ar = a; _n = 0; _l = null;
            }

            public T Current { get { return _l.T; } }

            public void Dispose() { }
            object IEnumerator.Current { get { return _l.T; } }

            public bool MoveNext()
            {
                // Moves along the current chain first, then scans forward to the next non-empty
                // bucket.
                if (_l != null) _l = _l.Next;
                while (_l == null && _n < ar.Length) _l = ar[_n++];
                return _l != null;
            }

            public void Reset()
            {
                _l = null; _n = 0;
            }
        }

        // --------------------------------------- HashSet --------------------------------

        public HashSet():this(256) { }

        public HashSet(int cap)
        {
            // A power of two has one bit set, so cap & (cap - 1) is zero. 128 & 127 is 0 and
            // passes; 96 & 95 is 64 and throws.
            if (cap <= 0 || (cap & (cap - 1)) != 0)
                throw new ArgumentException("Capacity must be a power of two");
            _hashArray = new Link[cap];
        }

        public void Clear()
        {
            // Replaces the array with 256 empty buckets, whatever capacity the constructor was
            // given.
            _hashArray = new Link[256];
        }

        public bool Member(T t)
        {
            var hc = t.GetHashCode();
            // The mask keeps the index in range even for negative hash codes. With 256 buckets,
            // hash 1000 maps to bucket 232.
            var i = hc & (_hashArray.Length - 1);
            for (var l = _hashArray[i]; l != null; l = l.Next)
                if (l.Hash == hc && l.T == t) return true;
            return false;
        }

        public bool Add(T t)
        {
            var hc = t.GetHashCode();
            var i = hc & (_hashArray.Length - 1);
            return MaybeInsert(ref _hashArray[i], hc, t);
        }

        /// <summary>
        /// Passing the slot by ref lets the null tail slot itself be replaced by the new link.
        /// Returns false when a duplicate is met on the way.
        /// </summary>
        static bool MaybeInsert(ref Link l, int hc, T t)
        {
            if (l == null)
            {
                l = new Link { Hash = hc, T = t };
                return true;
            }
            if (l.Hash == hc && l.T == t) return false;
            return MaybeInsert(ref l.Next, hc, t);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return new ValueEnumerator(_hashArray);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new ValueEnumerator(_hashArray);
        }

        Link[] _hashArray;
    }
}
