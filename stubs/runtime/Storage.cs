/*
 * Stand-in for Microsoft.Xna.Framework.Storage (XNA 4.0), which MonoGame's DesktopGL build does not have:
 * StorageDevice and StorageContainer with the calls the game's high-score store makes, in XNA's shape.
 * The device is a folder on disk (RootFolder, by default under the user's local application data, named after
 * the game); each container is a folder inside it named by the container's display name. The asynchronous
 * Begin/End calls complete at once and call their callback before returning.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        static StorageDevice()
        {
            var entryAssembly = Assembly.GetEntryAssembly();
            RootFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                      entryAssembly == null ? "Game" : entryAssembly.GetName().Name);
        }

        private StorageDevice()
        {
        }

        /// <summary>
        /// The folder that holds the containers (tests point it at a temporary folder).
        /// </summary>
        public static string RootFolder { get; set; }

        public static IAsyncResult BeginShowSelector(AsyncCallback callback, object state)
        {
            return Complete(new StorageDevice(), callback, state);
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return ((Task<StorageDevice>)result).Result;
        }

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            return Complete(new StorageContainer(Path.Combine(RootFolder, displayName)), callback, state);
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return ((Task<StorageContainer>)result).Result;
        }

        private static IAsyncResult Complete<T>(T value, AsyncCallback callback, object state)
        {
            var source = new TaskCompletionSource<T>(state);
            source.SetResult(value);
            if (callback != null)
            {
                callback(source.Task);
            }
            return source.Task;
        }
    }

    public sealed class StorageContainer : IDisposable
    {
        private readonly string _folder;

        internal StorageContainer(string folder)
        {
            _folder = folder;
            Directory.CreateDirectory(folder);
        }

        public bool FileExists(string file)
        {
            return File.Exists(Path.Combine(_folder, file));
        }

        public Stream OpenFile(string file, FileMode fileMode)
        {
            return File.Open(Path.Combine(_folder, file), fileMode);
        }

        public Stream CreateFile(string file)
        {
            return File.Create(Path.Combine(_folder, file));
        }

        public void Dispose()
        {
        }
    }
}
