/*
 * A material with an extra float binding named "scroll", added to the binding list at
 * construction, so a new Scroll value reaches the effect on the next SetEffectParameterValues
 * call.
 */
namespace PelraFen.Effects {
    public class ScrollingTextureMaterial : Material {
        private readonly FloatEffectParameterBinding _scrollParameterBinding;

        public ScrollingTextureMaterial() {
            _scrollParameterBinding = new FloatEffectParameterBinding() {
                ParameterName = "scroll"
            };

            EffectParameterBindings.Add(ScrollParameterBinding);
        }

        public float Scroll {
            get { return ScrollParameterBinding.Value; }
            set { ScrollParameterBinding.Value = value; }
        }

        public FloatEffectParameterBinding ScrollParameterBinding {
            get { return _scrollParameterBinding; }
        }
    }
}
