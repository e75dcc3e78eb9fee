/*
 * Sets up geometry for a grid of 100 by 100 cells. It holds two byte heightmaps of 100 rows by 100
 * columns and a CPU array of 101 by 101 vertices, one per cell corner. It also creates a dynamic
 * vertex buffer of the same size and a static index buffer of 60000 shorts. The constructor fills
 * the index buffer once, and Update only runs the base entity update.
 */
using PelraFen;
using PelraFen.Entities;
using PelraFen.Renderer;
using PelraFen.Shapes;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus.Entities
{
    public class DistortionGrid : Entity<DistortionGrid>
    {
        /// <summary>
        /// Number of cells per side; there is one more vertex per side, so every cell has four
        /// corners.
        /// </summary>
        const int GridSize = 100;

        private byte[][] _currentHeightmap;
        private byte[][] _previousHeightMap;
        private VertexPositionNormal[] _vertices;

        public DistortionGrid()
        {
            _currentHeightmap = new byte[GridSize][];
            _previousHeightMap = new byte[GridSize][];

            for (var i = 0; i < GridSize; i++)
            {
                _currentHeightmap[i] = new byte[GridSize];
                _previousHeightMap[i] = new byte[GridSize];
            }

            Engine.Instance.CreateVertexBuffer(BufferType.Dynamic, VertexPositionNormal.VertexDeclaration, (GridSize + 1)*(GridSize + 1),
                                               BufferUsage.WriteOnly);
            var indexBuffer = Engine.Instance.CreateIndexBuffer(BufferType.Static, typeof (short), 60000,
                                                                BufferUsage.WriteOnly);

            _vertices = new VertexPositionNormal[(GridSize + 1)*(GridSize + 1)];

            for (var x = 0; x < GridSize + 1; x++)
            {
                for (var y = 0; y < GridSize + 1; y++)
                {
                    // Row-major by y: vertex (x, y) sits at y*101 + x, the same layout the index
                    // buffer relies on.
                    var vertexIndex = y*(GridSize + 1) + x;
                    _vertices[vertexIndex] = new VertexPositionNormal {Normal = new Microsoft.Xna.Framework.Vector2()};
                }
            }

            InitialiseIndexBuffer(indexBuffer);
        }

        private void InitialiseIndexBuffer(int indexBuffer)
        {
            // 100*100 cells times 6 indices is exactly 60000, and the largest vertex index,
            // 101*101 - 1 = 10200, fits in a short.
            var indices = new short[60000];
            int indexFaceCounter = 0;

            for (int x = 0; x < GridSize; x++)
            {
                for (int y = 0; y < GridSize; y++)
                {
                    var indexTopLeft = y*(GridSize + 1) + x;
                    var indexTopRight = y*(GridSize + 1) + x + 1;
                    var indexBottomLeft = (y + 1)*(GridSize + 1) + x;
                    var indexBottomRight = (y + 1)*(GridSize + 1) + x + 1;

                    // Each cell becomes two triangles sharing the top-right/bottom-left diagonal;
                    // for cell (0,0) these are (0, 1, 101) and (101, 1, 102).
                    indices[indexFaceCounter] = (short) indexTopLeft;
                    indices[indexFaceCounter + 1] = (short) indexTopRight;
                    indices[indexFaceCounter + 2] = (short) indexBottomLeft;
                    indices[indexFaceCounter + 3] = (short) indexBottomLeft;
                    indices[indexFaceCounter + 4] = (short) indexTopRight;
                    indices[indexFaceCounter + 5] = (short) indexBottomRight;
                    indexFaceCounter += 6;
                }
            }

            Engine.Instance.SetIndexBufferData(indexBuffer, indices);
        }

        public override void Update()
        {
            base.Update();
        }
    }
}
