/*
 * Turns a relative avatar file path from a WPF binding into an ImageSource, falling back to a
 * placeholder image packaged in this assembly. Convert prefixes the application base directory and
 * checks that the file exists. It then loads the file through System.Drawing, hands its GDI bitmap
 * handle to WPF, and frees the handle and the drawing objects. Any exception on that path also
 * yields the placeholder. Converting back is not supported, so bindings must be one-way.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Ralvinia.Resources.Converters
{
    /// <summary>
    /// Converts an avatar file path into an ImageSource
    /// </summary>
    public class AvatarConverterForComment : IValueConverter
    {
        /// <summary>
        /// Imported so the HBITMAP created by GetHbitmap can be released, because the garbage
        /// collector does not free GDI handles.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        #region IValueConverter Members
        /// <summary>
        /// Converts an avatar file path, relative to the application directory, into an ImageSource
        /// </summary>
        /// <returns>ImageSource of the avatar, or the default avatar image</returns>
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {

            string tag;

            try
            {
                // A non-string value throws InvalidCastException here and lands in the catch
                // block, while null passes the cast.
                tag = (string)value;

                // For example, "avatars\a.png" becomes the base directory followed by that path,
                // and a null value leaves only the directory, which File.Exists reports as false.
                tag = AppDomain.CurrentDomain.BaseDirectory + tag;

                if (string.IsNullOrWhiteSpace(tag) || !File.Exists(tag))
                {
                    ImageSourceConverter isconv = new ImageSourceConverter();

                    tag = "pack://application:,,,/Ralvinia.Resources;component/Images/Content/icon-taskdetail-noavatar.png";

                    return isconv.ConvertFromString(tag);
                }

                System.Drawing.Image img = System.Drawing.Image.FromFile(tag);

                System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(img);

                // CreateBitmapSourceFromHBitmap copies the pixels into the new BitmapSource, so
                // the handle can be deleted right after this call.
                IntPtr h = bmp.GetHbitmap();

                ImageSource imageSource = Imaging.CreateBitmapSourceFromHBitmap(
                    h,
                    IntPtr.Zero,
                    Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions()
                );

                DeleteObject(h);
                bmp.Dispose();
                // Disposing the Image releases the lock that Image.FromFile keeps on the avatar
                // file.
                img.Dispose();

                return imageSource;
            }
            catch
            {
                ImageSourceConverter isconv = new ImageSourceConverter();

                tag = "pack://application:,,,/Ralvinia.Resources;component/Images/Content/icon-taskdetail-noavatar.png";

                return isconv.ConvertFromString(tag);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion

    }
}
