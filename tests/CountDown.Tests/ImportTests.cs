/*
 * Tests the calendar import page against appointments placed in Calendar before the app starts.
 * OpenImport adds three appointments one, two and nine months ahead, starts the app and runs the
 * import command, and Results reads what listBoxResult shows. Tests then search, change the end
 * date, choose a result, and check where saving or cancelling leads.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using CountDownWP7.Views;
using Microsoft.Phone.Controls;
using Microsoft.Phone.UserData;
using StandIn;
using Xunit;

namespace CountDown.Tests
{
    /// <summary>Import a countdown from the calendar.</summary>
    public class ImportTests : PhoneTest
    {
        private ImportPage OpenImport()
        {
            // Added out of date order; the expected results below come back by start date, so
            // Dentist, one month ahead, is first of an unfiltered search.
            Calendar.Appointments.Add(new Appointment { Subject = "Summer party", StartTime = DateTime.Today.AddMonths(2) });
            Calendar.Appointments.Add(new Appointment { Subject = "Dentist", StartTime = DateTime.Today.AddMonths(1) });
            Calendar.Appointments.Add(new Appointment { Subject = "Party next year", StartTime = DateTime.Today.AddMonths(9) });
            Start();
            Run(() => Vm.ImportCommand.Execute(null));
            return Assert.IsType<ImportPage>(Page);
        }

        private static Appointment[] Results(ImportPage page)
        {
            return ((ListBox)page.FindName("listBoxResult")).ItemsSource.Cast<Appointment>().ToArray();
        }

        [Fact]
        public void A_search_filters_the_calendar_by_subject_and_a_new_end_date_searches_again()
        {
            var page = OpenImport();
            var search = (PhoneTextBox)page.FindName("textBoxSearch");
            // This appointment has no subject, so only the blank search at the end can return it,
            // making four results.
            Calendar.Appointments.Add(new Appointment { StartTime = DateTime.Today.AddMonths(3) });

            Run(() =>
            {
                // Upper-case PARTY must match "Summer party"; "Party next year", nine months
                // ahead, must not yet appear because it lies past the initial end date.
                Person.Type(search, "PARTY");
                Person.PressKey(search, Key.Enter);
            });
            Assert.Equal(new[] { "Summer party" }, Results(page).Select(a => a.Subject));

            // Picking an end date a year ahead searches again without Enter, and both party
            // appointments now appear by date.
            Run(() => Person.Pick((DatePicker)page.FindName("datePickerEndDate"), DateTime.Today.AddYears(1)));
            Assert.Equal(new[] { "Summer party", "Party next year" }, Results(page).Select(a => a.Subject));

            Run(() =>
            {
                // A single-space search started from the action icon filters nothing and must
                // return all four appointments.
                Person.Type(search, " ");
                Person.TapActionIcon(search);
            });
            Assert.Equal(4, Results(page).Length);
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public void Select_opens_an_imported_item_and_save_or_cancel_skips_the_import_page(int button)
        {
            var page = OpenImport();
            Run(() => Person.TapActionIcon((PhoneTextBox)page.FindName("textBoxSearch")));
            Run(() =>
            {
                ((ListBox)page.FindName("listBoxResult")).SelectedIndex = 0;
                // Index 0 of the unfiltered list is Dentist; button 0 must open it on the edit
                // page marked as an import.
                Person.Click(page.ApplicationBar.Buttons[0]);
            });
            Assert.IsType<AddEditPage>(Page);
            Assert.True(Vm.Countdowns.CurrentItem.IsImport);
            Assert.Equal("Dentist", Vm.Countdowns.CurrentItem.Title);

            Run(() => (button == 0 ? Vm.SaveCommand : Vm.CancelCommand).Execute(null));

            Assert.IsType<MainPage>(Page);
            Assert.Equal(button == 0, Vm.Countdowns.Items.Any(i => i.Title == "Dentist"));
            // Whether saved or cancelled, the edit page leads to the main page with no back
            // history, so the import page cannot be returned to.
            Assert.False(App.RootFrame.CanGoBack);
        }

        [Fact]
        public void Cancel_on_the_import_page_goes_back()
        {
            var page = OpenImport();

            // Button 1 of the import page's bar cancels, leading back to the main page.
            Run(() => Person.Click(page.ApplicationBar.Buttons[1]));

            Assert.IsType<MainPage>(Page);
        }
    }
}
