/*
 * A wandering enemy cell that spins slowly and steers with a wander behaviour combined with a
 * stay-inside-circle behaviour. The constructor builds the steering vehicle, but the cell is
 * registered with the steering manager only in Activate. Spawn initializes the base from the
 * "BloodCell" settings. If no local explosion particle system is available, Spawn borrows the one
 * held by the named blood cell explosion entity.
 */
using PelraFen;
using PelraFen.Collision;
using PelraFen.Effects;
using PelraFen.Entities;
using PelraFen.Physics;
using PelraFen.Steering;
using PelraFen.Steering.Behaviours;
using Microsoft.Xna.Framework;
using Nucleus.Config;
using Nucleus.Entities.ParticleSystems;
using Nucleus.Events;

namespace Nucleus.Entities
{
    public class BloodCell : Bacteria<BloodCell>
    {
        float _rotation;

        public BloodCell()
        {
            Sprite              = Engine.Instance.LoadContent<Sprite>(@"Sprites\bloodcell_insides").Clone(false);
            Sprite.Depth        = 0;
            MaskSprite          = Sprite.Clone(false);
            MaskSprite.Material = Engine.Instance.LoadContent<Material>("materials/bloodCellMask");

            ExplosionParticleSystem = BloodCellExplosionParticleSystem.LocalParticleSystem;

            // The collision radius matches the steering radius set below: half the sprite width.
            CollisionCircle = new BoundingCircle
                              {
                                  Radius  = Sprite.Width / 2,
                                  Position = Vector2.Zero
                              };

            Settings = GameState.Instance.Settings.GetSettings<BacteriaSettings>("BloodCell");

            SteeringVehicle          = SimpleVehicle.New();
            SteeringVehicle.Position = Position;
            SteeringVehicle.MaxSpeed = 250f;
            SteeringVehicle.Speed    = 100f;
            SteeringVehicle.MaxForce = 500;
            SteeringVehicle.Radius   = Sprite.Width / 2;
            var wanderBehaviour = WanderingBehaviour.New();

            var stayCircleBehaviour = StayInsideCircleBehaviour.New();
            // Keeps the cell two sprite widths inside the world edge; for example, a world radius
            // of 1800 and a sprite width of 64 give 1672.
            stayCircleBehaviour.Radius = GameState.Instance.World.WorldRadius  - Sprite.Width * 2;
            stayCircleBehaviour.CircleCenter = GameState.Instance.World.WorldCenter;

            SteeringVehicle.SetBehaviours(wanderBehaviour, stayCircleBehaviour);
        }

        public override void Spawn()
        {
            base.Spawn();
            InitializeBase(Settings);

            // Falls back to the shared explosion particles entity found by name. The lookup result
            // is cast directly, so that entity must be a ParticleSystemEntity.
            if(ExplosionParticleSystem == null)
            {
                ExplosionParticleSystem = ((ParticleSystemEntity) FindEntity(EntityNames.BloodCellExplosionParticles)).ParticleSystem;
            }
        }

        public override void Activate()
        {
            base.Activate();
            // The steering component is created and registered here, at activation, rather than at
            // construction.
            SteeringComponent = GameContext.Current.SteeringManager.CreateAndRegisterComponent(this, SteeringVehicle);
            CollisionsActive  = true;
        }

        public override void Update()
        {
            base.Update();
            // The rotation is applied before it grows, so the sprite shows the previous step's
            // angle. At 0.01 rad per update, one full turn takes about 628 updates.
            Sprite.Rotation = _rotation;
            _rotation       += 0.01f;
        }

        public override void Killed()
        {
            base.Killed();
        }

        public override void Draw()
        {
            base.Draw();

            Engine.Instance.AddSpriteToScene(Position, Sprite);
            Engine.Instance.AddSpriteToScene(Position, Sprite);
        }

        /// <summary>
        /// Clears all steering behaviours and zeroes the forward vector, which stops the cell from
        /// steering on its own.
        /// </summary>
        public void DisableBehaviours()
        {
            SteeringVehicle.Behaviours.Clear();
            SteeringVehicle.SetForward(0, 0);
        }
    }
}
