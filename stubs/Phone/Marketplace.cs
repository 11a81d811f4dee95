// Stand-in for the phone (not the product): Microsoft.Phone.Marketplace. The app counts as a trial
// (not bought) unless a test says otherwise.
namespace Microsoft.Phone.Marketplace
{
    public sealed class LicenseInformation
    {
        private static volatile bool _isTrial = true;

        public bool IsTrial()
        {
            return _isTrial;
        }

        /// <summary>Stand-in only: makes the app a trial (true) or a bought app (false).</summary>
        public static void SetTrialForTest(bool isTrial)
        {
            _isTrial = isTrial;
        }

        /// <summary>Back to a trial.</summary>
        internal static void Reset()
        {
            _isTrial = true;
        }
    }
}
