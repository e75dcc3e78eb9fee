/*
 * Bacteria<T> is the shared base for enemy bacteria, and a bacterium goes through three stages:
 * spawn, emerge, then become active. Spawn distorts the fluid, puts the bacterium on the emerging
 * render layer and grows it from zero scale over ActivationDelay. Update then calls Activate once
 * that delay has passed, which moves it to the entity layer and turns collisions on. Collision
 * damage lowers Health, and Killed raises the death events and spawns a particle explosion.
 * ResetInstance restores the pre-spawn state so the instance can be used again.
 */
using System;
using PelraFen;
using PelraFen.Collision;
using PelraFen.Debug;
using PelraFen.Entities;
using PelraFen.Events;
using PelraFen.Particles;
using PelraFen.Processes;
using PelraFen.Steering;
using Microsoft.Xna.Framework;
using NLog;
using Nucleus.Config;
using Nucleus.Events;
using Nucleus.Processes;

namespace Nucleus.Entities
{
	public class Bacteria<T> : Entity<T>, IBacteria where T : Entity<T>, new()
	{
		/// <summary>
		/// Called once from Killed, before the killed event is raised; ResetInstance clears it.
		/// </summary>
		public Action<Bacteria<T>> DeathCallback;

		private static readonly Logger _logger = Logging.GetLogger("Bacteria<>");

		private Vector2 _origin;

		protected SteeringComponent SteeringComponent;

		public bool IsActive { get; private set; }

		public float DeathRadius { get; set; }

		protected Light Light;

		private readonly Microsoft.Xna.Framework.Audio.SoundEffect[] _bacteriaExplosionSfx; 
		public Bacteria()
		{
			ActivationDelay = 1500;
			Origin = Vector2.Zero;

			CastsShadows = true;

			CollisionFilter = new CollisionFilter
			{
				Category = CollisionFilters.BacteriaCategory,
				Mask = CollisionFilters.BacteriaMask
			};

			Collidable = true;
			// The bacterium takes part in collisions but stays inert until Activate, so while it
			// is emerging it can neither be hit nor hurt anything.
			CollisionsActive = false;

			ExplosionParticleSystem = Engine.Instance.LoadContent<ParticleSystem>("particles/explosionSparks");

			// init sfx
			_bacteriaExplosionSfx = new[]
			{
				Engine.Instance.LoadContent<Microsoft.Xna.Framework.Audio.SoundEffect>("sounds/squash1"), 
				Engine.Instance.LoadContent<Microsoft.Xna.Framework.Audio.SoundEffect>("sounds/squash2"), 
				Engine.Instance.LoadContent<Microsoft.Xna.Framework.Audio.SoundEffect>("sounds/squash3")
			};
			
		}

		public int Health { get; set; }
		public int ManaAmount
		{
			get { return Settings.Mana.Value; }
		}

		public int Points
		{
			get { return Settings.Points.Value; }
		}

		public ParticleSystem ExplosionParticleSystem { get; set; }

		/// <summary>
		/// Per-instance settings, changes linked directly to instance progression
		/// </summary>
		public BacteriaSettings Settings { get; set; }

		public SimpleVehicle SteeringVehicle { get; set; }

		/// <summary>
		/// Subtypes call this to copy the starting Health and ContactDamage from settings;
		/// ManaAmount and Points read Settings on every access, so they follow any later change to
		/// it.
		/// </summary>
		protected void InitializeBase(BacteriaSettings settings)
		{
			Settings = settings;
            Health = Settings.Health.Value;
			ContactDamage = settings.ContactDamage.Value;
		}

		public virtual void SetPosition(Vector2 position)
		{
			Position = position;
		}

		public int ActivationDelay { get; set; }

		public bool SpawnedFromWave { get; set; }

		public Vector2 Origin
		{
			get { return _origin; }
			set { _origin = value; }
		}

		/// <summary>
		/// Restores the defaults set in the constructor and drops any death callback, so a
		/// bacterium spawned again emerges and activates from the start.
		/// </summary>
		protected override void ResetInstance()
		{
			base.ResetInstance();
			IsActive = false;
			Velocity = 0;
			DeathCallback = null;
			SpawnedFromWave = false;
			CollisionsActive = false;
			ActivationDelay = 1500;
			// Settings is only assigned by InitializeBase, so it may still be null here.
			if (Settings != null && Settings.Health != null)
			{
				Health = Settings.Health.Value;
			}
		}

		public int FluidDistortionSizeOnDeath
		{
			get { return _fluidDistortionSizeOnDeath; }
			set { _fluidDistortionSizeOnDeath = value; }
		}

		public override void Spawn()
		{
			base.Spawn();
			Sprite.Depth = 1;

			// Fire off distort rings
			if (!IsActive)
			{
				// The fluid ring and the emerging layer apply only to a bacterium that has not yet
				// activated.
				GameState.Instance.Fluid.Distort((int) Position.X, (int) Position.Y, 100);

				GameState.Instance.RenderLayers.EmergingEntityLayer.Add(this);
				// A delay of zero skips the grow-in, and Scale keeps whatever value it has.
				if (ActivationDelay != 0)
				{
					Scale = 0;
					// With the default 1500, scale goes from 0 to 1 over 1500 ms, which matches
					// the wait Update uses before calling Activate.
					var process = ScaleEntity.Create(this, 0, 1, ActivationDelay);
					ProcessManager.Attach(process);
				}
			}

			// This event is raised on every Spawn, whether or not the bacterium is already active.
			var e = EventBase<BacteriaSpawnedEvent>.New();

			// Don't raise events in ctor
			e.Entity = this;
			EventManager.RaiseEvent(e);
		}

		public virtual void Activate()
		{
			// This undoes the emerging-layer registration made in Spawn.
			GameState.Instance.RenderLayers.EmergingEntityLayer.Remove(this);
			GameState.Instance.RenderLayers.EntityLayer.Add(this);

			CollisionsActive = true;
		}

		public override void Deactivate()
		{
			base.Deactivate();

			// The bacterium is in only one of these layers, depending on whether it has activated,
			// so both removals are attempted.
			GameState.Instance.RenderLayers.EmergingEntityLayer.Remove(this);
			GameState.Instance.RenderLayers.EntityLayer.Remove(this);

			if (SteeringComponent != null)
			{
				GameContext.Current.SteeringManager.UnregisterComponent(SteeringComponent);
				// Clearing the reference means a second Deactivate does not unregister the
				// component again.
				SteeringComponent = null;
			}
		}

		public override void Update()
		{
			base.Update();

			if (MaskSprite != null)
				MaskSprite.Rotation = Rotation;

			if (SteeringVehicle != null)
				SteeringVehicle.Position = Position;

			if (Light != null)
				Light.Position = Position;

			// If not active then check if 'activation time' has elapsed, if so activate
			if (!IsActive)
			{
				// Example: with SpawnTime at 10000 and a delay of 1500, activation happens on the
				// first Update where total game time is past 11500.
				if (GlobalState.Time.TotalGameTime.TotalMilliseconds - SpawnTime > ActivationDelay)
				{
					// Activate runs while IsActive is still false.
					Activate();
					IsActive = true;
				}
			}
		}

		public override void Draw()
		{
			Engine.Instance.AddSpriteToScene(Position, Sprite);
		}

		public override void DrawMask()
		{
			if (MaskSprite == null)
				return;

			Engine.Instance.AddSpriteToScene(Position, MaskSprite);
		}

		public virtual void Shot()
		{

		}

		private int _fluidDistortionSizeOnDeath = 300;

		public override void HandleCollision(CollisionInfo collisionInfo)
		{
			// Health drops by the other collidable's contact damage; with Health 3 and damage 1,
			// the third hit kills.
			Health -= collisionInfo.Collidable.ContactDamage;
			if (Health <= 0)
			{
				_bacteriaExplosionSfx[GlobalState.Random.Next(0, _bacteriaExplosionSfx.Length)].Play();
				// Only kills made by projectiles raise the shot event and the larger death
				// distortion; every other kill goes straight to Killed.
				if (collisionInfo.Collidable.CollisionFilter.Category == CollisionFilters.ProjectileCategory)
				{
					var e = EventBase<BacteriaShotEvent>.New();
					e.Bacteria = this;
					EventManager.RaiseEvent(e);

					GameState.Instance.Fluid.Distort((int)Position.X, (int)Position.Y, FluidDistortionSizeOnDeath);
				}
				Killed();
			}
		}


		public virtual void Killed()
		{
			// Because of this guard, the callback, the killed event and the explosion fire at most
			// once per life.
			if (Dead)
				return;

			Dead = true;

			if (DeathCallback != null)
				DeathCallback(this);

			var e = EventBase<BacteriaKilledEvent>.New();
			e.Entity = this;
			EventManager.RaiseEvent(e);

			if (ExplosionParticleSystem != null)
			{
				var explosionEntity = OneShotParticleEntity.New();
				// The explosion entity lives for the longest particle duration, so the whole
				// effect can play out.
				explosionEntity.Lifetime = ExplosionParticleSystem.LongestDuration;
				explosionEntity.ParticleSystem = ExplosionParticleSystem;
				explosionEntity.Position = Position;

				// The explosion is handed over through an event rather than added here.
				var spawnEvent = EventBase<SpawnEntityEvent>.New();
				spawnEvent.Entity = explosionEntity;
				EventManager.RaiseEvent(spawnEvent);
			}
		}

		private void KeepInWorldBounds()
		{
			var world = GameState.Instance.World;
			if (Vector2.Distance(Position, world.WorldCenter) + CollisionCircle.Radius > world.WorldRadius &&
				SteeringVehicle != null)
			{
				// Assume mothership is at world center
				var normal = SteeringVehicle.Position - world.WorldCenter;
				normal.Normalize();

				var right = normal;
				var temp = right.Y;
				right.Y = -right.X;
				right.X = temp;

				float d;
				var oldFwd = SteeringVehicle.Forward;
				oldFwd.Normalize();
				Vector2.Dot(ref right, ref oldFwd, out d);

				// Reflect velocity vector V = 2 * Q.P * P -Q
				// Q - ship velocity
				// P - normal vector 
				 Vector2.Reflect(ref oldFwd, ref normal, out oldFwd);
			
				SteeringVehicle.Forward = oldFwd;
				SteeringVehicle.RegenerateOrthonormalBasis(oldFwd);
			}
		}

		/// <summary>
		/// Spawns a ShockWave at the current position through a SpawnEntityEvent; duration is
		/// passed straight through.
		/// </summary>
		protected void DoShockwave(int duration)
		{
			var shockWave = ShockWave.New();
			shockWave.Duration = duration;
			shockWave.Position = Position;

			var e = EventBase<SpawnEntityEvent>.New();
			e.Entity = shockWave;
			EventManager.RaiseEvent(e);
		}

		
	}
}
