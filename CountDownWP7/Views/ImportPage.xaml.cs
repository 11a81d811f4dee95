/*
 * Lets the user pick a calendar appointment and turn it into a new countdown. A search asks
 * Appointments.SearchAsync for entries from today up to the chosen end date, which defaults to six
 * months ahead. The completion handler filters the results by the search box text and fills the
 * list. After the first search, changing the end date runs the search again. Choosing an item by
 * button or tap runs CheckTrial, builds a CountdownItem flagged IsImport, begins editing it and
 * navigates to the add page.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using CountDownWP7.ViewModels;
using Microsoft.Phone.Controls;
using Microsoft.Phone.UserData;
using CountDownWP7.Models;
using System.Collections.Generic;
using System.Windows.Controls;

namespace CountDownWP7.Views
{
    public partial class ImportPage : PhoneApplicationPage
    {
        private Appointments _appointments = new Appointments();

        /// <summary>
        /// Becomes true on the first search, so the default end date set in the constructor does
        /// not start a search by itself.
        /// </summary>
        private bool _searched;

        public ImportPage()
        {
            InitializeComponent();
            _appointments.SearchCompleted += _appointments_SearchCompleted;
            datePickerEndDate.Value = DateTime.Today.AddMonths(6);
        }

      

        void _appointments_SearchCompleted(object sender, AppointmentsSearchEventArgs e)
        {
            // The progress indicator is hidden before filtering, so it also disappears if
            // filtering throws.
            progressSearch.IsVisible = false;

            try
            {
                var results = GetSearchResult(e.Results);

                listBoxResult.ItemsSource = results;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "error", MessageBoxButton.OK);
            }
        }

        private Appointment[] GetSearchResult(IEnumerable<Appointment> results)
        {
            // Both sides are lowercased, which makes the match case-insensitive: "birth" matches
            // the subject "Team Birthday".
            var searchtext = textBoxSearch.Text.ToLower();
            if (string.IsNullOrWhiteSpace(searchtext))
            {
                // Empty or whitespace-only text applies no filter and returns every appointment
                // found.
                return results.ToArray();
            }
            else
            {
                // A null Subject counts as an empty string, so appointments without a subject do
                // not throw here and only match when no filter applies.
                return results.ToArray().Where(r => (r.Subject ?? string.Empty).ToLower().Contains(searchtext)).ToArray();
            }

        }

        private void Search_Tapped(object sender, EventArgs e)
        {
            Search();
        }

        private void Search()
        {
            try
            {
                listBoxResult.Focus();
                _searched = true;
                // The range always starts today, so past appointments are never offered. A date
                // picker with no value makes .Value throw, and the catch below reports it.
                _appointments.SearchAsync(DateTime.Today, datePickerEndDate.Value.Value, null);
                // The progress indicator is shown only once SearchAsync has accepted the request.
                progressSearch.IsVisible = true;
            }
            catch (Exception ex)
            {
                progressSearch.IsVisible = false;
                MessageBox.Show(ex.Message, "error", MessageBoxButton.OK);
            }
        }

        private void datePickerEndDate_ValueChanged(object sender, DateTimeValueChangedEventArgs e)
        {
            if (_searched)
            {
                Search();
            }
        }

        private void textBoxSearch_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Search();
            }
        }

        private void ButtonSelect_Click(object sender, EventArgs e)
        {
            SelectAppointment();
        }

        private void SelectAppointment()
        {
            // The pattern match does nothing when no appointment is selected.
            if (listBoxResult.SelectedItem is Appointment item)
            {
                var viewModel = (Application.Current as App).ViewModel;
                
                // The item is created only when CheckTrial(true) returns true.
                if (viewModel.CheckTrial(true))
                {
                    viewModel.Countdowns.CurrentItem = new CountdownItem()
                    {
                        Value = item.StartTime,
                        Title = item.Subject,
                        IsImport = true
                    };
                    ((IEditableObject)viewModel.Countdowns.CurrentItem).BeginEdit();
                    // A failing navigation is ignored, and CurrentItem stays set and in edit mode.
                    try
                    {
                        viewModel.Navigator.NavigateTo(new Uri("/Views/AddEditPage.xaml?add=true", UriKind.Relative));
                    }
                    catch 
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Runs the action once on the UI thread after the given delay; a period of 0 stops the
        /// timer from repeating, and the action on the UI thread disposes the timer, which keeps
        /// it referenced until then.
        /// </summary>
        public void StartDelayed(Action action, int milliseconds)
        {
            Timer timer = null;
            // The timer is declared before it is assigned so that the callback can reach it
            // through the closure and dispose it.
            timer = new Timer(state =>
            {
                Dispatcher.BeginInvoke(() =>
                {
                    timer.Dispose();
                    action();
                });
            }, null, milliseconds, 0);
        }

        private void ButtonCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // If GoBack throws, the exception is ignored and the page stays open.
                NavigationService.GoBack();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Tapping an appointment does the same as the select button.
        /// </summary>
        private void Appointment_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            SelectAppointment();
        }
    }
}
