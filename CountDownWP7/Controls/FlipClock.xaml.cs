/*
 * Shows how long is left until the bound CountdownItem's Value, ticking once a second. Loaded
 * draws the time at once without animation and starts the timer, and every later tick redraws with
 * animation. ShowTimeLeft rebuilds the face whenever the item's ClockType differs from the one
 * last built, so a new item or clock type takes effect on the next tick. It then flips only the
 * flippers whose text has changed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using CountDownWP7.Models;
using CountDownWP7.UserControls.Tile;
using ReflectionIT.Silverlight.CountDown;

namespace CountDownWP7.Controls
{
    /// <summary>
    /// Counts down to the Value of its item (the DataContext) in days, hours, minutes and seconds,
    /// one flipper each, once a second. The item's ClockType picks the flipper: 0 CubicFlip,
    /// 1 RotateFlip, 2 DigitFlip; 3 shows the item's TileClock.
    /// </summary>
    public partial class FlipClock : UserControl
    {
        /// <summary>
        /// A DispatcherTimer raises Tick on the UI thread, so the handler can update the flipper
        /// controls directly.
        /// </summary>
        private readonly DispatcherTimer _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        private IFlipper[] _flippers;
        /// <summary>
        /// Starts at -1, so the first ShowTimeLeft call with an item builds a face for any
        /// ClockType from 0 to 3.
        /// </summary>
        private int _clockType = -1;

        public FlipClock()
        {
            InitializeComponent();
            _timer.Tick += (sender, e) => ShowTimeLeft(true);
        }

        private void FlipClock_Loaded(object sender, RoutedEventArgs e)
        {
            // The first draw is not animated, so the digits show straight away instead of flipping
            // in from blank.
            ShowTimeLeft(false);
            _timer.Start();
        }

        private void ShowTimeLeft(bool animated)
        {
            var item = this.DataContext as CountdownItem;
            // Without an item nothing is drawn, but the timer keeps ticking and tries again every
            // second.
            if (item == null)
                return;

            if (item.ClockType != _clockType)
                CreateFlippers(item);

            // For example, with 2 days, 3 h, 4 min and 5 s left, the texts are "2", "03", "04",
            // "05". A Value in the past is clamped to zero and shows "0", "00", "00", "00". Days
            // are not padded and may run to any number of digits.
            var left = item.Value - DateTime.Now;
            if (left < TimeSpan.Zero)
                left = TimeSpan.Zero;
            var texts = new[] { ((int)left.TotalDays).ToString(), left.Hours.ToString("00"), left.Minutes.ToString("00"), left.Seconds.ToString("00") };

            // Only a digit that changed is flipped.
            for (int i = 0; i < _flippers.Length; i++)
            {
                // For clock type 3 _flippers is empty, so this loop does nothing.
                if (_flippers[i].Text1 != texts[i])
                    _flippers[i].Flip(texts[i], texts[i], animated);
            }
        }

        private void CreateFlippers(CountdownItem item)
        {
            _clockType = item.ClockType;
            this.panelFlippers.Children.Clear();
            this.borderTile.Child = null;

            if (_clockType == 3)
            {
                this.borderTile.Child = new TileClock { DataContext = item };
                _flippers = new IFlipper[0];
                return;
            }

            _flippers = new IFlipper[4];
            for (int i = 0; i < _flippers.Length; i++)
            {
                UserControl flipper;
                // Any value other than 1, 2 or 3 gets CubicFlip.
                if (_clockType == 1)
                    flipper = new RotateFlip();
                else if (_clockType == 2)
                    flipper = new DigitFlip();
                else
                    flipper = new CubicFlip();
                // The flippers are added in the same order as the texts (days, hours, minutes,
                // seconds), and each must implement IFlipper or this cast throws.
                _flippers[i] = (IFlipper)flipper;
                this.panelFlippers.Children.Add(flipper);
            }
        }
    }
}
