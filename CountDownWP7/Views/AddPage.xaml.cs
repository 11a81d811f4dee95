/*
 * Code-behind for a page that only loads its XAML-defined components.
 */
using Microsoft.Phone.Controls;

namespace CountDownWP7.Views
{
    public partial class AddPage : PhoneApplicationPage
    {
        public AddPage()
        {
            InitializeComponent();
        }
    }
}
