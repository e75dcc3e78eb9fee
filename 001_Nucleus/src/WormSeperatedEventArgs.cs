/*
 * Event arguments carrying the WormBacteria involved in a worm separation.
 */
using System;
using Nucleus.Entities;

namespace Nucleus
{
    public class WormSeperatedEventArgs : EventArgs
    {
        public WormSeperatedEventArgs(WormBacteria wormBacteria)
        {
            WormBacteria = wormBacteria;
        }

        public WormBacteria WormBacteria { get; set; }
    }
}
