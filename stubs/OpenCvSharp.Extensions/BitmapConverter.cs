// Stand-in for OpenCvSharp.Extensions.BitmapConverter: the package OpenCvSharp4.Extensions is not
// served by the registry here. It holds only the members this program calls, and copies pixels
// between GDI+ bitmaps and OpenCV Mats (24 bit <-> CV_8UC3, 32 bit <-> CV_8UC4, in B, G, R(, A) order).
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace OpenCvSharp.Extensions
{
    public static class BitmapConverter
    {
        /// <summary>
        /// A 24 bit bitmap gives a CV_8UC3 Mat; any other format is read as 32 bit ARGB and gives
        /// a CV_8UC4 Mat.
        /// </summary>
        public static Mat ToMat(Bitmap src)
        {
            int channels = Image.GetPixelFormatSize(src.PixelFormat) == 24 ? 3 : 4;
            var dst = new Mat(src.Height, src.Width, MatType.CV_8UC(channels));
            CopyPixels(src, channels, ImageLockMode.ReadOnly, dst, toMat: true);
            return dst;
        }

        /// <summary>
        /// Takes a CV_8UC3 or CV_8UC4 Mat and returns a new 24 or 32 bit bitmap of the same size.
        /// </summary>
        public static Bitmap ToBitmap(Mat src)
        {
            int channels = src.Channels();
            if (src.Depth() != MatType.CV_8U || (channels != 3 && channels != 4))
                throw new ArgumentException("Only 8 bit Mats with 3 or 4 channels are supported.", nameof(src));

            var dst = new Bitmap(src.Width, src.Height, channels == 3 ? PixelFormat.Format24bppRgb : PixelFormat.Format32bppArgb);
            CopyPixels(dst, channels, ImageLockMode.WriteOnly, src, toMat: false);
            return dst;
        }

        private static void CopyPixels(Bitmap bitmap, int channels, ImageLockMode mode, Mat mat, bool toMat)
        {
            var format = channels == 3 ? PixelFormat.Format24bppRgb : PixelFormat.Format32bppArgb;
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), mode, format);
            try
            {
                int rowBytes = bitmap.Width * channels;
                var row = new byte[rowBytes];
                for (int y = 0; y < bitmap.Height; y++)
                {
                    // Both sides may pad their rows, so each row is copied on its own.
                    IntPtr bitmapRow = data.Scan0 + y * data.Stride;
                    IntPtr matRow = mat.Ptr(y);
                    Marshal.Copy(toMat ? bitmapRow : matRow, row, 0, rowBytes);
                    Marshal.Copy(row, 0, toMat ? matRow : bitmapRow, rowBytes);
                }
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
        }
    }
}
