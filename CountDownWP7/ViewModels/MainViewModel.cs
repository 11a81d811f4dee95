/*
 * Main view model that keeps the countdown list and exposes it through two filtered, sorted views:
 * Running (not expired) and Expired. Its commands navigate between pages, toggle live tiles and
 * alarms, confirm deletes and share links. Adding and editing go through Countdowns.CurrentItem
 * with IEditableObject. BeginEdit is called before AddEditPage opens, then Save commits with
 * EndEdit or Cancel rolls back with CancelEdit, and CurrentItem is cleared afterwards. Add and
 * Edit are gated by a trial check. The constructor also schedules the background agent.
 */
using System.Windows.Controls;
using CountDownWP7.Models;
using CountDownWP7.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using CountDownWP7.Resources;
using GalaSoft.MvvmLight.Command;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Marketplace;
using ReflectionIT.Phone.Helpers;
using SlickThought.Phone;

namespace CountDownWP7.ViewModels
{
    public class MainViewModel : ObservableObject
    {
        /// <summary>
        /// Both views read Items from this object, so replacing it after construction leaves
        /// Running and Expired bound to the old list.
        /// </summary>
        public Countdowns Countdowns { get; set; }
        public CollectionViewSource Running { get; set; }
        public CollectionViewSource Expired { get; set; }

        public ICommand SetAlarmCommand { get; private set; }
        public ICommand PinCommand { get; private set; }
        public ICommand ImportCommand { get; private set; }
        public ICommand AddCommand { get; private set; }
        public ICommand EditCommand { get; private set; }
        public ICommand ShareCommand { get; private set; }
        public ICommand DeleteCommand { get; private set; }
        public ICommand OpenCommand { get; private set; }
        public ICommand SaveCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }
        public ICommand AboutCommand { get; private set; }
        public ICommand OpenMarketplaceCommand { get; private set; }

        public NavigationService Navigator = new NavigationService();

        public MainViewModel()
        {
            this.Countdowns = new Countdowns();

            this.Running = new CollectionViewSource();
            this.Running.Source = this.Countdowns.Items;
            // Ascending by Value puts the nearest end time first among running countdowns.
            this.Running.SortDescriptions.Add(new SortDescription("Value", ListSortDirection.Ascending));
            this.Running.Filter += delegate(object sender, FilterEventArgs e)
            {
                // Null items are rejected before the cast. The filter runs again only when Refresh
                // is called, or when the view itself re-evaluates.
                e.Accepted = e.Item != null && !(e.Item as CountdownItem).IsExpired;
            };

            this.Expired = new CollectionViewSource();
            this.Expired.Source = this.Countdowns.Items;
            // Descending order lists the most recently expired countdown first.
            this.Expired.SortDescriptions.Add(new SortDescription("Value", ListSortDirection.Descending));
            this.Expired.Filter += delegate(object sender, FilterEventArgs e)
            {
                e.Accepted = e.Item != null && (e.Item as CountdownItem).IsExpired;
            };

            // Picks the next 25 December. On 26 December it moves to next year's date. On the 25th
            // itself it stays, because the comparison is strictly greater.
            DateTime christmas = new DateTime(DateTime.Today.Year, 12, 25);
            if (DateTime.Today > christmas)
            {
                christmas = christmas.AddYears(1);
            }
            this.Countdowns.Items.Add(new CountdownItem { Title = "Christmas", Value = christmas});

            if (System.ComponentModel.DesignerProperties.IsInDesignTool)
            {
                // Designtime:
                this.Countdowns.Items.Add(new CountdownItem { Title = "Sinterklaas", Value = new DateTime(2010, 12, 5, 19, 0, 0) });

                // Adds five design-time items, running from two hours before now to two hours
                // after.
                for (int i = -2; i < 3; i++ )
                {
                    this.Countdowns.Items.Add(new CountdownItem { Title = "Next Hour " + i, Value = DateTime.Now.AddHours(i)});
                }
            }

            this.PinCommand = new RelayCommand<CountdownItem>(OnPin);
            this.SetAlarmCommand = new RelayCommand<CountdownItem>(OnSetAlarm);
            this.AddCommand = new RelayCommand(OnAdd);
            this.EditCommand = new RelayCommand<CountdownItem>(OnEdit);
            this.ShareCommand = new RelayCommand<CountdownItem>(OnShare);
            this.DeleteCommand = new RelayCommand<CountdownItem>(OnDelete);
            this.OpenCommand = new RelayCommand<CountdownItem>(OnOpen);
            this.SaveCommand = new RelayCommand(OnSave);
            this.CancelCommand = new RelayCommand(OnCancel);
            this.AboutCommand = new RelayCommand(OnAbout);
            this.OpenMarketplaceCommand = new RelayCommand(OnOpenMarketplace);
            this.ImportCommand = new RelayCommand(OnImport);
            // Runs on every construction, so the agent is removed and added again each time.
            CreateTask();
            Countdowns.LastStarted = DateTime.Now;
        }
        /// <summary>
        /// Re-runs both filters and sorts, so an item whose Value changed lands in the right list
        /// and position.
        /// </summary>
        private void Refresh()
        {
            this.Expired.View.Refresh();
            this.Running.View.Refresh();
        }

        /// <summary>
        /// Acts as a toggle. A pinned item stops its tile schedule, otherwise the front image is
        /// created before the live tile.
        /// </summary>
        private void OnPin(CountdownItem item)
        {
            if (item.IsLiveTile)
            {
                item.StopTileSchedule();
            }
            else
            {
                item.CreateFrontImage();
                System.Threading.Thread.Sleep(500);
                item.CreateLiveTile();
            }
        }
        /// <summary>
        /// CheckTrial(true) counts this add as a trial usage. The new item gets BeginEdit so Cancel
        /// can roll it back. It is not in Items yet, which is how OnSave later tells an add from an
        /// edit.
        /// </summary>
        private void OnAdd()
        {
            if (CheckTrial(true))
            {
                this.Countdowns.CurrentItem = new CountdownItem();
                ((IEditableObject)this.Countdowns.CurrentItem).BeginEdit();
                try
                {
                    // The add=true query tells AddEditPage it is creating an item. Navigation
                    // errors are swallowed and the edit stays open.
                    this.Navigator.NavigateTo(new Uri("/Views/AddEditPage.xaml?add=true", UriKind.Relative));
                }
                catch { }
            }
        }
        private void OnEdit(CountdownItem item)
        {
            // Passes false, so editing checks the trial without counting a usage.
            if (CheckTrial(false))
            {
                if (item != null)
                {
                    // BeginEdit snapshots the item so CancelEdit can restore its old values.
                    this.Countdowns.CurrentItem = item;
                    ((IEditableObject)item).BeginEdit();
                    try
                    {
                        this.Navigator.NavigateTo(new Uri("/Views/AddEditPage.xaml", UriKind.Relative));
                    }
                    catch { }
                }
            }
        }
        /// <summary>
        /// Deletion happens only after the user picks "delete" in an asynchronous message box. Null
        /// items are ignored.
        /// </summary>
        private void OnDelete(CountdownItem item)
        {
            #region Confirm
            if (item != null)
            {
                String caption = "Delete";
                String message = string.Format("Delete '{0}' countdown?", item.Title);
                List<string> buttons = new List<string>();
                buttons.Add("delete");
                buttons.Add("cancel");

                Microsoft.Xna.Framework.GamerServices.Guide.BeginShowMessageBox(
                       caption, /* Title of the MessageBox */
                       message, /* Body of the message being shown */
                       buttons,  /* button texts */
                       0,  /* the button to give focus */
                       Microsoft.Xna.Framework.GamerServices.MessageBoxIcon.Error,
                       delegate(IAsyncResult asyncResult)
                       {
                           // The result is the index of the chosen button. Index 0 is "delete",
                           // matching the order of the buttons list, and a dismissed box yields
                           // null.
                           int? response = Microsoft.Xna.Framework.GamerServices.Guide.EndShowMessageBox(asyncResult);

                           if (response == 0)
                           {
                               // The callback may not run on the UI thread, so the tile, alarm and
                               // collection changes are marshalled to the dispatcher.
                               Deployment.Current.Dispatcher.BeginInvoke(
                                   () =>
                                   {
                                       // Tile images, tile schedule and alarm are cleaned up
                                       // before the item leaves the list.
                                       item.DeleteTileImages();
                                       if (item.IsLiveTile)
                                           item.StopTileSchedule();
                                       if (item.IsAlarm)
                                           item.RemoveAlarm();
                                       this.Countdowns.Items.Remove(item);
                                   });
                           }
                       },
                       null);
            }
            #endregion
        }
        private void OnOpen(CountdownItem item)
        {
            // CurrentItem is set even when item is null, but navigation only happens for a real
            // item.
            this.Countdowns.CurrentItem = item;
            if (item != null)
            {
                try
                {
                    this.Navigator.NavigateTo(new Uri("/Views/CountdownPage.xaml", UriKind.Relative));
                }
                catch { }
            }
        }
        
        
        private void OnAbout()
        {
            try
            {
                this.Navigator.NavigateTo(new Uri("/Views/AboutPage.xaml", UriKind.Relative));
            }
            catch { }
        }
        private void OnImport()
        {
            try
            {
                this.Navigator.NavigateTo(new Uri("/Views/ImportPage.xaml", UriKind.Relative));
            }
            catch { }
        }
        private void OnOpenMarketplace()
        {
            try
            {
                MarketplaceDetailTask marketplaceDetailTask = new MarketplaceDetailTask();
                marketplaceDetailTask.Show();
            }
            catch { }
        }
        /// <summary>
        /// Acts as a toggle between removing and setting the alarm.
        /// </summary>
        private void OnSetAlarm(CountdownItem item)
        {
            if (item.IsAlarm)
            {
                item.RemoveAlarm();
            }
            else
            {
               item.SetAlarm();
            }
        }
        


        private void OnSave()
        {
            try
            {
                CountdownItem current = this.Countdowns.CurrentItem;
                if (current != null)
                {
                    // An item already in Items is an edit, while one not yet in it comes from Add
                    // or import and is inserted.
                    if (this.Countdowns.Items.Contains(current))
                    {
                        OnUpdate();
                    }
                    else
                    {
                        OnInsert();
                    }
                }
            }
            catch { }
            
        }
        private void OnInsert()
        {
            try
            {
                CountdownItem current = this.Countdowns.CurrentItem;
                if (current != null && current.IsValid)
                {
                    // For an import, the entry below AddEditPage is dropped, so GoBack lands one
                    // page further back.
                    if (current.IsImport)
                        this.Navigator.RemoveBackEntry();
                    ((IEditableObject)current).EndEdit();
                    this.Navigator.GoBack();
                    // The item is added after navigating back. An item that is null or not valid
                    // keeps its open edit and stays on the page as the CurrentItem.
                    this.Countdowns.Items.Add(current);
                    Refresh();
                    this.Countdowns.CurrentItem = null;
                }
            }
            catch { }
        }
        private void OnUpdate()
        {
            try
            {
                CountdownItem current = Countdowns.CurrentItem;
                if (current != null && current.IsValid)
                {
                    // A changed date needs a new alarm, so an existing alarm is removed and set
                    // again; IsAlarm is true again only if the new alarm could be added.
                    if (current.IsAlarm)
                    {
                        current.RemoveAlarm();
                        current.SetAlarm();
                    }
                    ((IEditableObject)current).EndEdit();
                    Refresh();
                    this.Navigator.GoBack();
                    this.Countdowns.CurrentItem = null;
                }
            }
            catch { }
        }
        /// <summary>
        /// CancelEdit restores the values saved by BeginEdit. A new item is simply never added to
        /// Items. GoBack and clearing CurrentItem happen even when no item is being edited.
        /// </summary>
        private void OnCancel()
        {
            if (this.Countdowns.CurrentItem != null)
            {
                if (this.Countdowns.CurrentItem.IsImport)
                    this.Navigator.RemoveBackEntry();
                ((IEditableObject)this.Countdowns.CurrentItem).CancelEdit();
            }
            this.Navigator.GoBack();
            this.Countdowns.CurrentItem = null;
        }

        /// <summary>
        /// Returns true when not in trial, when the trial has not expired, or when the user opened
        /// the marketplace and the license is no longer a trial.
        /// </summary>
        public bool CheckTrial(bool increment)
        {
            if (TrialManager.Current.IsTrial())
            {
                // The count is raised before IsExpired is read, so the usage being started counts
                // toward expiry.
                if (increment)
                {
                    (TrialManager.Current.ApplicationPolicy as UsageExpirationPolicy).UsageCount += 1;
                }
                if (TrialManager.Current.IsTrial() && TrialManager.Current.IsExpired)
                {
                    if (MessageBox.Show(string.Format(Resources.ApplicationStrings.TextTrialEnd, 3),
                       Resources.ApplicationStrings.TextTrialEndCaption, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                    {
                        // Opens the marketplace page, then re-reads the license. If it is still a
                        // trial, the action is blocked; otherwise it falls through to return true.
                        OpenMarketplaceCommand.Execute(null);
                        LicenseInformation licenseInfo = new LicenseInformation();
                        if (licenseInfo.IsTrial())
                            return false;
                    }
                    else
                    {
                        return false;
                    }

                }
            }
            return true;
        }

        public void CreateTask()
        {

            try
            {
                // If the task already exists and background agents are enabled for the
                // application, you must remove the task and then add it again to update 
                // the schedule
                PeriodicTask periodicTask =
                    ScheduledActionService.Find("CountdownAgent") as PeriodicTask;

                if (periodicTask != null)
                {
                    ScheduledActionService.Remove("CountdownAgent");
                }

                // The name must match the one used by Find and Remove above.
                periodicTask = new PeriodicTask("CountdownAgent");
                periodicTask.Description = "Countdown Live Tile updater";

                // Place the call to Add in a try block in case the user has disabled agents.
                ScheduledActionService.Add(periodicTask);

            }
            catch (InvalidOperationException)
            {
                // The failure only shows a message, and the constructor carries on.
                MessageBox.Show("Can't schedule agent; either there are too many other agents scheduled or you have disabled this agent in Settings.");
            }
        }


        private void OnShare(CountdownItem item)
        {
            // Title and date are escaped so that spaces, slashes, colons and the plus sign of the
            // offset survive as query data. The "zzz" part adds the UTC offset: a Value at 7 pm in
            // UTC+1 gives "19:00:00 +01:00" before escaping.
            string escaped = string.Format("http://www.countdown-share.example/WindowsPhone/Countdown/?title={0}&date={1}", Uri.EscapeDataString(item.Title), Uri.EscapeDataString(item.Value.ToString("yyyy/MM/dd H:mm:ss zzz")));
            ShareLinkTask shareLinkTask = new ShareLinkTask();
            shareLinkTask.Title = "Countdown to " + item.Title;
            shareLinkTask.LinkUri = new Uri(escaped);
            shareLinkTask.Show();
        }
    }

}
