/*
 * Turns a bound value, read as a file path in the application's isolated storage, into a
 * BitmapImage loaded from that file for image bindings in XAML. A null value or a missing file
 * gives null. ConvertBack throws, so the binding must be one-way.
 */
using System;
using System.Windows.Data;
using System.IO.IsolatedStorage;
using System.Windows.Media.Imaging;
using System.IO;

namespace CountDownWP7.Converters
{
  /// <summary>
  /// Converts a Filename (in Isolated Storage) into a BitmapImage
  /// </summary>
  /// <remarks>used to bind the ImageButton control in AddEditPage</remarks>
  /// <example>Image="{Binding ImageFilename, Converter={StaticResource fileNameConverter}}"</example>
  public class FileNameValueConverter : IValueConverter
  {
    #region IValueConverter Members

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      if (value == null)
        return null;

      using (IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication())
      {
        // The value's ToString() result is the path for both the existence check and the open, so
        // any non-null object is accepted.
        if (isf.FileExists(value.ToString()))
        {
          using (IsolatedStorageFileStream fs = isf.OpenFile(value.ToString(), FileMode.Open))
          {
            BitmapImage img = new BitmapImage();
            // The image is loaded inside both using blocks while the stream is open; returning
            // here then disposes the stream and the store.
            img.SetSource(fs);
            return img;
          }
        }
      }

      return null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotImplementedException();
    }

    #endregion
  }
}
