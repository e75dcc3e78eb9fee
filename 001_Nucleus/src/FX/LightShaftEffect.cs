/*
 * Loads the light-shaft material, clones it for each instance, and exposes typed bindings to its
 * shader parameters, each looked up by name. Callers set density, decay, weight, exposure, the
 * screen light position and the transform through these bindings, and choose the mask texture by
 * handle.
 */
using PelraFen;
using PelraFen.Effects;

namespace Nucleus.FX
{
    public class LightShaftEffect
    {
        public LightShaftEffect()
        {
            // Cloning lets each instance set its own parameter values without changing the loaded
            // material.
            Material = Engine.Instance.LoadContent<Material>("materials/lightShafts").Clone();
            Material.BlendStateHandle = 1;
            // Each cast must match the type of the binding that is found, or the constructor
            // throws an InvalidCastException.
            Density = (FloatEffectParameterBinding)Material.FindEffectParameterBinding("density");
            Decay = (FloatEffectParameterBinding)Material.FindEffectParameterBinding("decay");
            Weight = (FloatEffectParameterBinding)Material.FindEffectParameterBinding("weight");
            Exposure = (FloatEffectParameterBinding)Material.FindEffectParameterBinding("exposure");
            ScreenLightPosition = (Vector2EffectParameterBinding)Material.FindEffectParameterBinding("screenLightPos");
            MatrixTransform = (MatrixEffectParameterBinding)Material.FindEffectParameterBinding("MatrixTransform");
        }

        public Material Material { get; private set; }
        public FloatEffectParameterBinding Density { get; private set; }
        public FloatEffectParameterBinding Decay { get; private set; }
        public FloatEffectParameterBinding Weight { get; private set; }
        public FloatEffectParameterBinding Exposure { get; private set; }
        public Vector2EffectParameterBinding ScreenLightPosition { get; private set; }
        public MatrixEffectParameterBinding MatrixTransform { get; private set; }

        public void SetMaskTextureHandle(int handle)
        {
            // The mask texture is chosen by setting the material's texture handle directly.
            Material.TextureHandle = handle;
        }
    }
}
