/*
 * Holds the controller form's process-wide state as static fields, shared by every instance and
 * every caller, plus two helpers. MoveItem turns an arrow key and a step into a call on the item's
 * own move method, and ArrangeInRow lays controls out left to right on one row.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using avitest04.Services;
namespace avitest04
{
    public partial class FrmController : Form
    {
        // Global flags to track application state and modes
        public static bool largeCounter;
        public static string AppVersion = "free";
        public static System.Version currentVersion = new System.Version("1.6.8");
        public static avitest04.largeCounter lc = new avitest04.largeCounter();
        public static TrackBarForm tb = new TrackBarForm();
        /// <summary>
        /// Read once, when the class is first initialized, and the reference cannot be reassigned
        /// afterward.
        /// </summary>
        public static readonly AppSettings AppSettings = SettingsManager.GetAppSettings();

        // Global variables for project management and application state
        public static string projectName = "New Project";

        /// <summary>
        /// These indexes start at -1, a value no list position can have.
        /// </summary>
        public static int xMovieSrcIndex = -1;
        public static int xMovieDestIndex = -1;
        public static int lastMovedForm = -1;
        public static int lastMovedWaveForm = -1;
        public static int lastActivateForm = 0;
        public static int lastActivateWaveForm = 0;
        public static bool isMovieFormActivated = false;
        public static bool isWaveFormActivated = false;
        public static int duplicateFormIndex = -1;
        public static bool isCopied = false;
        public static int openedMovieNumber = -1;
        public static int ControllerTime = 0;
        public static bool duplicateVideo = false;
        public static int oldControllerTime = 0;
        public static bool outOfScreen = false;
        public static bool outOfScreenMsgShown = false;
        public static int maxEndTime = 100;
        public static int minStartTime = 0;
        public static int maxTriggerTime = 0;
        public static int minFrameRate = 1000;
        public static List<string> deletedPath = new List<string>();

        /// <summary>
        /// Centralized moving logic for a single item (video or wave).
        /// </summary>
        private static void MoveItem(dynamic item, ref (Keys direction, int step) move)
        {
            // Resolved at run time through dynamic binding, so an item without the matching method
            // throws when its key is handled; keys other than the four arrows do nothing.
            switch (move.direction)
            {
                case Keys.Left:
                    item.MoveLeft(move.step);
                    break;
                case Keys.Right:
                    item.MoveRight(move.step);
                    break;
                case Keys.Up:
                    item.MoveUp(move.step);
                    break;
                case Keys.Down:
                    item.MoveDown(move.step);
                    break;
            }
        }

        /// <summary>
        /// Places the given controls side by side in one row; an int entry adds extra spacing.
        /// </summary>
        private static void ArrangeInRow(object[] items, ref (int y, int w) layout)
        {
            // Example with width 50 and items {a, 10, b}: a goes to x 2, the int adds 10, and b
            // goes to 62; entries that are neither a Control nor an int are skipped.
            int x = 2;
            foreach (var item in items)
            {
                if (item is Control control)
                {
                    control.Location = new Point(x, layout.y);
                    control.Visible = true;
                    x += layout.w;
                }
                else if (item is int intValue)
                {
                    // The gap only shifts the running x and places nothing, so an int as the last
                    // entry has no visible effect.
                    x += intValue;
                }
            }
        }
    }
}
