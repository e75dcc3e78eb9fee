/*
 * Describes how to draw something: effect, textures, blend state, sampler and a list of bindings
 * that push values into the effect. SetEffectParameterValues applies every binding in list order
 * before drawing, and GetMaterialSortKey packs effect, first texture and blend state into one
 * integer for sorting draw calls. Clone copies animation, duplicates the effect through the
 * engine, copies textures and bindings, and optionally registers the copy.
 */
using System.Collections.Generic;
using PelraFen.Renderer;
using Microsoft.Xna.Framework.Graphics;

namespace PelraFen.Effects {
    public class Material {
        private const int HashResult = 17;
        private int _textureOneHandle;

        public Material() {
            EffectParameterBindings = new List<IEffectParameterBinding>();
            TextureHandles = new List<int>(4);
        }

        public string Name {
            get;
            set;
        }

        /// <summary>
        /// This is the GL index (not the ContentId!)
        /// </summary>
        public int EffectHandle {
            get;
            set;
        }

        public List<int> TextureHandles {
            get;
            set;
        }

        /// <summary>
        /// This is the GL index (not the ContentId!)
        /// </summary>
        public int BlendStateHandle {
            get;
            set;
        }

        public SamplerState SamplerState {
            get;
            set;
        }

        public List<IEffectParameterBinding> EffectParameterBindings {
            get;
            set;
        }

        public MatrixEffectParameterBinding MatrixTransformBinding {
            get;
            set;
        }

        public int MaterialHandle {
            get;
            set;
        }

        /// <summary>
        /// Optionally handles animation of the material.
        /// </summary>
        /// <value>The animation.</value>
        public AnimationState Animation {
            get;
            set;
        }

        public int TextureSortKey {
            get;
            set;
        }

        /// <summary>
        /// Reading needs at least one handle, or the list index throws. Setting adds slot 0 when
        /// empty, then rebuilds TextureSortKey as the bitwise OR of all handles, e.g. handles 3 and
        /// 4 give 7.
        /// </summary>
        public int TextureHandle {
            get {
                return TextureHandles[0];
            }

            set {
                if (TextureHandles.Count == 0) {
                    TextureHandles.Add(value);
                }

                TextureHandles[0] = value;

                TextureSortKey = 0;
                for (int i = 0; i < TextureHandles.Count; i++) {
                    TextureSortKey |= TextureHandles[i];
                }
            }
        }

        public virtual void SetEffectParameterValues() {
            int count = EffectParameterBindings.Count;
            for (int i = 0; i < count; i++) {
                var param = EffectParameterBindings[i];
                param.SetValue();
            }
        }

        public IEffectParameterBinding FindEffectParameterBinding(string name) {
            foreach (var binding in EffectParameterBindings) {
                if (binding.ParameterName != name) continue;
                return binding;
            }

            return null;
        }

        public virtual Material Clone(bool registerMaterial) {
            // Create new material
            var material = new Material();
            material.Name = Name;

            CloneAnimationState(material);

            CloneEffect(material);

            CloneTextures(material);

            CloneEffectBindings(material);

            if (registerMaterial) {
                Engine.Instance.RegisterMaterial(material);
            }

            return material;
        }

        public virtual Material Clone() {
            return Clone(true);
        }

        /// <summary>
        /// Bindings are cloned so each copy holds its own values. MatrixTransformBinding is then
        /// found by name among the new bindings, so it points into the clone's list; if none
        /// matches it stays null.
        /// </summary>
        protected void CloneEffectBindings(Material mat) {
            foreach (var param in EffectParameterBindings) {
                mat.EffectParameterBindings.Add(param.Clone());
            }

            if (MatrixTransformBinding != null) {
                mat.MatrixTransformBinding =
                    (MatrixEffectParameterBinding) mat.FindEffectParameterBinding(MatrixTransformBinding.Parameter.Name);
            }
        }

        /// <summary>
        /// Handles are copied first, so the setter rewrites slot 0 with the same value and
        /// recomputes TextureSortKey over the full copied list.
        /// </summary>
        protected void CloneTextures(Material mat) {
            foreach (var tex in TextureHandles) {
                mat.TextureHandles.Add(tex);
            }

            if (TextureHandles.Count > 0) {
                mat.TextureHandle = TextureHandle;
            }
        }

        protected void CloneEffect(Material mat) {
            // A zero EffectHandle is left at zero on the clone; otherwise the engine supplies a
            // separate handle.
            if (EffectHandle != 0) {
                mat.EffectHandle = Engine.Instance.CloneEffect(EffectHandle);
            }
        }

        protected void CloneAnimationState(Material mat) {
            if (Animation != null) {
                mat.Animation = new AnimationState(Animation);
            }
        }

        /// <summary>
        /// Bits 26-31 hold the effect, 16-25 the first texture and 10-15 the blend state. E.g.
        /// effect 2, texture 5, blend 1 give 0x08000000 | 0x00050000 | 0x00000400 = 0x08050400.
        /// Texture and blend values beyond their masks are cut off.
        /// </summary>
        public uint GetMaterialSortKey() {
            // 6 bits = 64 materials
            uint materialKey = (uint) (EffectHandle << 26);

            // 10 bits = 1024 textures
            if (TextureHandles.Count > 0) {
                materialKey |= (uint) ((TextureHandle << 16) & 0x03FF0000);
            }

            // 6 bits = 64 blend states
            materialKey |= (uint) ((BlendStateHandle << 10) & 0x0000FC00);

            return materialKey;
        }
    }
}
