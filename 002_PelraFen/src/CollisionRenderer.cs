/*
 * Adapts Box2D's debug drawing to the game's debug renderer: each shape callback becomes line data
 * or a circle passed to DebugRenderer.Current. Outlines are handed over as vertex lists, so how a
 * list is built decides which edges appear.
 */
using System.Collections.Generic;
using Box2D.XNA;
using PelraFen.Renderer;
using Microsoft.Xna.Framework;

namespace PelraFen
{
    public class CollisionRenderer : DebugDraw
    {
        public CollisionRenderer()
        {
            // Setting only the Shape flag asks Box2D to call back for body shapes and not for
            // joints, bounding boxes or centres of mass.
            Flags = DebugDrawFlags.Shape;
        }


        public override void DrawPolygon(ref FixedArray8<Vector2> vertices, int count, Color color)
        {

            // Copies all eight slots of the fixed-size array into a list, because AddVectors takes
            // a List<Vector2>.
            var polygon =
                new List<Vector2>
                {
                    vertices[0],
                    vertices[1],
                    vertices[2],
                    vertices[3],
                    vertices[4],
                    vertices[5],
                    vertices[6],
                    vertices[7]
                };

            DebugRenderer.Current.AddVectors(polygon, color);
        }

        public override void DrawSolidPolygon(ref FixedArray8<Vector2> vertices, int count, Color color)
        {
            // Each consecutive pair is one segment: (v0,v1), (v1,v2) and so on to (v[count-1],v0),
            // which closes an outline of count sides.
            var outline = new List<Vector2>();
            for (int i = 0; i < count; i++)
            {
                outline.Add(vertices[i]);
                outline.Add(vertices[(i + 1) % count]);
            }
            DebugRenderer.Current.AddVectors(outline, color);
        }

        public override void DrawCircle(Vector2 center, float radius, Color color)
        {
            // The circle is approximated with 64 segments.
            DebugRenderer.Current.AddCircle(center.X, center.Y, radius, 64, color);
        }

        public override void DrawSolidCircle(Vector2 center, float radius, Vector2 axis, Color color)
        {
            // The axis argument is ignored, so a solid circle is drawn as the same 64-segment
            // outline as DrawCircle.
            DebugRenderer.Current.AddCircle(center.X, center.Y, radius, 64, color);
        }

        public override void DrawSegment(Vector2 p1, Vector2 p2, Color color)
        {
            // A two-element list forms exactly one segment from p1 to p2.
            DebugRenderer.Current.AddVectors(new List<Vector2>{p1,p2}, color);
        }

        public override void DrawTransform(ref Transform xf)
        {
        }
    }
}
