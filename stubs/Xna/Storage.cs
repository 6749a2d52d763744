// Stand-in for XNA 3.1's storage (real work): a container is a real folder,
// SavedGames/<game>/<name> under the user's local application data folder, created if missing,
// so the game's own File and XmlSerializer calls read and write real files there.
using System;
using System.IO;
using System.Reflection;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        /// <summary>Where the containers are kept; tests point it elsewhere.</summary>
        internal static string Root = System.IO.Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "SavedGames", Assembly.GetEntryAssembly().GetName().Name);

        internal StorageDevice() { }

        public bool IsConnected { get { return true; } }

        public StorageContainer OpenContainer(string titleName)
        {
            return new StorageContainer(Directory.CreateDirectory(System.IO.Path.Combine(Root, titleName)).FullName);
        }
    }

    public class StorageContainer : IDisposable
    {
        internal StorageContainer(string path) { Path = path; }

        public string Path { get; private set; }
        public void Dispose() { }
    }
}
