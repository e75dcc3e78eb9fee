/*
 * Draws the in-game HUD into its own screen-sized render target. It shows the centred score,
 * lives, a rotating mine icon with the mine count, the nucleus power bar with its overlay, and the
 * UI render layer's entities. Update must run each frame: it passes nucleus health changes to the
 * bar and animates the meter colour between blue and red as health crosses 30. The constructor
 * reads GameState.Instance.Nucleus, so the nucleus must exist first.
 */
using PelraFen;
using PelraFen.Entities;
using PelraFen.Effects;
using PelraFen.Processes;
using PelraFen.Renderer;
using Microsoft.Xna.Framework;
using Nucleus.Entities.UI;
using Nucleus.Processes;

using Material = PelraFen.Effects.Material;

namespace Nucleus.Scenes
{
    public class GameUiScene : Scene
    {
        /// <summary>
        /// Engine blend state handle given to the second copies of the mine and overlay sprites,
        /// which are drawn on top of the normal ones.
        /// </summary>
        private const int AdditiveBlendStateHandle = 1;

        private int _fontHandle;
        private PowerBar _nucleusPowerBar;
        private Sprite _shipSprite;
        private Vector2 _scorePosition;
        private Vector2 _livesPosition;
        private Vector2 _shipPosition;
        private Sprite _mineSprite;
        private Vector2 _minesPosition;
        private Vector2 _mineCountPosition;
        private int _halfScreenWidth;

        private Sprite _powerOverlayTexture;
        private Sprite _additivePowerOverlayTexture;
        private IPropertyAnimator<Color> _powerMeterColor;
        private Color _powerMeterSafeColor = Color.FromNonPremultiplied(43, 124, 211, 255);
        private Color _powerMeterDangerColor = Color.Red;
        private Color _scoreFontColor = Color.FromNonPremultiplied(43, 124, 211, 255);
        /// <summary>
        /// Records which colour the meter was last animated toward; it flips only when a transition
        /// actually starts.
        /// </summary>
        private bool _healthWasAboveThresholdLastFrame;
        private GameTime _colorChangeStartTime;
        private float _nucleusHealthOnPreviousFrame;
        private int _colorTransitionDuration = 400;
        private double _lastColorChangeTime;
        private Sprite _additiveMineSprite;
        private int _mineCountFont;

        public GameUiScene()
        {
            _fontHandle = GameMedia.InGameFontHandle;
            _mineCountFont = Engine.Instance.CreateSpriteFontFromFile("fonts/MineCountFont");

            SceneDefinition = new SceneDefinition()
                              {
                                  Transform = Matrix.Identity,
                                  ClearScreen = true,
                                  ClearColor = Color.Transparent,
                                  UseRenderTarget= true,
                                  RenderTargetHandle = Engine.Instance.CreateRenderTarget(Engine.Instance.GetScreenWidth(), Engine.Instance.GetScreenHeight())
                              };

            _nucleusPowerBar = new PowerBar();
            _nucleusPowerBar.SetTargetHealth(GameState.Instance.Nucleus.Health);
            _nucleusHealthOnPreviousFrame = GameState.Instance.Nucleus.Health;
            _shipSprite = Engine.Instance.LoadContent<Sprite>("sprites/hudship").Clone();
            _mineSprite = Engine.Instance.LoadContent<Sprite>("sprites/hudmine").Clone();
            // Second copy of the mine icon whose material is switched to additive blending and
            // drawn over the normal icon; both copies rotate together in Update.
            _additiveMineSprite = Engine.Instance.LoadContent<Sprite>("sprites/hudmine").Clone(true);
            _additiveMineSprite.Material.BlendStateHandle = AdditiveBlendStateHandle;

            int screenMarginHeight = (Engine.Instance.GetScreenHeight() - Engine.Instance.GetSafeScreenHeight()) / 2;
            _halfScreenWidth = Engine.Instance.GetScreenWidth() / 2;
            // Fixed HUD positions in screen pixels; Draw recomputes the score's X each frame to
            // centre it, so only its Y is used from here.
            _scorePosition = new Vector2(245, 149);
            _shipPosition = new Vector2(380, 171);
            _livesPosition = new Vector2(300, 145);
            _minesPosition = new Vector2(893, 168);
            _mineCountPosition = new Vector2(_minesPosition.X + 34, 146);

            _powerOverlayTexture = Engine.Instance.LoadContent<Sprite>("sprites/powerOverlay");
            _additivePowerOverlayTexture = Engine.Instance.LoadContent<Sprite>("sprites/powerOverlay").Clone(true);
            _additivePowerOverlayTexture.Material.BlendStateHandle = AdditiveBlendStateHandle;

            _powerMeterColor = PropertyAnimator<Color>.Create();
            _powerMeterColor.Value = _powerMeterSafeColor;
            // d is the duration and t the elapsed time; e.g. t = 200 with d = 400 passes 0.5 to
            // Color.Lerp.
            _powerMeterColor.LerpFunc = (from, to, d, t) => Color.Lerp(@from, to, t/(float) d);

            _nucleusHealthOnPreviousFrame = GameState.Instance.Nucleus.Health;
            _healthWasAboveThresholdLastFrame = true;
        }

        public void Update()
        {
            _nucleusPowerBar.Update();

            _mineSprite.Rotation += 0.01f;
            _additiveMineSprite.Rotation += 0.01f;

            // The bar is only given a new target when health differs from the last frame.
            if (_nucleusHealthOnPreviousFrame != GameState.Instance.Nucleus.Health)
            {
                _nucleusPowerBar.SetTargetHealth(GameState.Instance.Nucleus.Health);
            }
            // Below 30 the meter animates to red and above 30 back to blue, while exactly 30
            // triggers neither. A new transition waits until 400 ms after the previous one began;
            // a fast dip and recovery reverses only once that time has passed.
            if (GameState.Instance.Nucleus.Health < 30 && _healthWasAboveThresholdLastFrame)
            {
                if (GlobalState.Time.TotalGameTime.TotalMilliseconds - _lastColorChangeTime > _colorTransitionDuration)
                {
                    var process = AnimateProperty<Color>.Create(_powerMeterColor, _powerMeterSafeColor, _powerMeterDangerColor, _colorTransitionDuration);
                    ProcessManager.Attach(process);
                    _lastColorChangeTime = GlobalState.Time.TotalGameTime.TotalMilliseconds;
                    _healthWasAboveThresholdLastFrame = false;
                }
            }
            if (GameState.Instance.Nucleus.Health > 30 && !_healthWasAboveThresholdLastFrame)
            {
                if (GlobalState.Time.TotalGameTime.TotalMilliseconds - _lastColorChangeTime > _colorTransitionDuration)
                {
                    var process = AnimateProperty<Color>.Create(_powerMeterColor, _powerMeterDangerColor, _powerMeterSafeColor, _colorTransitionDuration);
                    ProcessManager.Attach(process);
                    _lastColorChangeTime = GlobalState.Time.TotalGameTime.TotalMilliseconds;
                    _healthWasAboveThresholdLastFrame = true;
                }
            }
            _nucleusHealthOnPreviousFrame = GameState.Instance.Nucleus.Health;
            // The animated colour is copied every frame, so the overlay and bar follow the running
            // animation.
            _powerOverlayTexture.Color = _powerMeterColor.Value;
            _nucleusPowerBar.Color = _powerMeterColor.Value;
        }

        public override void Draw()
        {
            BeginScene();

            // "n0" adds group separators and no decimals; e.g. 12345 shows as 12,345 under an
            // English culture. The text is centred horizontally.
            var scoreSize = Engine.Instance.MeasureText(GameState.Instance.ScoreManager.Score.ToString("n0"), _fontHandle);
            _scorePosition.X = _halfScreenWidth - (scoreSize.X/2);
            Engine.Instance.AddStringToScene(GameState.Instance.ScoreManager.Score.ToString("n0"), _scorePosition, _scoreFontColor, _fontHandle);
            Engine.Instance.AddSpriteToScene(_shipPosition, _shipSprite);

            Engine.Instance.AddStringToScene(GameState.Instance.Lives.ToString(), _livesPosition, Color.White, _mineCountFont);
            Engine.Instance.AddStringToScene(GameState.Instance.Lives.ToString(), _livesPosition, Color.White, _mineCountFont);
            Engine.Instance.AddSpriteToScene(_minesPosition, _mineSprite);
            Engine.Instance.AddSpriteToScene(_minesPosition, _additiveMineSprite);
            Engine.Instance.AddSpriteToScene(_minesPosition, _additiveMineSprite);

            
            Engine.Instance.AddStringToScene(GameState.Instance.MineCount.ToString(), _mineCountPosition, Color.White, _mineCountFont);
            Engine.Instance.AddStringToScene(GameState.Instance.MineCount.ToString(), _mineCountPosition, Color.White, _mineCountFont);

            _nucleusPowerBar.Draw(GameState.Instance.Camera.Projection);

            Engine.Instance.AddSpriteToScene(Vector2.Zero, _powerOverlayTexture);
            Engine.Instance.AddSpriteToScene(Vector2.Zero, _additivePowerOverlayTexture);

            // Assigned on every Draw, so after the first frame the transform stays the camera
            // projection rather than the identity set in the constructor.
            SceneDefinition.Transform = GameState.Instance.Camera.Projection;
            foreach (var entity in GameState.Instance.RenderLayers.UiLayer)
            {
                entity.Draw();
            }
            EndScene();
        }
    }
}
