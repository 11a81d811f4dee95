// Stand-in for the phone (not the product): the isolated store's XML files, where the stand-in keeps
// what the phone keeps across processes.
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Xml.Linq;

namespace StandIn
{
    internal static class StoreFiles
    {
        private static readonly object Gate = new object();

        /// <summary>The file's root element, or an empty one when there is no such file.</summary>
        public static XElement Read(string name)
        {
            lock (Gate)
            {
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (!store.FileExists(name))
                        return new XElement("Root");
                    using (var stream = store.OpenFile(name, FileMode.Open))
                        return XElement.Load(stream);
                }
            }
        }

        public static void Write(string name, XElement root)
        {
            lock (Gate)
            {
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                using (var stream = store.OpenFile(name, FileMode.Create))
                    root.Save(stream);
            }
        }

        /// <summary>Reads the file, lets change alter it and writes it back, no other thread in between.</summary>
        public static void Change(string name, Action<XElement> change)
        {
            lock (Gate)
            {
                var root = Read(name);
                change(root);
                Write(name, root);
            }
        }
    }
}
