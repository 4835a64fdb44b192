/*
 * Converts a Bitmap into an Icon that stays usable on its own. GetHicon creates an unmanaged
 * handle, the Icon built on it is cloned, and the handle is destroyed in finally even if cloning
 * throws. A null bitmap gives null.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace avitest04.Utilities
{
    public static class ImageHelpers
    {
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern bool DestroyIcon(IntPtr handle);

        public static Icon? BitmapToIcon(Bitmap bitmap)
        {
            if (bitmap == null) return null;

            IntPtr hIcon = IntPtr.Zero;
            try
            {
                hIcon = bitmap.GetHicon();
                using Icon icon = Icon.FromHandle(hIcon);
                return (Icon)icon.Clone(); // Clone so icon remains valid after handle destroyed
            }
            finally
            {
                if (hIcon != IntPtr.Zero)
                    DestroyIcon(hIcon);
            }
        }
    }
}
