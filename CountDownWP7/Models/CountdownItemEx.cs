using System;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;
using System.Collections.Generic;
using System.Windows;

namespace CountDownWP7.Models
{
    /// <summary>
    /// Tile and alarm helpers that swallow every exception, so a failure here never reaches the
    /// caller.
    /// </summary>
    static class CountdownItemEx
    {
        public static void CreateLiveTile(this CountdownItem item)
        {
            try
            {
                var tile = item.GetTileData();
                ShellTile.Create(item.NavigateUri, tile);
                // Set only after Create succeeds, as SetAlarm does for IsAlarm.
                item.IsLiveTile = true;
            }
            catch (Exception)
            {
            }
        }

        public static void SetAlarm(this CountdownItem item)
        {
            try
            {
                var alarmname = item.Guid.ToString();
                // An existing alarm with this item's Guid is removed first, since the name is
                // reused for the new one; IsAlarm is false from then until the new one is added.
                if (ScheduledActionService.Find(alarmname) != null)
                {
                    ScheduledActionService.Remove(alarmname);
                    item.IsAlarm = false;
                }

                var alarm = item.GetAlarm();
                
                ScheduledActionService.Add(alarm);
                // Set only after Add succeeds; if a step throws, IsAlarm is not set to true.
                item.IsAlarm = true;
            }
            catch (Exception)
            {
            }
        }
    }
}
