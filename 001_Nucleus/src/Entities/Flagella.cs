/*
 * Builds and animates a tapering ribbon of triangles that trails a moving head point. The
 * constructor builds 41 vertices, two per segment row plus one tip, and 117 indices once. Each
 * Update records how far the head moved, computes a sine offset per segment, drags every spine
 * point toward its predecessor by that distance, and rewrites the vertex positions in the
 * GeometryPacket around the spine. SetHeadPosition lays the spine out straight; Geometry and
 * Material are exposed for drawing.
 */
using System;
using PelraFen;
using PelraFen.Effects;
using PelraFen.Renderer;
using Microsoft.Xna.Framework;

namespace Nucleus.Entities
{
    public class Flagella
    {
        /// <summary>
        /// NumVertexes is 2 × 20 + 1 and NumIndexes is 3 × 39 triangles, and FollowSpine and
        /// SetHeadPosition hard-code indices 18, 38, 39, 40 and the 20-unit spacing, so all of
        /// these must change together with NumSegments.
        /// </summary>
        private const int NumSegments = 20;
        private const int SegmentHeight = 20;
        private const int InitialWidth = 3;
        private const int NumIndexes = 117;
        private const int NumVertexes = 41;
        private GeometryPacket _geometry;
        private Material _material;
        private Textured2DVertex[] _vertices;
        private readonly float _wavelength;
        private readonly float _amplitude;
        private readonly float[] _oscillationValues;
        private readonly SpinePoint[] _spinePoints;
        /// <summary>
        /// Distance the head moved in the last Update, used as the step length of every other spine
        /// point.
        /// </summary>
        private float _spineSpeed;

        public Flagella(float wavelength, float amplitude)
        {
            _material = GameMedia.Flagella;
            Geometry = new GeometryPacket();
            
            CreateVertices();
            CreateIndices();
            
            _wavelength = wavelength;
            _amplitude = amplitude;
            _oscillationValues = new float[NumSegments];
            
            _spinePoints = new SpinePoint[NumSegments];

            // Starts the spine bunched within one unit along y at (0, i/20); SetHeadPosition
            // spreads it to segment spacing.
            for (int i = 0; i < SpinePoints.Length; i++)
            {
                SpinePoints[i].Position = new Vector2(0.0f, i/(float)NumSegments);
            }
        }

        public GeometryPacket Geometry
        {
            get { return _geometry; }
            set { _geometry = value; }
        }

        public Material Material
        {
            get { return _material; }
            set { _material = value; }
        }

        public SpinePoint[] SpinePoints
        {
            get { return _spinePoints; }
        }

        /// <summary>
        /// Rest pose: row r (vertices 2r and 2r+1) sits at y = 20r centred on x = 1.5 with width 3
        /// - 0.15r, so row 0 is 3 wide and row 19 is 0.15; V runs 0 to 0.95 and the tip at y = 400
        /// gets V = 1. Only the packet's copy is moved later, so these texture coordinates stay
        /// fixed.
        /// </summary>
        private void CreateVertices()
        {
            _vertices = new Textured2DVertex[NumVertexes];

            //Loop through 2 at a time (there are 2 vertices per segment)
            for (int i = 0; i < NumVertexes - 1; i += 2)
            {
                int v = i/2 * SegmentHeight;
                float width = InitialWidth - (0.15f * (i / 2));    

                _vertices[i].Position = new Vector2(1.5f - width/2, v);
                _vertices[i].TexCoord = new Vector2(0.0f, v/(float)(NumSegments*SegmentHeight));

                _vertices[i + 1].Position = new Vector2(1.5f + width/2, v);
                _vertices[i + 1].TexCoord = new Vector2(1.0f, v/(float)(NumSegments*SegmentHeight));
            }
            
            //Put the last vertex on the end
            _vertices[NumVertexes - 1].Position = new Vector2(1.5f , NumSegments*SegmentHeight);
            _vertices[NumVertexes - 1].TexCoord = new Vector2(0.5f, 1.0f);

            _geometry.NumVertices = NumVertexes;
            _geometry.Vertices = new Textured2DVertex[NumVertexes];
            
            //Copy the vertices to the geometry packet for rendering
            Array.Copy(_vertices, _geometry.Vertices, _vertices.Length);
        }

        /// <summary>
        /// One triangle per vertex 0 to 38; odd ones swap their first two indices to keep one
        /// winding, e.g. i = 0 gives 0,1,2, i = 1 gives 2,1,3, and i = 38 gives 38,39,40, joining
        /// the last row to the tip.
        /// </summary>
        private void CreateIndices()
        {
            _geometry.NumIndices = NumIndexes;
            _geometry.Indices = new short[NumIndexes];
            
            var indices = Geometry.Indices;

            for (int i = 0; i < NumVertexes - 2; i ++)
            {
                if (i % 2 == 0)
                {
                    indices[i*3] = (short)i;
                    indices[i*3+1] = (short)(i+1);
                    indices[i*3+2] = (short)(i+2);
                }
                else
                {
                    indices[i * 3] = (short)(i + 1);
                    indices[i * 3 + 1] = (short)i;
                    indices[i * 3 + 2] = (short)(i + 2);
                }
            }
        }

        /// <summary>
        /// Point c is placed 20c units from position along the normalised direction, so direction
        /// must point from head to tail; velocities are left as they were.
        /// </summary>
        public void SetHeadPosition(Vector2 position, Vector2 direction)
        {
            direction.Normalize();

            for (int c = 0; c < NumSegments; c++)
            {
                SpinePoints[c].Position = position + (c*direction*20.0f);
            }
        }

        /// <summary>
        /// Call once per frame with the new head position; a stationary head gives a step of zero,
        /// so the body stops moving while the oscillation still changes.
        /// </summary>
        public void Update(GameTime gameTime, Vector2 position)
        {
            _spineSpeed = (position - SpinePoints[0].Position).Length();
            SpinePoints[0].Position = position;
            
            for (int c = 0; c < NumSegments; c++ )
            {
                // Scale rises from 0 at the head to about 0.95 at c = 19, e.g. 0.5^0.9 ≈ 0.54 at c
                // = 10; the phase advances wavelength × π radians per second and shifts 0.1 radian
                // per segment.
                var factor = (float)Math.Pow(c / (float)NumSegments, 0.9f);
                _oscillationValues[c] = (float)Math.Sin(((gameTime.TotalGameTime.TotalMilliseconds / 1000.0f) * _wavelength * MathHelper.Pi) + (c * 0.1f)) * _amplitude * factor;
            }

            MoveSpinePoints();
            FollowSpine();
        }

        /// <summary>
        /// Runs head to tail so each point chases its already-moved predecessor. The unit velocity
        /// turns 10% toward the raw offset, which is usually far longer and dominates: velocity
        /// (1,0) with offset (0,20) lerps to (0.9,2) and normalises to about (0.41,0.91).
        /// </summary>
        private void MoveSpinePoints()
        {
            for (int i = 1; i < NumSegments; i++)
            {
                //Calculate the distance between the two points
                var offset = SpinePoints[i-1].Position - SpinePoints[i].Position;

                var newVelocity = SpinePoints[i].Velocity;
                Vector2.Lerp(ref newVelocity, ref offset, 0.1f, out newVelocity);
                newVelocity.Normalize();
                SpinePoints[i].Velocity = newVelocity;

                SpinePoints[i].Position += newVelocity*_spineSpeed;
            }
        }

        /// <summary>
        /// Each row is placed half its width either side of the spine along the perpendicular, then
        /// both vertices shift by that row's oscillation, bending the ribbon without changing its
        /// width.
        /// </summary>
        private void FollowSpine()
        {
            float offsetX, offsetY;
            float width = InitialWidth;
            var offset = SpinePoints[1].Position - SpinePoints[0].Position;
            var normal = new Vector2(offset.Y, -offset.X);
            normal.Normalize();
            _geometry.Vertices[0].Position.X = SpinePoints[0].Position.X + normal.X * (width / 2) + _oscillationValues[0] * normal.X;
            _geometry.Vertices[0].Position.Y = SpinePoints[0].Position.Y + normal.Y * (width / 2) + _oscillationValues[0] * normal.Y;
            _geometry.Vertices[1].Position.X = SpinePoints[0].Position.X - normal.X * (width / 2) + _oscillationValues[0] * normal.X;
            _geometry.Vertices[1].Position.Y = SpinePoints[0].Position.Y - normal.Y * (width / 2) + _oscillationValues[0] * normal.Y;

            for (int c = 1; c < NumSegments - 1; c++)
            {
                offset = SpinePoints[c].Position - SpinePoints[c-1].Position;
                var offset2 = SpinePoints[c + 1].Position - SpinePoints[c].Position;
                // Summing the incoming and outgoing segments gives the average direction at the
                // joint, so neighbouring rows bend smoothly.
                normal = offset + offset2;

                normal = new Vector2(normal.Y, -normal.X);
                normal.Normalize();

                width = InitialWidth - ((0.15f) * c);
                float oscOffset = _oscillationValues[c];

                offsetX = SpinePoints[c].Position.X + normal.X * (width / 2) + oscOffset * normal.X;
                offsetY = SpinePoints[c].Position.Y + normal.Y * (width / 2) + oscOffset * normal.Y;

                _geometry.Vertices[c * 2].Position.X = offsetX;
                _geometry.Vertices[c * 2].Position.Y = offsetY;

                offsetX = SpinePoints[c].Position.X - normal.X * (width / 2) + oscOffset * normal.X;
                offsetY = SpinePoints[c].Position.Y - normal.Y * (width / 2) + oscOffset * normal.Y;

                _geometry.Vertices[c * 2 + 1].Position.X = offsetX;
                _geometry.Vertices[c * 2 + 1].Position.Y = offsetY;
            }

            // Vertices 38 and 39 use width 0.3 and the oscillation of row 18, are centred on spine
            // point 18, and take their normal from the last segment.
            width = InitialWidth - ((0.15f) * 18);

            offset = SpinePoints[NumSegments - 1].Position - SpinePoints[NumSegments - 2].Position;
            normal = new Vector2(offset.Y, -offset.X);
            normal.Normalize();
            offsetX = SpinePoints[NumSegments - 2].Position.X + normal.X * (width/2) + _oscillationValues[18]*normal.X;
            offsetY = SpinePoints[NumSegments - 2].Position.Y + normal.Y * (width/2) + _oscillationValues[18]*normal.Y;

            _geometry.Vertices[38].Position.X = offsetX;
            _geometry.Vertices[38].Position.Y = offsetY;

            offsetX = SpinePoints[NumSegments - 2].Position.X - (normal.X * (width / 2)) + _oscillationValues[18] * normal.X;
            offsetY = SpinePoints[NumSegments - 2].Position.Y - (normal.Y * (width / 2)) + _oscillationValues[18] * normal.Y;

            _geometry.Vertices[39].Position.X = offsetX;
            _geometry.Vertices[39].Position.Y = offsetY;


            // The tip sits one unit along the last segment's normal from the final spine point,
            // with no oscillation.
            offset = SpinePoints[NumSegments - 1].Position - SpinePoints[NumSegments - 2].Position;
            normal = new Vector2(offset.Y, -offset.X);
            normal.Normalize();
            offsetX = SpinePoints[NumSegments - 1].Position.X + normal.X;
            offsetY = SpinePoints[NumSegments - 1].Position.Y + normal.Y;

            _geometry.Vertices[40].Position.X = offsetX;
            _geometry.Vertices[40].Position.Y = offsetY;
        }        
    }
}
