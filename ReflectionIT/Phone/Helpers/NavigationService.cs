using System;
using System.Windows;
using Microsoft.Phone.Controls;

namespace ReflectionIT.Phone.Helpers
{
    /// <summary>
    /// Navigates the app's root frame, so a view model can navigate without holding a page.
    /// </summary>
    public class NavigationService
    {
        private static PhoneApplicationFrame Frame
        {
            get { return Application.Current.RootVisual as PhoneApplicationFrame; }
        }

        public void NavigateTo(Uri uri)
        {
            Frame.Navigate(uri);
        }

        public void GoBack()
        {
            Frame.GoBack();
        }

        public void RemoveBackEntry()
        {
            Frame.RemoveBackEntry();
        }
    }
}
