// Stand-in for the phone (not the product): Microsoft.Phone.Marketplace.
namespace Microsoft.Phone.Marketplace
{
    public sealed class LicenseInformation
    {
        private static volatile bool _isTrial = true;

        public bool IsTrial() => _isTrial;

        /// <summary>Stand-in only: false makes the app a bought one.</summary>
        public static void SetTrialForTest(bool isTrial) => _isTrial = isTrial;

        internal static void Reset() => _isTrial = true;
    }
}
