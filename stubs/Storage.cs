// Stands in for Microsoft.Xna.Framework.Storage (XNA 3.1): the storage device is this machine's
// user data folder, always connected, with one real folder per container name, so saves are
// written and read back across runs.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        internal StorageDevice()
        {
        }

        public bool IsConnected
        {
            get { return true; }
        }

        /// <summary>
        /// The folder LocalApplicationData/GalvaNia/titleName (on Linux under XDG_DATA_HOME,
        /// ~/.local/share by default), made if missing.
        /// </summary>
        public StorageContainer OpenContainer(string titleName)
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "GalvaNia", titleName);
            Directory.CreateDirectory(path);
            return new StorageContainer(path);
        }
    }

    /// <summary>
    /// Files go straight to the folder, so Dispose has nothing left to commit.
    /// </summary>
    public sealed class StorageContainer : IDisposable
    {
        internal StorageContainer(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public void Dispose()
        {
        }
    }
}
