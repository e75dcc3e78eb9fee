/*
 * Collects debug shapes and text over a frame and draws them in Render. There is one instance,
 * made once through Create and reached through Current. Outline and filled shapes go into two
 * fixed arrays of preallocated Shape objects, whose vertex lists are reused. Clear must run
 * between frames to empty them and reset the counts. Outlines are drawn as line lists with two
 * vertices per segment, and filled shapes as triangle lists. Text is kept in a list and drawn with
 * SpriteBatch after all the shapes.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PelraFen.Renderer
{
    public class DebugRenderer
    {
        private class Shape
        {
            public Shape()
            {
                // Each vertex list is created with room for 512 points, so adding a typical shape
                // does not grow it.
                Vectors = new List<Vector2>(512);
            }

            public List<Vector2> Vectors { get; set; }
            public Color Color { get; set; }
        }

        private class DebugText
        {
            public string Text { get; set; }
            public Vector2 Position { get; set; }
            public Color Color { get; set; }
        }

        private static DebugRenderer _instance;
        private PrimitiveBatch _primitiveBatch;
        private SpriteBatch _spriteBatch;
        private SpriteFont _spriteFont;
        /// <summary>
        /// This caps the shapes per frame: the Add methods index the arrays without a bounds check,
        /// so more than 8192 outline shapes, or 8192 filled shapes, between two Clears throws
        /// IndexOutOfRangeException.
        /// </summary>
        private const Int32 MAX_SHAPES = 8192;
        private Shape[] _shapes = new Shape[MAX_SHAPES];
        private Shape[] _filledShapes = new Shape[MAX_SHAPES];
        private Int32 _numShapes = 0;
        private Int32 _numFilledShapes = 0;
        private List<DebugText> _debugText; 

        /// <summary>
        /// The constructor is private so instances only come from Create, which sets the batches,
        /// font and text list that this constructor leaves null.
        /// </summary>
        private DebugRenderer()
        {
            // Initialise all shape containers for re-use later on
            for (int i = 0; i < MAX_SHAPES; i++)
	        {
		        _shapes[i] = new Shape();   
                _filledShapes[i] = new Shape();                               
	        }
        }

        public static DebugRenderer Current
        {
            get
            {
                if (_instance == null)
                {
                    throw new InvalidOperationException(
                        "No debug renderer has been created. Use DebugRenderer.Create to create one.");
                }

                return _instance;
            }
        }

        public static DebugRenderer Create(GraphicsDevice graphicsDevice, SpriteFont spriteFont)
        {
            // Ideally, this would be a private method only callable from the engine controlling the debug renderer; but A) we're not using a container...
            // ...we're just using a singleton, and B) it doesn't make sense to pass a DebugRenderer around when its renderDebug function only make sense when...
            // ...called within the context of the Engine class
            if (_instance != null)
            {
                // A second Create returns the existing instance and ignores the device and font it
                // was given.
                return _instance;
            }

            DebugRenderer newInstance = new DebugRenderer
            {
                _primitiveBatch = new PrimitiveBatch(graphicsDevice),
                _spriteBatch = new SpriteBatch(graphicsDevice)
            };

            _instance = newInstance;
            newInstance._spriteFont = spriteFont;
            newInstance._debugText = new List<DebugText>();

            return newInstance;
        }

        public Vector2 MeasureText(string text)
        {
            return _spriteFont.MeasureString(text);
        }

        /// <summary>
        /// The projection applies to the shapes only; text goes through SpriteBatch.Begin with no
        /// matrix, so text positions are in screen pixels.
        /// </summary>
        public void SetProjection(Matrix matrix)
        {
            _primitiveBatch.SetProjection(matrix);
        }

        public void Clear()
        {
            // Only the first _numShapes containers were used since the last Clear, so only those
            // need emptying.
            for (var i = 0; i < _numShapes; i++)
            {
                _shapes[i].Vectors.Clear();
            }
            _numShapes = 0;

            for (var i = 0; i < _numFilledShapes; i++)
            {
                _filledShapes[i].Vectors.Clear();
            }
            _numFilledShapes = 0;

            _debugText.Clear();
        }

        public void AddCircle(float x, float y, float radius, Int32 sides, Color color)
        {
            var newShape = _shapes[_numShapes];

            newShape.Color = color;
            // With sides = 4 the step is about 1.571, and theta takes the values 6.283, 4.712,
            // 3.142, 1.571 and 0. That gives five segments of two vertices each; the last one
            // retraces the first, because the loop runs on down to -1.
            float step = MathHelper.TwoPi / sides;

            for (float theta = MathHelper.TwoPi; theta >= -1f; theta -= step)
            {
                newShape.Vectors.Add(new Vector2(radius * (float)Math.Cos(theta) + x, radius * (float)Math.Sin(theta) + y));
                // End verts cannot be repeated for line loops, so generate them up here.
                newShape.Vectors.Add(new Vector2(radius * (float)Math.Cos(theta - step) + x,
                    radius * (float)Math.Sin(theta - step) + y));
            }

            _shapes[_numShapes++] = newShape;
        }

        public void AddRectangle(float x, float y, float width, float height, Color color)
        {
            var newShape = _shapes[_numShapes];
            newShape.Color = color;

            // Each edge is written as its own start and end pair because Render draws line lists,
            // so every corner appears twice.
            newShape.Vectors.Add(new Vector2(x, y));
            newShape.Vectors.Add(new Vector2(x, y + height));

            newShape.Vectors.Add(new Vector2(x, y + height));
            newShape.Vectors.Add(new Vector2(x + width, y + height));

            newShape.Vectors.Add(new Vector2(x + width, y + height));
            newShape.Vectors.Add(new Vector2(x + width, y));

            newShape.Vectors.Add(new Vector2(x + width, y));
            newShape.Vectors.Add(new Vector2(x, y));

            _shapes[_numShapes++] = newShape;
        }

        public void AddFilledRect(Vector2 leftTop, Vector2 bottomRight, Color color)
        {
            // Two triangles that share the leftTop to bottomRight diagonal cover the rectangle
            // between the two corners.
            var newShape = _filledShapes[_numFilledShapes];


            // Triangle 1.
            newShape.Vectors.Add(new Vector2(leftTop.X, leftTop.Y));
            newShape.Vectors.Add(new Vector2(bottomRight.X, bottomRight.Y));
            newShape.Vectors.Add(new Vector2(leftTop.X, bottomRight.Y));

            // Triangle 2.
            newShape.Vectors.Add(new Vector2(leftTop.X, leftTop.Y));
            newShape.Vectors.Add(new Vector2(bottomRight.X, leftTop.Y));
            newShape.Vectors.Add(new Vector2(bottomRight.X, bottomRight.Y));

            newShape.Color = color;

            _filledShapes[_numFilledShapes++] = newShape;
        }

        public void AddVectors(List<Vector2> vectors, Color color)
        {
            var newShape = _shapes[_numShapes];

            newShape.Color = color;

            // The points are copied into the pooled Shape, so the caller's list can be thrown
            // away. Render draws them as a line list, so they should come in start and end pairs;
            // two points make one segment.
            newShape.Vectors.AddRange(vectors);

            _shapes[_numShapes++] = newShape;
        }

        public void AddText(string text, Vector2 position)
        {
            // Unlike the pooled shapes, text allocates a new DebugText on every call; Clear
            // empties the list.
            DebugText debugText = new DebugText
            {
                Color = Color.White,
                Position = position,
                Text = text
            };

            _debugText.Add(debugText);
        }

        public void Render()
        {
            for (var i = 0; i < _numShapes; i++)
            {
                // Each shape gets its own Begin and End, so every shape is sent as a separate
                // batch.
                _primitiveBatch.Begin(PrimitiveType.LineList);
                for (var j = 0; j < _shapes[i].Vectors.Count; j++)
                {
                    _primitiveBatch.AddVertex(_shapes[i].Vectors[j], _shapes[i].Color);
                }
                _primitiveBatch.End();
            }

            for (var i = 0; i < _numFilledShapes; i++)
            {
                _primitiveBatch.Begin(PrimitiveType.TriangleList);
                for (var j = 0; j < _filledShapes[i].Vectors.Count; j++)
                {
                    _primitiveBatch.AddVertex(_filledShapes[i].Vectors[j], _filledShapes[i].Color);
                }
                _primitiveBatch.End();
            }

            // Text is drawn after all the shapes, so it appears on top of them.
            _spriteBatch.Begin();

            foreach (var d in _debugText)
            {
                _spriteBatch.DrawString(_spriteFont, d.Text, d.Position, Color.White);
            }

            _spriteBatch.End();
        }
    }
}
