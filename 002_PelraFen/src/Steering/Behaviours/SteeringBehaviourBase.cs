/*
 * Gives each concrete steering behaviour type T its own object pool, so behaviours are taken with
 * T.New() and handed back with Release() instead of being allocated on each use. Pool is a static
 * field of a generic class, so every closed type such as SeekPositionBehaviour or
 * FlockingBehaviour has a separate pool. Instances are built by Activator.CreateInstance on T,
 * which the new() constraint makes possible. Subclasses supply CalculateSteeringForce and
 * DebugDraw, and IsEnabled tells a caller whether to skip the behaviour.
 */
using System;
using System.Linq;
using PelraFen.Renderer;
using PelraFen.Resources;
using Microsoft.Xna.Framework;

namespace PelraFen.Steering.Behaviours
{
    /// <summary>
    /// The base class for all other steering behaviours
    /// </summary>
    public abstract class SteeringBehaviourBase<T> : ISteeringBehaviour where T : SteeringBehaviourBase<T>, new()
    {
        /// <summary>
        /// A public initialiser to take from the object pool
        /// </summary>
        /// <returns>A fresh behaviour</returns>
        public static T New()
        {
            // The pool stores instances under the base type, so the result is cast back to T.
            return (T)Pool.New();
        }

        private bool _isEnabled = true;

        /// <summary>
        /// Determined if the behaviour can be called via the manager or if it should be skipped
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; }
        }

        private static readonly Pool<SteeringBehaviourBase<T>> Pool = new Pool<SteeringBehaviourBase<T>>(delegate { return (SteeringBehaviourBase<T>)Activator.CreateInstance(typeof(T)); });

        /// <summary>
        /// The default constructor
        /// </summary>
        protected SteeringBehaviourBase()
        {
        }

        /// <summary>
        /// A method for calculating the steering force specific each different steering behaviour
        /// </summary>
        /// <param name="vehicle">The drone context in which the steering is to be calculated</param>
        /// <returns>A steering force</returns>
        public abstract Vector2 CalculateSteeringForce(SimpleVehicle vehicle);

        /// <summary>
        /// A method for drawing the relative information of a steering behaviour for debugging purposes
        /// </summary>
        /// <param name="renderer">The debug renderer</param>
        public abstract void DebugDraw(DebugRenderer renderer);

        /// <summary>
        /// Returns this instance of a steering behaviour to the object pool
        /// </summary>
        public void Release()
        {
            // Neither Release nor New resets any field here, and the pool may hand this object out
            // again, so a caller should drop its reference after releasing it.
            Pool.Release(this);
        }
    }
}
