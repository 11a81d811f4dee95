/*
 * Drives the whole app through the StandIn classes to check four things: the trial limit, the Buy
 * menu and the ad under a paid licence, the agent working from what the app saved on Closing, and
 * crash reports. Each test starts the app with Start and performs every UI step through Run. It
 * then reads the outcome from the page shown and from what MessageBox and Launchers recorded.
 */
using System;
using System.Linq;
using System.Windows;
using CountDownWP7.Views;
using Microsoft.Phone.Marketplace;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using ReflectionIT.Phone.Controls;
using StandIn;
using Xunit;

namespace CountDown.Tests
{
    /// <summary>Trial, the agent on what the app saved, crash reports.</summary>
    public class AppTests : PhoneTest
    {
        [Theory]
        [InlineData(MessageBoxResult.OK)]
        [InlineData(MessageBoxResult.Cancel)]
        public void A_trial_adds_three_countdowns_then_shows_the_trial_end(MessageBoxResult answer)
        {
            Start();
            // Each of the first three adds must still open the edit page even though it is
            // cancelled, so the fourth add is the first one the trial refuses.
            for (int i = 0; i < 3; i++)
            {
                Run(() => Vm.AddCommand.Execute(null));
                Assert.IsType<AddEditPage>(Page);
                Run(() => Vm.CancelCommand.Execute(null));
            }
            MessageBox.WillAnswer(answer);

            Run(() => Vm.AddCommand.Execute(null));

            Assert.IsType<MainPage>(Page);
            Assert.Contains(MessageBox.Shown, m => m.Contains("3 countdowns"));
            // A MarketplaceDetailTask must be launched only when the trial-end message is answered
            // with OK.
            Assert.Equal(answer == MessageBoxResult.OK, Launchers.Shown.OfType<MarketplaceDetailTask>().Any());
        }

        [Fact]
        public void A_trial_offers_Buy_and_a_paid_licence_hides_the_ad()
        {
            Start();
            var bar = (BindableApplicationBar)((MainPage)Page).FindName("BindableApplicationBar1");
            var buy = bar.MenuItems.Cast<BindableApplicationBarMenuItem>().Single();
            Assert.Equal("Buy", buy.Text);
            Run(() => Person.Click(buy));
            Assert.Single(Launchers.Shown.OfType<MarketplaceDetailTask>());

            // With the licence now paid, navigating again builds a new main page, which must
            // collapse MyAdControl and have no menu items.
            LicenseInformation.SetTrialForTest(false);
            Run(() => App.RootFrame.Navigate(new Uri("/Views/MainPage.xaml", UriKind.Relative)));
            var page = (MainPage)Page;
            Assert.Equal(Visibility.Collapsed, ((UIElement)page.FindName("MyAdControl")).Visibility);
            Assert.Empty(((BindableApplicationBar)page.FindName("BindableApplicationBar1")).MenuItems);
        }

        [Fact]
        public void The_agent_redraws_the_tile_the_app_pinned_from_what_it_saved()
        {
            Start();
            var item = Vm.Countdowns.Items[0];
            Run(() =>
            {
                Vm.PinCommand.Execute(item);
                PhoneApplicationService.Current.RaiseClosing();
            });
            // The pin wrote this front image, so after deleting it the file can reappear only if
            // the agent draws it from what Closing saved.
            DeleteFile(Front(item));

            var agent = new CountdownAgent.ScheduledAgent();
            agent.Invoke(new Microsoft.Phone.Scheduler.PeriodicTask("CountdownAgent"));

            Assert.True(agent.IsCompleted);
            Assert.True(FileExists(Front(item)));
        }

        [Fact]
        public void A_crash_and_a_failed_navigation_are_reported_and_offered_by_e_mail_at_the_next_start()
        {
            Start();
            // The exception is thrown from a queued dispatcher callback, and the empty Run lets
            // that callback execute before the check for LittleWatson.txt.
            Deployment.Current.Dispatcher.BeginInvoke(() => { throw new InvalidOperationException("boom"); });
            Run(() => { });
            Assert.True(FileExists("LittleWatson.txt"));
            Run(() => App.RootFrame.Navigate(new Uri("/Views/Missing.xaml", UriKind.Relative)));

            // The second Start acts as the next launch: OK to its prompt must open an e-mail
            // naming the version and the failed page, and the report file must then be gone.
            MessageBox.WillAnswer(MessageBoxResult.OK);
            Start();

            var email = Launchers.Shown.OfType<EmailComposeTask>().Single();
            Assert.Contains("Countdown version: 1.0.0.0", email.Body);
            Assert.Contains("Missing.xaml", email.Body);
            Assert.False(FileExists("LittleWatson.txt"));
        }
    }
}
