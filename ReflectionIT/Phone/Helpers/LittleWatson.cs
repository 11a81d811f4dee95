/*
 * ReportException and CheckForPreviousException share one file in the application's isolated
 * store. The first overwrites that file with the extra text and the exception. The second, at a
 * later start, reads and deletes the file and asks the user whether to e-mail it. If the user
 * presses OK, it opens an e-mail with the title in the subject and the report as the body.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using Microsoft.Phone.Tasks;

namespace ReflectionIT.Phone.Helpers
{
    /// <summary>
    /// Keeps the report of a crash in the isolated store, and at the next start offers to e-mail it.
    /// </summary>
    public static class LittleWatson
    {
        private const string FileName = "LittleWatson.txt";

        public static void ReportException(Exception ex, string extra)
        {
            // Any failure while writing is swallowed, so saving a report never raises a second
            // exception during a crash.
            try
            {
                // FileMode.Create replaces any earlier report, so only the latest crash is kept.
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                using (var writer = new StreamWriter(store.OpenFile(FileName, FileMode.Create)))
                {
                    writer.WriteLine(extra);
                    writer.WriteLine(ex.ToString());
                }
            }
            catch (Exception) { }
        }

        public static void CheckForPreviousException(string title)
        {
            string report = null;
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (store.FileExists(FileName))
                {
                    using (var reader = new StreamReader(store.OpenFile(FileName, FileMode.Open)))
                        report = reader.ReadToEnd();
                    // The file is deleted before the user is asked, so a report is offered only
                    // once, even if the user cancels.
                    store.DeleteFile(FileName);
                }
            }

            if (report != null && MessageBox.Show("A problem occurred the last time you ran this application. Would you like to send an e-mail to report it?",
                title + " problem report", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                var email = new EmailComposeTask();
                email.Subject = title + " problem report";
                email.Body = report;
                email.Show();
            }
        }
    }
}
