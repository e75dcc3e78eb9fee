/*
 * Builds and animates a batch of tapered, waving flagellum meshes in screen space. The constructor
 * creates a material, one template flagellum in _flagellaVertices, and an index pattern for up to
 * 50 flagella that is uploaded once. Each frame, Update stores the game time, and AddFlagellum
 * copies the template into the next free slot of _dynamicVertices with a time-based sideways
 * wobble. Draw then resets the count so the next frame fills slots from the start, and calls past
 * 50 in one frame are dropped.
 */
using System;
using PelraFen;
using PelraFen.Effects;
using PelraFen.Renderer;
using PelraFen.Shapes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Vector2 = Microsoft.Xna.Framework.Vector2;

namespace Nucleus.Entities
{
    public class FlagellaBuffer
    {
        private const int FlagellaSegmentCount = 20;
        private const int FlagellaSegmentHeight = 20;
        private const int FlagellaFirstSegmentWidth = 3;
        private const int MaxFlagellaPerFrame = 50;
        /// <summary>
        /// Each flagellum has 20 vertex pairs plus one tip vertex (41), joined by 39 triangles,
        /// giving 39 * 3 = 117 indices.
        /// </summary>
        private const int IndexesPerFlagellum = 117;
        private const int VertexesPerFlagellum = 41;

        private readonly Matrix _projection;
        private readonly Material _flagellaMaterial;

        private readonly TwoDTexturedVertex[] _dynamicVertices;
        private TwoDTexturedVertex[] _flagellaVertices;
        private short[] _indices;

        private readonly int _vertexBufferHandle;
        private int _indexBufferHandle;

        private int _flagellaCount;
        private SceneDefinition _sceneDefinition;
        private double _time;

        public FlagellaBuffer()
        {
            // Maps screen pixels with the origin at the top left and y growing downward.
            _projection = Matrix.CreateOrthographicOffCenter(0, Engine.Instance.GetScreenWidth(), Engine.Instance.GetScreenHeight(), 0, 0, 1);

            _flagellaMaterial = new Material();
            // These four bytes make a 1x1 texture, so the whole flagellum samples a single colour.
            var whitePixel = new byte[] { 202, 247, 73, 255 };
            _flagellaMaterial.TextureHandle = Engine.Instance.CreateTexture("ProkaryoticFlagellum", 1, 1, ref whitePixel);
            _flagellaMaterial.EffectHandle = Engine.Instance.CreateEffectFromFile("Shaders\\Textured2D");
            Engine.Instance.RegisterMaterial(_flagellaMaterial);

            CreateVertices();
            CreateIndices();

            // Holds up to 50 flagella for one frame; flagellum n occupies entries n*41 to n*41+40.
            _dynamicVertices = new TwoDTexturedVertex[MaxFlagellaPerFrame*VertexesPerFlagellum];
            _vertexBufferHandle = Engine.Instance.CreateVertexBuffer(BufferType.Dynamic, TwoDTexturedVertex.VertexDecl, VertexesPerFlagellum*MaxFlagellaPerFrame*3, BufferUsage.WriteOnly);
            _sceneDefinition = new SceneDefinition()
                                   {
                                       ClearScreen = false,
                                       UseRenderTarget = false,
                                       Transform = Matrix.Identity
                                   };
        }

        private void CreateVertices()
        {
            _flagellaVertices = new TwoDTexturedVertex[VertexesPerFlagellum];

            // Each pass writes one row of two vertices. Row r = i/2 sits at y = r*20, is centred
            // on x = 1.5, and narrows by 0.15 per row: row 0 is 3 wide, and row 19 is 3 - 2.85 =
            // 0.15 wide at y = 380.
            for (int i = 0; i < VertexesPerFlagellum - 1; i += 2)
            {
                var pos = (i/2)*FlagellaSegmentHeight;

                var xwidth = FlagellaFirstSegmentWidth - ((i/2)*0.15f);

                _flagellaVertices[i].Position = new Vector2((FlagellaFirstSegmentWidth/2f) - (xwidth/2f), pos);
                // The v coordinate runs from 0 at the base toward 1 at the tip, which sits at y =
                // 400.
                _flagellaVertices[i].TexCoords = new Vector2(0.0f, pos/400f);
                _flagellaVertices[i + 1].Position = new Vector2((FlagellaFirstSegmentWidth/2f) + (xwidth/2f), pos);
                _flagellaVertices[i + 1].TexCoords = new Vector2(1, pos/400f);
            }

            // The single tip vertex closes the taper at y = 20*20 = 400, centred horizontally.
            _flagellaVertices[VertexesPerFlagellum - 1].Position = new Vector2(FlagellaFirstSegmentWidth/2f, FlagellaSegmentCount*FlagellaSegmentHeight);
            _flagellaVertices[VertexesPerFlagellum - 1].TexCoords = new Vector2(0.5f, 1f);
        }

        private void CreateIndices()
        {
            _indices = new short[MaxFlagellaPerFrame*IndexesPerFlagellum];

            short i = 0;
            short ii = 0;
            for (int j = 0; j < MaxFlagellaPerFrame; j++)
            {
                // Triangle k uses vertices k, k+1 and k+2 of this flagellum. Swapping the first
                // two on odd k keeps every triangle in the same winding, as in a triangle strip.
                // The last triangle, k = 38, uses vertices 38, 39 and the tip, 40.
                for (short k = 0; k < VertexesPerFlagellum - 2; k++)
                {
                    if (k%2 == 0)
                    {
                        _indices[i + k*3] = (short) (ii + k + 0);
                        _indices[i + k*3 + 1] = (short) (ii + k + 1);
                        _indices[i + k*3 + 2] = (short) (ii + k + 2);
                    }
                    else
                    {
                        _indices[i + k*3] = (short) (ii + k + 1);
                        _indices[i + k*3 + 1] = (short) (ii + k + 0);
                        _indices[i + k*3 + 2] = (short) (ii + k + 2);
                    }
                }
                i += IndexesPerFlagellum;
                // Moves to the next flagellum's vertex block; the largest index, 49*41 + 40 =
                // 2049, fits in a short.
                ii += VertexesPerFlagellum;
            }

            // The index pattern never changes, so it is uploaded once here rather than per frame.
            _indexBufferHandle = Engine.Instance.CreateIndexBuffer(BufferType.Dynamic, typeof(short), IndexesPerFlagellum*MaxFlagellaPerFrame, BufferUsage.WriteOnly);
            Engine.Instance.SetDynamicIndexBufferData(_indexBufferHandle, _indices, 0, IndexesPerFlagellum*MaxFlagellaPerFrame, SetDataOptions.Discard);
        }

        public void AddFlagellum(Vector2 position, float wavelength, float amplitude)
        {
            // Extra flagella are silently dropped until Draw resets the count.
            if (_flagellaCount == MaxFlagellaPerFrame)
            {
                return;
            }

            var wobble = Vector2.Zero;

            var beforeLastVertex = _flagellaVertices.Length - 1;

            var vertexOffset = _flagellaCount*VertexesPerFlagellum;
            for (int i = 0; i < beforeLastVertex; i += 2)
            {
                // Only row 0 (i = 0) is skipped, so the base stays anchored at position while
                // higher rows sway.
                if (i > 1)
                {
                    // The taper grows from the base: at i = 20 it is (20/41)^0.9, about 0.52, so
                    // the sway increases toward the tip. The phase divides seconds by wavelength,
                    // so wavelength acts as the period in seconds. The 0.1*i term shifts each row
                    // so the wave travels along the flagellum.
                    var taper = Math.Pow((float) i/VertexesPerFlagellum, 0.9f);
                    wobble.X = (float) (Math.Sin((_time/1000f)/wavelength*MathHelper.TwoPi + 0.1f*i)*amplitude*taper)
                               + ((float)(Math.Cos((_time / 1000f) / wavelength * MathHelper.TwoPi + 0.1f * i)*taper));
                }

                // Only X is offset, so rows keep their vertical spacing and both vertices of a row
                // move together sideways.
                _dynamicVertices[vertexOffset + i].Position = _flagellaVertices[i].Position + position + wobble;
                _dynamicVertices[vertexOffset + i].TexCoords = _flagellaVertices[i].TexCoords;
                _dynamicVertices[vertexOffset + i + 1].Position = _flagellaVertices[i + 1].Position + position + wobble;
                _dynamicVertices[vertexOffset + i + 1].TexCoords = _flagellaVertices[i + 1].TexCoords;
            }
            // The tip uses the sine term alone at full amplitude, with no taper and no cosine
            // term.
            wobble.X = (float) Math.Sin((_time/1000f)/wavelength*2*MathHelper.Pi + 0.1f*beforeLastVertex)*amplitude;
            _dynamicVertices[vertexOffset + _flagellaVertices.Length - 1].Position = _flagellaVertices[beforeLastVertex].Position + position + wobble;
            _dynamicVertices[vertexOffset + _flagellaVertices.Length - 1].TexCoords = _flagellaVertices[beforeLastVertex].TexCoords;

            _flagellaCount++;
        }

        public void Update(GameTime gameTime)
        {
            // Stored in milliseconds; AddFlagellum divides by 1000 to work in seconds.
            _time = gameTime.TotalGameTime.TotalMilliseconds;
        }

        public void Draw(Matrix translation)
        {
            if (_flagellaCount == 0)
            {
                return;
            }

            // Resetting here makes the next frame's AddFlagellum calls overwrite slots from the
            // front.
            _flagellaCount = 0;
        }
    }
}
