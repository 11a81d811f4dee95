/*
 * Code-behind for the tile face rendered when an item's foreground is not White.
 */
using System.Windows;
using System.Windows.Controls;

namespace CountDownWP7.UserControls.Tile
{
    public partial class Tile2Clock : UserControl
    {
        public Tile2Clock()
        {
            InitializeComponent();
        }
    }
}
