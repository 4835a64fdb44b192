/*
 * Finds the screen holding the given control and returns it with its right and bottom edges, e.g.
 * left 1920 plus width 1280 gives 3200.
 */
using System.Windows.Forms;

namespace avitest04.Services;

public static class ScreenMetrics
{
    public static (Screen screen, int maxRight, int maxBottom) GetDisplayMetrics(Control reference)
    {
        Screen screen = Screen.FromControl(reference);
        int maxBottom = screen.Bounds.Top + screen.Bounds.Height;
        int maxRight = screen.Bounds.Left + screen.Bounds.Width;
        return (screen, maxRight, maxBottom);
    }
}
