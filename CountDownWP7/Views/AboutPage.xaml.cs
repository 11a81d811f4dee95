/*
 * Code-behind for an about page. The constructor shows the executing assembly's version in a text
 * block. A button opens a marketplace search for applications, and the first two entries of a list
 * box start a marketplace review or a feedback email. Each task launch sits in a try block whose
 * catch discards any exception.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;

namespace CountDownWP7.Views
{
    public partial class AboutPage : PhoneApplicationPage
    {
        public AboutPage()
        {
            InitializeComponent();

            var asm = Assembly.GetExecutingAssembly();
            var name = asm.FullName.Split(',')[1];
            var version = name.Split('=')[1];
            this.tbVersion.Text = "Version " + version;
        }

        private void ButtonMoreApps_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var search = new MarketplaceSearchTask();
                search.SearchTerms = "Reflection IT";
                search.ContentType = MarketplaceContentType.Applications;
                search.Show();
            }
            catch { }
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var listbox = sender as ListBox;
                // Index 0 starts the review and index 1 composes the email; any other index does
                // nothing, including -1 when the selection is cleared.
                if (listbox.SelectedIndex == 0)
                {
                    var mk = new MarketplaceReviewTask();
                    mk.Show();
                }
                if (listbox.SelectedIndex == 1)
                {
                    var email = new EmailComposeTask();
                    email.Subject = "Feedback on Countdown for Windows Phone 7";
                    email.To = "support@sollenia.example";
                    email.Show();
                }

            }
            catch { }
        }
    }
}
