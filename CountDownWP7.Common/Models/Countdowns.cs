/*
 * Holds every countdown plus the one being edited, and turns them into a single Root XML element
 * and back. The item being edited is saved as an index when it belongs to Items, and otherwise as
 * a full copy. UpdateTiles renders and pushes images for items with pinned tiles. Off the UI
 * thread, it dispatches the renders to the UI thread and waits for them before updating.
 * LastStarted keeps the last app start time in application settings, and CountdownItem uses it to
 * decide what the tile back shows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using CountDownWP7.Helpers;

namespace CountDownWP7.Models
{
    public class Countdowns : ObservableObject
    {
        public ObservableCollection<CountdownItem> Items { get; set; }
        /// <summary>
        /// Either a member of Items or a standalone item not yet added. GetXml and SetXml keep the
        /// difference.
        /// </summary>
        public CountdownItem CurrentItem { get; set; }

        public Countdowns()
        {
            Items = new ObservableCollection<CountdownItem>();
        }

        /// <summary>
        /// Serializes the whole collection in a XML document and returns an <see cref="XElement"/>.
        /// </summary>
        /// <returns>A <see cref="XElement"/></returns>
        public XElement GetXml()
        {
            var rootElement = new XElement("Root",
                Items.Select(item => item.GetXml()));

            if (CurrentItem != null)
            {
                var index = Items.IndexOf(CurrentItem);

                // An item not found in Items is a new, unsaved one, so it is stored whole under
                // EditObject.
                if (index == -1)
                    rootElement.Add(new XElement("EditObject", CurrentItem.GetXml()));
                else
                    rootElement.Add(new XAttribute("EditIndex", index));
            }

            return rootElement;
        }

        /// <summary>
        /// Deserializes the specified XML string to an object.
        /// </summary>
        /// <param name="xml">The XML.</param>
        public void SetXml(string xml)
        {
            // Items is emptied before parsing, so parse errors leave the collection empty, not
            // half replaced.
            Items.Clear();
            var element = XElement.Parse(xml);

            foreach (var dateElement in element.Elements("Item"))
            {
                Items.Add(new CountdownItem(dateElement));
            }

            var editIndexAttribute = element.Attribute("EditIndex");
            int index;
            // A missing or unparseable EditIndex falls through to the EditObject check. A valid
            // index must fall within the items just loaded.
            if (editIndexAttribute != null && int.TryParse(editIndexAttribute.Value, out index))
            {
                if (index > -1)
                    CurrentItem = Items[index];
            }
            else
            {
                var editElement = element.Element("EditObject");
                if (editElement != null)
                    CurrentItem = new CountdownItem(editElement.Elements().First());
            }            
        }

        /// <summary>
        /// Updates all live tiles.
        /// </summary>
        public void UpdateTiles()
        {
            // The tile controls have to be created on the UI thread. When already on it, the
            // renders run inline.
            if (Deployment.Current.Dispatcher.CheckAccess())
            {
                // on UI thread, call without async
                foreach (var item in Items.Where(i => i.IsLiveTile)) // trigger only those which have LiveTiles
                {
                    item.CreateFrontImage();
                    item.UpdateLiveTile();                    
                }
            }
            else
            {
                // start async workloads
                var workManager = new AsyncWorkloadHelper.AsyncWorkManager<CountdownItem, string>();
                // Each item's render is queued to the dispatcher. WaitAll then blocks until every
                // one reports success or failure, so no tile is updated with an old image.
                foreach (var item in Items.Where(i => i.IsLiveTile))
                    workManager.AddWorkItem(CreateFrontImageFor, item);

                // wait until we have all front images
                workManager.WaitAll();

                // update live tiles
                foreach (var item in Items.Where(i => i.IsLiveTile))
                    item.UpdateLiveTile();
            }
        }

        /// <summary>
        /// Runs on the dispatcher so the control can be built there. The outcome goes back through
        /// the token, with "ok" as the success result.
        /// </summary>
        private void CreateFrontImageFor(CountdownItem item, AsyncWorkloadHelper.WorkloadInfo<CountdownItem, string> token)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                try
                {
                    item.CreateFrontImage();
                    token.NotifySuccess("ok");
                }
                catch (Exception ex)
                {
                    token.NotifyFailure(ex);
                }
            });
        }

        /// <summary>
        /// Null until first read or set. Its value is kept in application settings as ticks under
        /// "LastRestart".
        /// </summary>
        private static DateTime? _lastStarted;
        public static DateTime LastStarted
        {
            get 
            {
                // If no start time was ever saved, the setter records now, so the first read also
                // persists a value.
                if (!_lastStarted.HasValue)
                {
                    var appSettings = GetStateStore();
                    if (appSettings.ContainsKey("LastRestart"))
                        _lastStarted = new DateTime((long)appSettings["LastRestart"]);
                    else
                        LastStarted = DateTime.Now;
                }
                return _lastStarted.Value; 
            }
            set
            {
                var appSettings = GetStateStore();
                _lastStarted = value;
                // _lastStarted is set first, so reading LastStarted here returns it without
                // another lookup.
                appSettings["LastRestart"] = LastStarted.Ticks;
            }
        }

        private static IDictionary<string, object> GetStateStore()
        {
            return IsolatedStorageSettings.ApplicationSettings;
        }
    }
}
