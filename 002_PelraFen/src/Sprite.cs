/*
 * Pooled 2D sprite with a size, origin, colour, material and optional sprite-sheet animation.
 * Instances come only from New, which draws from a shared static pool, and return through Release.
 * UpdateAnimation advances the frame on a timer and writes that frame's source rectangle to
 * TexCoords. RescaleOrigin maps OriginalOrigin, given in display-size units, into frame-pixel
 * units; ChangeTexture reruns it. Clone copies the visible state and either shares or copies the
 * material.
 */
using System;
using System.Linq;
using PelraFen.Effects;
using PelraFen.Renderer;
using PelraFen.Resources;
using Microsoft.Xna.Framework;

namespace PelraFen
{
    public class Sprite
    {
        private static readonly Pool<Sprite> Pool = new Pool<Sprite>(() => new Sprite());     

        /// <summary>
        /// Size as last set through Width or Height; Scale always starts from these, so scaling
        /// doesn't compound.
        /// </summary>
        private int _originalWidth;
        private int _originalHeight;
        private int _width;
        private int _height;
        private AnimationState _animation;

        public int TextureWidth { get; set; }
        public int TextureHeight { get; set; }

        public UInt32 Depth { get; set; }

        public Vector2 Origin { get; set; }
        public Vector2 OriginalOrigin { get; set; }
        public float Rotation { get; set; }

        public Material Material { get; set; }

        public int Width
        {
            get
            {
                return _width;
            }
            set
            {
                _width = value;
                _originalWidth = value;
            }
        }

        public int Height
        {
            get
            {
                return _height;
            }
            set
            {
                _height = value;
                _originalHeight = value;
            }
        }

        public Color Color { get; set; }

        public AnimationState Animation
        {
            get
            {
                return _animation;
            }
            set
            {
                _animation = value;
            }
        }

        //Horrible mutable crap
        public Rectangle? TexCoords;

        private Sprite() //to prevent instantiation outside the class
        {
        }

        public static Sprite New()
        {
            return Pool.New();
        }
        
        public void Release()
        {
            Pool.Release(this);
        }

        /// <summary>
        /// Scale works from the last set size and truncates: Width 64 then Scale(0.5) gives 32, and
        /// a later Scale(2) gives 128, not 64; 33*0.5 truncates to 16.
        /// </summary>
        public void Scale(float scale)
        {
            _width = (int)(_originalWidth * scale);
            _height = (int)(_originalHeight * scale);
        }

        /// <summary>
        /// Material must already be set, and a material shared through Clone(false) changes for
        /// every sprite that holds it.
        /// </summary>
        public void ChangeTexture(int textureHandle)
        {
            Material.TextureHandle = textureHandle;
            
            RescaleOrigin();
        }

        /// <summary>
        /// time must use the same units as LastFrameChangeTime and FrameRate, and a step happens
        /// only once more than FrameRate has passed since the last change. With Reverse and four
        /// frames, the sequence runs from frame 3 to 2, 1, 0, 1, 2.
        /// </summary>
        public void UpdateAnimation(int time)
        {
            if(_animation == null)
                return;           

            if (_animation.AutoPlay && time - _animation.LastFrameChangeTime > _animation.FrameRate)
            {
                _animation.LastFrameChangeTime = time;

                if (_animation.CurrentFrame == _animation.NumFrames - 1)
                {
                    switch (_animation.RepeatBehaviour)
                    {
                        case AnimationRepeatBehaviour.Reverse:
                            _animation.AnimationDirection = -1;
                            break;
                        case AnimationRepeatBehaviour.Repeat:
                            _animation.CurrentFrame = -1; // the step below brings it to frame 0
                            break;
                        case AnimationRepeatBehaviour.Stop:
                            _animation.AutoPlay = false;
                            break;
                    }
                }
                else if (_animation.CurrentFrame == 0 && 
                    _animation.RepeatBehaviour == AnimationRepeatBehaviour.Reverse)
                {
                    _animation.AnimationDirection = 1;
                }

                // Stop has just cleared AutoPlay, so the sprite stays on the last frame.
                if (_animation.AutoPlay)
                    _animation.CurrentFrame += _animation.AnimationDirection;
            }

            // Row-major grid lookup, recomputed on every call. With FramesAcross 4, frame 6, 32x32
            // frames and padding 2, the frame sits in row 1, column 2, so srcX = 34*2 = 68 and
            // srcY = 32.
            int srcY = _animation.FrameHeight * (_animation.CurrentFrame / _animation.FramesAcross);
            int srcX = (_animation.FrameWidth + _animation.FramePadding) * (_animation.CurrentFrame % _animation.FramesAcross);

            TexCoords = new Rectangle(srcX, srcY, _animation.FrameWidth, _animation.FrameHeight);
        }

        /// <summary>
        /// Frame size comes from the animation frame if there is one, else TexCoords, else the
        /// whole texture. Origin = OriginalOrigin * frame size / display size; e.g. a 64-pixel-wide
        /// frame drawn at Width 32 turns OriginalOrigin.X 16 into Origin.X 32.
        /// </summary>
        internal void RescaleOrigin()
        {
            Rectangle frameSize;
            Vector2 textureSize;
            float originRescaleX;
            float originRescaleY;

            if (Animation == null)
            {
                textureSize = Engine.Instance.GetTextureDimensions(Material.TextureHandle);
                frameSize = TexCoords ?? new Rectangle(0, 0, (int) textureSize.X, (int) textureSize.Y);
            }
            else
            {
                frameSize = new Rectangle(0, 0, Animation.FrameWidth, Animation.FrameHeight);
            }

            TextureWidth  = frameSize.Width;
            TextureHeight = frameSize.Height;

            originRescaleX = (float)frameSize.Width/(float)Width;
            originRescaleY = (float)frameSize.Height/(float)Height;

             Origin = new Vector2(OriginalOrigin.X*(originRescaleX), OriginalOrigin.Y*(originRescaleY));
        }

        public Sprite Clone()
        {
            return Clone(false);
        }

        /// <summary>
        /// Width and Height go through their setters, so the clone's original size is this sprite's
        /// current, possibly scaled, size.
        /// </summary>
        public Sprite Clone(bool cloneMaterial)
        {
            Sprite clone = Sprite.New();

            clone.Origin = Origin;
            clone.OriginalOrigin = OriginalOrigin;
            clone.Rotation = Rotation;

            if (cloneMaterial)
            {
                clone.Material = Material.Clone();
            }
            else
            {
                clone.Material = Material;
            }

            clone.Width = Width;
            clone.Height = Height;
            clone.Color = Color;
            clone.TextureHeight = TextureHeight;
            clone.TextureWidth = TextureWidth;
            clone.TexCoords = TexCoords;

            CloneAnimationState(clone);

            return clone;
        }

        /// <summary>
        /// The clone gets its own AnimationState built from this one, or null, so a reused pooled
        /// sprite doesn't keep an earlier animation.
        /// </summary>
        protected void CloneAnimationState(Sprite sprite)
        {
            if (Animation != null)
            {
                sprite.Animation = new AnimationState(Animation);
            }
            else
            {
                sprite.Animation = null;
            }
        }
    }
}
