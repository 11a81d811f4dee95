// Stand-in for the phone (not the product): the application's settings, kept in the isolated store.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using StandIn;

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageSettings : Dictionary<string, object>
    {
        private const string FileName = "__StandIn.Settings.xml";
        private static readonly object Gate = new object();
        private static IsolatedStorageSettings _applicationSettings;

        /// <summary>Read from the store on first use.</summary>
        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                lock (Gate)
                {
                    if (_applicationSettings == null)
                    {
                        _applicationSettings = new IsolatedStorageSettings();
                        foreach (var e in StoreFiles.Read(FileName).Elements())
                            _applicationSettings[(string)e.Attribute("Key")] = Convert.ChangeType((string)e.Attribute("Value"),
                                Type.GetType((string)e.Attribute("Type")), CultureInfo.InvariantCulture);
                    }
                    return _applicationSettings;
                }
            }
        }

        /// <summary>
        /// Values are saved as invariant strings and read back with Convert.ChangeType, so only
        /// simple convertible values such as strings, numbers and dates survive a reload here,
        /// unlike the phone, which serializes data-contract types.
        /// </summary>
        public void Save()
        {
            StoreFiles.Write(FileName, new XElement("Settings", this.Select(p => new XElement("Setting",
                new XAttribute("Key", p.Key),
                new XAttribute("Type", p.Value.GetType().FullName),
                new XAttribute("Value", Convert.ToString(p.Value, CultureInfo.InvariantCulture))))));
        }

        /// <summary>Drops the loaded settings: the next use reads the store again.</summary>
        internal static void Reset()
        {
            lock (Gate)
                _applicationSettings = null;
        }
    }
}
