/*
 * Holds a global name-to-entity table and an id counter shared by all entities; Entity lowercases
 * names before they reach it. Duplicate names throw on Register, missing names give null from
 * Find, and Reset clears the names but leaves the id counter running.
 */
#region Using Statements

using System.Collections.Generic;

#endregion

namespace PelraFen.Entities
{
    public static class EntityManager
    {
        #region Static Fields

        private static readonly Dictionary<string, IEntity> Entities = new Dictionary<string, IEntity>();

        private static uint _nextId;

        #endregion

        #region Public Methods

        public static uint GetNextId()
        {
            return _nextId++;
        }

        public static void Reset()
        {            
            Entities.Clear();
        }

        public static void Register(string name, IEntity entity)
        {
            Entities.Add(name, entity);
        }

        public static void Unregister(string name)
        {
            Entities.Remove(name);
        }

        public static IEntity Find(string name)
        {
            IEntity result;
            return Entities.TryGetValue(name, out result) ? result : null;
        }

        #endregion
    }
}
