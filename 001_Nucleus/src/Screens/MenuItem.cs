/*
 * A menu entry that animates its scale to 1.3 when highlighted and back to 1.0 otherwise, holding
 * an action for callers to run. Each item keeps two reusable scale processes. ScaleUp and
 * ScaleDown cancel whichever is running, reset the chosen one to start from the current scale, and
 * attach it again. Rapid toggling therefore continues from wherever the scale currently is.
 */
using System;
using PelraFen.Entities;
using PelraFen.Processes;
using Nucleus.Processes;

namespace Nucleus.Screens
{
    public class MenuItem : Entity<MenuItem>
    {
        private const int ScaleDuration = 500;

        private readonly ScaleEntity _scaleUpProcess;
        private readonly ScaleEntity _scaleDownProcess;

        public MenuItem()
        {
            _scaleUpProcess = ScaleEntity.Create(this, Scale, 1.3f, ScaleDuration);
            // Both processes keep this flag off because the item holds these same instances and
            // reattaches them on every highlight change.
            _scaleUpProcess.ReleaseOnRemoval = false;

            _scaleDownProcess = ScaleEntity.Create(this, Scale, 1.0f, ScaleDuration);
            _scaleDownProcess.ReleaseOnRemoval = false;    
        }

        public Action SelectedAction { get; set; }

        public void ScaleUp()
        {
            CancelAnyActiveScaling();
            _scaleUpProcess.Reset();
            _scaleUpProcess.InitialScale = Scale;
            ProcessManager.Attach(_scaleUpProcess);
        }

        public void ScaleDown()
        {
            CancelAnyActiveScaling();
            _scaleDownProcess.Reset();
            _scaleDownProcess.InitialScale = Scale;
            ProcessManager.Attach(_scaleDownProcess);
        }

        private void CancelAnyActiveScaling()
        {
            if (_scaleDownProcess != null && _scaleDownProcess.Alive)
            {
                _scaleDownProcess.Cancel();
            }
            if (_scaleUpProcess != null && _scaleUpProcess.Alive)
            {
                _scaleUpProcess.Cancel();
            }
        }
    }
}
