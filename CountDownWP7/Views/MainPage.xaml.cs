/*
 * Code-behind for the main countdown list, with a MainViewModel as its DataContext. During a
 * trial, the constructor adds a Buy menu item bound to OpenMarketplaceCommand; otherwise it hides
 * the ad control. When the page is reached with a guid query parameter, the matching countdown is
 * opened through OpenCommand, and only on the first navigation. Tapping a row opens its
 * CountdownItem through the same command.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using CountDownWP7.Models;
using CountDownWP7.ViewModels;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using ReflectionIT.Phone.Controls;
using ReflectionIT.Phone.Helpers;
using SlickThought.Phone;

namespace CountDownWP7.Views
{
    public partial class MainPage : PhoneApplicationPage
    {
        public MainPage()
        {
            InitializeComponent();

            var vm = this.DataContext as MainViewModel;

            if (TrialManager.Current.IsTrial())
            {
                this.BindableApplicationBar1.MenuItems.Add(new BindableApplicationBarMenuItem() { Text = "Buy", Command = vm.OpenMarketplaceCommand });
            }
            else
            {
                this.MyAdControl.Visibility = Visibility.Collapsed;
            }

            LittleWatson.CheckForPreviousException("Countdown");
        }

        /// <summary>
        /// Set once the guid link has been handled, so coming back to this page instance does not
        /// open the countdown again.
        /// </summary>
        private bool _navigated = false;
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
        }


        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            var qs = this.NavigationContext.QueryString;

            if (qs.ContainsKey("guid") && !_navigated)
            {
                // Guid.Parse throws a FormatException if the query value is not a valid GUID.
                var guid = Guid.Parse(qs["guid"]);
                _navigated = true;

                var vm = this.DataContext as MainViewModel;

                // FirstOrDefault gives null when no countdown has this Guid, and that null is
                // passed to OpenCommand as it is.
                var ci = vm.Countdowns.Items.FirstOrDefault(i => guid == i.Guid);

                vm.OpenCommand.Execute(ci);
            }
        }

        private void StackPanel_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            var vm = this.DataContext as MainViewModel;
            if (vm != null)
            {
                // Taps whose source element has no CountdownItem as DataContext are ignored.
                var ci = (e.OriginalSource as FrameworkElement).DataContext as CountdownItem;
                if (ci != null)
                {
                    vm.OpenCommand.Execute(ci);
                }
            }
        }
    }
}
