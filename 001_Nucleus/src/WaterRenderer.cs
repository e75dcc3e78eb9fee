/*
 * Renders a water surface as a flat grid mesh whose vertex depths come from an external height
 * field. Initialise builds the vertex and index data and GPU buffers, and must run before the
 * other methods. SetHeightField rewrites vertex depths and normals. Update copies the whole vertex
 * array into the next of three slots in one dynamic vertex buffer and sets the shader's screen
 * offset, and Draw renders the slot Update wrote last. Rotating through three slots lets each copy
 * be written with NoOverwrite without touching the slot being drawn.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PelraFen;
using PelraFen.Effects;
using PelraFen.Renderer;

namespace Nucleus
{
    public class WaterRenderer
    {
        private int _cellWidth;
        private int _cellHeight;

        private VertexPositionNormalTexture[] _vertexData;
        private short[] _indexData;
        private int _numVertices;

        private int _vertexBuffer;
        private int _indexBuffer;

        private readonly Material _material;
        /// <summary>
        /// The shader's screenPos parameter, recomputed on each Update from the water simulator
        /// offset.
        /// </summary>
        private readonly Vector2EffectParameterBinding _screenPos;
        /// <summary>
        /// Slot index 0 to 2 in the triple-sized vertex buffer where the next Update writes.
        /// </summary>
        private int _vertexBufferWritePosition;
        /// <summary>
        /// Visible world size at the camera zoom read in Initialise; later zoom changes are not
        /// picked up.
        /// </summary>
        private double _worldScreenWidth;
        private double _worldScreenHeight;
        private Matrix _cameraScaleMatrix;
        private Matrix _projectionMatrix;

        public WaterRenderer()
        {
            _material = new Material()
            {
                EffectHandle = Engine.Instance.CreateEffectFromFile("Shaders\\water"),
                Name = "WaterMaterial",
            };
            _screenPos = new Vector2EffectParameterBinding() {ParameterName = "screenPos"};
            _material.EffectParameterBindings.Add(_screenPos);
            Engine.Instance.RegisterMaterial(_material);
        }

        protected int GridHeight { get; private set; }

        protected int GridWidth { get; private set; }

        /// <summary>
        /// Grid sizes are counted in cells, so the mesh has one more vertex than cells along each
        /// side. Index data uses shorts, so (gridWidth+1)*(gridHeight+1) must stay within the short
        /// range.
        /// </summary>
        public void Initialise(int gridWidth, int gridHeight, int cellWidth, int cellHeight)
        {
            _cellWidth = cellWidth;
            _cellHeight = cellHeight;
            GridWidth = gridWidth;
            GridHeight = gridHeight;
            _numVertices = (GridWidth + 1)*(GridHeight + 1);
            _vertexData = new VertexPositionNormalTexture[_numVertices];
            _indexData = new short[GridWidth*GridHeight*6];
            CreateIndexData();
            CreateVertexData();
            // Room for three full copies of the vertex array, which Update fills in turn.
            _vertexBuffer = Engine.Instance.CreateVertexBuffer(BufferType.Dynamic,
                                                               VertexPositionNormalTexture.VertexDeclaration, _numVertices*3,
                                                               BufferUsage.None);
            _indexBuffer = Engine.Instance.CreateIndexBuffer(BufferType.Static, typeof (short), _indexData.Length, BufferUsage.WriteOnly);
            Engine.Instance.SetIndexBufferData(_indexBuffer, _indexData);

            // The initial copy goes into slot 0.
            Engine.Instance.SetDynamicVertexBufferData(_vertexBuffer, 0, _vertexData, 0, _vertexData.Length,
                                                       VertexPositionNormalTexture.VertexDeclaration.VertexStride, SetDataOptions.NoOverwrite);

            // 1280 by 720 is divided by zoom; for example, zoom 2 gives a 640 by 360 world area.
            _worldScreenWidth = 1280d / GameState.Instance.Camera.Zoom;
            _worldScreenHeight = 720d / GameState.Instance.Camera.Zoom;
            _cameraScaleMatrix = Matrix.CreateScale((float)GameState.Instance.Camera.Zoom, (float)GameState.Instance.Camera.Zoom, 0f);
            _projectionMatrix = Matrix.CreateOrthographicOffCenter(0f, Engine.Instance.GetScreenWidth(),
                                                                   Engine.Instance.GetScreenHeight(), 0f, 0f, 1000f);
        }

        private void CreateVertexData()
        {
            int i = 0;

            int y = 0;
            int width = GridWidth + 1;
            int height = GridHeight + 1;

            for (int z = 0; z < height; z++)
            {
                int x = 0;
                for (int j = 0; j < width; j++)
                {
                    // Vertices start on a flat plane at depth -500; SetHeightField offsets them
                    // from that base.
                    _vertexData[i].Position = new Vector3(x, y, -500);
                    _vertexData[i].Normal = Vector3.Backward;
                    // This reduces to u = j / (screen world width / cell width). For example, at
                    // zoom 1 with 32-wide cells, 40 cells span the texture, so vertex 20 gets u =
                    // 0.5; v works the same way with 720.
                    _vertexData[i].TextureCoordinate.X = j / (1280f / (float)GameState.Instance.Camera.Zoom / _cellWidth / (width - 1) ) / (width - 1);
                    _vertexData[i].TextureCoordinate.Y = z / (720f / (float)GameState.Instance.Camera.Zoom / _cellHeight / (height - 1)) / (height - 1);
                    i++;
                    x += _cellWidth;
                }
                y += _cellHeight;
            }

            
        }

        /// <summary>
        /// Builds two triangles per cell. With rowLength 3, the first cell uses indices 0,1,3 and
        /// 1,4,3.
        /// </summary>
        private void CreateIndexData()
        {
            int rowLength = GridWidth + 1;

            int indexCounter = 0;
            short vertexCounter = 0;
            for (int z = 0; z < GridHeight; z++)
            {
                for (int x = 0; x < GridWidth; x++)
                {
                    _indexData[indexCounter] = vertexCounter;
                    _indexData[indexCounter + 1] = (short)(vertexCounter + 1);
                    _indexData[indexCounter + 2] = (short)(vertexCounter + rowLength);
                    indexCounter += 3;
                    _indexData[indexCounter] = (short)(vertexCounter + 1);
                    _indexData[indexCounter + 1] = (short)(vertexCounter + rowLength + 1);
                    _indexData[indexCounter + 2] = (short)(vertexCounter + rowLength);
                    indexCounter += 3;

                    vertexCounter++;
                }
                // The extra step skips the last vertex of each row, which has no cell to its
                // right.
                vertexCounter++;
            }
        }

        public void Update()
        {
            // Shifts the simulator offset by half a screen and divides by screen size. For
            // example, at zoom 1 an X offset of 1280 gives (1280-640)/1280 = 0.5, sent to the
            // shader as -0.5.
            double offsetX = (GameState.Instance.WaterSimulatorTextureOffset.X - _worldScreenWidth/2);
            double offsetY = (GameState.Instance.WaterSimulatorTextureOffset.Y - _worldScreenHeight/2);
            double difx = offsetX / _worldScreenWidth;
            double dify = offsetY / _worldScreenHeight;

            _screenPos.Value = new Vector2((float)-difx, (float)-dify);


            // Update vertex buffer
            Engine.Instance.SetDynamicVertexBufferData(_vertexBuffer,
                                                       VertexPositionNormalTexture.VertexDeclaration.VertexStride * _vertexBufferWritePosition * _vertexData.Length,
                                                       _vertexData, 0, _vertexData.Length,
                                                       VertexPositionNormalTexture.VertexDeclaration.VertexStride,
                                                       SetDataOptions.NoOverwrite);
            // Advances through slots 0, 1, 2 and back to 0, so Update and Draw agree on which copy
            // is current.
            _vertexBufferWritePosition++;
            if(_vertexBufferWritePosition > 2)
            {
                _vertexBufferWritePosition = 0;
            }
        }

        /// <summary>
        /// Row z, column j of heights sets vertex z*(GridWidth+1)+j. Rows must not exceed
        /// GridHeight+1 and columns must not exceed GridWidth+1, or values land in the wrong
        /// vertices or out of range.
        /// </summary>
        public void SetHeightField(float[][] heights)
        {
            int width = GridWidth + 1;
            int height = heights.Length;
            for (int z = 0; z < height; z++)
            {
                var heightX = heights[z].Length;
                for (int j = 0; j < heightX; j++)
                {
                    _vertexData[z * width + j].Position.Z = (heights[z][j] - 500);
                }
            }

            // The last row and the last column are skipped because each normal needs the
            // neighbours to the right and below.
            for (int i = 0; i < _vertexData.Length - width; i++)
            {
                if (i % width == width - 1)
                {
                    continue;
                }
                Vector3 p1 = _vertexData[i].Position;
                Vector3 p2 = _vertexData[i + 1].Position;
                Vector3 p3 = _vertexData[i + width].Position;

                // Use points to calculate face normal.
                float nx;
                float ny;
                float nz;

                float v1X = p2.X - p1.X;
                float v1Y = p2.Y - p1.Y;
                float v1Z = p2.Z - p1.Z;
                float v2X = p3.X - p1.X;
                float v2Y = p3.Y - p1.Y;
                float v2Z = p3.Z - p1.Z;

                // The cross product of the downward edge with the rightward edge, left
                // unnormalised. A flat 10 by 10 cell gives (0, 0, -100).
                nx = v2Y * v1Z - v2Z * v1Y;
                ny = v2Z * v1X - v2X * v1Z;
                nz = v2X * v1Y - v2Y * v1X;

                _vertexData[i].Normal = new Vector3 { X = nx, Y = ny, Z = nz };
            }
        }

        public void Draw()
        {
            // (pos+2)%3 picks the slot just written; for example, after writing slot 0 the
            // position is 1 and (1+2)%3 = 0. Each cell draws two triangles.
            PelraFen.Engine.Instance.AddIndexedVertexBufferToScene(_material, _vertexBuffer, _indexBuffer,
                                                                          PrimitiveType.TriangleList,
                                                                          (_vertexBufferWritePosition + 2) % 3 * _vertexData.Length,
                                                                          0, _vertexData.Length,
                                                                          0, GridWidth * GridHeight * 2,
                                                                          Microsoft.Xna.Framework.Graphics.BlendState.AlphaBlend,
                                                                            _cameraScaleMatrix *
                                                                            GameState.Instance.Camera.Translation* _projectionMatrix);
        }

        public void SetTexture(int texture)
        {
            _material.TextureHandle = texture;
        }
    }
}
