// Stand-in for the phone (not the product): what the person does on the phone's screen and keys,
// one member an act, for the host's part, the tests and tries.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace StandIn
{
    public static partial class Person
    {
        /// <summary>A tap: the element and its parents raise Tap; a button is clicked; a list item is selected.</summary>
        public static void Tap(UIElement element)
        {
            Gesture(element, false);
            var button = element as Button;
            if (button != null)
                button.RaiseClick();
            var item = element as FrameworkElement;
            var list = item == null ? null : item.Parent as Selector;
            if (list != null)
                list.SelectedItem = item;
        }

        /// <summary>A tap on an application bar button or menu item.</summary>
        public static void Click(object applicationBarItem)
        {
            var button = applicationBarItem as ApplicationBarIconButton;
            if (button != null)
                button.RaiseClick();
            else
                ((ApplicationBarMenuItem)applicationBarItem).RaiseClick();
        }

        /// <summary>A double tap: the element and its parents raise DoubleTap.</summary>
        public static void DoubleTap(UIElement element)
        {
            Gesture(element, true);
        }

        private static void Gesture(UIElement element, bool doubleTap)
        {
            var e = new GestureEventArgs { OriginalSource = element };
            for (var current = element; current != null; current = (current as FrameworkElement)?.Parent as UIElement)
                if (current.RaiseTap(e, doubleTap))
                    return;
        }

        /// <summary>Types the text into the box, as the keyboard does.</summary>
        public static void Type(TextBox textBox, string text)
        {
            textBox.Text = text;
        }

        /// <summary>A key on the keyboard while the element has focus.</summary>
        public static void PressKey(UIElement element, Key key)
        {
            element.RaiseKeyDown(new KeyEventArgs { OriginalSource = element, Key = key });
        }

        /// <summary>A tap on the action icon of a phone text box.</summary>
        public static void TapActionIcon(PhoneTextBox textBox)
        {
            textBox.RaiseActionIconTapped();
        }

        /// <summary>Picks a date or time in the picker.</summary>
        public static void Pick(DateTimePickerBase picker, System.DateTime value)
        {
            picker.Value = value;
        }

        /// <summary>
        /// The Back key on the root frame: the page may cancel it, else the frame goes back. False when
        /// there is nothing to go back to, where the phone would close the app.
        /// </summary>
        public static bool PressBack()
        {
            var frame = Application.Current.RootVisual as PhoneApplicationFrame;
            return frame != null && frame.PressBack();
        }
    }
}
