/*
 * Holds settings as public fields with defaults: a warning flag that starts false, a channel name,
 * a service name, and push notifications switched on.
 */
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using ReflectionIT.Phone.Helpers;

namespace CountDownWP7.Helpers
{
    class Settings
    {
        public bool UserHasBeenWarned;
        public string ChannelName = "CountdownChannel";
        public string ServiceName = "CountdownService";
        public bool PushNotifications = true;
    }
}
