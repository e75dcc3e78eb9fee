/*
 * Keeps particles in a fixed ring of MaxParticles slots. Each slot is a four-vertex quad whose
 * corners share one start position, velocity, random colour and birth time. The CPU writes only
 * these start values, and the material bindings carry the settings and current time to the effect.
 * Four indices walk the ring in order: retired, active, new, free, each wrapping to 0 at
 * MaxParticles. AddParticle fills the free slot, Render uploads new slots and draws from active to
 * free, and Update retires particles older than Duration and frees them three Render calls later.
 */
#region Using Statements

using System;
using PelraFen.Effects;
using PelraFen.Renderer;
using PelraFen.Utility;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;

#endregion

namespace PelraFen.Particles
{
    public class ParticleEmitter
    {
        #region Constants

        /// <summary>
        /// Per-frame budget shared by all non-priority emitters, checked against the static counter
        /// below.
        /// </summary>
        private const int MaxNewParticlesPerFrame = 500;

        #endregion

        #region Static Fields

        /// <summary>
        /// Static, so every emitter adds to one count, and any emitter's Update resets it to zero.
        /// </summary>
        private static int _emittedThisFrame;

        #endregion

        #region Fields

        private readonly FastRandom _random = new FastRandom();
        private ParticleEmitterSettings _settings;
        private ParticleVertex[] _particles;
        private ParticleMaterial _material;

        private int _indexBufferHandle;

        /// <summary>
        /// Holds MaxParticles*4 vertices and is only written through NoOverwrite uploads of new
        /// slots.
        /// </summary>
        private int _vertexBufferHandle;

        /// <summary>
        /// Ring indices count particle slots, not vertices; multiply by 4 for vertex offsets and by
        /// 6 for index offsets. Active up to new is uploaded and drawn, new up to free is written
        /// but not yet uploaded, and retired up to active has expired but is not yet reusable.
        /// </summary>
        private int _firstActiveParticleIndex;
        private int _firstNewParticle;
        private int _firstFreeParticleIndex;
        private int _firstRetiredParticle;
        /// <summary>
        /// Counts Render calls; a retired particle stores this value in its Time field so it can be
        /// freed three draws later.
        /// </summary>
        private int _drawCounter;
        /// <summary>
        /// Milliseconds since this emitter last had no live particles; each new particle's Time is
        /// set from it.
        /// </summary>
        private double _currentTime;

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves everything unset; Settings must be assigned and Initialise called before any
        /// other member is used.
        /// </summary>
        public ParticleEmitter() {}

        public ParticleEmitter(ParticleEmitterSettings settings)
        {
            _settings = settings;
            Initialise();
        }

        #endregion

        #region Properties

        public string Name { get; set; }

        public Vector2 LocalRotation { get; set; }

        public IParticleEmitterShape EmitterShape { get; set; }
        public Vector2 Velocity { get; set; }

        public ParticleEmitterSettings Settings
        {
            get { return _settings; }
            set { _settings = value; }
        }
        public bool IsPriority { get; set; }

        #endregion

        #region Public Methods

        public void Initialise()
        {
            // Pushes the emitter settings into the material bindings once; only current time and
            // local rotation change later, in Render.
            _material = _settings.Material;

            _material.DurationBinding.Value = _settings.Duration;
            _material.DurationRandomnessBinding.Value = _settings.DurationRandomness;
            _material.EndVelocityBinding.Value = _settings.EndVelocity;
            _material.MinColourBinding.Value = _settings.MinColor.ToVector4();
            _material.MaxColourBinding.Value = _settings.MaxColor.ToVector4();
            _material.RotationBinding.Value = new Vector2(_settings.MinRotateSpeed, _settings.MaxRotateSpeed);
            _material.StartSizeBinding.Value = new Vector2(_settings.MinStartSize, _settings.MaxStartSize);
            _material.EndSizeBinding.Value = new Vector2(_settings.MinEndSize, _settings.MaxEndSize);

            EmitterShape = _settings.EmitterShape;
            Velocity = Vector2.Zero;

            InitialiseParticlesArray();
            // Four vertices per particle slot.
            _vertexBufferHandle = Engine.Instance.CreateVertexBuffer(BufferType.Dynamic, ParticleVertex.VertexDeclaration, _settings.MaxParticles*4,
                                                                     BufferUsage.WriteOnly);

            // Six indices per slot make two triangles over its quad, e.g. slot 2 uses vertices 8
            // to 11 as 8,9,10 and 8,10,11 at indices 12 to 17. The values are ushort, so vertex
            // numbers only fit while MaxParticles*4 is at most 65536.
            var indices = new ushort[_settings.MaxParticles*6];

            for (var i = 0; i < _settings.MaxParticles; i++)
            {
                indices[i*6] = (ushort) (i*4);
                indices[i*6 + 1] = (ushort) (i*4 + 1);
                indices[i*6 + 2] = (ushort) (i*4 + 2);
                indices[i*6 + 3] = (ushort) (i*4);
                indices[i*6 + 4] = (ushort) (i*4 + 2);
                indices[i*6 + 5] = (ushort) (i*4 + 3);
            }

            // The index pattern never changes, so the buffer is static and filled once.
            _indexBufferHandle = Engine.Instance.CreateIndexBuffer(BufferType.Static, typeof (ushort), indices.Length, BufferUsage.WriteOnly);
            Engine.Instance.SetIndexBufferData(_indexBufferHandle, indices);
        }

        private void InitialiseParticlesArray()
        {
            _particles = new ParticleVertex[_settings.MaxParticles*4];

            for (var i = 0; i < _settings.MaxParticles; i++)
            {
                // Corner offsets are set once per slot; AddParticle writes only the other vertex
                // fields, so they are never overwritten.
                _particles[i*4].Corner = new Short2(-1, -1);
                _particles[i*4 + 1].Corner = new Short2(1, -1);
                _particles[i*4 + 2].Corner = new Short2(1, 1);
                _particles[i*4 + 3].Corner = new Short2(-1, 1);
            }
        }

        private void AddNewParticlesToVertexBuffer()
        {
            // New slots form one run when they do not wrap past the end of the ring.
            if (_firstNewParticle < _firstFreeParticleIndex)
            {
                // The buffer offset is in bytes and the array offset in vertices, e.g. slot 5
                // starts 20 vertices in.
                Engine.Instance.SetDynamicVertexBufferData(_vertexBufferHandle, _firstNewParticle*ParticleVertex.SizeInBytes*4, _particles, _firstNewParticle*4,
                                                           (_firstFreeParticleIndex - _firstNewParticle)*4, ParticleVertex.SizeInBytes, SetDataOptions.NoOverwrite);
            }
            else
            {
                // The wrapped case uploads the tail and then the head: with MaxParticles 100, new
                // 95 and free 3 it sends slots 95 to 99 (20 vertices), then slots 0 to 2 (12
                // vertices).
                Engine.Instance.SetDynamicVertexBufferData(_vertexBufferHandle, _firstNewParticle*ParticleVertex.SizeInBytes*4, _particles, _firstNewParticle*4,
                                                           (_settings.MaxParticles - _firstNewParticle)*4, ParticleVertex.SizeInBytes,
                                                           SetDataOptions.NoOverwrite);

                if (_firstFreeParticleIndex > 0)
                    Engine.Instance.SetDynamicVertexBufferData(_vertexBufferHandle, 0, _particles, 0, _firstFreeParticleIndex*4, ParticleVertex.SizeInBytes,
                                                               SetDataOptions.NoOverwrite);
            }

            // Everything up to free is now on the GPU, so the retire pass may walk into these
            // slots.
            _firstNewParticle = _firstFreeParticleIndex;
        }

        public void AddParticle()
        {
            // Wraps to slot 0 at the end of the ring.
            var nextFreeParticle = _firstFreeParticleIndex + 1;

            if (nextFreeParticle >= _settings.MaxParticles)
                nextFreeParticle = 0;

            // The ring is full when advancing would meet the retired index, so one slot always
            // stays empty and the particle is dropped; e.g. MaxParticles 4, free 3 and retired 0
            // give next 0, so nothing is added.
            if (nextFreeParticle == _firstRetiredParticle)
                return;

            
            var position = EmitterShape.GetPosition(_random);
            // Emitter velocity is added to the shape's direction before both scaling factors, so
            // it is scaled by them too.
            var velocity = EmitterShape.GetDirection(_random, position) + Velocity;
            velocity *= _settings.InitialVelocity;
            velocity *= _settings.EmitterVelocitySensitivity;

            // Adds a sideways push of random strength between the min and max, at a random angle.
            var horizontalVelocity = MathHelper.Lerp(_settings.MinHorizontalVelocity, _settings.MaxHorizontalVelocity, (float) _random.NextDouble());
            var horizontalAngle = _random.NextDouble()*MathHelper.TwoPi;

            velocity.X += horizontalVelocity*(float) Math.Cos(horizontalAngle);
            velocity.Y += horizontalVelocity*(float) Math.Sin(horizontalAngle);

            // Four random channel values stored as a colour in the Random field and shared by the
            // quad's vertices.
            var color = new Color(_random.Next(255), _random.Next(255), _random.Next(255), _random.Next(255));

            for (var i = 0; i < 4; i++)
            {
                _particles[_firstFreeParticleIndex*4 + i].Position = position;
                _particles[_firstFreeParticleIndex*4 + i].Velocity = velocity;
                _particles[_firstFreeParticleIndex*4 + i].Random = color;
                // Birth time in emitter milliseconds, which the retire pass measures age from.
                _particles[_firstFreeParticleIndex*4 + i].Time = (float) _currentTime;
            }

            // Free advances only after all four vertices are written, so Render's upload never
            // sees a half-filled slot.
            _firstFreeParticleIndex = nextFreeParticle;
        }

        public void Emit()
        {
            // The cap is checked before the batch, so a batch can overshoot: at 490 with EmitCount
            // 50, all 50 are added and the count reaches 540. Priority emitters skip the check.
            if (_emittedThisFrame > MaxNewParticlesPerFrame && !IsPriority)
                return;

            for (var i = 0; i < _settings.EmitCount; i++)
            {
                AddParticle();
                _emittedThisFrame++;
            }
        }

        public void WarmUp(int emitCount, int milliseconds)
        {
            for (var i = 0; i < emitCount; i++)
            {
                AddParticle();
            }

            // Advances time by the given span once; the warm-up particles are not uploaded yet,
            // and retiring stops at the new index, so this update cannot retire them.
            Update(new GameTime(TimeSpan.FromMilliseconds(milliseconds),
                                TimeSpan.FromMilliseconds(milliseconds)));
        }

        public void Update(GameTime gameTime)
        {
            if (gameTime == null)
                throw new ArgumentNullException("gameTime");

            _currentTime += gameTime.ElapsedGameTime.TotalMilliseconds;

            // Retiring runs before freeing, so particles that expire in this update still wait
            // three draws before their slots are reused.
            RetireActiveParticles();
            FreeRetiredParticles();

            // With no live particles the clock restarts at 0, keeping the time cast to float
            // small.
            if (_firstActiveParticleIndex == _firstFreeParticleIndex)
                _currentTime = 0;

            // Nothing is waiting to be freed, so the draw counter can restart too.
            if (_firstRetiredParticle == _firstActiveParticleIndex)
                _drawCounter = 0;

            _emittedThisFrame = 0;
        }

        private void RetireActiveParticles()
        {
            // Only uploaded particles are retired; slots are in birth order, so the first young
            // particle ends the pass.
            while (_firstActiveParticleIndex != _firstNewParticle)
            {
                var particleAge = _currentTime - _particles[_firstActiveParticleIndex*4].Time;

                // If the particle is too young, there is no need to check the others
                if (particleAge < _settings.Duration)
                    return;

                // The Time field is reused to record the current draw count, which
                // FreeRetiredParticles reads back.
                _particles[_firstActiveParticleIndex*4].Time = _drawCounter;

                _firstActiveParticleIndex++;

                if (_firstActiveParticleIndex >= _settings.MaxParticles)
                    _firstActiveParticleIndex = 0;
            }
        }

        private void FreeRetiredParticles()
        {
            while (_firstRetiredParticle != _firstActiveParticleIndex)
            {
                var age = _drawCounter - (int) _particles[_firstRetiredParticle * 4].Time;

                // A retired slot waits until three more Render calls have passed, e.g. retired at
                // count 10 it is freed when the counter reaches 13, so a NoOverwrite upload does
                // not replace vertices that recent draws may still use.
                if (age < 3)
                    return;

                _firstRetiredParticle++;

                if (_firstRetiredParticle >= _settings.MaxParticles)
                    _firstRetiredParticle = 0;
            }
        }

        public void Render(string parentName, Matrix transform)
        {
            // Move any new particles to the graphics card
            if (_firstNewParticle != _firstFreeParticleIndex)
            {
                AddNewParticlesToVertexBuffer();
            }

            // If there are any particles, draw them
            if (_firstActiveParticleIndex != _firstFreeParticleIndex)
            {
                // Set the binding value for this frame
                var m = _settings.Material;
                // Only these two bindings change each frame; the rest were set in Initialise.
                m.CurrentTimeBinding.Value = (float) _currentTime;
                m.LocalRotationBinding.Value = LocalRotation;

                // Draw ranges start at vertex active*4 and index active*6, with two triangles per
                // particle.
                if (_firstActiveParticleIndex < _firstFreeParticleIndex)
                {
                    // If the active particle are in one chunk just add it to the scene
                    Engine.Instance.AddIndexedVertexBufferToScene(m, _vertexBufferHandle, _indexBufferHandle,
                                                                  PrimitiveType.TriangleList, 0, _firstActiveParticleIndex*4,
                                                                  (_firstFreeParticleIndex - _firstActiveParticleIndex)*4,
                                                                  _firstActiveParticleIndex*6,
                                                                  (_firstFreeParticleIndex - _firstActiveParticleIndex)*2,
                                                                  _settings.BlendState, transform);

                }
                else
                {
                    // Otherwise add the active particles in two chunks
                    Engine.Instance.AddIndexedVertexBufferToScene(m, _vertexBufferHandle, _indexBufferHandle,
                                                                  PrimitiveType.TriangleList, 0, _firstActiveParticleIndex*4,
                                                                  (_settings.MaxParticles - _firstActiveParticleIndex)*4,
                                                                  _firstActiveParticleIndex*6,
                                                                  (_settings.MaxParticles - _firstActiveParticleIndex)*2,
                                                    _settings.BlendState, transform);

                    // The second chunk covers slots 0 up to free, when there are any.
                    if (_firstFreeParticleIndex > 0)
                        Engine.Instance.AddIndexedVertexBufferToScene(m, _vertexBufferHandle, _indexBufferHandle,
                                                        PrimitiveType.TriangleList, 0, 0, _firstFreeParticleIndex*4, 0,
                                                        _firstFreeParticleIndex*2, _settings.BlendState, transform);
                }
            }

            // Counts every Render call, even one that draws nothing, because freeing retired slots
            // measures age in these calls.
            _drawCounter++;
        }

        #endregion
    }
}
