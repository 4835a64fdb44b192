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
        Assert.Equal(15, movie.currentFrame);
        Assert.InRange(TestKit.ShownBlue(movie), 8 * 15 - 10, 8 * 15 + 10);
    }
}
