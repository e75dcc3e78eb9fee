/*
 * Runs steering updates for pooled components on one background thread, kept in lockstep with the
 * caller by two auto-reset events. Update wakes the worker to update every registered component
 * once. Synchronize blocks until that pass ends, then calls each component's Synchronize and drops
 * or pools the ones that were flagged. Removal happens through flags, so components leave the list
 * only inside Synchronize, after the worker is done with the pass. Each Update must be followed by
 * a Synchronize; a Synchronize without a matching Update waits indefinitely, except for the first
 * one.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework;
using PelraFen.Debug;
using PelraFen.Entities;
using PelraFen.Physics;
using PelraFen.Renderer;
using PelraFen.Resources;
using PelraFen.Utility;

namespace PelraFen.Steering
{
    public class SteeringManager : IDisposable
    {
        /// <summary>
        /// The pool is static, so components are recycled across every manager instance.
        /// </summary>
        private static readonly Pool<SteeringComponent> Pool = new Pool<SteeringComponent>(() => { return new SteeringComponent(); });

        private readonly List<SteeringComponent> _steeringComponents = new List<SteeringComponent>();
        private readonly Thread _workerThread;
        private readonly AutoResetEvent _waitForStartOfProcessing;
        private readonly AutoResetEvent _waitForUpdateToFinish;
        private bool _running;

        public SteeringManager()
        {
            _running = true;
            _waitForStartOfProcessing = new AutoResetEvent(false);
            // This event starts signalled, so the first Synchronize returns without waiting for a
            // pass.
            _waitForUpdateToFinish = new AutoResetEvent(true);
            _workerThread = new Thread(UpdateComponents);
            // As a background thread, the worker does not keep the process alive if Shutdown is
            // never called.
            _workerThread.IsBackground = true;
            _workerThread.Start();
        }

        public SteeringComponent CreateAndRegisterComponent(IEntity entity, SimpleVehicle vehicle)
        {
            var component = CreateComponent(entity, vehicle);
            _steeringComponents.Add(component);
            return component;
        }

        public SteeringComponent CreateComponent(IEntity entity, SimpleVehicle vehicle)
        {
            var component = Pool.New();
            component.Entity = entity;
            component.Vehicle = vehicle;
            return component;
        }

        public void RegisterComponent(SteeringComponent component)
        {
            _steeringComponents.Add(component);
        }

        public void UnregisterComponent(SteeringComponent component)
        {
            // This only flags the component; it leaves the list during the next Synchronize.
            component.Remove = true;
        }

        public void ReleaseComponent(SteeringComponent component)
        {
            component.Remove = true;
            // The component is also queued back into the pool during Synchronize, so the caller
            // must not keep using it afterwards.
            component.ReleaseComponent = true;
        }

        public void Update()
        {
            _waitForStartOfProcessing.Set();
        }

        public void Synchronize()
        {
            // This waits for the pass started by the last Update; the event resets itself, so the
            // next call blocks again until another pass ends.
            _waitForUpdateToFinish.WaitOne();
            int lim = _steeringComponents.Count;
            // The loop walks backwards, so removing the current item does not shift the items
            // still to be visited.
            for (int i = lim - 1; i >= 0; i--)
            {
                var component = _steeringComponents[i];
                component.Synchronize();

                if (component.Remove)
                {
                    _steeringComponents.Remove(component);
                    // Clearing the flag lets the component be registered again later without being
                    // removed straight away.
                    component.Remove = false;
                }

                if (component.ReleaseComponent)
                {
                    // ReleaseComponent also set Remove, so a released component has already been
                    // taken out of the list just above. Clearing the flag lets it be used again.
                    component.ReleaseComponent = false;
                    Pool.Release(component);
                }
            }
        }

        public void Shutdown()
        {
            _running = false;
            // This wakes the worker so it sees _running is false and returns, instead of waiting
            // forever.
            _waitForStartOfProcessing.Set();
        }

        private void UpdateComponents()
        {
#if XBOX
            // Pins the worker to hardware thread 4 through the Xbox 360 threading API.
            Thread.CurrentThread.SetProcessorAffinity(4); // here, we're only using one of the CPUs.
#endif
            while (true)
            {
                _waitForStartOfProcessing.WaitOne();
                if (!_running)
                {
                    return;
                }

                int numComponents = _steeringComponents.Count;
                for (int i = 0; i < numComponents; i++)
                {
                    // Every component gets the same elapsed time, read from GlobalState.Time
                    // during the pass.
                    _steeringComponents[i].Update((float)GlobalState.Time.ElapsedGameTime.TotalSeconds);
                }

                // This releases the Synchronize that is waiting on the calling thread.
                _waitForUpdateToFinish.Set();
            }
        }

        public void DebugDraw(DebugRenderer renderer)
        {
            int numComponents = _steeringComponents.Count;
            for (int i = 0; i < numComponents; i++)
            {
                var behaviours = _steeringComponents[i].Vehicle.Behaviours;
                for (int j = 0; j < behaviours.Count; j++)
                {
                    behaviours[j].DebugDraw(renderer);
                }
            }
        }

        public void Dispose()
        {
            // Only the events are disposed here, so Shutdown should run first, or the worker may
            // be left waiting on a disposed event.
            _waitForUpdateToFinish.Dispose();
            _waitForStartOfProcessing.Dispose();
        }
    }
}
