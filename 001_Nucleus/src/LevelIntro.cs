/*
 * Plays the level introduction. A black overlay fades away over one second while the level name,
 * then "Get ready", fade in and out at the screen centre. Finally a ChangeGameStateEvent switches
 * the world to Playing. The constructor attaches all the animations, so creating an instance
 * starts the intro. Draw only reads the animated colours each frame and renders them over the
 * existing scene.
 */
using PelraFen;
using PelraFen.Effects;
using PelraFen.Events;
using PelraFen.Processes;
using PelraFen.Renderer;
using Microsoft.Xna.Framework;
using Nucleus.Events;
using Nucleus.Processes;

namespace Nucleus
{
    public class LevelIntro
    {
        /// <summary>
        /// Engine blend state handle assigned to the overlay material so its alpha fade shows.
        /// </summary>
        private const int TransparencyBlendStateHandle = 2;

        private readonly string _levelName;
        private readonly Material _screenMaterial;
        private readonly Vector2 _levelNamePosition;
        private readonly Vector2 _getReadyPosition;

        private readonly AnimatableValue<Color> _fadeInColor;
        private readonly AnimatableValue<Color> _levelNameColor;
        private readonly AnimatableValue<Color> _getReadyColor;

        /// <summary>
        /// Leaves every field unset, including the animated colours and material, so Draw cannot be
        /// used on an instance built this way.
        /// </summary>
        public LevelIntro()
        {
            
        }
        public LevelIntro(string levelName)
        {
            _levelName = levelName;

            Vector2 textSize = Engine.Instance.MeasureText(_levelName, GameMedia.InGameFontHandle);
            // Centres the text; e.g. a 1280-wide screen and 200-wide text give x = 640 − 100 =
            // 540.
            _levelNamePosition = new Vector2(Engine.Instance.GetScreenWidth()/2 - textSize.X/2,
                                     Engine.Instance.GetScreenHeight()/2 - textSize.Y/2);

            textSize = Engine.Instance.MeasureText("Get ready", GameMedia.InGameFontHandle);
            _getReadyPosition = new Vector2(Engine.Instance.GetScreenWidth()/2 - textSize.X/2, Engine.Instance.GetScreenHeight()/2 - textSize.Y/2); 


            // Cloned so that setting its blend state does not alter the shared black material.
            _screenMaterial = StandardMaterials.BlackMaterial.Clone();
            _screenMaterial.BlendStateHandle = TransparencyBlendStateHandle;

            // The overlay goes from opaque to fully transparent black over 1000 ms, running
            // alongside the text sequence below.
            _fadeInColor = new AnimatableValue<Color>(new Color());
            ProcessManager.Attach(InterpolateExColor.Create(
                                _fadeInColor,
                                Color.FromNonPremultiplied(0, 0, 0, 255),
                                Color.FromNonPremultiplied(0, 0, 0, 0), 1000));

            _levelNameColor = new AnimatableValue<Color>(new Color());
            _getReadyColor = new AnimatableValue<Color>(new Color());
            Color transparentColor= Color.FromNonPremultiplied(255, 255, 255, 0);

            var changeStateEvent = EventBase<ChangeGameStateEvent>.New();
            changeStateEvent.TargetState = GameWorldState.Playing;
            // Timeline: wait 500 ms, fade the name in over 500, hold 1000, fade out over 500, then
            // the same for "Get ready". The state change is raised about 4500 ms after
            // construction.
            var sequence = Wait.Create(500)
                .Then(Processes.InterpolateExColor.Create(_levelNameColor, transparentColor,
                                           Color.White, 500))
                .Then(Wait.Create(1000))
                .Then(Processes.InterpolateExColor.Create(_levelNameColor, Color.White,
                                           transparentColor, 500))
                .Then(Processes.InterpolateExColor.Create(_getReadyColor, transparentColor,
                                           Color.White, 500))
                .Then(Wait.Create(1000))
                .Then(Processes.InterpolateExColor.Create(_getReadyColor, Color.White,
                                           transparentColor, 500))
                .Then(RaiseEvent.Create(changeStateEvent));
            ProcessManager.Attach(sequence);
        }


        public void Draw()
        {
            Material material = _screenMaterial;

            Engine.Instance.BeginScene();
            Engine.Instance.AddFullScreenQuad(ref material, _fadeInColor.Value);
            Engine.Instance.AddStringToScene(_levelName, _levelNamePosition, _levelNameColor.Value, GameMedia.InGameFontHandle);
            Engine.Instance.AddStringToScene("Get ready", _getReadyPosition, _getReadyColor.Value,
                                             GameMedia.InGameFontHandle);

            // ClearScreen is false so the overlay and text draw over whatever is already on
            // screen; the identity transform keeps positions in screen pixels.
            SceneDefinition sceneDefinition = new SceneDefinition
                                              {
                                                  ClearScreen = false,
                                                  Transform = Matrix.Identity
                                              };

            Engine.Instance.RenderScene(sceneDefinition);
        }

    }
}
