/*
 * Draws a layered petri-dish backdrop from three tinted sprites and three fluid particle systems,
 * each shifted by the camera in its own way for parallax. The constructor loads everything and
 * places every fluid emitter at (2000, 2000). Spawn registers a repeating process that triggers
 * all three systems, Update advances them with the global time, and Draw submits the sprites
 * before rendering the particles.
 */
using PelraFen;
using PelraFen.Effects;
using PelraFen.Entities;
using PelraFen.Particles;
using PelraFen.Processes;
using Microsoft.Xna.Framework;
using Nucleus.Processes;

namespace Nucleus.Entities
{
    public class PetriDishBackground : Entity<PetriDishBackground>
    {
        private ParticleSystem[] _fluidParticleSystems;
        private Sprite[] _backgroundSprites;
        private Sprite _backgroundJellyfish;

        public PetriDishBackground()
        {
            _backgroundSprites = new Sprite[3];

            for (int i = 0; i < 3; i++)
            {
                _backgroundSprites[i] = Engine.Instance.LoadContent<Sprite>("sprites/petriDishBackground" + i);
                // Alpha falls by 60 for each layer, giving 180, 120 and then 60 over a dark grey
                // tint.
                _backgroundSprites[i].Color = new Color(10, 10, 10, 180 - (60 * i));
            }

            _fluidParticleSystems = new ParticleSystem[3];

            for (int i = 0; i < _fluidParticleSystems.Length; i++)
            {
                _fluidParticleSystems[i] = Engine.Instance.LoadContent<ParticleSystem>("particles/petriDishFluidParticles_Layer" + i);
                // The emitters sit at (2000, 2000), which is also where DrawHoneycombs places the
                // sprites.
                _fluidParticleSystems[i].GetEmitter("Emitter").EmitterShape.Position = new Vector2(2000, 2000);
            }
        }

        public override void Spawn()
        {
            base.Spawn();
            // Repeat receives TriggerFluidParticles with an argument of 100, and attaching every
            // process in Processes starts it running once Spawn completes.
            Processes.Add(Repeat.Create(TriggerFluidParticles, 100));
            Processes.ForEach(ProcessManager.Attach);
            Dead = false;
        }

        private void TriggerFluidParticles()
        {
            foreach (ParticleSystem system in _fluidParticleSystems)
            {
                system.Trigger();
            }
        }

        public override void Update()
        {
            foreach (ParticleSystem system in _fluidParticleSystems)
            {
                system.Update(GlobalState.Time);
            }
        }

        public void Draw(Matrix transform)
        {
            Camera2D camera = GameState.Instance.Camera;
            
            DrawHoneycombs(camera);

            DrawParticles(transform, camera);
        }

        private void DrawParticles(Matrix transform, Camera2D camera)
        {
            // Dividing the camera translation by 1.5 adds an extra shift before the camera
            // transform. With M41 = -300 this layer moves a further -200, and the next layer,
            // divided by 1.3, moves about -230.8, so the two layers slide at different rates.
            Matrix m = Matrix.CreateTranslation(camera.Translation.M41 / 1.5f, camera.Translation.M42 / 1.5f, 0) * camera.Transform;

            _fluidParticleSystems[0].Render(m);

            m = Matrix.CreateTranslation(camera.Translation.M41 / 1.3f, camera.Translation.M42 / 1.3f, 0) * camera.Transform;

            _fluidParticleSystems[1].Render(m);

            // The last layer uses the caller's matrix unchanged, with no extra parallax shift.
            _fluidParticleSystems[2].Render(transform);
        }

        private void DrawHoneycombs(Camera2D camera)
        {
            Matrix m = Matrix.CreateTranslation(2000, 2000, 0) * camera.Transform;
            _backgroundSprites[0].Material.MatrixTransformBinding.Value = m;
            Engine.Instance.AddSpriteToScene(new Vector2(2000, 2000), _backgroundSprites[0]);

            // This layer gets only the camera offset divided by 4.8, without camera.Transform.
            // With M41 = -480 the sprite at x = 2500 is placed at 2400.
            m = Matrix.CreateTranslation(camera.Translation.M41 / 4.8f, camera.Translation.M42 / 4.8f, 0);
            _backgroundSprites[1].Material.MatrixTransformBinding.Value = m;
            Engine.Instance.AddSpriteToScene(Vector2.Transform(new Vector2(2500, 2500), m), _backgroundSprites[1]);

            m = Matrix.CreateTranslation(2000, 2000, 0) * camera.Transform;
            _backgroundSprites[2].Material.MatrixTransformBinding.Value = m;
            Engine.Instance.AddSpriteToScene(new Vector2(2000, 2000), _backgroundSprites[2]);
        }
    }
}
