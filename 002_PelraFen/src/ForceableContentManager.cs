/*
 * Extends ContentManager so a caller can choose, on each load, between the usual cached Load and a
 * fresh read of the asset.
 */
using System;
using Microsoft.Xna.Framework.Content;

namespace PelraFen
{
    public class ForceableContentManager : ContentManager
    {
        public ForceableContentManager(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        public ForceableContentManager(IServiceProvider serviceProvider, string rootDirectory) : base(
            serviceProvider, rootDirectory)
        {
        }

        public override T Load<T>(string assetName)
        {
            return Load<T>(assetName, false);
        }

        /// <summary>
        /// This allows us to load, unload, reload for full flexible content management.
        /// </summary>
        public T Load<T>(string assetName, bool loadNew)
        {
            // ReadAsset skips the base cache, so each call with true reads the asset again, and
            // the result is not stored for later cached loads of the same name.
            return loadNew ? ReadAsset<T>(assetName, null) : base.Load<T>(assetName);
        }
    }
}
