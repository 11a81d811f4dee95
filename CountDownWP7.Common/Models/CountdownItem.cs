/*
 * A single countdown: a titled target date plus display settings, saved to and loaded from an XML
 * Item element. Changing the title or date recomputes the two-unit remaining-time figures
 * (ValueLeft/TextLeft, ValueRight/TextRight) through ReTile. The tile clock controls bind to those
 * figures when CreateFrontImage renders them to a JPEG in isolated storage. UpdateLiveTile then
 * pushes that image, plus back-side data, to the pinned tile whose NavigateUri carries this item's
 * Guid. The same Guid also names the scheduled alarm, and IEditableObject support keeps a snapshot
 * that can be restored or saved inside the XML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;

using System.Windows.Media.Imaging;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using System.Threading;
using CountDownWP7.Helpers;
using CountDownWP7.UserControls.Tile;

namespace CountDownWP7.Models
{
    /// <summary>
    /// Equality is by Guid alone.
    /// </summary>
    public class CountdownItem : ObservableObject, IEditableObject, IEquatable<CountdownItem>
    {
        private string _title;
        private int _clockType;
        /// <summary>
        /// Null means the shell has not been asked yet. The getter fills it lazily and caches the
        /// result.
        /// </summary>
        private bool? _isLiveTile = null;
        /// <summary>
        /// Null means ScheduledActionService has not been queried yet. It is filled on first read
        /// of IsAlarm.
        /// </summary>
        private bool? _isAlarm = null;
        public bool IsImport = false;
        private bool _isValid;
        /// <summary>
        /// Snapshot taken by BeginEdit. GetXml writes it as a nested Backup element, and the XML
        /// constructor reads it back.
        /// </summary>
        private CountdownItem _backup;
        private ForegroundType _foreground;
        private BackgroundType _background;
        private string _backgroundText;
        public Guid Guid { get; set; }

        /// <summary>
        /// Design-time sample figures for the XAML designer. Every new instance gets a fresh Guid,
        /// so the tile link and alarm name are unique.
        /// </summary>
        public CountdownItem()
        {
            if (DesignerProperties.IsInDesignTool)
            {
                Title = "Sample";
                ValueLeft = 47;
                ValueRight = 47;
                TextLeft = "days";
                TextRight = "hours";
            }

            Guid = Guid.NewGuid();
        }

        /// <summary>
        /// The field initializer runs before either constructor body. An item with no explicit date
        /// therefore starts at midnight today.
        /// </summary>
        private DateTime _value = DateTime.Today;
        /// <summary>
        /// Title and ClockType attributes must be present, because their .Value is read unguarded.
        /// The setters for Title and Value fire change notifications and ReTile during loading.
        /// </summary>
        public CountdownItem(XElement item)
        {
            Title = item.Attribute("Title").Value;

            // ValueTicks, as written by GetXml, takes priority over the older textual Value
            // attribute, so a round trip keeps the exact time.
            if (item.Attribute("ValueTicks") != null)
                Value = new DateTime(long.Parse(item.Attribute("ValueTicks").Value));
            else
                Value = DateTime.Parse(item.Attribute("Value").Value);

            ClockType = int.Parse(item.Attribute("ClockType").Value);

            var guidAttribute = item.Attribute("Guid");
            if (guidAttribute != null)
                Guid = Guid.Parse(guidAttribute.Value);
            else
                Guid = Guid.NewGuid();

            // Optional attributes leave their fields at defaults when missing. Both enums then
            // default to value 0.
            if (item.Attribute("BackgroundText") != null)
                BackgroundText = item.Attribute("BackgroundText").Value;

            if (item.Attribute("Foreground") != null)
                ForegroundValue = int.Parse(item.Attribute("Foreground").Value);

            if (item.Attribute("Background") != null)
                BackgroundValue = int.Parse(item.Attribute("Background").Value);

            var backupElement = item.Element("Backup");
            if (backupElement != null)
                _backup = new CountdownItem(backupElement.Elements().First());
        }

        internal XElement GetXml()
        {
            // Null strings are written as empty, so a null Title reloads as "" and the item stays
            // invalid.
            var result = new XElement("Item",
                new XAttribute("Title", Title ?? string.Empty),
                new XAttribute("ValueTicks", Value.Ticks),
                new XAttribute("Guid", Guid.ToString()),
                new XAttribute("ClockType", ClockType),
                new XAttribute("BackgroundText", BackgroundText ?? string.Empty),
                new XAttribute("Foreground", (int)Foreground),
                new XAttribute("Background", (int)Background));

            if (_backup != null)
                result.Add(new XElement("Backup", _backup.GetXml()));

            return result;
        }

        public DateTime Value
        {
            get { return _value; }
            set
            {
                // Unchanged dates skip notification and the ReTile recomputation.
                if (_value != value)
                {
                    _value = value;
                    OnPropertyChanged("Value");
                    ReTile();
                }
            }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    OnPropertyChanged("Title");
                    // Validity follows the title only: any non-empty title is valid.
                    IsValid = !string.IsNullOrEmpty(value);
                    ReTile();
                }
            }
        }

        public bool IsValid
        {
            get { return _isValid; }
            set
            {
                if (_isValid != value)
                {
                    _isValid = value;
                    OnPropertyChanged("IsValid");
                }
            }
        }

        public int ClockType
        {
            get
            {
                return _clockType;
            }
            set
            {
                if (_clockType != value)
                {
                    _clockType = value;
                    OnPropertyChanged("ClockType");
                }
            }
        }

        public bool IsExpired
        {
            get
            {
                // An untitled item never counts as expired, whatever its date.
                return !string.IsNullOrEmpty(Title) && Value <= DateTime.Now;
            }
        }

        public bool IsLiveTile
        {
            get
            {
                // A tile is matched by comparing its navigation URI string with NavigateUri, which
                // is unique per Guid.
                if (!_isLiveTile.HasValue)
                {
                    var tile = ShellTile.ActiveTiles.FirstOrDefault(i => i.NavigationUri.OriginalString == NavigateUri.OriginalString);
                    _isLiveTile = (tile != null);
                }

                return _isLiveTile.Value;
            }

            set
            {
                // Only the cached flag changes here; no tile is created or removed.
                _isLiveTile = value;
                OnPropertyChanged("IsLiveTile");
            }
        }

        public bool IsAlarm
        {
            get
            {
                if (!_isAlarm.HasValue)
                {
                    var guid = Guid.ToString();
                    _isAlarm = (ScheduledActionService.Find(guid) != null);
                }

                return _isAlarm.Value;
            }

            set
            {
                _isAlarm = value;
                OnPropertyChanged("IsAlarm");
            }
        }

        /// <summary>
        /// The alarm is removed by its Guid name, the same name GetAlarm gives it. If Remove
        /// throws, the exception is swallowed and IsAlarm keeps its old value.
        /// </summary>
        public void RemoveAlarm()
        {
            try
            {
                ScheduledActionService.Remove(Guid.ToString());
                IsAlarm = false;
            }
            catch (Exception) { }
        }

        public Uri NavigateUri
        {
            get
            {
                // The guid query parameter is what links a pinned tile, and a tile tap, back to
                // this item.
                return new Uri("/Views/MainPage.xaml?guid=" + Guid.ToString(), UriKind.Relative);
            }
        }

        /// <summary>
        /// Deletes the pinned tile, if any, and records that the item no longer has one.
        /// </summary>
        public void StopTileSchedule()
        {
            var tile = ShellTile.ActiveTiles.FirstOrDefault(i => i.NavigationUri.OriginalString == NavigateUri.OriginalString);
            if (tile != null)
            {
                tile.Delete();
                _isLiveTile = false;
                OnPropertyChanged("IsLiveTile");
            }
        }

        /// <summary>
        /// Does nothing if the item has no pinned tile. Any failure while building or applying the
        /// tile data is swallowed.
        /// </summary>
        public void UpdateLiveTile()
        {
            try
            {
                var tileData = GetTileData();
                var tile = ShellTile.ActiveTiles.FirstOrDefault(i => i.NavigationUri.OriginalString == NavigateUri.OriginalString);

                if (tile != null)
                    tile.Update(tileData);
            }
            catch (Exception) { }
        }

        public StandardTileData GetTileData()
        {
            StandardTileData result = new StandardTileData();

            // Points at the JPEG that CreateFrontImage writes, so that method must run first for a
            // fresh front.
            result.BackgroundImage = new Uri("isostore:" + FrontTileFileName, UriKind.Absolute);
            result.Title = string.Empty;

            // Measured from the persisted last start time in Countdowns, not from this item.
            TimeSpan passedTime = DateTime.Now - Countdowns.LastStarted;

            // An empty relative URI leaves the back without an image unless the Picture case sets
            // one below.
            result.BackBackgroundImage = new Uri(string.Empty, UriKind.Relative);

            // Example: last start 1 Mar 9:00 and now 12 Mar gives more than 10 days, so the back
            // reads "15 Mar 9:00" / "open app before".
            if (passedTime.TotalDays > 10) // app wasn't started in 10 days, time to give a update hint
            {
                result.BackTitle = Countdowns.LastStarted.AddDays(14).ToString("d MMM H:mm");
                result.BackContent = "open app before";
            }
            else
            {
                result.BackTitle = string.Empty;
                result.BackContent = string.Empty;

                // Background values that match no case, including undefined integers set through
                // BackgroundValue, leave the back empty.
                switch (Background)
                {
                    case BackgroundType.LastUpdated:
                        result.BackTitle = DateTime.Now.ToString("d MMM H:mm");
                        result.BackContent = "last updated";
                        break;
                    case BackgroundType.FreeText:
                        result.BackContent = BackgroundText;
                        result.BackTitle = Title;
                        break;
                    case BackgroundType.Picture:
                        result.BackTitle = Title;
                        result.BackBackgroundImage = BackTileUri;
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// The platform only accepts isolated-storage tile images under Shared\ShellContent. The
        /// Guid keeps each item's file separate.
        /// </summary>
        private string FrontTileFileName
        {
            get { return "Shared\\ShellContent\\front-" + Guid.ToString() + ".jpg"; }
        }

        public string BackTileFileName
        {
            get { return "Shared\\ShellContent\\back-" + Guid.ToString() + ".jpg"; }
        }

        private Uri BackTileUri
        {
            get { return new Uri("isostore:" + BackTileFileName, UriKind.Absolute); }
        }

        /// <summary>
        /// A White foreground uses TileClock and any other value uses Tile2Clock. The control binds
        /// to this item's ValueLeft/TextLeft figures. FileMode.Create overwrites the previous image
        /// at the 173×173 tile size.
        /// </summary>
        public void CreateFrontImage()
        {
            UserControl control;

            if (Foreground == ForegroundType.White)
            {
                control = new TileClock { DataContext = this };
            }
            else
            {
                control = new Tile2Clock { DataContext = this };
            }

            WriteableBitmap renderBitmap = RenderToWriteableBitmap(control);

            using (IsolatedStorageFile fileSystem = IsolatedStorageFile.GetUserStoreForApplication())
            using (IsolatedStorageFileStream stream = fileSystem.OpenFile(FrontTileFileName, FileMode.Create))
                renderBitmap.SaveJpeg(stream, 173, 173, 0, 100);
        }

        /// <summary>
        /// The control is not in the visual tree, so Measure and Arrange must run to give it a
        /// layout before WriteableBitmap can capture it.
        /// </summary>
        private static WriteableBitmap RenderToWriteableBitmap(FrameworkElement element, double width = 173, double height = 173)
        {
            element.Measure(new Size(width, height));
            element.Arrange(new Rect(0, 0, width, width));

            var bitmap = new WriteableBitmap(element, null);
            bitmap.Invalidate();

            return bitmap;
        }

        /// <summary>
        /// The snapshot is built through the setters, so it runs its own ReTile. It also gets its
        /// own new Guid, so Equals never matches it to this item.
        /// </summary>
        void IEditableObject.BeginEdit()
        {
            _backup = new CountdownItem
            {
                Title = Title,
                Value = Value,
                ClockType = ClockType,
                ForegroundValue = ForegroundValue,
                BackgroundValue = BackgroundValue,
                BackgroundText = BackgroundText
            };
        }

        /// <summary>
        /// Restoring through the setters raises change notifications and re-runs ReTile for the
        /// bound UI. Clearing _backup afterwards means a second CancelEdit does nothing.
        /// </summary>
        void IEditableObject.CancelEdit()
        {
            if (_backup != null)
            {
                Title = _backup.Title;
                Value = _backup.Value;
                ClockType = _backup.ClockType;
                ForegroundValue = _backup.ForegroundValue;
                BackgroundValue = _backup.BackgroundValue;
                BackgroundText = _backup.BackgroundText;
            }
            _backup = null;
        }

        /// <summary>
        /// The edit is committed by dropping the snapshot. A pinned tile is then re-rendered and
        /// pushed, with a half-second pause after writing the image.
        /// </summary>
        void IEditableObject.EndEdit()
        {
            _backup = null;
            if (IsLiveTile)
            {
                CreateFrontImage();
                Thread.Sleep(500);
                UpdateLiveTile();
            }
        }

        /// <summary>
        /// The alarm is named by the Guid string, which is the name IsAlarm looks up and
        /// RemoveAlarm removes. It fires at the target date.
        /// </summary>
        public Alarm GetAlarm()
        {
            var alarm = new Alarm(Guid.ToString());
            alarm.Content = Title + "\r\n" + Value.ToString();
            alarm.BeginTime = this.Value;

            return alarm;
        }

        public bool Equals(CountdownItem other)
        {
            return Guid == other.Guid;
        }

        /// <summary>
        /// The date goes out as a file time, plus its UTC offset with '+' and ':' replaced. For
        /// example, offset +01:00 becomes utc=p01c00, and -05:00 becomes utc=-05c00.
        /// </summary>
        public static string GetEncodedDateTime(DateTime date)
		{			
			return string.Format("&date={0}&utc={1:zzz}", date.ToFileTime(), date).Replace("+", "p").Replace(":", "c");
		}

        /// <summary>
        /// These four are plain properties. Only ReTile raises their change notifications.
        /// </summary>
        public int ValueLeft { get; set; }
        public int ValueRight { get; set; }
        public string TextLeft { get; set; }
        public string TextRight { get; set; }

        /// <summary>
        /// Chooses two display units based on how far off the target is, and clamps past targets to
        /// zero.
        /// </summary>
        public void ReTile()
        {
            var now = DateTime.Now;
            var target = Value;
            var dateDiff = target - now;
            if (dateDiff.TotalDays < 100)
            {
                // Example: 3 days 5 h 20 min left gives 3 "days" and 5 "hours". A past target
                // gives negative spans, which Math.Max turns into 0 and 0.
                ValueLeft = (int)Math.Max(dateDiff.TotalDays, 0);
                ValueRight = Math.Max(dateDiff.Hours, 0);
                TextLeft = "days";
                TextRight = "hours";
            }
            else
            {
                int firstValue = 0;
                int secondValue = 0;

                // Counts whole months that end strictly before the target, then moves now forward
                // by that many.
                while (now.AddMonths(firstValue + 1) < target)
                    firstValue++;
                now = now.AddMonths(firstValue);

                // Example: 4 months 10 days 3 h ahead gives 4 months. The day loop then counts 10,
                // because the 11th step would pass the target.
                if (firstValue < 100)
                {
                    while (now.AddDays(1) < target)
                    {
                        secondValue++;
                        now = now.AddDays(1);
                    }

                    ValueLeft = firstValue;
                    ValueRight = secondValue;
                    TextLeft = "months";
                    TextRight = "days";
                }
                else
                {
                    // 100 or more months are shown as years and remaining months. For example, 130
                    // months gives 10 years 10 months.
                    ValueLeft = firstValue / 12;
                    ValueRight = firstValue % 12;
                    TextLeft = "years";
                    TextRight = "months";
                }
            }

            OnPropertyChanged("ValueLeft");
            OnPropertyChanged("ValueRight");
            OnPropertyChanged("TextLeft");
            OnPropertyChanged("TextRight");
        }

        public BackgroundType Background
        {
            get { return _background; }
            set
            {
                if (_background != value)
                {
                    _background = value;
                    OnPropertyChanged("Background");
                }
            }
        }

        /// <summary>
        /// Integer view for XML and edit snapshots. The cast accepts any int, and this notification
        /// fires even when nothing changed.
        /// </summary>
        public int BackgroundValue
        {
            get { return (int)Background; }
            set
            {
                Background = (BackgroundType)value;
                OnPropertyChanged("BackgroundValue");
            }
        }

        public ForegroundType Foreground
        {
            get { return _foreground; }
            set
            {
                if (_foreground != value)
                {
                    _foreground = value;
                    OnPropertyChanged("Foreground");
                }
            }
        }

        /// <summary>
        /// Integer view of Foreground, used by the XML constructor and edit snapshots.
        /// CreateFrontImage only tests for White.
        /// </summary>
        public int ForegroundValue
        {
            get { return (int)Foreground; }
            set
            {
                Foreground = (ForegroundType)value;
                OnPropertyChanged("ForegroundValue");
            }
        }

        public string BackgroundText
        {
            get { return _backgroundText; }
            set
            {
                if (_backgroundText != value)
                {
                    _backgroundText = value;
                    OnPropertyChanged("BackgroundText");
                }
            }
        }

        /// <summary>
        /// Each file is checked first, so missing images are skipped instead of causing an error.
        /// </summary>
        public void DeleteTileImages()
        {
            using (IsolatedStorageFile fileSystem = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (fileSystem.FileExists(BackTileFileName))
                    fileSystem.DeleteFile(BackTileFileName);
                if (fileSystem.FileExists(FrontTileFileName))
                    fileSystem.DeleteFile(FrontTileFileName);
            }
        }
    }
}
