/*
 * Drives the controller's export commands on two test movies of different sizes, with the loop set
 * from 0 to 333.0 ms. PNG export is checked for one file per 33.3 ms step and for both pictures at
 * their layout offsets. MP4 export is checked for the same frame count and even width. The
 * copy-all-frames item is checked for filling the clipboard only when videos are open.
 * BitmapConverter is checked for keeping pixels with the channels in B, G, R order. Private
 * handlers are reached by name through TestKit.Call.
 */
using OpenCvSharp;

namespace avitest04.Tests;

public class ExportTests
{
    private static FrmController TwoMoviesInExpertMode()
    {
        var c = TestKit.Controller();
        FrmController.expertMode = true;
        // The right movie is given its own size, so its place in the export depends on the layout
        // and not on matching the left one.
        TestKit.Drop(c, TestKit.MakeVideo("left.avi"), TestKit.MakeVideo("right.avi", width: 120, height: 120));
        // Times are in tenths of a millisecond, so 3330 is 333.0 ms, ten steps of 33.3 ms.
        FrmController.loopStartTime = 0;
        FrmController.loopEndTime = 3330;
        return c;
    }

    /// <summary>
    /// The two pictures side by side, made even as the writer needs.
    /// </summary>
    private static int ExportWidth(frmMovie left, frmMovie right)
    {
        int width = right.Left + right.pictureBox1.Width - left.Left;
        // An odd width gains one pixel: 241 becomes 242, while 240 stays.
        return width + width % 2;
    }

    [Fact]
    public void PngExportWritesOneFramePerStepWithBothMoviesAtTheirOffsets()
    {
        var c = TwoMoviesInExpertMode();
        string prefix = Path.Combine(TestKit.Folder, "frame");
        TestKit.Call(c, "SaveProjectAsVideo", prefix, "png");

        var files = Directory.GetFiles(TestKit.Folder, "frame*.png").OrderBy(f => f.Length).ThenBy(f => f).ToList();
        Assert.Equal(11, files.Count);   // 0 to 333.0 ms in steps of 33.3 ms
        // Each PNG is named by its time after the prefix, so the last step is "333.0".
        using var last = new Bitmap(prefix + "333.0.png");
        frmMovie left = c.Movies[0], right = c.Movies[1];
        Assert.Equal(ExportWidth(left, right), last.Width);
        // Each movie shows frame 10 (blue 80) at its place in the layout.
        Assert.InRange(last.GetPixel(left.pictureBox1.Width * 3 / 4, left.pictureBox1.Height * 3 / 4).B, 70, 90);
        // The export starts at the left movie's edge, so the right movie's pixel is shifted by its
        // distance from it.
        Assert.InRange(last.GetPixel(right.Left - left.Left + right.pictureBox1.Width * 3 / 4, right.pictureBox1.Height * 3 / 4).B, 70, 90);
    }

    [Fact]
    public void Mp4ExportWritesAMovieOfTheLoopRange()
    {
        var c = TwoMoviesInExpertMode();
        string path = Path.Combine(TestKit.Folder, "export.mp4");
        TestKit.Call(c, "SaveProjectAsVideo", path, "mp4");

        using var capture = new VideoCapture(path);
        Assert.True(capture.IsOpened());
        // Eleven frames, the same count as the PNG export of the loop range.
        Assert.Equal(11, (int)capture.Get(VideoCaptureProperties.FrameCount));
        Assert.Equal(ExportWidth(c.Movies[0], c.Movies[1]), capture.FrameWidth);
    }

    [Fact]
    public void CopyAllFramesPutsAnImageOnTheClipboard()
    {
        // With no video open, both copy items leave the clipboard alone.
        var c = TestKit.Controller();
        // Clearing first makes the false check depend only on the two menu items.
        Clipboard.Clear();
        TestKit.Call(c, "clipboardAllFrameMenu", c, EventArgs.Empty);
        TestKit.Call(c, "copyScreenTMSI_Click", c, EventArgs.Empty);
        Assert.False(Clipboard.ContainsImage());

        c = TwoMoviesInExpertMode();
        TestKit.Call(c, "clipboardAllFrameMenu", c, EventArgs.Empty);
        // Mono gives no image back to the process that set it, so only its presence is checked.
        Assert.True(Clipboard.ContainsImage());
    }

    [Fact]
    public void BitmapToMatKeepsThePixels()
    {
        // A 24 bit bitmap takes the three-channel path of ToMat.
        using var bitmap = new Bitmap(3, 2, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
        bitmap.SetPixel(0, 0, Color.FromArgb(10, 20, 30));
        bitmap.SetPixel(2, 1, Color.FromArgb(200, 100, 50));
        using Mat mat = OpenCvSharp.Extensions.BitmapConverter.ToMat(bitmap);
        Assert.Equal(MatType.CV_8UC3, mat.Type());
        // The colour 10, 20, 30 in R, G, B lands in the Mat as B, G, R.
        Assert.Equal(new Vec3b(30, 20, 10), mat.At<Vec3b>(0, 0));
        // At takes row then column, so (1, 2) is the pixel set at x 2, y 1.
        Assert.Equal(new Vec3b(50, 100, 200), mat.At<Vec3b>(1, 2));
        using Bitmap back = OpenCvSharp.Extensions.BitmapConverter.ToBitmap(mat);
        // ToArgb includes alpha, so the 24 bit round trip must come back opaque.
        Assert.Equal(Color.FromArgb(200, 100, 50).ToArgb(), back.GetPixel(2, 1).ToArgb());
    }
}
