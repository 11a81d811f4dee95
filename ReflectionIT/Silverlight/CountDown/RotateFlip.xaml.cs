/*
 * Flip control that shows two strings in its top text blocks and can play a storyboard when they
 * change. Each string is a dependency property defaulting to "00". Its change callback copies the
 * new value into its text block, so values set by binding or by Flip both appear. Flip sets both
 * strings and starts the animation only when asked.
 */
using System.Windows.Media.Animation;
using System.Windows;
using System.Windows.Controls;
namespace ReflectionIT.Silverlight.CountDown
{
    public partial class RotateFlip : UserControl, IFlipper
    {
        /// <summary>
        /// Text1 is shown in textBlockTop and Text2 in textBlockTop1.
        /// </summary>
        public static readonly DependencyProperty Text1Property =
            DependencyProperty.Register("Text1", typeof(string), typeof(RotateFlip),
                new PropertyMetadata("00", OnText1PropertyChanged));

        public static readonly DependencyProperty Text2Property =
            DependencyProperty.Register("Text2", typeof(string), typeof(RotateFlip),
                new PropertyMetadata("00", OnText2PropertyChanged));

        public RotateFlip()
        {
            InitializeComponent();
        }

        public string Text1
        {
            get { return (string)GetValue(Text1Property); }
            set { SetValue(Text1Property, value); }
        }

        private static void OnText1PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RotateFlip self = d as RotateFlip;

            if (self != null)
            {
                self.textBlockTop.Text = (string)e.NewValue;
            }
        }

        public string Text2
        {
            get { return (string)GetValue(Text2Property); }
            set { SetValue(Text2Property, value); }
        }

        private static void OnText2PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RotateFlip self = d as RotateFlip;

            if (self != null)
            {
                self.textBlockTop1.Text = (string)e.NewValue;
            }
        }

        /// <summary>
        /// Both texts are set before the animation starts, so the storyboard runs on the new
        /// values.
        /// </summary>
        public void Flip(string text1, string text2, bool animated)
        {
            Text1 = text1;
            Text2 = text2;
            if (animated)
            {
                this.Start();
            }
        }

        /// <summary>
        /// Keeps LayoutRoot exactly as tall as the control whenever the control is resized.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            LayoutRoot.Height = this.ActualHeight;
        }
        public void Start()
        {
            this.Storyboard1.Begin();
        }

        public void Stop()
        {
            this.Storyboard1.Stop();
        } 
    }
}
