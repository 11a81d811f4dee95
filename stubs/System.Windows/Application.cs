// Stand-in for the phone's Silverlight runtime (not the product): the application object, its
// resources, lifetime objects and unhandled exceptions.
using System.Collections;
using System.Collections.Generic;

namespace System.Windows
{
    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled)
        {
            ExceptionObject = ex;
            Handled = handled;
        }

        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get
            {
                object value;
                return TryGetValue(key, out value) ? value : null;
            }
            set { base[key] = value; }
        }

        public bool Contains(object key)
        {
            return ContainsKey(key);
        }
    }

    public interface IApplicationService
    {
        void StartService(ApplicationServiceContext context);
        void StopService();
    }

    public class ApplicationServiceContext
    {
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }

    public class SilverlightHost
    {
        private readonly Settings _settings = new Settings();

        public Settings Settings
        {
            get { return _settings; }
        }
    }

    public class Application
    {
        private readonly ResourceDictionary _resources = new ResourceDictionary();
        private readonly List<object> _lifetimeObjects = new List<object>();
        private readonly SilverlightHost _host = new SilverlightHost();

        public Application()
        {
            Current = this;
        }

        public static Application Current { get; internal set; }

        public ResourceDictionary Resources
        {
            get { return _resources; }
        }

        public IList ApplicationLifetimeObjects
        {
            get { return _lifetimeObjects; }
        }

        public SilverlightHost Host
        {
            get { return _host; }
        }

        public UIElement RootVisual { get; set; }

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        /// <summary>Reads the XAML embedded at the URI and builds it into the component.</summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.Load(component, resourceLocator);
        }

        internal static void RaiseUnhandledException(Exception ex)
        {
            var app = Current;
            // Handled is not read after the handlers run, so an unhandled exception never ends the
            // app here as it does on the phone.
            if (app != null && app.UnhandledException != null)
                app.UnhandledException(app, new ApplicationUnhandledExceptionEventArgs(ex, false));
            else
                Console.Error.WriteLine("Unhandled exception on the UI thread: " + ex);
        }
    }
}
