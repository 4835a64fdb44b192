/*
 * Copies the application's ClickOnce shortcut (.appref-ms) from a fixed folder under the user's
 * Start Menu Programs to the Desktop, overwriting any desktop copy; does nothing when the source
 * is missing.
 */
using System;
using System.IO;

namespace avitest04.Utilities
{
    internal class ShortcutCopier
    {
        public static void CopyShortcutToDesktop()
        {
            string startMenuShortcut = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.StartMenu),
                "Programs\\GaltaVel\\XFormViewer\\XFormViewer.appref-ms");
            string desktopShortcut = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                "XFormViewer.appref-ms");
            if (File.Exists(startMenuShortcut))
            {
                File.Copy(startMenuShortcut, desktopShortcut, true);
            }
        }
    }
}
