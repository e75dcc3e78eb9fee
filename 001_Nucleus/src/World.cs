/*
 * Part of World holding the circular play area (centre and radius) and its collision grid.
 */
using PelraFen.Collision;
using Microsoft.Xna.Framework;

namespace Nucleus
{
    public partial class World
    {
        
        public float WorldRadius { get; set; }

        public Vector2 WorldCenter { get; set; }

        public CollisionGrid CollisionGrid { get; set; }
    }
}
