/*
 * Base class for every app test. Its constructor resets StandIn.Phone and clears a private static
 * on Countdowns, so each test begins without state left by an earlier one. Helpers run actions on
 * the dispatcher and start the app as the host does. Others store items in settings in the app's
 * XML form and check or delete files in isolated storage.
 */
using System;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Windows;
using CountDownWP7;
using CountDownWP7.Models;
using CountDownWP7.ViewModels;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CountDown.Tests
{
    /// <summary>
    /// Each test starts from a clean phone (a new process: store, settings, stand-in and the app's
    /// statics), and starts the app as the host does.
    /// </summary>
    public abstract class PhoneTest
    {
        protected App App;

        protected PhoneTest()
        {
            StandIn.Phone.Reset();
            // _lastStarted is private and static, so it is reached by reflection and set to null
            // before each test.
            typeof(Countdowns).GetField("_lastStarted", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        protected MainViewModel Vm { get { return App.ViewModel; } }

        protected object Page { get { return App.RootFrame.Content; } }

        protected static void Run(Action action)
        {
            // Every UI step goes through here, and an empty Run lets callbacks queued with
            // BeginInvoke execute.
            Deployment.Current.Dispatcher.Run(action);
        }

        /// <summary>Creates the app on the UI thread, raises Launching and opens the start page.</summary>
        protected void Start(string uri = "/Views/MainPage.xaml")
        {
            Run(() =>
            {
                App = new App();
                PhoneApplicationService.Current.RaiseLaunching();
                App.RootFrame.Navigate(new Uri(uri, UriKind.Relative));
            });
        }

        protected static void SaveItems(params CountdownItem[] items)
        {
            var countdowns = new Countdowns();
            foreach (var item in items)
                countdowns.Items.Add(item);
            // Stored as the XML string from Countdowns.GetXml under the same "Items" key the agent
            // tests read, and saved at once.
            IsolatedStorageSettings.ApplicationSettings["Items"] = countdowns.GetXml().ToString();
            IsolatedStorageSettings.ApplicationSettings.Save();
        }

        protected static bool FileExists(string name)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                return store.FileExists(name);
        }

        protected static void DeleteFile(string name)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                store.DeleteFile(name);
        }

        protected static string Front(CountdownItem item)
        {
            // For an item with Guid g this gives Shared\ShellContent\front-g.jpg, the file the pin
            // and agent checks look for.
            return "Shared\\ShellContent\\front-" + item.Guid + ".jpg";
        }
    }
}
