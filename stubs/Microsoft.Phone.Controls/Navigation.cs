// Stand-in for the phone (not the product): the frame makes the page whose XAML sits at the URI's
// path, keeps the back stack and raises the navigation events. Navigation runs later on the UI
// thread, as on the phone.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace System.Windows.Navigation
{
    public enum NavigationMode { New, Back, Forward, Refresh, Reset }

    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(object content, Uri uri, NavigationMode mode)
        {
            Content = content;
            Uri = uri;
            NavigationMode = mode;
        }

        public object Content { get; private set; }
        public Uri Uri { get; private set; }
        public NavigationMode NavigationMode { get; private set; }
    }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);

    public class NavigationFailedEventArgs : EventArgs
    {
        public NavigationFailedEventArgs(Uri uri, Exception exception)
        {
            Uri = uri;
            Exception = exception;
        }

        public Uri Uri { get; private set; }
        public Exception Exception { get; private set; }
        public bool Handled { get; set; }
    }

    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);

    public class NavigationContext
    {
        internal NavigationContext(IDictionary<string, string> queryString) { QueryString = queryString; }

        public IDictionary<string, string> QueryString { get; private set; }
    }

    public class JournalEntry
    {
        internal JournalEntry(Uri source, object content)
        {
            Source = source;
            Content = content;
        }

        public Uri Source { get; private set; }
        internal object Content { get; private set; }
    }

    public sealed class NavigationService
    {
        private readonly PhoneApplicationFrame _frame;

        internal NavigationService(PhoneApplicationFrame frame) { _frame = frame; }

        public bool Navigate(Uri source) { return _frame.Navigate(source); }
        public void GoBack() { _frame.GoBack(); }
        public JournalEntry RemoveBackEntry() { return _frame.RemoveBackEntry(); }
    }
}

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationFrame : ContentControl
    {
        private readonly Stack<JournalEntry> _backStack = new Stack<JournalEntry>();
        private readonly NavigationService _navigationService;
        private int _pending;

        public PhoneApplicationFrame()
        {
            _navigationService = new NavigationService(this);
        }

        public event NavigatedEventHandler Navigated;
        public event NavigationFailedEventHandler NavigationFailed;

        public Uri CurrentSource { get; private set; }
        public bool CanGoBack { get { return _backStack.Count > 0; } }

        /// <summary>Stand-in only: true while a navigation is queued and not yet done.</summary>
        internal bool IsNavigating { get { return _pending > 0; } }

        /// <summary>
        /// This stub raises no Navigating event and calls no OnNavigatingFrom, so nothing can
        /// cancel a navigation here, unlike on the phone.
        /// </summary>
        public bool Navigate(Uri source)
        {
            _pending++;
            Dispatcher.BeginInvoke(() =>
            {
                _pending--;
                PhoneApplicationPage page;
                try
                {
                    page = CreatePage(source);
                }
                catch (Exception ex)
                {
                    if (NavigationFailed != null)
                        NavigationFailed(this, new NavigationFailedEventArgs(source, ex));
                    return;
                }
                if (Content != null)
                    _backStack.Push(new JournalEntry(CurrentSource, Content));
                Show(page, source, NavigationMode.New);
            });
            return true;
        }

        public void GoBack()
        {
            if (!CanGoBack)
                throw new InvalidOperationException("There is no entry in the back stack to go back to.");
            _pending++;
            Dispatcher.BeginInvoke(() =>
            {
                _pending--;
                if (!CanGoBack)
                    return;
                var entry = _backStack.Pop();
                Show((PhoneApplicationPage)entry.Content, entry.Source, NavigationMode.Back);
            });
        }

        public JournalEntry RemoveBackEntry()
        {
            return _backStack.Count > 0 ? _backStack.Pop() : null;
        }

        private void Show(PhoneApplicationPage page, Uri source, NavigationMode mode)
        {
            var e = new NavigationEventArgs(page, source, mode);
            var previous = Content as PhoneApplicationPage;
            if (previous != null)
                previous.OnNavigatedFrom(e);
            page.NavigationService = _navigationService;
            page.NavigationContext = new NavigationContext(ParseQuery(source));
            Content = page;
            CurrentSource = source;
            // As on the phone: the frame's Navigated comes before the page's OnNavigatedTo.
            if (Navigated != null)
                Navigated(this, e);
            page.OnNavigatedTo(e);
            page.RaiseLoaded();
        }

        /// <summary>The Back key: the page may cancel it, else the frame goes back (or the app closes).</summary>
        internal bool PressBack()
        {
            var page = Content as PhoneApplicationPage;
            if (page == null)
                return false;
            var e = new CancelEventArgs();
            page.OnBackKeyPress(e);
            if (e.Cancel || IsNavigating)
                return true;
            if (!CanGoBack)
                return false;
            GoBack();
            return true;
        }

        private static PhoneApplicationPage CreatePage(Uri source)
        {
            var path = source.OriginalString.Split('?')[0].TrimStart('/');
            var assembly = Application.Current.GetType().Assembly;
            var resource = assembly.GetManifestResourceNames().FirstOrDefault(n => string.Equals(n, path, StringComparison.OrdinalIgnoreCase));
            if (resource == null)
                throw new InvalidOperationException("No XAML resource found at " + source.OriginalString);
            string className;
            using (var stream = assembly.GetManifestResourceStream(resource))
                className = (string)XElement.Load(stream).Attribute(XName.Get("Class", "http://schemas.microsoft.com/winfx/2006/xaml"));
            var type = assembly.GetType(className, true);
            return (PhoneApplicationPage)Activator.CreateInstance(type);
        }

        private static IDictionary<string, string> ParseQuery(Uri source)
        {
            var result = new Dictionary<string, string>();
            var parts = source.OriginalString.Split(new[] { '?' }, 2);
            if (parts.Length == 2)
                foreach (var pair in parts[1].Split('&').Where(p => p.Length > 0))
                {
                    var kv = pair.Split(new[] { '=' }, 2);
                    result[Uri.UnescapeDataString(kv[0])] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : string.Empty;
                }
            return result;
        }
    }

    /// <summary>
    /// Here TransitionFrame is a plain frame that plays no page transitions, unlike the toolkit's,
    /// which animates them.
    /// </summary>
    public class TransitionFrame : PhoneApplicationFrame
    {
    }

    public class PhoneApplicationPage : UserControl
    {
        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; }
        public IApplicationBar ApplicationBar { get; set; }
        public event EventHandler<CancelEventArgs> BackKeyPress;

        protected internal virtual void OnNavigatedTo(NavigationEventArgs e) { }
        protected internal virtual void OnNavigatedFrom(NavigationEventArgs e) { }

        protected internal virtual void OnBackKeyPress(CancelEventArgs e)
        {
            if (BackKeyPress != null)
                BackKeyPress(this, e);
        }
    }
}
