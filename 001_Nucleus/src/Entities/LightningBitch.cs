/*
 * An enemy that steers to attack the player from behind while avoiding the player's avoidance area
 * and staying inside a fixed circle. It switches to scale 2 whenever the player comes within the
 * configured area of influence. Its settings are kept both as a typed field and as the base
 * Settings, so the extra AreaOfInfluence value can be read.
 */
using PelraFen;
using PelraFen.Collision;
using PelraFen.Steering;
using PelraFen.Steering.Behaviours;
using Microsoft.Xna.Framework;
using Nucleus.Config;

namespace Nucleus.Entities
{
    public class LightningBitchSettings : BacteriaSettings
    {
        /// <summary>
        /// Distance from the player within which the enemy scales up; it may be null.
        /// </summary>
        public FloatConfigVar AreaOfInfluence;
    }

    public class LightningBitch : Bacteria<LightningBitch>
    {
        readonly LightningBitchSettings _settings;

        public LightningBitch()
        {
            Sprite = Engine.Instance.LoadContent<Sprite>(@"Sprites\lightningbitch").Clone(false);

            _settings = GameState.Instance.Settings.GetSettings<LightningBitchSettings>("LightningBitch");
            Settings  = _settings;

            CollisionCircle = new BoundingCircle
                              {
                                  Radius = Sprite.Width / 2
                              };
            CollisionsActive = true;
        }

        public override void Update()
        {
            base.Update();

            float distanceToPlayer = Vector2.Distance(Position, GameState.Instance.PlayerInfo.Position);

            // Skipped when AreaOfInfluence is not configured. The distance is truncated to an int
            // before the comparison, so 150.9 counts as 150 and passes a limit of 150.
            if(_settings.AreaOfInfluence != null && (int) (distanceToPlayer) <= _settings.AreaOfInfluence.Value)
            {
                Scale = 2;
            }
        }

        public override void Activate()
        {
            base.Activate();

            var behaviour = AttackFromBehindSteeringBehaviour.New();

            behaviour.Obstacle = GameState.Instance.PlayerInfo.AvoidanceArea;
            behaviour.Target = GameState.Instance.PlayerInfo;
            // The boundary circle is fixed at centre (2000, 2000) with radius 1800, rather than
            // read from the world.
            var vehicle = SimpleVehicle.New(behaviour, new StayInsideCircleBehaviour {CircleCenter = new Vector2(2000, 2000), Radius = 1800});

            vehicle.Position = Position;
            vehicle.MaxSpeed = 300f;
            vehicle.Speed    = 100f;
            vehicle.MaxForce = 2000;
            vehicle.Radius   = Sprite.Width / 2;

            // A new vehicle and steering component are built on each activation.
            SteeringComponent = GameContext.Current.SteeringManager.CreateAndRegisterComponent(this, vehicle);
        }
    }
}
