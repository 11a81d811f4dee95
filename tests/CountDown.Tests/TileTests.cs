/*
 * Tests live tiles: pinning and unpinning through PinCommand, and the tile data
 * CountdownItem.GetTileData builds from the background type and Countdowns.LastStarted. The theory
 * repeats pinning for both foreground colours. The facts call GetTileData directly without Start
 * and set LastStarted first, because the back content depends on it.
 */
using System;
using System.Linq;
using CountDownWP7.Models;
using Microsoft.Phone.Shell;
using Xunit;

namespace CountDown.Tests
{
    /// <summary>Pin and unpin, and what the tile shows.</summary>
    public class TileTests : PhoneTest
    {
        [Theory]
        [InlineData(ForegroundType.White)]
        [InlineData(ForegroundType.Black)]
        public void Pin_draws_the_front_image_and_creates_the_tile_and_pinning_again_removes_it(ForegroundType foreground)
        {
            Start();
            var item = Vm.Countdowns.Items[0];
            item.Foreground = foreground;

            Run(() => Vm.PinCommand.Execute(item));

            // The front image is written to isolated storage, and the tile references it through
            // an isostore: URI.
            Assert.True(FileExists(Front(item)));
            var tile = ShellTile.ActiveTiles.Single(t => t.NavigationUri == item.NavigateUri);
            Assert.Equal("isostore:" + Front(item), tile.BackgroundImage.OriginalString);
            Assert.Equal("last updated", tile.BackContent);

            // Pinning an already pinned item toggles the tile off.
            Run(() => Vm.PinCommand.Execute(item));

            Assert.DoesNotContain(ShellTile.ActiveTiles, t => t.NavigationUri == item.NavigateUri);
        }

        [Fact]
        public void The_back_of_the_tile_follows_the_background_type()
        {
            // A start of now stays inside the ten-day window, so the default background shows
            // "last updated" with an empty back image.
            Countdowns.LastStarted = DateTime.Now;
            var item = new CountdownItem { Title = "Trip", BackgroundText = "pack" };

            var lastUpdated = item.GetTileData();
            Assert.Equal("last updated", lastUpdated.BackContent);
            Assert.Equal(string.Empty, lastUpdated.BackBackgroundImage.OriginalString);

            item.Background = BackgroundType.FreeText;
            var freeText = item.GetTileData();
            Assert.Equal("Trip", freeText.BackTitle);
            Assert.Equal("pack", freeText.BackContent);

            item.Background = BackgroundType.Picture;
            var picture = item.GetTileData();
            Assert.Equal("Trip", picture.BackTitle);
            Assert.Equal("isostore:" + item.BackTileFileName, picture.BackBackgroundImage.OriginalString);
        }

        [Fact]
        public void After_ten_days_without_a_start_the_tile_asks_to_open_the_app()
        {
            // Eleven days is past the window, so the back title shows LastStarted plus 14 days.
            // For example, a start on 1 Mar at 9:05 gives "15 Mar 9:05".
            var started = DateTime.Now.AddDays(-11);
            Countdowns.LastStarted = started;
            var item = new CountdownItem { Title = "Trip", Background = BackgroundType.FreeText };

            var data = item.GetTileData();

            Assert.Equal("open app before", data.BackContent);
            Assert.Equal(started.AddDays(14).ToString("d MMM H:mm"), data.BackTitle);
        }
    }
}
