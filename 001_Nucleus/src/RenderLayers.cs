/*
 * Groups the entities to draw into six named lists, each created empty so callers such as particle
 * entities can add themselves at once.
 */
using System.Collections.Generic;
using PelraFen.Entities;

namespace Nucleus
{
    public class RenderLayers
    {
        public RenderLayers()
        {
            EntityLayer = new List<IEntity>();
            LightLayer = new List<IEntity>();
            NonPostProcessedLightLayer = new List<IEntity>();
            RippleLayer = new List<IEntity>();
            UiLayer = new List<IEntity>();
            EmergingEntityLayer = new List<IEntity>();
        }

        /// <summary>
        /// Public setters let a whole layer be swapped for another list.
        /// </summary>
        public List<IEntity> EntityLayer { get; set; }

        public List<IEntity> EmergingEntityLayer { get; set; }

        public List<IEntity> LightLayer { get; set; }

        public List<IEntity> NonPostProcessedLightLayer { get; set; }

        public List<IEntity> RippleLayer { get; set; }

        public List<IEntity> UiLayer { get; set; }
    }
}
