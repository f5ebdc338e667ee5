// Stand-in for XNA Framework 3.1: namespace Microsoft.Xna.Framework.Storage.
// Real work: a storage container is the folder $HOME/SavedGames/<titleName> (HOME is read at each
// OpenContainer; the folder is created). The device itself is plain: always connected, and handed
// out by Guide.EndShowStorageDeviceSelector.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        internal StorageDevice() { }

        public bool IsConnected { get { return true; } }

        public StorageContainer OpenContainer(string titleName)
        {
            string folder = System.IO.Path.Combine(Environment.GetEnvironmentVariable("HOME"), "SavedGames", titleName);
            Directory.CreateDirectory(folder);
            return new StorageContainer(folder);
        }
    }

    public sealed class StorageContainer : IDisposable
    {
        internal StorageContainer(string path) { Path = path; }

        public string Path { get; private set; }

        /// <summary>Nothing is held open: the files are plain files in the folder.</summary>
        public void Dispose() { }
    }
}
