using System.Windows;

namespace ReflectionIT.Phone.Helpers
{
    public static class ApplicationExtensions
    {
        /// <summary>
        /// The version of the app's assembly, for example "1.0.0.0".
        /// </summary>
        public static string GetVersion(this Application application)
        {
            return application.GetType().Assembly.GetName().Version.ToString();
        }
    }
}
