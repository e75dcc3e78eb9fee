/*
 * Adds a bloom glow to a rendered scene in four full-screen passes at half resolution. Draw
 * extracts the bright areas of the scene into the first target, blurs them horizontally into the
 * second and vertically back into the first. It then blends that blur with the original scene onto
 * the screen. The two targets are reused in turn, so the pass order matters: each pass reads what
 * the previous one wrote.
 */
using PelraFen;
using PelraFen.Effects;
using PelraFen.Renderer;
using Microsoft.Xna.Framework;

namespace Nucleus.FX.Bloom
{
    public class BloomEffect
    {
        private readonly int _renderTargetOne;
        private readonly int _renderTargetTwo;
        private readonly FullScreenPostProcessHelper _postProcessHelper;
        private readonly BrightExtractEffect _brightExtractEffect;
        private readonly GaussianBlurEffect _horizontalBlurEffect;
        private readonly GaussianBlurEffect _verticalBlurEffect;
        private readonly BloomCombineEffect _bloomCombineEffect;
        private readonly SceneDefinition _brightExtractScene;
        private readonly SceneDefinition _horizontalBlurScene;
        private readonly SceneDefinition _verticalBlurScene;
        private readonly SceneDefinition _combineScene;
        private readonly int _rtWidth;
        private readonly int _rtHeight;

        public BloomEffect()
        {
            // Integer division truncates, so a 1280 x 720 screen gives 640 x 360 targets, and an
            // odd width such as 1281 also gives 640.
            _rtWidth = Engine.Instance.GetScreenWidth() / 2;
            _rtHeight = Engine.Instance.GetScreenHeight() / 2;

            _renderTargetOne = Engine.Instance.CreateRenderTarget(_rtWidth, _rtHeight);
            _renderTargetTwo = Engine.Instance.CreateRenderTarget(_rtWidth, _rtHeight);

            _brightExtractEffect = new BrightExtractEffect();
            // The sample step is one texel of the half-size target (1/640 for a 640-wide target)
            // along x only; the vertical blur steps along y.
            _horizontalBlurEffect = new GaussianBlurEffect(1.0f / _rtWidth, 0);
            _verticalBlurEffect = new GaussianBlurEffect(0, 1.0f / _rtHeight);
            _bloomCombineEffect = new BloomCombineEffect(1.25f, 1.0f, 1.0f, 1.0f);

            _postProcessHelper = new FullScreenPostProcessHelper();

            _brightExtractScene = new SceneDefinition()
            {
                UseRenderTarget = true,
                ClearScreen = false,
                Transform = Matrix.Identity
            };
            _horizontalBlurScene = new SceneDefinition()
            {
                UseRenderTarget = true,
                ClearScreen = false,
                Transform = Matrix.Identity
            };
            _verticalBlurScene = new SceneDefinition()
            {
                UseRenderTarget = true,
                ClearScreen = false,
                Transform = Matrix.Identity
            };
            _combineScene = new SceneDefinition()
            {
                UseRenderTarget = false,
                ClearScreen = false,
                Transform = Matrix.Identity
            };
        }

        public void Draw(int sceneTextureHandle)
        {
            _brightExtractEffect.Material.TextureHandle = sceneTextureHandle;
            // Threshold passed to the bright-extract shader on every call.
            _brightExtractEffect.BloomExtractShaderParam.Value = 0.3f;

            _postProcessHelper.Render(sceneTextureHandle, _renderTargetOne, _brightExtractEffect.Material, _brightExtractScene, _rtWidth, _rtHeight);
            _postProcessHelper.Render(_renderTargetOne, _renderTargetTwo, _horizontalBlurEffect.Material, _horizontalBlurScene, _rtWidth, _rtHeight);
            _postProcessHelper.Render(_renderTargetTwo, _renderTargetOne, _verticalBlurEffect.Material, _verticalBlurScene, _rtWidth, _rtHeight);

            // The second texture slot receives the unblurred scene for blending with the blur.
            _bloomCombineEffect.Material.TextureHandles[1] = sceneTextureHandle;
            // A null target draws to the screen, at twice the target size to cover the full
            // display.
            _postProcessHelper.Render(_renderTargetOne, null, _bloomCombineEffect.Material, _combineScene, _rtWidth * 2, _rtHeight * 2);
        }
    }
}
