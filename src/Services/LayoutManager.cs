/*
 * Places and sizes movie windows. StoreFormLocation copies a window's geometry into its player
 * fields. Every nudge, resize and layout step ends by storing again, so RestoreFormLocation
 * returns the latest geometry. LayoutAssist places a newly opened window, the one at index
 * openedMovieNumber, beside or below the previous one. It wraps when the placement policy says
 * that position runs past the display, copies the previous window's guide lines and mirror
 * setting, and then checks whether the window landed off screen. lastDisplayHeight carries the
 * display height from one call to the next.
 */
using System.Drawing;
using System.Windows.Forms;

namespace avitest04.Services
{
    public static class LayoutManager
    {
        /// <summary>
        /// LayoutAssist falls back on this when the display metrics report a zero height; it is
        /// updated after laying out each window past the first.
        /// </summary>
        public static int lastDisplayHeight = 0;

        public static void StoreFormLocation(frmMovie movie)
        {
            if (movie == null) return;
            movie.playerTop = movie.Top;
            movie.playerLeft = movie.Left;
            movie.playerHeight = movie.Height;
            movie.playerWidth = movie.Width;
        }

        public static void RestoreFormLocation(frmMovie movie)
        {
            if (movie == null) return;
            movie.Top = movie.playerTop;
            movie.Left = movie.playerLeft;
            movie.Height = movie.playerHeight;
            movie.Width = movie.playerWidth;
        }

        /// <summary>
        /// Mode 0 keeps the client height and derives the width from aspectRatio; Mode 1 keeps the
        /// width and derives the height; any other value changes nothing. offset is the frame's
        /// total horizontal thickness and is added to both outer dimensions, with the caption
        /// height also added to the height. Example: client height 480, aspectRatio 16/9, aviWidth
        /// 1920 give a width of 853.33, a picture box 853 wide, and an aviScale of about 0.444 from
        /// the unrounded width.
        /// </summary>
        public static void AdjustAspectRatio(frmMovie movie, int Mode)
        {
            if (movie == null) return;

            double wide = movie.ClientSize.Width;
            double height = movie.ClientSize.Height;
            int offset = movie.Width - movie.ClientSize.Width;

            if (Mode == 0)
            {
                wide = height * movie.aspectRatio;
                movie.aviScale = wide / movie.aviWidth;

                movie.pictureBox1.Top = 0;
                movie.pictureBox1.Left = 0;
                movie.pictureBox1.Width = (int)wide;
                movie.pictureBox1.Height = (int)height;

                movie.Height = (int)height + SystemInformation.CaptionHeight + offset;
                movie.Width = (int)wide + offset;
            }
            else if (Mode == 1)
            {
                height = wide / movie.aspectRatio;
                movie.aviScale = wide / movie.aviWidth;

                movie.pictureBox1.Top = 0;
                movie.pictureBox1.Left = 0;
                movie.pictureBox1.Width = (int)wide;
                movie.pictureBox1.Height = (int)height;

                movie.Height = (int)height + SystemInformation.CaptionHeight + offset;
                movie.Width = (int)wide + offset;
            }
        }

        public static void MoveUp(frmMovie movie, int i)
        {
            if (movie == null) return;
            movie.Top -= i;
            StoreFormLocation(movie);
        }

        public static void MoveDown(frmMovie movie, int i)
        {
            if (movie == null) return;
            movie.Top += i;
            StoreFormLocation(movie);
        }

        public static void MoveLeft(frmMovie movie, int i)
        {
            if (movie == null) return;
            movie.Left -= i;
            StoreFormLocation(movie);
        }

        public static void MoveRight(frmMovie movie, int i)
        {
            if (movie == null) return;
            movie.Left += i;
            StoreFormLocation(movie);
        }

        /// <summary>
        /// Cuts the height by 1%, truncated (500 becomes 495); Mode 0 then rebuilds the width to
        /// keep the aspect ratio.
        /// </summary>
        public static void ShrinkFrame(frmMovie movie)
        {
            if (movie == null) return;
            movie.Height = (int)(0.99 * movie.Height);
            AdjustAspectRatio(movie, 0);
            StoreFormLocation(movie);
        }

        /// <summary>
        /// Because 1.01 × Height is truncated, this assignment leaves a height under 100 unchanged,
        /// for example 99 × 1.01 = 99.99 becomes 99.
        /// </summary>
        public static void EnlargeFrame(frmMovie movie)
        {
            if (movie == null) return;
            movie.Height = (int)(1.01 * movie.Height);
            AdjustAspectRatio(movie, 0);
            StoreFormLocation(movie);
        }

        public static void LayoutAssist(FrmController controller, frmMovie[] fM, int openedMovieNumber, int LayoutMode, int borderSize)
        {
            if (controller == null || fM == null) return;

            // The first window is positioned by the placement policy relative to the controller,
            // and the block below is skipped for it.
            if (openedMovieNumber == 0)
            {
                PlacementPolicyProvider.Instance.PositionFirstForm(fM[openedMovieNumber], controller);
            }

            if (openedMovieNumber > 0)
            {
                // Returns without the off-screen check when the previous window has been disposed.
                if (fM[openedMovieNumber - 1].IsDisposed) return;

                var metrics = ScreenMetrics.GetDisplayMetrics(fM[openedMovieNumber - 1]);
                int displayWidth = metrics.maxRight;
                int displayHeight = metrics.maxBottom;

                if (displayHeight == 0) displayHeight = lastDisplayHeight;

                // The new window starts at the previous window's size before its aspect ratio is
                // reapplied.
                fM[openedMovieNumber].Height = fM[openedMovieNumber - 1].Height;
                fM[openedMovieNumber].Width = fM[openedMovieNumber - 1].Width;

                // Mode 0 tiles to the right, overlapping by borderSize. Past the horizontal
                // threshold it wraps to a new row under the previous window, at the left-most Left
                // of the open windows. Mode 1 tiles downward and wraps to a new column at the
                // top-most Top, just right of the previous window.
                if (LayoutMode == 0)
                {
                    fM[openedMovieNumber].AdjustAspectRatio(0);
                    fM[openedMovieNumber].Left = fM[openedMovieNumber - 1].Left + fM[openedMovieNumber - 1].Width - borderSize;
                    fM[openedMovieNumber].Top = fM[openedMovieNumber - 1].Top;

                    if (PlacementPolicyProvider.Instance.IsBeyondHorizontalThreshold(fM[openedMovieNumber].Left, displayWidth))
                    {
                        fM[openedMovieNumber].Top = fM[openedMovieNumber - 1].Bottom - borderSize;
                        fM[openedMovieNumber].Left = CheckMostLeftForm(fM, openedMovieNumber, displayWidth, displayHeight);
                    }
                }
                else if (LayoutMode == 1)
                {
                    fM[openedMovieNumber].AdjustAspectRatio(1);
                    fM[openedMovieNumber].Left = fM[openedMovieNumber - 1].Left;
                    fM[openedMovieNumber].Top = fM[openedMovieNumber - 1].Top + fM[openedMovieNumber - 1].Height - borderSize;

                    if (PlacementPolicyProvider.Instance.IsBeyondVerticalThreshold(fM[openedMovieNumber].Top, displayHeight))
                    {
                        fM[openedMovieNumber].Top = CheckMostTopForm(fM, openedMovieNumber, displayWidth, displayHeight);
                        fM[openedMovieNumber].Left = fM[openedMovieNumber - 1].Left + fM[openedMovieNumber - 1].Width - borderSize;
                    }
                }

                // The guide lines, their positions and colours, and mirroring are inherited so the
                // new window matches the previous one.
                fM[openedMovieNumber].virLine = fM[openedMovieNumber - 1].virLine;
                fM[openedMovieNumber].horLine = fM[openedMovieNumber - 1].horLine;
                fM[openedMovieNumber].VirLine_Loc_X = fM[openedMovieNumber - 1].VirLine_Loc_X;
                fM[openedMovieNumber].HorLine_Loc_Y = fM[openedMovieNumber - 1].HorLine_Loc_Y;
                fM[openedMovieNumber].virLineColor = fM[openedMovieNumber - 1].virLineColor;
                fM[openedMovieNumber].horLineColor = fM[openedMovieNumber - 1].horLineColor;
                fM[openedMovieNumber].mirrorImage = fM[openedMovieNumber - 1].mirrorImage;

                fM[openedMovieNumber].StoreFormLocation();
                lastDisplayHeight = displayHeight;
            }

            CheckOutOfScreen(fM, openedMovieNumber, borderSize);
        }

        /// <summary>
        /// Counts a window as out only when its rectangle lies wholly past one side of its screen's
        /// bounds; touching an edge counts as inside. This method only ever sets
        /// FrmController.outOfScreen to true, and it stores the location whatever the result.
        /// </summary>
        public static bool CheckOutOfScreen(frmMovie[] fM, int openedMovieNumber, int borderSize)
        {
            if (fM == null) return false;
            if (openedMovieNumber < 0) return false;

            Rectangle vScreen = ScreenMetrics.GetDisplayMetrics(fM[openedMovieNumber]).screen.Bounds;
            Rectangle formRect = new Rectangle(fM[openedMovieNumber].Left, fM[openedMovieNumber].Top, fM[openedMovieNumber].Width, fM[openedMovieNumber].Height);

            bool isOut = false;
            if (formRect.Right < vScreen.Left || formRect.Left > vScreen.Right ||
                formRect.Bottom < vScreen.Top || formRect.Top > vScreen.Bottom)
            {
                isOut = true;
                FrmController.outOfScreen = true;
            }

            fM[openedMovieNumber].StoreFormLocation();
            return isOut;
        }

        /// <summary>
        /// Finds the smallest Left among live windows in slots 0 to openedMovieNumber, starting
        /// from displayWidth so the result never exceeds it.
        /// </summary>
        public static int CheckMostLeftForm(frmMovie[] fM, int openedMovieNumber, int displayWidth, int displayHeight)
        {
            int mostLeft = displayWidth;
            for (int cnt = 0; cnt <= openedMovieNumber; cnt++)
            {
                if (fM[cnt] != null && !fM[cnt].IsDisposed && fM[cnt].Left < mostLeft)
                {
                    mostLeft = fM[cnt].Left;
                }
            }
            return mostLeft;
        }

        /// <summary>
        /// Runs the same scan for the smallest Top, capped at displayHeight.
        /// </summary>
        public static int CheckMostTopForm(frmMovie[] fM, int openedMovieNumber, int displayWidth, int displayHeight)
        {
            int mostTop = displayHeight;
            for (int cnt = 0; cnt <= openedMovieNumber; cnt++)
            {
                if (fM[cnt] != null && !fM[cnt].IsDisposed && fM[cnt].Top < mostTop)
                {
                    mostTop = fM[cnt].Top;
                }
            }
            return mostTop;
        }
    }
}
