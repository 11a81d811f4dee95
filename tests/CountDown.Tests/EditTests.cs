/*
 * Tests adding, editing, cancelling and deleting countdowns through the view model's commands,
 * starting each time from the single Christmas sample that a first start lists. Each test checks
 * which page is shown after a step, the order of the running list, and the side effects an item
 * carries. Those side effects are the alarm found by the item's Guid, the pinned tile, and the
 * front image under Shared\ShellContent.
 */
using System;
using System.Linq;
using CountDownWP7.Models;
using CountDownWP7.Views;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.GamerServices;
using StandIn;
using Xunit;

namespace CountDown.Tests
{
    /// <summary>Add, edit and delete a countdown.</summary>
    public class EditTests : PhoneTest
    {
        /// <summary>
        /// Casts to AddEditPage, so it can be read only while that page is shown; its text tells a
        /// new item from an edited one.
        /// </summary>
        private string PageTitle
        {
            get { return (string)((Pivot)((AddEditPage)Page).FindName("pivot1")).Title; }
        }

        [Fact]
        public void Add_saves_a_valid_item_and_goes_back()
        {
            Start();
            Run(() => Vm.AddCommand.Execute(null));
            Assert.Equal("NEW COUNTDOWN", PageTitle);

            Run(() =>
            {
                Vm.Countdowns.CurrentItem.Title = "Party";
                Vm.Countdowns.CurrentItem.Value = DateTime.Now.AddDays(2);
                Vm.SaveCommand.Execute(null);
            });

            Assert.IsType<MainPage>(Page);
            // The running list must show the new item, two days away, ahead of the sample.
            Assert.Equal(new[] { "Party", "Christmas" }, Vm.Running.View.Cast<CountdownItem>().Select(i => i.Title).ToArray());
        }

        [Fact]
        public void Save_without_a_title_stays_on_the_page_with_the_item_still_editable()
        {
            Start();
            Run(() => Vm.AddCommand.Execute(null));

            // With no title the save is refused: the edit page stays and the new item is not yet
            // in Items, which still holds only the sample.
            Run(() => Vm.SaveCommand.Execute(null));

            Assert.IsType<AddEditPage>(Page);
            Assert.Single(Vm.Countdowns.Items);

            Run(() =>
            {
                Vm.Countdowns.CurrentItem.Title = "Marathon";
                Vm.SaveCommand.Execute(null);
            });
            Assert.IsType<MainPage>(Page);
            Assert.Equal(2, Vm.Countdowns.Items.Count);

            var item = Vm.Countdowns.Items[0];
            Run(() => Vm.EditCommand.Execute(item));
            Run(() =>
            {
                // Clearing the title of an existing item blocks saving as well; pressing Back then
                // leaves the page and the old title comes back.
                item.Title = "";
                Vm.SaveCommand.Execute(null);
            });
            Assert.IsType<AddEditPage>(Page);

            Run(() => Person.PressBack());
            Assert.IsType<MainPage>(Page);
            Assert.Equal("Christmas", item.Title);
        }

        [Fact]
        public void Cancel_and_the_Back_key_drop_a_new_item()
        {
            Start();
            Run(() => Vm.AddCommand.Execute(null));
            Run(() =>
            {
                Vm.Countdowns.CurrentItem.Title = "Dropped";
                Vm.CancelCommand.Execute(null);
            });
            Assert.IsType<MainPage>(Page);

            // This second round leaves with the Back key instead of Cancel; afterwards neither
            // draft is in Items and no item is current.
            Run(() => Vm.AddCommand.Execute(null));
            Run(() => Vm.Countdowns.CurrentItem.Title = "Dropped");
            Run(() => Person.PressBack());

            Assert.IsType<MainPage>(Page);
            Assert.Single(Vm.Countdowns.Items);
            Assert.Null(Vm.Countdowns.CurrentItem);
        }

        [Fact]
        public void Edit_save_keeps_the_change_sets_the_alarm_again_and_redraws_the_tile()
        {
            Start();
            var item = Vm.Countdowns.Items[0];
            Run(() =>
            {
                Vm.SetAlarmCommand.Execute(item);
                Vm.PinCommand.Execute(item);
            });
            // Deleting the front image the pin wrote lets the last check prove that saving an edit
            // draws it again.
            DeleteFile(Front(item));
            Run(() => Vm.EditCommand.Execute(item));
            Assert.Equal("EDIT COUNTDOWN", PageTitle);

            var date = DateTime.Now.AddDays(40);
            Run(() =>
            {
                item.Title = "Xmas";
                item.Value = date;
                Vm.SaveCommand.Execute(null);
            });

            Assert.IsType<MainPage>(Page);
            Assert.Equal("Xmas", item.Title);
            var alarm = (Alarm)ScheduledActionService.Find(item.Guid.ToString());
            // The alarm keyed by the item's Guid must now begin at the new date, and its content
            // must start with the new title.
            Assert.Equal(date, alarm.BeginTime);
            Assert.StartsWith("Xmas", alarm.Content);
            Assert.True(FileExists(Front(item)));
        }

        [Fact]
        public void Edit_cancel_restores_the_old_values()
        {
            Start();
            var item = Vm.Countdowns.Items[0];
            var date = item.Value;
            Run(() => Vm.EditCommand.Execute(item));
            Run(() =>
            {
                item.Title = "Changed";
                item.Value = date.AddDays(3);
                // Both title and date are changed before cancelling, so both restored values are
                // checked.
                Vm.CancelCommand.Execute(null);
            });

            Assert.IsType<MainPage>(Page);
            Assert.Equal("Christmas", item.Title);
            Assert.Equal(date, item.Value);
        }

        [Theory]
        [InlineData(0, false)]
        [InlineData(1, true)]
        public void Delete_removes_everything_only_when_confirmed(int button, bool kept)
        {
            Start();
            var item = Vm.Countdowns.Items[0];
            Run(() =>
            {
                Vm.SetAlarmCommand.Execute(item);
                Vm.PinCommand.Execute(item);
                Vm.DeleteCommand.Execute(item);
            });
            // Delete first asks through Guide with the buttons delete and cancel, and changes
            // nothing until an answer arrives.
            Assert.Equal(new[] { "delete", "cancel" }, Guide.PendingButtons);

            // Button 0 is delete and 1 is cancel; the empty Run processes the answer, after which
            // the item, its front image, its tile and its alarm must all remain when kept and all
            // be gone otherwise.
            Guide.Answer(button);
            Run(() => { });

            Assert.Equal(kept, Vm.Countdowns.Items.Contains(item));
            Assert.Equal(kept, FileExists(Front(item)));
            Assert.Equal(kept, ShellTile.ActiveTiles.Any(t => t.NavigationUri == item.NavigateUri));
            Assert.Equal(kept, ScheduledActionService.Find(item.Guid.ToString()) != null);
        }
    }
}
