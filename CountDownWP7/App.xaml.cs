/*
 * Saves the countdown list as an XML string under the "Items" key of the isolated storage
 * application settings when the app is deactivated or closed. It reloads that list when the app
 * launches, or when it is activated after its instance was not preserved. When the instance was
 * preserved, it raises Reactivated instead, because the objects in memory are still intact. The
 * constructor hooks the unhandled-exception handler, builds the TransitionFrame and makes sure the
 * Shared\ShellContent folder exists. Both unhandled exceptions and failed navigations are passed
 * to LittleWatson.ReportException together with the app version.
 */
using System;
using System.Diagnostics;
using System.Resources;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using CountDownWP7.Resources;
using CountDownWP7.ViewModels;
using ReflectionIT.Phone.Helpers;
using CountDownWP7.Models;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Scheduler;

namespace CountDownWP7
{
    public partial class App : Application
    {
        /// <summary>
        /// Raised only when activation finds the instance preserved, the one case where Restore is
        /// skipped.
        /// </summary>
        public event EventHandler Reactivated;
        protected virtual void OnReactivated()
        {
            // Copying the delegate to a local keeps a subscriber that detaches between the null
            // check and the call from causing a null invocation.
            var handler = Reactivated;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public PhoneApplicationFrame RootFrame { get; private set; }

        public App()
        {
            UnhandledException += Application_UnhandledException;

            // The frame rate counter is turned on only while a debugger is attached.
            if (Debugger.IsAttached)
            {
                Application.Current.Host.Settings.EnableFrameRateCounter = true;
            }

            InitializeComponent();
            InitializePhoneApplication();

            // Shared content folder does not exist by default 
            using (var storage = System.IO.IsolatedStorage.IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!storage.DirectoryExists("Shared\\ShellContent"))
                {
                    storage.CreateDirectory("Shared\\ShellContent");
                }
            }
                        
        }

        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            Restore(true);
        }

        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            // A false IsApplicationInstancePreserved means the process was torn down, so the view
            // model is new and must be reloaded from settings. A true value means the in-memory
            // list survived, so listeners are notified instead.
            if(!e.IsApplicationInstancePreserved)
            {
                Restore(false);
            }
            else
            {
                OnReactivated();
            }
        }

        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
            // Saving here as well as on Closing keeps the list if the deactivated app is later
            // ended without a Closing event.
            Save();
        }

        private void Application_Closing(object sender, ClosingEventArgs e)
        {
            Save();
        }

        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            LittleWatson.ReportException(e.Exception, "Countdown version: " + Application.Current.GetVersion());
            if (Debugger.IsAttached)
            {
                // A navigation has failed; break into the debugger
                Debugger.Break();
            }
        }

        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            LittleWatson.ReportException(e.ExceptionObject, "Countdown version: " + Application.Current.GetVersion());

            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                Debugger.Break();
            }
        }

        #region Phone application initialization

        /// <summary>
        /// Guards InitializePhoneApplication so that only one frame is ever created and wired.
        /// </summary>
        private bool phoneApplicationInitialized = false;

        private void InitializePhoneApplication()
        {
            if (phoneApplicationInitialized)
                return;

            RootFrame = new TransitionFrame();
            // RootVisual is assigned only after the first navigation completes, so the frame is
            // not shown before a page has loaded.
            RootFrame.Navigated += CompleteInitializePhoneApplication;
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            phoneApplicationInitialized = true;
        }

        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;
            // Detaching after the first call makes the RootVisual assignment run once.
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        #endregion

        public MainViewModel ViewModel
        {
            get
            {
                // Looked up from the application resources by key; the as-cast yields null if the
                // entry is missing or has another type.
                return this.Resources["MainViewModel1"] as MainViewModel;
            }
        }


        private void Restore(bool launching)
        {
           try
            {
                // LastStarted is stamped with the current time on every restore, before any items
                // are loaded.
                Countdowns.LastStarted = DateTime.Now;

                MainViewModel vm = ViewModel;
                
               
                //Restore Items
                var appsettings = GetStateStore();
                // On a first run there is no "Items" key, so the view model keeps the list it
                // already has.
                if (appsettings.ContainsKey("Items"))
                {
                    var xml = appsettings["Items"] as string;

                    vm.Countdowns.SetXml(xml);
                }
            }
            catch (Exception)
            {
                // A failure while reading or parsing is swallowed apart from the debugger break,
                // and the app continues with whatever was loaded.
                Debugger.Break();
            }
        }

     
        private void Save()
        {
            try
            {
                MainViewModel vm = ViewModel;

                //Save Items
                var xml = vm.Countdowns.GetXml().ToString();

                var appSettings = GetStateStore();
                appSettings["Items"] = xml;
                // Writes the settings dictionary to storage at once, so the XML survives if the
                // process is ended after deactivation.
                IsolatedStorageSettings.ApplicationSettings.Save();


                // Tiles are refreshed only after the list has been saved; an exception in an
                // earlier step skips them.
                vm.Countdowns.UpdateTiles();

            }
            catch (Exception)
            {
                Debugger.Break();
            }
        }



        /// <summary>
        /// Save and Restore both go through this method, so they read and write the same dictionary
        /// under the "Items" key.
        /// </summary>
        public static IDictionary<string, object> GetStateStore()
        {
            return IsolatedStorageSettings.ApplicationSettings;
        }
    }
}
