// Stand-in for the Microsoft Advertising SDK (not the product): a plain control that holds its ids.
namespace Microsoft.Advertising.Mobile.UI
{
    public class AdControl : System.Windows.Controls.Control
    {
        public string ApplicationId { get; set; }
        public string AdUnitId { get; set; }
    }
}
