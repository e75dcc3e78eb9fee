/*
 * Moves a camera from where it is when the process starts to a target position over a duration,
 * easing with smooth-step interpolation. The process ends itself once the elapsed fraction reaches
 * one.
 */
using Microsoft.Xna.Framework;
using PelraFen;
using PelraFen.Processes;

namespace Nucleus.Processes
{
    public class PanCameraProcess:ProcessBase<PanCameraProcess>
    {
        private Camera2D _camera;
        private Vector2 _panTarget;
        private Vector2 _initialPosition;
        private double _duration;

        public static PanCameraProcess Create(Camera2D camera, Vector2 panTarget, double duration)
        {
            // The instance comes from New, and Create only fills in the camera, target and
            // duration.
            var process = New();
            process._camera = camera;
            process._panTarget = panTarget;
            process._duration = duration;

            return process;
        }

        public override void Initialize(int time)
        {
            base.Initialize(time);
            // The start point is captured here rather than in Create, so the pan begins from the
            // camera's position when the process starts.
            _initialPosition = _camera.Position;
        }

        public override void Update(int time)
        {
            // Fraction of the duration elapsed. With StartTime 1000, duration 500 and time 1250 it
            // is 0.5, which puts the camera at the midpoint.
            var percentComplete = (time - StartTime) / _duration;
            Vector2 position;
            Vector2.SmoothStep(ref _initialPosition, ref _panTarget, (float) percentComplete, out position);
            _camera.Position = position;

            if (percentComplete >= 1.0)
            {
                Alive = false;
            }
        }
    }
}
