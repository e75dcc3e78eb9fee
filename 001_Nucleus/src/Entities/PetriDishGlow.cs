/*
 * An entity that only loads the petri dish glow sprite and otherwise keeps the base entity
 * behaviour.
 */
using PelraFen;
using PelraFen.Entities;

namespace Nucleus.Entities
{
    public class PetriDishGlow : Entity<PetriDishGlow>
    {
        public PetriDishGlow()
        {
            Sprite = Engine.Instance.LoadContent<Sprite>("sprites/petriDishGlow");
        }
    }
}
