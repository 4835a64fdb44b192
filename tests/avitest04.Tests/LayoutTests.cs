/*
 * Checks how the controller places and moves movie windows. Layout mode 0 puts a new movie to the
 * right of the last one, and mode 1 puts it below. A Ctrl drag of one movie moves the others on
 * the next timer tick, with the selection narrowing which ones follow. The keyboard move,
 * proportional shrink, enlarge and reset commands are covered as well. Several static
 * FrmController fields are set here and put back afterwards.
 */
namespace avitest04.Tests;

public class LayoutTests
{
    [Fact]
    public void LayoutAssistancePlacesNewMoviesBesideOrBelow()
    {
        var c = TestKit.Controller();
        FrmController.LayoutMode = 0;
        TestKit.Drop(c, TestKit.MakeVideo("l1.avi"), TestKit.MakeVideo("l2.avi"));
        frmMovie first = c.Movies[0], second = c.Movies[1];
        Assert.Equal(first.Top, second.Top);
        // The windows overlap by BorderSize, so the second starts BorderSize pixels left of the
        // first one's right edge.
        Assert.Equal(first.Right - c.BorderSize, second.Left);

        // The project is cleared before the second drop, so the mode 1 placement starts from an
        // empty layout.
        TestKit.Call(c, "ClearFormInstace");
        FrmController.LayoutMode = 1;
        TestKit.Drop(c, TestKit.MakeVideo("l1.avi"), TestKit.MakeVideo("l2.avi"));
        first = c.Movies[0];
        second = c.Movies[1];
        Assert.Equal(first.Left, second.Left);
        // Mono settles a window's height a few pixels after it is set.
        Assert.InRange(second.Top - (first.Bottom - c.BorderSize), -5, 5);
        // LayoutMode is static, so it is set back to 0 for the tests that follow.
        FrmController.LayoutMode = 0;
    }

    /// <summary>
    /// A Ctrl drag of the active movie sets these, as its LocationChanged does, and the group
    /// follows on the next tick.
    /// </summary>
    private static void DragWithCtrl(FrmController c, frmMovie movie, int dx)
    {
        movie.Left += dx;
        FrmController.isMovieFormActivated = true;
        FrmController.lastMovedForm = movie.formIndex;
        // The group moves only when the controller's timer handler runs, so one tick is called
        // directly.
        TestKit.Call(c, "tmrFrmControl_Tick", c, EventArgs.Empty);
    }

    [Fact]
    public void DraggedMovieMovesTheGroupAndTheSelectionLimitsIt()
    {
        var c = TestKit.Controller();
        FrmController.autoLayout = false;
        TestKit.Drop(c, TestKit.MakeVideo("g1.avi"), TestKit.MakeVideo("g2.avi"), TestKit.MakeVideo("g3.avi"));
        frmMovie dragged = c.Movies[0], other = c.Movies[1], third = c.Movies[2];
        foreach (var m in new[] { dragged, other, third }) m.StoreFormLocation();
        int otherLeft = other.Left, thirdLeft = third.Left;

        DragWithCtrl(c, dragged, 25);
        Assert.Equal(otherLeft + 25, other.Left);
        Assert.Equal(thirdLeft + 25, third.Left);

        // Once a movie is selected, only selected movies follow the drag. Other moves on from +25
        // to +35, while third stays at +25.
        other.selectedFlag = true;
        DragWithCtrl(c, dragged, 10);
        Assert.Equal(otherLeft + 35, other.Left);
        Assert.Equal(thirdLeft + 25, third.Left);

        TestKit.Call(c, "selectAllVideoMenu_Click", c, EventArgs.Empty);
        Assert.All(new[] { dragged, other, third }, m => Assert.True(m.selectedFlag));
        TestKit.Call(c, "deselectAllMenu_Click", c, EventArgs.Empty);
        Assert.All(new[] { dragged, other, third }, m => Assert.False(m.selectedFlag));
        // lastMovedForm is static, so it is cleared to keep later ticks from moving this group.
        FrmController.lastMovedForm = -1;
    }

    [Fact]
    public void MoveResizeAndResetPosition()
    {
        var c = TestKit.Controller();
        TestKit.Drop(c, TestKit.MakeVideo("r1.avi"), TestKit.MakeVideo("r2.avi"));
        frmMovie first = c.Movies[0], second = c.Movies[1];
        int gap = second.Left - first.Left;

        TestKit.Call(c, "HandleMoveForms", Keys.Right);
        TestKit.Call(c, "HandleMoveFormsFine", Keys.Down);
        // A coarse step right and a fine step down take the first movie from (0, 0) to (10, 1),
        // and the second keeps its distance.
        Assert.Equal((10, 1), (first.Left, first.Top));
        Assert.Equal(gap, second.Left - first.Left);

        int height = first.pictureBox1.Height;
        TestKit.Call(c, "ProportionalShrink", 0.5);
        // Shrinking scales the distances from the first movie. With a gap of 330, the second ends
        // at 10 + 165 = 175.
        Assert.Equal(10 + (int)Math.Round(0.5 * gap), second.Left);
        // The height is halved, give or take up to 30 pixels of rounding and window frame.
        Assert.InRange(first.pictureBox1.Height, height / 2 - 30, height / 2);
        // The picture keeps its 4:3 shape within one pixel.
        Assert.Equal(first.pictureBox1.Height * 4 / 3, first.pictureBox1.Width, 1.0);
        TestKit.Call(c, "HandleEnlargeFrames");
        Assert.True(first.pictureBox1.Height > height / 2 - 30);

        // Reset puts the first movie back at the origin, undoing the moves above.
        TestKit.Call(c, "resetVideoLocationTMSI_Click", c, EventArgs.Empty);
        Assert.Equal((0, 0), (first.Left, first.Top));
    }
}
