/*
 * Links a named shader parameter to a value: SetValue pushes the value, and Clone copies the
 * binding.
 */
using Microsoft.Xna.Framework.Graphics;

namespace PelraFen.Effects
{
    public interface IEffectParameterBinding
    {
        string ParameterName { get; set; }
        EffectParameter Parameter { get; set; }

        void SetValue();
        IEffectParameterBinding Clone();
    }
}
