/*
 * Ties a named effect parameter to a typed value: SetValue pushes Value into Parameter, Lerp
 * blends two values, and Clone makes a new binding.
 */
using Microsoft.Xna.Framework.Graphics;

namespace PelraFen.Effects
{
    public abstract class EffectParameterBinding<T> : IEffectParameterBinding
    {
        public string ParameterName { get; set; }
        public EffectParameter Parameter { get; set; }
        public T Value { get; set; }

        public abstract void SetValue();
        public abstract void Lerp(ref T from, ref T to, float amount);
        public abstract IEffectParameterBinding Clone();
    }
}
