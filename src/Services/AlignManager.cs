/*
 * Snaps a movie window to an edge or corner of another open movie window. AlignForms runs eight
 * placement checks in turn. Each check scans slots 0 through openedMovieNumber of the shared fM
 * array and skips empty slots, disposed windows and the target's own slot. At the first neighbour
 * within TmpAlignDistance on both axes, it moves the target, clears the target's alignedFlag and
 * returns true. borderSize is taken off wherever two windows meet, so touching frames overlap by
 * their border instead of leaving a gap.
 */
using System;
using System.Windows.Forms;

namespace avitest04.Services
{
    public static class AlignManager
    {
        /// <summary>
        /// The eight checks run in a fixed order and the first match wins, so reordering them
        /// changes which neighbour edge a window snaps to when several are in range. alignedFlag
        /// asks for this check, so it is cleared whether or not a window snapped; only the result
        /// tells the two apart.
        /// </summary>
        public static bool AlignForms(frmMovie[] fM, int openedMovieNumber, int targetForm, int TmpAlignDistance, int borderSize)
        {
            if (FindNearestExternalTopLeft(fM, openedMovieNumber, targetForm, TmpAlignDistance, borderSize))
                return true;
            if (FindNearestInternalBottomLeft(fM, openedMovieNumber, targetForm, TmpAlignDistance, borderSize))
                return true;
            if (FindNearestExternalBottomRight(fM, openedMovieNumber, targetForm, TmpAlignDistance, borderSize))
                return true;
            if (FindNearestInternalTopLeft(fM, openedMovieNumber, targetForm, TmpAlignDistance, borderSize))
                return true;
            if (FindNearestExternalTopRight(fM, openedMovieNumber, targetForm, TmpAlignDistance, borderSize))
                return true;
            if (FindNearestInternalTopRight(fM, openedMovieNumber, targetForm, TmpAlignDistance, borderSize))
                return true;
            if (FindNearestExternalBottomLeft(fM, openedMovieNumber, targetForm, TmpAlignDistance, borderSize))
                return true;
            if (FindNearestInternalBottomRight(fM, openedMovieNumber, targetForm, TmpAlignDistance, borderSize))
                return true;

            // Unlike the checks, this write tests the target slot first, since it is reached even
            // when no neighbour was ever compared with the target.
            if (fM[targetForm] != null && !fM[targetForm].IsDisposed)
                fM[targetForm].alignedFlag = false;

            return false;
        }

        /// <summary>
        /// Places the target directly below a neighbour with left edges aligned. Both gaps must be
        /// under TmpAlignDistance: the gap between the left edges, and the gap between the
        /// neighbour's bottom less half the border (integer division) and the target's top.
        /// Example: neighbour Left 100, Bottom 400, borderSize 8, target at (105, 398), distance
        /// 10. The gaps are 5 and 2, so the target moves to (100, 396).
        /// </summary>
        private static bool FindNearestInternalBottomLeft(frmMovie[] fM, int openedMovieNumber, int targetForm, int TmpAlignDistance, int borderSize)
        {
            // The bound is inclusive, so fM must hold at least openedMovieNumber + 1 entries; when
            // several neighbours are in range, the lowest index wins.
            for (int cnt = 0; cnt <= openedMovieNumber; cnt++)
            {
                if (fM[cnt] != null && !fM[cnt].IsDisposed && cnt != targetForm)
                {
                    if ((Math.Abs(fM[cnt].Left - fM[targetForm].Left) < TmpAlignDistance) &&
                        (Math.Abs((fM[cnt].Bottom - borderSize / 2) - fM[targetForm].Top) < TmpAlignDistance))
                    {
                        fM[targetForm].Left = fM[cnt].Left;
                        fM[targetForm].Top = fM[cnt].Bottom - borderSize / 2;
                        // The moves above set alignedFlag again (LocationChanged); clearing it
                        // keeps the next tick from checking the window once more.
                        fM[targetForm].alignedFlag = false;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Places the target to the right of a neighbour with tops aligned, its left edge on the
        /// neighbour's right edge less borderSize. This check compares both axes, as doubles,
        /// against half the distance: with distance 10 a gap of exactly 5 does not snap here,
        /// though it may still match a later check.
        /// </summary>
        private static bool FindNearestExternalTopLeft(frmMovie[] fM, int openedMovieNumber, int targetForm, int TmpAlignDistance, int borderSize)
        {
            for (int cnt = 0; cnt <= openedMovieNumber; cnt++)
            {
                if (fM[cnt] != null && !fM[cnt].IsDisposed && cnt != targetForm)
                {
                    if ((Math.Abs(fM[cnt].Left + fM[cnt].Width - borderSize - fM[targetForm].Left) < 0.5 * TmpAlignDistance) &&
                        (Math.Abs(fM[cnt].Top - fM[targetForm].Top) < 0.5 * TmpAlignDistance))
                    {
                        fM[targetForm].Left = fM[cnt].Left + fM[cnt].Width - borderSize;
                        fM[targetForm].Top = fM[cnt].Top;
                        fM[targetForm].alignedFlag = false;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Places the target off the neighbour's bottom-right corner: its left edge on the
        /// neighbour's right edge less borderSize, and its top on the neighbour's bottom less half
        /// the border.
        /// </summary>
        private static bool FindNearestExternalBottomRight(frmMovie[] fM, int openedMovieNumber, int targetForm, int TmpAlignDistance, int borderSize)
        {
            for (int cnt = 0; cnt <= openedMovieNumber; cnt++)
            {
                if (fM[cnt] != null && !fM[cnt].IsDisposed && cnt != targetForm)
                {
                    if ((Math.Abs(fM[cnt].Left + fM[cnt].Width - borderSize - fM[targetForm].Left) < TmpAlignDistance) &&
                        (Math.Abs((fM[cnt].Bottom - borderSize / 2) - fM[targetForm].Top) < TmpAlignDistance))
                    {
                        fM[targetForm].Left = fM[cnt].Left + fM[cnt].Width - borderSize;
                        fM[targetForm].Top = fM[cnt].Bottom - borderSize / 2;
                        fM[targetForm].alignedFlag = false;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Places the target above a neighbour with right edges aligned. The vertical test compares
        /// the target's bottom with the neighbour's top plus half the border. The new Top subtracts
        /// the target's own Height, so its size is kept. Example: neighbour Top 300, target Height
        /// 200, borderSize 8: Top becomes 300 - 200 + 4 = 104.
        /// </summary>
        private static bool FindNearestInternalTopRight(frmMovie[] fM, int openedMovieNumber, int targetForm, int TmpAlignDistance, int borderSize)
        {
            for (int cnt = 0; cnt <= openedMovieNumber; cnt++)
            {
                if (fM[cnt] != null && !fM[cnt].IsDisposed && cnt != targetForm)
                {
                    if ((Math.Abs(fM[cnt].Left + fM[cnt].Width - (fM[targetForm].Left + fM[targetForm].Width)) < TmpAlignDistance) &&
                        (Math.Abs(fM[cnt].Top - fM[targetForm].Bottom + borderSize / 2) < TmpAlignDistance))
                    {
                        fM[targetForm].Left = fM[cnt].Left + fM[cnt].Width - fM[targetForm].Width;
                        fM[targetForm].Top = fM[cnt].Top - fM[targetForm].Height + borderSize / 2;
                        fM[targetForm].alignedFlag = false;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Uses the same vertical rule as the top-right internal check, but aligns left edges
        /// instead of right edges.
        /// </summary>
        private static bool FindNearestInternalTopLeft(frmMovie[] fM, int openedMovieNumber, int targetForm, int TmpAlignDistance, int borderSize)
        {
            for (int cnt = 0; cnt <= openedMovieNumber; cnt++)
            {
                if (fM[cnt] != null && !fM[cnt].IsDisposed && cnt != targetForm)
                {
                    if ((Math.Abs(fM[cnt].Left - fM[targetForm].Left) < TmpAlignDistance) &&
                        (Math.Abs(fM[cnt].Top - fM[targetForm].Bottom + borderSize / 2) < TmpAlignDistance))
                    {
                        fM[targetForm].Left = fM[cnt].Left;
                        fM[targetForm].Top = fM[cnt].Top - fM[targetForm].Height + borderSize / 2;
                        fM[targetForm].alignedFlag = false;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Places the target below a neighbour with right edges aligned; Left is derived from the
        /// target's Width so that its right edge lands on the neighbour's right edge.
        /// </summary>
        private static bool FindNearestInternalBottomRight(frmMovie[] fM, int openedMovieNumber, int targetForm, int TmpAlignDistance, int borderSize)
        {
            for (int cnt = 0; cnt <= openedMovieNumber; cnt++)
            {
                if (fM[cnt] != null && !fM[cnt].IsDisposed && cnt != targetForm)
                {
                    if ((Math.Abs(fM[cnt].Left + fM[cnt].Width - (fM[targetForm].Left + fM[targetForm].Width)) < TmpAlignDistance) &&
                        (Math.Abs(fM[cnt].Bottom - borderSize / 2 - fM[targetForm].Top) < TmpAlignDistance))
                    {
                        fM[targetForm].Left = fM[cnt].Left + fM[cnt].Width - fM[targetForm].Width;
                        fM[targetForm].Top = fM[cnt].Bottom - borderSize / 2;
                        fM[targetForm].alignedFlag = false;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Matches the target's right edge less borderSize to the neighbour's left edge, so the
        /// target lands to its left with tops aligned. Example: neighbour Left 700, target Width
        /// 320, borderSize 8: Left becomes 700 - 320 + 8 = 388.
        /// </summary>
        private static bool FindNearestExternalTopRight(frmMovie[] fM, int openedMovieNumber, int targetForm, int TmpAlignDistance, int borderSize)
        {
            for (int cnt = 0; cnt <= openedMovieNumber; cnt++)
            {
                if (fM[cnt] != null && !fM[cnt].IsDisposed && cnt != targetForm)
                {
                    if ((Math.Abs(fM[cnt].Left - (fM[targetForm].Left + fM[targetForm].Width - borderSize)) < TmpAlignDistance) &&
                        (Math.Abs(fM[cnt].Top - fM[targetForm].Top) < TmpAlignDistance))
                    {
                        fM[targetForm].Left = fM[cnt].Left - fM[targetForm].Width + borderSize;
                        fM[targetForm].Top = fM[cnt].Top;
                        fM[targetForm].alignedFlag = false;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Places the target below-left of the neighbour: its right edge, less borderSize, on the
        /// neighbour's left edge, and its top on the neighbour's bottom less half the border.
        /// </summary>
        private static bool FindNearestExternalBottomLeft(frmMovie[] fM, int openedMovieNumber, int targetForm, int TmpAlignDistance, int borderSize)
        {
            for (int cnt = 0; cnt <= openedMovieNumber; cnt++)
            {
                if (fM[cnt] != null && !fM[cnt].IsDisposed && cnt != targetForm)
                {
                    if ((Math.Abs(fM[cnt].Left - (fM[targetForm].Left + fM[targetForm].Width - borderSize)) < TmpAlignDistance) &&
                        (Math.Abs(fM[cnt].Bottom - borderSize / 2 - fM[targetForm].Top) < TmpAlignDistance))
                    {
                        fM[targetForm].Left = fM[cnt].Left - fM[targetForm].Width + borderSize;
                        fM[targetForm].Top = fM[cnt].Bottom - borderSize / 2;
                        fM[targetForm].alignedFlag = false;
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
