/*
 * A mine that rotates slowly until an area check with its own filter finds something, then runs a
 * timed sequence. First comes a light pulse and collapsing particles, then a Wait of 500, then
 * flare particles, ten trail emitters, a sound and a fluid distortion. After that its collision
 * circle grows each frame toward MaxBlastRadius, and every collidable inside it gets
 * HandleCollision with the mine as the source. When the radius reaches the maximum, the mine is
 * marked dead. Three flags pass the state between Update, the process callbacks and Draw, and
 * ResetInstance clears them.
 */
using System;
using Nucleus.Entities.ParticleSystems;
using Nucleus.Events;
using Nucleus.Processes;
using PelraFen;
using PelraFen.Collision;
using PelraFen.Effects;
using PelraFen.Entities;
using PelraFen.Particles;
using PelraFen.Processes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using PelraFen.Events;

namespace Nucleus.Entities
{
    public class Mine : Entity<Mine>
    {
        private const float BlastForce = 1000f;
        /// <summary>
        /// _explosionPending stops further trigger checks once the sequence starts. _isPreExplosion
        /// covers the gap between the collapse particles and the flash, when Draw shows nothing.
        /// _isExploding drives blast growth and shockwave drawing.
        /// </summary>
        private bool _isExploding;
        private bool _isPreExplosion;
        private bool _explosionPending;
        private readonly MineSettings _settings;
        private int _blastSize;
        /// <summary>
        /// Total game time in whole milliseconds, taken in Explode and subtracted in Update to get
        /// the blast's elapsed time.
        /// </summary>
        private int _explosionStartTime;
        /// <summary>
        /// Shared by the trigger check and the blast sweep, so each AreaCheck overwrites the
        /// earlier results.
        /// </summary>
        private readonly CollisionCheckResult _collisionResults;
        private readonly BoundingCircle _blastForceCollisionArea;
        private readonly CollisionCheckResult _entitiesInBlastForceRadius;
        private readonly Sprite _shockwaveSprite;
        private Sprite _lightSprite;
        /// <summary>
        /// Per-frame rotation step, picked at random in ResetInstance.
        /// </summary>
        private float _rotation;
        private readonly SoundEffect _explodeSoundEffect;
        private Light _light;
        private ParticleSystem _energyParticles;

        public Mine()
        {
            // Update rewrites the shockwave sprite's width and height on every exploding frame.
            _shockwaveSprite = Engine.Instance.LoadContent<Sprite>("sprites/mineShockwave").Clone();
            _lightSprite = Engine.Instance.LoadContent<Sprite>("sprites/light").Clone();

            Sprite = Engine.Instance.LoadContent<Sprite>(@"Sprites\Mine").Clone();
            // Alpha 30 out of 255 makes the idle mine faint.
            Sprite.Color = new Color(255, 255, 255, 30);
            MaskSprite = Sprite.Clone();
            MaskSprite.Material = Engine.Instance.LoadContent<Material>("materials/mineMask");
            _explodeSoundEffect = Engine.Instance.LoadContent<SoundEffect>("sounds/mineExplosion");

            _settings = GameState.Instance.Settings.GetSettings<MineSettings>("Mines");

            // Both area checks in Update pass this filter, so the power-up mask decides what can
            // set the mine off and what the blast reaches.
            CollisionFilter = new CollisionFilter
                                  {
                                      CollisionGroup = CollisionFilters.PlayerItemsGroup,
                                      Category = CollisionFilters.PowerUpCategory,
                                      Mask = CollisionFilters.PowerUpMask
                                  };
            CollisionCircle = new BoundingCircle {Radius = Sprite.Width / 2};
            ContactDamage = 10000;
            // Starts equal to the collision radius and is replaced once the blast begins growing.
            _blastSize = Sprite.Width / 2;
            _collisionResults = new CollisionCheckResult();

            _blastForceCollisionArea = new BoundingCircle();
            _blastForceCollisionArea.Radius = Sprite.Width * 4;
            _entitiesInBlastForceRadius = new CollisionCheckResult();

            CastsShadows = true;
        }


        public override void Spawn()
        {
            base.Spawn();
            // The energy particle system is looked up by name only on the first Spawn and kept
            // after that.
            if (_energyParticles == null)
            {
                _energyParticles = ((ParticleSystemEntity) FindEntity(EntityNames.EnergyParticles)).ParticleSystem;
            }
            // Spawn adds the mine to the entity render layer and Deactivate removes it, so the two
            // must stay paired.
            GameState.Instance.RenderLayers.EntityLayer.Add(this);
        }

        public override void Deactivate()
        {
            base.Deactivate();
            GameState.Instance.RenderLayers.EntityLayer.Remove(this);
        }

        protected override void ResetInstance()
        {
            base.ResetInstance();
            // The blast grew the collision radius, so it is set back to half the sprite width.
            CollisionCircle.Radius = Sprite.Width / 2;
            _isExploding = false;
            _isPreExplosion = false;
            _explosionPending = false;
            _blastSize = Sprite.Width / 2;
            // NextDouble()/10 lies in [0, 0.1), is clamped to [0, 0.009] and then shifted down by
            // 0.004, giving a step between -0.004 and 0.005. For example, 0.05 gives 0.005 - 0.004
            // = 0.001. Any draw of 0.09 or more clamps to 0.009 and gives 0.005.
            _rotation = MathHelper.Clamp((float)GlobalState.Random.NextDouble()/10, 0, 0.009f) - 0.004f;
        }

        public override void Update()
        {
            base.Update();

            if (!_explosionPending)
            {
                // Fills _collisionResults with the nodes that overlap the mine's circle and pass
                // its filter. Any hit starts the sequence.
                GameState.Instance.World.CollisionGrid.AreaCheck(CollisionCircle, CollisionFilter, _collisionResults);

                if (!_explosionPending && _collisionResults.NumNodes > 0)
                {
                    //start the whole thing
                    StartExplosionProcess();
                }
            }
            
            //start the ball rolling, update the effect do the lot
            if (_isExploding)
            {
                // Milliseconds since Explode recorded the start time.
                float elapsedTime = (int)GlobalState.Time.TotalGameTime.TotalMilliseconds - _explosionStartTime;
                // XNA's SmoothStep clamps the amount to [0, 1], so the radius eases from 0 to
                // MaxBlastRadius over BlastExpansionDuration. At half the duration the amount is
                // 0.5 and the radius is half the maximum. The int cast truncates.
                _blastSize = (int)MathHelper.SmoothStep(0, _settings.MaxBlastRadius.Value, elapsedTime / _settings.BlastExpansionDuration.Value);
                CollisionCircle.Radius = _blastSize; ;
                // The shockwave sprite is sized to the blast's diameter.
                _shockwaveSprite.Width = _blastSize * 2;
                _shockwaveSprite.Height = _blastSize * 2;
                GameState.Instance.World.CollisionGrid.AreaCheck(CollisionCircle, CollisionFilter, _collisionResults);
                // Every node inside the current radius is told about the collision on every
                // exploding frame, so one target can get calls on several frames in a row.
                for (int i = 0; i < _collisionResults.NumNodes; i++)
                {
                    _collisionResults.ProxyNodes[i].Collidable.HandleCollision(new CollisionInfo()
                                             {
                                                 Collidable = this,
                                                 Direction = Vector2.Zero,
                                                 Position = Position
                                             });
                }

                // Reaching the maximum radius ends the blast and marks the mine dead.
                if (_blastSize >= (_settings.MaxBlastRadius.Value))
                {
                    Dead = true;
                }
            }
            else
            {
                // The idle spin applies only while not exploding.
                Rotation += _rotation;
            }
        }

        private void StartExplosionProcess()
        {
            // The light is spawned through an event at the mine's position and is kept so
            // StartExplosion can animate and later kill it.
            _light = Entity<Light>.New();
            _light.Position = Position;
            _light.Exposure.Value = .5f;
            _light.DrawLightShaftsEffect = false;
            _light.Sprite.Color = new Color(90,174,245,255);
            var spawn = EventBase<SpawnEntityEvent>.New();
            spawn.Entity = _light;
            EventManager.RaiseEvent(spawn);

            // Fades the light's exposure from 0.5 to 0, with 400 as the duration argument.
            var lightCoolDownProcess = AnimateProperty<float>.Create(_light.Exposure, 0.5f, 0, 400);
            ProcessManager.Attach(lightCoolDownProcess);

            // Set before the processes run, so later Updates skip the trigger check.
            _explosionPending = true;

            // Only the head of the chain is attached. The collapse callback runs first, then the
            // Wait, then StartExplosion.
            var callBack = CallBack.Create(TriggerWaterCollapsingParticleSystem);

            callBack.Then<Wait>(Wait.Create(500)).Then<CallBack>(CallBack.Create(StartExplosion));

            ProcessManager.Attach(callBack);
        }


        private void TriggerWaterCollapsingParticleSystem()
        {
            // While this flag is set, Draw draws neither the mine sprite nor the shockwave.
            _isPreExplosion = true;
            MinesSharedParticleSystem.CollapseParticleSystem.Trigger(Position, Vector2.Zero);
        }

        private void StartExplosion()
        {
            _isPreExplosion = false;
            MinesSharedParticleSystem.FlareParticleSystem.Trigger(Position, Vector2.Zero);

            // Base angles are spaced by PI/5, so ten emitters go once around the circle, 36
            // degrees apart. Each also gets a random offset of up to one radian; for i = 3 that is
            // 108 degrees plus up to about 57 degrees.
            for (var i = 0; i < 10; ++i)
            {
                var trailParticleEntity = Entity<TrailParticleEntity>.New();
                trailParticleEntity.ParticleSystem = _energyParticles;
                trailParticleEntity.ParticlesPerSecond = 100;
                trailParticleEntity.Velocity = 250;
                trailParticleEntity.Position = Position;
                trailParticleEntity.Direction = new Vector2((float)Math.Cos((float)Math.PI / 5 * i + GlobalState.Random.NextDouble()), (float)Math.Sin((float)Math.PI / 5 * i + GlobalState.Random.NextDouble()));
                trailParticleEntity.DieOfOldAge = true;
                trailParticleEntity.Lifetime = 3000;
                trailParticleEntity.VelocityDamping = 2.8f;
                var spawn = EventBase<SpawnEntityEvent>.New();
                spawn.Entity = trailParticleEntity;
                EventManager.RaiseEvent(spawn);
            }

            // Exposure rises from 0 to 0.1, then falls from 0.1 to 0 with 1500 as the duration,
            // and after that the light is killed.
            var lightExplosionProcess = AnimateProperty<float>.Create(_light.Exposure, 0, 0.1f, 400);
            lightExplosionProcess.Then<AnimateProperty<float>>(AnimateProperty<float>.Create(_light.Exposure, 0.1f, 0, 1500)).
                Then<CallBack>(CallBack.Create(_light.Kill));

            ProcessManager.Attach(lightExplosionProcess);

            Explode();
        }

        private void Explode()
        {
            _explodeSoundEffect.Play();
            // Recorded before _isExploding is set, so the first growth step measures from this
            // moment.
            _explosionStartTime = (int)GlobalState.Time.TotalGameTime.TotalMilliseconds;
            _isExploding = true;
            GameState.Instance.Fluid.Distort((int)Position.X, (int)Position.Y, 400);
        }

        public override void Draw()
        {
            // Idle state draws the mine, pre-explosion draws nothing, and exploding draws only the
            // shockwave.
            if (!_isPreExplosion && !_isExploding)
            {
                Engine.Instance.AddSpriteToScene(Position, Sprite);
            }
            if (_isExploding)
            {
                Engine.Instance.AddSpriteToScene(Position, _shockwaveSprite);
            }
                
        }

        // For shadows
        public override void DrawMask()
        {
            // The mask is drawn in every state, including during the explosion.
            if (MaskSprite != null)
            {
                Engine.Instance.AddSpriteToScene(Position, MaskSprite);
            }
        }
    }
}
