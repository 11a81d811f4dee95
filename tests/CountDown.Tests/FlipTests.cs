/*
 * Checks the three flip controls and two converters. Each control's Flip is given the old and the
 * new text, and the test reads the text blocks that must then show them; the controls are built
 * inside Run. The converters are called directly with invariant culture.
 */
using System.Globalization;
using System.Linq;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using CountDownWP7.Converters;
using ReflectionIT.Silverlight.CountDown;
using Xunit;

namespace CountDown.Tests
{
    /// <summary>The flip controls and the converters.</summary>
    public class FlipTests : PhoneTest
    {
        [Fact]
        public void The_flippers_show_the_texts_they_are_flipped_to()
        {
            Run(() =>
            {
                var cubic = new CubicFlip();
                // After flipping from "12" to "11", Text1 holds the old text and Text2 the new
                // one.
                cubic.Flip("12", "11", true);
                Assert.Equal(new[] { "12", "11" }, new[] { cubic.Text1, cubic.Text2 });

                var rotate = new RotateFlip();
                // Before any flip the rotate control shows "00"; after one, textBlockTop holds the
                // old text and textBlockTop1 the new one.
                Assert.Equal("00", rotate.Text1);
                rotate.Flip("07", "06", false);
                Assert.Equal("07", ((TextBlock)rotate.FindName("textBlockTop")).Text);
                Assert.Equal("06", ((TextBlock)rotate.FindName("textBlockTop1")).Text);

                var digit = new DigitFlip();
                var ghost = (TextBlock)digit.FindName("textBlockTop88");
                // The textBlockTop88 block gets one 8 for each character of the new text: "123"
                // gives "888", and a later "5" shrinks it to "8".
                digit.Flip("", "123", true);
                Assert.Equal("123", digit.Text1);
                Assert.Equal("888", ghost.Text);
                digit.Flip("", "5", true);
                Assert.Equal("8", ghost.Text);
            });
        }

        [Fact]
        public void The_clock_type_converter_names_each_clock_type()
        {
            var converter = new ClockTypeConverter();

            // The integers 0 to 3 must map to these four names in this order.
            Assert.Equal(new object[] { "cubic flip", "rotate flip", "digit flip", "live tile" },
                new object[] { 0, 1, 2, 3 }.Select(i => converter.Convert(i, typeof(string), null, CultureInfo.InvariantCulture)));
        }

        [Fact]
        public void The_file_name_converter_loads_a_stored_image_and_gives_null_for_a_missing_one()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var stream = store.OpenFile("picture.jpg", FileMode.Create))
                new WriteableBitmap(20, 10).SaveJpeg(stream, 20, 10, 0, 90);
            var converter = new FileNameValueConverter();

            var image = (BitmapImage)converter.Convert("picture.jpg", null, null, CultureInfo.InvariantCulture);

            Assert.Equal(20, image.PixelWidth);
            Assert.Null(converter.Convert("missing.jpg", null, null, CultureInfo.InvariantCulture));
        }
    }
}
