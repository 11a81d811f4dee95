// Stand-in for the phone (not the product): a clean phone for each test.
using System.IO.IsolatedStorage;
using System.Windows;

namespace StandIn
{
    public static class Phone
    {
        /// <summary>
        /// Wipes the isolated store and forgets all that the stand-in keeps in memory, as a new phone.
        /// </summary>
        public static void Reset()
        {
            Deployment.Current.Dispatcher.WaitIdle();
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                foreach (var file in store.GetFileNames("*"))
                    store.DeleteFile(file);
                foreach (var directory in store.GetDirectoryNames("*"))
                    store.DeleteDirectory(directory);
            }
            Application.Current = null;
            MessageBox.Reset();
            System.IO.IsolatedStorage.IsolatedStorageSettings.Reset();
            Microsoft.Phone.Shell.PhoneApplicationService.Reset();
            Microsoft.Phone.Marketplace.LicenseInformation.Reset();
            Microsoft.Xna.Framework.GamerServices.Guide.Reset();
            SlickThought.Phone.TrialManager.Reset();
            Launchers.Reset();
            Calendar.Reset();
        }
    }
}
