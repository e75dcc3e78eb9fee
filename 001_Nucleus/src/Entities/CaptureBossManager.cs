/*
 * Runs a three-node boss as a timed state machine: the nodes sit on a triangle around world point
 * (2000, 2000) and rotate about it while the boss steps from Rotating to PreparingToFire to Firing
 * and back to Rotating. In each state that draws beams, the beam i sprite is sized and angled to
 * run from node i to the next node. While firing, the sides of the triangle are swept for hits,
 * and jellyfish are spawned from random nodes until a fixed number have been spawned and all of
 * them destroyed. The first node death switches the two survivors to berserk, and from then on
 * Update does nothing more here.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using PelraFen;
using PelraFen.Collision;
using PelraFen.Entities;
using PelraFen.Events;
using PelraFen.Processes;
using Nucleus.Events;
using Nucleus.Processes;

namespace Nucleus.Entities
{
    public class CaptureBossManager : Entity<CaptureBossManager>
    {
        /// <summary>
        /// Each firing phase spawns this many jellyfish, one per SpawnInterval milliseconds, and
        /// ends only once the same number have died.
        /// </summary>
        private const int NumberOfEntitiesToSpawn = 80;
        private const int SpawnInterval = 100;
        /// <summary>
        /// Radians added to each node's angle per Update; a full turn takes about 2π / 0.003 ≈ 2094
        /// updates.
        /// </summary>
        private const float RotationSpeed = 0.003f;
        /// <summary>
        /// Milliseconds the thin warning beams are shown before the real beams fire.
        /// </summary>
        private const int TimeToSpendInPrepareToFireState = 3000;

        private List<CaptureBossNode> _nodes;
        private int _aliveNodeCount = 3;

        /// <summary>
        /// Unit offsets of the three nodes from the centre, scaled by 1500 when nodes are placed.
        /// </summary>
        private readonly Vector2[] _triangleCorners;

        private readonly Sprite _beamBaseSprite;
        private readonly Sprite[] _beamMainSprites;
        private readonly Sprite[] _preBeamSprites;

        private readonly EnemyBeamCollidable _enemyBeamCollidable;

        /// <summary>
        /// Game time in milliseconds when the current state began; ChangeState sets it and the
        /// timed states measure against it.
        /// </summary>
        private int _currentStateStartTime;
        private CaptureBossManagerState _currentState;
        /// <summary>
        /// Spawn and death counters for one firing phase; PrepareToFire zeroes both before entering
        /// Firing.
        /// </summary>
        private int _lastSpawnTime;
        private int _totalSpawned;
        private int _totalDestroyed;

        /// <summary>
        /// A single result object, reused by every beam sweep instead of being allocated per frame.
        /// </summary>
        private readonly CollisionCheckResult _collisionCheckResult;

        private SoundEffect _beamSfx;
        private SoundEffectInstance _beamSfxInstance;

        public CaptureBossManager()
        {
            // Angles are 90°, 210° and 330°, so corner 0 is (0, 1) and corner 1 is about (-0.866,
            // -0.5).
            _triangleCorners = new Vector2[3];
            for (var i = 0; i < 3; i++)
            {
                _triangleCorners[i] = new Vector2(
                    (float)Math.Cos(i * (MathHelper.TwoPi / 3) + MathHelper.PiOver2),
                    (float)Math.Sin(i * (MathHelper.TwoPi / 3) + MathHelper.PiOver2));
            }

            // Only the beams take part in collisions, through _enemyBeamCollidable; the manager
            // itself is not a collidable.
            Collidable = false;

            // This object is handed to whatever a beam hits, so its category tells the hit entity
            // that a beam struck it.
            _enemyBeamCollidable = new EnemyBeamCollidable { CollisionFilter = new CollisionFilter
                                                                            {
                                                                                Category = CollisionFilters.EnemyBeamCategory,
                                                                                Mask = CollisionFilters.EnemyBeamMask
                                                                            } };

            var beamColor = new Color(181, 0, 0, 255);

            _beamMainSprites = new Sprite[3];
            for (var i = 0; i < 3; i++)
            {
                _beamMainSprites[i] = Engine.Instance.LoadContent<Sprite>("sprites/nucleusBeamMain").Clone(false);
                _beamMainSprites[i].Depth = 2;
                _beamMainSprites[i].Color = beamColor;
            }
            
            _preBeamSprites = new Sprite[3];
            for (var i = 0; i < 3; i++)
            {
                _preBeamSprites[i] = Engine.Instance.LoadContent<Sprite>("sprites/nucleusBeamMain").Clone(false);
                _preBeamSprites[i].Depth = 2;
                _preBeamSprites[i].Color = beamColor;
                // Warning beams use the same texture as the main beam but are only 5 pixels tall.
                _preBeamSprites[i].Height = 5;
            }

            _beamBaseSprite = Engine.Instance.LoadContent<Sprite>("sprites/nucleusBeamBase").Clone(false);
            _beamBaseSprite.Depth = 2;
            _beamBaseSprite.Color = beamColor;

            BeamBaseSize = PropertyAnimator<int>.Create();
            // Linear interpolation truncated to int, e.g. from 0 to 100 over a duration of 1000 at
            // time 250 gives 25.
            BeamBaseSize.LerpFunc = (from, to, duration, time) => (int) MathHelper.Lerp(from, to, (float) time/duration);

            _currentState = CaptureBossManagerState.Rotating;

            _collisionCheckResult = new CollisionCheckResult();

            _beamSfx = Engine.Instance.LoadContent<SoundEffect>("sounds/captureBeam");
            _beamSfxInstance = _beamSfx.CreateInstance();
            _beamSfxInstance.IsLooped = false;
        }

        protected override void ResetInstance()
        {
            base.ResetInstance();

            // A fresh set of three nodes is built on every reset, and each reports its death
            // through NodeKilled.
            _nodes = new List<CaptureBossNode>(3);
            for (var i = 0; i < 3; i++)
            {
                var node = Entity<CaptureBossNode>.New();
                // Places each node 1500 units from the centre (2000, 2000); corner 0 lands at
                // (2000, 3500).
                node.Position = new Vector2(2000 + (_triangleCorners[i].X * 1500f), 2000 + (_triangleCorners[i].Y * 1500f));
                node.Parent = this;
                node.ActivationDelay = 1500;

                node.DeathCallback = NodeKilled;

                _nodes.Add(node);
            }

            // Reset always restarts the cycle at Rotating, whatever state the boss was in before.
            _currentState = CaptureBossManagerState.Rotating;
        }

        /// <summary>
        /// Drops the dead node so that the beam and spawn loops only use live nodes.
        /// </summary>
        private void NodeKilled(Bacteria<CaptureBossNode> obj)
        {
            _nodes.Remove((CaptureBossNode)obj);
            
            // The count is 2 only right after the first death, so berserk starts once; later
            // deaths just remove nodes. ChangeState finds no case for BeserkMode, so it only
            // restamps the time and stops the beam sound.
            if (_nodes.Count == 2)
            {
                _currentState = CaptureBossManagerState.BeserkMode;
                _nodes[0].SetBeserkState();
                _nodes[1].SetBeserkState();
                ChangeState();
            }
        }

        public IPropertyAnimator<int> BeamBaseSize { get; set; }

        /// <summary>
        /// Uses the nodes created in ResetInstance, so a reset must come before Spawn. Each node is
        /// announced through its own spawn event before the manager joins the entity render layer.
        /// </summary>
        public override void Spawn()
        {
            base.Spawn();

            for (var i = 0; i < _nodes.Count; i++)
            {
                var spawnEntityEvent = SpawnEntityEvent.New();
                spawnEntityEvent.Entity = _nodes[i];
                EventManager.RaiseEvent(spawnEntityEvent);
            }

            GameState.Instance.RenderLayers.EntityLayer.Add(this);
        }

        /// <summary>
        /// Stops any beam sound still playing and takes the manager out of the layer that Spawn
        /// added it to.
        /// </summary>
        public override void Deactivate()
        {
            base.Deactivate();
            _beamSfxInstance.Stop();
            GameState.Instance.RenderLayers.EntityLayer.Remove(this);
        }

        public override void Update()
        {
            base.Update();

            // Each state checks its own exit condition, and in the states that draw beams it
            // updates the beam sprites.
            switch (_currentState)
            {
                case CaptureBossManagerState.Rotating:
                    UpdateRotatingState();
                    break;
                case CaptureBossManagerState.PreparingToFire:
                    PrepareToFire();
                    break;
                case CaptureBossManagerState.Firing:
                    CheckBeamCollisions();
                    Fire();
                    // Play is called on every Firing update; the instance is not looped, and
                    // ChangeState stops it on the next transition.
                    _beamSfxInstance.Play();
                    break;
                case CaptureBossManagerState.BeserkMode:
                    // Returns before the rotation step, so in berserk mode the nodes stop
                    // orbiting.
                    return;
            }

            // Rotates each node by RotationSpeed about (2000, 2000): translate to the origin,
            // rotate about Z, translate back.
            for (var i = 0; i < _nodes.Count; i++)
            {
                var nodePosition = _nodes[i].Position;
                Vector2 position;
                Matrix rot;
                Matrix.CreateRotationZ(RotationSpeed, out rot);
                var mat = Matrix.CreateTranslation(-2000, -2000, 0)
                          * rot
                          * Matrix.CreateTranslation(2000, 2000, 0);
                Vector2.Transform(ref nodePosition, ref mat, out position);

                _nodes[i].Position = position;
            }
        }
        
        /// <summary>
        /// Stretches beam i from node i to the next node, wrapping the last node back to node 0,
        /// then handles spawning and the end of the phase.
        /// </summary>
        private void Fire()
        {
            for (var i = 0; i < _nodes.Count; i++)
            {
                Vector2 diff;
                var current = _nodes[i].Position;
                var next = _nodes[(i + 1) % _nodes.Count].Position;
                Vector2.Subtract(ref next, ref current, out diff);
                // Sprite width equals the distance between the nodes; with nodes at (2000, 3500)
                // and (701, 1250) the difference is (-1299, -2250), about 2598 long.
                _beamMainSprites[i].Width = (int)diff.Length();

                diff.Normalize();
                _beamMainSprites[i].Rotation = (float)Math.Atan2(diff.Y, diff.X);
            }

            // At most one jellyfish per call, and only when more than 100 ms have passed since the
            // previous spawn.
            if (GlobalState.Time.TotalGameTime.TotalMilliseconds - _lastSpawnTime > SpawnInterval
                && _totalSpawned < NumberOfEntitiesToSpawn)
            {
                SpawnBadThingsInsideArea();
                _totalSpawned ++;
            }

            // The phase ends on deaths rather than on spawns, so it lasts until the player has
            // killed all 80 jellyfish.
            if (_totalDestroyed >= NumberOfEntitiesToSpawn)
            {
                ChangeState();
            }
        }

        /// <summary>
        /// Set as each spawned jellyfish's DeathCallback so that Fire can count the kills.
        /// </summary>
        void SpawnedBacteriaHasBeenKilled(IBacteria bacteria)
        {
            _totalDestroyed++;
        }

        /// <summary>
        /// Casts one ray along each side of the triangle, from each node to the next, with the
        /// side's full length.
        /// </summary>
        private void CheckBeamCollisions()
        {
            for (var i = 0; i < _nodes.Count; i++)
            {
                var diff = _nodes[(i + 1) % _nodes.Count].Position - _nodes[i].Position;
                var length = diff.Length();
                diff.Normalize();
                var ray = new PelraFen.Collision.Ray
                {
                    Position = _nodes[i].Position,
                    Direction = diff,
                    Length = length
                };

                // Sweeps a sphere of radius 2 along the ray. The filter argument is an assignment,
                // so each call also sets this entity's CollisionFilter to the beam filter before
                // passing it on.
                GameState.Instance.World.CollisionGrid.SweepSphere(ray, 2,
                                                                   CollisionFilter = _enemyBeamCollidable.
                                                                                         CollisionFilter,
                                                                   _collisionCheckResult,
                                                                   true);

                // Only the first node found is told about the hit, with the beam collidable as the
                // other party.
                if (_collisionCheckResult.NumNodes != 0)
                {
                    _collisionCheckResult.ProxyNodes[0].Collidable.HandleCollision(new CollisionInfo
                    {
                        Collidable = _enemyBeamCollidable
                    });
                }
            }
        }

        /// <summary>
        /// Lays the 5-pixel warning sprites along the triangle sides in the same way Fire does for
        /// the main beams.
        /// </summary>
        private void PrepareToFire()
        {
            for (var i = 0; i < _nodes.Count; i++)
            {
                Vector2 diff;
                var current = _nodes[i].Position;
                var next = _nodes[(i + 1) % _nodes.Count].Position;
                Vector2.Subtract(ref next, ref current, out diff);
                _preBeamSprites[i].Width = (int)diff.Length();

                diff.Normalize();
                _preBeamSprites[i].Rotation = (float)Math.Atan2(diff.Y, diff.X);

            }

            var now = GlobalState.Time.TotalGameTime;
            // After 3000 ms the spawn clock and the counters are reset, so the coming Firing phase
            // starts from zero.
            if (now.TotalMilliseconds - _currentStateStartTime > TimeToSpendInPrepareToFireState)
            {
                _lastSpawnTime = (int) GlobalState.Time.TotalGameTime.TotalMilliseconds;
                _totalSpawned = 0;
                _totalDestroyed = 0;
                ChangeState();
            }
        }

        /// <summary>
        /// Advances the cycle one step and restarts the state timer. The running beam sound is
        /// stopped on every transition.
        /// </summary>
        public override void ChangeState()
        {
            _currentStateStartTime = (int) GlobalState.Time.TotalGameTime.TotalMilliseconds;
            _beamSfxInstance.Stop();

            switch (_currentState)
            {
                case CaptureBossManagerState.Rotating:
                    {
                        _currentState = CaptureBossManagerState.PreparingToFire;
                        break;
                    }
                case CaptureBossManagerState.PreparingToFire:
                    {
                        _currentState = CaptureBossManagerState.Firing;
                        // Calls Fire once at once, so the beam sprites are sized before the first
                        // Firing draw.
                        Fire();
                        break;
                    }
                case CaptureBossManagerState.Firing:
                    {
                        _currentState = CaptureBossManagerState.Rotating;
                        break;
                    }
            }
        }

        private void UpdateRotatingState()
        {
            var now = GlobalState.Time.TotalGameTime;
            // The boss rotates without beams for 2000 ms before the warning phase begins.
            if (now.TotalMilliseconds - _currentStateStartTime > 2000)
            {
                ChangeState();
            }
        }

        public override void Draw()
        {
            base.Draw();

            // Rotating draws nothing extra; the two beam states draw bases plus their own beam
            // sprite at each node.
            switch (_currentState)
            {
                case CaptureBossManagerState.Rotating:
                    break;
                case CaptureBossManagerState.PreparingToFire:
                    DrawBeamBases();
                    for (var i = 0; i < _nodes.Count; i++)
                    {
                        Engine.Instance.AddSpriteToScene(_nodes[i].Position, _preBeamSprites[i]);
                    }
                    break;
                case CaptureBossManagerState.Firing:
                    DrawBeamBases();
                    for (var i = 0; i < _nodes.Count; i++)
                    {
                        Engine.Instance.AddSpriteToScene(_nodes[i].Position, _beamMainSprites[i]);
                    }
                    break;
                case CaptureBossManagerState.Reconfiguring:
                    break;
            }
        }

        void DrawBeamBases()
        {
            for (var i = 0; i < _nodes.Count; i++)
            {
                Engine.Instance.AddSpriteToScene(_nodes[i].Position, _beamBaseSprite);
                Engine.Instance.AddSpriteToScene(_nodes[i].Position, _beamBaseSprite);
            }
        }

        /// <summary>
        /// Spawns one jellyfish at a random live node; Random.Next's upper bound is exclusive, so
        /// the index stays within the list.
        /// </summary>
        private void SpawnBadThingsInsideArea()
        {
            var jellyfish = Entity<Jellyfish>.New();
            var randomNode = GlobalState.Random.Next(0, _nodes.Count);
            jellyfish.Position = _nodes[randomNode].Position;
            jellyfish.ActivationDelay = 0;
            // Direction runs from the player's position toward the chosen node and is normalised
            // to unit length.
            jellyfish.Direction = _nodes[randomNode].Position - GameState.Instance.PlayerInfo.Position;
            jellyfish.Direction.Normalize();

            var spawnEntityEvent = SpawnEntityEvent.New();
            spawnEntityEvent.Entity = jellyfish;
            EventManager.RaiseEvent(spawnEntityEvent);

            // The callback is set after the spawn event is raised, and a jellyfish's death is
            // counted toward ending the phase.
            jellyfish.DeathCallback = SpawnedBacteriaHasBeenKilled;

            // Restarts the 100 ms gap that Fire checks before the next spawn.
            _lastSpawnTime = (int)GlobalState.Time.TotalGameTime.TotalMilliseconds;
        }

        /// <summary>
        /// True while any node is in the list; NodeKilled removes nodes as they die.
        /// </summary>
        public bool AnyNodesLeftAlive()
        {
            return _nodes.Count > 0;
        }
    }
}
