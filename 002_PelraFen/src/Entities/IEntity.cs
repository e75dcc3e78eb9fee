/*
 * Contract for a game entity: an id and dead flag, collision settings with a CollisionFilter and
 * contact damage, transform and sprite data for drawing, size and spawn time, and lifecycle calls
 * from Spawn through Update and Draw to Kill, Deactivate and Release, plus ApplyForce for physics.
 */
using PelraFen.Renderer;
using Microsoft.Xna.Framework;
using PelraFen.Physics;
using PelraFen.Collision;

namespace PelraFen.Entities
{
    public interface IEntity 
    {
        uint Id { get; set; }
        bool Dead { get; set; }      

        CollisionFilter CollisionFilter { get;set; }
        int ContactDamage { get; set; }
        bool Collidable { get; set; }        

        Vector2 Position { get; set; }
        Vector2 Direction { get; set; }
        Sprite Sprite { get; set; }
        float Scale { get; set; }
        float Rotation { get; set; }
        float Velocity { get; set; }
        bool CastsShadows { get; set; }
        int Width { get; set; }
        int Height { get; set; }
        double SpawnTime { get; set; }

        void Spawn();
        void Update();
        void Draw();
        void DrawMask();
        void Release();
        void Deactivate();
        void ChangeState();
        void ApplyForce(Force force);
        void Kill();
    }
}
