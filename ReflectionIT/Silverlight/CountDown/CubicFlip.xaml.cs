/*
 * Implements IFlipper with two text blocks whose Foreground is bound to the control's own
 * Foreground. Flip writes text1 to the bottom block and text2 to the top block. When animated, it
 * first jumps to the "Normal" state without a transition, then sets the text, then moves to
 * "Flipped" with a transition, so each flip plays from the start.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ReflectionIT.Silverlight.CountDown
{
    public partial class CubicFlip : UserControl, IFlipper
    {
        public CubicFlip()
        {
            InitializeComponent();
            textBlockTop.SetBinding(TextBlock.ForegroundProperty, 
                new Binding() { Path = new PropertyPath("Foreground"), Source = this});
            textBlockBottom.SetBinding(TextBlock.ForegroundProperty, 
                new Binding() { Path = new PropertyPath("Foreground"), Source = this });
        }

        public void Flip(string text1, string text2, bool animated)
        {
            if (this.ActualHeight < 200)
            {
                // this is needed for this smaller control
                pp1.LocalOffsetZ = 25;
                // Both projections get the same depth, so the two faces turn around the same axis.
                pp2.LocalOffsetZ = pp1.LocalOffsetZ;
            }

            if (animated)
            {
                VisualStateManager.GoToState(this, "Normal", false );
            }

            Text1 = text1;
            Text2 = text2;
          
            if (animated)
            {
                VisualStateManager.GoToState(this, "Flipped", true);
            }
        }

        public string Text1
        {
            get { return textBlockBottom.Text; }
            set { textBlockBottom.Text = value; }
        }

        public string Text2
        {
            get { return textBlockTop.Text; }
            set { textBlockTop.Text = value; }
        }
    }
}
