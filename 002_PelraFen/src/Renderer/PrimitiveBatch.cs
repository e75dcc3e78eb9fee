/*
 * Draws coloured line lists and triangle lists for the debug renderer. Vertices are gathered
 * between Begin and End and drawn with a vertex-coloured BasicEffect; a full buffer is flushed
 * at a primitive boundary.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PelraFen.Renderer
{
    /// <summary>
    /// Calls go Begin, AddVertex any number of times, then End; a second Begin before End throws,
    /// and so do AddVertex or End outside that pair.
    /// </summary>
    public class PrimitiveBatch
    {
        private const int DEFAULT_BUFFER_SIZE = 600;

        private readonly GraphicsDevice _device;
        private readonly BasicEffect _basicEffect;
        private readonly VertexPositionColor[] _vertices = new VertexPositionColor[DEFAULT_BUFFER_SIZE];
        private int _positionInBuffer;
        private PrimitiveType _primitiveType;
        private int _numVertsPerPrimitive;
        private bool _hasBegun;

        public PrimitiveBatch(GraphicsDevice device)
        {
            _device = device;
            _basicEffect = new BasicEffect(device) { VertexColorEnabled = true };
            // The default projection works in pixels: (0,0) is the viewport's top-left, (width,
            // height) its bottom-right, with y growing downward.
            SetProjection(Matrix.CreateOrthographicOffCenter(0, device.Viewport.Width, device.Viewport.Height, 0, 0, 1));
        }

        public void SetProjection(Matrix projection)
        {
            _basicEffect.Projection = projection;
        }

        public void Begin(PrimitiveType primitiveType)
        {
            if (_hasBegun)
                throw new InvalidOperationException("End must be called before Begin can be called again.");

            _primitiveType = primitiveType;
            // LineList takes 2 vertices per primitive; every other type takes 3.
            _numVertsPerPrimitive = primitiveType == PrimitiveType.LineList ? 2 : 3;
            // The pass is applied once here, so a SetProjection between Begin and End takes effect
            // at the next Begin.
            _basicEffect.CurrentTechnique.Passes[0].Apply();
            _hasBegun = true;
        }

        public void AddVertex(Vector2 vertex, Color color)
        {
            if (!_hasBegun)
                throw new InvalidOperationException("Begin must be called before AddVertex can be called.");

            // Flushes only at a primitive boundary, so no primitive is split across draws; with
            // 600 slots, triangles flush on reaching 597 vertices and lines on reaching 598.
            if (_positionInBuffer % _numVertsPerPrimitive == 0 && _positionInBuffer + _numVertsPerPrimitive >= _vertices.Length)
                Flush();

            _vertices[_positionInBuffer].Position = new Vector3(vertex, 0);
            _vertices[_positionInBuffer].Color = color;
            _positionInBuffer++;
        }

        public void End()
        {
            if (!_hasBegun)
                throw new InvalidOperationException("Begin must be called before End can be called.");

            Flush();
            _hasBegun = false;
        }

        private void Flush()
        {
            // Integer division drops an unfinished primitive at the end, e.g. 7 line vertices draw
            // 3 lines, and the odd vertex is lost when the position resets.
            var primitiveCount = _positionInBuffer / _numVertsPerPrimitive;
            if (primitiveCount > 0)
                _device.DrawUserPrimitives(_primitiveType, _vertices, 0, primitiveCount);

            _positionInBuffer = 0;
        }
    }
}
