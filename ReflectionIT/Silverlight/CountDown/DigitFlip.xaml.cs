/*
 * User control that shows digit text. It implements IFlipper.Flip by setting Text1 to the second
 * argument and ignores the first text and the animated flag. The constructor binds the top text
 * block's foreground to the control's own Foreground.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;

namespace ReflectionIT.Silverlight.CountDown
{
    public partial class DigitFlip : UserControl, IFlipper
    {
        public DigitFlip()
        {
            InitializeComponent();

            this.textBlockTop.SetBinding(TextBlock.ForegroundProperty, new Binding() { Path = new PropertyPath("Foreground"), Source = this });
        }

        public void Flip(string text1, string text2, bool animated)
        {
            this.Text1 = text2;
        }

        public string Text1
        {
            get { return this.textBlockTop.Text; }
            // Pads or trims textBlockTop88 to the same length as the value; for example, starting
            // from empty, "42" makes it "88".
            set
            {
                this.textBlockTop.Text = value;

                while (this.textBlockTop88.Text.Length < value.Length)
                {
                    this.textBlockTop88.Text += "8";
                }

                if (this.textBlockTop88.Text.Length > value.Length)
                {
                    this.textBlockTop88.Text = this.textBlockTop88.Text.Substring(0, value.Length);
                }
            }
        }

        public string Text2 { get; set; }

    }
}
