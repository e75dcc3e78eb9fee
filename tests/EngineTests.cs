/*
 * Unit tests for the engine's collision grid, random numbers, easing, events, processes, paths,
 * screen manager, sprite animation and pooling, geometry batching, blending and material sort
 * keys. Most run without a device. The geometry-batch and blend tests draw through GraphicsThread.
 * The engine keeps state in statics, so the assembly attribute turns off parallel runs. Tests that
 * depend on that state reset it first, through EventManager.Reset or by clearing the process log.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using PelraFen;
using PelraFen.Collision;
using PelraFen.Effects;
using PelraFen.Events;
using PelraFen.Paths;
using PelraFen.Processes;
using PelraFen.Renderer;
using PelraFen.ScreenManagement;
using PelraFen.Utility;
using Xunit;
using Ray = PelraFen.Collision.Ray;

// The engine and the game keep their state in statics (events, processes, pools): tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class EngineTests
    {
        /// <summary>
        /// The smallest ICollidable the grid needs: a circle at (x, y) and a filter whose group and
        /// category are both the given value, with every mask bit set.
        /// </summary>
        private class Collidable : ICollidable
        {
            public Collidable(float x, float y, float radius, ushort category)
            {
                CollisionsActive = true;
                CollisionCircle = new BoundingCircle { Position = new Vector2(x, y), Radius = radius };
                CollisionFilter = new CollisionFilter { CollisionGroup = category, Category = category, Mask = 0xFFFF };
            }

            public bool CollisionsActive { get; set; }
            public BoundingCircle CollisionCircle { get; set; }
            public ProxyNode ProxyNode { get; set; }
            public CollisionFilter CollisionFilter { get; set; }
            public bool CausesDamageOnImpact { get; set; }
            public int ContactDamage { get; set; }
            public void HandleCollision(CollisionInfo collisionInfo) { }
        }

        /// <summary>
        /// Used for every query. Group 99 is a group no test object uses.
        /// </summary>
        private static readonly CollisionFilter Query = new CollisionFilter { CollisionGroup = 99, Category = 1, Mask = 0xFFFF };

        [Fact]
        public void AreaCheckReturnsEveryOverlappingCollidableAndGrowsItsResult()
        {
            // The grid holds references only; Update must run before queries see the added
            // objects.
            var grid = new CollisionGrid(100, 1000, 1000);
            var inside = new List<Collidable>();
            // Places 40 circles at x = 500 to 539, all within 100 of (500, 500). One more circle
            // at (900, 900) lies well outside the query.
            for (var i = 0; i < 40; i++)
            {
                var c = new Collidable(500 + i, 500, 10, 1);
                inside.Add(c);
                grid.AddObject(c);
            }
            grid.AddObject(new Collidable(900, 900, 10, 1));
            grid.Update();

            // The same result object is reused. The second query must report 0, so each check
            // starts the count over.
            var result = new CollisionCheckResult();
            grid.AreaCheck(new BoundingCircle { Position = new Vector2(500, 500), Radius = 100 }, Query, result);

            Assert.Equal(40, result.NumNodes);
            // newest first, as the grid lists its nodes
            Assert.Same(inside[39], result.ProxyNodes[0].Collidable);

            grid.AreaCheck(new BoundingCircle { Position = new Vector2(100, 100), Radius = 10 }, Query, result);
            Assert.Equal(0, result.NumNodes);
        }

        [Fact]
        public void SweepSphereFindsWhatLiesOnTheRayAndStopsAtTheFirstWhenAsked()
        {
            var grid = new CollisionGrid(100, 1000, 1000);
            var near = new Collidable(300, 150, 20, 1);
            var far = new Collidable(600, 150, 20, 1);
            var off = new Collidable(600, 600, 20, 1);
            grid.AddObject(near);
            grid.AddObject(far);
            grid.AddObject(off);
            grid.Update();

            // The ray runs from x = 50 to x = 850 along y = 150. near (x 300) and far (x 600) lie
            // on it. off is 450 below it.
            var ray = new Ray { Position = new Vector2(50, 150), Direction = Vector2.UnitX, Length = 800 };
            var result = new CollisionCheckResult();
            grid.SweepSphere(ray, 5, Query, result);
            Assert.Equal(2, result.NumNodes);

            // true stops at the first hit. near is the closer of the two along the ray, so it
            // alone is returned.
            grid.SweepSphere(ray, 5, Query, result, true);
            Assert.Equal(1, result.NumNodes);
            Assert.Same(near, result.ProxyNodes[0].Collidable);

            // An inactive grid reports nothing, even for a ray that hit two objects a moment ago.
            grid.Active = false;
            grid.SweepSphere(ray, 5, Query, result);
            Assert.Equal(0, result.NumNodes);
        }

        /// <summary>
        /// The target is at (150, 50), radius 20. Case one starts on it and runs down 800 in a grid
        /// only 500 high. Case two runs 5000 along the first row, far past the right edge. Case
        /// three has zero length and starts outside the grid. A sweep that leaves the grid must
        /// still find the hit and must not fail.
        /// </summary>
        [Theory]
        [InlineData(1000, 500, 150, 50, 0, 1, 800)] // down past the last row of a wide grid
        [InlineData(1000, 1000, 50, 50, 1, 0, 5000)] // along a row and on past the right edge
        [InlineData(1000, 1000, -50, 50, 0, 0, 0)] // standing still left of the grid
        public void SweepSphereKeepsToTheCellsOfTheGrid(int width, int height, float x, float y, float dx, float dy, float length)
        {
            var grid = new CollisionGrid(100, width, height);
            var hit = new Collidable(150, 50, 20, 1);
            grid.AddObject(hit);
            grid.Update();

            var result = new CollisionCheckResult();
            grid.SweepSphere(new Ray { Position = new Vector2(x, y), Direction = new Vector2(dx, dy), Length = length }, 5, Query, result);
            Assert.Equal(length > 0 ? 1 : 0, result.NumNodes);
        }

        [Fact]
        public void FastRandomStaysWithinItsBounds()
        {
            // A fixed seed makes every run draw the same sequence.
            var random = new FastRandom(1234);
            var seen = new HashSet<int>();
            for (var i = 0; i < 10000; i++)
            {
                var d = random.NextDouble();
                // The upper bound checks that NextDouble stays below 1.
                Assert.InRange(d, 0.0, 0.999999999);
                // The upper bound 7 is excluded. Seeing exactly 4 distinct values shows that each
                // of 3, 4, 5 and 6 turns up.
                var n = random.Next(3, 7);
                Assert.InRange(n, 3, 6);
                seen.Add(n);
                Assert.InRange(random.Next(5), 0, 4);
            }
            Assert.Equal(4, seen.Count);
        }

        [Theory]
        [InlineData(EasingType.EaseOutCubic)]
        [InlineData(EasingType.Linear)]
        [InlineData(EasingType.Quadratic)]
        [InlineData(EasingType.EaseInCubic)]
        [InlineData(EasingType.SineIn)]
        [InlineData(EasingType.QuintOut)]
        public void EveryEasingRunsFromItsStartToItsEndValue(EasingType type)
        {
            // Arguments are (type, time, start, end, duration). At time 0 the value is the start,
            // 2. Halfway it lies strictly between 2 and 10. At 500 it is the end, 10.
            Assert.Equal(2f, Easing.Ease(type, 0, 2, 10, 500), 3);
            Assert.InRange(Easing.Ease(type, 250, 2, 10, 500), 2.001f, 9.999f);
            Assert.Equal(10f, Easing.Ease(type, 500, 2, 10, 500), 3);
            // past its duration a curve stays at its end value
            Assert.Equal(10f, Easing.Ease(type, 800, 2, 10, 500), 3);
        }

        /// <summary>
        /// A pooled event type carrying one value, so the test can see which raises reached the
        /// handler.
        /// </summary>
        private class RaisedEvent : EventBase<RaisedEvent>
        {
            public int Value;
        }

        [Fact]
        public void EventsReachSubscribersUntilTheUnsubscriptionIsApplied()
        {
            // The event manager is static, so subscriptions from other tests are cleared first.
            EventManager.Reset();
            var received = new List<int>();
            System.Action<IEvent> handler = e => received.Add(((RaisedEvent)e).Value);
            EventManager.Subscribe<RaisedEvent>(handler);

            // Raised events reach the handler at once. Event 2 still arrives after Unsubscribe, so
            // the removal takes effect only at Update, and event 3 is not delivered.
            EventManager.RaiseEvent(RaisedEvent.New(e => e.Value = 1));
            EventManager.Unsubscribe<RaisedEvent>(handler);
            EventManager.RaiseEvent(RaisedEvent.New(e => e.Value = 2));
            EventManager.Update();
            EventManager.RaiseEvent(RaisedEvent.New(e => e.Value = 3));

            Assert.Equal(new[] { 1, 2 }, received);
        }

        [Fact]
        public void UnsubscribingFromAnEventNobodyListensToIsHarmless()
        {
            EventManager.Reset();
            var received = new List<int>();
            // Removing a handler that was never added must not fail at Update. Update is also
            // called after Subscribe, before the event is raised.
            EventManager.Unsubscribe<RaisedEvent>(e => { });
            EventManager.Update();
            EventManager.Subscribe<RaisedEvent>(e => received.Add(((RaisedEvent)e).Value));
            EventManager.Update();
            EventManager.RaiseEvent(RaisedEvent.New(e => e.Value = 1));

            Assert.Equal(new[] { 1 }, received);
        }

        /// <summary>
        /// Logs its name and the time since StartTime on each update, and dies once that time
        /// reaches Duration. Log is static and shared by every TimedProcess.
        /// </summary>
        private class TimedProcess : ProcessBase<TimedProcess>
        {
            public static List<string> Log = new List<string>();
            public string Name;
            public int Duration;

            public override void Update(int time)
            {
                Log.Add(Name + "@" + (time - StartTime));
                if (time - StartTime >= Duration) Alive = false;
            }
        }

        [Fact]
        public void ProcessesRunFromTheirStartTimeAndHandOnToTheNext()
        {
            // Cleared because the static log keeps entries from earlier tests.
            TimedProcess.Log.Clear();
            var first = TimedProcess.New();
            first.Name = "a";
            first.Duration = 100;
            var second = TimedProcess.New();
            second.Name = "b";
            second.Duration = 0;
            first.Then(second);
            ProcessManager.Attach(first);

            // Trace: at 1000, a starts and logs a@0. At 1100 it logs a@100 and dies, since 100 ≥
            // 100. b then logs b@0 once and dies, since its Duration is 0. The update at 1300 logs
            // nothing.
            ProcessManager.Update(1000);
            ProcessManager.Update(1100);
            ProcessManager.Update(1200);
            ProcessManager.Update(1300);

            Assert.Equal(new[] { "a@0", "a@100", "b@0" }, TimedProcess.Log);
        }

        [Fact]
        public void ACancelledChainIsPooledOnce()
        {
            var first = TimedProcess.New();
            first.Duration = 1000;
            var second = TimedProcess.New();
            first.Then(second);
            ProcessManager.Attach(first);
            ProcessManager.Update(1000);

            // Cancelling the head of the chain should release both it and the follower that never
            // ran.
            first.Cancel();
            ProcessManager.Update(1100);
            ProcessManager.Update(1200);

            // Eight new processes must all be distinct. If one instance went back to the pool
            // twice, New could hand out the same object twice.
            var handedOut = new HashSet<TimedProcess>();
            for (var i = 0; i < 8; i++)
                Assert.True(handedOut.Add(TimedProcess.New()));
        }

        [Fact]
        public void ACatmullRomPathIsFollowedToItsEnd()
        {
            // The outer two points only shape the curve. Move(0) sits on Vector2.Zero, so travel
            // runs from x 0 to x 100.
            var path = new CatmullRomPath(new Vector2(-100, 0), Vector2.Zero, new Vector2(100, 0), new Vector2(200, 0));
            Assert.Equal(0f, path.Move(0).X);

            // the curve is sampled a unit apart here, so each move takes ten samples
            for (var i = 1; i <= 10; i++)
                Assert.Equal(10f * i, path.Move(9.5f).X, 2);
            // The curve is already at 100 after the loop; these further moves must leave it there.
            path.Move(9.5f);
            Assert.Equal(100f, path.Move(9.5f).X);
        }

        /// <summary>
        /// Counts Update calls, so the test can see the manager driving the screen.
        /// </summary>
        private class CountingScreen : GameScreen
        {
            public int Updates;

            public override void Update(int elapsedTime)
            {
                Updates++;
            }
        }

        [Fact]
        public void TheScreenManagerUpdatesItsScreens()
        {
            var manager = new ScreenManager();
            var screen = new CountingScreen();
            manager.AddScreen(screen, null);
            // An update with zero elapsed time still counts.
            manager.Update(0);
            manager.Update(33);

            Assert.Equal(2, screen.Updates);
        }

        /// <summary>
        /// Each case lists the frame seen after each of six updates, 20 apart, on a 3-frame sheet,
        /// one frame per update. Repeat wraps to 0. Stop holds the last frame and clears AutoPlay.
        /// Reverse turns at the end and walks back.
        /// </summary>
        [Theory]
        [InlineData(AnimationRepeatBehaviour.Repeat, true, 1, 2, 0, 1, 2, 0)]
        [InlineData(AnimationRepeatBehaviour.Stop, false, 1, 2, 2, 2, 2, 2)]
        [InlineData(AnimationRepeatBehaviour.Reverse, true, 1, 2, 1, 0, 1, 2)]
        public void AnAnimationShowsEveryFrameOfItsSheet(AnimationRepeatBehaviour behaviour, bool playing, params int[] frames)
        {
            var sprite = Sprite.New();
            sprite.Animation = new AnimationState
            {
                NumFrames = 3, FramesAcross = 3, FrameWidth = 10, FrameHeight = 10, FrameRate = 10, AutoPlay = true, RepeatBehaviour = behaviour
            };
            var shown = new List<int>();
            for (var time = 20; time <= 120; time += 20)
            {
                sprite.UpdateAnimation(time);
                shown.Add(sprite.Animation.CurrentFrame);
            }

            Assert.Equal(frames, shown);
            Assert.Equal(playing, sprite.Animation.AutoPlay);
        }

        [Fact]
        public void ACloneOfASpriteWithoutAnimationHasNone()
        {
            // Release puts used, with its animation, back in the pool. The clone may be that
            // recycled instance, and it must still have a null Animation.
            var plain = Sprite.New();
            var used = Sprite.New();
            used.Animation = new AnimationState();
            used.Release();

            Assert.Null(plain.Clone().Animation);
        }

        /// <summary>
        /// A fresh quad each call: 4 vertices and 6 indices forming two triangles.
        /// </summary>
        private static GeometryPacket Quad()
        {
            return new GeometryPacket { Vertices = new Textured2DVertex[4], Indices = new short[] { 0, 1, 2, 0, 2, 3 }, NumVertices = 4, NumIndices = 6 };
        }

        [Fact]
        public void AGeometryBatchDrawsNothingOrMoreShapesThanItFirstHeld()
        {
            GraphicsThread.Run(game =>
            {
                // Sized from one quad. The effect comes from the "Content" folder of the built
                // game.
                var batch = new GeometryBatch(game.GraphicsDevice, Quad())
                {
                    Effect = new ContentManager(game.Services, "Content").Load<Effect>("Shaders/Textured2D")
                };
                // A Begin and End with nothing drawn must issue no draw call.
                batch.Begin(Matrix.Identity);
                batch.End();
                Assert.Equal(0, batch.NumDrawCalls);

                batch.Begin(Matrix.Identity);
                // 3000 quads far exceed the one-quad size the batch was made with, yet the test
                // expects them all to go out in a single draw call.
                for (var i = 0; i < 3000; i++)
                    batch.Draw(Quad());
                batch.End();
                Assert.Equal(1, batch.NumDrawCalls);
            });
        }

        [Fact]
        public void LinearDodgeAddsToWhatIsDrawn()
        {
            GraphicsThread.Run(game =>
            {
                var device = game.GraphicsDevice;
                using (var white = new Texture2D(device, 1, 1))
                using (var target = new RenderTarget2D(device, 4, 4))
                {
                    white.SetData(new[] { Color.White });
                    device.SetRenderTarget(target);
                    // The clear leaves red 100. Adding green 100 with LinearDodge must give (100,
                    // 100, 0). pixels[5] is row 1, column 1 of the 4 by 4 target.
                    device.Clear(new Color(100, 0, 0));
                    var batch = new SpriteBatch(device);
                    batch.Begin(SpriteSortMode.Immediate, PsBlendState.LinearDodge);
                    batch.Draw(white, new Rectangle(0, 0, 4, 4), new Color(0, 100, 0));
                    batch.End();
                    device.SetRenderTarget(null);

                    var pixels = new Color[16];
                    target.GetData(pixels);
                    Assert.Equal(new Color(100, 100, 0), pixels[5]);
                }
            });
        }

        [Fact]
        public void MaterialSortKeyPacksEffectTextureAndBlendAndACloneKeepsItsOwnBindings()
        {
            var material = new Material { EffectHandle = 2, BlendStateHandle = 1 };
            material.TextureHandles.Add(5);
            material.TextureHandle = 5;
            var binding = new MatrixEffectParameterBinding { ParameterName = "MatrixTransform" };
            material.EffectParameterBindings.Add(binding);

            // Worked value: effect 2, texture 5 and blend 1 give 0x08050400, with 0x08 in the top
            // byte, 0x05 in the next and 0x04 in the third.
            Assert.Equal(0x08050400u, material.GetMaterialSortKey());

            material.EffectHandle = 0;
            var clone = material.Clone(false);
            // With the effect set to 0, the clone's key is expected to keep only the texture byte,
            // 0x05.
            Assert.Equal(0x00050000u, clone.GetMaterialSortKey());
            Assert.Equal("MatrixTransform", clone.EffectParameterBindings[0].ParameterName);
            // The clone must hold its own copy of each binding, with the same name but a different
            // object, so changing it leaves the source material alone.
            Assert.NotSame(binding, clone.EffectParameterBindings[0]);
        }
    }
}
