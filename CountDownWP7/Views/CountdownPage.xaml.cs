/*
 * Code-behind for a page that shows the current countdown of the MainViewModel in its DataContext.
 * Navigating to the page calls BeginEdit on that item through IEditableObject, and leaving the
 * page calls CancelEdit on it, so each visit opens and closes one edit session. A double tap
 * cycles the item's clock type.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using CountDownWP7.ViewModels;
using Microsoft.Phone.Controls;

namespace CountDownWP7.Views
{
    public partial class CountdownPage : PhoneApplicationPage
    {
        public CountdownPage()
        {
            InitializeComponent();
        }

        private void GestureListener_DoubleTap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            var vm = this.DataContext as MainViewModel;
            // Cycles ClockType through 0 to 3: 2 becomes 3, while 3 or any larger value wraps back
            // to 0.
            if (vm.Countdowns.CurrentItem.ClockType < 3)
            {
                vm.Countdowns.CurrentItem.ClockType += 1;
            }
            else
            {
                vm.Countdowns.CurrentItem.ClockType = 0;
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // If the DataContext or the current item is null, the exception is discarded after the
            // base navigation call has run.
            try
            {
                base.OnNavigatedFrom(e);
                var vm = this.DataContext as MainViewModel;
                ((IEditableObject)vm.Countdowns.CurrentItem).CancelEdit();
            }
            catch { }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            try
            {
                base.OnNavigatedTo(e);
                var vm = this.DataContext as MainViewModel;
                ((IEditableObject)vm.Countdowns.CurrentItem).BeginEdit();
            }
            catch
            { }
        }
    }
}
