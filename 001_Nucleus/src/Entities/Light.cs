/*
 * Defines a light entity drawn from its own copy of the light sprite, with light-shaft parameters,
 * a radius that sizes the sprite and an animated exposure value. The constructor binds the
 * material's MatrixTransform parameter and sets up a linear exposure animator, and ResetInstance
 * reapplies the defaults through SetDefaultProperties. Spawn and Deactivate add the light to, and
 * remove it from, one of two render layers picked by DrawLightShaftsEffect, so that flag should
 * keep one value between the two calls.
 */
using PelraFen;
using PelraFen.Entities;
using PelraFen.Effects;
using PelraFen.Events;
using Microsoft.Xna.Framework;

namespace Nucleus.Entities
{
    public class Light : Entity<Light>
    {
        private float _density;
        private float _decay;
        private float _weight;
        private readonly MatrixEffectParameterBinding _matrixTransform;
        private int _radius;

        public Light()
        {
            Sprite = Engine.Instance.LoadContent<Sprite>("sprites/light").Clone();
            // The cast requires the material to expose a MatrixTransform parameter of this binding
            // type; the MatrixTransform property reads and writes straight through this binding.
            _matrixTransform = (MatrixEffectParameterBinding)Sprite.Material.FindEffectParameterBinding("MatrixTransform");
            Exposure = PropertyAnimator<float>.Create();
            // Linear blend by the fraction time/duration: going from 0.1 to 0.5 over a duration of
            // 200, time 50 gives 0.1 + 0.4 × 0.25 = 0.2.
            Exposure.LerpFunc = (from, to, duration, time) => MathHelper.Lerp(from, to, time / (float)duration);

            SetDefaultProperties();
        }

        public bool DrawLightShaftsEffect { get; set; }

        protected override void ResetInstance()
        {
            base.ResetInstance();
            SetDefaultProperties();
        }

        private void SetDefaultProperties()
        {
            _density = 0.5f;
            _decay = 0.99f;
            _weight = 1.0f;
            Exposure.Value = 0.1f;
            // Sets only the field, so unlike the Radius setter this leaves the sprite size
            // unchanged.
            _radius = 100;
            CastsShadows = false;
            Collidable = false;
        }

        public float Density
        {
            get { return _density; }
            set { _density = value; }
        }

        public float Decay
        {
            get { return _decay; }
            set { _decay = value; }
        }

        public float Weight
        {
            get { return _weight; }
            set { _weight = value; }
        }

        public Matrix MatrixTransform
        {
            get { return _matrixTransform.Value; }
            set { _matrixTransform.Value = value; }
        }

        public int Radius
        {
            get { return _radius; }
            set
            {
                // Width and height both take the value, so Radius 100 sizes the sprite 100 by 100.
                _radius = value;
                Sprite.Width = _radius;
                Sprite.Height = _radius;
            }
        }

        public IPropertyAnimator<float> Exposure { get; set; }

        public override void Spawn()
        {
            base.Spawn();

            if (DrawLightShaftsEffect)
            {
                GameState.Instance.RenderLayers.LightLayer.Add(this);
            }
            else
            {
                GameState.Instance.RenderLayers.NonPostProcessedLightLayer.Add(this);
            }
        }

        public override void Deactivate()
        {
            base.Deactivate();

            if (DrawLightShaftsEffect)
            {
                GameState.Instance.RenderLayers.LightLayer.Remove(this);
            }
            else
            {
                GameState.Instance.RenderLayers.NonPostProcessedLightLayer.Remove(this);
            }
        }

        public override void Draw()
        {
            Engine.Instance.AddSpriteToScene(Position, Sprite);
        }
    }
}
