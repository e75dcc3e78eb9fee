/*
 * Declares a payload-free menu back event and a bacteria-killed event that carries an entity.
 */
using PelraFen.Entities;
using PelraFen.Events;

namespace Nucleus.Events
{
    public class MenuBackEvent:EventBase<MenuBackEvent>
    {
        
    }

    public class BacteriaKilledEvent:EventBase<BacteriaKilledEvent>
    {
        public IEntity Entity { get; set; }
    }
}
