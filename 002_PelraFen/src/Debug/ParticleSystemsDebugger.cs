/*
 * Draws a debug picture of particle ring buffers. Callers record each system's four boundary
 * indices with AddSystem, Draw stacks one horizontal bar per system down the screen, and Reset
 * clears the list. Each bar is split into active (green), new (blue), free (white) and retired
 * (gray) segments, each running from its own start index to the next segment's start.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using PelraFen.Renderer;

namespace PelraFen.Debug {
    /// <summary>
    /// One snapshot of a system's four segment start indices and its capacity, copied in by
    /// AddSystem.
    /// </summary>
    internal class ParticleSystemDebuggerInfo {

        public string Name { get; set; }
        public int FirstActiveParticle { get; set; }
        public int FirstNewParticle { get; set; }
        public int FirstFreeParticle { get; set; }
        public int FirstRetiredParticle { get; set; }
        public int MaxParticles { get; set; }
    }

    public static class ParticleSystemsDebugger {
        private static int DefaultGraphHeight = 100;
        private static int MinPaddingBetweenGraphs = 7;
        /// <summary>
        /// Entries accumulate until Reset, so Draw shows every system added since then, duplicates
        /// included.
        /// </summary>
        private static List<ParticleSystemDebuggerInfo> _particleSystems = new List<ParticleSystemDebuggerInfo>();

        public static void Reset() {
            _particleSystems.Clear();
        }

        public static void AddSystem(string name, int firstActiveParticleIndex, int firstNewParticle, int firstFreeParticleIndex, int firstRetiredParticle, int maxParticles) {
            _particleSystems.Add(new ParticleSystemDebuggerInfo() {
                Name = name,
                FirstActiveParticle = firstActiveParticleIndex,
                FirstNewParticle = firstNewParticle,
                FirstFreeParticle = firstFreeParticleIndex,
                FirstRetiredParticle = firstRetiredParticle,
                MaxParticles = maxParticles
            });
        }

        public static void Draw() {
            var maxScreenWidth = Engine.Instance.GetScreenWidth() - 20;
            var graphHeight = DefaultGraphHeight;
            // When 100-pixel bars with 7-pixel padding don't fit, the height is shared: 8 systems
            // on a 720-pixel screen need 856 pixels, so each bar gets (720 - 56) / 8 = 83. With no
            // systems the check is false and nothing is divided.
            if (_particleSystems.Count * (graphHeight + MinPaddingBetweenGraphs) > Engine.Instance.GetScreenHeight()) {
                // must calculate height of graphs to make them all fit on screen
                graphHeight = (Engine.Instance.GetScreenHeight() - _particleSystems.Count * MinPaddingBetweenGraphs)/_particleSystems.Count;
            }

            var currentTop = MinPaddingBetweenGraphs;
            
            foreach (var particleSystem in _particleSystems) {
                var name = string.IsNullOrEmpty(particleSystem.Name) ? "[No Name]" : particleSystem.Name;
                var nameSize = DebugRenderer.Current.MeasureText(name);
                // The name is centered horizontally, 10 pixels below the top of its bar.
                DebugRenderer.Current.AddText(name, new Vector2(Engine.Instance.GetScreenWidth() / 2 - nameSize.X/2f, currentTop + 10));

                // Draw active particles
                var barLeft = ((float)particleSystem.FirstActiveParticle) / (float)particleSystem.MaxParticles * maxScreenWidth + 10;
                var barRight = ((float)particleSystem.FirstNewParticle) / (float)particleSystem.MaxParticles * maxScreenWidth + 10;
                // An index maps to index / MaxParticles * (width - 20) + 10; e.g. index 250 of
                // 1000 on a 1280-pixel screen gives 325. A start past the end means the segment
                // wraps around the ring, so it is drawn as two rectangles: start to the right
                // edge, and left edge to the end.
                if (particleSystem.FirstActiveParticle > particleSystem.FirstNewParticle) {
                    DebugRenderer.Current.AddFilledRect(new Vector2(barLeft, currentTop), new Vector2(maxScreenWidth + 10, currentTop + graphHeight), Color.FromNonPremultiplied(0, 255, 0, 128));
                    DebugRenderer.Current.AddFilledRect(new Vector2(10, currentTop), new Vector2(barRight, currentTop + graphHeight), Color.FromNonPremultiplied(0, 255, 0, 128));
                } else {
                    // Equal start and end give a zero-width rectangle.
                    DebugRenderer.Current.AddFilledRect(new Vector2(barLeft, currentTop), new Vector2(barRight, currentTop + graphHeight), Color.FromNonPremultiplied(0, 255, 0, 128));
                }

                // Draw new particles
                barLeft = ((float)particleSystem.FirstNewParticle) / (float)particleSystem.MaxParticles * maxScreenWidth + 10;
                barRight = ((float)particleSystem.FirstFreeParticle) / (float)particleSystem.MaxParticles * maxScreenWidth + 10;
                // Same wrap rule for new particles, from FirstNewParticle to FirstFreeParticle.
                if (particleSystem.FirstNewParticle > particleSystem.FirstFreeParticle) {
                    DebugRenderer.Current.AddFilledRect(new Vector2(barLeft, currentTop), new Vector2(maxScreenWidth + 10, currentTop + graphHeight), Color.FromNonPremultiplied(0, 0, 255, 128));
                    DebugRenderer.Current.AddFilledRect(new Vector2(10, currentTop), new Vector2(barRight, currentTop + graphHeight), Color.FromNonPremultiplied(0, 0, 255, 128));
                } else {
                    DebugRenderer.Current.AddFilledRect(new Vector2(barLeft, currentTop), new Vector2(barRight, currentTop + graphHeight), Color.FromNonPremultiplied(0, 0, 255, 128));
                }

                // Draw free particles
                barLeft = ((float)particleSystem.FirstFreeParticle) / (float)particleSystem.MaxParticles * maxScreenWidth + 10;
                barRight = ((float)particleSystem.FirstRetiredParticle) / (float)particleSystem.MaxParticles * maxScreenWidth + 10;
                // Free particles run from FirstFreeParticle to FirstRetiredParticle.
                if (particleSystem.FirstFreeParticle > particleSystem.FirstRetiredParticle) {
                    DebugRenderer.Current.AddFilledRect(new Vector2(barLeft, currentTop), new Vector2(maxScreenWidth + 10, currentTop + graphHeight), Color.FromNonPremultiplied(255, 255, 255, 128));
                    DebugRenderer.Current.AddFilledRect(new Vector2(10, currentTop), new Vector2(barRight, currentTop + graphHeight), Color.FromNonPremultiplied(255, 255, 255, 128));
                } else {
                    DebugRenderer.Current.AddFilledRect(new Vector2(barLeft, currentTop), new Vector2(barRight, currentTop + graphHeight), Color.FromNonPremultiplied(255, 255, 255, 128));
                }

                // Draw retired particles
                barLeft = ((float)particleSystem.FirstRetiredParticle) / (float)particleSystem.MaxParticles * maxScreenWidth + 10;
                barRight = ((float)particleSystem.FirstActiveParticle) / (float)particleSystem.MaxParticles * maxScreenWidth + 10;
                // Retired particles run from FirstRetiredParticle back to FirstActiveParticle,
                // closing the ring, so the four segments span the whole bar when the indices keep
                // ring order.
                if (particleSystem.FirstRetiredParticle > particleSystem.FirstActiveParticle) {
                    DebugRenderer.Current.AddFilledRect(new Vector2(barLeft, currentTop), new Vector2(maxScreenWidth + 10, currentTop + graphHeight), Color.FromNonPremultiplied(128, 128, 128, 128));
                    DebugRenderer.Current.AddFilledRect(new Vector2(10, currentTop), new Vector2(barRight, currentTop + graphHeight), Color.FromNonPremultiplied(128, 128, 128, 128));
                } else {
                    DebugRenderer.Current.AddFilledRect(new Vector2(barLeft, currentTop), new Vector2(barRight, currentTop + graphHeight), Color.FromNonPremultiplied(128, 128, 128, 128));
                }

                // Bars stack downward, each graphHeight tall with the padding between.
                currentTop += graphHeight + MinPaddingBetweenGraphs;
            }
        }
    }
}
