using PelraFen;
using PelraFen.Entities;
using PelraFen.Sprites;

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
