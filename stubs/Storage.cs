// Small working replacement for XNA's Microsoft.Xna.Framework.Storage, which MonoGame does not
// have. A container is a real folder, <per-user data folder>/SavedGames/<container name>
// (~/.local/share/SavedGames on Linux, which XDG_DATA_HOME moves), created when it is opened.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        public bool IsConnected
        {
            get { return true; }
        }

        public StorageContainer OpenContainer(string titleName)
        {
            string root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "SavedGames");
            return new StorageContainer(Path.Combine(root, titleName));
        }
    }

    public class StorageContainer : IDisposable
    {
        public StorageContainer(string path)
        {
            Path = path;
            Directory.CreateDirectory(path);
        }

        public string Path { get; private set; }

        public void Dispose()
        {
        }
    }
}
