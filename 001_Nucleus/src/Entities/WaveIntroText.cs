/*
 * A screen-centred text that zooms in from scale 10 to 1 while fading in, then grows to 1.5 while
 * fading out. It marks itself dead once more than 2 seconds have passed in the current state.
 * Spawn resets scale, alpha and state so a reused instance replays from the start, adds it to the
 * UI layer, and Deactivate removes it from that layer.
 */
using PelraFen;
using PelraFen.Entities;
using PelraFen.Utility;
using Microsoft.Xna.Framework;

namespace Nucleus.Entities
{
    public enum WaveIntroTextState
    {
        ZoomingIn,
        ZoomingOut
    }

    public class WaveIntroText : Entity<WaveIntroText>
    {
        byte _alpha;

        Sprite[] _sprites;

        WaveIntroTextState _state;

        int _stateEnterTime;

        public WaveIntroText()
        {
            Position = new Vector2(Engine.Instance.GetScreenWidth() / 2, Engine.Instance.GetScreenHeight() / 2);
            _state   = WaveIntroTextState.ZoomingIn;

            Scale  = 10f;
            _alpha = 0;
        }

        public override void Spawn()
        {
            base.Spawn();
            // The state timer starts from the spawn time, truncated to whole milliseconds.
            _stateEnterTime = (int) SpawnTime;
            Scale           = 10f;
            _alpha          = 0;
            _state          = WaveIntroTextState.ZoomingIn;
            GameState.Instance.RenderLayers.UiLayer.Add(this);
        }

        public override void Deactivate()
        {
            base.Deactivate();
            GameState.Instance.RenderLayers.UiLayer.Remove(this);
        }

        public override void Update()
        {
            base.Update();

            double elapsedStateTime = GlobalState.Time.TotalGameTime.TotalMilliseconds - _stateEnterTime;

            switch(_state)
            {
                case WaveIntroTextState.ZoomingIn:
                {
                    // Eases the scale from 10 down to 1 over 1000 ms with a quintic ease-out, so
                    // most of the shrink happens early.
                    Scale = Easing.Ease(EasingType.QuintOut, (int) elapsedStateTime, 10f, 1f, 1000);

                    // SmoothStep clamps its amount, so alpha reaches 255 at 1 s; at 500 ms it is
                    // 127.5, which the cast truncates to 127.
                    _alpha = (byte) MathHelper.SmoothStep(0f, 255, (float) (elapsedStateTime / 1000));

                    // The switch to zooming out waits for the eased scale to reach 1, then clamps
                    // it and restarts the state timer.
                    if(Scale <= 1f)
                    {
                        Scale            = 1f;
                        _state          = WaveIntroTextState.ZoomingOut;
                        _stateEnterTime = (int) GlobalState.Time.TotalGameTime.TotalMilliseconds;
                    }
                    break;
                }
                case WaveIntroTextState.ZoomingOut:
                {
                    Scale  = MathHelper.SmoothStep(1f, 1.5f, (float) (elapsedStateTime / 1000));
                    // The fade-out finishes 1 s into zooming out, so the text stays invisible
                    // until the 2 s removal.
                    _alpha = (byte) MathHelper.SmoothStep(255f, 0f, (float) (elapsedStateTime / 1000));
                    break;
                }
            }

            // All four channels equal the alpha, which gives premultiplied white at that opacity.
            Sprite.Color = new Color(_alpha, _alpha, _alpha, _alpha);

            // The check applies in either state and is measured from the current state's start.
            if(elapsedStateTime > 2000)
            {
                Dead = true;
            }
        }

        public override void Draw()
        {
            Engine.Instance.AddSpriteToScene(Position, Sprite);
        }
    }
}
