/*
 * Builds a flat ring out of numEdges quads and draws either all of them or only the first
 * ShowNSegments. The constructor works out the counts, asks ShapeBase for buffers and fills them
 * once. Each edge gets four vertices (outer and inner at its start angle, then at its end angle)
 * and six indices that form two triangles across that quad. Draw submits the buffers with alpha
 * blending and limits the vertex and triangle counts to ShowNSegments, so lowering that value
 * shows a partial arc.
 */
using System;
using PelraFen.Effects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PelraFen.Shapes
{
    /// <summary>
    /// A shape that makes a donut
    /// </summary>
    public class DonutShape : ShapeBase
    {
        private readonly int _numEdges;
        private readonly int _outerRadius;
        private readonly int _innerRadius;
        private readonly Vector2 _position;

        /// <summary>
        /// Data for determining how to draw the donut
        /// </summary>
        public int ShowNSegments { get; set; }

        /// <summary>
        /// Construct a donut
        /// </summary>
        /// <param name="numEdges">The number of edges polygonising the circle</param>
        /// <param name="outerRadius">The outer radius of the donut</param>
        /// <param name="innerRadius">The inner radius</param>
        /// <param name="material">The material to use</param>
        /// <param name="position">The offset position of the shape relative to the object's center</param>
        public DonutShape(int numEdges, int outerRadius, int innerRadius, Material material, Vector2 position)
        {
            _numEdges = numEdges;
            _outerRadius = outerRadius;
            _innerRadius = innerRadius;
            _position = position;
            // Each edge needs four vertices and six indices, giving two triangles; for example, 16
            // edges need 64 vertices, 96 indices and 32 triangles.
            NumVertices = numEdges*4;
            CreateBuffers(NumVertices, numEdges*6);
            NumPrimitives = numEdges*2;
            Material = material;
            ShowNSegments = numEdges;
            // This runs last because it relies on NumVertices and on the buffer handles set above.
            FillBuffers();
        }

        private void FillBuffers()
        {
            FillVertexBuffer();

            // Quad i uses vertices 4i to 4i+3 as outer-start, inner-start, outer-end and
            // inner-end, split into triangles (0,1,2) and (1,3,2). The largest index is 4n-1,
            // which fits in a short only while numEdges is at most 8192.
            var indexData = new short[_numEdges*6];
            //indicies
            for (var i = 0; i < _numEdges; i++)
            {
                indexData[(i*6) + 0] = (short)((i*4) + 0);
                indexData[(i*6) + 1] = (short)((i*4) + 1);
                indexData[(i*6) + 2] = (short)((i*4) + 2);

                indexData[(i*6) + 3] = (short)((i*4) + 1);
                indexData[(i*6) + 4] = (short)((i*4) + 3);
                indexData[(i*6) + 5] = (short)((i*4) + 2);
            }

            Engine.Instance.SetIndexBufferData(IndexBufferHandle, indexData);
        }

        private void FillVertexBuffer()
        {
            var vertexData = new TwoDTexturedVertex[NumVertices];

            //vertices
            for (var e = 0; e < _numEdges; e++)
            {
                //left
                var angle = (float)(2.0*Math.PI*((float)e/(float)_numEdges) + (Math.PI/2.0));
                // The angle starts at a quarter turn and steps by 1/numEdges of a full turn. Sine
                // feeds X and cosine feeds Y, and both are offset by the outer radius, so the ring
                // sits inside the square from 0 to twice the outer radius. With outer radius 10,
                // the outer start vertex of edge 0 is (20, 10).
                var sin = (float)Math.Sin(angle);
                var cos = (float)Math.Cos(angle);

                // U is 0 along the start side and 1 along the end side; V is 0 on the outer rim
                // and 1 on the inner rim.
                vertexData[e*4] = new TwoDTexturedVertex
                {
                    Position = new Vector2(sin*_outerRadius + _outerRadius, cos*_outerRadius + _outerRadius), 
                    TexCoords = new Vector2(0, 0)
                };

                vertexData[(e*4) + 1] = new TwoDTexturedVertex
                {
                    Position = new Vector2(sin*_innerRadius + _outerRadius, cos*_innerRadius + _outerRadius),
                    TexCoords = new Vector2(0, 1)
                };

                //right
                angle = (float)(2.0 * Math.PI * ((float)(e + 1) / (float)_numEdges) + (Math.PI / 2.0));
                // Using angle e+1 makes each quad end where the next one starts; for the last edge
                // this angle is a full turn, which closes the ring.
                sin = (float)Math.Sin(angle);
                cos = (float)Math.Cos(angle);

                vertexData[(e * 4) + 2] = new TwoDTexturedVertex
                {
                    Position = new Vector2(sin * _outerRadius + _outerRadius, cos * _outerRadius + _outerRadius),
                    TexCoords = new Vector2(1, 0)
                };

                vertexData[(e * 4) + 3] = new TwoDTexturedVertex
                {
                    Position = new Vector2(sin * _innerRadius + _outerRadius, cos * _innerRadius + _outerRadius),
                    TexCoords = new Vector2(1, 1)
                };
            }

            Engine.Instance.SetVertexBufferData(VertexBufferHandle, vertexData);
        }

        /// <summary>
        /// The implementation of Draw
        /// </summary>
        /// <param name="transform">The transform</param>
        public override void Draw(Matrix transform)
        {
            // The vertex and primitive counts both scale with ShowNSegments, so only segments from
            // the starting angle onward are drawn. ShowNSegments must not exceed the edge count
            // the buffers were built for.
            Engine.Instance.AddIndexedVertexBufferToScene(Material,
                VertexBufferHandle,
                IndexBufferHandle,
                PrimitiveType.TriangleList,
                0,
                0,
                ShowNSegments*4,
                0,
                ShowNSegments*2,
                BlendState.AlphaBlend,
                transform);
        }
    }
}
