/*
 * Exercises the chart window against a small generated CSV. The tests cover saving and reopening
 * charts with a project, an .fcs chart file that two readers must parse alike, following the
 * controller's time, auto-adjusting ranges and hiding on close. OpenChartWithCsv builds the shared
 * starting point by opening a blank chart from the menu and dropping the CSV onto it.
 * LineColorPixels checks the drawing by counting pixels of one exact color.
 */
using avitest04.Services;
using avitest04.Utilities;

namespace avitest04.Tests;

public class WaveFormTests
{
    /// <summary>
    /// Two header rows, then time in ms and two signals.
    /// </summary>
    private static string MakeCsv()
    {
        string path = Path.Combine(TestKit.Folder, "signals.csv");
        var lines = new List<string> { "time,a,b", "ms,V,V" };
        // This gives 101 rows for t = 0 to 1000. Column a is t / 10 (0 to 100), and column b is -t
        // / 20 with integer division, so t = 10 gives 0 and t = 1000 gives -50.
        for (int t = 0; t <= 1000; t += 10)
            lines.Add($"{t},{t / 10},{-t / 20}");
        File.WriteAllLines(path, lines);
        return path;
    }

    private static WaveForm OpenChartWithCsv(FrmController c)
    {
        TestKit.Call(c, "MenuOpenBlankChart_Click", c, EventArgs.Empty);
        WaveForm wf = c.WaveForms[0];
        var data = new DataObject(DataFormats.FileDrop, new[] { MakeCsv() });
        // The drop handler is private, so it is invoked by reflection with a file-drop payload, as
        // a real drag would deliver it.
        TestKit.Call(wf, "WaveForm_DragDrop", wf, new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
        return wf;
    }

    private static int LineColorPixels(WaveForm wf, Color color)
    {
        // DrawToBitmap renders the picture box as shown; only pixels whose ARGB value matches the
        // color exactly are counted.
        using var bitmap = new Bitmap(wf.pictureBox1.Width, wf.pictureBox1.Height);
        wf.pictureBox1.DrawToBitmap(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
        int count = 0;
        for (int x = 0; x < bitmap.Width; x++)
            for (int y = 0; y < bitmap.Height; y++)
                if (bitmap.GetPixel(x, y).ToArgb() == color.ToArgb()) count++;
        return count;
    }

    [Fact]
    public void SavedWaveFormsComeBackWithTheProject()
    {
        var c = TestKit.Controller();
        FrmController.expertMode = true;
        WaveForm wf = OpenChartWithCsv(c);
        wf._plotLine[1] = true;
        wf._y2Axes[1] = true;
        wf._legends[1] = "Second";
        wf.LineColor[0] = Color.Magenta;
        wf._yMinValue2 = -60;
        wf.SetBounds(200, 150, 420, 310);
        // Taken before saving so the restored chart can be compared in one tuple.
        var expected = (wf._xMinValue, wf._xMaxValue, wf._yMinValue, wf._yMaxValue, wf._yMinValue2, wf._xTics, wf._csvFilePath);

        string project = Path.Combine(TestKit.Folder, "charts.fvp");
        ProjectService.SaveProject(c, project);
        // Chart settings go to a .fwp file beside the project, and the project's first line is
        // expected to begin with True once a chart is in use.
        Assert.True(File.Exists(Path.ChangeExtension(project, ".fwp")));
        Assert.StartsWith("True\t", File.ReadAllLines(project)[0]);

        TestKit.Call(c, "ClearFormInstace");
        ProjectService.OpenProject(c, project);
        Application.DoEvents();

        WaveForm back = c.WaveForms[0];
        Assert.True(back.Visible && back.usingFlag);
        Assert.Equal(expected, (back._xMinValue, back._xMaxValue, back._yMinValue, back._yMaxValue, back._yMinValue2, back._xTics, back._csvFilePath));
        Assert.Equal(new Rectangle(200, 150, 420, 310), back.Bounds);
        Assert.Equal(new[] { true, true, false, false, false }, back._plotLine);
        Assert.Equal(new[] { false, true, false, false, false }, back._y2Axes);
        Assert.Equal("Second", back._legends[1]);
        Assert.Equal(Color.Magenta.ToArgb(), back.LineColor[0].ToArgb());
        // Only the first chart slot was in use, so slot 1 must stay hidden after the open.
        Assert.False(c.WaveForms[1].Visible);
        // More than 50 magenta pixels shows that the restored color is actually drawn, not only
        // stored.
        Assert.True(LineColorPixels(back, Color.Magenta) > 50);
    }

    [Fact]
    public void FcsFileGivesBackEveryValueToBothReaders()
    {
        var c = TestKit.Controller();
        string fcs = Path.Combine(TestKit.Folder, "chart.fcs");
        var colors = new[] { Color.Red, Color.Green, Color.Blue, Color.Orange, Color.Purple };
        // SaveChart takes its values by position. The asserts below show where they land: x from 1
        // to 90 with 6 tics, y from -5 to 50 with 7, y2 from -9 to 9 with 3, skip row 1 and time
        // unit Sec.
        using (var writer = new StreamWriter(fcs))
            ChartSaveHelper.SaveChart(null!, "data.csv", 1, 90, 6, -5, 50, 7, -9, 9, 3, colors,
                "L1", "L2", "L3", "L4", "L5", Color.White, Color.Gray, 1, true, false, true, false,
                0, 0, 0, 0, 0, 0, 1, 0, 0, 0, 1, 2, 3, 4, 5, true, false, true, false, true, "Sec", writer);

        TestKit.Call(c, "MenuOpenBlankChart_Click", c, EventArgs.Empty);
        WaveForm opened = c.WaveForms[0];
        // ParseFCSFile is the controller's reader and LoadSettingsFromFile is the chart's own;
        // both must yield the same values.
        TestKit.Call(c, "ParseFCSFile", opened, fcs);

        var dropped = new WaveForm();
        TestKit.Call(dropped, "LoadSettingsFromFile", fcs);

        foreach (WaveForm w in new[] { opened, dropped })
        {
            Assert.Equal((1f, 90f, 6, -5f, 50f, 7, -9f, 9f, 3, 1, "Sec", "data.csv"),
                (w._xMinValue, w._xMaxValue, w._xTics, w._yMinValue, w._yMaxValue, w._yTics, w._yMinValue2, w._yMaxValue2, w._yTics2, w._skipRow, w._timeUnit, w._csvFilePath));
            Assert.Equal(new[] { "L1", "L2", "L3", "L4", "L5" }, w._legends);
            Assert.Equal(new[] { true, false, true, false, true }, w._y2Axes);
            // Slot 0 is replaced by false before comparing, so only plot flags 1 to 4 are checked.
            Assert.Equal(new[] { false, true, false, true, false }, w._plotLine.Skip(1).Take(4).Prepend(false));
            Assert.Equal(new[] { 0, 1, 0, 0, 0 }, w._lineXColumns);
            Assert.Equal(colors.Select(x => x.ToArgb()), w.LineColor.Select(x => x.ToArgb()));
            Assert.Equal(Color.White.ToArgb(), w._backgColor.ToArgb());
        }
    }

    [Fact]
    public void ChartIndicatorFollowsTheControllerTime()
    {
        var c = TestKit.Controller();
        WaveForm wf = OpenChartWithCsv(c);
        var indicator = TestKit.Field<PictureBox>(wf, "pbIndicator1");

        // Going by the counter test, where 6660 shows as 666.0ms, ControllerTime counts tenths of
        // a millisecond, so 2000 is 200 ms.
        FrmController.ControllerTime = 2000;
        c.RefreshAllFrames();
        int at200ms = indicator.Left;
        FrmController.ControllerTime = 6000;
        c.RefreshAllFrames();
        Assert.True(indicator.Visible);
        // Moving from 200 ms to 600 ms must shift the indicator more than 50 pixels to the right.
        Assert.True(indicator.Left > at200ms + 50);
    }

    [Fact]
    public void AutoAdjustCoversEveryRowPlottedLineAndTheTimeUnit()
    {
        var c = TestKit.Controller();
        WaveForm wf = OpenChartWithCsv(c);
        // The last row is read too: five series entries for each row after the skipped ones.
        Assert.Equal((File.ReadAllLines(wf._csvFilePath).Length - wf._skipRow) * 5, TestKit.Field<List<float>>(wf, "_data").Count);

        // In seconds the time column plots 1000 times wider, and Ctrl+A follows it.
        wf._timeUnit = "Sec";
        // GetPlotData rebuilds the plotted points with the new unit before Ctrl+A reads them.
        wf.GetPlotData();
        TestKit.Call(wf, "WaveForm_KeyDown", wf, new KeyEventArgs(Keys.A | Keys.Control));
        // The last row's 1000 ms becomes 1,000,000 on the axis; the range allows up to 20% extra
        // for a margin.
        Assert.InRange(wf._xMaxValue, 1000000f, 1200000f);

        // The setting dialog's auto adjust widens the Y range with a plotted line 4 (column b).
        string yMin = "";
        TestKit.WhenShown<WaveSetting>(dialog =>
        {
            dialog.chkPlotLine4.Checked = true;
            dialog.YColumn[3].Text = "2";
            dialog.AutoAdjustGraphRange();
            yMin = dialog.tbYmin.Text;
            dialog.Close();
        });
        TestKit.Call(wf, "SetSettingValues");
        // Column b falls to -50 at t = 1000, so the lower bound must reach at least that.
        Assert.True(float.Parse(yMin) <= -50);
    }

    [Fact]
    public void ClosingAChartHidesItUnlessTheApplicationCloses()
    {
        var c = TestKit.Controller();
        WaveForm wf = OpenChartWithCsv(c);
        var byUser = new FormClosingEventArgs(CloseReason.UserClosing, false);
        // A close by the user is cancelled and the chart is only hidden and released; a close from
        // Application.Exit is let through.
        TestKit.Call(wf, "WaveForm_FormClosing", wf, byUser);
        Assert.True(byUser.Cancel);
        Assert.False(wf.Visible || wf.usingFlag);
        var byApplication = new FormClosingEventArgs(CloseReason.ApplicationExitCall, false);
        TestKit.Call(wf, "WaveForm_FormClosing", wf, byApplication);
        Assert.False(byApplication.Cancel);
    }
}
