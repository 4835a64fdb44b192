/*
 * Checks what each movie window shows for the controller's time. Opening a video seeks to the
 * current time, and stepping moves every movie by its own frame rate and trigger frame, clamped to
 * the clip. The live drawn view is compared with the cached one. Wheel zoom, rotate and pan are
 * applied at once to narrow movies and through a timer to wide ones. Closing a movie is checked
 * against clearing the project, and the settings dialog against title, gamma and stabilizing,
 * including a failing file. Test videos get 8 more blue per frame.
 */
using avitest04.Services;
using OpenCvSharp;

namespace avitest04.Tests;

public class MovieWindowTests
{
    [Fact]
    public void OpenedVideoShowsTheFrameOfTheControllerTime()
    {
        var c = TestKit.Controller();
        FrmController.ControllerTime = 5000;
        TestKit.Drop(c, TestKit.MakeVideo("open.avi"));

        frmMovie movie = c.Movies[0];
        // 5000 is 500.0 ms, and at 33.3 ms a frame that is frame 15, with a blue of about 120.
        Assert.Equal(15, movie.currentFrame);
        Assert.InRange(TestKit.ShownBlue(movie), 8 * 15 - 10, 8 * 15 + 10);
    }

    [Fact]
    public void SteppingMovesEveryMovieToItsFrameClampedToTheVideo()
    {
        var c = TestKit.Controller();
        TestKit.Drop(c, TestKit.MakeVideo("long.avi", frames: 30), TestKit.MakeVideo("short.avi", frames: 10));
        frmMovie first = c.Movies[0], second = c.Movies[1];
        second.triggerFrame = 2;
        second.frameRate = 60;

        FrmController.ControllerTime = 0;
        TestKit.Call(c, "StepFwd", 3);   // 3 steps of 33.3 ms, the nearest frames
        Assert.Equal(999, FrmController.ControllerTime);
        Assert.Equal(3, first.currentFrame);
        // 99.9 ms at 60 frames a second is 5.99, taken as frame 6, and the trigger frame adds 2.
        Assert.Equal(2 + 6, second.currentFrame);

        TestKit.Call(c, "StepFwd", 40);
        // Forty more steps pass the end, so time stops at the latest end. Each movie then rests on
        // its last frame: 29 of 30 and 9 of 10.
        Assert.Equal(c.CheckMaxEndTime(), FrmController.ControllerTime);
        Assert.Equal(29, first.currentFrame);
        Assert.Equal(9, second.currentFrame);
        Assert.InRange(TestKit.ShownBlue(second), 8 * 9 - 10, 8 * 9 + 10);
    }

    [Fact]
    public void LiveViewMatchesTheCachedViewOfTheSameFrame()
    {
        var c = TestKit.Controller();
        TestKit.Drop(c, TestKit.MakeVideo("geometry.avi", width: 320, height: 240));
        frmMovie movie = c.Movies[0];
        movie.mirrorImage = true;
        movie.RefreshFrame(5);
        // Mirrored, the white square at the top left shows at the top right.
        using (var mirrored = new Bitmap(movie.pictureBox1.Image))
        {
            // Mirroring moves the white square from the left side of the picture to the right.
            Assert.True(mirrored.GetPixel(mirrored.Width - 40, 30).B > 200);
            Assert.True(mirrored.GetPixel(40, 30).B < 100);
        }

        // cR, cA and oX are set so the live and cached views are compared on a transformed
        // picture.
        movie.cR = 1.5;
        movie.cA = 30;
        movie.oX = 12;
        movie.RefreshFrame(5);
        using var live = new Bitmap(movie.pictureBox1.Image);

        FrmController.tmpVideoThresh1 = 100;
        MovieService.CompressVideo(movie, new System.Drawing.Point(0, 0), 1, 1);
        // CompressVideo must leave dirty cleared, so the refresh after it shows the cached view.
        Assert.False(movie.dirty);
        movie.RefreshFrame(5);
        using var cached = new Bitmap(movie.pictureBox1.Image);

        using Mat a = OpenCvSharp.Extensions.BitmapConverter.ToMat(live), b = OpenCvSharp.Extensions.BitmapConverter.ToMat(cached), diff = new Mat();
        // Absdiff gives the per-pixel difference, and the assert below sums its blue, green and
        // red means.
        Cv2.Absdiff(a, b, diff);
        // The cache is resized and sharpened, so only a small mean difference is allowed.
        Assert.InRange(Cv2.Mean(diff).Val0 + Cv2.Mean(diff).Val1 + Cv2.Mean(diff).Val2, 0, 30);
    }

    [Fact]
    public void WheelZoomRotateAndPanChangeThePictureAndWideVideosWaitForTheWheelToStop()
    {
        var c = TestKit.Controller();
        TestKit.Drop(c, TestKit.MakeVideo("zoom.avi", width: 320, height: 240), TestKit.MakeVideo("wide.avi", width: 640, height: 240));
        frmMovie movie = c.Movies[0], wide = c.Movies[1];
        // With 400 as the limit, the 640 pixel movie counts as wide and the 320 pixel one does
        // not, as the asserts below show.
        FrmController.tmpVideoThresh1 = 400;
        movie.RefreshFrame(0);
        Color corner = ((Bitmap)movie.pictureBox1.Image).GetPixel(20, 20);   // inside the white square

        TestKit.Call(c, "HandleZoom", 20.0);   // wheel down zooms out
        Assert.Equal(0.8, movie.cR, 3);
        Assert.NotEqual(corner, ((Bitmap)movie.pictureBox1.Image).GetPixel(20, 20));
        // The sign is reversed: a rotate of -10 leaves cA at 10.
        TestKit.Call(c, "HandleRotate", -10.0);
        Assert.Equal(10, movie.cA);
        TestKit.Call(c, "HandlePanMovies", true, 20);
        Assert.Equal(16, movie.oX);

        // The wide movie is redrawn once by its timer, not at every notch.
        Assert.True(wide.pendingScale && wide.pendingRotate && wide.interactionTimer.Enabled);
        // The old image is kept to show that the tick puts in a new one.
        Image before = wide.pictureBox1.Image;
        // Calling the tick directly performs the deferred redraw. It clears both pending flags and
        // stops the timer.
        TestKit.Call(wide, "interactionTimer_Tick", wide, EventArgs.Empty);
        Assert.False(wide.pendingScale || wide.pendingRotate || wide.interactionTimer.Enabled);
        Assert.NotSame(before, wide.pictureBox1.Image);
        // tmpVideoThresh1 is static, so it is set back to 1280 here.
        FrmController.tmpVideoThresh1 = 1280;
    }

    [Fact]
    public void ClosedMovieGoesToDeletedPathButAClearedProjectDoesNot()
    {
        var c = TestKit.Controller();
        string path = TestKit.MakeVideo("close.avi");
        TestKit.Drop(c, path);
        c.Movies[0].Close();
        // DoEvents lets the close finish before the window is checked.
        Application.DoEvents();
        Assert.True(c.Movies[0].IsDisposed);
        // A movie closed on its own adds its path to deletedPath.
        Assert.Equal(new[] { path }, FrmController.deletedPath);

        // deletedPath is static, so it is emptied before the second half.
        FrmController.deletedPath.Clear();
        TestKit.Drop(c, path);
        TestKit.Call(c, "ClearFormInstace");
        Assert.Empty(FrmController.deletedPath);
    }

    [Fact]
    public void VideoSettingDialogAppliesTitleGammaAndStabilize()
    {
        var c = TestKit.Controller();
        TestKit.Drop(c, TestKit.MakeVideo("setting.avi"));
        frmMovie movie = c.Movies[0];
        movie.RefreshFrame(10);
        double before = TestKit.ShownBlue(movie);

        // The handler is set up before the call that shows the dialog, and it fills the fields and
        // presses OK.
        TestKit.WhenShown<Utilities.SettingRowsForm>(dialog =>
        {
            var boxes = dialog.Controls.OfType<TextBox>().ToList();
            boxes[0].Text = "Left camera";     // title
            boxes[6].Text = "2";               // gamma
            // The stabilize box is found by position, 26 pixels below the gamma box.
            dialog.Controls.OfType<CheckBox>().First(b => b.Location.Y == boxes[6].Location.Y + 26).Checked = true;   // stabilize
            ((Button)dialog.AcceptButton).PerformClick();
        });
        movie.ShowVideoProperty();

        Assert.Equal("Left camera", movie.Text);
        Assert.Equal(2.0, movie.cGamma);
        Assert.True(movie.deShake && movie.isDeshaked);
        // A gamma of 2 brightens the frame by more than 10 in blue.
        Assert.True(TestKit.ShownBlue(movie) > before + 10);

        // A video that can no longer be read is reported, and the progress window goes with it.
        movie.aviPath = Path.Combine(TestKit.Folder, "missing.avi");
        // deShake is still set and isDeshaked is cleared, so accepting the dialog stabilizes
        // again, now on a missing file.
        movie.isDeshaked = false;
        TestKit.WhenShown<Utilities.SettingRowsForm>(dialog => ((Button)dialog.AcceptButton).PerformClick());
        // The error box titled "Error" is closed as soon as it shows.
        TestKit.WhenShown<Form>(box => box.Close(), "Error");
        movie.ShowVideoProperty();
        Assert.False(movie.isDeshaked);
        // The stabilizing progress window is a frmMyMessageBox, so none of those may still be open
        // with that title.
        Assert.DoesNotContain(Application.OpenForms.OfType<frmMyMessageBox>(), f => f.Text == "Stabilizing Progress");
    }
}
