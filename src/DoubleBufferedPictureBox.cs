/*
 * A picture box whose painting, background included, is done off-screen during WM_PAINT to cut
 * flicker.
 */
using System.Windows.Forms;

public class DoubleBufferedPictureBox : PictureBox
{
    public DoubleBufferedPictureBox()
    {
        this.DoubleBuffered = true;
        SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
        SetStyle(ControlStyles.AllPaintingInWmPaint, true);
        UpdateStyles();
    }
}
