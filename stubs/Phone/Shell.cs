// Stand-in for the phone (not the product): Microsoft.Phone.Shell. Tiles are kept in a file of the
// isolated store so that the background agent's process sees what the app pinned; the application
// bar, the system tray and the lifetime events hold their values and raise what the host asks for.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Xml.Linq;
using StandIn;

namespace Microsoft.Phone.Shell
{
    public abstract class ShellTileData
    {
        public string Title { get; set; }
    }

    public class StandardTileData : ShellTileData
    {
        public Uri BackgroundImage { get; set; }
        public int? Count { get; set; }
        public string BackTitle { get; set; }
        public string BackContent { get; set; }
        public Uri BackBackgroundImage { get; set; }
    }

    /// <summary>
    /// A tile on the start screen. The application's own tile (navigation URI "/") is always there and
    /// comes first; the others are the secondary tiles the app created.
    /// </summary>
    public sealed class ShellTile
    {
        private const string FileName = "__StandIn.Tiles.xml";
        private const string ApplicationTileUri = "/";

        private ShellTile(XElement element)
        {
            Take(element);
        }

        public Uri NavigationUri { get; private set; }

        /// <summary>Stand-in only: the tile's values as last read from the store or updated through this object.</summary>
        public string Title { get; private set; }
        /// <summary>Stand-in only: see Title.</summary>
        public Uri BackgroundImage { get; private set; }
        /// <summary>Stand-in only: see Title.</summary>
        public int? Count { get; private set; }
        /// <summary>Stand-in only: see Title.</summary>
        public string BackTitle { get; private set; }
        /// <summary>Stand-in only: see Title.</summary>
        public string BackContent { get; private set; }
        /// <summary>Stand-in only: see Title.</summary>
        public Uri BackBackgroundImage { get; private set; }

        /// <summary>Read anew from the store each time, so changes of another process show.</summary>
        public static IEnumerable<ShellTile> ActiveTiles
        {
            get
            {
                var document = StoreFiles.Read(FileName);
                var elements = document == null ? new List<XElement>() : document.Root.Elements("Tile").ToList();
                var tiles = elements.Select(e => new ShellTile(e)).ToList();
                if (!elements.Any(e => (string)e.Attribute("uri") == ApplicationTileUri))
                    tiles.Insert(0, new ShellTile(NewElement(new Uri(ApplicationTileUri, UriKind.Relative))));
                return tiles;
            }
        }

        public static void Create(Uri navigationUri, ShellTileData initialData)
        {
            if (navigationUri == null)
                throw new ArgumentNullException("navigationUri");
            if (initialData == null)
                throw new ArgumentNullException("initialData");
            StoreFiles.Change(FileName, "Tiles", root =>
            {
                if (navigationUri.OriginalString == ApplicationTileUri || Find(root, navigationUri.OriginalString) != null)
                    throw new InvalidOperationException("A tile with the navigation URI '" + navigationUri.OriginalString + "' exists already.");
                var element = NewElement(navigationUri);
                Apply(element, initialData);
                root.Add(element);
            });
        }

        /// <summary>A null field of the data leaves the tile's value; an empty URI clears the image.</summary>
        public void Update(ShellTileData data)
        {
            if (data == null)
                throw new ArgumentNullException("data");
            var uri = NavigationUri.OriginalString;
            StoreFiles.Change(FileName, "Tiles", root =>
            {
                var element = Find(root, uri);
                if (element == null)
                {
                    if (uri != ApplicationTileUri)
                        throw new InvalidOperationException("The tile '" + uri + "' no longer exists.");
                    root.AddFirst(element = NewElement(NavigationUri));
                }
                Apply(element, data);
                Take(element);
            });
        }

        public void Delete()
        {
            var uri = NavigationUri.OriginalString;
            if (uri == ApplicationTileUri)
                throw new InvalidOperationException("The application's own tile cannot be deleted.");
            StoreFiles.Change(FileName, "Tiles", root =>
            {
                var element = Find(root, uri);
                if (element == null)
                    throw new InvalidOperationException("The tile '" + uri + "' no longer exists.");
                element.Remove();
            });
        }

        private static XElement Find(XElement root, string uri)
        {
            return root.Elements("Tile").FirstOrDefault(e => (string)e.Attribute("uri") == uri);
        }

        private static XElement NewElement(Uri navigationUri)
        {
            return new XElement("Tile",
                new XAttribute("uri", navigationUri.OriginalString),
                new XAttribute("absolute", navigationUri.IsAbsoluteUri));
        }

        private static void Apply(XElement tile, ShellTileData data)
        {
            SetText(tile, "Title", data.Title);
            var standard = data as StandardTileData;
            if (standard == null)
                return;
            SetUri(tile, "BackgroundImage", standard.BackgroundImage);
            if (standard.Count.HasValue)
                tile.SetElementValue("Count", standard.Count.Value);
            SetText(tile, "BackTitle", standard.BackTitle);
            SetText(tile, "BackContent", standard.BackContent);
            SetUri(tile, "BackBackgroundImage", standard.BackBackgroundImage);
        }

        private static void SetText(XElement tile, string name, string value)
        {
            if (value != null)
                tile.SetElementValue(name, value);
        }

        private static void SetUri(XElement tile, string name, Uri value)
        {
            if (value == null)
                return;
            if (value.OriginalString.Length == 0)
            {
                tile.SetElementValue(name, null);
                return;
            }
            tile.SetElementValue(name, value.OriginalString);
            tile.Element(name).SetAttributeValue("absolute", value.IsAbsoluteUri);
        }

        private static Uri GetUri(XElement element)
        {
            if (element == null)
                return null;
            var absolute = (bool)element.Attribute("absolute");
            var text = element.Name == "Tile" ? (string)element.Attribute("uri") : element.Value;
            return new Uri(text, absolute ? UriKind.Absolute : UriKind.Relative);
        }

        private void Take(XElement tile)
        {
            NavigationUri = GetUri(tile);
            Title = (string)tile.Element("Title");
            BackgroundImage = GetUri(tile.Element("BackgroundImage"));
            Count = (int?)tile.Element("Count");
            BackTitle = (string)tile.Element("BackTitle");
            BackContent = (string)tile.Element("BackContent");
            BackBackgroundImage = GetUri(tile.Element("BackBackgroundImage"));
        }
    }

    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
        public ActivatedEventArgs(bool isApplicationInstancePreserved)
        {
            IsApplicationInstancePreserved = isApplicationInstancePreserved;
        }

        public bool IsApplicationInstancePreserved { get; private set; }
    }

    /// <summary>
    /// The app's lifetime events. State is kept across instances in this process, as the phone keeps it
    /// across tombstoning; a new launch starts it empty.
    /// </summary>
    public class PhoneApplicationService : IApplicationService
    {
        private static readonly Dictionary<string, object> _state = new Dictionary<string, object>();

        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }

        public IDictionary<string, object> State
        {
            get { return _state; }
        }

        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ClosingEventArgs> Closing;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;

        public void StartService(ApplicationServiceContext context)
        {
        }

        public void StopService()
        {
        }

        /// <summary>Stand-in only: the app is started anew from its tile; State starts empty.</summary>
        public void RaiseLaunching()
        {
            _state.Clear();
            if (Launching != null)
                Launching(this, new LaunchingEventArgs());
        }

        /// <summary>Stand-in only: the person leaves the app with Back; State is dropped.</summary>
        public void RaiseClosing()
        {
            if (Closing != null)
                Closing(this, new ClosingEventArgs());
            _state.Clear();
        }

        /// <summary>Stand-in only: the person leaves the app for another (Start, a launcher, a chooser).</summary>
        public void RaiseDeactivated()
        {
            if (Deactivated != null)
                Deactivated(this, new DeactivatedEventArgs());
        }

        /// <summary>Stand-in only: the person comes back; false when the app was tombstoned and built anew.</summary>
        public void RaiseActivated(bool instancePreserved)
        {
            if (Activated != null)
                Activated(this, new ActivatedEventArgs(instancePreserved));
        }

        /// <summary>Forgets the current service and the State.</summary>
        internal static void Reset()
        {
            Current = null;
            _state.Clear();
        }
    }

    public interface IApplicationBar
    {
        bool IsVisible { get; set; }
        bool IsMenuEnabled { get; set; }
        IList Buttons { get; }
        IList MenuItems { get; }
    }

    [ContentProperty("Buttons")]
    public class ApplicationBar : IApplicationBar
    {
        private readonly List<object> _buttons = new List<object>();
        private readonly List<object> _menuItems = new List<object>();

        public ApplicationBar()
        {
            IsVisible = true;
            IsMenuEnabled = true;
        }

        public bool IsVisible { get; set; }
        public bool IsMenuEnabled { get; set; }

        public IList Buttons
        {
            get { return _buttons; }
        }

        public IList MenuItems
        {
            get { return _menuItems; }
        }
    }

    public class ApplicationBarIconButton
    {
        public Uri IconUri { get; set; }
        public string Text { get; set; }

        public event EventHandler Click;

        /// <summary>The person taps the button.</summary>
        internal void RaiseClick()
        {
            if (Click != null)
                Click(this, EventArgs.Empty);
        }
    }

    public class ApplicationBarMenuItem
    {
        public string Text { get; set; }

        public event EventHandler Click;

        /// <summary>Raises Click; a subclass may override it to react to the tap.</summary>
        protected virtual void OnClick()
        {
            if (Click != null)
                Click(this, EventArgs.Empty);
        }

        /// <summary>The person taps the menu item.</summary>
        internal void RaiseClick()
        {
            OnClick();
        }
    }

    public class ProgressIndicator : DependencyObject
    {
        public bool IsVisible { get; set; }
        public bool IsIndeterminate { get; set; }
        public string Text { get; set; }
    }

    public static class SystemTray
    {
        public static readonly DependencyProperty IsVisibleProperty =
            DependencyProperty.RegisterAttached("IsVisible", typeof(bool), typeof(SystemTray), new PropertyMetadata(true));

        public static readonly DependencyProperty ProgressIndicatorProperty =
            DependencyProperty.RegisterAttached("ProgressIndicator", typeof(ProgressIndicator), typeof(SystemTray), null);

        public static bool GetIsVisible(DependencyObject element)
        {
            return (bool)element.GetValue(IsVisibleProperty);
        }

        public static void SetIsVisible(DependencyObject element, bool isVisible)
        {
            element.SetValue(IsVisibleProperty, isVisible);
        }

        public static ProgressIndicator GetProgressIndicator(DependencyObject element)
        {
            return (ProgressIndicator)element.GetValue(ProgressIndicatorProperty);
        }

        public static void SetProgressIndicator(DependencyObject element, ProgressIndicator progressIndicator)
        {
            element.SetValue(ProgressIndicatorProperty, progressIndicator);
        }
    }
}
