/*
 * Builds the matrix that takes world positions to clip space for a 2D view. Reset makes the
 * half-pixel-shifted orthographic Projection, and Position, SetTranslation and Zoom each rebuild
 * Transform as Scale(zoom) * Translation * Projection. XNA multiplies row vectors left to right,
 * so a vertex is scaled first, then moved, then projected. Zoom therefore scales about the world
 * origin, and the translation itself is not scaled.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NLog;

namespace PelraFen
{
    /// <summary>
    /// 2D camera holding the screen projection, the translation and the zoom,
    /// combined into a single transform matrix.
    /// </summary>
    public class Camera2D
    {
         // NOTES ON CALCULATING CAMERA PROJECTION
         // 
         // To shift the position of all vertices, apply a translation matrix T
         // To scale all vertices, apply a scale matrix S
         // To shift the coordinate system, apply a translation matrix U
         // 
         // XNA will be applying matrix transforms of WorldMatrix, ViewMatrix and ProjectionMatrix.
         // 
         // v = vWVP
         // 
         // XNA applies these transformations when vertices are passed to the vertex shader.
         // 
         // The projection matrix is calculated as follows:
         // 
         //    Projection = Translation(-0.5f, -0.5f, 0) * Ortho(0, screenWidth, screenHeight, 0, 0, 1)
         // 
         // The transform applied to vertices is:
         // 
         //    Transform = Scale(zoom) * Translation * Projection
        
        private Vector2 _position;
        private readonly int _screenWidth;
        private readonly int _screenHeight;
        private double _zoom;
        private Matrix _translation;

        /// <summary>
        /// Translation must be Identity before Reset, because Reset builds Transform from it. The
        /// screen size is read only once, here, so a resolution change reaches the projection only
        /// through another Reset call.
        /// </summary>
        public Camera2D()
        {
            _screenWidth = Engine.Instance.GetScreenWidth();
            _screenHeight = Engine.Instance.GetScreenHeight();
            _translation = Matrix.Identity;
            Reset(_screenWidth, _screenHeight);
        }

        public Matrix Projection { get; set; }

        public double Zoom
        {
            get { return _zoom; }
            set
            {
                _zoom = value;
                // Example: zoom 2 and Position (100, 0) take world point (10, 0) to (20, 0) and
                // then to (120, 0) before projection. The z scale of 0 flattens every vertex to
                // depth 0.
                Transform = Matrix.CreateScale((float)_zoom, (float)_zoom, 0f) * Translation * Projection;
            }
        }

        public Matrix Transform { get; set; }

        public Vector2 Position
        {
            get
            {
                Vector2 output = new Vector2();

                // the position is the translation part of the translation matrix.
                output.X = Translation.Translation.X; 
                output.Y = Translation.Translation.Y;
                return output;
            }
            set
            {
                // Setting Position builds a fresh translation matrix, so anything else a matrix
                // passed to SetTranslation held is dropped.
                Translation = Matrix.CreateTranslation(new Vector3(value.X, value.Y, 0f));
                Transform = Matrix.CreateScale((float)_zoom, (float)_zoom, 0f) * Translation * Projection;
            }
        }

        public Matrix Translation
        {
            get { return _translation; }
            private set { _translation = value; }
        }

        public void SetTranslation(Matrix translation)
        {
            Translation = translation;
            Transform = Matrix.CreateScale((float)_zoom, (float)_zoom, 0f) * Translation * Projection;
        }

        public void Reset(int screenWidth, int screenHeight)
        {
            // The off-center orthographic maps x from 0..screenWidth onto -1..1, and y from 0 at
            // the top to screenHeight at the bottom onto 1..-1. The -0.5 shift first moves
            // vertices by half a pixel. Example: with width 800, x = 400.5 lands at 0.
            Projection = Matrix.CreateTranslation(-0.5f, -0.5f, 0)
                         * Matrix.CreateOrthographicOffCenter(0, screenWidth, screenHeight, 0, 0, 1);
            Transform = Translation * Projection;
            // Zoom returns to 1, and Transform is built without a scale term, which gives the same
            // result as Scale(1).
            _zoom = 1;
        }
    }
}
