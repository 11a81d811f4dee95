/*
 * User control that lets the user pick a photo, or take one with the camera, for the back of a
 * live tile. The control creates one PhotoChooserTask. Its Completed handler shows the chosen
 * photo as the background and writes a 173x173 JPEG to isolated storage under
 * CountdownItem.BackTileFileName. IsLoading stops the chooser from being opened twice. The flag is
 * mirrored in PhoneApplicationService state, so a new instance whose field is still empty reads it
 * back from there.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using CountDownWP7.Models;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using Microsoft.Xna.Framework.GamerServices;


namespace CountDownWP7.Views
{
    public partial class LiveTileControl : UserControl
    {
        private PhotoChooserTask task = new PhotoChooserTask();

        public LiveTileControl()
        {
            InitializeComponent();

            // IsLoading is cleared before the result is checked, so a cancelled choice also allows
            // the button to open the chooser again.
            this.task.Completed += (sender, e) =>
                {
                    this.IsLoading = false;
                    if (e.TaskResult == TaskResult.OK)
                    {
                        var bmp = new BitmapImage();
                        bmp.SetSource(e.ChosenPhoto);
                        // SaveJpeg is an extension on WriteableBitmap, so the decoded photo is
                        // wrapped in one before it is saved.
                        var wbmp = new WriteableBitmap(bmp);
                        this.imageBackground.Source = bmp;
                        try
                        {
                            var store = IsolatedStorageFile.GetUserStoreForApplication();

                            // FileMode.Create replaces any image saved earlier under the same
                            // name.
                            using (var stream = store.OpenFile(CountdownItem.BackTileFileName, System.IO.FileMode.Create))
                            {
                                // Arguments are width 173, height 173, orientation 0 and quality
                                // 100.
                                wbmp.SaveJpeg(stream, 173, 173, 0, 100);
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK);
                        }
                    }
                };
        }

        private bool? _loading;
        public bool IsLoading
        {
            get
            {
                // When neither the field nor the application state holds a value, the flag reads
                // as false.
                if (!_loading.HasValue)
                {
                    object val;
                    if (PhoneApplicationService.Current.State.TryGetValue("IsLoading", out val))
                    {
                        _loading = (bool)val;
                    }
                    else
                    {
                        _loading = false;
                    }
                }

                return _loading.Value;
            }
            set
            {
                _loading = value;
                // Writing the flag to application state lets the getter restore it later when
                // _loading is null.
                PhoneApplicationService.Current.State["IsLoading"] = value;
            }
        } 

        private void buttonChoose_Click(object sender, EventArgs e)
        {
            if (!IsLoading)
            {
                IsLoading = true;
                // The 173x173 crop matches the size of the saved JPEG.
                this.task.PixelHeight = 173;
                this.task.PixelWidth = 173;
                this.task.ShowCamera = true;
                this.task.Show();
            }
        }

        /// <summary>
        /// Input must be seekable, because it is rewound to 0. It is then copied in 1024-byte
        /// chunks until Read returns 0 or less.
        /// </summary>
        public static void CopyStream(Stream input, Stream output)
        {
            input.Position = 0;
            byte[] buffer = new byte[1024];
            while (true)
            {
                int read = input.Read(buffer, 0, buffer.Length);
                if (read <= 0)
                    return;
                output.Write(buffer, 0, read);
            }
        }
        /// <summary>
        /// Null when the layout root's DataContext is not a CountdownItem.
        /// </summary>
        public CountdownItem CountdownItem
        {
            get { return this.LayoutRoot.DataContext as CountdownItem; }
        }
    }
}
