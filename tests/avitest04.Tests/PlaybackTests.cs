/*
 * Checks playback and navigation on one 30 frame test video by calling the controller's private
 * handlers by name. Timer ticks are called one at a time instead of waiting. timer1 plays forward
 * and stops at the end, timer2 plays backward and stops at 0, and timer3 loops between the loop
 * marks. Frame buttons, menus and keys are checked against the resulting ControllerTime, which is
 * in tenths of a millisecond, and against the frame shown.
 */
namespace avitest04.Tests;

public class PlaybackTests
{
    /// <summary>
    /// Runs a timer's Tick handler the given number of times without the message loop.
    /// </summary>
    private static void Tick(FrmController c, string timer, int times)
    {
        for (int i = 0; i < times; i++)
            TestKit.Call(c, timer + "_Tick", c, EventArgs.Empty);
    }

    /// <summary>
    /// The buttons react to a left MouseDown, not to Click.
    /// </summary>
    private static void Press(FrmController c, string button) =>
        TestKit.Call(c, button + "_MouseDown", c, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));

    [Fact]
    public void PlayForwardBackwardAndLoopStayInTheirRanges()
    {
        var c = TestKit.Controller();
        TestKit.Drop(c, TestKit.MakeVideo("play.avi", frames: 30));
        var timer1 = TestKit.Field<System.Windows.Forms.Timer>(c, "timer1");

        c.PlayForwardExec();
        Assert.True(timer1.Enabled);
        // Forty ticks outrun the 30 frames, so playback reaches the end and turns its timer off.
        Tick(c, "timer1", 40);
        Assert.False(timer1.Enabled);
        Assert.Equal(c.CheckMaxEndTime(), FrmController.ControllerTime);
        Assert.Equal(29, c.Movies[0].currentFrame);   // the last frame

        c.PlayBackwardExec();
        Tick(c, "timer2", 40);
        Assert.Equal(0, FrmController.ControllerTime);
        Assert.False(TestKit.Field<System.Windows.Forms.Timer>(c, "timer2").Enabled);

        // The loop runs from 99.9 to 199.8 ms, frames 3 to 6.
        FrmController.loopStartTime = 999;
        FrmController.loopEndTime = 1998;
        FrmController.ControllerTime = 1998;
        // At the loop end, one tick wraps back to the loop start.
        Tick(c, "timer3", 1);
        Assert.Equal(999, FrmController.ControllerTime);
        Tick(c, "timer3", 2);
        // Each tick adds one 333 step: 999, 1332, 1665. 166.5 ms is frame 5.
        Assert.Equal(1665, FrmController.ControllerTime);
        Assert.Equal(5, c.Movies[0].currentFrame);

        // A loop end on the clip's last frame still goes round.
        FrmController.loopEndTime = FrmController.ControllerTime = c.CheckMaxEndTime();
        Tick(c, "timer3", 1);
        Assert.Equal(999, FrmController.ControllerTime);
    }

    [Fact]
    public void ButtonsJumpToTheirFramesAndLoopMarks()
    {
        var c = TestKit.Controller();
        TestKit.Drop(c, TestKit.MakeVideo("buttons.avi", frames: 30));
        frmMovie movie = c.Movies[0];
        movie.triggerFrame = 6;
        // CheckMaxMinValues is called so the trigger frame set just above counts in the time
        // range.
        c.CheckMaxMinValues();

        Press(c, "PbxLastFrame");
        Assert.Equal(29, movie.currentFrame);
        Press(c, "PbxFirstFrame");
        // Time 0 is the trigger frame, so frame 0 lies six frames, or 200.0 ms, before it.
        Assert.Equal(-2000, FrmController.ControllerTime);
        Assert.Equal(0, movie.currentFrame);
        Press(c, "PbxNextFrame");
        Press(c, "PbxNextFrame");
        // Two next-frame presses add 333 each: -2000 + 666 = -1334.
        Assert.Equal(-1334, FrmController.ControllerTime);
        Press(c, "PbxLoopStart");
        Assert.Equal(-1334, FrmController.loopStartTime);

        FrmController.ControllerTime = 5000;
        Press(c, "PbxPrev10Frame");
        Assert.Equal(5000 - 3330, FrmController.ControllerTime);
        Press(c, "PbxPrev20Frame");
        // Twenty steps back from 1670 would reach -4990, so the time stops at the first frame,
        // -2000.
        Assert.Equal(-2000, FrmController.ControllerTime);
        Press(c, "PbxTriggerFrame");
        // The trigger button goes to time 0, which shows frame 6.
        Assert.Equal(0, FrmController.ControllerTime);
        Assert.Equal(6, movie.currentFrame);
        Press(c, "PbxLoopEnd");
        Assert.Equal(0, FrmController.loopEndTime);
        FrmController.ControllerTime = 3000;
        Press(c, "PbxGotoLoopStart");
        Assert.Equal(-1334, FrmController.ControllerTime);
    }

    [Fact]
    public void MenusSetStepSpeedAndTheCounterUnit()
    {
        var c = TestKit.Controller();
        TestKit.Call(c, "ms10TMSI_Click", c, EventArgs.Empty);
        Assert.Equal(10, FrmController.stepTime);
        TestKit.Call(c, "pbsFastMenu_Click", c, EventArgs.Empty);
        Assert.Equal(20, FrmController.playbackSpeed);
        Assert.Equal(30, TestKit.Field<System.Windows.Forms.Timer>(c, "timer1").Interval);
        // The slow item sits on the form held in FrmController.tb, so the handler is called on
        // that form.
        TestKit.Call(FrmController.tb, "CmSlow_Click", FrmController.tb, EventArgs.Empty);
        Assert.Equal(5, FrmController.playbackSpeed);
        Assert.Equal(240, TestKit.Field<System.Windows.Forms.Timer>(c, "timer3").Interval);

        FrmController.ControllerTime = 12345;
        // 12345 tenths of a millisecond reads as 1.2345s here and 1234.5ms below.
        TestKit.Call(c, "secondTMSI_Click_1", c, EventArgs.Empty);
        Assert.Equal("1.2345s", TestKit.Field<ToolStripMenuItem>(c, "msCounterMenu").Text);
        TestKit.Call(c, "msecTMSI_Click_1", c, EventArgs.Empty);
        Assert.Equal("1234.5ms", TestKit.Field<ToolStripMenuItem>(c, "msCounterMenu").Text);
    }

    [Fact]
    public void WheelAndArrowKeysStepTheTime()
    {
        var c = TestKit.Controller();
        TestKit.Drop(c, TestKit.MakeVideo("wheel.avi", frames: 30));
        // One notch toward the user, a delta of -120, steps forward 333, which is frame 1.
        TestKit.Call(c, "FrmController_MouseWheel", c, new MouseEventArgs(MouseButtons.None, 0, 0, 0, -120));
        Assert.Equal(333, FrmController.ControllerTime);
        Assert.Equal(1, c.Movies[0].currentFrame);
        // The Down key jumps eight steps: 333 + 2664 = 2997, which is frame 9.
        TestKit.Call(c, "FrmController_KeyUp", c, new KeyEventArgs(Keys.Down));
        Assert.Equal(333 + 8 * 333, FrmController.ControllerTime);
        Assert.Equal(9, c.Movies[0].currentFrame);
        // The Left key on a movie window steps the controller's time back one step, to frame 8.
        TestKit.Call(c.Movies[0], "frmMovie_KeyUp", c.Movies[0], new KeyEventArgs(Keys.Left));
        Assert.Equal(8 * 333, FrmController.ControllerTime);
        Assert.Equal(8, c.Movies[0].currentFrame);
    }
}
