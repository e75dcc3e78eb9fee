/*
 * Adapts LocalityQueryDB to the IProximityDatabase interface so vehicles can register their
 * positions and ask for neighbours within a radius. Each stored object is represented by a pooled
 * TokenType that wraps a ClientProxy for the object and points at the database's shared
 * LocalityQueryDB. A caller allocates a token, moves it with UpdateForNewPosition and queries with
 * FindNeighbors. Finally it hands the token to ReleaseToken, which removes it from its bin before
 * returning it to the pool.
 */
using System;
using System.Collections.Generic;
using PelraFen.Resources;
using Microsoft.Xna.Framework;

namespace PelraFen.Steering
{
    /// <summary>
    /// A powerful implementation of a database for querying of local points. Uses the
    /// LocalityQuery object. It might not work that great for some applications,
    /// do your own testing before choosing this one.
    /// </summary>
    /// <typeparam name="TContentType">The object type being stored</typeparam>
    public class LocalityQueryProximityDatabase<TContentType> : IProximityDatabase<TContentType> where TContentType : class
    {
        public LocalityQueryProximityDatabase(Vector2 center, Vector2 dimensions, Vector2 divisions)
        {
            // Division counts are rounded to whole bins with Math.Round, which rounds halves to
            // even, so 2.5 becomes 2 and 3.5 becomes 4.
            _lq = new LocalityQueryDB(center, dimensions, (int)Math.Round(divisions.X), (int)Math.Round(divisions.Y));
        }

        /// <summary>
        /// The object that is doing the querying
        /// </summary>
        public class TokenType : ITokenForProximityDatabase<TContentType>
        {
            private LocalityQueryDB.ClientProxy _proxy;
            private LocalityQueryDB _lq;

            public void Init(TContentType parentObject, LocalityQueryProximityDatabase<TContentType> lqsd)
            {
                // Init makes a fresh proxy every time, so a token reused from the pool never
                // carries its previous object.
                _proxy = new LocalityQueryDB.ClientProxy(parentObject);
                _lq = lqsd._lq;
            }

            public void RemoveFromDatabase()
            {
                if (_proxy == null)
                {
                    return;
                }
                _lq.RemoveFromBin(ref _proxy);
            }

            public void UpdateForNewPosition(Vector2 p)
            {
                _lq.UpdateForNewLocation(ref _proxy, p);
            }

            /// <summary>
            /// Results are appended rather than replaced, so the caller must clear the list before
            /// each query.
            /// </summary>
            public void FindNeighbors(Vector2 center, float radius, ref List<TContentType> results)
            {
                _lq.MapOverAllObjectsInLocality(center, radius, PerNeighborCallBackFunction, results);
            }

            public static void PerNeighborCallBackFunction(object clientObject, float distanceSquared, object clientQueryState)
            {
                var neighbors = (List<TContentType>)clientQueryState;
                neighbors.Add((TContentType)clientObject);
            }
        }

        private readonly Pool<ITokenForProximityDatabase<TContentType>> _tokenPool = new Pool<ITokenForProximityDatabase<TContentType>>(delegate { return new TokenType(); });
        private readonly LocalityQueryDB _lq;

        public ITokenForProximityDatabase<TContentType> AllocateToken(TContentType parentObject)
        {
            var token = (TokenType)_tokenPool.New();
            token.Init(parentObject, this);

            return token;
        }
        
        public void ReleaseToken(ITokenForProximityDatabase<TContentType> token)
        {
            // The cast only succeeds for tokens created by this class; any other implementation
            // throws.
            var tt = (TokenType)token;
            tt.RemoveFromDatabase();
            _tokenPool.Release(token);
        }
        
        public int Count
        {
            get
            {
                //iterate over all the tokens in the database and count them
                var counter = new int[1];
                // The count lives in a one-element array because an int passed as the object state
                // would be boxed, and increments inside the callback would never reach this local.
                _lq.MapOverAllObjects(CounterCallBackFunction, counter);
                return counter[0];
            }
        }

        public static void CounterCallBackFunction(object clientObject, float distanceSquared, object clientQueryState)
        {
            var count = clientQueryState as int[];
            if (count != null)
            {
                count[0]++;
            }
        }
    }
}
