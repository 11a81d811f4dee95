/*
 * Contract for a control that shows two strings, with an optional flip.
 */
namespace ReflectionIT.Silverlight.CountDown
{
    internal interface IFlipper
    {
        void Flip(string text1, string text2, bool animated);
        string Text1 { get; set; }
        string Text2 { get; set; }
    }
}
