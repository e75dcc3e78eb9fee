/*
 * Runs the tutorial as a chain of collectable question marks shown over a fullscreen fade. The
 * constructor spawns the intro mark and adds the tutorial to the UI layer, and Spawn starts a
 * one-second fade in from black. Collecting the intro spawns five more marks, and some of them
 * spawn a blood cell or a mines power-up when collected. Once all five are collected, Update
 * spawns a single final mark. Collecting it waits, fades to black and raises
 * TutorialFinishedEvent. Draw covers the screen with a quad tinted by the current fade colour.
 */
using NLog;
using Nucleus.Entities.PowerUps;
using Nucleus.Events;
using PelraFen;
using PelraFen.Effects;
using PelraFen.Entities;
using PelraFen.Events;
using PelraFen.Processes;
using PelraFen.Renderer;
using Microsoft.Xna.Framework;
using Nucleus.Processes;

namespace Nucleus.Entities.Tutorial
{
    public class Tutorial : Entity<Tutorial>
    {
        /// <summary>
        /// Guards the final mark so that it is spawned only once, however many frames the
        /// completion condition stays true.
        /// </summary>
        private bool _thatsItVisible;
        private readonly QuestionMark _intro;
        private QuestionMark _bacteria;
        private QuestionMark _boost;
        private QuestionMark _mines;
        private QuestionMark _defenses;
        private QuestionMark _thatsIt;
        private QuestionMark _theNucleus;
        /// <summary>
        /// The fade-in and the fade-out processes both receive this value, and Draw reads it every
        /// frame.
        /// </summary>
        private readonly AnimatableValue<Color> _fullscreenFadeColor;

        public Tutorial()
        {
            _intro = Entity<QuestionMark>.New();
            _intro.TextSprite = Engine.Instance.LoadContent<Sprite>("sprites/tutorial/intro");
            _intro.TextSprite.Color = Color.Transparent;
            _intro.Position = new Vector2(2400, 2000);
            _intro.OnCollected = ShowRemainingQuestionMarks;
            SpawnEntity(_intro);

            _fullscreenFadeColor = new AnimatableValue<Color>(Color.Transparent);

            // Added to the UI layer here in the constructor and removed in Deactivate.
            GameState.Instance.RenderLayers.UiLayer.Add(this);
        }

        public override void Spawn()
        {
            base.Spawn();

            var fadeIn = InterpolateExColor.Create(_fullscreenFadeColor, Color.Black, Color.Transparent, 1000);
            ProcessManager.Attach(fadeIn);
        }

        public override void Deactivate()
        {
            base.Deactivate();

            GameState.Instance.RenderLayers.UiLayer.Remove(this);
        }

        public override void Update()
        {
            base.Update();

            // The other marks are created only by ShowRemainingQuestionMarks, the intro's collect
            // callback. This return keeps the reads below from running before the intro is
            // collected.
            if (!_intro.Collected)
                return;

            if (_bacteria.Collected &&
                _boost.Collected &&
                _mines.Collected &&
                _defenses.Collected &&
                _theNucleus.Collected &&
                !_thatsItVisible)
            {
                _thatsItVisible = true;
                _thatsIt = Entity<QuestionMark>.New();
                _thatsIt.TextSprite = Engine.Instance.LoadContent<Sprite>("sprites/tutorial/thatsIt");
                _thatsIt.TextSprite.Color = Color.Transparent;
                _thatsIt.Sprite.Scale(2);
                _thatsIt.Sprite.Color = new Color(255, 128, 128, 255);
                _thatsIt.Position = new Vector2(2700, 1600);
                // Collecting this mark starts the shutdown sequence instead of spawning anything.
                _thatsIt.OnCollected = StartShutDownProcess;
                SpawnEntity(_thatsIt);
            }

        }

        public override void Draw()
        {
            base.Draw();

            var blackMaterial = StandardMaterials.BlackMaterial;
            // Drawn every frame. The tint starts at Black for the fade in and is driven back to
            // Black by the shutdown sequence.
            Engine.Instance.AddFullScreenQuad(ref blackMaterial, _fullscreenFadeColor.Value);
        }

        /// <summary>
        /// Entities are spawned by raising a SpawnEntityEvent rather than by direct creation.
        /// </summary>
        private static void SpawnEntity(IEntity entity)
        {
            var e = SpawnEntityEvent.New();
            e.Entity = entity;
            EventManager.RaiseEvent(e);
        }

        private void ShowRemainingQuestionMarks(QuestionMark questionMark)
        {
            // Clearing the callback stops the intro from spawning a second set of marks.
            questionMark.OnCollected = null;

            _bacteria = Entity<QuestionMark>.New();
            _bacteria.TextSprite = Engine.Instance.LoadContent<Sprite>("sprites/tutorial/bacteria");
            _bacteria.TextSprite.Color = Color.Transparent;
            _bacteria.Position = new Vector2(2800, 2000);
            // Only _bacteria and _mines get collect callbacks. Collecting _boost, _defenses or
            // _theNucleus only counts toward completion.
            _bacteria.OnCollected = q => { SpawnBloodCell(q); };
            SpawnEntity(_bacteria);

            _boost = Entity<QuestionMark>.New();
            _boost.TextSprite = Engine.Instance.LoadContent<Sprite>("sprites/tutorial/boost");
            _boost.TextSprite.Color = Color.Transparent;
            _boost.Position = new Vector2(2000, 1600);
            SpawnEntity(_boost);

            _mines = Entity<QuestionMark>.New();
            _mines.TextSprite = Engine.Instance.LoadContent<Sprite>("sprites/tutorial/mines");
            _mines.TextSprite.Color = Color.Transparent;
            _mines.Position = new Vector2(2300, 2500);
            _mines.OnCollected = SpawnMine;
            SpawnEntity(_mines);

            _defenses = Entity<QuestionMark>.New();
            _defenses.TextSprite = Engine.Instance.LoadContent<Sprite>("sprites/tutorial/nucleusDefenses");
            _defenses.TextSprite.Color = Color.Transparent;
            _defenses.Position = new Vector2(1600, 2000);
            SpawnEntity(_defenses);

            _theNucleus = Entity<QuestionMark>.New();
            _theNucleus.TextSprite = Engine.Instance.LoadContent<Sprite>("sprites/tutorial/theNucleus");
            _theNucleus.TextSprite.Color = Color.Transparent;
            _theNucleus.Position = new Vector2(2000, 2400);
            SpawnEntity(_theNucleus);
        }

        private void SpawnMine(QuestionMark questionMark)
        {
            var mines = Entity<MinesPowerUp>.New();
            // The mines power-up appears 400 units to the right of the mark that was collected.
            mines.Position = new Vector2(questionMark.Position.X + 400, questionMark.Position.Y);
            SpawnEntity(mines);
        }

        private void SpawnBloodCell(QuestionMark questionMark)
        {
            var cell = Entity<BloodCell>.New();
            cell.Position = new Vector2(3100, 2000);
            // The cell is placed at a fixed point with its behaviours disabled. The callback is
            // cleared afterwards so that only one cell is spawned.
            cell.DisableBehaviours();
            SpawnEntity(cell);
            questionMark.OnCollected = null;
        }

        private void StartShutDownProcess(QuestionMark questionMark)
        {
            // Collected is set here explicitly before the callback is cleared.
            questionMark.Collected = true;
            questionMark.OnCollected = null;

            // The steps run in sequence: 3000 ms of waiting, then a 2000 ms fade from transparent
            // to black, then the finished event. The event therefore fires about 5 seconds after
            // collection.
            var wait = Wait.Create(3000);
            wait.Then(InterpolateExColor.Create(_fullscreenFadeColor, Color.Transparent, Color.Black, 2000))
                .Then(RaiseEvent.Create(TutorialFinishedEvent.New()));
            ProcessManager.Attach(wait);
        }
    }
}
