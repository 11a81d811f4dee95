// Stand-in for the phone (not the product): the application's settings dictionary, kept as XML in a
// file of the isolated store so that values keep their types across a save and a new process.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using StandIn;

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageSettings : IDictionary<string, object>
    {
        private const string FileName = "__StandIn.ApplicationSettings.xml";
        private static readonly object _gate = new object();
        private static IsolatedStorageSettings _applicationSettings;
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        private IsolatedStorageSettings()
        {
        }

        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                lock (_gate)
                {
                    if (_applicationSettings == null)
                    {
                        var settings = new IsolatedStorageSettings();
                        settings.Load();
                        _applicationSettings = settings;
                    }
                    return _applicationSettings;
                }
            }
        }

        /// <summary>Forgets the loaded settings: the next use reads the file again.</summary>
        internal static void Reset()
        {
            lock (_gate)
                _applicationSettings = null;
        }

        public void Save()
        {
            XElement root;
            lock (_values)
                root = new XElement("Settings", _values.Select(pair => Write(pair.Key, pair.Value)));
            StoreFiles.Write(FileName, new XDocument(root));
        }

        private void Load()
        {
            var document = StoreFiles.Read(FileName);
            if (document == null)
                return;
            foreach (var element in document.Root.Elements("Setting"))
                _values[(string)element.Attribute("key")] = Read(element);
        }

        private static XElement Write(string key, object value)
        {
            var element = new XElement("Setting", new XAttribute("key", key));
            if (value == null)
            {
                element.Add(new XAttribute("type", "null"));
                return element;
            }
            var type = value.GetType();
            string text;
            if (value is DateTime)
                text = ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
            else if (value is DateTimeOffset)
                text = ((DateTimeOffset)value).ToString("o", CultureInfo.InvariantCulture);
            else if (value is double)
                text = ((double)value).ToString("R", CultureInfo.InvariantCulture);
            else if (value is float)
                text = ((float)value).ToString("R", CultureInfo.InvariantCulture);
            else if (value is TimeSpan || value is Guid)
                text = Convert.ToString(value, CultureInfo.InvariantCulture);
            else if (type.IsPrimitive || value is string || value is decimal)
                text = Convert.ToString(value, CultureInfo.InvariantCulture);
            else if (type.IsEnum)
                text = value.ToString();
            else
            {
                // Any other value is kept as its XML serialization.
                var writer = new StringWriter(CultureInfo.InvariantCulture);
                new XmlSerializer(type).Serialize(writer, value);
                text = writer.ToString();
            }
            var typeName = type.Assembly == typeof(object).Assembly ? type.FullName : type.AssemblyQualifiedName;
            element.Add(new XAttribute("type", typeName), text);
            return element;
        }

        private static object Read(XElement element)
        {
            var typeName = (string)element.Attribute("type");
            if (typeName == "null")
                return null;
            var type = Type.GetType(typeName, true);
            var text = element.Value;
            if (type == typeof(DateTime))
                return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (type == typeof(DateTimeOffset))
                return DateTimeOffset.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (type == typeof(TimeSpan))
                return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
            if (type == typeof(Guid))
                return Guid.Parse(text);
            if (type.IsPrimitive || type == typeof(string) || type == typeof(decimal))
                return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            if (type.IsEnum)
                return Enum.Parse(type, text);
            return new XmlSerializer(type).Deserialize(new StringReader(text));
        }

        public object this[string key]
        {
            get
            {
                lock (_values)
                {
                    object value;
                    if (!_values.TryGetValue(key, out value))
                        throw new KeyNotFoundException("The settings hold no value for '" + key + "'.");
                    return value;
                }
            }
            set
            {
                lock (_values)
                    _values[key] = value;
            }
        }

        public ICollection<string> Keys
        {
            get { lock (_values) return _values.Keys.ToList(); }
        }

        public ICollection<object> Values
        {
            get { lock (_values) return _values.Values.ToList(); }
        }

        public int Count
        {
            get { lock (_values) return _values.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public void Add(string key, object value)
        {
            lock (_values)
                _values.Add(key, value);
        }

        public bool ContainsKey(string key)
        {
            lock (_values)
                return _values.ContainsKey(key);
        }

        public bool Remove(string key)
        {
            lock (_values)
                return _values.Remove(key);
        }

        public bool TryGetValue(string key, out object value)
        {
            lock (_values)
                return _values.TryGetValue(key, out value);
        }

        public void Clear()
        {
            lock (_values)
                _values.Clear();
        }

        void ICollection<KeyValuePair<string, object>>.Add(KeyValuePair<string, object> item)
        {
            Add(item.Key, item.Value);
        }

        bool ICollection<KeyValuePair<string, object>>.Contains(KeyValuePair<string, object> item)
        {
            lock (_values)
                return ((ICollection<KeyValuePair<string, object>>)_values).Contains(item);
        }

        void ICollection<KeyValuePair<string, object>>.CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
        {
            lock (_values)
                ((ICollection<KeyValuePair<string, object>>)_values).CopyTo(array, arrayIndex);
        }

        bool ICollection<KeyValuePair<string, object>>.Remove(KeyValuePair<string, object> item)
        {
            lock (_values)
                return ((ICollection<KeyValuePair<string, object>>)_values).Remove(item);
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            lock (_values)
                return _values.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
