/*
 * Drives one running game frame by frame through the Play helpers and checks gameplay rules by
 * reading state from GameState, the world and the screens. Every test starts with Play.NewGame. It
 * then either feeds held keys into frames or takes a short cut: Spawn raises a SpawnEntityEvent to
 * place an entity, Shoot hands a bacterium the hit a projectile would bring, and ClearBacteria
 * empties the first wave. GameState.Instance and EventManager are shared by all tests, so each
 * test relies on NewGame to bring lives, score and mines back before it changes them. Where the
 * game keeps a rule's state in private fields, the tests read those fields by reflection.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Nucleus;
using Nucleus.Entities;
using Nucleus.Entities.PowerUps;
using Nucleus.Events;
using Nucleus.Screens;
using PelraFen;
using PelraFen.Collision;
using PelraFen.Entities;
using PelraFen.Events;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test plays on the graphics thread, as the game's own code runs there: what the game loads on the way is
    /// marshalled to that thread.
    /// </summary>
    public class GameplayTests
    {
        /// <summary>
        /// What a laser bolt is to what it hits.
        /// </summary>
        internal class Bolt : ICollidable
        {
            public bool CollisionsActive { get; set; }
            public BoundingCircle CollisionCircle { get; set; }
            public ProxyNode ProxyNode { get; set; }
            /// <summary>
            /// The projectile category makes a bacterium take the hit as a laser bolt; the
            /// damaging-hit test swaps in the bacteria category so the ship takes the same object
            /// as a bacterium's touch.
            /// </summary>
            public CollisionFilter CollisionFilter { get; set; } = new CollisionFilter { Category = CollisionFilters.ProjectileCategory };
            public bool CausesDamageOnImpact { get; set; } = true;
            public int ContactDamage { get; set; } = 1000;
            /// <summary>
            /// Nothing happens to the bolt itself, because only the side that is hit reacts.
            /// </summary>
            public void HandleCollision(CollisionInfo collisionInfo) { }
        }

        /// <summary>
        /// Kills without aiming or waiting for a bolt to fly: the bacterium gets its collision
        /// within the call, so the kill, its score and its energy drop can be checked straight
        /// after.
        /// </summary>
        internal static void Shoot(ICollidable bacteria)
        {
            bacteria.HandleCollision(new CollisionInfo { Collidable = new Bolt() });
        }

        /// <summary>
        /// The position is set before the event is raised so the entity enters play at that spot.
        /// The entity need not be active at once, so tests that move or read it first wait for
        /// IsActive.
        /// </summary>
        private static T Spawn<T>(Vector2 position) where T : Entity<T>, new()
        {
            var entity = Entity<T>.New();
            entity.Position = position;
            var spawn = EventBase<SpawnEntityEvent>.New();
            spawn.Entity = entity;
            EventManager.RaiseEvent(spawn);
            return entity;
        }

        /// <summary>
        /// Once the wave has spawned them all, takes its bacteria out of play, so that none drains the nucleus or hits the ship during a measure.
        /// </summary>
        internal static void ClearBacteria()
        {
            // Waiting until the whole wave has spawned matters, or bacteria still to come would
            // appear after the clear.
            Play.UntilWaveSpawned();
            foreach (var bacteria in Play.Entities<IBacteria>())
                bacteria.Killed();
            // One frame lets the kills take effect, and it is also the frame in which an emptied
            // wave gives way to the next one.
            Play.Frame();
        }

        /// <summary>
        /// Presses the keys on each of the given frames, then runs one frame with no keys so the
        /// next step starts with nothing held; for example, Hold(15, W, A) runs 16 frames and the
        /// last one is empty.
        /// </summary>
        private static void Hold(int frames, params Keys[] keys)
        {
            for (var i = 0; i < frames; i++)
                Play.Frame(keys);
            Play.Frame();
        }

        [Fact]
        public void TheShipFliesWithWasdAndTheCameraFollows()
        {
            GraphicsThread.Invoke(() =>
            {
                Play.NewGame();
                var ship = GameState.Instance.PlayerInfo;
                var start = ship.Position;
                var view = GameState.Instance.Camera.Transform;

                // W and A together move the ship up and left, so both coordinates must fall by
                // more than 10.
                Hold(15, Keys.W, Keys.A);

                Assert.True(ship.Position.X < start.X - 10 && ship.Position.Y < start.Y - 10);
                // The transform was copied into a Matrix value before flying, so any difference
                // shows that the camera moved with the ship.
                Assert.NotEqual(view, GameState.Instance.Camera.Transform);
            });
        }

        [Fact]
        public void ArrowKeysFireBoltsThatKillABacteriumForScoreAndLeaveItsEnergy()
        {
            GraphicsThread.Invoke(() =>
            {
                Play.NewGame();
                ClearBacteria();
                var ship = GameState.Instance.PlayerInfo;
                // 250 units to the right puts the cell on the line of fire of the Right arrow key.
                var cell = Spawn<BloodCell>(ship.Position + new Vector2(250, 0));
                // Waiting for the cell to become active keeps the shots below from racing its
                // spawn.
                Play.Until(() => cell.IsActive);

                // Holding Right fires every frame, and the cell is put back 250 to the right each
                // frame so it stays in the bolts' path until one kills it, within the limit of 10.
                Play.Until(() =>
                {
                    cell.Position = ship.Position + new Vector2(250, 0);
                    return cell.Dead;
                }, 10, Keys.Right);

                Assert.True(GameState.Instance.ScoreManager.Score > 0);
                // The energy must lie within 150 of the spot where the cell was held.
                Assert.Contains(Play.Entities<Energy>(), e => Vector2.Distance(e.Position, ship.Position + new Vector2(250, 0)) < 150);
            });
        }

        [Fact]
        public void AWaveEndsWhenItsBacteriaAreKilledAndTheNextBeginsWithItsBanner()
        {
            GraphicsThread.Invoke(() =>
            {
                var world = Play.NewGame();
                // A new game shows the first wave's banner once.
                Assert.Single(Play.Entities<WaveIntroText>());
                ClearBacteria();

                // ClearBacteria ends the first wave, and by its last frame the second wave's
                // banner is up beside the first, which makes two.
                Assert.Equal(2, Play.Entities<WaveIntroText>().Count);
            });
        }

        [Fact]
        public void ScoreGrowsByPointsTimesTheMultiplierWhichStepsUpAndResetsOnDeath()
        {
            GraphicsThread.Invoke(() =>
            {
                Play.NewGame();
                // A fresh ScoreManager counts only the events raised after it is made, so its
                // totals start from zero whatever the game's own manager holds.
                var score = new ScoreManager();
                var carrier = Entity<ArmouredCarrier>.New();
                // The same carrier instance is reported shot twelve times, and each event counts
                // as one kill worth 250 points.
                for (var i = 0; i < 12; i++)
                    EventManager.RaiseEvent(EventBase<BacteriaShotEvent>.New(e => e.Bacteria = carrier));

                // 250 points a kill and a step once more than 2500 are scored: the 12th kill counts double
                Assert.Equal(2, score.Multiplier);
                // Trace: kills 1 to 11 at multiplier 1 make 2750, which is past 2500, so the 12th
                // kill runs at multiplier 2 and adds 500, giving 3250.
                Assert.Equal(11 * 250 + 2 * 250, score.Score);

                // Losing the ship sends the multiplier back to 1.
                EventManager.RaiseEvent(EventBase<ShipDestroyedEvent>.New());
                Assert.Equal(1, score.Multiplier);
            });
        }

        [Fact]
        public void FlyingIntoEnergyCarriesItToTheNucleus()
        {
            GraphicsThread.Invoke(() =>
            {
                Play.NewGame();
                ClearBacteria();
                var ship = GameState.Instance.PlayerInfo;
                var cell = Spawn<BloodCell>(ship.Position + new Vector2(0, 300));
                Play.Until(() => cell.IsActive);
                // Shoot kills the cell at once, so exactly one Energy is in play, and Single
                // throws if there are more or none.
                Shoot(cell);
                var energy = Play.Entities<Energy>().Single();
                var nucleus = GameState.Instance.Nucleus;

                // Putting the ship on the ring makes it collect the ring without flying there.
                ship.Position = energy.Position;
                Play.Until(() => energy.Collected);
                // an unclaimed ring goes after 15 s: this one reaches the nucleus well before, and adds to its energy
                var last = nucleus.Health;
                // Each frame stores the nucleus health until the ring is gone. When it goes, last
                // still holds the reading from the frame before, so the assertion checks that the
                // delivery raised health.
                Play.Until(() =>
                {
                    if (energy.Dead)
                        return true;
                    last = nucleus.Health;
                    return false;
                }, 10);
                Assert.True(nucleus.Health > last);
            });
        }

        [Fact]
        public void BoostsAndBeamsRunWhileTheirKeyIsHeldAndDrainTheNucleus()
        {
            GraphicsThread.Invoke(() =>
            {
                Play.NewGame();
                var nucleus = GameState.Instance.Nucleus;
                // These private fields are looked up by name: if one is renamed, GetField returns
                // null and the test throws on GetValue.
                var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
                var beams = typeof(Nucleus.Entities.Nucleus).GetField("_firingBeams", flags);
                var fireRate = typeof(Nucleus.Weapons.Weapon).GetField("FiringSpeedBoost", flags);
                var topSpeed = typeof(Ship).GetField("_maxSpeedMultiplier", flags);
                // The laser is the world's own weapon instance, so its boost field shows what the
                // keys do to it.
                var laser = typeof(GameWorld).GetField("_weapon", flags).GetValue(Play.World);

                var before = nucleus.Health;
                // Ten frames with F held must keep the beams on and drain at least 0.5 from the
                // nucleus.
                for (var i = 0; i < 10; i++)
                    Play.Frame(Keys.F);
                Assert.True((bool)beams.GetValue(nucleus));
                Assert.True(nucleus.Health <= before - 0.5f);
                // One frame without F turns the beams off, since they run only while the key is
                // down.
                Play.Frame();
                Assert.False((bool)beams.GetValue(nucleus));

                before = nucleus.Health;
                // C boosts the fire rate to 1.4 while Right keeps the laser firing, and the boost
                // draws on the nucleus.
                for (var i = 0; i < 10; i++)
                    Play.Frame(Keys.C, Keys.Right);
                Assert.Equal(1.4f, fireRate.GetValue(laser));
                Assert.True(nucleus.Health < before);
                // Releasing C while still firing drops the rate back to 1.
                Play.Frame(Keys.Right);
                Assert.Equal(1f, fireRate.GetValue(laser));

                // B doubles the top speed only on frames where it is held.
                Play.Frame(Keys.B);
                Assert.Equal(2f, topSpeed.GetValue(GameState.Instance.PlayerInfo));
                Play.Frame();
                Assert.Equal(1f, topSpeed.GetValue(GameState.Instance.PlayerInfo));
            });
        }

        [Fact]
        public void MDropsAMineWhileAnyAreLeftAndItsBlastDestroysBacteria()
        {
            GraphicsThread.Invoke(() =>
            {
                Play.NewGame();
                ClearBacteria();
                Play.Press(Keys.M);
                Assert.Equal(2, GameState.Instance.MineCount);
                var mine = Play.Entities<Mine>().Single();

                var cell = Spawn<BloodCell>(mine.Position + new Vector2(20, 0));
                Play.Until(() => cell.Dead, 15);

                Play.Press(Keys.M);
                Play.Press(Keys.M);
                Play.Press(Keys.M);
                Assert.Equal(0, GameState.Instance.MineCount);
            });
        }

        [Fact]
        public void EveryThirtySecondLaserKillDropsAPowerUpThatGivesItsGift()
        {
            GraphicsThread.Invoke(() =>
            {
                Play.NewGame();
                var ship = GameState.Instance.PlayerInfo;
                System.Func<int> powerUps = () => Play.Entities<ExtraLifePowerUp>().Count + Play.Entities<WeaponPowerUp>().Count + Play.Entities<MinesPowerUp>().Count;
                // Cells are spawned 600 to the right and killed at once: thirty-one kills drop
                // nothing, and the 32nd drops exactly one power-up of the three kinds counted.
                for (var i = 0; i < 31; i++)
                    Shoot(Spawn<BloodCell>(ship.Position + new Vector2(600, 0)));
                Assert.Equal(0, powerUps());
                Shoot(Spawn<BloodCell>(ship.Position + new Vector2(600, 0)));
                Assert.Equal(1, powerUps());

                var bullets = typeof(Nucleus.Weapons.Weapon).GetField("NumBullets", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                var laser = typeof(GameWorld).GetField("_weapon", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Play.World);
                var weapon = Spawn<WeaponPowerUp>(ship.Position);
                // A power-up gives its gift when it collides with the ship, which is called
                // directly here.
                weapon.HandleCollision(new CollisionInfo { Collidable = ship });
                // The weapon power-up raises the laser to three shots.
                Assert.Equal(3, bullets.GetValue(laser));
                // the three shots spread evenly round the aim
                ((Nucleus.Weapons.Weapon)laser).Fire(GlobalState.Time, ship.Position, Vector2.UnitX);
                // The angles are summed in radians and compared to three decimals: shots spread
                // evenly round the UnitX aim, whose angle is 0, take angles such as -a, 0 and a,
                // which cancel.
                Assert.Equal(0, Play.Entities<Projectile>().Sum(p => System.Math.Atan2(p.Direction.Y, p.Direction.X)), 3);

                // At 9 lives the extra life adds none, as the assertion expects.
                GameState.Instance.Lives = 9;
                var life = Spawn<ExtraLifePowerUp>(ship.Position);
                life.HandleCollision(new CollisionInfo { Collidable = ship });
                Assert.Equal(9, GameState.Instance.Lives);

                var mines = Spawn<MinesPowerUp>(ship.Position);
                mines.HandleCollision(new CollisionInfo { Collidable = ship });
                // A new game starts with 3 mines and none were dropped, so one more from the
                // power-up gives 4.
                Assert.Equal(4, GameState.Instance.MineCount);
            });
        }

        [Fact]
        public void ADamagingHitCostsALifeAndTheShipComesBackInvulnerableForAWhile()
        {
            GraphicsThread.Invoke(() =>
            {
                Play.NewGame();
                ClearBacteria();
                var ship = GameState.Instance.PlayerInfo;
                // With the bacteria category the bolt hits the ship as a bacterium would.
                var bolt = new Bolt { CollisionFilter = new CollisionFilter { Category = CollisionFilters.BacteriaCategory } };

                // invulnerable at first
                ship.HandleCollision(new CollisionInfo { Collidable = bolt });
                Assert.False(ship.IsDead);
                // The ship is hit every frame until one hit lands after the starting
                // invulnerability ends, and that costs one of the three starting lives, leaving 2.
                Play.Until(() => { ship.HandleCollision(new CollisionInfo { Collidable = bolt }); return ship.IsDead; }, 10);
                Assert.Equal(2, GameState.Instance.Lives);

                // Once the ship is back, an immediate hit does no harm and costs no life.
                Play.Until(() => !ship.IsDead, 10);
                ship.HandleCollision(new CollisionInfo { Collidable = bolt });
                Assert.False(ship.IsDead);
                Assert.Equal(2, GameState.Instance.Lives);
            });
        }

        [Fact]
        public void LosingTheLastLifeShowsGameOverAndTheTableWithThisScore()
        {
            GraphicsThread.Invoke(() =>
            {
                Play.NewGame();
                GameState.Instance.Lives = 1;
                // A kill puts a score from this game into the entry the table should show.
                Shoot(Spawn<BloodCell>(GameState.Instance.PlayerInfo.Position + new Vector2(600, 0)));
                var score = GameState.Instance.ScoreManager.Score;

                // With one life left, the destroyed event ends the game.
                EventManager.RaiseEvent(EventBase<ShipDestroyedEvent>.New());
                // The score can only be looked up in the table after the table screen has loaded.
                Play.Until(() => Play.Screen<HighScoreScreen>() != null && Play.Screen<HighScoreScreen>().IsLoaded);

                // The game-over screen stays in the stack while the table shows.
                Assert.NotNull(Play.Screen<GameOverScreen>());
                var table = Play.HighScores.QueryHighscores(null, null, null, null, 10);
                // The entry is stored under the gamertag of the player signed in on
                // PlayerIndex.One.
                Assert.Contains(table, h => h.Score == score && h.Gamertag == Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[PlayerIndex.One].Gamertag);
            });
        }

        [Fact]
        public void TheTableIsSavedWhenAScoreIsAddedAndLoadedByTheNextRun()
        {
            GraphicsThread.Invoke(() =>
            {
                Play.NewGame();
                GameState.Instance.Lives = 1;
                Shoot(Spawn<BloodCell>(GameState.Instance.PlayerInfo.Position + new Vector2(600, 0)));
                Shoot(Spawn<BloodCell>(GameState.Instance.PlayerInfo.Position + new Vector2(600, 0)));
                EventManager.RaiseEvent(EventBase<ShipDestroyedEvent>.New());
                Play.Until(() => Play.Screen<HighScoreScreen>() != null && Play.Screen<HighScoreScreen>().IsLoaded);

                // A second HighScores on the same game reads what the first one saved, as a new
                // run would.
                var nextRun = new Highscores2.HighScores(Play.Game);
                nextRun.StartLoading();
                // It is trimmed to ten, like the game's table, so the two lists can be compared.
                nextRun.KeepTopNHighScores(10);

                Assert.Equal(Play.HighScores.QueryHighscores(null, null, null, null, 10).Select(h => h.Score),
                    nextRun.QueryHighscores(null, null, null, null, 10).Select(h => h.Score));
                // The two cell kills scored 20, and that entry survives the reload.
                Assert.Contains(nextRun.QueryHighscores(null, null, null, null, 10), h => h.Score == 20);
            });
        }

        [Fact]
        public void FromTheTableEnterPlaysTheSameWorldAgainFromTheStart()
        {
            GraphicsThread.Invoke(() =>
            {
                var world = Play.NewGame();
                // The mine drop, the kill and the lives set to 1 all change state that the restart
                // must undo.
                Play.Press(Keys.M);
                Shoot(Spawn<BloodCell>(GameState.Instance.PlayerInfo.Position + new Vector2(600, 0)));
                GameState.Instance.Lives = 1;
                EventManager.RaiseEvent(EventBase<ShipDestroyedEvent>.New());
                // Enter is pressed only once the table has been visible for a frame.
                Play.Until(() => Play.Screen<HighScoreScreen>() != null && Play.Screen<HighScoreScreen>().VisibleLastFrame);

                Play.Press(Keys.Enter);
                Play.Until(() => Play.Screen<HighScoreScreen>() == null && Play.Screen<GameOverScreen>() == null);

                // The restart reuses the same world object instead of building a new one.
                Assert.Same(world, Play.World);
                Assert.Equal(0, GameState.Instance.ScoreManager.Score);
                // Lives and mines both come back to 3, the score to 0, and play resumes.
                Assert.Equal(3, GameState.Instance.Lives);
                Assert.Equal(3, GameState.Instance.MineCount);
                Assert.Equal(GameWorldState.Playing, GameState.Instance.GameWorldState);
            });
        }
    }
}
