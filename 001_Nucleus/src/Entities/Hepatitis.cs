/*
 * Hepatitis enemy: a steered bacteria that follows the nucleus, stays inside the world circle and
 * flocks through a proximity database shared by all instances. If Shielded is set before Spawn, it
 * gets a ring of ten blood cells that Update rotates around it. Collisions push it with an impulse
 * that halves each frame. When a collision kills a full-size one, it splits into three 0.3-scale
 * copies raised through spawn events, and those copies do not split again. Activate registers
 * steering and the database token, and Deactivate undoes both and kills the light.
 */
using System;
using System.Collections.Generic;
using PelraFen;
using PelraFen.Collision;
using PelraFen.Entities;
using PelraFen.Events;
using PelraFen.Steering;
using PelraFen.Steering.Behaviours;
using Microsoft.Xna.Framework;
using Nucleus.Config;
using Nucleus.Events;

namespace Nucleus.Entities
{
    public class Hepatitis : Bacteria<Hepatitis>
    {
        private const float RotationSpeed = .004f;
        private readonly HepatitisSettings _settings;
        private bool _firing;
        private Vector2 _forces;
        private List<BloodCell> _shieldEntities;
        private float _shieldEntityRotation;
        private const int ShieldEntityCount = 10;
        private const int ShieldEntityRadius = 300;
        /// <summary>
        /// A single static grid covers a square of side 2 * (world radius - 100) around the world
        /// centre in 100 x 100 cells. It is built on first use of the type, so GameState's world
        /// must already exist by then.
        /// </summary>
        private static readonly LocalityQueryProximityDatabase<IVehicle> ProximityDatabase =
            new LocalityQueryProximityDatabase<IVehicle>(GameState.Instance.World.WorldCenter, new Vector2((GameState.Instance.World.WorldRadius - 100f) * 2f, (GameState.Instance.World.WorldRadius - 100f) * 2f), new Vector2(100f, 100f));

        public bool Shielded { get; set; }

        public Hepatitis()
            : base()
        {
            _shieldEntities = new List<BloodCell>();
            Sprite = Engine.Instance.LoadContent<Sprite>("Sprites\\Hepatitis").Clone(false);
            MaskSprite = Sprite.Clone(false);
            MaskSprite.Material = Engine.Instance.LoadContent<PelraFen.Effects.Material>("materials/hepatitisMask");
            // Scale is applied here; ResetInstance later restores the unscaled radius.
            CollisionCircle = new BoundingCircle { Radius = Sprite.Width / 2 * Scale, Position = Vector2.Zero };
            _settings = GameState.Instance.Settings.GetSettings<HepatitisSettings>("Hepatitis");

            SteeringVehicle = new ProximityVehicle
            {
                Position = Position,
                Speed = 10f,
                MaxSpeed = 100f,
                MaxForce = 500f,
                Radius = Sprite.Width / 2,
                Mass = 1f
            };

            var followTarget = SteeringBehaviourBase<FollowTargetBehaviour>.New();
            followTarget.Target = GameState.Instance.Nucleus;
            var stayInBounds = SteeringBehaviourBase<StayInsideCircleBehaviour>.New();
            // The boundary is pulled in by the entity's width so the sprite stays fully inside the
            // world circle.
            stayInBounds.Radius = GameState.Instance.World.WorldRadius - Width;
            stayInBounds.CircleCenter = GameState.Instance.World.WorldCenter;
            SteeringVehicle.SetBehaviours(stayInBounds, followTarget, SteeringBehaviourBase<FlockingBehaviour>.New());
        }

        protected override void ResetInstance()
        {
            base.ResetInstance();
            Scale = 1f;
            // Restores the full-size radius; split copies shrink it again after creation.
            CollisionCircle.Radius = Sprite.Width / 2;
            Shielded = false;
            _shieldEntities.Clear();
        }

        public override void Spawn()
        {
            base.Spawn();
            InitializeBase(_settings);

            // The explosion particle system is looked up by name only once and then kept on the
            // instance.
            if (ExplosionParticleSystem == null)
            {
                ExplosionParticleSystem = ((ParticleSystems.ParticleSystemEntity)FindEntity(EntityNames.HepatitisExplosionParticles)).ParticleSystem;
            }

            // A new light is taken on every spawn and is marked dead in Deactivate.
            Light = Entity<Light>.New();
            Light.DrawLightShaftsEffect = false;
            Light.Radius = 500;
            Light.Sprite.Color = new Color(93, 255, 97);

            if (Shielded)
            {
                // Ten cells at equal steps of 2π/10, 300 units out; for example, i = 0 starts at
                // Position + (300, 0).
                for (int i = 0; i < ShieldEntityCount; i++)
                {
                    var shieldEntity = Entity<BloodCell>.New();
                    shieldEntity.Position = new Vector2
                                                {
                                                    X = Position.X + (float)Math.Cos(i * (MathHelper.TwoPi / ShieldEntityCount)) * ShieldEntityRadius,
                                                    Y = Position.Y +
                                                        (float)Math.Sin(i * (MathHelper.TwoPi / ShieldEntityCount)) * ShieldEntityRadius
                                                };

                    _shieldEntities.Add(shieldEntity);
                    var spawnEvent = SpawnEntityEvent.New();
                    spawnEvent.Entity = shieldEntity;
                    EventManager.RaiseEvent(spawnEvent);
                }
            }
        }

        public override void Activate()
        {
            base.Activate();
            // Health scales with size and is truncated, so a 0.3 copy with 50 health keeps 15.
            Health = (int)(Health * Scale);
            CollisionsActive = true;
            ((ProximityVehicle)SteeringVehicle).Init(ProximityDatabase);
            // Init must come before registration so the vehicle already holds a database token
            // when steering starts.
            SteeringComponent = GameContext.Current.SteeringManager.CreateAndRegisterComponent(this, SteeringVehicle);
        }

        public override void Deactivate()
        {
            base.Deactivate();
            if (SteeringComponent != null)
            {
                GameContext.Current.SteeringManager.UnregisterComponent(SteeringComponent);
            }
            ((ProximityVehicle)SteeringVehicle).ReleaseToken();
            Light.Dead = true;
        }

        public override void Update()
        {
            base.Update();
            if (!IsActive)
            {
                return;
            }

            // The impulse is used as a direct position offset and halved each update, so a push of
            // 5 moves 5, 2.5, 1.25 and so on, about 10 in total.
            Position += _forces;
            _forces /= 2;

            Sprite.Rotation += RotationSpeed;
            if (Shielded)
            {
                // The ring turns 0.1 radians per update, and every cell is placed again from the
                // current centre so the shield follows movement.
                _shieldEntityRotation += 0.1f;
                for (int i = 0; i < ShieldEntityCount; i++)
                {
                    _shieldEntities[i].Position = new Vector2
                                                      {
                                                          X = Position.X + (float)Math.Cos(i * (MathHelper.TwoPi / ShieldEntityCount) + _shieldEntityRotation) * ShieldEntityRadius,
                                                          Y = Position.Y + (float)Math.Sin(i * (MathHelper.TwoPi / ShieldEntityCount) + _shieldEntityRotation) * ShieldEntityRadius
                                                      };
                }
            }
        }

        /// <summary>
        /// Being shot kills through Killed directly, which skips HandleCollision and so never
        /// splits.
        /// </summary>
        public override void Shot()
        {
            Killed();
        }

        public override void HandleCollision(CollisionInfo collisionInfo)
        {
            // Ignores hits after death so a dying entity neither takes impulses nor splits twice.
            if (Dead)
            {
                return;
            }
            ApplyImpulse(collisionInfo.Direction, 5);
            // This will kill if we hit 0 health.
            base.HandleCollision(collisionInfo);

            if (Dead)
            {
                // Only scale 1 splits; the 0.3 copies stop here, so splitting goes one level deep.
                if (Scale != 1)
                {
                    return;
                }

                for (int i = 0; i < 3; i++)
                {

                    var hepatitis = Entity<Hepatitis>.New();
                    hepatitis.Position = Position;
                    hepatitis.Scale = 0.3f;
                    // Shrinks the copy's collision radius to match its 0.3 scale.
                    hepatitis.CollisionCircle.Radius *= hepatitis.Scale;
                    hepatitis.ActivationDelay = 0;
                    var spawnEvent = SpawnEntityEvent.New();
                    spawnEvent.Entity = hepatitis;
                    EventManager.RaiseEvent(spawnEvent);
                }
            }
        }

        private void ApplyImpulse(Vector2 direction, float force)
        {
            _forces += direction * force;
        }
    }

}
