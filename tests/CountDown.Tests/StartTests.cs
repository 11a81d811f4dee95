/*
 * Tests starting, leaving and coming back to the app. A first start must list only a Christmas
 * sample and register the CountdownAgent periodic task. Saved items return split into a running
 * and an expired list. Deactivated or Closing must save an item being added or edited, and a new
 * App activated with false restores it. Activated with true keeps the objects in memory, and a
 * start URI with a guid opens that countdown.
 */
using System;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Xml.Linq;
using CountDownWP7.Models;
using CountDownWP7.Views;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;
using Xunit;

namespace CountDown.Tests
{
    /// <summary>Start, leave and come back, start from a pinned tile.</summary>
    public class StartTests : PhoneTest
    {
        /// <summary>
        /// A negative number of days puts the item in the past, among the expired ones.
        /// </summary>
        private static CountdownItem Item(string title, double days)
        {
            return new CountdownItem { Title = title, Value = DateTime.Now.AddDays(days) };
        }

        private string[] Titles(System.Collections.IEnumerable view)
        {
            return view.Cast<CountdownItem>().Select(i => i.Title).ToArray();
        }

        [Fact]
        public void First_start_lists_the_Christmas_sample_and_registers_the_agent()
        {
            Start();

            Assert.IsType<MainPage>(Page);
            Assert.Equal(new[] { "Christmas" }, Titles(Vm.Running.View));
            Assert.Empty(Vm.Expired.View);
            Assert.IsType<PeriodicTask>(ScheduledActionService.Find("CountdownAgent"));
        }

        [Fact]
        public void Start_restores_saved_items_running_soonest_first_and_expired_latest_first()
        {
            // Saved out of order: running items must come back soonest first (Soon at 1 day, Later
            // at 5) and expired ones latest first (Old at -5 before Older at -10).
            SaveItems(Item("Later", 5), Item("Older", -10), Item("Soon", 1), Item("Old", -5));

            Start();

            Assert.Equal(new[] { "Soon", "Later" }, Titles(Vm.Running.View));
            Assert.Equal(new[] { "Old", "Older" }, Titles(Vm.Expired.View));
        }

        [Fact]
        public void Deactivation_saves_a_new_item_being_added_and_a_new_instance_restores_it()
        {
            Start();
            Run(() => Vm.AddCommand.Execute(null));
            Run(() =>
            {
                Vm.Countdowns.CurrentItem.Title = "Draft";
                PhoneApplicationService.Current.RaiseDeactivated();
            });

            var xml = XElement.Parse((string)IsolatedStorageSettings.ApplicationSettings["Items"]);
            // The item being added is saved in an EditObject element apart from the list, which
            // fits its coming back as current while not being in Items.
            Assert.Equal("Draft", (string)xml.Element("EditObject").Element("Item").Attribute("Title"));

            Run(() =>
            {
                // A new App with Activated(false) must rebuild its state from settings rather than
                // from the earlier instance.
                App = new CountDownWP7.App();
                PhoneApplicationService.Current.RaiseActivated(false);
            });
            Assert.Equal("Draft", Vm.Countdowns.CurrentItem.Title);
            Assert.DoesNotContain(Vm.Countdowns.CurrentItem, Vm.Countdowns.Items);
        }

        [Fact]
        public void Closing_saves_an_edit_in_progress_that_cancel_undoes_after_a_restart()
        {
            Start();
            var item = Vm.Countdowns.Items[0];
            Run(() => Vm.EditCommand.Execute(item));
            Run(() =>
            {
                item.Title = "Changed";
                PhoneApplicationService.Current.RaiseClosing();
            });

            Run(() =>
            {
                App = new CountDownWP7.App();
                PhoneApplicationService.Current.RaiseActivated(false);
            });
            var restored = Vm.Countdowns.CurrentItem;
            // An edit in progress comes back as the very instance held in Items, and its values
            // from before the edit survive too, so CancelEdit after the restart restores
            // Christmas.
            Assert.Same(Vm.Countdowns.Items[0], restored);
            Assert.Equal("Changed", restored.Title);

            Run(() => ((System.ComponentModel.IEditableObject)restored).CancelEdit());
            Assert.Equal("Christmas", restored.Title);
        }

        [Fact]
        public void A_preserved_instance_is_reactivated_without_reloading()
        {
            Start();
            var reactivated = false;
            App.Reactivated += (sender, e) => reactivated = true;
            // Settings are overwritten with an empty root before activating; still finding the one
            // item shows that a preserved instance does not reload from settings.
            IsolatedStorageSettings.ApplicationSettings["Items"] = "<Root />";

            Run(() => PhoneApplicationService.Current.RaiseActivated(true));

            Assert.True(reactivated);
            Assert.Single(Vm.Countdowns.Items);
        }

        [Fact]
        public void Starting_from_a_pinned_tile_opens_that_countdown_once()
        {
            var pinned = Item("Pinned", 3);
            SaveItems(Item("Other", 2), pinned);

            // The guid in the query string must open CountdownPage for that item, and Back must
            // then lead to the main page.
            Start("/Views/MainPage.xaml?guid=" + pinned.Guid);

            Assert.IsType<CountdownPage>(Page);
            Assert.Equal(pinned.Guid, Vm.Countdowns.CurrentItem.Guid);

            Run(() => StandIn.Person.PressBack());
            Assert.IsType<MainPage>(Page);
        }
    }
}
