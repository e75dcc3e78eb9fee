/*
 * Stand-in for Box2D.XNA, a physics library that is not served here: only the debug-drawing
 * members that PelraFen's CollisionRenderer overrides and uses.
 */
using System;
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
    [Flags]
    public enum DebugDrawFlags
    {
        /// <summary>
        /// Only Shape exists in this stub, while Box2D.XNA's DebugDrawFlags also has Joint, AABB,
        /// Pair and CenterOfMass.
        /// </summary>
        Shape = 1,
    }

    public struct Transform
    {
        public Vector2 Position;
        public float Angle;
    }

    public struct FixedArray8<T>
    {
        private T _value0, _value1, _value2, _value3, _value4, _value5, _value6, _value7;

        public T this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return _value0;
                    case 1: return _value1;
                    case 2: return _value2;
                    case 3: return _value3;
                    case 4: return _value4;
                    case 5: return _value5;
                    case 6: return _value6;
                    case 7: return _value7;
                    default: throw new IndexOutOfRangeException();
                }
            }
        }
    }

    public abstract class DebugDraw
    {
        public DebugDrawFlags Flags { get; set; }

        public abstract void DrawPolygon(ref FixedArray8<Vector2> vertices, int count, Color color);
        public abstract void DrawSolidPolygon(ref FixedArray8<Vector2> vertices, int count, Color color);
        public abstract void DrawCircle(Vector2 center, float radius, Color color);
        public abstract void DrawSolidCircle(Vector2 center, float radius, Vector2 axis, Color color);
        public abstract void DrawSegment(Vector2 p1, Vector2 p2, Color color);
        public abstract void DrawTransform(ref Transform xf);
    }
}
