using System;
using System.Collections.Generic;
using System.Windows;
using Microsoft.Phone.Scheduler;
using System.IO.IsolatedStorage;
using CountDownWP7.Models;
using System.Xml.Serialization;

namespace CountdownAgent
{
    /// <summary>
    /// Runs outside the app process, refreshing countdown tiles from the saved entries.
    /// </summary>
    public class ScheduledAgent : ScheduledTaskAgent
    {
        /// <summary>
        /// Agent that runs a scheduled task
        /// </summary>
        /// <param name="task">
        /// The invoked task
        /// </param>
        /// <remarks>
        /// This method is called when a periodic or resource intensive task is invoked
        /// </remarks>
        protected override void OnInvoke(ScheduledTask task)
        {
            try
            {
                var state = GetStateStore();
                if (state.ContainsKey("Items"))
                {
                    // The "as" cast yields null when the stored value is not a string, and SetXml
                    // then receives null.
                    string xmlItems = state["Items"] as string;

                    var countDownItems = new Countdowns();
                    countDownItems.SetXml(xmlItems);
                    countDownItems.UpdateTiles();
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // NotifyComplete runs in finally so the agent reports completion on every path,
                // including when no entries are saved or parsing throws.
                NotifyComplete();
            }
        }

        public IDictionary<string, object> GetStateStore()
        {
            return IsolatedStorageSettings.ApplicationSettings;
        }
    }
}
