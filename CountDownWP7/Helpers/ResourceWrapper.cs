/*
 * Exposes one static ApplicationStrings instance through an instance property, so every
 * ResourceWrapper created returns the same strings object.
 */
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

namespace CountDownWP7.Helpers
{
    public sealed class ResourceWrapper
    {
        private static CountDownWP7.Resources.ApplicationStrings applicationStrings = new CountDownWP7.Resources.ApplicationStrings();

        public CountDownWP7.Resources.ApplicationStrings ApplicationStrings { get { return applicationStrings; } }
    }
}
