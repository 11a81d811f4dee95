/*
 * Code-behind for the tile face CountdownItem.CreateFrontImage renders for a White foreground.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace CountDownWP7.UserControls.Tile
{
    public partial class TileClock : UserControl
    {
        public TileClock()
        {
            InitializeComponent();
        }
    }
}
