// Stand-in for the phone (not the product): Microsoft.Phone.Shell. Tiles are kept in a file of the
// isolated store, so the background agent's process sees what the app pinned.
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

    /// <summary>A secondary tile. Stand-in only: the data properties give its values as read or updated.</summary>
    public sealed class ShellTile
    {
        /// <summary>
        /// The file holds only the tiles that Create added, so ActiveTiles here lacks the
        /// application tile that the phone always lists first.
        /// </summary>
        private const string FileName = "__StandIn.Tiles.xml";
        private XElement _tile;

        private ShellTile(XElement tile)
        {
            _tile = tile;
        }

        public Uri NavigationUri => GetUri("NavigationUri");
        public string Title => (string)_tile.Attribute("Title");
        public Uri BackgroundImage => GetUri("BackgroundImage");
        public int? Count => (int?)_tile.Attribute("Count");
        public string BackTitle => (string)_tile.Attribute("BackTitle");
        public string BackContent => (string)_tile.Attribute("BackContent");
        public Uri BackBackgroundImage => GetUri("BackBackgroundImage");

        /// <summary>Read anew from the store each time, so what another process changed shows.</summary>
        public static IEnumerable<ShellTile> ActiveTiles => StoreFiles.Read(FileName).Elements().Select(e => new ShellTile(e)).ToList();

        /// <summary>
        /// On the phone, Create also sends the app to the background to show the new tile; here it
        /// only writes the file, and the app keeps running.
        /// </summary>
        public static void Create(Uri navigationUri, ShellTileData initialData)
        {
            StoreFiles.Change(FileName, root =>
            {
                if (Find(root, navigationUri) != null)
                    throw new InvalidOperationException("A tile for " + navigationUri + " exists already.");
                var tile = new XElement("Tile");
                Set(tile, "NavigationUri", navigationUri);
                Set(tile, initialData);
                root.Add(tile);
            });
        }

        /// <summary>A null field leaves the tile's value as it is; an empty URI clears it.</summary>
        public void Update(ShellTileData data)
        {
            StoreFiles.Change(FileName, root => Set(_tile = Find(root, NavigationUri), data));
        }

        public void Delete()
        {
            StoreFiles.Change(FileName, root => Find(root, NavigationUri).Remove());
        }

        private static XElement Find(XElement root, Uri uri) =>
            root.Elements().FirstOrDefault(e => (string)e.Attribute("NavigationUri") == uri.OriginalString);

        private static void Set(XElement tile, ShellTileData data)
        {
            var standard = data as StandardTileData ?? new StandardTileData();
            Set(tile, "Title", data.Title);
            Set(tile, "BackgroundImage", standard.BackgroundImage);
            Set(tile, "Count", standard.Count);
            Set(tile, "BackTitle", standard.BackTitle);
            Set(tile, "BackContent", standard.BackContent);
            Set(tile, "BackBackgroundImage", standard.BackBackgroundImage);
        }

        private static void Set(XElement tile, string name, object value)
        {
            if (value is Uri uri)
                tile.SetAttributeValue(name, uri.OriginalString.Length == 0 ? null : uri.OriginalString);
            else if (value != null)
                tile.SetAttributeValue(name, value);
        }

        private Uri GetUri(string name)
        {
            var text = (string)_tile.Attribute(name);
            // An absolute URI has a scheme: one that starts with "/" is relative, not a Unix path.
            return text == null ? null : new Uri(text, text.StartsWith("/") ? UriKind.Relative : UriKind.RelativeOrAbsolute);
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

        public bool IsApplicationInstancePreserved { get; }
    }

    /// <summary>The app's lifetime events. State outlives the instance in this process, as across tombstoning.</summary>
    public class PhoneApplicationService : IApplicationService
    {
        private static readonly Dictionary<string, object> _state = new Dictionary<string, object>();

        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }

        public IDictionary<string, object> State => _state;

        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ClosingEventArgs> Closing;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;

        /// <summary>
        /// Empty here, so no runtime raises the lifetime events: they fire only when the host calls
        /// the Raise methods below.
        /// </summary>
        public void StartService(ApplicationServiceContext context)
        {
        }

        public void StopService()
        {
        }

        /// <summary>Stand-in only: the app is started anew, with an empty State.</summary>
        public void RaiseLaunching()
        {
            _state.Clear();
            Launching?.Invoke(this, new LaunchingEventArgs());
        }

        /// <summary>Stand-in only: the person leaves the app with Back; State is dropped.</summary>
        public void RaiseClosing()
        {
            Closing?.Invoke(this, new ClosingEventArgs());
            _state.Clear();
        }

        public void RaiseDeactivated() => Deactivated?.Invoke(this, new DeactivatedEventArgs());

        /// <summary>Stand-in only: the person comes back; false when the app was tombstoned and built anew.</summary>
        public void RaiseActivated(bool instancePreserved) => Activated?.Invoke(this, new ActivatedEventArgs(instancePreserved));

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
        public bool IsVisible { get; set; } = true;
        public bool IsMenuEnabled { get; set; } = true;
        /// <summary>
        /// Takes any number of buttons, where the phone's application bar throws when a fifth is
        /// added.
        /// </summary>
        public IList Buttons { get; } = new List<object>();
        public IList MenuItems { get; } = new List<object>();
    }

    public class ApplicationBarIconButton
    {
        public Uri IconUri { get; set; }
        public string Text { get; set; }

        public event EventHandler Click;

        internal void RaiseClick() => Click?.Invoke(this, EventArgs.Empty);
    }

    public class ApplicationBarMenuItem
    {
        public string Text { get; set; }

        public event EventHandler Click;

        internal void RaiseClick() => Click?.Invoke(this, EventArgs.Empty);
    }

    public class ProgressIndicator : DependencyObject
    {
        public bool IsVisible { get; set; }
        public bool IsIndeterminate { get; set; }
    }

    public static class SystemTray
    {
        public static readonly DependencyProperty IsVisibleProperty =
            DependencyProperty.RegisterAttached("IsVisible", typeof(bool), typeof(SystemTray), new PropertyMetadata(true));

        public static readonly DependencyProperty ProgressIndicatorProperty =
            DependencyProperty.RegisterAttached("ProgressIndicator", typeof(ProgressIndicator), typeof(SystemTray), null);

        public static bool GetIsVisible(DependencyObject element) => (bool)element.GetValue(IsVisibleProperty);

        public static void SetIsVisible(DependencyObject element, bool isVisible) => element.SetValue(IsVisibleProperty, isVisible);

        public static ProgressIndicator GetProgressIndicator(DependencyObject element) => (ProgressIndicator)element.GetValue(ProgressIndicatorProperty);

        public static void SetProgressIndicator(DependencyObject element, ProgressIndicator progressIndicator) =>
            element.SetValue(ProgressIndicatorProperty, progressIndicator);
    }
}
