// Stand-in for the phone's controls and its toolkit's (not the product): they hold their values and
// raise their events; nothing is drawn.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Phone.Controls
{
    public class Pivot : ItemsControl
    {
        public object Title { get; set; }
        /// <summary>
        /// Setting SelectedIndex here only stores the number: it raises no SelectionChanged and
        /// changes no selected item, unlike the phone's Pivot.
        /// </summary>
        public int SelectedIndex { get; set; }
    }

    public class PivotItem : ContentControl
    {
        public object Header { get; set; }
    }

    public class PhoneTextBox : TextBox
    {
        public string Hint { get; set; }
        public event EventHandler ActionIconTapped;

        internal void RaiseActionIconTapped()
        {
            if (ActionIconTapped != null)
                ActionIconTapped(this, EventArgs.Empty);
        }
    }

    public class ListPicker : Selector
    {
        public object Header { get; set; }
    }

    public class ListPickerItem : ContentControl { }

    public class DateTimeValueChangedEventArgs : EventArgs
    {
        public DateTimeValueChangedEventArgs(DateTime? oldDateTime, DateTime? newDateTime)
        {
            OldDateTime = oldDateTime;
            NewDateTime = newDateTime;
        }

        public DateTime? OldDateTime { get; private set; }
        public DateTime? NewDateTime { get; private set; }
    }

    public class DateTimePickerBase : Control
    {
        private DateTime? _value = DateTime.Now;

        public object Header { get; set; }
        public event EventHandler<DateTimeValueChangedEventArgs> ValueChanged;

        public DateTime? Value
        {
            get { return _value; }
            set
            {
                var old = _value;
                _value = value;
                if (old != value && ValueChanged != null)
                    ValueChanged(this, new DateTimeValueChangedEventArgs(old, value));
            }
        }
    }

    public class DatePicker : DateTimePickerBase { }
    public class TimePicker : DateTimePickerBase { }
}
