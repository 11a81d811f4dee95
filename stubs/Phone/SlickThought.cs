// Stand-in for the SlickThought.Phone trial library (not the product), written from the app's calls.
using System.IO.IsolatedStorage;
using System.Windows;
using Microsoft.Phone.Marketplace;

namespace SlickThought.Phone
{
    public interface IExpirationPolicy
    {
        bool IsExpired { get; }
    }

    /// <summary>Expired once the app was used more than MaxUsage times.</summary>
    public class UsageExpirationPolicy : IExpirationPolicy
    {
        private const string Key = "SlickThought.UsageCount";

        public int MaxUsage { get; set; }

        /// <summary>Kept in the settings, saved at once.</summary>
        public int UsageCount
        {
            get => IsolatedStorageSettings.ApplicationSettings.TryGetValue(Key, out var count) ? (int)count : 0;
            set
            {
                IsolatedStorageSettings.ApplicationSettings[Key] = value;
                IsolatedStorageSettings.ApplicationSettings.Save();
            }
        }

        public bool IsExpired => UsageCount > MaxUsage;
    }

    public class TrialManager : IApplicationService
    {
        public TrialManager()
        {
            Current = this;
        }

        public static TrialManager Current { get; private set; }

        public IExpirationPolicy ApplicationPolicy { get; set; }

        public bool IsExpired => ApplicationPolicy?.IsExpired == true;

        public bool IsTrial() => new LicenseInformation().IsTrial();

        public void StartService(ApplicationServiceContext context)
        {
        }

        public void StopService()
        {
        }

        internal static void Reset() => Current = null;
    }
}
