// Stand-in for XNA 4.0's storage-device and gamer services (Microsoft.Xna.Framework.Storage,
// Microsoft.Xna.Framework.GamerServices, Microsoft.Xna.Framework.Net), which MonoGame does not
// carry. The selector completes at once with a connected device; a container is a real folder
// named after it under the user's local application data folder (XDG_DATA_HOME, else
// ~/.local/share, on Linux), and its files are real files there.
using System;
using System.IO;
using System.Threading;

namespace Microsoft.Xna.Framework.GamerServices { }

namespace Microsoft.Xna.Framework.Net { }

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        private sealed class Completed : IAsyncResult
        {
            public object Value;
            public object AsyncState { get; set; }
            public WaitHandle AsyncWaitHandle => new ManualResetEvent(true);
            public bool CompletedSynchronously => true;
            public bool IsCompleted => true;
        }

        public bool IsConnected => true;

        private static IAsyncResult complete(object value, AsyncCallback callback, object state)
        {
            Completed result = new Completed { Value = value, AsyncState = state };
            callback?.Invoke(result);
            return result;
        }

        public static IAsyncResult BeginShowSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            return complete(new StorageDevice(), callback, state);
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return (StorageDevice)((Completed)result).Value;
        }

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData,
                Environment.SpecialFolderOption.DoNotVerify), displayName);
            Directory.CreateDirectory(folder);
            return complete(new StorageContainer(folder), callback, state);
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return (StorageContainer)((Completed)result).Value;
        }
    }

    public sealed class StorageContainer : IDisposable
    {
        private readonly string folder;

        internal StorageContainer(string folder)
        {
            this.folder = folder;
        }

        public Stream OpenFile(string file, FileMode mode)
        {
            return File.Open(Path.Combine(folder, file), mode);
        }

        public bool FileExists(string file)
        {
            return File.Exists(Path.Combine(folder, file));
        }

        public void Dispose()
        {
        }
    }
}
