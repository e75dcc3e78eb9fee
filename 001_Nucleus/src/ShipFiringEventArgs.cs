/*
 * Event data for a ship firing: an angle, a length and the projectiles fired.
 */
using System;
using Nucleus.Entities;

namespace Nucleus
{
    public class ShipFiringEventArgs : EventArgs
    {
        public float Angle { get; set; }

        public float Length { get; set; }

        public Projectile[] Projectiles { get; set; }
    }
}
