/*
 * Extends Material with eleven named bindings for a particle effect's parameters, so particle
 * systems can set durations, colours, sizes, rotation and time through typed properties. The
 * constructor creates each binding with its effect parameter name and adds it to
 * EffectParameterBindings. Clone builds a new ParticleMaterial the same way, copies state through
 * the base clone steps and registers it with the engine. SetEffectParameterValues refreshes the
 * viewport scale before the base class sends the values.
 */
using Microsoft.Xna.Framework;

namespace PelraFen.Effects
{
    public class ParticleMaterial : Material
    {
        public FloatEffectParameterBinding DurationBinding { get; set; }
        public FloatEffectParameterBinding DurationRandomnessBinding { get; set; }
        public FloatEffectParameterBinding EndVelocityBinding { get; set; }
        public Vector4EffectParameterBinding MinColourBinding { get; set; }
        public Vector4EffectParameterBinding MaxColourBinding { get; set; }
        public Vector2EffectParameterBinding RotationBinding { get; set; }
        public Vector2EffectParameterBinding StartSizeBinding { get; set; }
        public Vector2EffectParameterBinding EndSizeBinding { get; set; }
        public FloatEffectParameterBinding CurrentTimeBinding { get; set; }
        public Vector2EffectParameterBinding ViewportScaleBinding { get; set; }
        public Vector2EffectParameterBinding LocalRotationBinding { get; set; }

        public ParticleMaterial()
        {
            // The strings are the effect's parameter names, and some differ from the property
            // names: MinColourBinding targets MinColor and RotationBinding targets RotateSpeed.
            CurrentTimeBinding = new FloatEffectParameterBinding { ParameterName = "CurrentTime" };
            DurationBinding = new FloatEffectParameterBinding { ParameterName = "Duration" };
            DurationRandomnessBinding = new FloatEffectParameterBinding { ParameterName = "DurationRandomness" };
            EndVelocityBinding = new FloatEffectParameterBinding { ParameterName = "EndVelocity" };
            MinColourBinding = new Vector4EffectParameterBinding { ParameterName = "MinColor" };
            MaxColourBinding = new Vector4EffectParameterBinding { ParameterName = "MaxColor" };
            RotationBinding = new Vector2EffectParameterBinding { ParameterName = "RotateSpeed" };
            StartSizeBinding = new Vector2EffectParameterBinding { ParameterName = "StartSize" };
            EndSizeBinding = new Vector2EffectParameterBinding { ParameterName = "EndSize" };
            ViewportScaleBinding = new Vector2EffectParameterBinding { ParameterName = "ViewportScale" };
            LocalRotationBinding = new Vector2EffectParameterBinding {ParameterName = "LocalRotation" };

            EffectParameterBindings.Add(CurrentTimeBinding);
            EffectParameterBindings.Add(DurationBinding);
            EffectParameterBindings.Add(DurationRandomnessBinding);
            EffectParameterBindings.Add(EndVelocityBinding);
            EffectParameterBindings.Add(MinColourBinding);
            EffectParameterBindings.Add(MaxColourBinding);
            EffectParameterBindings.Add(RotationBinding);
            EffectParameterBindings.Add(StartSizeBinding);
            EffectParameterBindings.Add(EndSizeBinding);
            EffectParameterBindings.Add(ViewportScaleBinding);
            EffectParameterBindings.Add(LocalRotationBinding);
        }

        public override Material Clone()
        {
            // Starting from a new ParticleMaterial gives the clone its own bindings instead of
            // sharing this material's.
            var mat = new ParticleMaterial();

            CloneAnimationState(mat);
            CloneEffect(mat);
            CloneTextures(mat);
            // The clone is registered the same way as the standard materials, so the engine holds
            // it as a separate material.
            Engine.Instance.RegisterMaterial(mat);

            return mat;
        }

        public override void SetEffectParameterValues()
        {
            // This is set before the base call so the new scale goes out with the other values.
            // With a 16:9 aspect ratio of about 1.778, X is 0.5 / 1.778, about 0.281, and Y is
            // fixed at -0.5.
            ViewportScaleBinding.Value = new Vector2(0.5f / Engine.Instance.GetViewportAspectRatio(), -0.5f);
            base.SetEffectParameterValues();
        }
    }
}
