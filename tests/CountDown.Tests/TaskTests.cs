/*
 * Tests the phone-task features by driving view-model commands and page controls, then checking
 * what the launchers recorded, the isolated store and the scheduled action service. The features
 * covered are choosing a back-tile photo, toggling an alarm, sharing a link and the about page.
 * Each test calls Start before touching Vm or Page, and performs UI actions inside Run.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using CountDownWP7.Views;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Tasks;
using StandIn;
using Xunit;

namespace CountDown.Tests
{
    /// <summary>Back-tile picture, alarm, share and about.</summary>
    public class TaskTests : PhoneTest
    {
        /// <summary>
        /// Encodes a blank 40x30 bitmap as a JPEG at quality 90 and rewinds the stream. Without
        /// resetting Position, the chooser result would be read from the end and yield no bytes.
        /// </summary>
        private static MemoryStream Photo()
        {
            var photo = new MemoryStream();
            new WriteableBitmap(40, 30).SaveJpeg(photo, 40, 30, 0, 90);
            photo.Position = 0;
            return photo;
        }

        [Fact]
        public void A_chosen_back_picture_is_stored_and_shown_and_a_cancelled_choice_writes_nothing()
        {
            Start();
            var item = Vm.Countdowns.Items[0];
            Run(() => Vm.EditCommand.Execute(item));
            var control = (LiveTileControl)((AddEditPage)Page).FindName("liveTileControl");
            // The view binds the control to the current item; the binding engine is not rebuilt.
            Run(() => control.DataContext = item);
            var choose = (Button)control.FindName("buttonChoose");

            // A chooser completed with null acts as a cancelled choice, so no back-tile file may
            // exist afterwards.
            Run(() => Person.Tap(choose));
            Run(() => Launchers.ChoosePhoto(null));
            Assert.False(FileExists(item.BackTileFileName));

            Run(() => Person.Tap(choose));
            // Two taps give two PhotoChooserTask entries, which shows each tap launches a new
            // chooser.
            Assert.Equal(2, Launchers.Shown.OfType<PhotoChooserTask>().Count());
            Run(() => Launchers.ChoosePhoto(Photo()));

            Assert.True(FileExists(item.BackTileFileName));
            // A non-null image source shows the control reloads the picture after the file is
            // saved.
            Assert.NotNull(((Image)control.FindName("imageBackground")).Source);
        }

        [Fact]
        public void The_alarm_command_sets_the_alarm_and_removes_it_again()
        {
            Start();
            var item = Vm.Countdowns.Items[0];

            Run(() => Vm.SetAlarmCommand.Execute(item));

            // The alarm is named after the item's Guid string, which is how the second execution
            // can find and remove it.
            var alarm = (Alarm)ScheduledActionService.Find(item.Guid.ToString());
            Assert.Equal(item.Title + "\r\n" + item.Value, alarm.Content);
            Assert.Equal(item.Value, alarm.BeginTime);

            // A second execution of the same command toggles the alarm off.
            Run(() => Vm.SetAlarmCommand.Execute(item));

            Assert.Null(ScheduledActionService.Find(item.Guid.ToString()));
        }

        [Fact]
        public void Share_shows_a_link_with_the_escaped_title_and_the_date_with_its_offset()
        {
            Start();
            var item = Vm.Countdowns.Items[0];
            // The space and ampersand test escaping: the share title keeps the raw text, while the
            // link encodes them as %20 and %26 so the query is not split at the ampersand.
            item.Title = "New Year & more";

            Run(() => Vm.ShareCommand.Execute(item));

            var share = Launchers.Shown.OfType<ShareLinkTask>().Single();
            Assert.Equal("Countdown to New Year & more", share.Title);
            Assert.Contains("title=New%20Year%20%26%20more&date=", share.LinkUri.AbsoluteUri);
            // The zzz part adds the offset, such as +01:00, and the whole formatted value must
            // appear escaped in the link.
            Assert.Contains(Uri.EscapeDataString(item.Value.ToString("yyyy/MM/dd H:mm:ss zzz")), share.LinkUri.AbsoluteUri);
        }

        [Fact]
        public void About_shows_the_version_and_opens_more_apps_review_and_feedback()
        {
            Start();
            Run(() => Vm.AboutCommand.Execute(null));
            var page = Assert.IsType<AboutPage>(Page);

            Assert.Equal("Version 1.0.0.0", ((TextBlock)page.FindName("tbVersion")).Text);
            var list = (ListBox)page.FindName("listBoxAbout");
            Run(() =>
            {
                // The more-apps button and the first two list entries are expected to launch
                // search, review and email tasks in that order.
                Person.Tap((Button)page.FindName("buttonMoreApps"));
                Person.Tap((ListBoxItem)list.Items[0]);
                Person.Tap((ListBoxItem)list.Items[1]);
            });

            Assert.Equal("Reflection IT", Launchers.Shown.OfType<MarketplaceSearchTask>().Single().SearchTerms);
            Assert.Single(Launchers.Shown.OfType<MarketplaceReviewTask>());
            Assert.Equal("support@sollenia.example", Launchers.Shown.OfType<EmailComposeTask>().Single().To);
        }
    }
}
