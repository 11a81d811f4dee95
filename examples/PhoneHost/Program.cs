// The host's part of the phone, on the stand-in: starts the app as the phone does, or runs its
// background agent once. Not the product.
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Xml.Linq;
using CountDownWP7;
using CountDownWP7.Models;
using CountDownWP7.ViewModels;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;

namespace PhoneHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var manifest = XElement.Load(typeof(App).Assembly.GetManifestResourceStream("Properties/WMAppManifest.xml"));
            if (args.Length > 0 && args[0] == "agent")
                RunAgent(manifest);
            else
                StartApp(manifest, args.Length > 0 ? args[0] : null);
            return 0;
        }

        /// <summary>Creates the app on the UI thread, launches it at its start page, shows the main page's lists and closes it.</summary>
        private static void StartApp(XElement manifest, string uri)
        {
            var dispatcher = Deployment.Current.Dispatcher;
            App app = null;
            dispatcher.Run(() =>
            {
                app = new App();
                PhoneApplicationService.Current.RaiseLaunching();
                var startPage = (string)manifest.Descendants("DefaultTask").First().Attribute("NavigationPage");
                app.RootFrame.Navigate(new Uri(uri ?? "/" + startPage, UriKind.Relative));
            });

            dispatcher.Run(() =>
            {
                var vm = app.ViewModel;
                Console.WriteLine("Page: " + app.RootFrame.CurrentSource);
                Print("Running", vm.Running.View);
                Print("Expired", vm.Expired.View);
                foreach (var text in MessageBox.Shown)
                    Console.WriteLine("Message: " + text);
                PhoneApplicationService.Current.RaiseClosing();
            });
        }

        private static void Print(string name, System.Collections.IEnumerable items)
        {
            Console.WriteLine(name + ":");
            foreach (CountdownItem item in items)
                Console.WriteLine("  {0}  {1:yyyy-MM-dd HH:mm}  {2} {3} {4} {5}", item.Title, item.Value, item.ValueLeft, item.TextLeft, item.ValueRight, item.TextRight);
        }

        /// <summary>Runs the agent named in the manifest once, off the UI thread, then shows the tiles.</summary>
        private static void RunAgent(XElement manifest)
        {
            var agentElement = manifest.Descendants("BackgroundServiceAgent").First();
            var assembly = Assembly.Load((string)agentElement.Attribute("Source"));
            var agent = (ScheduledTaskAgent)Activator.CreateInstance(assembly.GetType((string)agentElement.Attribute("Type"), true));
            agent.Invoke(new PeriodicTask((string)agentElement.Attribute("Name")));
            Console.WriteLine("Agent completed: " + agent.IsCompleted);
            foreach (var tile in ShellTile.ActiveTiles)
                Console.WriteLine("Tile {0}: {1} | back: {2} / {3}", tile.NavigationUri, tile.BackgroundImage, tile.BackTitle, tile.BackContent);
        }
    }
}
