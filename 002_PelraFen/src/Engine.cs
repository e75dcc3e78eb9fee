/*
 * Central rendering and asset hub for the game, used as one instance that Initialise creates and
 * Instance returns. Assets come from the top content manager or are created on the device, and are
 * stored in fixed arrays inside EngineResources. Callers get integer handles for them, and name
 * caches make repeated loads return the same handle. Each frame runs BeginFrame, then BeginScene,
 * the Add* methods and RenderScene for every scene, and finally EndFrame. Add* calls fill the
 * per-frame arrays in FrameData, RenderScene turns the items added since BeginScene into commands
 * in the shared RenderCommandQueue, and EndFrame appends an End marker and replays every command
 * on the GraphicsDevice.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using NLog;

using PelraFen.Debug;
using PelraFen.Effects;
using PelraFen.Renderer;
using PelraFen.Utility;

namespace PelraFen
{
    /// <summary>
    /// The constructor is private, so an instance can only come from Initialise, which stores it in
    /// _instance for Instance to return.
    /// </summary>
    public class Engine
    {
        /// <summary>
        /// Capacities of the resource arrays built in InitializeResources. Handles are indexes into
        /// these arrays, and the create and load methods write at the current count without
        /// comparing it to these limits.
        /// </summary>
        private const int MAX_TEXTURES                  = 512;
        private const int MAX_EFFECTS                   = 512;
        private const int MAX_MATERIALS                 = 1024;
        private const int MAX_SPRITEFONTS               = 16;
        private const int MAX_VERTEXBUFFERS             = 256;
        private const int MAX_INDEXBUFFERS              = 256;
        /// <summary>
        /// Per-frame capacities for FrameData. Sprites, vertex buffer infos and strings use fixed
        /// arrays of these sizes, while geometries start at GEOMETRY_INFO_INITIAL_COUNT and double
        /// whenever they fill up.
        /// </summary>
        private const int MAX_FRAME_SPRITES             = 65536;
        private const int MAX_FRAME_VERTEXBUFFERS       = 1024;
        private const int MAX_FRAME_STRINGS             = 256;
        private const int GEOMETRY_INFO_INITIAL_COUNT   = 256;
        /// <summary>
        /// Starting length of _geometryBatches; AddGeometryToScene doubles it when every slot is
        /// taken, for example from 32 to 64.
        /// </summary>
        private const int MAX_GEOMETRY_BATCHES          = 32;
        /// <summary>
        /// Size of EngineResources.BlendStates. InitialiseBlendStates fills ten slots, leaving 22
        /// for RegisterBlendState, and every index fits the six bits the sprite sort key reserves
        /// for blend states.
        /// </summary>
        private const int MAX_BLENDSTATES               = 32;

        /// <summary>
        /// One logger shared by all instances, used to trace asset loading and material
        /// registration.
        /// </summary>
        private static NLog.Logger _logger = Logging.GetLogger("Engine");
        /// <summary>
        /// The static constructor runs once, before the first use of the Engine type, so Soot.Init
        /// has run before any instance is built.
        /// </summary>
        static unsafe Engine()
        {
            Soot.Init();
        }

        //--------------------------------------------------------------------------------------------------------------------------
        // Data members
        //--------------------------------------------------------------------------------------------------------------------------
        private readonly GraphicsDevice _graphicsDevice;
        /// <summary>
        /// Command list that RenderScene and EndFrame write and ExecuteRenderCommands replays;
        /// BeginFrame rewinds CommandCount to zero each frame.
        /// </summary>
        private readonly RenderCommandQueue _renderCommandQueue;
        /// <summary>
        /// Holds every resource array and its count. InitializeResources replaces the whole value,
        /// which is how UnloadAssets resets all handles at once.
        /// </summary>
        private EngineResources _engineResources;
        /// <summary>
        /// Per-frame draw lists and their counts. BeginFrame rewinds the counts but keeps the
        /// arrays, so the storage is reused frame after frame.
        /// </summary>
        private FrameData _frameData;
        /// <summary>
        /// Maps an asset name to its handle and texture. 2D loads, cube loads and CreateTexture
        /// share this map; render targets are never added to it.
        /// </summary>
        private readonly Dictionary<string, KeyValuePair<int, Texture>> _textureCache;
        /// <summary>
        /// Maps shader name to handle and effect; only effects that loaded successfully are added.
        /// </summary>
        private readonly Dictionary<string, KeyValuePair<int, Effect>> _effectCache;
        /// <summary>
        /// Maps font name to handle and font so each font file is loaded once.
        /// </summary>
        private readonly Dictionary<string, KeyValuePair<int, SpriteFont>> _spriteFontCache;
        private readonly Dictionary<int, Material> _materialCache;
        /// <summary>
        /// Handle of the placeholder texture, which GetTextureByHandle returns for handles outside
        /// the valid range.
        /// </summary>
        private int _placeholderTextureHandle;

        /// <summary>
        /// Shared SpriteBatch for sprites and text. UnloadAssets disposes it, and
        /// InitializeResources creates a replacement.
        /// </summary>
        private SpriteBatch _spriteBatch;

        /// <summary>
        /// Geometry batches keyed by packet hash. AddGeometryToScene creates them on demand and
        /// FindGeometryBatch searches them linearly; only the first _numGeometryBatches entries are
        /// valid.
        /// </summary>
        private GeometryBatch[] _geometryBatches;
        private int _numGeometryBatches;
        //--------------------------------------------------------------------------------------------------------------------------

        private static Engine _instance;

        private int _effectId;

        /// <summary>
        /// Start of the current scene inside each frame array. BeginScene sets these to the current
        /// counts, and the Add*RenderCommand methods treat first..Num-1 as the scene's items.
        /// Example: if an earlier scene left 40 sprites and this scene adds 15, the sprite command
        /// covers indexes 40 to 54 with NumItems 15.
        /// </summary>
        private int _firstSpriteInfoSceneIndex;
        private int _firstVertexBufferSceneIndex;
        private int _firstGeometrySceneIndex;
        private int _firstStringSceneIndex;

        /// <summary>
        /// Set by BeginScene and cleared by RenderScene. The sprite, quad, vertex buffer and string
        /// Add methods throw while it is false, so their items can't fall outside a scene's
        /// recorded range.
        /// </summary>
        private bool _beginSceneCalled;

        private static readonly unsafe SpriteInfo*[] _lostk = new SpriteInfo*[30];
        private static unsafe SpriteInfo*[] _histk = new SpriteInfo*[30];

        /// <summary>
        /// Every load goes through the manager on top of this stack. CreateNewContentManager pushes
        /// a new one and UnloadAssets pops it again.
        /// </summary>
        private readonly Stack<ForceableContentManager> _contentManagers;

        #region Constructors and Initialisation

        /// <summary>
        /// The order of steps matters here. The content manager stack and the texture cache must
        /// exist before InitializeResources, because that method loads the placeholder texture
        /// through them. The frame arrays are set up last and are left alone by later
        /// InitializeResources calls.
        /// </summary>
        private Engine(GraphicsDevice graphicsDevice, ContentManager contentManager, RenderCommandQueue renderCommandQueue)
        {
            _graphicsDevice = graphicsDevice;
            _renderCommandQueue = renderCommandQueue;

            _contentManagers = new Stack<ForceableContentManager>();
            // The manager that was passed in is not kept. Its service provider and root directory
            // seed a ForceableContentManager, which becomes the bottom of the stack, so asset
            // paths resolve against the same root.
            _contentManagers.Push(new ForceableContentManager(contentManager.ServiceProvider, contentManager.RootDirectory));

            // Seeds the shared generator from the clock. The long tick count is cast to int, so
            // only its low 32 bits become the seed.
            GlobalState.Random = new FastRandom((int)DateTime.Now.Ticks);

            _textureCache = new Dictionary<string, KeyValuePair<int, Texture>>();
            _spriteFontCache = new Dictionary<string, KeyValuePair<int, SpriteFont>>();
            _materialCache = new Dictionary<int, Material>();
            _effectCache = new Dictionary<string, KeyValuePair<int, Effect>>();

            // Start ids at one because 0 will mean "invalid id"/"null".
            // These handles will always be valid because they reference assets held by the engine, and will never be removed.           
            _effectId = 1;

            // Must come after the caches are created, since the placeholder load reads and writes
            // _textureCache.
            InitializeResources();

            // These arrays are sized once, here. UnloadAssets rebuilds EngineResources but not
            // these, so they keep their size across unloads.
            _frameData.Sprites = new SpriteInfo[MAX_FRAME_SPRITES];
            _frameData.VertexBufferInfos = new IndexedVertexBufferInfo[MAX_FRAME_VERTEXBUFFERS];
            _frameData.Geometries = new GeometryInfo[GEOMETRY_INFO_INITIAL_COUNT];
            _frameData.Strings = new StringInfo[MAX_FRAME_STRINGS];
        }

        /// <summary>
        /// Fixed blend-state handles: 0 AlphaBlend, 1 Additive, 2 NonPremultiplied, 3 Opaque, and 4
        /// to 9 the PsBlendState modes. RenderSprites reads BlendStates at the index taken from
        /// Material.BlendStateHandle, so materials refer to blend states by these numbers.
        /// </summary>
        private void InitialiseBlendStates()
        {
            _engineResources.BlendStates[0] = BlendState.AlphaBlend;
            _engineResources.BlendStates[1] = BlendState.Additive;
            _engineResources.BlendStates[2] = BlendState.NonPremultiplied;
            _engineResources.BlendStates[3] = BlendState.Opaque;
            _engineResources.BlendStates[4] = PsBlendState.Multiply;
            _engineResources.BlendStates[5] = PsBlendState.Screen;
            _engineResources.BlendStates[6] = PsBlendState.Darken;
            _engineResources.BlendStates[7] = PsBlendState.Lighten;
            _engineResources.BlendStates[8] = PsBlendState.LinearDodge;
            _engineResources.BlendStates[9] = PsBlendState.LinearBurn;
            _engineResources.BlendStateCount = 10;
        }

        /// <summary>
        /// Builds fresh resource arrays, so every earlier handle stops meaning anything. Texture
        /// and effect counts start at 1, which keeps slot 0 null and lets handle 0 stand for none.
        /// Fonts, buffers and materials start at 0. The placeholder is loaded before
        /// StandardMaterials.Create runs, so it exists whenever that call needs a texture.
        /// </summary>
        private void InitializeResources()
        {
            _engineResources = new EngineResources
                                {
                                    Textures = new Texture[MAX_TEXTURES],
                                    Effects = new Effect[MAX_EFFECTS],
                                    Materials = new Material[MAX_MATERIALS],
                                    SpriteFont = new SpriteFont[MAX_SPRITEFONTS],
                                    VertexBuffers = new VertexBuffer[MAX_VERTEXBUFFERS],
                                    IndexBuffers = new IndexBuffer[MAX_INDEXBUFFERS],
                                    BlendStates = new BlendState[MAX_BLENDSTATES],
                                    EffectCount = 1, // id 0 means none/null.                
                                    TextureCount = 1, // id 0 means none/null.
                                    SpriteFontCount = 0,
                                    VertexBufferCount = 0,
                                    IndexBufferCount = 0,
                                    MaterialCount = 0
                                };

            // With an empty texture cache, as on a fresh engine or after UnloadAssets, this load
            // takes handle 1.
            _placeholderTextureHandle = LoadTextureFromFile(@"Textures\Placeholder");

            // Runs after the placeholder texture exists but before the blend-state table is
            // filled.
            StandardMaterials.Create(this);
            // A new SpriteBatch is needed on every call because UnloadAssets disposes the previous
            // one before calling here.
            _spriteBatch = new SpriteBatch(_graphicsDevice);

            // Any earlier batches are dropped along with the array; AddGeometryToScene creates new
            // ones as packets arrive.
            _geometryBatches = new GeometryBatch[MAX_GEOMETRY_BATCHES];
            _numGeometryBatches = 0;

            InitialiseBlendStates();
        }

        /// <summary>
        /// Throws InvalidOperationException until Initialise has run at least once.
        /// </summary>
        public static Engine Instance
        {
            get
            {
                if (_instance == null)
                {
                    throw new InvalidOperationException("The engine needs to be initialised before it can be used.");
                }
                return _instance;
            }
        }

        /// <summary>
        /// Each call builds a new Engine and replaces the stored instance; the previous instance's
        /// resources are not unloaded here.
        /// </summary>
        public static void Initialise(GraphicsDevice graphicsDevice, ContentManager contentManager, RenderCommandQueue renderCommandQueue)
        {
            _instance = new Engine(graphicsDevice, contentManager, renderCommandQueue);
        }

        /// <summary>
        /// Releases textures, effects and buffers, clears the name caches, unloads content managers
        /// and then rebuilds everything through InitializeResources. Every handle obtained before
        /// this call refers to the new arrays afterwards, so callers must reload or recreate what
        /// they still need.
        /// </summary>
        public void UnloadAssets()
        {
            // The first handle is always null/invalid/empty and shouldn't be disposed.
            for (var i = 1; i < _engineResources.TextureCount; ++i)
            {
                // Starts at 1 because slot 0 is never filled; the count marks the first unused
                // slot.
                _engineResources.Textures[i].Dispose();
            }
            _textureCache.Clear();

            for (var i = 1; i < _engineResources.EffectCount; ++i)
            {
                _engineResources.Effects[i].Dispose();
            }
            _effectCache.Clear();

            // Vertex and index buffer handles start at 0, so these loops begin at 0, unlike the
            // texture and effect loops.
            for (var i = 0; i < _engineResources.VertexBufferCount; ++i)
            {
                _engineResources.VertexBuffers[i].Dispose();
            }
            for (var i = 0; i < _engineResources.IndexBufferCount; ++i)
            {
                _engineResources.IndexBuffers[i].Dispose();
            }

            // Fonts are only dropped from the cache here; the content manager unload below
            // releases the loaded font objects.
            _spriteFontCache.Clear();
            _materialCache.Clear();

            // The top manager is popped only while another remains below it, so the one the
            // constructor created is never removed. Example: after one CreateNewContentManager
            // call there are two; this pops and unloads the newer one, and the next step unloads
            // the original.
            if (_contentManagers.Count > 1)
            {
                _contentManagers.Pop().Unload();
            }
            // Its assets were disposed above too: it must load them anew, not hand out the disposed ones.
            _contentManagers.Peek().Unload();

            // Checks IsDisposed so a SpriteBatch that was already disposed is not disposed again.
            if (_spriteBatch != null && !_spriteBatch.IsDisposed)
            {
                _spriteBatch.Dispose();
            }

            // Forces a collection right after the caches and managers let go of their objects,
            // before InitializeResources allocates the new set.
            GC.Collect();
                       
            // Reloads the placeholder and the standard materials through whichever manager is now
            // on top.
            InitializeResources();
        }

        /// <summary>
        /// Disposes every vertex and index buffer and rewinds both counts to 0, so the next create
        /// call returns handle 0 again. Handles kept from before then refer to whatever buffer is
        /// created next. Textures, effects and fonts are left untouched.
        /// </summary>
        public void UnloadVertexAndIndexBuffers()
        {
            for (var i = 0; i < _engineResources.VertexBufferCount; ++i)
            {
                _engineResources.VertexBuffers[i].Dispose();
            }
            _engineResources.VertexBufferCount = 0;

            for (var i = 0; i < _engineResources.IndexBufferCount; ++i)
            {
                _engineResources.IndexBuffers[i].Dispose();
            }
            _engineResources.IndexBufferCount = 0;
        }

        /// <summary>
        /// The new manager shares the current top's service provider and root directory. All later
        /// loads go to it until UnloadAssets pops it.
        /// </summary>
        public void CreateNewContentManager()
        {
            _contentManagers.Push(new ForceableContentManager(_contentManagers.Peek().ServiceProvider, _contentManagers.Peek().RootDirectory));
        }

        #endregion

        #region Miscellaneous

        /// <summary>
        /// Reads the device viewport at the moment of the call, and the viewport follows whatever
        /// render target is bound.
        /// </summary>
        public int GetScreenWidth()
        {
            return _graphicsDevice.Viewport.Width;
        }

        public int GetScreenHeight()
        {
            return _graphicsDevice.Viewport.Height;
        }

        /// <summary>
        /// TitleSafeArea is the part of the viewport meant to stay fully visible on a display; it
        /// is at most the full viewport size.
        /// </summary>
        public int GetSafeScreenWidth()
        {
            return _graphicsDevice.Viewport.TitleSafeArea.Width;
        }

        public int GetSafeScreenHeight()
        {
            return _graphicsDevice.Viewport.TitleSafeArea.Height;
        }

        /// <summary>
        /// Viewport width divided by height; for example 1280 by 720 gives about 1.78.
        /// </summary>
        public float GetViewportAspectRatio()
        {
            return _graphicsDevice.Viewport.AspectRatio;
        }

        #endregion

        #region Asset Loading

        /// <summary>
        /// Same as the two-argument overload with loadNew set to false.
        /// </summary>
        public T LoadContent<T>(string assetName)
        {
            return LoadContent<T>(assetName, false);
        }

        /// <summary>
        /// Loads through the top content manager and passes loadNew on to
        /// ForceableContentManager.Load. The result is returned directly and gets no engine handle.
        /// </summary>
        public T LoadContent<T>(string assetName, bool loadNew)
        {
            _logger.Info("Loading content file: {0}", assetName);

            return _contentManagers.Peek().Load<T>(assetName, loadNew);
        }

        #endregion

        #region Texture Management

        /// <summary>
        /// Returns the placeholder texture for handles below 0 or above TextureCount, so an invalid
        /// handle still draws something visible.
        /// </summary>
        public Texture GetTextureByHandle(int handle)
        {
            if (handle < 0 || handle > _engineResources.TextureCount)
            {
                return _engineResources.Textures[_placeholderTextureHandle];
            }
            return _engineResources.Textures[handle];
        }

        /// <summary>
        /// Returns -1 for an unknown name, unlike the 0 other methods use for none. Render targets
        /// are never found this way because they are not cached by name.
        /// </summary>
        public int GetTextureHandleByName(string textureName)
        {
            if (_textureCache.ContainsKey(textureName))
            {
                return _textureCache[textureName].Key;
            }

            return -1;
        }

        /// <summary>
        /// Looks the name up in the cache and returns its handle without loading again. Otherwise
        /// it loads the file and stores the texture at slot TextureCount. Example: with
        /// TextureCount 5 the texture goes to slot 5, the method returns 5 and the count becomes 6.
        /// If the content manager throws, nothing is cached and no slot is used.
        /// </summary>
        public int LoadTextureFromFile(string textureName)
        {
            _logger.Debug("Loading texture from file: {0}", textureName);

            if (_textureCache.ContainsKey(textureName))
            {
                _logger.Debug("Texture already loaded. Returning instance from cache");
                return _textureCache[textureName].Key;
            }

            // Loads as Texture2D, which is what the casts in the sprite and geometry renderers
            // expect.
            var texture = _contentManagers.Peek().Load<Texture2D>(textureName);
            _logger.Debug("Loaded texture");

            _textureCache.Add(textureName, new KeyValuePair<int, Texture>(_engineResources.TextureCount, texture));
            _engineResources.Textures[_engineResources.TextureCount] = texture;
            // Post-increment returns the slot just filled and moves the count to the next free
            // slot.
            return _engineResources.TextureCount++;
        }

        /// <summary>
        /// Shares _textureCache with 2D loads, so a name already loaded as a 2D texture returns
        /// that 2D handle instead of a cube.
        /// </summary>
        public int LoadCubeTextureFromFile(string textureName)
        {
            _logger.Debug("Loading cube texture from file: {0}", textureName);

            if (_textureCache.ContainsKey(textureName))
            {
                _logger.Debug("Texture already loaded. Returning instance from cache");
                return _textureCache[textureName].Key;
            }

            var texture = _contentManagers.Peek().Load<TextureCube>(textureName);
            _logger.Debug("Loaded texture");

            _textureCache.Add(textureName, new KeyValuePair<int, Texture>(_engineResources.TextureCount, texture));
            _engineResources.Textures[_engineResources.TextureCount] = texture;
            return _engineResources.TextureCount++;
        }

        /// <summary>
        /// Uses SurfaceFormat.Color, with four bytes per texel.
        /// </summary>
        public int CreateTexture(string textureName, int width, int height, ref byte[] textureData)
        {
            return CreateTexture(textureName, width, height, SurfaceFormat.Color, ref textureData);
        }

        /// <summary>
        /// Unlike the load methods, a duplicate name throws instead of returning the cached handle.
        /// The data length must match the texture size for its format; with Color, a 64 by 32
        /// texture needs 8192 bytes.
        /// </summary>
        public int CreateTexture(string textureName, int width, int height, SurfaceFormat surfaceFormat, ref byte[] textureData)
        {
            if (_textureCache.ContainsKey(textureName))
            {
                throw new InvalidOperationException("The texture " + textureName + " has already been created. Use GetTextureHandleByName to retrieve it.");
            }

            // The false argument creates the texture without mipmaps.
            var texture = new Texture2D(_graphicsDevice, width, height, false, surfaceFormat);
            texture.SetData(textureData);

            _textureCache.Add(textureName, new KeyValuePair<int, Texture>(_engineResources.TextureCount, texture));
            _engineResources.Textures[_engineResources.TextureCount] = texture;
            return _engineResources.TextureCount++;
        }

        /// <summary>
        /// Uses SurfaceFormat.Color.
        /// </summary>
        public int CreateRenderTarget(int width, int height)
        {
            return CreateRenderTarget(width, height, SurfaceFormat.Color);
        }

        /// <summary>
        /// The render target gets a handle but no name entry. It has no depth buffer, and with
        /// DiscardContents its contents are not kept when it is set on the device again, so each
        /// scene that targets it should clear or redraw it fully.
        /// </summary>
        public int CreateRenderTarget(int width, int height, SurfaceFormat surfaceFormat)
        {
            var renderTarget = new RenderTarget2D(_graphicsDevice, width, height, false, surfaceFormat, DepthFormat.None, 0, RenderTargetUsage.DiscardContents);

            _engineResources.Textures[_engineResources.TextureCount] = renderTarget;
            return _engineResources.TextureCount++;
        }

        /// <summary>
        /// Only works with Texture2D, and RenderTarget2D counts as one. A cube texture, or the null
        /// slot 0, makes the cast yield null and the method throws.
        /// </summary>
        public Vector2 GetTextureDimensions(int textureHandle)
        {
            var texture2D = _engineResources.Textures[textureHandle] as Texture2D;
            if (texture2D == null)
            {
                throw new InvalidOperationException("Only 2D textures have width and height.");
            }
            return new Vector2(texture2D.Width, texture2D.Height);
        }

        /// <summary>
        /// Bounds starts at (0,0) and has the texture's width and height.
        /// </summary>
        public Rectangle GetTextureBounds(int textureHandle)
        {
            var texture2D = _engineResources.Textures[textureHandle] as Texture2D;
            if (texture2D == null)
            {
                throw new InvalidOperationException("Only 2D textures have bounds.");
            }
            return texture2D.Bounds;
        }

        /// <summary>
        /// The buffer holds four bytes per texel, as SurfaceFormat.Color uses; a 256 by 128 texture
        /// gives a 131072-byte array.
        /// </summary>
        public byte[] GetTextureData(int textureHandle)
        {
            var texture2D = _engineResources.Textures[textureHandle] as Texture2D;
            if (texture2D == null)
            {
                throw new InvalidOperationException("Only 2D textures have width and height.");
            }

            var data = new byte[texture2D.Width * texture2D.Height * 4]; // 4 = RGBA
            texture2D.GetData(data);
            return data;
        }

        /// <summary>
        /// The array's total byte size must match what the texture's format and size require.
        /// </summary>
        public void SetTextureData<T>(int textureHandle, ref T[] data) where T : struct
        {
            var texture2D = _engineResources.Textures[textureHandle] as Texture2D;
            if (texture2D == null)
            {
                throw new InvalidOperationException("Cannot set data because texture isn't a Texture2D");
            }
            texture2D.SetData(data);
        }

        /// <summary>
        /// FileMode.Create replaces any existing file at filePath, and the PNG is written at the
        /// texture's full size.
        /// </summary>
        public void SaveTexture(int textureHandle, string filePath)
        {
            var texture2D = _engineResources.Textures[textureHandle] as Texture2D;
            if (texture2D == null)
            {
                throw new InvalidOperationException("Can only save Texture2D instances.");
            }

            using (var fileStream = File.Open(filePath, FileMode.Create))
            {
                texture2D.SaveAsPng(fileStream, texture2D.Width, texture2D.Height);
            }
        }        

        #endregion

        #region Effect Management

        /// <summary>
        /// Cached names return their handle at once. If the content manager was disposed or the
        /// file fails to load, the error is logged and 0 is returned. Other exceptions propagate.
        /// Failed names are not cached, so a later call tries to load them again.
        /// </summary>
        public int CreateEffectFromFile(string shaderName)
        {
            _logger.Debug("Loading shader: {0}", shaderName);

            if (_effectCache.ContainsKey(shaderName))
            {
                _logger.Debug("Shader already loaded. Returning instance from cache.");
                return _effectCache[shaderName].Key;
            }
            
            Effect effect = null;
            try
            {
                effect = _contentManagers.Peek().Load<Effect>(shaderName);
            }
            catch (ObjectDisposedException)
            {
                _logger.Error("The content manager was disposed");
            }
            catch (ContentLoadException cle)
            {
                _logger.Error("There was an error while loading the file: {0}. '{1}'", shaderName, cle.Message);
            }

            if (effect == null) return 0; // id 0 means none/null.

            _effectCache.Add(shaderName, new KeyValuePair<int, Effect>(_engineResources.EffectCount, effect));
            _engineResources.Effects[_engineResources.EffectCount] = effect;
            _logger.Debug("Succesfully loaded shader. Effect handle is {0}", _engineResources.EffectCount);

            // Post-increment: returns the slot just filled, then advances the count.
            return _engineResources.EffectCount++;
        }

        /// <summary>
        /// Returns null for out-of-range handles; handle 0 also yields null because slot 0 is never
        /// filled.
        /// </summary>
        public Effect GetEffectByHandle(int handle)
        {
            if (handle < 0 || handle > _engineResources.EffectCount)
            {
                return null;
            }

            return _engineResources.Effects[handle];
        }

        /// <summary>
        /// The clone gets its own slot and handle but no name entry, so parameter values set on it
        /// stay separate from the original effect's.
        /// </summary>
        public int CloneEffect(int effectHandle)
        {
            var effect = GetEffectByHandle(effectHandle);
            if (effect == null)
            {
                throw new InvalidOperationException("Effect instance referenced by 'effectHandle' doesn't exist. Follow the white rabbit.");
            }

            var clonedEffect = effect.Clone();
            _engineResources.Effects[_engineResources.EffectCount] = clonedEffect;
            return _engineResources.EffectCount++;
        }

        #endregion

        #region SpriteFont Management

        /// <summary>
        /// Font handles start at 0, unlike texture and effect handles. A name already loaded
        /// returns its cached handle.
        /// </summary>
        public int CreateSpriteFontFromFile(string fontName)
        {
            if (_spriteFontCache.ContainsKey(fontName))
            {
                return _spriteFontCache[fontName].Key;
            }

            var spriteFont = _contentManagers.Peek().Load<SpriteFont>(fontName);

            _spriteFontCache.Add(fontName, new KeyValuePair<int, SpriteFont>(_engineResources.SpriteFontCount, spriteFont));
            _engineResources.SpriteFont[_engineResources.SpriteFontCount] = spriteFont;
            return _engineResources.SpriteFontCount++;
        }

        /// <summary>
        /// Returns null instead of throwing for out-of-range handles.
        /// </summary>
        public SpriteFont GetSpriteFontByHandle(int spriteFontHandle)
        {
            if (spriteFontHandle < 0 || spriteFontHandle > _engineResources.SpriteFontCount)
            {
                return null;
            }
            return _engineResources.SpriteFont[spriteFontHandle];
        }

        /// <summary>
        /// Measures with the font's own metrics and returns the width and height of the whole
        /// string in pixels; an out-of-range handle throws.
        /// </summary>
        public Vector2 MeasureText(string text, int spriteFontHandle)
        {
            if (spriteFontHandle < 0 || spriteFontHandle > _engineResources.SpriteFontCount)
            {
                throw new ArgumentOutOfRangeException(string.Format("No font with Id {0} has been created.", spriteFontHandle));
            }
            return _engineResources.SpriteFont[spriteFontHandle].MeasureString(text);
        }

        #endregion

        #region VertexBuffer and IndexBuffer Management

        /// <summary>
        /// BufferType.Dynamic selects DynamicVertexBuffer, and any other value creates a plain
        /// VertexBuffer. Handles start at 0 and are handed out again after
        /// UnloadVertexAndIndexBuffers.
        /// </summary>
        public int CreateVertexBuffer(BufferType vertexBufferType, VertexDeclaration vertexDeclaration, int vertexCount, Microsoft.Xna.Framework.Graphics.BufferUsage usage)
        {
            VertexBuffer buffer;
            if (vertexBufferType == BufferType.Dynamic)
            {
                buffer = new DynamicVertexBuffer(_graphicsDevice, vertexDeclaration, vertexCount, usage);
            }
            else
            {
                buffer = new VertexBuffer(_graphicsDevice, vertexDeclaration, vertexCount, usage);
            }

            _engineResources.VertexBuffers[_engineResources.VertexBufferCount] = buffer;
            return _engineResources.VertexBufferCount++;
        }

        /// <summary>
        /// Replaces the buffer contents from the start; the data must fit the buffer's vertex
        /// count.
        /// </summary>
        public void SetVertexBufferData<TVertex>(int vertexBufferHandle, TVertex[] data) where TVertex : struct
        {
            _engineResources.VertexBuffers[vertexBufferHandle].SetData(data);
        }

        /// <summary>
        /// Casts to DynamicVertexBuffer, so a handle created with any other BufferType throws
        /// InvalidCastException.
        /// </summary>
        public void SetDynamicVertexBufferData<TVertex>(int vertexBufferHandle, int offsetInBytes, TVertex[] data, int startIndex, int elementCount, int vertexStride, SetDataOptions options) where TVertex : struct
        {
            ((DynamicVertexBuffer)_engineResources.VertexBuffers[vertexBufferHandle]).SetData(offsetInBytes, data, startIndex, elementCount, vertexStride, options);
        }

        /// <summary>
        /// indexType gives the element type of each index, such as short or int, which sets the
        /// per-index size.
        /// </summary>
        public int CreateIndexBuffer(BufferType indexBufferType, Type indexType, int indexCount, Microsoft.Xna.Framework.Graphics.BufferUsage usage)
        {
            IndexBuffer buffer;

            if (indexBufferType == BufferType.Dynamic)
            {
                buffer = new DynamicIndexBuffer(_graphicsDevice, indexType, indexCount, usage);
            }
            else
            {
                buffer = new IndexBuffer(_graphicsDevice, indexType, indexCount, usage);
            }

            _engineResources.IndexBuffers[_engineResources.IndexBufferCount] = buffer;
            return _engineResources.IndexBufferCount++;
        }

        /// <summary>
        /// Writes from the start of the buffer; the array must fit its index count.
        /// </summary>
        public void SetIndexBufferData<T>(int indexBufferHandle, T[] data) where T : struct
        {
            _engineResources.IndexBuffers[indexBufferHandle].SetData(data);
        }

        /// <summary>
        /// Casts to DynamicIndexBuffer, so only buffers created as BufferType.Dynamic work here.
        /// </summary>
        public void SetDynamicIndexBufferData<T>(int indexBufferHandle, T[] data, int startIndex, int elementCount, SetDataOptions options) where T : struct
        {
            ((DynamicIndexBuffer)_engineResources.IndexBuffers[indexBufferHandle]).SetData(data, startIndex, elementCount, options);
        }

        #endregion

        #region Material Management

        /// <summary>
        /// Loads the texture, or reuses a cached one, then wraps it in a new registered Material. A
        /// new material is registered on every call, even for a name seen before;
        /// TryGetMaterialHandle can find an existing one with the same sort key.
        /// </summary>
        public Material CreateMaterial(string textureName)
        {
            var textureHandle = LoadTextureFromFile(textureName);

            var material = new Material { TextureHandle = textureHandle };
            RegisterMaterial(material);
            return material;
        }

        /// <summary>
        /// Stores the material and assigns it the next handle first, then binds each named effect
        /// parameter from the material's effect. If that effect slot is null, as slot 0 always is,
        /// binding is skipped but the material stays registered. An unknown parameter name throws
        /// after the material has already taken its slot.
        /// </summary>
        public void RegisterMaterial(Material mat)
        {
            _logger.Debug("Registering material");

            _engineResources.Materials[_engineResources.MaterialCount] = mat;
            mat.MaterialHandle = _engineResources.MaterialCount++;

            var effect = _engineResources.Effects[mat.EffectHandle];
            if (effect == null)
            {
                return;
            }

            for (var i = 0; i < mat.EffectParameterBindings.Count; ++i)
            {
                // The collection's name indexer returns null for a name the effect does not
                // declare, which the check below turns into an exception.
                var param = effect.Parameters[mat.EffectParameterBindings[i].ParameterName];
                if (param == null)
                {
                    throw new InvalidOperationException("There is no parameter in this shader (whatever it is, can't tell you. Sorry) with a parameter called '" + mat.EffectParameterBindings[i].ParameterName + "'.");
                }

                mat.EffectParameterBindings[i].Parameter = param;
            }

            _logger.Debug("Material handle is {0}", mat.MaterialHandle);
        }

        /// <summary>
        /// Linear search by sort key. The first registered material with an equal key replaces the
        /// caller's reference, so the caller ends up with that instance and its handle.
        /// </summary>
        public bool TryGetMaterialHandle(ref Material material)
        {
            for (var i = 0; i < _engineResources.MaterialCount; ++i)
            {
                if (material.GetMaterialSortKey() == _engineResources.Materials[i].GetMaterialSortKey())
                {
                    material = _engineResources.Materials[i];
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Compares the blend factors, functions, write channels and sample mask. If an equal state
        /// is already stored, its index is returned; for example a new BlendState matching
        /// BlendState.Additive returns 1. Otherwise the state is appended at the next index.
        /// </summary>
        public int RegisterBlendState(BlendState blendState)
        {
            for (var i = 0; i < _engineResources.BlendStateCount; ++i)
            {
                var state = _engineResources.BlendStates[i];
                if (state.AlphaBlendFunction == blendState.AlphaBlendFunction &&
                    state.AlphaDestinationBlend == blendState.AlphaDestinationBlend &&
                    state.AlphaSourceBlend == blendState.AlphaSourceBlend &&
                    state.BlendFactor == blendState.BlendFactor &&
                    state.ColorBlendFunction == blendState.ColorBlendFunction &&
                    state.ColorDestinationBlend == blendState.ColorDestinationBlend &&
                    state.ColorSourceBlend == blendState.ColorSourceBlend &&
                    state.ColorWriteChannels == blendState.ColorWriteChannels &&
                    state.ColorWriteChannels1 == blendState.ColorWriteChannels1 &&
                    state.ColorWriteChannels2 == blendState.ColorWriteChannels2 &&
                    state.ColorWriteChannels3 == blendState.ColorWriteChannels3 &&
                    state.MultiSampleMask == blendState.MultiSampleMask)
                {
                    return i;
                }
            }

            _engineResources.BlendStates[_engineResources.BlendStateCount] = blendState;
            return _engineResources.BlendStateCount++;
        }

        #endregion

        #region Renjurrrrr

        /// <summary>
        /// Starts a frame by rewinding the command queue and all per-frame counts. Nothing is drawn
        /// until EndFrame.
        /// </summary>
        public void BeginFrame(GameTime gameTime)
        {
            // No clear is performed here. SpriteBatch objects and the GeometryPacket may call this 
            // individually though.
            _renderCommandQueue.CommandCount = 0;
            _frameData.FrameTime = gameTime;
           
            // AddSpriteToScene sets HasTexCoords only when a sprite has texture coordinates, and
            // AddFullScreenQuad never sets it. A true flag left from the previous frame would give
            // a reused slot a stale source rectangle.
            for (var i = 0; i < _frameData.NumSprites; ++i)
            {
                _frameData.Sprites[i].HasTexCoords = false;
            }

            // Reset after clearing, so any remaining old frame info is no longer used, but may be set
            // again this frame, which is the expected behaviour.
            _frameData.NumSprites = 0;
            // The arrays keep old entries; only the counts decide which slots belong to this
            // frame.
            _frameData.NumVertexBuffers = 0;
            _frameData.NumGeometries = 0;
            _frameData.NumStrings = 0;

            // No scene is open yet; BeginScene replaces these with the counts at that time.
            _firstSpriteInfoSceneIndex = 0;
            _firstVertexBufferSceneIndex = 0;
            _firstGeometrySceneIndex = 0;
            _firstStringSceneIndex = 0;
        }

        /// <summary>
        /// Writes the End marker at CommandCount without advancing the count, then draws the whole
        /// frame. All GPU work for the frame happens inside this call.
        /// </summary>
        public void EndFrame()
        {
            _renderCommandQueue.Commands[_renderCommandQueue.CommandCount].Type = RenderCommandType.End;            
            ExecuteRenderCommands();
        }

        /// <summary>
        /// Marks where the scene's items start in each frame array and allows the Add methods. A
        /// second call before RenderScene moves the start forward, so items added between the two
        /// calls are left out of any command.
        /// </summary>
        public void BeginScene()
        {
            _beginSceneCalled = true;
            _firstSpriteInfoSceneIndex = _frameData.NumSprites;
            _firstVertexBufferSceneIndex = _frameData.NumVertexBuffers;
            _firstGeometrySceneIndex = _frameData.NumGeometries;
            _firstStringSceneIndex = _frameData.NumStrings;
        }
        
        /// <summary>
        /// Closes the scene and appends commands in a fixed order: begin, sprites, indexed vertex
        /// buffers, geometry, text, end. Later kinds draw over earlier ones, so text overlays the
        /// same scene's sprites. Empty kinds add no command, but begin and end always do, so
        /// render-target binding and clearing still happen.
        /// </summary>
        public void RenderScene(SceneDefinition sceneDef)
        {
            _beginSceneCalled = false;
            AddBeginSceneRenderCommand(sceneDef);
            AddSpriteRenderCommand(sceneDef);
            AddVertexBufferRenderCommand(sceneDef);
            AddGeometryRenderCommand(sceneDef);
            AddStringRenderCommand(sceneDef);                   
            AddEndSceneRenderCommand(sceneDef);
        }

        /// <summary>
        /// The command slot is read, edited and stored back at the same index before the count
        /// moves, so the next Add writes to the following slot.
        /// </summary>
        private void AddBeginSceneRenderCommand(SceneDefinition sceneDef)
        {
            var command = _renderCommandQueue.Commands[_renderCommandQueue.CommandCount];
            command.Type = RenderCommandType.BeginScene;
            command.Scene = sceneDef;
            _renderCommandQueue.Commands[_renderCommandQueue.CommandCount] = command;

            _renderCommandQueue.CommandCount++;
        }

        /// <summary>
        /// Records the end of the scene; ExecuteRenderCommands hands it to EndScene.
        /// </summary>
        private void AddEndSceneRenderCommand(SceneDefinition sceneDef)
        {
            var command = _renderCommandQueue.Commands[_renderCommandQueue.CommandCount];
            command.Type = RenderCommandType.EndScene;
            command.Scene = sceneDef;
            _renderCommandQueue.Commands[_renderCommandQueue.CommandCount] = command;

            _renderCommandQueue.CommandCount++;
        }

        private void AddSpriteRenderCommand(SceneDefinition sceneDef)
        {            
            // No sprite command is made when the scene starts at or beyond the last slot of the
            // sprite array.
            if (_firstSpriteInfoSceneIndex >= MAX_FRAME_SPRITES - 1)
            {
                return;
            }

            if ((_frameData.NumSprites - _firstSpriteInfoSceneIndex) == 0)
            {
                return;
            }

            // Sorts only this scene's part of the array and leaves earlier scenes untouched.
            // RenderSprites starts a new SpriteBatch whenever consecutive Sort keys differ, so the
            // order left here decides how many batches run.
            Array.Sort(_frameData.Sprites, _firstSpriteInfoSceneIndex, _frameData.NumSprites - _firstSpriteInfoSceneIndex);               

            var command = _renderCommandQueue.Commands[_renderCommandQueue.CommandCount];
            command.Type = RenderCommandType.Sprite;
            // FrameDataPointer is an index into _frameData.Sprites, not a memory address; the
            // renderer loops from it over NumItems entries.
            command.FrameDataPointer = _firstSpriteInfoSceneIndex;
            command.Scene = new SceneDefinition(sceneDef);
            command.NumItems = _frameData.NumSprites - _firstSpriteInfoSceneIndex;                
            _renderCommandQueue.Commands[_renderCommandQueue.CommandCount] = command;

            _renderCommandQueue.CommandCount++;
        }

        /// <summary>
        /// Vertex buffer items are not sorted; they draw in the order they were added.
        /// </summary>
        private void AddVertexBufferRenderCommand(SceneDefinition sceneDef)
        {            
            if (_frameData.NumVertexBuffers - _firstVertexBufferSceneIndex == 0)
            {
                return;
            }      
                           
            var command = _renderCommandQueue.Commands[_renderCommandQueue.CommandCount];
            command.Type = RenderCommandType.IndexedVertexBuffer;
            command.FrameDataPointer = _firstVertexBufferSceneIndex;
            command.Scene = new SceneDefinition(sceneDef);
            command.NumItems = _frameData.NumVertexBuffers - _firstVertexBufferSceneIndex;                
            _renderCommandQueue.Commands[_renderCommandQueue.CommandCount] = command;

            _renderCommandQueue.CommandCount++;            
        }
        
        private void AddGeometryRenderCommand(SceneDefinition sceneDef)
        {           
            if (_frameData.NumGeometries - _firstGeometrySceneIndex == 0)
            {
                return;
            }

            // Puts the scene's geometry in sorted order, which RenderGeometries relies on to group
            // equal Sort keys together.
            Array.Sort(_frameData.Geometries, _firstGeometrySceneIndex, _frameData.NumGeometries - _firstGeometrySceneIndex);           

            var command = _renderCommandQueue.Commands[_renderCommandQueue.CommandCount];
            command.Type = RenderCommandType.Geometry;
            command.FrameDataPointer = _firstGeometrySceneIndex;
            command.NumItems = _frameData.NumGeometries - _firstGeometrySceneIndex;                
            command.Scene = sceneDef;
            _renderCommandQueue.Commands[_renderCommandQueue.CommandCount] = command;

            _renderCommandQueue.CommandCount++;            
        }

        /// <summary>
        /// Strings are not sorted and are drawn in the order they were added.
        /// </summary>
        private void AddStringRenderCommand(SceneDefinition sceneDef)
        {            
            if (_frameData.NumStrings - _firstStringSceneIndex == 0)
            {
                return;
            }

            var command = _renderCommandQueue.Commands[_renderCommandQueue.CommandCount];
            command.Type = RenderCommandType.Text;
            command.FrameDataPointer = _firstStringSceneIndex;
            command.NumItems = _frameData.NumStrings - _firstStringSceneIndex;                
            command.Scene = sceneDef;
            _renderCommandQueue.Commands[_renderCommandQueue.CommandCount] = command;

            _renderCommandQueue.CommandCount++;            
        }

        /// <summary>
        /// Walks the queue from its first slot with a pinned pointer until it reaches the End
        /// marker or an unknown type. EndFrame writes End right after this frame's last command, so
        /// older commands further along are never reached.
        /// </summary>
        public unsafe void ExecuteRenderCommands()
        {
            // I need this flag because sprite batches might (and should!) be used back to back.
            // Since SpriteBatch.Begin() allows for state sorting, this should be useless most of the time,
            // but despite that, I need to keep track of it to so as not to get exceptions because Begin() was called
            // back to back without any calls to End().
            var spriteBeginCalled = false;

            // fixed pins the command array so the garbage collector can't move it while the
            // pointer is in use.
            fixed (RenderCommand* commands = &_renderCommandQueue.Commands[0])
            {
                var command = commands;
                var running = true;
                while (running)
                {
                    switch (command->Type)
                    {
                        case RenderCommandType.BeginScene:
                            {
                                BeginScene(command);
                                break;
                            }

                        case RenderCommandType.EndScene:
                            {
                                EndScene(command);
                                break;
                            }
                        case RenderCommandType.Sprite:
                            {
                                // RenderSprites returns false in every path, so each sprite
                                // command starts with no SpriteBatch open.
                                spriteBeginCalled = RenderSprites(command, spriteBeginCalled);
                                break;
                            }
                        case RenderCommandType.IndexedVertexBuffer:
                            {
                                RenderIndexedVertexBuffer(command);
                                break;
                            }
                        case RenderCommandType.Geometry:
                            {                                
                                RenderGeometries(command);
                                break;
                            }
                        case RenderCommandType.Text:
                            {
                                RenderText(command);
                                break;
                            }
                        // Restores the back buffer so the frame ends drawing to the screen rather
                        // than a render target.
                        case RenderCommandType.End:
                            {
                                _graphicsDevice.SetRenderTarget(null);
                                running = false;
                                break;
                            }
                        // Any other command type also stops the walk.
                        default:
                            {
                                running = false;
                                break;
                            }
                    }
                    // Moves to the next RenderCommand in the array.
                    ++command;
                }
            }
        }

        /// <summary>
        /// Draws every string in the range in one Deferred batch with additive blending. No
        /// transform is passed, so text is placed in screen pixels and the scene's transform does
        /// not move it.
        /// </summary>
        private unsafe void RenderText(RenderCommand* cmd)
        {
            _spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);

            for (var i = cmd->FrameDataPointer; i < cmd->FrameDataPointer + cmd->NumItems; ++i)
            {                
                var stringInfo = _frameData.Strings[i];
                // The font handle is used as a raw index into the font array, with no range check.
                _spriteBatch.DrawString(_engineResources.SpriteFont[stringInfo.SpriteFontHandle], stringInfo.Text, stringInfo.Position, stringInfo.Color);                
            }

            _spriteBatch.End();
        }

        /// <summary>
        /// Binds the scene's render target or the back buffer, then clears whichever one is bound
        /// if ClearScreen is set. RenderTargetHandle must refer to a texture made by
        /// CreateRenderTarget, or the cast to RenderTarget2D throws.
        /// </summary>
        private unsafe void BeginScene(RenderCommand* cmd)
        {
            if (cmd->Scene.UseRenderTarget)
            {
                _graphicsDevice.SetRenderTarget((RenderTarget2D)(_engineResources.Textures[cmd->Scene.RenderTargetHandle]));
            }
            else
            {
                _graphicsDevice.SetRenderTarget(null);                
            }

            if (cmd->Scene.ClearScreen)
            {
                _graphicsDevice.Clear(cmd->Scene.ClearColor);
            }
        }

        private unsafe void EndScene(RenderCommand* cmd)
        {

        }

        /// <summary>
        /// Draws each item as its own indexed draw call. For every item it pushes material
        /// parameters, sets the item's transform on the effect, binds the vertex and index buffers
        /// and blend state, and draws once per effect pass.
        /// </summary>
        private unsafe void RenderIndexedVertexBuffer(RenderCommand* cmd)
        {
            for (var i = cmd->FrameDataPointer; i < cmd->FrameDataPointer + cmd->NumItems; ++i)
            {
                var info = _frameData.VertexBufferInfos[i];
                var material = _engineResources.Materials[info.MaterialHandle];
                material.SetEffectParameterValues();
                var effect = _engineResources.Effects[material.EffectHandle];
                // The material's effect must declare a parameter named MatrixTransform; the item's
                // own transform goes there rather than the scene transform.
                effect.Parameters["MatrixTransform"].SetValue(info.Transform);                
                _graphicsDevice.SetVertexBuffer(_engineResources.VertexBuffers[info.VertexBufferHandle]);
                _graphicsDevice.Indices = _engineResources.IndexBuffers[info.IndexBufferHandle];

                var numTexturesToBind = material.TextureHandles.Count;
                 // The BlendState object stored with the item is used directly, not a registered
                 // blend-state handle.
                 _graphicsDevice.BlendState = info.BlendState;

                // Textures are bound after each pass is applied, so they are in place for the
                // draw. Example: with two handles, slot 0 gets TextureHandles[0] and slot 1 gets
                // TextureHandles[1].
                foreach (EffectPass pass in effect.CurrentTechnique.Passes)
                {
                    pass.Apply();

                    for (var binding = 0; binding < numTexturesToBind; ++binding)
                    {
                        _graphicsDevice.Textures[binding] = _engineResources.Textures[material.TextureHandles[binding]];
                    }
                    _graphicsDevice.DrawIndexedPrimitives(info.PrimitiveType, info.BaseVertex, info.MinVertexIndex, info.NumVertices, info.StartIndex, info.PrimitiveCount);
                }

                // Sets the slots just used back to null so the next item or batch does not inherit
                // them.
                numTexturesToBind = material.TextureHandles.Count;
                for (var binding = 0; binding < numTexturesToBind; ++binding)
                {
                    _graphicsDevice.Textures[binding] = null;
                }                
            }            
        }

        // Renders a geometry packet, with zero memory allocations.
        private unsafe void RenderGeometries(RenderCommand* cmd)
        {            
            // Starting at uint.MaxValue makes the first item take the else branch and set up a
            // batch. Geometry keys always have their low nine bits clear, so they can never equal
            // this starting value.
            var currentSort = uint.MaxValue;
            var lastEffectHandle = -1;
            var lastTextureHandle = -1;
            GeometryBatch batch = null;

            // All geometry is drawn with alpha blending, whatever blend state the material names.
            _graphicsDevice.BlendState = BlendState.AlphaBlend;

            for (var i = cmd->FrameDataPointer; i < cmd->FrameDataPointer + cmd->NumItems; ++i)
            {                
                var geometryInfo = _frameData.Geometries[i];
                // Packets are matched to batches by hash. AddGeometryToScene created a batch for
                // every hash it queued, so each lookup here finds one.
                batch = FindGeometryBatch(geometryInfo.Hash);
                var material = _engineResources.Materials[geometryInfo.MaterialHandle];

                // Not only will sort help reduce state switching, it will also manage multiple lines with different
                // uvs, thickness, etc. A line with thickness 2.0f in the same batch as a line with thickness 0.3f 
                // fucks things up and ends up with the thinner line drawn at position (0,0). What the actual fuck.
                if (geometryInfo.Sort == currentSort)
                {                  
                    // An item with the same key as the previous one reuses the current material
                    // state and goes straight into its batch.
                    batch.Draw(geometryInfo.Geometry);                  
                }
                else
                {
                    currentSort = geometryInfo.Sort;

                    // The batch is ended and begun again with the scene transform only when the
                    // effect or texture differs from the last one set up.
                    if (lastEffectHandle != material.EffectHandle || lastTextureHandle != material.TextureHandle)
                    {
                        if (batch.InBeginEndPair)
                        {
                            batch.End();
                        }

                        lastEffectHandle = material.EffectHandle;
                        lastTextureHandle = material.TextureHandle;
                        batch.Begin(cmd->Scene.Transform);
                    }

                    // Material parameters, the texture in slot 0 and the effect are set on the
                    // batch before the draw. The texture must be a Texture2D, or the cast throws.
                    material.SetEffectParameterValues();
                    batch.Textures[0] = (Texture2D)_engineResources.Textures[material.TextureHandle];
                    batch.Effect = _engineResources.Effects[material.EffectHandle];
                    batch.Draw(geometryInfo.Geometry);
                }
            }

            // End any open batches
            for (var i = 0; i < _numGeometryBatches; ++i)
            {
                // Closes every batch still open, including batches for other packet hashes than
                // the last item's.
                if (_geometryBatches[i].InBeginEndPair)
                {
                    _geometryBatches[i].End();
                }
            }
        }

        /// <summary>
        /// Groups consecutive sprites with equal Sort keys into one SpriteBatch Begin/End pair.
        /// Example: keys A, A, B give Begin at the first sprite, two draws, then End and Begin at
        /// the B sprite, one draw, and a final End. The returned flag is false in every path.
        /// </summary>
        private unsafe bool RenderSprites(RenderCommand* cmd, bool spriteBeginCalled)
        {
            Rectangle?  sourceRectangle;
            var         destinationRectangle = new Rectangle();
            var         currentSort = uint.MaxValue;

            for (var i = cmd->FrameDataPointer; i < (cmd->FrameDataPointer + cmd->NumItems); ++i)
            {
                sourceRectangle = null;
                var spriteInfo = _frameData.Sprites[i];
                var material = _engineResources.Materials[spriteInfo.MaterialHandle];
                                                
                // With texture coordinates the sprite draws that sub-rectangle of its texture;
                // without them the source is null and the whole texture is used.
                var sourceRect = spriteInfo.HasTexCoords ? new Rectangle(spriteInfo.U, spriteInfo.V, spriteInfo.TexWidth, spriteInfo.TexHeight) : default(Rectangle?);
                sourceRectangle = sourceRect;
                {
                    // The position is truncated to whole pixels, so 10.7 becomes 10. The
                    // destination size comes from Width and Height, which stretches the source to
                    // fit.
                    destinationRectangle.X = (int)spriteInfo.Position.X;
                    destinationRectangle.Y = (int)spriteInfo.Position.Y;
                    destinationRectangle.Width = spriteInfo.Width;
                    destinationRectangle.Height = spriteInfo.Height;                    
                }
                
                if (spriteInfo.Sort == currentSort)
                {
                    // Slot 0 holds the sprite's own texture from SpriteBatch, so extra material
                    // textures go from slot 1 upward. Three handles fill slots 1 and 2.
                    if (material.TextureHandles.Count > 1)
                    {
                        for (var binding = 1; binding <= material.TextureHandles.Count - 1; binding++)
                        {
                            _graphicsDevice.Textures[binding] = _engineResources.Textures[material.TextureHandles[binding]];
                        }
                    }
                    
                    material.SetEffectParameterValues();
                    _spriteBatch.Draw(
                        (Texture2D)_engineResources.Textures[spriteInfo.TextureHandle],
                        destinationRectangle,
                        sourceRectangle,
                        spriteInfo.Color,
                        spriteInfo.Rotation,
                        spriteInfo.Origin,
                        SpriteEffects.None, 0.0f);
                }
                // If it changes, then call.
                else
                {
                    // A new key means another blend state, effect, texture or depth, so the open
                    // batch must end before one with the new settings begins.
                    currentSort = spriteInfo.Sort;
                    if (spriteBeginCalled)
                    {
                        _spriteBatch.End();
                    }

                    // The new batch uses the blend state found by handle, the material's sampler,
                    // the sprite's effect and the scene transform. Deferred keeps draws in the
                    // order they are submitted.
                    _spriteBatch.Begin(
                        SpriteSortMode.Deferred,
                        _engineResources.BlendStates[spriteInfo.BlendState],
                        material.SamplerState,
                        null,
                        null,
                        _engineResources.Effects[spriteInfo.EffectHandle],
                        cmd->Scene.Transform);

                    spriteBeginCalled = true;

                    // Gives the material's matrix binding the scene transform before its parameter
                    // values are pushed to the effect.
                    if (material.MatrixTransformBinding != null)
                    {
                        material.MatrixTransformBinding.Value = cmd->Scene.Transform;
                    }
                    material.SetEffectParameterValues();
                    if (material.TextureHandles.Count > 1)
                    {
                        for (var binding = 1; binding <= material.TextureHandles.Count - 1; binding++)
                        {
                            _graphicsDevice.Textures[binding] = _engineResources.Textures[material.TextureHandles[binding]];
                        }
                    }

                    _spriteBatch.Draw(
                        (Texture2D)_engineResources.Textures[spriteInfo.TextureHandle],
                        destinationRectangle,
                        sourceRectangle,
                        spriteInfo.Color,
                        spriteInfo.Rotation,
                        spriteInfo.Origin,
                        SpriteEffects.None, 0.0f);
                }                
            }

            // Closes the last batch so the next command starts with no SpriteBatch open.
            if (spriteBeginCalled)
            {
                _spriteBatch.End(); // Don't use the bool here.
                spriteBeginCalled = false;
            }

            return spriteBeginCalled;
        }

        /// <summary>
        /// Queues a geometry packet for the next RenderScene and makes sure a GeometryBatch exists
        /// for the packet's hash.
        /// </summary>
        public void AddGeometryToScene(ref GeometryPacket geometryPacket, Material material)
        {                        
            if (_frameData.NumGeometries == _frameData.Geometries.Length)
            {
                // Doubles the array when it is full, for example from 256 to 512 entries; existing
                // entries are copied over.
                Array.Resize(ref _frameData.Geometries, _frameData.NumGeometries * 2);
            }         
            
            var geometryInfo = _frameData.Geometries[_frameData.NumGeometries];    
            
            // Effect handle goes in bits 19 and up and texture handle in bits 9 to 18. Example:
            // effect 2 and texture 3 give 1048576 + 1536 = 1050112.
            geometryInfo.Sort = (uint)(
                        material.EffectHandle << 19 |
                        material.TextureHandle << 9);

            geometryInfo.Geometry = geometryPacket;
            geometryInfo.MaterialHandle = material.MaterialHandle;
            // Packets with equal hash codes share one GeometryBatch.
            geometryInfo.Hash = geometryPacket.GetHashCode();

            // The first packet seen with a new hash sets up its batch; later packets with that
            // hash reuse it.
            var batch = FindGeometryBatch(geometryInfo.Hash);            
            if (batch == null)
            {
                if (_numGeometryBatches == _geometryBatches.Length)
                {
                    Array.Resize(ref _geometryBatches, _numGeometryBatches * 2);
                }

                _geometryBatches[_numGeometryBatches] = new GeometryBatch(_graphicsDevice, geometryPacket);
                ++_numGeometryBatches;
            }

            _frameData.Geometries[_frameData.NumGeometries] = geometryInfo;
            _frameData.NumGeometries++;            
        }

        private GeometryBatch FindGeometryBatch(int hash)
        {
            for (var i = 0; i < _numGeometryBatches; ++i)
            {
                if (_geometryBatches[i].Hash == hash)
                {
                    return _geometryBatches[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Writes the sprite straight into the next free slot through a pinned pointer.
        /// HasTexCoords is only ever set to true here, so the reset in BeginFrame is what clears it
        /// for sprites without texture coordinates.
        /// </summary>
        public unsafe void AddSpriteToScene(Vector2 position, Sprite sprite)
        {
            if (!_beginSceneCalled)
            {
                throw new InvalidOperationException("Can't add a sprite outside of a pair of BeginScene/RenderScene calls.");
            }

            fixed (SpriteInfo* queuePointer = &_frameData.Sprites[_frameData.NumSprites])
            {
                // The key mixes depth with the material's effect, texture and blend-state handles;
                // see GetSpriteSortKey.
                queuePointer->Sort = GetSpriteSortKey(sprite.Material, sprite.Depth);
                queuePointer->Position = position;
                queuePointer->Width = sprite.Width;
                queuePointer->Height = sprite.Height;
                queuePointer->Color = sprite.Color;
                queuePointer->Rotation = sprite.Rotation;
                queuePointer->Origin = sprite.Origin;                                
                queuePointer->Depth = sprite.Depth;
                queuePointer->TextureHandle = sprite.Material.TextureHandle;
                queuePointer->EffectHandle = sprite.Material.EffectHandle;
                queuePointer->MaterialHandle = sprite.Material.MaterialHandle;
                queuePointer->BlendState = sprite.Material.BlendStateHandle;

                if (sprite.TexCoords.HasValue)
                {
                    queuePointer->HasTexCoords = true;
                    queuePointer->U = sprite.TexCoords.Value.X;
                    queuePointer->V = sprite.TexCoords.Value.Y;
                    queuePointer->TexWidth = sprite.TexCoords.Value.Width;
                    queuePointer->TexHeight = sprite.TexCoords.Value.Height;
                }
                                          
                _frameData.NumSprites++;
            }
        }

        /// <summary>
        /// White quad at depth 0 covering the current viewport.
        /// </summary>
        public void AddFullScreenQuad(ref Material material)
        {
            AddFullScreenQuad(ref material, Color.White);
        }

        /// <summary>
        /// White quad covering the current viewport at the given depth.
        /// </summary>
        public void AddFullScreenQuad(ref Material material, uint depth)
        {
            AddFullScreenQuad(ref material, GetScreenWidth(), GetScreenHeight(), Color.White, depth);
        }

        /// <summary>
        /// Tinted quad covering the current viewport at depth 0.
        /// </summary>
        public void AddFullScreenQuad(ref Material material, Color color)
        {
            AddFullScreenQuad(ref material, GetScreenWidth(), GetScreenHeight(), color, 0);
        }

        /// <summary>
        /// Queues a sprite covering (0,0) to width by height with no rotation. It sets no texture
        /// coordinates, so the whole texture is stretched over the quad.
        /// </summary>
        public void AddFullScreenQuad(ref Material material, int width, int height, Color color, uint depth)
        {
            if (!_beginSceneCalled)
            {
                throw new InvalidOperationException("Can't add a fullscreen quad outside of a pair of BeginScene/RenderScene calls.");
            }

            // Copies the slot, fills it in and writes it back, so changes land in the array and
            // not only in the copy.
            var spriteInfo = _frameData.Sprites[_frameData.NumSprites];
            
            spriteInfo.Sort = GetSpriteSortKey(material, depth);
            spriteInfo.Position = Vector2.Zero;
            spriteInfo.Width = width;
            spriteInfo.Height = height;
            spriteInfo.Color = color;
            spriteInfo.Rotation = 0;
            spriteInfo.Origin = Vector2.Zero;
            spriteInfo.Scale = 1;
            spriteInfo.Depth = depth;
            spriteInfo.TextureHandle = material.TextureHandle;
            spriteInfo.EffectHandle = material.EffectHandle;
            spriteInfo.MaterialHandle = material.MaterialHandle;
            spriteInfo.BlendState = material.BlendStateHandle;
                                     
            _frameData.Sprites[_frameData.NumSprites] = spriteInfo;
            _frameData.NumSprites++;
        }

        /// <summary>
        /// Packs depth into bits 29 to 31, effect into bits 19 to 28, texture into bits 9 to 18 and
        /// blend state into bits 3 to 8, so depth matters most when keys are compared as numbers.
        /// Example: depth 1, effect 2, texture 3 and blend 0 give 536870912 + 1048576 + 1536 =
        /// 537921024. A depth of 8 shifts past bit 31 and sorts like depth 0.
        /// </summary>
        private uint GetSpriteSortKey(Material material, uint depth)
        {
            return (uint)(
                      (depth << 29) |
                      (material.EffectHandle << 19) |
                      (material.TextureHandle << 9) |
                      (material.BlendStateHandle << 3)
                    );
        }

        /// <summary>
        /// Records one indexed draw. The counts and offsets are handed unchanged to
        /// DrawIndexedPrimitives when the scene's command runs, and the matrix becomes the effect's
        /// MatrixTransform for this item only.
        /// </summary>
        public void AddIndexedVertexBufferToScene(Material material, int vertexBufferHandle, int indexBufferHandle,
            PrimitiveType primitiveType, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int primitiveCount, BlendState blendState,
            Matrix transform)
        {
            if (!_beginSceneCalled)
            {
                throw new InvalidOperationException("Can't add a vertex buffer to the scene outside of a pair of BeginScene/RenderScene calls.");
            }

            var newInfo = _frameData.VertexBufferInfos[_frameData.NumVertexBuffers];
            newInfo.VertexBufferHandle = vertexBufferHandle;
            newInfo.IndexBufferHandle = indexBufferHandle;
            newInfo.MaterialHandle = material.MaterialHandle;
            newInfo.PrimitiveType = primitiveType;
            newInfo.BaseVertex = baseVertex;
            newInfo.MinVertexIndex = minVertexIndex;
            newInfo.NumVertices = numVertices;
            newInfo.StartIndex = startIndex;
            newInfo.PrimitiveCount = primitiveCount;
            newInfo.Transform = transform;
            newInfo.BlendState = blendState;
            _frameData.VertexBufferInfos[_frameData.NumVertexBuffers] = newInfo;
            _frameData.NumVertexBuffers++;                      
        }

        /// <summary>
        /// Queues text for the scene's text command; font and colour are applied when the frame is
        /// executed.
        /// </summary>
        public void AddStringToScene(string text, Vector2 position, Color color, int spriteFontHandle)
        {
            if (!_beginSceneCalled)
            {
                throw new InvalidOperationException("Can't add strings to the scene outside of a pair of BeginScene/RenderScene calls.");
            }

            // When all MAX_FRAME_STRINGS slots are in use, further strings in the frame are
            // dropped silently.
            if (_frameData.NumStrings >= MAX_FRAME_STRINGS)
            {
                return;
            }

            var stringInfo = _frameData.Strings[_frameData.NumStrings];
            stringInfo.SpriteFontHandle = spriteFontHandle;
            stringInfo.Position = position;
            stringInfo.Color = color;
            stringInfo.Text = text;
            _frameData.Strings[_frameData.NumStrings] = stringInfo;
            _frameData.NumStrings++;         
        }

        private static unsafe void ShortSort(SpriteInfo* lo, SpriteInfo* hi)
        {
            for (; hi > lo; hi--)
            {
                var max = lo;
                for (var p = lo + 1; p <= hi; p++)
                {
                    if (p->Sort > max->Sort)
                    {
                        max = p;
                    }
                }

                var a = *max;
                *max = *hi;
                *hi = a;
            }
        }

        #endregion
    }
}
