/*
 * One-shot process that, on its first Update, builds an entity with the supplied factory, moves it
 * to the stored position, raises a spawn event and ends itself by setting Alive to false.
 */
using System;
using PelraFen;
using PelraFen.Entities;
using PelraFen.Events;
using PelraFen.Processes;
using Microsoft.Xna.Framework;
using Nucleus.Events;

namespace Nucleus.Processes
{
    public class SpawnEntity : ProcessBase<SpawnEntity>
    {
        private Func<IEntity> _spawnFunc;
        private Vector2 _position;

        /// <summary>
        /// Takes an instance from New() and fills it; the 'new' modifier hides the base Create.
        /// </summary>
        public static new SpawnEntity Create(Func<IEntity> spawnFunc, Vector2 position)
        {
            var process = New();
            process._spawnFunc = spawnFunc;
            process._position = position;

            return process;
        }

        public override void Update(int time)
        {
            var spawnEvent = SpawnEntityEvent.New();
            var entity = _spawnFunc();
            entity.Position = _position;
            spawnEvent.Entity = entity;
            EventManager.RaiseEvent(spawnEvent);

            Alive = false;
        }
    }
}
