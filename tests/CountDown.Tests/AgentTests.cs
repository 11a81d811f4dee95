/*
 * Checks the scheduled agent against items saved to application settings. With one item pinned and
 * one not, invoking the agent must complete, write a front image only for the pinned item, and set
 * only that tile's back title, back content and background. With no saved items, or with broken
 * XML under "Items", the agent must still complete.
 */
using System;
using System.Linq;
using CountdownAgent;
using CountDownWP7.Models;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;
using Xunit;

namespace CountDown.Tests
{
    public class AgentTests : PhoneTest
    {
        [Fact]
        public void Agent_redraws_and_updates_the_pinned_tile_only()
        {
            var pinned = new CountdownItem { Title = "Pinned", Value = DateTime.Now.AddDays(3), Background = BackgroundType.FreeText, BackgroundText = "soon" };
            var other = new CountdownItem { Title = "Other", Value = DateTime.Now.AddDays(5) };
            SaveItems(pinned, other);
            // Only the pinned item gets a tile, so the agent has exactly one tile to redraw and
            // the other item must stay without one.
            ShellTile.Create(pinned.NavigateUri, new StandardTileData());

            var agent = new ScheduledAgent();
            agent.Invoke(new PeriodicTask("CountdownAgent"));

            Assert.True(agent.IsCompleted);
            Assert.True(FileExists(Front(pinned)));
            Assert.False(FileExists(Front(other)));
            var tile = ShellTile.ActiveTiles.Single(t => t.NavigationUri == pinned.NavigateUri);
            Assert.Equal("Pinned", tile.BackTitle);
            Assert.Equal("soon", tile.BackContent);
            Assert.Contains("front-" + pinned.Guid, tile.BackgroundImage.OriginalString);
            Assert.DoesNotContain(ShellTile.ActiveTiles, t => t.NavigationUri == other.NavigateUri);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("<Root><Item")]
        public void Agent_completes_with_nothing_saved_or_bad_xml(string xml)
        {
            // The null case writes nothing, so the settings stay as the reset in the base
            // constructor left them.
            if (xml != null)
                System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings["Items"] = xml;

            var agent = new ScheduledAgent();
            agent.Invoke(new PeriodicTask("CountdownAgent"));

            Assert.True(agent.IsCompleted);
        }
    }
}
