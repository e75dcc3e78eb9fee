/*
 * A jellyfish enemy that moves by steering and trails particles from two tail points. The
 * constructor sets up the sprites, a collision circle, a steering vehicle with flocking,
 * player-following and stay-inside-the-world behaviours, and a repeating particle process. Spawn
 * looks up the tail and explosion particle systems once. Activate places the vehicle, registers it
 * with the shared proximity database and the steering manager, and starts the process; Deactivate
 * releases the vehicle's token and cancels the process. Draw sets Rotation from the vehicle's
 * heading, and TriggerTailParticles uses that rotation.
 */
using System;
using PelraFen;
using PelraFen.Collision;
using PelraFen.Effects;
using PelraFen.Entities;
using PelraFen.Processes;
using PelraFen.Shapes;
using PelraFen.Steering;
using PelraFen.Steering.Behaviours;
using Microsoft.Xna.Framework;
using Nucleus.Config;
using Nucleus.Entities.ParticleSystems;
using Nucleus.Processes;
using Vector2 = Microsoft.Xna.Framework.Vector2;
using PelraFen.Particles;

namespace Nucleus.Entities
{
    public class Jellyfish : Bacteria<Jellyfish>
    {
        private readonly ProximityVehicle _proximityVehicle;
        private ConeEmitterShape _tailEmitter;
        private readonly FollowTargetBehaviour _followTargetBehaviour;
        private readonly StayInsideCircleBehaviour _stayInsideCircleBehaviour;
        private readonly FlockingBehaviour _flockingBehaviour;
        private readonly Vector2[] _tailAttachmentPoints;
        private ParticleSystemEntity _tailParticles;
        private Repeat _tailParticlesTriggerProcess;

        public Jellyfish()
        {
            Width = 64;
            Height = 64;

            Sprite = Engine.Instance.LoadContent<Sprite>("sprites/jellyfish").Clone(false);

            MaskSprite = Sprite.Clone(false);
            MaskSprite.Material = Engine.Instance.LoadContent<Material>("materials/jellyfishMask");

            // The radius is half the mask width, centred on the entity's own position.
            CollisionCircle = new BoundingCircle
                                                  {
                                                      Radius = MaskSprite.Width/2,
                                                      Position = Vector2.Zero
                                                  };
            
            Settings = GameState.Instance.Settings.GetSettings<BacteriaSettings>("JellyFish");


            // Max force is 300 * 1.9 = 570. The position here is only a start value and is set
            // again in Activate.
            _proximityVehicle = new ProximityVehicle
                                    {
                                        Position = Position,
                                        Speed = 300,
                                        MaxSpeed = 300,
                                        MaxForce = 300*1.9f,
                                        Mass = 1,
                                        Radius = MaskSprite.Width/2
                                    };

            _followTargetBehaviour = FollowTargetBehaviour.New();
            _followTargetBehaviour.Target = GameState.Instance.PlayerInfo;

            _stayInsideCircleBehaviour = StayInsideCircleBehaviour.New();
            _stayInsideCircleBehaviour.CircleCenter = GameState.Instance.World.WorldCenter;
            // Keeps the jellyfish 10 units inside the world edge.
            _stayInsideCircleBehaviour.Radius = GameState.Instance.World.WorldRadius - 10;

            _flockingBehaviour = FlockingBehaviour.New();

            // Tail emitter offsets in the jellyfish's local frame, both 10 units behind the centre
            // on either side; TriggerTailParticles rotates them by Rotation.
            _tailAttachmentPoints = new Vector2[2];
            _tailAttachmentPoints[0] = new Vector2(-10, -12);
            _tailAttachmentPoints[1] = new Vector2(-10, 8);
            // One process instance is reused across activations: Activate resets and attaches it,
            // and Deactivate cancels it.
            _tailParticlesTriggerProcess = Repeat.Create(TriggerTailParticles, 50);
            _tailParticlesTriggerProcess.ReleaseOnRemoval = false;
        }

        /// <summary>
        /// Shared by every jellyfish vehicle, it covers a square of side twice the world radius
        /// centred on the world centre, in 100 x 100 cells. As a static initialiser it reads
        /// GameState's world when the type is first used, so the world must exist by then.
        /// </summary>
        private static readonly LocalityQueryProximityDatabase<IVehicle> ProximityDatabase =
        new LocalityQueryProximityDatabase<IVehicle>(GameState.Instance.World.WorldCenter, new Vector2(GameState.Instance.World.WorldRadius*2, GameState.Instance.World.WorldRadius*2), new Vector2(100, 100));

        public override void Spawn()
        {
            base.Spawn();

            InitializeBase(Settings);

            // The particle entities are found once and kept across respawns. The emitter named
            // "Basic Emitter" must be a cone emitter, or the cast throws.
            if (_tailParticles == null)
            {
                _tailParticles = (ParticleSystemEntity)FindEntity(EntityNames.JellyfishTailParticles);
                _tailEmitter = (ConeEmitterShape)_tailParticles.ParticleSystem.GetEmitter("Basic Emitter").EmitterShape;
            }

            if (ExplosionParticleSystem == null)
            {
                ExplosionParticleSystem = ((ParticleSystemEntity)FindEntity(EntityNames.JellyfishExplosionParticles)).ParticleSystem;
            }
        }

        public override void Activate()
        {
            base.Activate();

            _proximityVehicle.Position = Position;
            // Gives the vehicle an initial heading from this vector before it joins the proximity
            // database.
            _proximityVehicle.RegenerateOrthonormalBasisUF(new Vector2(0.3f, 0.9f));
            _proximityVehicle.Init(ProximityDatabase);
            
            _proximityVehicle.SetBehaviours(_flockingBehaviour, _followTargetBehaviour, _stayInsideCircleBehaviour);
            SteeringComponent = GameContext.Current.SteeringManager.CreateAndRegisterComponent(this, _proximityVehicle);

            CollisionsActive = true;

            // Reset before attaching so that a process cancelled by an earlier Deactivate starts
            // over.
            _tailParticlesTriggerProcess.Reset();
            ProcessManager.Attach(_tailParticlesTriggerProcess);
        }

        public override void Deactivate()
        {
            base.Deactivate();
            _proximityVehicle.ReleaseToken();
            _tailParticlesTriggerProcess.Cancel();
        }

        public override void Killed()
        {
            base.Killed();
        }

        public override void Update()
        {
            base.Update();
        }

        private void TriggerTailParticles()
        {
            // Particles are aimed opposite the jellyfish's heading.
            _tailEmitter.Direction = -Direction;
            Matrix parentRotationMatrix;
            // Rotation holds the value last set in Draw, so the attachment points follow the drawn
            // orientation.
            Matrix.CreateRotationZ(Rotation, out parentRotationMatrix);
            Vector2 transformed;
            Vector2.Transform(ref _tailAttachmentPoints[0], ref parentRotationMatrix, out transformed);
            _tailParticles.ParticleSystem.Trigger(Position + transformed, -Direction*Velocity);
            Vector2.Transform(ref _tailAttachmentPoints[1], ref parentRotationMatrix, out transformed);
            _tailParticles.ParticleSystem.Trigger(Position + transformed, -Direction*Velocity);
        }

        public override void Draw()
        {
            // The heading angle comes from the vehicle's forward vector; forward (0,1) gives pi/2.
            Rotation = (float)Math.Atan2(_proximityVehicle.Forward.Y, _proximityVehicle.Forward.X);
               
            Engine.Instance.AddSpriteToScene(Position, Sprite);
        }
    }
}
