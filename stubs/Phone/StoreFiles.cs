// Stand-in for the phone (not the product): the files in the app's isolated store where the stand-in
// keeps what the phone itself keeps across processes (settings, tiles, scheduled actions).
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace StandIn
{
    /// <summary>Reads and rewrites one XML file of the isolated store, locked against other processes.</summary>
    internal static class StoreFiles
    {
        private static readonly object _gate = new object();

        /// <summary>The file's document, or null when there is no such file or it is empty.</summary>
        public static XDocument Read(string name)
        {
            XDocument result = null;
            Use(name, false, stream => { result = Load(stream); });
            return result;
        }

        /// <summary>Replaces the file's content with the document.</summary>
        public static void Write(string name, XDocument document)
        {
            Use(name, true, stream => Save(stream, document));
        }

        /// <summary>
        /// Reads the file (null when absent), lets change alter the document in place and writes it back,
        /// all while the file is held so that no other process writes it in between.
        /// </summary>
        public static void Change(string name, string rootName, Action<XElement> change)
        {
            Use(name, true, stream =>
            {
                var document = Load(stream) ?? new XDocument(new XElement(rootName));
                change(document.Root);
                Save(stream, document);
            });
        }

        private static XDocument Load(Stream stream)
        {
            if (stream.Length == 0)
                return null;
            stream.Position = 0;
            // Whitespace and line breaks of the values are kept as they were written.
            return XDocument.Load(stream, LoadOptions.PreserveWhitespace);
        }

        private static void Save(Stream stream, XDocument document)
        {
            stream.Position = 0;
            stream.SetLength(0);
            var settings = new XmlWriterSettings { Indent = true, NewLineHandling = NewLineHandling.Entitize, Encoding = new UTF8Encoding(false) };
            using (var writer = XmlWriter.Create(stream, settings))
                document.Save(writer);
            stream.Flush();
        }

        private static void Use(string name, bool write, Action<Stream> action)
        {
            lock (_gate)
            {
                for (var attempt = 0; ; attempt++)
                {
                    try
                    {
                        using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                        {
                            if (!write && !store.FileExists(name))
                                return;
                            var mode = write ? FileMode.OpenOrCreate : FileMode.Open;
                            var access = write ? FileAccess.ReadWrite : FileAccess.Read;
                            var share = write ? FileShare.None : FileShare.Read;
                            using (var stream = store.OpenFile(name, mode, access, share))
                                action(stream);
                            return;
                        }
                    }
                    catch (Exception ex) when ((ex is IOException || ex.InnerException is IOException) && attempt < 500)
                    {
                        // Another process holds the file: wait for it.
                        Thread.Sleep(20);
                    }
                }
            }
        }
    }
}
