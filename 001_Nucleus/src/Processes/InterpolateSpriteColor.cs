/*
 * A process that tints a sprite from one colour to another along an ease-in curve, ending itself
 * once the sprite reaches the target colour.
 */
using System;
using PelraFen.Processes;

namespace Nucleus.Processes
{
    public class InterpolateSpriteColor : ProcessBase<InterpolateSpriteColor>
    {
        private PelraFen.Sprite _sprite;
        private Microsoft.Xna.Framework.Color _from;
        private Microsoft.Xna.Framework.Color _to;
        private int _duration;

        public Microsoft.Xna.Framework.Color From
        {
            get { return _from; }
            set { _from = value; }
        }

        public Microsoft.Xna.Framework.Color To
        {
            get { return _to; }
            set { _to = value; }
        }

        public static InterpolateSpriteColor Create(PelraFen.Sprite sprite, Microsoft.Xna.Framework.Color from, Microsoft.Xna.Framework.Color to, int duration)
        {
            var process = New();
            process._sprite = sprite;
            process._from = from;
            process.To = to;
            process._duration = duration;
            return process;
        }

        public override void Update(int time)
        {
            // The blend factor is the squared elapsed fraction; halfway through the duration it is
            // 0.25. Colours are compared after rounding to bytes, so Alive can clear slightly
            // before the full duration.
            _sprite.Color = Microsoft.Xna.Framework.Color.Lerp(From, _to, (float)Math.Pow(((float)(time - StartTime)) / _duration, 2));
            if (_sprite.Color == _to)
            {
                Alive = false;
            }
        }
    }
}
