/*
 * Checks window-level commands on the controller and movie forms by calling their private
 * handlers. The tests cover duplicating and restoring a closed movie, and swapping two movies with
 * X. They also cover the track bar and large counter following and setting the time, expert mode
 * and view cycling, caching wide movies, and writing per-user file associations. Many of these
 * change static state on FrmController that the shared controller keeps, so tests set it back,
 * often in finally blocks.
 */
using Microsoft.Win32;

namespace avitest04.Tests;

public class WindowTests
{
    [Fact]
    public void DuplicateAndRestoreClosedVideoOpenTheSameFileAgain()
    {
        var c = TestKit.Controller();
        string path = TestKit.MakeVideo("dup.avi");
        TestKit.Drop(c, path);
        c.Movies[0].cA = 12;
        // Slot 0 is the source. The menu only queues the copy, and the add-files tick opens it
        // into the next slot with the source's settings.
        FrmController.duplicateFormIndex = 0;
        TestKit.Call(c, "duplicateVideoFileTMSI_Click", c, EventArgs.Empty);
        TestKit.Call(c, "tmrAddFiles_Tick", c, EventArgs.Empty);
        Assert.Equal(path, c.Movies[1].aviPath);
        Assert.Equal(12, c.Movies[1].cA);
        Assert.False(FrmController.duplicateVideo);

        // Closing movie 0 leaves its path for MenuShowClosedVideo, which reopens it in slot 2 and
        // empties deletedPath.
        c.Movies[0].Close();
        TestKit.Call(c, "MenuShowClosedVideo_Click", c, EventArgs.Empty);
        Assert.Equal(path, c.Movies[2].aviPath);
        Assert.True(c.Movies[2].Visible);
        Assert.Empty(FrmController.deletedPath);

        // With every slot in use a duplicate is refused and the last slot stays the last.
        c.OpenedMovieNumber = c.Movies.Length - 1;
        TestKit.WhenShown<Form>(box => box.Close(), "Error");
        TestKit.Call(c, "duplicateVideoFileTMSI_Click", c, EventArgs.Empty);
        TestKit.Call(c, "tmrAddFiles_Tick", c, EventArgs.Empty);
        Assert.Equal(c.Movies.Length - 1, c.OpenedMovieNumber);
    }

    [Fact]
    public void XOnTwoMoviesSwapsTheirPlaces()
    {
        var c = TestKit.Controller();
        // The two videos have different frame sizes, so the two windows can be told apart.
        TestKit.Drop(c, TestKit.MakeVideo("s1.avi"), TestKit.MakeVideo("s2.avi", width: 120, height: 120));
        frmMovie first = c.Movies[0], second = c.Movies[1];
        Rectangle a = first.Bounds, b = second.Bounds;

        // The first X only marks the source; nothing moves until X is pressed on a second movie.
        TestKit.Call(first, "frmMovie_KeyUp", first, new KeyEventArgs(Keys.X));
        Assert.Equal(a, first.Bounds);
        TestKit.Call(second, "frmMovie_KeyUp", second, new KeyEventArgs(Keys.X));
        Assert.Equal(b.Location, first.Location);
        Assert.Equal(a.Location, second.Location);
        // After a swap the source index returns to -1 and the copy flag is cleared, ready for the
        // next pair.
        Assert.Equal(-1, FrmController.xMovieSrcIndex);
        Assert.False(FrmController.isCopied);
    }

    [Fact]
    public void TrackBarAndLargeCounterFollowTheTime()
    {
        var c = TestKit.Controller();
        TestKit.Drop(c, TestKit.MakeVideo("track.avi", frames: 30));
        // Both menu items toggle, so the finally block clicks them again to hide the bar and the
        // counter.
        TestKit.Call(c, "showMainTrackMenu_Click", c, EventArgs.Empty);
        TestKit.Call(c, "tmsiLargeCounter_Click", c, EventArgs.Empty);
        try
        {
            Assert.True(FrmController.tb.Visible && FrmController.lc.Visible);
            // Shown at the start time, the indicator stands at the bar's left end (x0 = 20).
            var indicator = TestKit.Field<PictureBox>(FrmController.tb, "IndicatorPict");
            Assert.Equal(FrmController.minStartTime, FrmController.ControllerTime);
            // The indicator's Left sits 6 pixels before the marked position, so at x0 = 20 it is
            // 14.
            Assert.Equal(20 - 6, indicator.Left);
            // The bar's ticks are drawn whenever it paints.
            var back = TestKit.Field<PictureBox>(FrmController.tb, "backPanelPict");
            using (var painted = new Bitmap(back.Width, back.Height))
            {
                back.DrawToBitmap(painted, new Rectangle(Point.Empty, painted.Size));
                // Row 16 from x = 20 to 404 must hold at least one pixel that differs from the
                // back color, meaning a tick was drawn.
                Assert.Contains(Enumerable.Range(20, 385), x => painted.GetPixel(x, 16).ToArgb() != back.BackColor.ToArgb());
            }
            c.StepTriggerFrame();
            int atStart = indicator.Left;
            FrmController.ControllerTime = 6660;
            c.RefreshAllFrames();
            c.DrawCounter();
            Assert.True(indicator.Left > atStart + 100);
            // 6660 tenths of a millisecond read as 666.0ms, and the indicator has moved more than
            // 100 pixels from its start.
            Assert.Equal("666.0ms", FrmController.lc.counterDisplay.Text);

            // Dragging the indicator to the middle of the bar moves the time there.
            Cursor.Position = back.PointToScreen(new Point(20 + 385 / 2, 10));
            // The event carries zero coordinates, so the position comes from the cursor placed
            // above at x = 20 + 192 = 212, the bar's middle. The time must land within 400 of half
            // of maxEndTime.
            TestKit.Call(FrmController.tb, "IndicatorPict_MouseMove", indicator, new MouseEventArgs(MouseButtons.Left, 0, 0, 0, 0));
            Assert.InRange(FrmController.ControllerTime, FrmController.maxEndTime / 2 - 400, FrmController.maxEndTime / 2 + 400);

            // A time typed into the counter's text box (Return) moves the movies there.
            FrmController.lc.Activate();
            FrmController.lc.counterDisplay.Focus();
            FrmController.lc.counterDisplay.Text = "200";
            TestKit.Call(FrmController.lc, "counterDisplay_KeyDown", FrmController.lc.counterDisplay, new KeyEventArgs(Keys.Return));
            TestKit.Call(c, "largeCounterTimer_Tick", c, EventArgs.Empty);
            // At the 30 frames per second that MakeVideo writes, 200 ms is frame 200 × 30 / 1000 =
            // 6; the large counter's timer tick moves the movies there.
            Assert.Equal(6, c.Movies[0].currentFrame);

            // Typed times and expert-mode keys stop at either end, as the wheel does.
            var lc = FrmController.lc;
            // A negative typed time clamps to 0, and an oversized one clamps to maxEndTime.
            foreach (var (typed, time) in new[] { ("-50", 0), ("99999999999", FrmController.maxEndTime) })
            {
                lc.counterDisplay.Text = typed;
                TestKit.Call(lc, "counterDisplay_KeyDown", lc.counterDisplay, new KeyEventArgs(Keys.Return));
                Assert.Equal(time, FrmController.ControllerTime);
            }
            FrmController.expertMode = true;
            TestKit.Call(lc, "largeCounter_KeyDown", lc, new KeyEventArgs(Keys.Down));
            // In expert mode Down jumps to the end, and Left at time 0 stays at 0.
            Assert.Equal(FrmController.maxEndTime, FrmController.ControllerTime);
            FrmController.ControllerTime = 0;
            TestKit.Call(lc, "largeCounter_KeyDown", lc, new KeyEventArgs(Keys.Left));
            Assert.Equal(0, FrmController.ControllerTime);
            FrmController.expertMode = false;

            // Shift+wheel up shrinks the digits down to one point and no further.
            Font font = lc.counterDisplay.Font;
            Size size = lc.counterDisplay.Size;
            // Shift is set in the X11 key state that ModifierKeys reads and is released in
            // finally, so a failing wheel call cannot leave it held.
            TestKit.HoldShift(true);
            try
            {
                for (int i = 0; i < 30; i++)
                    TestKit.Call(lc, "largeCounter_MouseWheel", lc, new MouseEventArgs(MouseButtons.None, 0, 0, 0, 120));
            }
            finally { TestKit.HoldShift(false); }
            // Thirty notches of 120 push well past the limit; the font size must stop between 0.1
            // and 1 point.
            Assert.InRange(lc.counterDisplay.Font.Size, 0.1f, 1f);
            // The original font and size are put back so later tests see the normal counter.
            lc.counterDisplay.Font = font;
            lc.counterDisplay.Size = size;
        }
        finally
        {
            TestKit.Call(c, "showMainTrackMenu_Click", c, EventArgs.Empty);
            TestKit.Call(c, "tmsiLargeCounter_Click", c, EventArgs.Empty);
        }
        Assert.False(FrmController.tb.Visible || FrmController.lc.Visible);

        // A start with the large counter saved on shows it with its timer running.
        FrmController.largeCounter = true;
        // With largeCounter saved as on, ShowLargeCounter must start largeCounterTimer; the click
        // after it hides the counter again.
        TestKit.Call(c, "ShowLargeCounter");
        Assert.True(TestKit.Field<System.Windows.Forms.Timer>(c, "largeCounterTimer").Enabled);
        TestKit.Call(c, "tmsiLargeCounter_Click", c, EventArgs.Empty);
    }

    [Fact]
    public void ExpertModeAndViewCycleChangeTheButtons()
    {
        var c = TestKit.Controller();
        var loopPlay = TestKit.Field<PictureBox>(c, "PbxLoopPlay");
        var prev10 = TestKit.Field<PictureBox>(c, "PbxPrev10Frame");
        TestKit.Call(c, "simpleModeMenu_Click", c, EventArgs.Empty);
        Assert.False(loopPlay.Visible);
        // Simple mode hides the loop-play button and narrows the controller to 305 pixels.
        Assert.Equal(305, c.Width);

        TestKit.Call(c, "expertModeMenu_Click", c, EventArgs.Empty);
        // Cycling from view mode 2 goes to 3, which shows PbxLoopPlay and PbxPrev10Frame at width
        // 435; cycling again returns to 2 and hides PbxPrev10Frame.
        FrmController.viewModeExpert = 2;
        TestKit.Call(c, "HandleCycleViewMode");
        Assert.Equal(3, FrmController.viewModeExpert);
        Assert.True(loopPlay.Visible && prev10.Visible);
        Assert.Equal(435, c.Width);
        TestKit.Call(c, "HandleCycleViewMode");
        Assert.Equal(2, FrmController.viewModeExpert);
        Assert.False(prev10.Visible);
        // Returns the controller to simple mode.
        TestKit.Call(c, "simpleModeMenu_Click", c, EventArgs.Empty);
    }

    [Fact]
    public void CacheNowCachesWideDirtyMoviesAndCtrlUMarksThemAgain()
    {
        var c = TestKit.Controller();
        TestKit.Drop(c, TestKit.MakeVideo("wide.avi", width: 320, height: 240), TestKit.MakeVideo("narrow.avi", width: 80, height: 60));
        // With the threshold at 200, the 320×240 movie is cached and the 80×60 one is not. Cache
        // files in .TmpFormViewer are named by slot index.
        FrmController.tmpVideoThresh1 = 200;
        frmMovie wide = c.Movies[0], narrow = c.Movies[1];

        TestKit.Call(c, "MenuCacheNow_Click", c, EventArgs.Empty);
        Assert.False(wide.dirty);
        Assert.True(narrow.dirty);
        Assert.True(File.Exists(Path.Combine(FrmController.TmpWorkFolder, ".TmpFormViewer", "0.mp4")));
        Assert.False(File.Exists(Path.Combine(FrmController.TmpWorkFolder, ".TmpFormViewer", "1.mp4")));
        Assert.True(TestKit.Field<bool>(wide, "usingCache"));

        // HandleSetAllDirty marks the movies dirty again and turns off their cache use.
        TestKit.Call(c, "HandleSetAllDirty");
        Assert.True(wide.dirty);
        Assert.False(TestKit.Field<bool>(wide, "usingCache"));
        // The threshold is put back so that later tests do not trigger caching.
        FrmController.tmpVideoThresh1 = 1280;
    }

    [Fact]
    public void AssociateFileExtensionWritesThePerUserKeys()
    {
        using var dialog = new FileAssociateForm();
        // Only the .fvp association is chosen; the Done box is closed as soon as it appears.
        TestKit.Field<CheckBox>(dialog, "chkFVP").Checked = true;
        TestKit.WhenShown<Form>(box => box.Close(), "Done");
        TestKit.Call(dialog, "OkButton_Click", dialog, EventArgs.Empty);

        // The keys go under HKEY_CURRENT_USER\Software\Classes: the open command must end with the
        // quoted %1 argument, and .fvp must point to FVProjectFile.
        using var key = Registry.CurrentUser.OpenSubKey(@"Software\Classes\FVProjectFile\shell\open\command");
        Assert.EndsWith("\"%1\"", (string)key!.GetValue(""));
        using var ext = Registry.CurrentUser.OpenSubKey(@"Software\Classes\.fvp");
        Assert.Equal("FVProjectFile", ext!.GetValue(""));
    }
}
