/*
 * A worm enemy built as a singly linked chain of segments running from _head to _tail. Each frame
 * the worm moves its own position, pins the head to it, and pulls every later segment toward the
 * one ahead so that gaps stay near 64 units. A scheduled action grows the chain at the tail up to
 * a configured maximum. A hit segment calls back into its worm: a head hit promotes the next
 * segment or kills the worm, and a body hit cuts off that segment and all behind it. Initialize
 * must run before InitializeSegments, because creating segments reads the settings.
 */
using System;
using PelraFen;
using PelraFen.Collision;
using PelraFen.Entities;
using Microsoft.Xna.Framework;
using Nucleus.Config;
using Nucleus.FX;

namespace Nucleus.Entities
{
    /// <summary>
    /// One link of the worm's chain; the back-reference to its worm routes collisions to
    /// WormBacteria.DestroySegment.
    /// </summary>
    public class WormSegment : Entity<WormSegment>
    {
        private Vector2 _position;
        private int _points;

        public WormSegment()
        {
        }

        public Vector2 Direction { get; set; }

        public int Health { get; set; }

        public WormBacteria Parent { get; set; }

        public WormSegment Next { get; set; }

        /// <summary>
        /// Set when the segment is cut from the chain; DestroySegment returns at once for such
        /// segments, so a cut segment is never processed twice.
        /// </summary>
        public bool Detached { get; set; }

        public void Initialize(WormBacteria parent, int points)
        {
            Parent = parent;
            _points = points;
        }

        public override void Update()
        {
            base.Update();
            // The worm moves body segments after calling their Update, so their collision circle
            // trails the drawn position by one frame; the head is positioned first and does not
            // lag.
            CollisionCircle.Position = Position;
        }

        public override void HandleCollision(CollisionInfo collisionInfo)
        {
            // Any collision destroys the segment regardless of its Health value.
            Parent.DestroySegment(this);
            base.HandleCollision(collisionInfo);
        }
    }

    public class WormBacteria : Bacteria<WormBacteria>
    {
        private const int StartingSegments = 5;
        private const int SegmentRadius = 32;
        private const float SegmentScale = 0.3f;
        private WormSettings _settings;
        private float _speed = 6.5f;

        private IntConfigVar _maxSegments;
        private MovementBehaviour<WormBacteria> _movementBehaviour;
        private WormSegment _head;
        private WormSegment _tail;
        private ScheduledAction _spawnSegmentAction;

        private static IParticleSystemConfiguration _segmentExplosionEffect;

        public event EventHandler<WormSeperatedEventArgs> WormSeperated;

        public WormBacteria()
        {
            Sprite = Engine.Instance.LoadContent<Sprite>("Sprites\\WormBacteria");
            Direction = Vector2.UnitY;
            // The effect is static and only the first worm constructed creates it; every later
            // worm reuses that instance.
            _segmentExplosionEffect = _segmentExplosionEffect ?? new WormSegmentDeathExplosionEffect();
        }


        public void Initialize(AvoidanceBehaviour avoidanceBehaviour, WormSettings settings)
        {
            InitializeBase(settings);
            _settings = settings;
            _maxSegments = _settings.MaxSegmentCount;
           
            _spawnSegmentAction = new ScheduledAction(_settings.SegmentSpawnTime.Value, SpawnSegment);
            _movementBehaviour = new MovementBehaviour<WormBacteria>(this, avoidanceBehaviour, new WormBacteriaSteeringBehaviour(this), 100);
        }

        /// <summary>
        /// Builds the chain by prepending: the first segment created becomes the tail, and each
        /// later one becomes the new head. This leaves five segments with _tail last. Segment
        /// positions are left at their defaults until Update pulls them into line.
        /// </summary>
        public void InitializeSegments()
        {
            _head = null;
            for (int i = 0; i < StartingSegments; i++)
            {
                var segment = CreateSegment();
                if (i == 0)
                {
                    _tail = segment;
                }
                segment.Next = _head;
                _head = segment;
            }
        }

        private WormSegment CreateSegment()
        {
            var segment = Entity<WormSegment>.New();
            segment.CollisionCircle = new BoundingCircle()
            {
                Radius = Sprite.Width/2,
                Position = new Vector2(Sprite.Width / 2, Sprite.Width / 2)
            };
            segment.CollisionFilter = CollisionFilter;
            segment.Health = _settings.Health.Value;
            segment.Initialize(this, _settings.Points.Value);
            return segment;
        }

        private void SpawnSegment()
        {
            var segmentCount = 0;
            // The chain is walked on each spawn to count it; at or above the configured maximum,
            // nothing is added.
            for (var segment = _head; segment != null; segment = segment.Next) segmentCount++;
            if (segmentCount >= _maxSegments.Value) return;
            var newSegment = CreateSegment();
            // Places the new segment 16 units behind the tail, against its direction; e.g. a tail
            // at (100,100) facing (0,1) puts it at (100,84).
            newSegment.Position = _tail.Position + -_tail.Direction * 16f;
            newSegment.Direction = _tail.Direction;
            _tail.Next = newSegment;
            _tail = newSegment;
        }

        public override void Update()
        {
            // Direction is steered first; the worm then advances by _speed units per update, and
            // the head copies this position exactly.
            _movementBehaviour.UpdateDirection();
            Position += Direction * _speed;

            // position holds the old location of the segment ahead and previous its new location.
            // Each body segment heads along a half-and-half blend of the two.
            Vector2 position = _head.Position;
            _head.Position = Position;
            _head.Update();

            Vector2 previous = Position;
            for (WormSegment segment = _head.Next; segment != null; segment = segment.Next)
            {
                segment.Update();
                Vector2 remainingDirection = position - segment.Position;
                Vector2 directionToPrevious = previous - segment.Position;
                Vector2 direction;
                Vector2.Lerp(ref remainingDirection, ref directionToPrevious, 0.5f, out direction);
                direction.Normalize();
                float distance;
                Vector2 segmentPosition = segment.Position;
                Vector2.Distance(ref segmentPosition, ref previous, out distance);
                // Only the gap beyond 64 units is closed. A segment 80 units from the one ahead
                // moves 16 units along the blended direction; one within 64 stays put.
                distance -= 64;
                distance = MathHelper.Clamp(distance, 0, float.MaxValue);
                position = segment.Position;
                segment.Direction = direction;
                segment.Position += direction*distance;
                previous = segment.Position;
            }
        }

        public override void SetPosition(Vector2 position)
        {
            base.SetPosition(position);
            // The head is moved with the worm so the chain stays anchored to the new position.
            _head.Position = position;
        }

        public void DestroySegment(WormSegment segment)
        {
            if (segment.Detached)
                return;

            // A head hit never detaches the rest. The next segment becomes the head and the worm
            // jumps to its position. If the head was the only segment, spawning stops and the worm
            // is killed.
            if (segment == _head)
            {
                _segmentExplosionEffect.Trigger(segment.Position, Vector2.Zero);
                if (_head.Next == null)
                {
                    _spawnSegmentAction.Remove();
                    Killed();
                }
                else
                {
                    _head = _head.Next;
                    Position = _head.Position;
                }
            }
            else
            {
                // Walks from the head to find the segment and its predecessor; if the segment is
                // not in the chain, current ends null and nothing changes.
                var previous = _head;
                var current = _head.Next;
                while (segment != current && current != null)
                {
                    previous = current;
                    current = current.Next;
                }
                if (current != null && previous != null)
                {
                    // Marks the hit segment and every segment after it as detached, with one
                    // explosion each. The predecessor then becomes the tail, shortening the chain.
                    while (segment != null)
                    {
                        _segmentExplosionEffect.Trigger(segment.Position, Vector2.Zero);
                        segment.Detached = true;
                        segment = segment.Next;
                    }
                    _tail = previous;
                    _tail.Next = null;
                }
            }
        }

        public override void Draw()
        {
            WormSegment section = _head;
            while (section != null)
            {
                // Every segment draws the same shared sprite, tinted dark red, at its own
                // position.
                Sprite.Color = new Color(200, 0, 0);
                Engine.Instance.AddSpriteToScene(section.Position, Sprite);
                section = section.Next;
            }
        }
    }
}
