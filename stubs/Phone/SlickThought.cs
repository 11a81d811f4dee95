// Stand-in for the SlickThought.Phone trial-management library (not the product): a small replacement
// written from the app's calls. The trial is the phone's license; usage is counted in the settings.
using System;
using System.IO.IsolatedStorage;
using System.Windows;
using Microsoft.Phone.Marketplace;

namespace SlickThought.Phone
{
    public interface IExpirationPolicy
    {
        bool IsExpired { get; }
    }

    /// <summary>Expires once the app was used more than MaxUsage times; the count outlives the process.</summary>
    public class UsageExpirationPolicy : IExpirationPolicy
    {
        private const string UsageCountKey = "SlickThought.UsageExpirationPolicy.UsageCount";

        public int MaxUsage { get; set; }

        public int UsageCount
        {
            get
            {
                object value;
                return IsolatedStorageSettings.ApplicationSettings.TryGetValue(UsageCountKey, out value) ? (int)value : 0;
            }
            set
            {
                var settings = IsolatedStorageSettings.ApplicationSettings;
                settings[UsageCountKey] = value;
                settings.Save();
            }
        }

        public bool IsExpired
        {
            get { return UsageCount > MaxUsage; }
        }
    }

    public class TrialManager : IApplicationService
    {
        public TrialManager()
        {
            Current = this;
        }

        public static TrialManager Current { get; private set; }

        public IExpirationPolicy ApplicationPolicy { get; set; }

        public bool IsExpired
        {
            get { return ApplicationPolicy != null && ApplicationPolicy.IsExpired; }
        }

        public bool IsTrial()
        {
            return new LicenseInformation().IsTrial();
        }

        public void StartService(ApplicationServiceContext context)
        {
        }

        public void StopService()
        {
        }

        /// <summary>Forgets the current manager.</summary>
        internal static void Reset()
        {
            Current = null;
        }
    }
}
