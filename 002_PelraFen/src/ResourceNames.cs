/*
 * Groups the string keys that name game resources; they are mutable instance fields, so reading
 * them needs an instance.
 */
namespace PelraFen
{
    public class ResourceNames
    {
        public string Player = "Player";
        public string Bullet = "Bullet";
        public string AlienPrimitive = "Alien";
        public string PowerUp = "PowerUp";
        public string ExplosionParticleSystem = "ExplosionParticleSystem";
        public string SlowTime = "SlowTime";
    }
}
