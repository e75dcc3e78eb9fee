/*
 * Checks that content built by MonoGame's content pipeline comes back intact through
 * ContentManager and the engine. The pipeline uses the assemblies holding SpriteWriter and
 * StandInEffectProcessor. xunit makes a new ContentTests instance for each test, so every test
 * gets its own uniquely named output folder under the test's base directory. Build writes a source
 * file into that folder's "src" subfolder and compiles it to an .xnb at the matching asset path.
 * All graphics work then runs on the single GraphicsThread, inside a fresh Game. Dispose removes
 * the folder afterwards.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using EffectStandIn;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Graphics;
using MonoGame.Framework.Content.Pipeline.Builder;
using PelraFen;
using PelraFen.Effects;
using PelraFen.Particles;
using PelraFen.Pipeline;
using PelraFen.Renderer;
using Xunit;

namespace Tests
{
    // MonoGame takes the first thread that touches a GraphicsDevice as its UI thread for the rest of the process (graphics
    // calls from any other thread wait for it), and xunit runs tests on changing threads: every test that uses graphics
    // runs it here, on one thread (needs a display: run under xvfb-run).
    public static class GraphicsThread
    {
        /// <summary>
        /// Queue of actions from Invoke, run in order by the one worker thread. It is never marked
        /// complete, so the worker keeps waiting on it for the life of the process.
        /// </summary>
        private static readonly BlockingCollection<Action> Work = new BlockingCollection<Action>();
        /// <summary>
        /// The one thread that makes every GraphicsDevice call in the test run.
        /// </summary>
        private static readonly Thread Thread;

        /// <summary>
        /// Runs once, on the first use of GraphicsThread, so the worker exists before any action is
        /// queued.
        /// </summary>
        static GraphicsThread()
        {
            // GetConsumingEnumerable blocks while the queue is empty. IsBackground lets the
            // process exit after the tests even though this loop never ends.
            Thread = new Thread(() =>
            {
                foreach (var action in Work.GetConsumingEnumerable())
                    action();
            }) { IsBackground = true };
            Thread.Start();
        }

        /// <summary>
        /// Runs the action on the graphics thread and blocks the caller until it has finished, so a
        /// test reads as ordinary sequential code.
        /// </summary>
        public static void Invoke(Action action)
        {
            // A call made from the graphics thread itself must run inline. Queueing it would leave
            // the worker waiting for work only the worker can do, which is a deadlock.
            if (Thread.CurrentThread == Thread)
            {
                action();
                return;
            }
            // An exception, such as a failed Assert, is caught on the worker and rethrown on the
            // caller with its original stack trace. xunit then reports it against the test, and
            // the worker loop survives.
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                Work.Add(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        error = ExceptionDispatchInfo.Capture(e);
                    }
                    finally
                    {
                        // Setting the event in finally releases the waiting caller even when the
                        // action throws.
                        done.Set();
                    }
                });
                // The event is disposed only after Wait returns, and that happens only after the
                // worker has called Set.
                done.Wait();
            }
            // Null when the action completed normally.
            error?.Throw();
        }

        // A fresh window and GraphicsDevice for one test.
        public static void Run(Action<Game> test)
        {
            // Makes the device directly through IGraphicsDeviceManager.CreateDevice instead of
            // calling Game.Run. The Game is disposed when the test returns, even if it threw, so
            // no window or device is carried into the next test.
            Invoke(() =>
            {
                using (var game = new Game())
                {
                    ((IGraphicsDeviceManager)new GraphicsDeviceManager(game)).CreateDevice();
                    test(game);
                }
            });
        }
    }

    /// <summary>
    /// A new instance per test means a new output folder, pipeline and set of built assets each
    /// time.
    /// </summary>
    public class ContentTests : IDisposable
    {
        // A content root relative to the test's folder, as the game's is (the engine loads "Textures\Placeholder").
        private readonly string _root = "content-tests-" + Guid.NewGuid().ToString("N");
        /// <summary>
        /// Builds each asset from ProjectDirectory ("src") into OutputDirectory, with intermediate
        /// files under "obj", and all three sit inside the per-test folder.
        /// </summary>
        private readonly PipelineManager _pipeline;

        /// <summary>
        /// Registering both assemblies lets BuildContent find processors by name, such as
        /// "SpriteProcessor" and "StandInEffectProcessor". It also lets the game's content types be
        /// written.
        /// </summary>
        public ContentTests()
        {
            var output = Path.Combine(AppContext.BaseDirectory, _root);
            _pipeline = new PipelineManager(Path.Combine(output, "src"), output, Path.Combine(output, "obj"))
            {
                Platform = TargetPlatform.DesktopGL,
                Profile = GraphicsProfile.HiDef
            };
            _pipeline.AddAssembly(typeof(SpriteWriter).Assembly.Location);
            _pipeline.AddAssembly(typeof(StandInEffectProcessor).Assembly.Location);
        }

        /// <summary>
        /// One recursive delete also clears "src" and "obj", because both lie inside the output
        /// directory.
        /// </summary>
        public void Dispose()
        {
            if (Directory.Exists(_pipeline.OutputDirectory))
                Directory.Delete(_pipeline.OutputDirectory, true);
        }

        /// <summary>
        /// Source and output share the same relative asset path, so the name given to
        /// ContentManager.Load matches. For example, "shaders/sample" with ".fx" writes
        /// src/shaders/sample.fx and builds shaders/sample.xnb. CreateDirectory is needed because
        /// asset names carry subfolders.
        /// </summary>
        private void Build(string asset, string extension, string source, string importer, string processor)
        {
            var sourceFile = Path.Combine(_pipeline.ProjectDirectory, asset + extension);
            Directory.CreateDirectory(Path.GetDirectoryName(sourceFile));
            File.WriteAllText(sourceFile, source);
            _pipeline.BuildContent(sourceFile, Path.Combine(_pipeline.OutputDirectory, asset + ".xnb"), importer, processor);
        }

        /// <summary>
        /// Wraps the body in an XnaContent document whose Asset type uses the PelraFen.Pipeline
        /// namespace. For example, "SpriteContent" becomes Type="PelraFen:SpriteContent".
        /// </summary>
        private void BuildXml(string asset, string type, string body, string processor = "PassThroughProcessor")
        {
            Build(asset, ".xml", "<XnaContent xmlns:PelraFen=\"PelraFen.Pipeline\"><Asset Type=\"PelraFen:" + type + "\">" + body + "</Asset></XnaContent>",
                  "XmlImporter", processor);
        }

        /// <summary>
        /// One 4 by 4 white PNG is drawn on the device and saved once, then reused as the source
        /// for every texture asset; only the output name differs. It needs a GraphicsDevice, so it
        /// is called inside GraphicsThread.Run.
        /// </summary>
        private void BuildTexture(GraphicsDevice device, string asset)
        {
            var png = Path.Combine(_pipeline.ProjectDirectory, "blank.png");
            if (!File.Exists(png))
            {
                Directory.CreateDirectory(_pipeline.ProjectDirectory);
                using (var texture = new Texture2D(device, 4, 4))
                using (var file = File.Create(png))
                {
                    // 16 is 4 × 4 pixels.
                    texture.SetData(Enumerable.Repeat(Color.White, 16).ToArray());
                    texture.SaveAsPng(file, 4, 4);
                }
            }
            _pipeline.BuildContent(png, Path.Combine(_pipeline.OutputDirectory, asset + ".xnb"), "TextureImporter", "TextureProcessor");
        }

        private const string SampleEffect = @"
#define COUNT 3
float4x4 MatrixTransform;
float density;
float3 direction;
float2 screenPos;
float4 color;
int steps;
bool enabled;
float3x3 rotation;
float weights[COUNT];
float2 offsets[COUNT];
texture Texture;
sampler TextureSampler : register(s0) = sampler_state { Texture = <Texture>; };
sampler OtherSampler : register(s1);
static const float Hidden = 1;

struct VertexInput
{
    float4 Position : POSITION0;
    float4 Color : COLOR0;
    float2 TexCoord : TEXCOORD0;
};

void SampleVertexShader(VertexInput input);

float4 SamplePixelShader(float4 color : COLOR0, float2 uv : TEXCOORD0) : COLOR0
{
    return tex2D(TextureSampler, uv) * color;
}

technique Sample
{
    pass P0
    {
        VertexShader = compile vs_2_0 SampleVertexShader();
        PixelShader = compile ps_2_0 SamplePixelShader();
    }
}";

        [Fact]
        public void TheEffectStandInExposesEveryDeclaredParameterAndDrawsTextureTimesColour()
        {
            Build("shaders/sample", ".fx", SampleEffect, "EffectImporter", "StandInEffectProcessor");
            // An effect with only a pixel-shader pass, for drawing behind SpriteBatch's own vertex
            // shader.
            Build("shaders/pixelOnly", ".fx", "float BloomThreshold;\nsampler TextureSampler : register(s0);\n" +
                  "technique T { pass P0 { PixelShader = compile ps_2_0 PS(); } }", "EffectImporter", "StandInEffectProcessor");

            GraphicsThread.Run(game =>
            {
                var device = game.GraphicsDevice;
                // The root is relative, like the game's, and the .xnb files sit under it.
                var content = new ContentManager(game.Services, _root);
                var effect = content.Load<Effect>("shaders/sample");

                // Each tuple is (name, class, type, rows, columns, elements). Examples: float3 is
                // a Vector with 1 row and 3 columns; float3x3 is a 3 by 3 Matrix; weights[COUNT]
                // has 3 elements; objects have 0 rows and 0 columns.
                var expected = new[]
                {
                    ("MatrixTransform", EffectParameterClass.Matrix, EffectParameterType.Single, 4, 4, 0),
                    ("density", EffectParameterClass.Scalar, EffectParameterType.Single, 1, 1, 0),
                    ("direction", EffectParameterClass.Vector, EffectParameterType.Single, 1, 3, 0),
                    ("screenPos", EffectParameterClass.Vector, EffectParameterType.Single, 1, 2, 0),
                    ("color", EffectParameterClass.Vector, EffectParameterType.Single, 1, 4, 0),
                    ("steps", EffectParameterClass.Scalar, EffectParameterType.Int32, 1, 1, 0),
                    ("enabled", EffectParameterClass.Scalar, EffectParameterType.Bool, 1, 1, 0),
                    ("rotation", EffectParameterClass.Matrix, EffectParameterType.Single, 3, 3, 0),
                    ("weights", EffectParameterClass.Scalar, EffectParameterType.Single, 1, 1, 3),
                    ("offsets", EffectParameterClass.Vector, EffectParameterType.Single, 1, 2, 3),
                    ("Texture", EffectParameterClass.Object, EffectParameterType.Texture2D, 0, 0, 0),
                    ("OtherSampler", EffectParameterClass.Object, EffectParameterType.Texture2D, 0, 0, 0),
                };
                // Order is checked too, so parameters must appear in declaration order, with none
                // added and none dropped.
                Assert.Equal(expected.Select(p => p.Item1), effect.Parameters.Select(p => p.Name));
                foreach (var (name, parameterClass, type, rows, columns, elements) in expected)
                {
                    // Looks each parameter up by name, so the indexer must work as well as the
                    // enumeration.
                    var parameter = effect.Parameters[name];
                    Assert.Equal((parameterClass, type, rows, columns, elements),
                                 (parameter.ParameterClass, parameter.ParameterType, parameter.RowCount, parameter.ColumnCount, parameter.Elements.Count));
                }
                // Only the one technique and its one pass are expected.
                Assert.Single(effect.Techniques);
                Assert.Single(effect.CurrentTechnique.Passes);

                // Both the effect's own vertex shader (position by MatrixTransform) and a pixel-shader-only effect behind
                // SpriteBatch's vertex shader draw the texture times the vertex colour.
                using (var white = new Texture2D(device, 1, 1))
                using (var target = new RenderTarget2D(device, 8, 8))
                {
                    white.SetData(new[] { Color.White });
                    // Maps pixel coordinates of the 8 by 8 target to clip space for the sample
                    // effect's own vertex shader. The pixel-only effect ignores this.
                    effect.Parameters["MatrixTransform"].SetValue(Matrix.CreateOrthographicOffCenter(0, 8, 8, 0, 0, 1));
                    foreach (var drawn in new[] { effect, content.Load<Effect>("shaders/pixelOnly") })
                    {
                        device.SetRenderTarget(target);
                        device.Clear(Color.Black);
                        var batch = new SpriteBatch(device);
                        // Immediate mode makes SpriteBatch use the given effect for this draw.
                        // Opaque blending writes texture times colour exactly, without mixing in
                        // the black clear.
                        batch.Begin(SpriteSortMode.Immediate, BlendState.Opaque, null, null, null, drawn);
                        // Covers columns 0 to 3 in every row, which is the left half of the
                        // target.
                        batch.Draw(white, new Rectangle(0, 0, 4, 8), new Color(255, 0, 0));
                        batch.End();
                        device.SetRenderTarget(null);

                        var pixels = new Color[64];
                        target.GetData(pixels);
                        // Pixels are row-major, 8 to a row. Index 8*4+1 is row 4, column 1, inside
                        // the quad: white times red. Index 8*4+6 is row 4, column 6, which must
                        // keep the black clear colour.
                        Assert.Equal(new Color(255, 0, 0), pixels[8 * 4 + 1]);
                        Assert.Equal(Color.Black, pixels[8 * 4 + 6]);
                    }
                }
            });
        }

        [Fact]
        public void WritersRoundTripThroughTheEngineReaders()
        {
            Build("shaders/sample", ".fx", SampleEffect, "EffectImporter", "StandInEffectProcessor");
            // The colour FF336699 is read with alpha first, giving Color(0x33, 0x66, 0x99, 0xFF).
            // The sprite names no material, so the checks below expect one named after its
            // texture, with BlendStateHandle 1 and the "shaders/sprite" effect.
            BuildXml("sprites/plain", "SpriteContent",
                     "<Origin>10 20</Origin><Rotation>0.5</Rotation><Width>40</Width><Height>80</Height><Color>FF336699</Color>" +
                     "<BlendState>1</BlendState><TexturePath>textures/sample</TexturePath>", "SpriteProcessor");
            // A sprite whose texture is in the sheet is drawn from the sheet's texture.
            Build("sprites/spriteSheet", ".xml", "<XnaContent xmlns:Generic=\"System.Collections.Generic\"><Asset Type=\"Generic:Dictionary[string,Microsoft.Xna.Framework.Rectangle]\">" +
                  "<Item><Key>sheeted</Key><Value>8 16 32 64</Value></Item></Asset></XnaContent>", "XmlImporter", "PassThroughProcessor");
            // TexturePath differs from the sheet key "sheeted" in folder and letter case, yet the
            // texture handle expected below is that of "textures/spriteSheet". The animation
            // fields cover every setting, with RepeatBehaviour given by name.
            BuildXml("sprites/animated", "SpriteContent",
                     "<Width>64</Width><Height>32</Height><TexturePath>textures/Sheeted</TexturePath>" +
                     "<Animation><AutoPlay>false</AutoPlay><FrameWidth>32</FrameWidth><FrameHeight>16</FrameHeight><FramePadding>2</FramePadding>" +
                     "<FrameRate>50</FrameRate><FramesAcross>4</FramesAcross><NumFrames>8</NumFrames><RepeatBehaviour>Reverse</RepeatBehaviour></Animation>",
                     "SpriteProcessor");
            // Lives in a nested folder and names its material instead of a texture. The test
            // expects it to share the very Material object that loading "materials/sample"
            // returns.
            BuildXml("sprites/menus/masked", "SpriteContent", "<Width>64</Width><Height>64</Height><Material>materials/sample</Material>", "SpriteProcessor");
            // Two textures, an effect and one binding of each kind. The Matrix value's 16 numbers
            // are expected in the order of Matrix's 16-argument constructor.
            BuildXml("materials/sample", "MaterialContent",
                     "<Textures><Texture>textures/sample</Texture><Texture>textures/sample2</Texture></Textures><Effect>shaders/sample</Effect><Bindings>" +
                     "<Binding><Kind>Float</Kind><ParameterName>density</ParameterName><Value>0.25</Value></Binding>" +
                     "<Binding><Kind>Vector2</Kind><ParameterName>screenPos</ParameterName><Value>1 2</Value></Binding>" +
                     "<Binding><Kind>Vector4</Kind><ParameterName>color</ParameterName><Value>1 2 3 4</Value></Binding>" +
                     "<Binding><Kind>Matrix</Kind><ParameterName>MatrixTransform</ParameterName><Value>1 2 3 4 5 6 7 8 9 10 11 12 13 14 15 16</Value></Binding>" +
                     "</Bindings>");
            // The first emitter sets every setting, with a trailing backslash on its TexturePath
            // that must still resolve to "textures/sample". The other emitters each try a
            // different shape with few settings. Colours are alpha first, so 80405060 has alpha
            // 0x80. ConeWidth 90 is expected back as π/2.
            var emitters = new[]
            {
                "<Name>area</Name><MaxParticles>10</MaxParticles><Duration>500</Duration><DurationRandomness>0.1</DurationRandomness>" +
                "<InitialVelocity>2</InitialVelocity><EmitterVelocitySensitivity>3</EmitterVelocitySensitivity><MinHorizontalVelocity>4</MinHorizontalVelocity>" +
                "<MaxHorizontalVelocity>5</MaxHorizontalVelocity><MinVerticalVelocity>6</MinVerticalVelocity><MaxVerticalVelocity>7</MaxVerticalVelocity>" +
                "<EndVelocity>8</EndVelocity><MinColor>FF102030</MinColor><MaxColor>80405060</MaxColor><MinRotateSpeed>9</MinRotateSpeed>" +
                "<MaxRotateSpeed>10</MaxRotateSpeed><MinStartSize>11</MinStartSize><MaxStartSize>12</MaxStartSize><MinEndSize>13</MinEndSize>" +
                "<MaxEndSize>14</MaxEndSize><EmitCount>15</EmitCount><Directional>true</Directional><TexturePath>textures/sample\\</TexturePath>" +
                "<BlendState>AlphaBlend</BlendState><EmitterShape>PelraFen.Particles.CircleAreaEmitterShape</EmitterShape><Radius>30</Radius>",
                "<Name>circle</Name><MaxParticles>10</MaxParticles><Duration>500</Duration><TexturePath>textures/sample</TexturePath>" +
                "<EmitterShape>PelraFen.Particles.CircleEmitterShape</EmitterShape><Radius>40</Radius><AlignDirection>true</AlignDirection>",
                "<Name>cone</Name><MaxParticles>10</MaxParticles><Duration>500</Duration><TexturePath>textures/sample</TexturePath>" +
                "<EmitterShape>PelraFen.Particles.ConeEmitterShape</EmitterShape><ConeWidth>90</ConeWidth>",
                "<Name>donut</Name><MaxParticles>10</MaxParticles><Duration>500</Duration><TexturePath>textures/sample</TexturePath>" +
                "<EmitterShape>PelraFen.Particles.DonutEmitterShape</EmitterShape><InnerRadius>50</InnerRadius>",
                "<Name>point</Name><MaxParticles>10</MaxParticles><Duration>500</Duration><TexturePath>textures/sample</TexturePath>" +
                "<BlendState>Opaque</BlendState><EmitterShape>PelraFen.Particles.PointEmitterShape</EmitterShape>",
            };
            // Each emitter string is wrapped in an Emitter element inside Emitters.
            BuildXml("particles/sample", "ParticleSystemContent",
                     "<Name>sample</Name><Emitters>" + string.Concat(emitters.Select(e => "<Emitter>" + e + "</Emitter>")) + "</Emitters>");

            GraphicsThread.Run(game =>
            {
                // Textures are built here because BuildTexture needs the device.
                // "Textures/Placeholder" must exist before Engine.Initialise runs.
                BuildTexture(game.GraphicsDevice, "Textures/Placeholder");
                BuildTexture(game.GraphicsDevice, "textures/sample");
                BuildTexture(game.GraphicsDevice, "textures/sample2");
                BuildTexture(game.GraphicsDevice, "textures/spriteSheet");
                // The engine is a static singleton set up here; Engine.Instance reads it back.
                Engine.Initialise(game.GraphicsDevice, new ContentManager(game.Services, _root), new RenderCommandQueue());
                var engine = Engine.Instance;

                var plain = engine.LoadContent<Sprite>("sprites/plain");
                Assert.Equal((new Vector2(10, 20), 0.5f, 40, 80, new Color(0x33, 0x66, 0x99, 0xFF)),
                             (plain.OriginalOrigin, plain.Rotation, plain.Width, plain.Height, plain.Color));
                // GetTextureHandleByName and CreateEffectFromFile serve as lookups here. The test
                // relies on them giving the same handle for a name that is already loaded.
                Assert.Equal(("textures/sample", engine.GetTextureHandleByName("textures/sample"), 1, engine.CreateEffectFromFile("shaders/sprite")),
                             (plain.Material.Name, plain.Material.TextureHandle, plain.Material.BlendStateHandle, plain.Material.EffectHandle));
                // A sprite with no Animation element must load with a null Animation.
                Assert.Null(plain.Animation);

                var animated = engine.LoadContent<Sprite>("sprites/animated");
                Assert.Equal(engine.GetTextureHandleByName("textures/spriteSheet"), animated.Material.TextureHandle);
                var animation = animated.Animation;
                Assert.Equal((false, 32, 16, 2, 50f, 4, 8, AnimationRepeatBehaviour.Reverse),
                             (animation.AutoPlay, animation.FrameWidth, animation.FrameHeight, animation.FramePadding, animation.FrameRate,
                              animation.FramesAcross, animation.NumFrames, animation.RepeatBehaviour));

                // Loaded before the material on purpose, so the sprite's reference is resolved
                // first and the later direct load must return that same instance.
                var masked = engine.LoadContent<Sprite>("sprites/menus/masked");
                var material = engine.LoadContent<Material>("materials/sample");
                Assert.Same(material, masked.Material);
                Assert.Equal(new[] { engine.GetTextureHandleByName("textures/sample"), engine.GetTextureHandleByName("textures/sample2") },
                             material.TextureHandles);
                Assert.Equal(engine.CreateEffectFromFile("shaders/sample"), material.EffectHandle);
                var effect = engine.GetEffectByHandle(material.EffectHandle);
                var bindings = material.EffectParameterBindings;
                // Bindings keep their XML order.
                Assert.Equal(new[] { "density", "screenPos", "color", "MatrixTransform" }, bindings.Select(b => b.ParameterName));
                // Each binding must be resolved to the loaded effect's own parameter object, not a
                // copy.
                Assert.All(bindings, b => Assert.Same(effect.Parameters[b.ParameterName], b.Parameter));
                Assert.Equal(0.25f, ((FloatEffectParameterBinding)bindings[0]).Value);
                Assert.Equal(new Vector2(1, 2), ((Vector2EffectParameterBinding)bindings[1]).Value);
                Assert.Equal(new Vector4(1, 2, 3, 4), ((Vector4EffectParameterBinding)bindings[2]).Value);
                Assert.Equal(new Matrix(1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16), ((MatrixEffectParameterBinding)bindings[3]).Value);
                // The MatrixTransform binding must also be exposed through MatrixTransformBinding,
                // as the same object.
                Assert.Same(bindings[3], material.MatrixTransformBinding);

                var system = engine.LoadContent<ParticleSystem>("particles/sample");
                Assert.Equal("sample", system.Name);
                Assert.Equal(new[] { "area", "circle", "cone", "donut", "point" }, system.Emitters.Select(e => e.Name));
                var s = system.Emitters[0].Settings;
                Assert.Equal((10, 500, 0.1f, 2f, 3f, 4f, 5f, 6f, 7f, 8f), (s.MaxParticles, s.Duration, s.DurationRandomness, s.InitialVelocity,
                             s.EmitterVelocitySensitivity, s.MinHorizontalVelocity, s.MaxHorizontalVelocity, s.MinVerticalVelocity, s.MaxVerticalVelocity, s.EndVelocity));
                Assert.Equal((new Color(0x10, 0x20, 0x30, 0xFF), new Color(0x40, 0x50, 0x60, 0x80), 9f, 10f, 11f, 12f, 13f, 14f, 15),
                             (s.MinColor, s.MaxColor, s.MinRotateSpeed, s.MaxRotateSpeed, s.MinStartSize, s.MaxStartSize, s.MinEndSize, s.MaxEndSize, s.EmitCount));
                // The first emitter gets the plain particle effect. Emitter 1 below is expected to
                // use the randomRotation variant, and emitter 4 keeps its explicit Opaque blend.
                Assert.Equal((BlendState.AlphaBlend, engine.GetTextureHandleByName("textures/sample"), engine.CreateEffectFromFile("shaders\\particleeffect")),
                             (s.BlendState, s.Material.TextureHandle, s.Material.EffectHandle));
                Assert.Equal(engine.CreateEffectFromFile("shaders\\particleeffect_randomRotation"), system.Emitters[1].Settings.Material.EffectHandle);
                Assert.Equal(BlendState.Opaque, system.Emitters[4].Settings.BlendState);

                Assert.Equal(30f, ((CircleAreaEmitterShape)system.Emitters[0].Settings.EmitterShape).Radius);
                var circle = (CircleEmitterShape)system.Emitters[1].Settings.EmitterShape;
                Assert.Equal((40f, true), (circle.Radius, circle.AlignDirection));
                // The last argument allows 5 decimal places, since the degrees-to-radians
                // conversion is not exact in float.
                Assert.Equal(MathHelper.PiOver2, ((ConeEmitterShape)system.Emitters[2].Settings.EmitterShape).ConeWidth, 5);
                Assert.Equal(50f, ((DonutEmitterShape)system.Emitters[3].Settings.EmitterShape).InnerRadius);
                Assert.IsType<PointEmitterShape>(system.Emitters[4].Settings.EmitterShape);
            });
        }
    }
}
