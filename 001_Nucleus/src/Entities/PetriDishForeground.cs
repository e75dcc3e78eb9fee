/*
 * Draws the petri dish sprite and three particle systems at different parallax depths. The
 * constructor loads the sprite and the particle systems. Spawn attaches two repeating processes,
 * one triggering the dust motes every 500 and one triggering the foreground particles every 1000
 * in Repeat's units, and registers the entity for drawing. Update advances all three systems with
 * the shared game clock. Draw renders the dish first and the particles after it.
 */
using PelraFen;
using PelraFen.Entities;
using PelraFen.Particles;
using PelraFen.Processes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nucleus.Processes;

namespace Nucleus.Entities
{
    public class PetriDishForeground : Entity<PetriDishForeground>
    {
        private Sprite _dishSprite;
        private readonly ParticleSystem[] _dustMoteParticles;
        private readonly ParticleSystem _foregroundParticles;
        /// <summary>
        /// Rotations for the four draws of the dish sprite, each i/4 of a full turn: 0, π/2, π and
        /// 3π/2.
        /// </summary>
        private float[] _dishSectionRotations = new float[4];

        public PetriDishForeground()
        {
            _dishSprite = Engine.Instance.LoadContent<Sprite>("sprites/petriDish");
            for (int i = 0; i < 4; i++)
                _dishSectionRotations[i] = (i / 4f) * MathHelper.TwoPi;

            _dustMoteParticles = new ParticleSystem[2];
            for (int i = 0; i < _dustMoteParticles.Length; i++)
            {
                // The asset names end in 3 and 4 (i + 3), one per dust layer. Both emitters sit at
                // (2000, 2000), the same point where the dish is drawn.
                _dustMoteParticles[i] = Engine.Instance.LoadContent<ParticleSystem>("particles/petriDishFluidParticles_Layer" + (i + 3));
                _dustMoteParticles[i].GetEmitter("Emitter").EmitterShape.Position = new Vector2(2000);
            }

            _foregroundParticles = Engine.Instance.LoadContent<ParticleSystem>("particles/petriDishForegroundParticles");
            // Foreground particles are emitted from the world centre rather than from the fixed
            // dish position.
            _foregroundParticles.GetEmitter("Basic Emitter").EmitterShape.Position = GameState.Instance.World.WorldCenter;
        }

        public override void Spawn()
        {
            base.Spawn();
            Processes.Add(Repeat.Create(TriggerDustMoteParticles, 500));
            Processes.Add(Repeat.Create(TriggerForegroundParticles, 1000));
            // Attaches every process in the list, including any it already held, to the global
            // process manager.
            Processes.ForEach(ProcessManager.Attach);

            GameState.Instance.RenderLayers.EntityLayer.Add(this);
            Dead = false;
        }

        public override void Deactivate()
        {
            base.Deactivate();

            // Undoes the render layer registration made in Spawn.
            GameState.Instance.RenderLayers.EntityLayer.Remove(this);
        }

        public override void Update()
        {
            base.Update();

            foreach (var particles in _dustMoteParticles)
                particles.Update(GlobalState.Time);

            _foregroundParticles.Update(GlobalState.Time);
        }

        public override void Draw()
        {
            DrawDish();
            DrawForegroundParticles();
        }

        private void DrawDish()
        {
            for (int i = 0; i < 4; i++)
            {
                _dishSprite.Rotation = _dishSectionRotations[i];
                Engine.Instance.AddSpriteToScene(new Vector2(2000), _dishSprite);
            }
        }

        private void DrawForegroundParticles()
        {
            var camera = GameState.Instance.Camera;

            // This gives a parallax effect. M41 and M42 are the camera's x and y translation, and
            // each layer first gets an extra shift of k times that translation before the camera
            // transform, with k = 1.5, 2 and 1/1.5. For example, a camera x offset of -300 gives
            // extra shifts of -450, -600 and -200.
            var sceneTransformation = Matrix.CreateTranslation(camera.Translation.M41 * 1.5f, camera.Translation.M42 * 1.5f, 0f) * camera.Transform;
            _dustMoteParticles[0].Render(sceneTransformation);
            
            sceneTransformation = Matrix.CreateTranslation(camera.Translation.M41 * 2, camera.Translation.M42 * 2, 0f) * camera.Transform;
            _dustMoteParticles[1].Render(sceneTransformation);

            var foregroundTransformation = Matrix.CreateTranslation(camera.Translation.M41 / 1.5f, camera.Translation.M42 / 1.5f, 0f) * camera.Transform;
            _foregroundParticles.Render(foregroundTransformation);
        }

        private void TriggerDustMoteParticles()
        {
            foreach (var particles in _dustMoteParticles)
                particles.Trigger();
        }

        private void TriggerForegroundParticles()
        {
            _foregroundParticles.Trigger();
        }
    }
}
