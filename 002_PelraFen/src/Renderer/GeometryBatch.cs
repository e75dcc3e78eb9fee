/*
 * Batches many copies of one shape and draws them with one indexed call per shader pass. The
 * template packet given to the constructor fixes the vertex and index counts per shape, and a
 * repeating index pattern is built from it, again at twice the size whenever Draw outgrows it.
 * Otherwise Draw only appends each packet's vertices. Calls must go Begin, then any number of Draw,
 * then End, which sets the effect's MatrixTransform and calls Flush.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PelraFen.Renderer {
    public class GeometryBatch {
        private const int VertexBufferPreferredSize = 8192;
        private const int MaxTextures = 4;

        private readonly GraphicsDevice _graphicsDevice;
        private readonly GeometryPacket _geometry;

        private DynamicVertexBuffer _vertexBuffer;
        private short[] _indexData;
        private DynamicIndexBuffer _indexBuffer;
        private int _vertexBufferPosition;
        private int _indexBufferPosition;
        private int _vertexBufferSize;
        private int _indexBufferSize;

        private int _geometryCount;
        private Textured2DVertex[] _vertices;
        private int _vertexCount;
        private int _indexCount;

        private Matrix _projection;
        private Matrix _customTransform;

        /// <summary>
        /// The projection uses pixel coordinates with the origin at the viewport's top-left and y
        /// growing downward. It takes the viewport size at construction time.
        /// </summary>
        public GeometryBatch(GraphicsDevice graphicsDevice, GeometryPacket geometry) {
            _graphicsDevice = graphicsDevice;
            _geometry = geometry;

            _projection = Matrix.CreateOrthographicOffCenter(0, _graphicsDevice.Viewport.Width,
                _graphicsDevice.Viewport.Height, 0, 0, 1);

            _customTransform = Matrix.Identity;

            Hash = geometry.GetHashCode();

            AllocateBuffers();
        }

        public Texture2D[] Textures { get; set; }

        public Effect Effect { get; set; }

        public int Hash { get; set; }

        public bool InBeginEndPair { get; set; }

        public int NumDrawCalls { get; set; }

        private void AllocateBuffers() {
            if ((_vertexBuffer == null) || _vertexBuffer.IsDisposed) {
                // Rounds the capacity down to whole packets: for 4-vertex quads, 8192/4*4 = 8192;
                // for 3-vertex triangles, 2730*3 = 8190.
                _vertexBufferSize = (VertexBufferPreferredSize / _geometry.NumVertices) * _geometry.NumVertices;
                _vertexBuffer = new DynamicVertexBuffer(_graphicsDevice, typeof(Textured2DVertex), _vertexBufferSize,
                    BufferUsage.WriteOnly);
                _vertexBufferPosition = 0;

            }

            if ((_indexBuffer == null) || _indexBuffer.IsDisposed) {
                // For example, quads with 6 indices over 4 vertices give 1.5, so 8192 vertices
                // need 12288 indices.
                float indicesPerVertex = (float)_geometry.NumIndices / _geometry.NumVertices;

                // we use vertex buffer allocation size since we must have same number of buffers
                _indexBufferSize = (int)(_vertexBufferSize * indicesPerVertex);

                _indexBuffer = new DynamicIndexBuffer(_graphicsDevice, typeof(short), _indexBufferSize,
                    BufferUsage.WriteOnly);
                _indexBuffer.SetData(CreateIndexData());

                _indexBufferPosition = 0;
            }

            _vertices = new Textured2DVertex[_vertexBufferSize];
            Textures = new Texture2D[MaxTextures];
        }
    
        private short[] CreateIndexData() {
            _indexData = new short[_indexBufferSize];

            // we can't assume that every polygon is unique --- all these
            // indices can be the same for, say, all particles
            for (int i = 0; i < _indexBufferSize / _geometry.NumIndices; i++) {
                for (int j = 0; j < _geometry.NumIndices; j++) {
                    // Copy i repeats the template indices shifted by i times the vertex count. For
                    // a quad template of 0,1,2,0,2,3, copy 1 becomes 4,5,6,4,6,7. The values stay
                    // below the vertex capacity, so they fit in a short up to 32768 vertices.
                    _indexData[(i*_geometry.NumIndices) + j] = (short)(_geometry.Indices[j] + (_geometry.NumVertices * i));
                }
            }

            return _indexData;
        }

        public void Begin(Matrix transform) {
            _vertexCount = 0;
            _indexCount = 0;
            _geometryCount = 0;

            InBeginEndPair = true;
            _customTransform = transform;
        }

        /// <summary>
        /// Only vertices are copied. Indices come from the prebuilt pattern, so every packet drawn
        /// must match the template's vertex count and index layout.
        /// </summary>
        public void Draw(GeometryPacket geometryPacket) {
            // reallocate vertex array if it is too small
            if ((_vertexCount + geometryPacket.NumVertices) > _vertices.Length) {
                Array.Resize(ref _vertices, _vertices.Length*2);
                _indexBufferSize *= 2;
                CreateIndexData();
            }

            Array.Copy(geometryPacket.Vertices, 0, _vertices, _vertexCount, geometryPacket.NumVertices);

            _vertexCount += geometryPacket.NumVertices;

            ++_geometryCount;
        }

        public void End() {
            // XNA multiplies row vectors, so vertices receive the custom transform first and the
            // projection after it. Effect must be set, and must have this parameter, before End is
            // called.
            Effect.Parameters["MatrixTransform"].SetValue(_customTransform * _projection);

            Flush();

            InBeginEndPair = false;
        }

        public void Flush() {
            int primitiveCount = _vertexCount / _geometry.NumVertices;
            if (primitiveCount == 0) return;

            // set index buffer write position to account for vertex buffer position
            _indexBufferPosition = (_vertexBufferPosition / _geometry.NumVertices) * _geometry.NumIndices;

            int passes = Effect.CurrentTechnique.Passes.Count;
            for (int i = 0; i < passes; i++) {
                Effect.CurrentTechnique.Passes[i].Apply();

                for (int j = 0; j < Textures.Length; j++) {
                    if (Textures[j] != null) {
                        // Textures are bound after each pass's Apply, and only the non-null slots
                        // among the four are set.
                        _graphicsDevice.Textures[j] = Textures[j];
                    }
                }

                _graphicsDevice.DrawUserIndexedPrimitives<Textured2DVertex>(PrimitiveType.TriangleList,
                    _vertices, 0, _vertexCount, _indexData, 0, primitiveCount * (_geometry.NumVertices - 2));

                ++NumDrawCalls;

                // clear texture
                for (int j = 0; j < Textures.Length; j++) {
                    // Every slot is cleared after each draw so that this batch's textures do not
                    // stay bound for later drawing.
                    _graphicsDevice.Textures[j] = null;
                }
            }
        }
    }
}
