/*
 * Holds a material together with the 2D placement it is drawn with: position, rotation and an
 * origin.
 */
using Microsoft.Xna.Framework;

namespace PelraFen.Renderer
{
    using Effects;

    public class Renderable
    {
        public Renderable(Material material)
        {
            Material = material;
        }

        public Material Material { get; set; }
        public Vector2 Position { get; set; }
        public float Rotation { get; set; }
        public Vector2 Origin { get; set; }
    }
}
