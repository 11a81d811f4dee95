// Stand-in for the Microsoft Advertising SDK for Windows Phone (not the product): a plain control that
// holds its ids; no ad is fetched or shown.
namespace Microsoft.Advertising.Mobile.UI
{
    public class AdControl : System.Windows.Controls.Control
    {
        public string ApplicationId { get; set; }
        public string AdUnitId { get; set; }
    }
}
