/*
 * A short-lived beam entity that fades in its main sprite and then tells its target bacterium it
 * was killed. Once 1500 ms have passed since spawning, it fades both sprites out and reports back
 * to its owning Nucleus. Target must be set before Spawn, because Spawn casts it to IBacteria
 * right away. Daddy must be set before the fade-out ends.
 */
using PelraFen;
using PelraFen.Entities;
using PelraFen.Processes;
using Microsoft.Xna.Framework;
using Nucleus.Processes;

namespace Nucleus.Entities
{
    public class NucleusBeam : Entity<NucleusBeam>
    {
        private readonly Sprite _beamMainSprite;
        private readonly Sprite _beamBaseSprite;
        private bool _dyingOff;
        private readonly Color _color;

        public NucleusBeam()
        {
            _beamMainSprite = Engine.Instance.LoadContent<Sprite>("sprites/nucleusBeamMain").Clone(false);
            // Shared tint for both sprites and the end colour of the fade-in; its alpha component
            // is 0.
            _color = new Color(64, 192, 194, 0);
            _beamMainSprite.Color = _color;
            _beamBaseSprite = Engine.Instance.LoadContent<Sprite>("sprites/nucleusBeamBase").Clone(false);
            _beamBaseSprite.Color = _color;
        }

        public Nucleus Daddy { get; set; }

        public IEntity Target { get; set; }

        protected override void ResetInstance()
        {
            base.ResetInstance();
            // Clearing the flag lets a reset instance run its fade-out again.
            _dyingOff = false;
        }

        public override void Spawn()
        {
            base.Spawn();
            // The target's Killed runs only after the fade-in process completes.
            var interpolateProcess = InterpolateSpriteColor.Create(_beamMainSprite, Color.Transparent, _color, 500);
            interpolateProcess.Then(CallBack.Create(((IBacteria) Target).Killed));
            ProcessManager.Attach(interpolateProcess);
            GameState.Instance.RenderLayers.EntityLayer.Add(this);
        }

        public override void Deactivate()
        {
            base.Deactivate();
            GameState.Instance.RenderLayers.EntityLayer.Remove(this);
        }

        public override void Update()
        {
            base.Update();

            // Keeps the main sprite pointed along the entity's rotation, turned by half a turn.
            _beamMainSprite.Rotation = GetRotation() - MathHelper.Pi;

            // The flag makes this branch run once. For example, a beam spawned at 10000 ms starts
            // 1000-long fades from the sprites' current colours on the first update after 11500
            // ms, and it dies when the main fade ends.
            if (GlobalState.Time.TotalGameTime.TotalMilliseconds - SpawnTime > 1500 && !_dyingOff)
            {
                _dyingOff = true;
                var mainInterpolator = InterpolateSpriteColor.Create(_beamMainSprite, _beamMainSprite.Color,
                                                                     Color.Transparent, 1000);
                mainInterpolator.Then(CallBack.Create(KillAndNotifyNucleus));
                ProcessManager.Attach(mainInterpolator);
                var baseInterpolater = InterpolateSpriteColor.Create(_beamBaseSprite, _beamBaseSprite.Color,
                                                                     Color.Transparent, 1000);
                ProcessManager.Attach(baseInterpolater);
            }
        }

        private void KillAndNotifyNucleus()
        {
            // Runs only when the main fade completes, so Dead is set after the beam has turned
            // transparent.
            Dead = true;
            Daddy.NumBeamsActive -= 1;
            Daddy.RemoveTarget(Target);
        }

        public override void Draw()
        {
            Engine.Instance.AddSpriteToScene(Position, _beamMainSprite);
            Engine.Instance.AddSpriteToScene(Position, _beamMainSprite);
            Engine.Instance.AddSpriteToScene(Position, _beamBaseSprite);
            Engine.Instance.AddSpriteToScene(Position, _beamBaseSprite);
        }
    }
}
