/*
 * A bacteria type that steers toward the player, while a second behaviour keeps it within a circle
 * 10 units inside the world radius. It pushes itself sideways when the ship fires almost straight
 * at it. Activate registers the steering component and the ShipFiringEvent handler, and Deactivate
 * removes both, so only active instances react. Each Update checks whether the centre has left the
 * world circle and, if so, slides it along the boundary from the previous frame's position.
 */
using System;
using PelraFen;
using PelraFen.Entities;
using PelraFen.Physics;
using PelraFen.Steering;
using PelraFen.Steering.Behaviours;
using PelraFen.Events;
using Nucleus.Config;
using Nucleus.Entities.PowerUps;
using Nucleus.Events;
using Nucleus.Scenes;
using Microsoft.Xna.Framework;
using Settings = Nucleus.Config.Settings;
using PelraFen.Collision;
using PelraFen.Effects;

namespace Nucleus.Entities
{
    public class StarDude : Bacteria<StarDude>
    {
        private readonly CircularObstacle _shipAvoidanceObstacle;
        private StarDudeState _state;
        private int _dodgingStartTime;
        private Vector2 _dodgingDirection;
        /// <summary>
        /// Saved at the end of each Update, so during the next Update it holds the last frame's
        /// final position.
        /// </summary>
        private Vector2 _previousPosition;
        private World _world;

        public StarDude()
        {
            Sprite = Engine.Instance.LoadContent<Sprite>("Sprites/Stardude").Clone();
            MaskSprite = Sprite.Clone();
            MaskSprite.Material = Engine.Instance.LoadContent<Material>("materials/starDudeMask");

            _shipAvoidanceObstacle = GameState.Instance.PlayerInfo.AvoidanceArea;

            CollisionCircle = new BoundingCircle {Radius = Sprite.Width / 2};
            CollisionsActive = true;

            Settings = GameState.Instance.Settings.GetSettings<BacteriaSettings>("Stardude");

            var targetBehaviour = FollowTargetBehaviour.New();
            targetBehaviour.Target = GameState.Instance.PlayerInfo;

            var stayInsideCircleBehaviour = StayInsideCircleBehaviour.New();
            stayInsideCircleBehaviour.CircleCenter = GameState.Instance.World.WorldCenter;
            // The inner circle is 10 units smaller than the world radius.
            stayInsideCircleBehaviour.Radius = GameState.Instance.World.WorldRadius - 10;
            // Both behaviours go into one vehicle: following the player and staying inside the
            // circle.
            SteeringVehicle = SimpleVehicle.New(targetBehaviour, stayInsideCircleBehaviour);
            SteeringVehicle.Position = Position;
            SteeringVehicle.MaxSpeed = 300;
            SteeringVehicle.Speed = 100;
            SteeringVehicle.MaxForce = 300;
            SteeringVehicle.Radius = Sprite.Width / 2;

            _world = GameState.Instance.World;
        }

        private void ShipFiring(IEvent obj)
        {
            var shipFiringEvent = (ShipFiringEvent)obj;
            var shipRightVector = shipFiringEvent.Direction;
            // Player position minus own position, so this vector points from this bacteria toward
            // the ship.
            var directionToBacteria = GameState.Instance.PlayerInfo.Position - Position;

            directionToBacteria.Normalize();
            float dotProduct;

            Vector2.Dot(ref shipRightVector, ref directionToBacteria, out dotProduct);

            // If the event direction has unit length, a dot product below -0.9 means the ship
            // fires within about 26 degrees of straight at this bacteria.
            if (dotProduct < -0.9f)
            {
                _state = StarDudeState.DodgingFire;
                _dodgingStartTime = (int) GlobalState.Time.TotalGameTime.TotalMilliseconds;
                // The angle is a difference of two atan2 results, so it lies between -2π and 2π.
                // Anything below π picks (y, -x), the other value picks (-y, x). For a firing
                // direction of (1, 0), that is (0, -1) unless the angle is exactly π.
                var angle = Math.Atan2(directionToBacteria.Y, directionToBacteria.X) - Math.Atan2(shipRightVector.Y, shipRightVector.X);
                Vector2 dodgingDirection;
                dodgingDirection = new Vector2();
                if (angle < Math.PI)
                {
                    dodgingDirection.X = shipRightVector.Y;
                    dodgingDirection.Y = -shipRightVector.X;
                }
                else
                {
                    dodgingDirection.X = -shipRightVector.Y;
                    dodgingDirection.Y = shipRightVector.X;
                }

                _dodgingDirection = dodgingDirection;
                ApplyForce(new Force
                               {
                                   Direction = dodgingDirection,
                                   Acceleration = 3000,
                                   Damping = 0.9f,
                                   Velocity = 2000
                               });
            }
        }

        public override void Spawn()
        {
            base.Spawn();
            // Each Spawn reapplies the settings loaded once in the constructor.
            InitializeBase(Settings);
        }

        public override void Activate()
        {
            base.Activate();
            // A new steering component is created on every Activate. Deactivate unregisters it
            // only if one exists.
            SteeringComponent = GameContext.Current.SteeringManager.CreateAndRegisterComponent(this,
                                                                                               SteeringVehicle);
            EventManager.Subscribe<ShipFiringEvent>(ShipFiring);
        }

        public override void Deactivate()
        {
            base.Deactivate();

            if (SteeringComponent != null)
            {
                GameContext.Current.SteeringManager.UnregisterComponent(SteeringComponent);
            }
            // Unsubscribing keeps inactive instances from reacting to ship fire.
            EventManager.Unsubscribe<ShipFiringEvent>(ShipFiring);
        }

        public override void Update()
        {
            base.Update();

            World world = GameState.Instance.World;

            // Positive once the centre is past the world radius. KeepInWorldBounds also adds the
            // collision radius, so its early return cannot fire on calls made from here.
            float distFromCenter = (world.WorldCenter - Position).Length() - world.WorldRadius;

            if (distFromCenter > 0)
            {
                KeepInWorldBounds(_previousPosition);
            }

            // Recorded after any correction, so the next correction starts from a point inside the
            // rules.
            _previousPosition = Position;
        }

        private void KeepInWorldBounds(Vector2 oldPosition)
        {
            if (Vector2.Distance(Position, _world.WorldCenter) + CollisionCircle.Radius <= _world.WorldRadius) 
                return;

            // The radial normal, turned into a tangent by swapping its components and negating
            // one.
            Vector2 normal = Position - _world.WorldCenter;
            normal.Normalize();

            Vector2 tangentVector = normal;
            float tmp = tangentVector.Y;
            tangentVector.Y = -tangentVector.X;
            tangentVector.X = tmp;

            Vector2 orientation = Direction;
            orientation.Normalize();

            float dotProduct;
            Vector2.Dot(ref tangentVector, ref orientation, out dotProduct);

            // Only movement along the boundary tangent is kept, scaled by how much the facing lies
            // along it and by Velocity. If the bacteria faces straight outward, the dot product is
            // 0 and it stays at oldPosition.
            Position = oldPosition + dotProduct * tangentVector * Velocity;
        }
    }
}
