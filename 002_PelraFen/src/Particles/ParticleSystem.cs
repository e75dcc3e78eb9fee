/*
 * Groups named emitters and passes each call to all of them in list order. Trigger emits, in one
 * overload after moving each emitter's shape and setting its velocity. Update advances the
 * emitters, and Render draws them with one shared transform.
 */
#region Using Statements

using System.Collections.Generic;
using Microsoft.Xna.Framework;

#endregion

namespace PelraFen.Particles
{
    public class ParticleSystem
    {
        #region Fields

        /// <summary>
        /// Cached result for LongestDuration; null until the first read.
        /// </summary>
        private int? _longestDuration;

        #endregion

        #region Constructors

        public ParticleSystem()
        {
            Emitters = new List<ParticleEmitter>();
        }

        #endregion

        #region Properties

        public string Name { get; set; }
        public List<ParticleEmitter> Emitters { get; set; }

		public int LongestDuration
        {
            get
            {
                // Computed on the first read from the emitters present then and kept, so emitters
                // added or changed later do not update it; an empty list gives 0.
                if (!_longestDuration.HasValue)
                {
                    _longestDuration = 0;

                    foreach (var emitter in Emitters)
                    {
                        if (_longestDuration < emitter.Settings.Duration)
                            _longestDuration = emitter.Settings.Duration;
                    }
                }

                return _longestDuration.Value;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Marks every emitter as priority so its Emit ignores the shared per-frame particle cap.
        /// </summary>
        public void SetPrioritySystem()
        {
            foreach (var emitter in Emitters)
                emitter.IsPriority = true;
        }

        public void WarmUp(int emitCount, int milliseconds)
        {
            foreach (var emitter in Emitters)
            {
                emitter.WarmUp(emitCount, milliseconds);
            }
        }

        public ParticleEmitter GetEmitter(string name)
        {
            var l = Emitters.Count;

            for (var i = 0; i < l; i++)
            {
                // Names compare exactly; the first emitter with a matching name is returned, and
                // no match gives null.
                if (Emitters[i].Name == name)
                {
                    return Emitters[i];
                }
            }

            return null;
        }

        public void Trigger()
        {
            foreach (var emitter in Emitters)
            {
                emitter.Emit();
            }
        }

        public void Trigger(Vector2 position, Vector2 velocity)
        {
            foreach (var emitter in Emitters)
            {
                // Sets the shape position and emitter velocity before emitting, so this burst
                // starts at the given point and adds the given velocity.
                emitter.EmitterShape.Position = position;
                emitter.Velocity = velocity;
                emitter.Emit();
            }
        }

        public void Update(GameTime gameTime)
        {
            foreach (var emitter in Emitters)
            {
                emitter.Update(gameTime);
            }
        }

        public void Render(Matrix transform)
        {
            foreach (var emitter in Emitters)
            {
                emitter.Render(Name, transform);
            }
        }

        #endregion
    }
}
