// Stand-in for the phone (not the product): a clean phone for each test.
using System.IO.IsolatedStorage;
using System.Windows;

namespace StandIn
{
    public static partial class Phone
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
            ResetServices();
        }

        static partial void ResetServices();
    }
}
