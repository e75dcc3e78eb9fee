/*
 * Full-screen entity that, at construction, allocates a screen-sized render target, a material
 * that samples that target, and a scene definition that clears the target to transparent and draws
 * into it with an identity transform. It also registers two blend states and attaches them to
 * cloned black and white materials. Update and PreRender do nothing; each frame, Draw submits a
 * single full-screen quad with the render-target material.
 */
using System.Collections.Generic;
using PelraFen;
using PelraFen.Effects;
using PelraFen.Entities;
using PelraFen.Particles;
using PelraFen.Renderer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ParticleSystem = PelraFen.Particles.ParticleSystem;

namespace Nucleus
{
    public class Infection : Entity<Infection>
    {
        private SceneDefinition _scene;
        /// <summary>
        /// Sized to the screen at construction, so later resolution changes are not picked up.
        /// </summary>
        private readonly int _renderTargetHandle;
        private readonly Material _infectionMaterial;
        private Material _fullScreenMaterial;
        private readonly List<Vector2> _cellPositions = new List<Vector2>
        {
            new Vector2(2400.0f, 2000.0f),
            new Vector2(2450.0f, 2000.0f)
        };
        private int _saturateBlendStateHandle;
        private int _invertBlendStateHandle;
        private Material _saturateMaterial;
        private Material _invertMaterial;

        public Infection()
        {
            _infectionMaterial = GameMedia.InfectionMaterial;
            _renderTargetHandle = Engine.Instance.CreateRenderTarget(Engine.Instance.GetScreenWidth(), Engine.Instance.GetScreenHeight());

            // Samples the render target created above; it must be registered before the quad in
            // Draw can use it.
            _fullScreenMaterial = new Material {TextureHandle = RenderTargetHandle};
            Engine.Instance.RegisterMaterial(_fullScreenMaterial);

            _scene = new SceneDefinition
            {
                ClearScreen = true,
                ClearColor = Color.Transparent,
                UseRenderTarget = true,
                RenderTargetHandle = RenderTargetHandle,
                Transform = Matrix.Identity
            };

            // Colour result is src × min(srcAlpha, 1 − dstAlpha) + dst × dstColor; alpha keeps the
            // destination value (Zero on the source, One on the destination).
            _saturateBlendStateHandle = Engine.Instance.RegisterBlendState(new BlendState()
            {
                ColorSourceBlend = Blend.SourceAlphaSaturation,
                ColorDestinationBlend = Blend.DestinationColor,
                AlphaSourceBlend = Blend.Zero,
                AlphaDestinationBlend = Blend.One,
            });
            // Both factors are 1 − dst, so a white source gives (1 − dst)(1 + dst) = 1 − dst²; for
            // example, dst 0.5 becomes 0.75.
            _invertBlendStateHandle = Engine.Instance.RegisterBlendState(new BlendState()
            {
                ColorSourceBlend = Blend.InverseDestinationColor,
                ColorDestinationBlend = Blend.InverseDestinationColor
            });
            _saturateMaterial = StandardMaterials.BlackMaterial.Clone();
            _saturateMaterial.BlendStateHandle = _saturateBlendStateHandle;
            _invertMaterial = StandardMaterials.WhiteMaterial.Clone();
            _invertMaterial.BlendStateHandle = _invertBlendStateHandle;

        }

        public int RenderTargetHandle
        {
            get { return _renderTargetHandle; }
        }

        public override void Update()
        {
        }

        public void PreRender(Matrix transform)
        {
        }

        public override void Draw()
        {
            // Passed by ref because the engine call takes the material by reference.
            Engine.Instance.AddFullScreenQuad(ref _fullScreenMaterial);
        }
    }
}
