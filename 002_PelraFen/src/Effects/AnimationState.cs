/*
 * Holds the sheet layout and playback state of a sprite animation: frame size, padding, frames per
 * row, frame count and rate, together with the current frame, the time it last changed, the
 * direction and the repeat behaviour.
 */
namespace PelraFen.Effects
{
    public class AnimationState
    {
        public AnimationState()
        {
            // A new animation starts with a direction of 1; the copy constructor takes the
            // direction from its source instead.
            AnimationDirection = 1;
        }

        /// <summary>
        /// This copies the layout, rate, autoplay, direction and repeat settings but resets
        /// CurrentFrame and LastFrameChangeTime, so the copy starts from the first frame even when
        /// the source is partway through playing.
        /// </summary>
        public AnimationState(AnimationState animation)
        {
            NumFrames = animation.NumFrames;
            FrameWidth = animation.FrameWidth;
            FrameHeight = animation.FrameHeight;
            FrameRate = animation.FrameRate;
            FramesAcross = animation.FramesAcross;
            FramePadding = animation.FramePadding;
            AutoPlay = animation.AutoPlay;
            AnimationDirection = animation.AnimationDirection;
            LastFrameChangeTime = 0f;
            CurrentFrame = 0;
            RepeatBehaviour = animation.RepeatBehaviour;
        }

        public int NumFrames { get; set; }
        public int FrameWidth { get; set; }
        public int FrameHeight { get; set; }
        public float FrameRate { get; set; }
        public float LastFrameChangeTime { get; set; }
        public int CurrentFrame { get; set; }
        public int AnimationDirection { get; set; }
        public bool AutoPlay { get; set; }
        public int FramePadding { get; set; }
        public int FramesAcross { get; set; }
        public AnimationRepeatBehaviour RepeatBehaviour { get; set; }
    }
}
