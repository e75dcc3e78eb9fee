/*
 * Base class for pooled game entities: each concrete T has its own pool, and New hands out an
 * instance after resetting it and giving it a fresh id from EntityManager. Update moves the entity
 * along Direction at Velocity, adds the averaged push of queued forces, then syncs the collision
 * circle and sprite animation using GlobalState.Time. Names go to EntityManager lowercased, so
 * FindEntity ignores case. The Position, Direction, Scale and Rotation setters pass their values
 * on to the collision circle and sprites when those exist.
 */
#region Using Statements

using System;
using PelraFen.Collision;
using PelraFen.Effects;
using PelraFen.Physics;
using PelraFen.Processes;
using PelraFen.Resources;
using Microsoft.Xna.Framework;

#endregion

namespace PelraFen.Entities
{
    public abstract class Entity<T> : IEntity, ICollidable where T : Entity<T>, new()
    {
        #region Static Fields

        /// <summary>
        /// Static inside a generic class, so Entity&lt;A&gt; and Entity&lt;B&gt; each hold a
        /// separate pool; the pool is given a factory that builds a new T.
        /// </summary>
        private static readonly Pool<Entity<T>> ResourcePool = new Pool<Entity<T>>(() => new T());

        #endregion

        #region Fields

        private Vector2 _position;
        private float _rotation;
        private float _scale;
        private Vector2 _direction;
        /// <summary>
        /// Active pushes; Update ages each one and drops it once its velocity falls below 0.07.
        /// </summary>
        private readonly System.Collections.Generic.List<Force> _forces;

        private Sprite _sprite;
        protected Sprite MaskSprite;

        protected MatrixEffectParameterBinding MaskMatrixTransformBinding;

        #endregion

        #region Constructors

        protected Entity()
        {
            CausesDamageOnImpact = true;
            CollisionsActive = true;
            _scale = 1;
            CastsShadows = false;
            Processes = new System.Collections.Generic.List<IProcess>();
            _forces = new System.Collections.Generic.List<Force>();
        }

        #endregion

        #region Properties

        public uint Id { get; set; }
        public IEntity Next { get; set; }

        public string Name { get; private set; }

        public System.Collections.Generic.List<IProcess> Processes { get; set; }

        public bool CollisionsActive { get; set; }
        public BoundingCircle CollisionCircle { get; set; }
        public ProxyNode ProxyNode { get; set; }
        public CollisionFilter CollisionFilter { get; set; }
        public bool Collidable { get; set; }

        public Vector2 Position
        {
            get { return _position; }
            set
            {
                _position = value;

                // Keeps the collision circle centred on the entity whenever the position is set
                // directly.
                if (CollisionCircle != null)
                {
                    CollisionCircle.Position = _position;
                }
            }
        }

        public float Velocity { get; set; }

        public bool CastsShadows { get; set; }
        public Sprite Sprite
        {
            get { return _sprite; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("Sprite was null");

                _sprite = value;

                // Width and Height are copied from the sprite each time a sprite is assigned.
                Width = _sprite.Width;
                Height = _sprite.Height;
            }
        }

        public double SpawnTime { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }

        public Vector2 Direction
        {
            get { return _direction; }
            set
            {
                _direction = value;

                // The zero vector is stored as is, since normalizing it would divide by a zero
                // length; any other value becomes unit length, e.g. (3,4) becomes (0.6,0.8).
                if (_direction != Vector2.Zero)
                    _direction.Normalize();

                if (Sprite == null)
                {
                    return;
                }

                // Sprite rotation is derived from the new direction, and the mask sprite copies it
                // so both draw at the same angle.
                Sprite.Rotation = GetRotation();

                if (MaskSprite == null)
                {
                    return;
                }

                MaskSprite.Rotation = Sprite.Rotation;
            }
        }

        public int ContactDamage { get; set; }
        public bool CausesDamageOnImpact { get; set; }
        public bool Dead { get; set; }

        public float Scale
        {
            get { return _scale; }
            set
            {
                _scale = value;

                if (Sprite == null)
                {
                    return;
                }

                // Scale goes to the sprite and then to the mask; with no sprite, only the stored
                // value changes.
                Sprite.Scale(_scale);

                if (MaskSprite == null)
                {
                    return;
                }

                MaskSprite.Scale(_scale);
            }
        }

        public float Rotation
        {
            get { return _rotation; }
            set
            {
                _rotation = value;

                if (Sprite == null)
                {
                    return;
                }

                // Unlike the Direction setter, this updates only the main sprite, not the mask
                // sprite.
                Sprite.Rotation = _rotation;
            }
        }

        #endregion

        #region Static Methods

        // We need this to allow inheritance of the Pool<T>.New() method
        public static T New()
        {
            // The pool returns Entity<T>, so the cast recovers the concrete type; every instance,
            // recycled or new, is reset and then given a new id.
            var instance = ResourcePool.New() as T;

            instance.ResetInstance();
            instance.Id = EntityManager.GetNextId();

            return instance;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Clears per-use state so a pooled instance starts over; Position, Sprite, the collision
        /// circle and filter, and the damage settings are not touched here and keep what the last
        /// use left.
        /// </summary>
        protected virtual void ResetInstance()
        {
            _scale = 1;
            _rotation = 0;
            _forces.Clear();
            Next = null;
            Name = "";
            Processes.Clear();
            ProxyNode = null;
            Velocity = 0;            
            Dead = false;
            // Stays at this value until Spawn overwrites it with the current game time in
            // milliseconds.
            SpawnTime = Int32.MaxValue;
            // Goes through the setter, so an existing sprite's rotation is also reset; a zero
            // direction gives angle 0.
            Direction = Vector2.Zero;
        }

        #endregion

        #region Public Methods

        public virtual void DrawMask()
        {

        }

        public virtual void Release()
        {
            // Returns this instance to the pool of its concrete type so a later New can hand it
            // out again; the caller must stop using it afterwards.
            ResourcePool.Release(this);
        }

        protected float GetRotation()
        {
            // Atan2 gives -π to π; negative angles get 2π added so the result lies in 0 to 2π,
            // e.g. direction (0,-1) gives -π/2 and returns 3π/2.
            var angle = Math.Atan2(_direction.Y, _direction.X);

            if (angle < 0)
                angle += MathHelper.TwoPi;

            return (float) angle;
        }

        public virtual void Spawn()
        {
            // Stamps the spawn with total game time in milliseconds, so GlobalState.Time must be
            // set before any entity spawns.
            SpawnTime = GlobalState.Time.TotalGameTime.TotalMilliseconds;
        }

        public virtual void Deactivate()
        {
            // Each attached process is cancelled before the list is emptied.
            foreach (var process in Processes)
                process.Cancel();
            Processes.Clear();
        }

        public static IEntity FindEntity(string entityName)
        {
            return EntityManager.Find(entityName.ToLower());
        }

        public void RegisterName(string name)
        {
            Name = name;
            // The key is lowercased while Name keeps its casing; registering a name already in use
            // throws, because EntityManager.Register adds to a dictionary.
            EntityManager.Register(name.ToLower(), this);
        }

        public void UnregisterName()
        {
            // Lowercases the stored Name so it matches the key RegisterName used.
            EntityManager.Unregister(Name.ToLower());

            // Just unregistering might cause problems if two instances are registered to the same name,
            // due to the fact that the older copy's Dispose methods will be called, thereby unregistering the name.
            // To stop this, set setting the name to an empty string.
            // A better solution would involve having lists of instances
            // for each name.
            Name = String.Empty;
        }

        public virtual void ChangeState()
        {

        }

        public virtual void HandleCollision(CollisionInfo collision)
        {
            // The default reaction to any collision is to mark the entity dead; subclasses
            // override it to react differently.
            Dead = true;
        }

        public virtual void Draw()
        {

        }

        public virtual void Update()
        {
            // Use time step to calculate new position
            var elapsedTime = GlobalState.Time.ElapsedGameTime.TotalSeconds;
            // Linear motion comes first: e.g. direction (1,0), velocity 100 and a 0.016 s step
            // move the entity 1.6 units along X.
            Position += Direction * Velocity * (float)elapsedTime;

            // Apply accumulated forces
            var forceCount = _forces.Count;

            var totalForce = Vector2.Zero;

            // Runs backwards so RemoveAt does not shift forces that are still to be visited.
            for (var i = forceCount - 1; i >= 0; --i)
            {
                var force = _forces[i];
                // Force is a struct, so this edits a local copy that must be written back below.
                force.Velocity += (float)(force.Acceleration * elapsedTime);

                // v = direction * velocity * time.
                Vector2 v;
                Vector2.Multiply(ref force.Direction, force.Velocity * (float)elapsedTime, out v);

                Vector2.Add(ref totalForce, ref v, out totalForce);

                // Apply damping
                force.Acceleration *= force.Damping;
                force.Velocity *= force.Damping;

                // Stores the damped copy; without this the list would keep the old values.
                _forces[i] = force;

                // If the velocity has dropped to below a certain point, then remove the force
                if (float.IsNaN(force.Velocity) || force.Velocity < 0.07f)
                    _forces.RemoveAt(i);
            }

            // The tiny threshold skips changing direction and position when the summed push is
            // near zero.
            if (totalForce.LengthSquared() > 0.00000001f)
            {
                // update position
                totalForce = totalForce / forceCount;
                
                // The sum is divided by the force count taken before removals, so forces giving
                // (1,0) and (0,1) move the entity by (0.5,0.5) and point it along (0.71,0.71).
                Direction = totalForce;
                Direction.Normalize();

                Position += totalForce;
            }

            // Update collision circle postion (if there is one)
            if (CollisionCircle != null)
            {
                CollisionCircle.Position = Position;
            }

            // Update sprite
            if (Sprite != null)
                Sprite.UpdateAnimation((int)GlobalState.Time.TotalGameTime.TotalMilliseconds);
        }

        public void Kill()
        {
            Dead = true;
        }
        
        #endregion

        #region Protected Methods

        protected void CreateMaskSprite()
        {
        }

        #endregion
    
        public void ApplyForce(Force force)
        {
            // A queued force takes effect from the next Update and stays until damping drops its
            // velocity below 0.07.
            _forces.Add(force);
        }
    }
}
