/*
 * Maps each BacteriaTypes value to a new entity by calling the static New method on Entity<T> for
 * the matching class. Any type without a case throws ArgumentException.
 */
using System;
using PelraFen.Entities;

namespace Nucleus.Entities
{
    public static class EntityFactory
    {
        public static IEntity CreateEntity(BacteriaTypes bacteriaType)
        {
            switch (bacteriaType)
            {
                case BacteriaTypes.BloodCell:
                    return Entity<BloodCell>.New();
                case BacteriaTypes.Jellyfish:
                    return Entity<Jellyfish>.New();
                case BacteriaTypes.Hepatitis:
                    return Entity<Hepatitis>.New();
                case BacteriaTypes.ShieldedHepatitis:
                    // Shielded hepatitis has no class of its own: it is an ordinary Hepatitis
                    // entity with Shielded set before it is returned.
                    var shieldedHepatitis = Entity<Hepatitis>.New();
                    shieldedHepatitis.Shielded = true;
                    return shieldedHepatitis;
                case BacteriaTypes.Mollusk:
                    return Entity<Mollusk>.New();
                case BacteriaTypes.ArmouredCarrier:
                    return Entity<ArmouredCarrier>.New();
                case BacteriaTypes.StarDude:
                    return Entity<StarDude>.New();
                case BacteriaTypes.TheBlob:
                    return Entity<TheBlob>.New();
                case BacteriaTypes.LightningBitch:
                    return Entity<LightningBitch>.New();
                case BacteriaTypes.SpikeyBeamBall:
                    return Entity<SpikeyBeamBall>.New();
                case BacteriaTypes.CaptureBoss:
                    // The capture boss type yields its manager entity, not a single bacterium
                    // class.
                    return Entity<CaptureBossManager>.New();
                case BacteriaTypes.Tutorial:
                    return Entity<Tutorial.Tutorial>.New();
                default:
                    throw new ArgumentException("Don't know how to create a " + bacteriaType + " entity.");
            }
        }
    }
}
