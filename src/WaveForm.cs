/*
 * Shows one chart window that plots up to five series from a CSV file and keeps cursors in step
 * with the shared time held in FrmController. GetPlotData reads rows through GraphHelper into
 * per-series point lists, pictureBox1_Paint draws them against a primary or secondary Y range, and
 * SetIndicator places small PictureBox cursors at the controller time. A left click picks a target
 * region around the plot; the wheel then edits that axis limit or tic count, or steps the shared
 * time, and arrow keys step it too. Settings come from the WaveSetting dialog or a dropped
 * settings file, and AutoAdjustGraphRange fits the ranges on a file drop or Ctrl+A.
 */
using avitest04.Utilities;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Keys = System.Windows.Forms.Keys;
using Math = System.Math;
using Timer = System.Windows.Forms.Timer;

namespace avitest04
{
    /// <summary>
    /// State is held in public fields; the series settings are parallel arrays indexed 0 to
    /// MaxWaveCount - 1, one slot per series.
    /// </summary>
    public class WaveForm : Form
    {
        /// <summary>
        /// Lower X limit in plotted units, that is after any time-unit scaling done by GetPlotData;
        /// the wheel, the dialog, a settings file and AutoAdjustGraphRange all rewrite it.
        /// </summary>
        public float _xMinValue;
        /// <summary>
        /// Label colour for axis text; DrawYAxisScale sets it to DarkRed while writing the
        /// secondary Y labels and back to black at its end.
        /// </summary>
        private Color GraphStringColor = Color.Black;
        private readonly int GraphLineSize = 1;
        public float _xMaxValue = 100;
        /// <summary>
        /// Number of intervals on the X axis, not of labels: 5 tics give six labels. The draw
        /// methods treat values below 1 as 1.
        /// </summary>
        public int _xTics = 5;
        public float _yMinValue = -100;
        public float _yMaxValue = 100;
        /// <summary>
        /// Interval count for the primary Y axis, with _yTics2 below for the secondary one; the
        /// wheel clamps both to at least 1.
        /// </summary>
        public int _yTics = 4;
        /// <summary>
        /// Secondary Y range, used by each series whose _y2Axes flag is set; its labels are drawn
        /// right of the plot.
        /// </summary>
        public float _yMinValue2 = -100;
        public float _yMaxValue2 = 100;
        public int _yTics2 = 4;
        public Color _tickColor = Color.Black;
        public Color _backgColor = Color.LightGray;
        /// <summary>
        /// Last clicked cursor time in controller units, which are ten times the chart's X units;
        /// the click handler truncates the X value before scaling, so 50.7 becomes 500.
        /// </summary>
        public int _indicatorTime = 0;

        /// <summary>
        /// Unit name passed to TimeScale: "Sec" and "Min" scale time columns by 1000 and 60000, and
        /// any other text, the "mSec" default included, leaves them unscaled.
        /// </summary>
        public string _timeUnit = "mSec";

        /// <summary>
        /// Path of the CSV source; an empty path or a missing file makes GetPlotData return without
        /// touching the current plots.
        /// </summary>
        public string _csvFilePath = "";

        /// <summary>
        /// Per-series point lists filled by GetPlotData, with X already multiplied by the time
        /// scale when a series plots its time column; a series that is switched off keeps an empty
        /// list.
        /// </summary>
        private System.Collections.Generic.List<Plot>[] _plots = new System.Collections.Generic.List<Plot>[MaxWaveCount];

        /// <summary>
        /// Column index holding time for each series; when it equals the X column, the series X is
        /// scaled by TimeScale and its cursor is drawn as a full-height vertical line instead of a
        /// dot.
        /// </summary>
        public int[] _lineTColumns = new int[MaxWaveCount];

        /// <summary>
        /// Column index supplying each series' X values; an index past the end of a row reads as 0.
        /// </summary>
        public int[] _lineXColumns = new int[MaxWaveCount];

        /// <summary>
        /// Column index supplying each series' Y values; the default is i + 1, so series 1 reads
        /// column 1, series 2 column 2, and so on.
        /// </summary>
        public int[] _lineYColumns = new int[MaxWaveCount];

        /// <summary>
        /// Which series are plotted; index 0 is set true in the constructor and in ClearChart, and
        /// the dialog and settings file change only indices 1 to 4.
        /// </summary>
        public bool[] _plotLine = new bool[MaxWaveCount];

        /// <summary>
        /// Per series, true to map Y through the secondary range _yMinValue2.._yMaxValue2 instead
        /// of the primary one.
        /// </summary>
        public bool[] _y2Axes = new bool[MaxWaveCount];

        /// <summary>
        /// Legend text per series, drawn side by side above the plot whether or not the series is
        /// enabled.
        /// </summary>
        public string[] _legends = new string[MaxWaveCount];

        /// <summary>
        /// Flat copy of each series' time column for every row, MaxWaveCount entries per row in
        /// series order, left unscaled; three rows yield 15 values.
        /// </summary>
        public System.Collections.Generic.List<float> _data = new System.Collections.Generic.List<float>();

        /// <summary>
        /// Cursor boxes per series, filled from pbIndicator1..5 in the constructor; they are
        /// children of the form, laid over pictureBox1.
        /// </summary>
        private PictureBox[] indicators = new PictureBox[MaxWaveCount];

        /// <summary>
        /// Palette per series: index i colours the line, the legend text and the cursor of series
        /// i; ClearChart restores these five defaults.
        /// </summary>
        public Color[] LineColor = new Color[MaxWaveCount]
        {
            Color.Black,
            Color.DarkRed,
            Color.Blue,
            Color.Green,
            Color.Yellow,
        };

        /// <summary>
        /// Row count handed to GraphHelper.ReadCsvData by both GetPlotData and
        /// AutoAdjustGraphRange; ClearChart leaves it as it is.
        /// </summary>
        public int _skipRow = 2;

        /// <summary>
        /// Sizes every per-series array, but the dialog call, the save call, the settings loader,
        /// DrawYAxisScale and AutoAdjustGraphRange name indices 0 to 4 one by one, so a new value
        /// needs edits there too.
        /// </summary>
        public const int MaxWaveCount = 5;
        /// <summary>
        /// Plot rectangle inside pictureBox1 with fixed margins of 50 left, 30 top, 25 bottom and
        /// 40 right. For a 400 by 270 box the plot spans x 50 to 360 and y 30 to 245; all pixel
        /// maps, hit tests and cursor sizes use these four values.
        /// </summary>
        private int GraphLeft => 50;
        private int GraphTop => 30;
        private int GraphBottom => pictureBox1.Height - 25;
        private int GraphRight => pictureBox1.Width - 40;

        /// <summary>
        /// Snapshot of the form bounds taken by StoreFormLocation on activation and at the start of
        /// a resize, and written back by RestoreFormLocation.
        /// </summary>
        public int chartTop { get; set; }
        public int chartLeft { get; set; }
        public int chartHeight { get; set; }
        public int chartWidth { get; set; }

        /// <summary>
        /// Target region of the last left click, read by the wheel: 0 none, 1 plot area, 2/3/6
        /// upper, lower and middle third left of the plot, 4/5/7 left, right and middle third below
        /// it, 8/9/10 the same thirds right of it. 0 and 1 make the wheel step time; Escape resets
        /// it to 0.
        /// </summary>
        private int _mSelectedLocation = 0;

        /// <summary>
        /// Zero-based chart number, shown as wfindex + 1 in the title and reported to FrmController
        /// when the form is activated or moved.
        /// </summary>
        public int wfindex;
        /// <summary>
        /// Cleared when the user closes the form, which only hides it.
        /// </summary>
        public bool usingFlag = false;

        /// <summary>
        /// Set when the form moves while active with Ctrl held.
        /// </summary>
        public bool movedFlag = false;
        /// <summary>
        /// Toggled by Shift+click; while true, each paint frames pictureBox1 in red.
        /// </summary>
        public bool selectedFlag = false;

        /// <summary>
        /// True between Activated and Deactivate; LocationChanged records a Ctrl move only while it
        /// is set.
        /// </summary>
        public bool activateFlag = false;

        /// <summary>
        /// Set by LocationChanged whenever FrmController.autoLayout is on.
        /// </summary>
        public bool alignedFlag = false;
        /// <summary>
        /// Keys currently held and the time each was first pressed: KeyDown adds, KeyUp removes,
        /// and the timer treats a key held for at least the 300 ms threshold as a long press.
        /// </summary>
        private HashSet<Keys> pressedKeys3 = new HashSet<Keys>();
        private Dictionary<Keys, DateTime> keyPressTimes3 = new Dictionary<Keys, DateTime>();
        private TimeSpan longPressThreshold3 = TimeSpan.FromMilliseconds(300);

        /// <summary>
        /// Owns the timer; Dispose releases it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Drawing surface for the whole chart, docked to fill the form by the constructor; cursor
        /// pixel positions are computed in its coordinates.
        /// </summary>
        public PictureBox pictureBox1;
        private PictureBox pbIndicator1;
        private PictureBox pbIndicator3;
        private PictureBox pbIndicator2;
        private PictureBox pbIndicator5;
        private PictureBox pbIndicator4;
        /// <summary>
        /// Polls held arrow keys for long presses; InitializeComponent enables it at construction.
        /// </summary>
        private Timer tmrKeyCheck3;

        /// <summary>
        /// Builds the controls, turns on double buffering, links the cursor boxes and sets each
        /// series to read X and T from column 0 and Y from column i + 1, with only the first series
        /// plotted.
        /// </summary>
        public WaveForm()
        {
            InitializeComponent();

            // Double buffering for the form itself; pictureBox1 gets it separately below.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
            this.UpdateStyles();
            this.DoubleBuffered = true;
            // DoubleBuffered is protected on Control, so it is set on pictureBox1 through
            // reflection; the null-conditional call skips the step if the property is not found.
            typeof(Control)
                .GetProperty("DoubleBuffered", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                ?.SetValue(pictureBox1, true, null);
            // Fill docking replaces the fixed anchor and size from InitializeComponent, so
            // GraphRight and GraphBottom follow the form size.
            pictureBox1.Dock = DockStyle.Fill;

            this.StartPosition = FormStartPosition.CenterScreen;
            // The wheel is hooked on the form rather than on the picture box; the handler forwards
            // to pictureBox1_MouseWheel.
            this.MouseWheel += new MouseEventHandler(waveForm_MouseWheel);

            // Slot i holds pbIndicator(i + 1), while InitializeComponent creates and adds these
            // boxes in another order.
            indicators[0] = this.pbIndicator1;
            indicators[1] = this.pbIndicator2;
            indicators[2] = this.pbIndicator3;
            indicators[3] = this.pbIndicator4;
            indicators[4] = this.pbIndicator5;

            for (int i = 0; i < MaxWaveCount; i++)
            {
                _plots[i] = new System.Collections.Generic.List<Plot>();
                _lineTColumns[i] = 0;
                _lineXColumns[i] = 0;
                _lineYColumns[i] = i + 1;
                _y2Axes[i] = false;
                _legends[i] = $"Line {i + 1}";
                _plotLine[i] = false;
            }
            // Series 1 is the only one drawn by default.
            _plotLine[0] = true;
        }

        private void WaveForm_Load(object sender, EventArgs e)
        {
            // Title before any file is loaded; GetPlotData appends the file name once data are
            // read. The fixed 400 by 300 size replaces the client size set in InitializeComponent.
            Text = "Chart:" + (wfindex + 1).ToString();
            this.Width = 400;
            this.Height = 300;
        }

        /// <summary>
        /// The factor that turns time values in the given unit into the chart's milliseconds.
        /// </summary>
        internal static float TimeScale(string unit) => unit == "Sec" ? 1000f : unit == "Min" ? 60000f : 1f;

        /// <summary>
        /// Rebuilds _plots and _data from the CSV. For each row and each enabled series, X is read
        /// from the X column and multiplied by TimeScale when that column is the time column, and Y
        /// is read from the Y column. With unit "Sec", an X time value of 1.5 is stored as 1500.
        /// </summary>
        public void GetPlotData()
        {
            // Nothing is cleared on this path, so the previous plots stay on screen.
            if (string.IsNullOrEmpty(_csvFilePath) || !File.Exists(_csvFilePath))
                return;

            // Cleared before reading, so an empty or unreadable file leaves every series blank.
            for (int i = 0; i < MaxWaveCount; i++)
                _plots[i].Clear();

            string unit = _timeUnit;
            float scale = TimeScale(unit);

            var parsedData = avitest04.Utilities.GraphHelper.ReadCsvData(_csvFilePath, _skipRow);
            if (parsedData == null || parsedData.Count == 0)
            {
                _data = new System.Collections.Generic.List<float>();
                return;
            }

            foreach (var line in parsedData)
            {
                for (int i = 0; i < MaxWaveCount; i++)
                {
                    if (!_plotLine[i]) continue;
                    // An index at or past the row length gives 0, so a short row adds a point at 0
                    // rather than being skipped.
                    float plotX = _lineXColumns[i] < line.Length ? (_lineXColumns[i] == _lineTColumns[i] ? line[_lineXColumns[i]] * scale : line[_lineXColumns[i]]) : 0f;
                    float plotY = _lineYColumns[i] < line.Length ? line[_lineYColumns[i]] : 0f;

                    _plots[i].Add(new Plot(plotX, plotY));
                }
            }

            // Capacity is rows × MaxWaveCount because each row contributes one time value per
            // series, enabled or not.
            _data = new System.Collections.Generic.List<float>(parsedData.Count * MaxWaveCount);
            foreach (var l in parsedData)
                for (int i = 0; i < MaxWaveCount; i++)
                    _data.Add(_lineTColumns[i] < l.Length ? l[_lineTColumns[i]] : 0f);

            if (!string.IsNullOrEmpty(_csvFilePath))
            {
                // The title becomes "Chart", the number, a colon and the file name, such as
                // Chart2:run.csv for wfindex 1.
                Text = "Chart" + (wfindex + 1).ToString() + ":" + Path.GetFileName(_csvFilePath);
            }
        }

        /// <summary>
        /// Draws in a fixed order: background, series, grids and labels, border, legends; then it
        /// sizes the cursor boxes and, when selected, draws a red frame. Later steps paint over
        /// earlier ones, so the dotted grid lies on top of the lines.
        /// </summary>
        private void pictureBox1_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;

            MyDraw.FillRectangle(g, _backgColor, GraphLeft, GraphTop, GraphRight - GraphLeft, GraphBottom - GraphTop);

            for (int i = 0; i < MaxWaveCount; i++)
            {
                // Each series is mapped through the Y range its _y2Axes flag picks; a series with
                // an empty list draws nothing.
                if (_y2Axes[i])
                {
                    DrawPlots(g, _plots[i], LineColor[i], _yMaxValue2, _yMinValue2);
                }
                else
                {
                    DrawPlots(g, _plots[i], LineColor[i], _yMaxValue, _yMinValue);
                }
            }

            DrawYAxisScale(g);
            DrawXAxisScale(g);
            DrawXAxis(g);
            DrawYAxis(g);
            DrawLegends(g);


            // Cursor size is reset on every paint, so after a resize a time-line cursor stays as
            // tall as the plot: a 4×4 dot when X is not the time column, otherwise a 1-pixel line
            // from GraphTop to GraphBottom.
            for (int i = 0; i < MaxWaveCount; i++)
            {
                if (_lineTColumns[i] != _lineXColumns[i])
                {
                    indicators[i].Height = 4;
                    indicators[i].Width = 4;
                }
                else
                {
                    indicators[i].Top = GraphTop;
                    indicators[i].Width = 1;
                    indicators[i].Height = GraphBottom - GraphTop;
                }
            }
            if (selectedFlag)
            {
                // Drawn last, on the picture box edge, inset by one pixel so the right and bottom
                // sides stay visible.
                MyDraw.DrawRectangle(g, Color.Red, 1, 0, 0, pictureBox1.Width - 1, pictureBox1.Height - 1);
            }
        }

        private void pictureBox1_Resize(object sender, EventArgs e)
        {
            // Repaints at once so the plot follows the new size.
            pictureBox1.Refresh();
        }

        /// <summary>
        /// Draws the left and right borders of the plot rectangle, its vertical edges.
        /// </summary>
        private void DrawXAxis(Graphics g)
        {
            MyDraw.DrawLine(g, _tickColor, GraphLineSize,
                GraphLeft, GraphTop, GraphLeft, GraphBottom);
            MyDraw.DrawLine(g, _tickColor, GraphLineSize,
                GraphRight, GraphTop, GraphRight, GraphBottom);
        }

        /// <summary>
        /// Draws the bottom and top borders of the plot rectangle, its horizontal edges.
        /// </summary>
        private void DrawYAxis(Graphics g)
        {
            MyDraw.DrawLine(g, _tickColor, GraphLineSize,
                GraphLeft, GraphBottom, GraphRight, GraphBottom);
            MyDraw.DrawLine(g, _tickColor, GraphLineSize,
                GraphLeft, GraphTop, GraphRight, GraphTop);
        }

        /// <summary>
        /// Draws the zero lines, the primary grid with labels left of the plot, and the secondary
        /// labels right of it. With a plot height of 200, 4 tics and range -100..100, spacing is 50
        /// px and the labels read -100, -50, 0, 50, 100 from the bottom up.
        /// </summary>
        private void DrawYAxisScale(Graphics g)
        {
            int yticsInt = Math.Max(1, _yTics);
            float yTicSpacing = (float)(GraphBottom - GraphTop) / yticsInt;
            float yDiff = (_yMaxValue - _yMinValue) / yticsInt;

            // Black zero line for the primary axis unless all five series use the secondary one;
            // YValueToPixel does not clamp, so a zero outside the range is drawn outside the plot.
            if (!(_y2Axes[0] && _y2Axes[1] && _y2Axes[2] && _y2Axes[3] && _y2Axes[4]))
            {
                MyDraw.DrawLine(g, Color.Black, GraphLineSize,
                    GraphLeft, YValueToPixel(0, _yMinValue, _yMaxValue),
                    GraphRight, YValueToPixel(0, _yMinValue, _yMaxValue));
            }

            // Decimals follow the span: three below 0.5, two below 2, one below 10, otherwise
            // none; a span of 1 prints F2 values such as 0.25.
            float range = Math.Abs(_yMaxValue - _yMinValue);
            string fmt;
            if (range < 0.5f) fmt = "F3";
            else if (range < 2f) fmt = "F2";
            else if (range < 10f) fmt = "F1";
            else fmt = "F0";

            // Grid lines are placed from the top and labels from the bottom; the last index gets
            // no grid line because it lands on the bottom border.
            for (int i = 0; i <= yticsInt; i++)
            {
                int y = GraphTop + (int)Math.Round(yTicSpacing * i);
                float value = _yMinValue + yDiff * i;
                if (i != yticsInt)
                {
                    MyDraw.DrawLineDot(g, _tickColor, GraphLineSize, GraphLeft, y, GraphRight, y);
                }
                MyDraw.DrawStringMiddleRight(g, value.ToString(fmt), this.Font.FontFamily, 8, GraphStringColor, GraphLeft, GraphBottom - yTicSpacing * i);
            }

            int ytics2Int = Math.Max(1, _yTics2);
            yTicSpacing = (float)(GraphBottom - GraphTop) / ytics2Int;
            yDiff = (_yMaxValue2 - _yMinValue2) / ytics2Int;

            // Red zero line for the secondary axis as soon as any series uses it.
            if (_y2Axes[0] || _y2Axes[1] || _y2Axes[2] || _y2Axes[3] || _y2Axes[4])
            {
                MyDraw.DrawLine(g, Color.Red, GraphLineSize,
                    GraphLeft, YValueToPixel(0, _yMinValue2, _yMaxValue2),
                    GraphRight, YValueToPixel(0, _yMinValue2, _yMaxValue2));
            }

            float range2 = Math.Abs(_yMaxValue2 - _yMinValue2);
            string fmt2;
            if (range2 < 0.5f) fmt2 = "F3";
            else if (range2 < 2f) fmt2 = "F2";
            else if (range2 < 10f) fmt2 = "F1";
            else fmt2 = "F0";

            // Secondary labels go just right of the plot, 8 px higher, in DarkRed; this axis gets
            // no grid.
            GraphStringColor = Color.DarkRed;
            for (int i = 0; i <= ytics2Int; i++)
            {
                float value = _yMinValue2 + yDiff * i;

                MyDraw.DrawString(g, value.ToString(fmt2), this.Font.FontFamily, 8, GraphStringColor, GraphRight, GraphBottom - yTicSpacing * i - 8);
            }
            GraphStringColor = Color.Black;
        }

        /// <summary>
        /// Same scheme along X: with 5 tics over 0..100 and a plot width of 310, the labels 0, 20,
        /// ..., 100 sit 62 px apart, centred 3 px under the plot and rounded to one decimal.
        /// </summary>
        private void DrawXAxisScale(Graphics g)
        {
            int xticsInt = Math.Max(1, _xTics);
            float xTicSpacing = (float)(GraphRight - GraphLeft) / xticsInt;
            float xDiff = (_xMaxValue - _xMinValue) / xticsInt;

            for (int i = 0; i <= xticsInt; i++)
            {
                int x = GraphLeft + (int)Math.Round(xTicSpacing * i);
                float value = _xMinValue + xDiff * i;
                if (i != xticsInt)
                {
                    MyDraw.DrawLineDot(g, _tickColor, GraphLineSize, x, GraphTop, x, GraphBottom);
                }

                MyDraw.DrawStringCenter(g, Math.Round(value, 1).ToString(), this.Font.FontFamily, 8, GraphStringColor, x, GraphBottom + 3);

            }
        }
        private void DrawLegends(Graphics g)
        {
            float x = GraphLeft - 20;
            float y = 5;
            for (int i = 0; i < MaxWaveCount; i++)
            {
                MyDraw.DrawString(g, _legends[i], this.Font.FontFamily, 8, LineColor[i], x, y);
                x += 8 * (_legends[i].Length + 1);
            }
        }

        /// <summary>
        /// Maps _xMinValue.._xMaxValue linearly to GraphLeft..GraphRight without clamping; a span
        /// under 1e-8 puts every value in the middle. With width 300 and range 0..100, x 50 gives
        /// 50 + 150 = 200.
        /// </summary>
        private int XValueToPixel(float xValue)
        {
            int clientWidth = GraphRight - GraphLeft;
            float valueRange = _xMaxValue - _xMinValue;
            if (Math.Abs(valueRange) < 1e-8f)
            {
                return GraphLeft + clientWidth / 2;
            }
            float pixelsPerStep = 1.0f / valueRange * clientWidth;
            return GraphLeft + (int)Math.Round(pixelsPerStep * (xValue - _xMinValue));
        }

        /// <summary>
        /// Same map for Y, inverted so yMaxValue lands on GraphTop. With height 200 and range
        /// -100..100, y 0 gives 30 + 100 = 130.
        /// </summary>
        private int YValueToPixel(float yValue, float yMinValue, float yMaxValue)
        {
            int clientHeight = GraphBottom - GraphTop;
            float valueRange = yMaxValue - yMinValue;
            if (Math.Abs(valueRange) < 1e-8f)
            {
                return GraphTop + clientHeight / 2;
            }
            float pixelsPerStep = 1.0f / valueRange * clientHeight;
            return GraphTop + (int)Math.Round(pixelsPerStep * (yMaxValue - yValue));
        }

        /// <summary>
        /// Clamps each point into the X range and the given Y range, so samples out of range lie on
        /// the plot edge, then draws one polyline in sample order.
        /// </summary>
        private void DrawPlots(Graphics graphics, System.Collections.Generic.List<Plot> plots, Color color, float yMaxValue, float yMinValue)
        {
            if (plots.Count > 0)
            {
                var points = new System.Collections.Generic.List<Point>(plots.Count);
                for (int i = 0; i < plots.Count; i++)
                {
                    Plot plot = plots[i];
                    points.Add(new Point(
                        XValueToPixel(Math.Min(Math.Max(plot.X, _xMinValue), _xMaxValue)),
                        YValueToPixel(Math.Min(Math.Max(plot.Y, yMinValue), yMaxValue), yMinValue, yMaxValue)
                    ));
                }

                // After clamping, a point can fall outside pictureBox1 only when the box is
                // narrower than 50 px or shorter than 30 px; then the whole series is dropped.
                if (points.Any(p => p.X < 0 || p.Y < 0 || p.X > pictureBox1.Width || p.Y > pictureBox1.Height))
                    return;

                MyDraw.DrawLines(graphics, color, 1, points);
            }
        }

        private void WaveForm_Resize(object sender, EventArgs e)
        {
            // Resizing the form repaints the chart at once.
            pictureBox1.Refresh();
        }

        /// <summary>
        /// Immutable X, Y pair in plotted units; X already carries the time scale when the series
        /// plots its time column.
        /// </summary>
        internal class Plot
        {
            internal Plot(float x, float y)
            {
                X = x;
                Y = y;
            }

            internal float X { get; }
            internal float Y { get; }
        }

        /// <summary>
        /// Moves the cursors to FrmController.ControllerTime. Every cursor is first recoloured and
        /// hidden; then each enabled series has its cursor placed and shown, except that only one
        /// vertical time-line cursor is kept.
        /// </summary>
        public void SetIndicator()
        {
            for (int i = 0; i < MaxWaveCount; i++)
            {
                indicators[i].BackColor = LineColor[i];
                indicators[i].Visible = false;
            }

            // Paint is unhooked here and hooked back at the end, with one Invalidate queued once
            // all cursors are placed.
            pictureBox1!.Paint -= pictureBox1_Paint;

            float time = FrmController.ControllerTime;
            for (int i = 0; i < MaxWaveCount; i++)
            {
                if (!_plotLine[i])
                    continue;

                // Stays true until an earlier series, enabled or not, is found whose X column is
                // its time column.
                bool beforeWaveIsXAxis = true;
                if (i > 0)
                {
                    for (int earlier = 0; earlier < i; earlier++)
                    {
                        if (_lineTColumns[earlier] == _lineXColumns[earlier])
                        {
                            beforeWaveIsXAxis = false;
                            break;
                        }
                    }
                    // A later time-line series is skipped because an earlier one already draws the
                    // line; a series plotted against another column is never skipped by this test.
                    if (_lineTColumns[i] == _lineXColumns[i] && !beforeWaveIsXAxis)
                        continue;
                }

                SetIndicatorPosition(indicators[i], _plots[i], _lineTColumns[i], _lineXColumns[i], i, time);
                indicators[i].Visible = true;
            }

            pictureBox1!.Paint += pictureBox1_Paint;
            pictureBox1.Invalidate();
        }

        /// <summary>
        /// Controller time is divided by 10 to get chart X units, so a ControllerTime of 500 is X
        /// 50. A time-line cursor moves there only when that X lies strictly inside the X range,
        /// otherwise it keeps its old place; a dot cursor goes to the last point in list order
        /// whose X is at most that value.
        /// </summary>
        private void SetIndicatorPosition(PictureBox indicator, System.Collections.Generic.List<Plot> plots, int tColum, int xColum, int dataColumnIndex, float time)
        {
            // The Y range follows the series' axis flag, so the dot matches where DrawPlots drew
            // the line.
            float currentYMin = _yMinValue;
            float currentYMax = _yMaxValue;
            if (_y2Axes[dataColumnIndex])
            {
                currentYMin = _yMinValue2;
                currentYMax = _yMaxValue2;
            }

            if (tColum == xColum)
            {
                if (time / 10f > _xMinValue && time / 10f < _xMaxValue)
                {
                    // Coordinates from pictureBox1 serve directly as form coordinates, which holds
                    // because the box is docked at the form's origin.
                    indicator.Location = new Point(XValueToPixel(time / 10f), GraphTop);
                }
            }
            else
            {
                // The list is not assumed sorted: FindLastIndex scans from the end, and if no
                // point qualifies the cursor stays where it was.
                int matchIndex = plots.FindLastIndex(p => p.X <= time / 10f);
                if (matchIndex >= 0 && matchIndex < plots.Count)
                {
                    // The point sets the box's top-left corner, so the 4×4 dot sits right of and
                    // below the sample; unlike in DrawPlots, the value is not clamped.
                    indicator.Location = new Point(XValueToPixel(plots[matchIndex].X), YValueToPixel(plots[matchIndex].Y, currentYMin, currentYMax));
                }
            }
            indicator.Height = (tColum != xColum) ? 4 : GraphBottom - GraphTop;
            indicator.Width = (tColum != xColum) ? 4 : 1;
        }

        /// <summary>
        /// Shift+click toggles selection and does nothing else. A right click opens the settings
        /// dialog; a left click records the target region for the wheel and, inside the plot, sets
        /// the shared time from the click position.
        /// </summary>
        private void pictureBox1_MouseDown(object sender, MouseEventArgs e)
        {
            if ((ModifierKeys & Keys.Shift) == Keys.Shift)
            {
                selectedFlag = !selectedFlag;
                pictureBox1.Refresh();
                return;
            }

            if (e.Button == MouseButtons.Right)
            {
                SetSettingValues();
            }

            if (e.Button == MouseButtons.Left)
            {
                // Reset first, so a click on a border or exactly on a third boundary leaves the
                // wheel stepping time.
                _mSelectedLocation = 0;

                if (e.X > GraphLeft && e.X < GraphRight && e.Y > GraphTop && e.Y < GraphBottom)
                {
                    // The cursors are hidden and parked on the click column; this handler does not
                    // show them again.
                    pictureBox1!.Paint -= pictureBox1_Paint;
                    _mSelectedLocation = 1;
                    for (int i = 0; i < MaxWaveCount; i++)
                    {
                        indicators[i].BackColor = LineColor[i];
                        indicators[i].Visible = false;
                        indicators[i].Location = new Point(e.X, GraphTop);
                        indicators[i].Top = GraphTop;
                    }

                    // Guards against a zero-width plot. With a plot 300 px wide, range 0..100 and
                    // a click at x 200, tmpXValue is 150 × 100 / 300 = 50 and the time becomes
                    // 500.
                    int rightX = Math.Max(1, GraphRight - GraphLeft);

                    float tmpXValue = _xMinValue + (e.X - GraphLeft) * (_xMaxValue - _xMinValue) / rightX;
                    // The X value is truncated to whole units before the factor of 10, so a click
                    // moves the controller time in steps of 10.
                    _indicatorTime = (int)(tmpXValue) * 10;
                    FrmController.ControllerTime = _indicatorTime;

                    pictureBox1!.Paint += pictureBox1_Paint;
                    pictureBox1.Invalidate();
                }

                // The region tests run in order, and later matches win where they overlap: a click
                // left of and below the plot ends as 4, one right of and below it as 9.
                if (e.X < GraphLeft && e.Y < GraphTop + (GraphBottom - GraphTop) / 3)
                {
                    _mSelectedLocation = 2;
                }
                if (e.X < GraphLeft && e.Y > GraphBottom - (GraphBottom - GraphTop) / 3)
                {
                    _mSelectedLocation = 3;
                }
                if (e.X < GraphLeft && e.Y > GraphTop + (GraphBottom - GraphTop) / 3 && e.Y < GraphBottom - (GraphBottom - GraphTop) / 3)
                {
                    _mSelectedLocation = 6;
                }
                if (e.X < GraphLeft + (GraphRight - GraphLeft) / 3 && e.Y > GraphBottom)
                {
                    _mSelectedLocation = 4;
                }
                if (e.X > GraphRight - (GraphRight - GraphLeft) / 3 && e.Y > GraphBottom)
                {
                    _mSelectedLocation = 5;
                }
                if (e.X > GraphLeft + (GraphRight - GraphLeft) / 3 && e.X < GraphRight - (GraphRight - GraphLeft) / 3 && e.Y > GraphBottom)
                {
                    _mSelectedLocation = 7;
                }
                if (e.X > GraphRight && e.Y < GraphTop + (GraphBottom - GraphTop) / 3)
                {
                    _mSelectedLocation = 8;
                }
                if (e.X > GraphRight && e.Y > GraphBottom - (GraphBottom - GraphTop) / 3)
                {
                    _mSelectedLocation = 9;
                }
                if (e.X > GraphRight && e.Y > GraphTop + (GraphBottom - GraphTop) / 3 && e.Y < GraphBottom - (GraphBottom - GraphTop) / 3)
                {
                    _mSelectedLocation = 10;
                }
            }
            pictureBox1.Refresh();
        }

        /// <summary>
        /// Takes focus first, so the time-stepping case can see this.Focused. Shift+wheel resizes
        /// the form by 10 px each way per event, shrinking on wheel up; any other wheel event goes
        /// to pictureBox1_MouseWheel.
        /// </summary>
        private void waveForm_MouseWheel(object sender, MouseEventArgs e)
        {
            this.Focus();
            if ((ModifierKeys & Keys.Shift) == Keys.Shift)
            {
                if (e.Delta > 0)
                {
                    this.Width -= 10;
                    this.Height -= 10;
                }
                else
                {
                    this.Width += 10;
                    this.Height += 10;
                }
                pictureBox1.Refresh();
                return;
            }

            pictureBox1_MouseWheel(sender, e);
        }

        /// <summary>
        /// Applies the wheel to the region chosen by the last left click. One notch is a Delta of
        /// 120, so changeRate is -1 for wheel up and +1 for wheel down; limits move by changeRate ×
        /// step, where the step is 10, or 1 with Ctrl, 0.1 with Alt, or 0.01 for Y with Ctrl+Alt.
        /// </summary>
        private void pictureBox1_MouseWheel(object sender, MouseEventArgs e)
        {
            // Same Shift resize as the form-level handler, for a call that arrives with Shift
            // held.
            if ((ModifierKeys & Keys.Shift) == Keys.Shift)
            {
                if (e.Delta > 0)
                {
                    this.Width -= 10;
                    this.Height -= 10;
                }
                else
                {
                    this.Width += 10;
                    this.Height += 10;
                }
                pictureBox1.Refresh();
                return;
            }

            float stepY = 10f;
            float stepY2 = 10f;
            float stepX = 10f;
            float changeRate = -e.Delta / 120f;

            Keys mods = ModifierKeys;
            bool bAlt = (mods & Keys.Alt) == Keys.Alt;
            bool bCtrl = (mods & Keys.Control) == Keys.Control;

            // Ctrl+Alt sets only stepY and stepY2, so the X limits keep stepping by 10.
            if (bCtrl && bAlt)
            {
                stepY = stepY2 = 0.01f;
            }
            else if (bAlt)
            {
                stepY = stepY2 = stepX = 0.1f;
            }
            else if (bCtrl)
            {
                stepY = stepY2 = stepX = 1.0f;
            }

            // Each limit case keeps max above min: an edit that crosses is replaced by the other
            // bound plus or minus a tenth of its magnitude and 1e-6. With _yMinValue at -100, a
            // _yMaxValue pushed to -100 becomes -89.999999.
            switch (_mSelectedLocation)
            {
                // Wheel up lowers the top of the primary Y range by one step.
                case 2:
                    _yMaxValue += changeRate * stepY;
                    if (_yMaxValue <= _yMinValue)
                        _yMaxValue = _yMinValue + Math.Abs(_yMinValue) / 10f + 0.000001f;
                    break;
                // Subtracting changeRate makes wheel up raise the lower Y limit, so on wheel up
                // both Y limits narrow the range.
                case 3:
                    _yMinValue -= changeRate * stepY;
                    if (_yMinValue >= _yMaxValue)
                        _yMinValue = _yMaxValue - Math.Abs(_yMaxValue) / 10f - 0.000001f;
                    break;
                // Here wheel up lowers _xMinValue, the opposite sense from the Y minimum.
                case 4:
                    _xMinValue += changeRate * stepX;
                    if (_xMinValue >= _xMaxValue)
                        _xMinValue = _xMaxValue - Math.Abs(_xMaxValue) / 10f - 0.000001f;
                    break;
                case 5:
                    _xMaxValue += changeRate * stepX;
                    if (_xMaxValue <= _xMinValue)
                        _xMaxValue = _xMinValue + Math.Abs(_xMinValue) / 10f + 0.000001f;
                    break;
                // The cast truncates, so a Delta smaller than 120 gives 0 and leaves the count
                // unchanged; the same holds for cases 7 and 10, and no count drops below 1.
                case 6:
                    _yTics += (int)changeRate;
                    if (_yTics < 1) _yTics = 1;
                    break;
                case 7:
                    _xTics += (int)changeRate;
                    if (_xTics < 1) _xTics = 1;
                    break;
                case 8:
                    _yMaxValue2 += changeRate * stepY2;
                    if (_yMaxValue2 <= _yMinValue2)
                        _yMaxValue2 = _yMinValue2 + Math.Abs(_yMinValue2) / 10f + 0.000001f;
                    break;
                case 9:
                    _yMinValue2 -= changeRate * stepY2;
                    if (_yMinValue2 >= _yMaxValue2)
                        _yMinValue2 = _yMaxValue2 - Math.Abs(_yMaxValue2) / 10f - 0.000001f;
                    break;
                case 10:
                    _yTics2 += (int)changeRate;
                    if (_yTics2 < 1) _yTics2 = 1;
                    break;
                // Wheel up steps the shared time back by stepTime and wheel down steps it forward,
                // clamped to 0..maxEndTime; RefreshAllFrames is called only when the owner is a
                // FrmController and this form has focus.
                case 0:
                case 1:
                    if (e.Delta > 0) FrmController.ControllerTime -= FrmController.stepTime;
                    else FrmController.ControllerTime += FrmController.stepTime;

                    if (FrmController.ControllerTime < 0) FrmController.ControllerTime = 0;
                    if (FrmController.ControllerTime > FrmController.maxEndTime) FrmController.ControllerTime = FrmController.maxEndTime;

                    if (this.Owner is FrmController frm && this.Focused)
                    {
                        frm.RefreshAllFrames();
                    }
                    break;
            }
            pictureBox1.Refresh();
        }


        /// <summary>
        /// Restores the defaults for ranges, tics, colours, time unit, series columns and legends,
        /// empties the plots, clears the file path and retitles the form. _skipRow, _data and the
        /// form bounds keep their values.
        /// </summary>
        public void ClearChart()
        {
            GraphStringColor = Color.Black;
            _xMinValue = 0;
            _xMaxValue = 100;
            _xTics = 5;
            _yMinValue = -100;
            _yMaxValue = 100;
            _yTics = 4;
            _yMinValue2 = -100;
            _yMaxValue2 = 100;
            _yTics2 = 4;
            _tickColor = Color.Black;
            _backgColor = Color.LightGray;
            _indicatorTime = 0;
            _csvFilePath = "";
            _timeUnit = "mSec";
            Text = "Chart:" + (wfindex + 1).ToString();
            for (int i = 0; i < MaxWaveCount; i++)
            {
                LineColor[i] = i switch
                {
                    0 => Color.Black,
                    1 => Color.DarkRed,
                    2 => Color.Blue,
                    3 => Color.Green,
                    4 => Color.Yellow,
                    _ => Color.Black
                };
                _legends[i] = $"Line {i + 1}";
                _lineTColumns[i] = 0;
                _lineXColumns[i] = 0;
                _lineYColumns[i] = i + 1;
                _y2Axes[i] = false;
                _plots[i].Clear();
                _plotLine[i] = (i == 0);
            }
            pictureBox1.Refresh();
        }

        /// <summary>
        /// Opens WaveSetting modally near the form with the current values; on OK it reads every
        /// field back, then reloads the data and cursors. The first series' plot flag is neither
        /// passed nor read, so it stays as it was.
        /// </summary>
        private void SetSettingValues()
        {
            using var frmWaveSetting = new WaveSetting();

            frmWaveSetting.SetWaveSetting(_xMinValue, _xMaxValue, _xTics, _yMinValue, _yMaxValue, _yTics, _yMinValue2, _yMaxValue2, _yTics2, LineColor, _backgColor, _tickColor, _legends[0], _legends[1], _legends[2], _legends[3], _legends[4], _csvFilePath, _skipRow, _plotLine[1], _plotLine[2], _plotLine[3], _plotLine[4], _lineTColumns[0], _lineTColumns[1], _lineTColumns[2], _lineTColumns[3], _lineTColumns[4], _lineXColumns[0], _lineXColumns[1], _lineXColumns[2], _lineXColumns[3], _lineXColumns[4], _lineYColumns[0], _lineYColumns[1], _lineYColumns[2], _lineYColumns[3], _lineYColumns[4], _y2Axes[0], _y2Axes[1], _y2Axes[2], _y2Axes[3], _y2Axes[4], _timeUnit);

            frmWaveSetting.StartPosition = FormStartPosition.Manual;
            frmWaveSetting.Location = new Point(this.Location.X + 20, this.Location.Y + 20);
            frmWaveSetting.ShowDialog();

            if (frmWaveSetting.DialogResult == DialogResult.OK)
            {
                // float.Parse and int.Parse use the current culture and throw on text they cannot
                // read; nothing here catches that, so fields assigned before a bad one keep their
                // new values and the reload below does not run.
                _xMinValue = float.Parse(frmWaveSetting.tbXmin.Text);
                _xMaxValue = float.Parse(frmWaveSetting.tbXmax.Text);
                _xTics = int.Parse(frmWaveSetting.tbXtics.Text);
                _yMinValue = float.Parse(frmWaveSetting.tbYmin.Text);
                _yMaxValue = float.Parse(frmWaveSetting.tbYmax.Text);

                _yTics = int.Parse(frmWaveSetting.tbYtics.Text);
                _yMinValue2 = float.Parse(frmWaveSetting.tbYmin2.Text);
                _yMaxValue2 = float.Parse(frmWaveSetting.tbYmax2.Text);
                _yTics2 = int.Parse(frmWaveSetting.tbYtics2.Text);
                LineColor[0] = frmWaveSetting.pb1stLineColor.BackColor;
                LineColor[1] = frmWaveSetting.pb2ndLineColor.BackColor;
                LineColor[2] = frmWaveSetting.pb3rdLineColor.BackColor;
                LineColor[3] = frmWaveSetting.pb4thLineColor.BackColor;
                LineColor[4] = frmWaveSetting.pb5thLineColor.BackColor;
                _backgColor = frmWaveSetting.pbBackgColor.BackColor;
                _tickColor = frmWaveSetting.pbTickColor.BackColor;

                // The path comes from a dialog property, not from a text box.
                _csvFilePath = frmWaveSetting.csvFilePath;

                _skipRow = int.Parse(frmWaveSetting.tbSkipRow.Text);
                _plotLine[1] = frmWaveSetting.chkPlotLine2.Checked;
                _plotLine[2] = frmWaveSetting.chkPlotLine3.Checked;
                _plotLine[3] = frmWaveSetting.chkPlotLine4.Checked;
                _plotLine[4] = frmWaveSetting.chkPlotLine5.Checked;

                for (int i = 0; i < MaxWaveCount; i++)
                {
                    _lineTColumns[i] = int.Parse(frmWaveSetting.TColumn[i].Text);
                    _lineYColumns[i] = int.Parse(frmWaveSetting.YColumn[i].Text);
                    _lineXColumns[i] = int.Parse(frmWaveSetting.XColumn[i].Text);
                    _legends[i] = frmWaveSetting.Legend[i].Text;
                }

                _y2Axes[0] = frmWaveSetting.chkY2_1.Checked;
                _y2Axes[1] = frmWaveSetting.chkY2_2.Checked;
                _y2Axes[2] = frmWaveSetting.chkY2_3.Checked;
                _y2Axes[3] = frmWaveSetting.chkY2_4.Checked;
                _y2Axes[4] = frmWaveSetting.chkY2_5.Checked;

                _timeUnit = frmWaveSetting.tbTimeUnit.Text;

                // The ranges stay as entered, since no auto-adjust runs on this path, unlike a
                // file drop.
                GetPlotData();
                SetIndicator();
            }
        }

        /// <summary>
        /// Hands the full chart state, series by series, together with the optional writer, to
        /// ChartSaveHelper.SaveChart.
        /// </summary>
        public void SaveChart(TextWriter? target = null)
        {
            avitest04.Utilities.ChartSaveHelper.SaveChart(
                this, _csvFilePath, _xMinValue, _xMaxValue, _xTics, _yMinValue, _yMaxValue, _yTics,
                _yMinValue2, _yMaxValue2, _yTics2, LineColor, _legends[0], _legends[1], _legends[2], _legends[3], _legends[4],
                _backgColor, _tickColor, _skipRow, _plotLine[1], _plotLine[2], _plotLine[3], _plotLine[4],
                _lineTColumns[0], _lineTColumns[1], _lineTColumns[2], _lineTColumns[3], _lineTColumns[4],
                _lineXColumns[0], _lineXColumns[1], _lineXColumns[2], _lineXColumns[3], _lineXColumns[4],
                _lineYColumns[0], _lineYColumns[1], _lineYColumns[2], _lineYColumns[3], _lineYColumns[4],
                _y2Axes[0], _y2Axes[1], _y2Axes[2], _y2Axes[3], _y2Axes[4], _timeUnit, target);
        }

        /// <summary>
        /// Accepts only file drops, offered as a copy.
        /// </summary>
        private void WaveForm_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data?.GetDataPresent(DataFormats.FileDrop) == true)
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Uses the first dropped file and picks the action by its lower-cased extension. A .csv
        /// becomes the data source and the ranges are fitted to it. A .fcs is loaded as settings,
        /// then the data are read and the ranges fitted, replacing any ranges stored in that file.
        /// A .fwp is accepted and ignored.
        /// </summary>
        private void WaveForm_DragDrop(object sender, DragEventArgs e)
        {
            string[]? files = (string[]?)e.Data!.GetData(DataFormats.FileDrop, false);
            // The comparison is false for a null array, so a drop without file names does nothing.
            if (files?.Length > 0)
            {
                string filePath = files[0];
                string extension = Path.GetExtension(filePath).ToLower();

                switch (extension)
                {
                    case ".csv":
                        _csvFilePath = filePath;
                        GetPlotData();
                        AutoAdjustGraphRange();
                        break;
                    case ".fcs":
                        LoadSettingsFromFile(filePath);
                        GetPlotData();
                        AutoAdjustGraphRange();
                        break;
                    case ".fwp":
                        break;
                    default:
                        MessageBox.Show("Unsupported file type.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                }
                // The ranges may have changed, so the cursors move to their new places.
                SetIndicator();
                pictureBox1.Refresh();
            }
        }

        /// <summary>
        /// Reads key,value lines into a dictionary and applies each known key; a missing key leaves
        /// its field unchanged. A line such as XMaxValue,250 sets _xMaxValue to 250, and colours
        /// are stored as whole ARGB integers.
        /// </summary>
        private void LoadSettingsFromFile(string filePath)
        {
            try
            {
                // Only the text between the first and second comma is kept as the value, and lines
                // without a comma are dropped. A repeated key makes ToDictionary throw, which the
                // catch reports before anything is applied.
                var settings = System.IO.File.ReadAllLines(filePath)
                    .Select(line => line.Split(','))
                    .Where(parts => parts.Length >= 2)
                    .ToDictionary(parts => parts[0], parts => parts[1]);

                // A parse failure on any later key aborts the rest, and the keys applied before it
                // keep their new values.
                if (settings.TryGetValue("CsvPath", out var csvPath))
                    _csvFilePath = csvPath;
                if (settings.TryGetValue("XMinValue", out var xMinStr))
                    _xMinValue = float.Parse(xMinStr);
                if (settings.TryGetValue("XMaxValue", out var xMaxStr))
                    _xMaxValue = float.Parse(xMaxStr);
                if (settings.TryGetValue("XTics", out var xTicsStr))
                    _xTics = int.Parse(xTicsStr);
                if (settings.TryGetValue("YMinValue", out var yMinStr))
                    _yMinValue = float.Parse(yMinStr);
                if (settings.TryGetValue("YMaxValue", out var yMaxStr))
                    _yMaxValue = float.Parse(yMaxStr);
                if (settings.TryGetValue("YTics", out var yTicsStr))
                    _yTics = int.Parse(yTicsStr);
                if (settings.TryGetValue("YMinValue2", out var yMin2Str))
                    _yMinValue2 = float.Parse(yMin2Str);
                if (settings.TryGetValue("YMaxValue2", out var yMax2Str))
                    _yMaxValue2 = float.Parse(yMax2Str);
                if (settings.TryGetValue("YTics2", out var yTics2Str))
                    _yTics2 = int.Parse(yTics2Str);
                if (settings.TryGetValue("LineColor1", out var lineColor1Str))
                    LineColor[0] = Color.FromArgb(int.Parse(lineColor1Str));
                if (settings.TryGetValue("LineColor2", out var lineColor2Str))
                    LineColor[1] = Color.FromArgb(int.Parse(lineColor2Str));
                if (settings.TryGetValue("LineColor3", out var lineColor3Str))
                    LineColor[2] = Color.FromArgb(int.Parse(lineColor3Str));
                if (settings.TryGetValue("LineColor4", out var lineColor4Str))
                    LineColor[3] = Color.FromArgb(int.Parse(lineColor4Str));
                if (settings.TryGetValue("LineColor5", out var lineColor5Str))
                    LineColor[4] = Color.FromArgb(int.Parse(lineColor5Str));
                if (settings.TryGetValue("Legend1", out var legend1))
                    _legends[0] = legend1;
                if (settings.TryGetValue("Legend2", out var legend2))
                    _legends[1] = legend2;
                if (settings.TryGetValue("Legend3", out var legend3))
                    _legends[2] = legend3;
                if (settings.TryGetValue("Legend4", out var legend4))
                    _legends[3] = legend4;
                if (settings.TryGetValue("Legend5", out var legend5))
                    _legends[4] = legend5;
                if (settings.TryGetValue("BackgColor", out var backgColor))
                    _backgColor = Color.FromArgb(int.Parse(backgColor));
                if (settings.TryGetValue("TickColor", out var tickColor))
                    _tickColor = Color.FromArgb(int.Parse(tickColor));
                if (settings.TryGetValue("SkipRow", out var skipRowStr))
                    _skipRow = int.Parse(skipRowStr);

                // Load PlotLine settings
                if (settings.TryGetValue("PlotLine2", out var plotLine2Str))
                    _plotLine[1] = bool.Parse(plotLine2Str);
                if (settings.TryGetValue("PlotLine3", out var plotLine3Str))
                    _plotLine[2] = bool.Parse(plotLine3Str);
                if (settings.TryGetValue("PlotLine4", out var plotLine4Str))
                    _plotLine[3] = bool.Parse(plotLine4Str);
                if (settings.TryGetValue("PlotLine5", out var plotLine5Str))
                    _plotLine[4] = bool.Parse(plotLine5Str);

                // The column keys are spelled Line1TColum, Line1XColum, Line1YColum, and so on.
                for (int i = 0; i < MaxWaveCount; i++)
                {
                    if (settings.TryGetValue($"Line{i + 1}TColum", out var tCol))
                        _lineTColumns[i] = int.Parse(tCol);
                    if (settings.TryGetValue($"Line{i + 1}XColum", out var xCol))
                        _lineXColumns[i] = int.Parse(xCol);
                    if (settings.TryGetValue($"Line{i + 1}YColum", out var yCol))
                        _lineYColumns[i] = int.Parse(yCol);
                }

                if (settings.TryGetValue("UseY2_1", out var y2Axis1Str))
                    _y2Axes[0] = bool.Parse(y2Axis1Str);
                if (settings.TryGetValue("UseY2_2", out var y2Axis2Str))
                    _y2Axes[1] = bool.Parse(y2Axis2Str);
                if (settings.TryGetValue("UseY2_3", out var y2Axis3Str))
                    _y2Axes[2] = bool.Parse(y2Axis3Str);
                if (settings.TryGetValue("UseY2_4", out var y2Axis4Str))
                    _y2Axes[3] = bool.Parse(y2Axis4Str);
                if (settings.TryGetValue("UseY2_5", out var y2Axis5Str))
                    _y2Axes[4] = bool.Parse(y2Axis5Str);

                if (settings.TryGetValue("TimeUnit", out string? timeUnitLoaded))
                    _timeUnit = timeUnitLoaded;

                // Reloads the data and cursors with the new settings before returning.
                GetPlotData();
                SetIndicator();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to load waveform settings: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Fits the X and primary Y ranges to the data: per-column minima and maxima from
        /// GraphHelper.GetMinMax are combined, and GraphHelper.CalculateOptimalTics picks the
        /// bounds and tic counts that replace the current ones. The secondary Y range is left as it
        /// is, even for series drawn on it.
        /// </summary>
        private void AutoAdjustGraphRange()
        {
            // Series 1 always contributes to the range, and series 2–5 only when plotted. X bounds
            // of a series that plots its time column are scaled by the time unit, as GetPlotData
            // plots them. The method neither redraws nor moves the cursors; its callers do that.
            var parsedData = avitest04.Utilities.GraphHelper.ReadCsvData(_csvFilePath, _skipRow);
            // With unit "Sec" and a series plotting its time column, a column maximum of 2.5
            // becomes an X maximum of 2500, matching the points GetPlotData stored.
            float XScale(int i) => _lineXColumns[i] == _lineTColumns[i] ? TimeScale(_timeUnit) : 1f;

            (float xMin, float xMax) = avitest04.Utilities.GraphHelper.GetMinMax(parsedData!, _lineXColumns[0]);
            xMin *= XScale(0);
            xMax *= XScale(0);
            (float yMin, float yMax) = avitest04.Utilities.GraphHelper.GetMinMax(parsedData!, _lineYColumns[0]);

            if (_plotLine[1])
            {
                (float xMin2, float xMax2) = avitest04.Utilities.GraphHelper.GetMinMax(parsedData!, _lineXColumns[1]);
                (float yMin2, float yMax2) = avitest04.Utilities.GraphHelper.GetMinMax(parsedData!, _lineYColumns[1]);
                xMin = Math.Min(xMin, xMin2 * XScale(1));
                xMax = Math.Max(xMax, xMax2 * XScale(1));
                yMin = Math.Min(yMin, yMin2);
                yMax = Math.Max(yMax, yMax2);
            }
            if (_plotLine[2])
            {
                (float xMin2, float xMax2) = avitest04.Utilities.GraphHelper.GetMinMax(parsedData!, _lineXColumns[2]);
                (float yMin2, float yMax2) = avitest04.Utilities.GraphHelper.GetMinMax(parsedData!, _lineYColumns[2]);
                xMin = Math.Min(xMin, xMin2 * XScale(2));
                xMax = Math.Max(xMax, xMax2 * XScale(2));
                yMin = Math.Min(yMin, yMin2);
                yMax = Math.Max(yMax, yMax2);
            }

            if (_plotLine[3])
            {
                (float xMin2, float xMax2) = avitest04.Utilities.GraphHelper.GetMinMax(parsedData!, _lineXColumns[3]);
                (float yMin2, float yMax2) = avitest04.Utilities.GraphHelper.GetMinMax(parsedData!, _lineYColumns[3]);
                xMin = Math.Min(xMin, xMin2 * XScale(3));
                xMax = Math.Max(xMax, xMax2 * XScale(3));
                yMin = Math.Min(yMin, yMin2);
                yMax = Math.Max(yMax, yMax2);
            }
            if (_plotLine[4])
            {
                (float xMin2, float xMax2) = avitest04.Utilities.GraphHelper.GetMinMax(parsedData!, _lineXColumns[4]);
                (float yMin2, float yMax2) = avitest04.Utilities.GraphHelper.GetMinMax(parsedData!, _lineYColumns[4]);
                xMin = Math.Min(xMin, xMin2 * XScale(4));
                xMax = Math.Max(xMax, xMax2 * XScale(4));
                yMin = Math.Min(yMin, yMin2);
                yMax = Math.Max(yMax, yMax2);
            }
            var xRange = avitest04.Utilities.GraphHelper.CalculateOptimalTics(xMin, xMax);
            var yRange = avitest04.Utilities.GraphHelper.CalculateOptimalTics(yMin, yMax);

            _xMinValue = xRange.min;
            _xMaxValue = xRange.max;
            _yMinValue = yRange.min;
            _yMaxValue = yRange.max;
            _xTics = xRange.tics;
            _yTics = yRange.tics;
        }
        private void WaveForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing by the user only hides the form, so the same instance and its settings can be
            // shown again; a close by the application or the system goes ahead.
            if (e.CloseReason != CloseReason.UserClosing) return;
            e.Cancel = true;
            this.Visible = false;
            // The chart is marked as not in use while it is hidden.
            usingFlag = false;
        }


        /// <summary>
        /// Records the first press time of each key, then handles shortcuts: Ctrl+A fits the ranges
        /// and redraws, Ctrl+S applies the size stored in FrmController, Ctrl+C stores this form's
        /// size there, and Escape returns the wheel to stepping time.
        /// </summary>
        private void WaveForm_KeyDown(object sender, KeyEventArgs e)
        {
            // Auto-repeat raises KeyDown again while a key is held, so the time is set only on the
            // first event.
            if (!pressedKeys3.Contains(e.KeyCode))
            {
                pressedKeys3.Add(e.KeyCode);
                keyPressTimes3[e.KeyCode] = DateTime.Now;
            }

            if (e.KeyCode == Keys.A && e.Control)
            {
                AutoAdjustGraphRange();
                SetIndicator();
                pictureBox1.Refresh();
                return;
            }

            if (e.KeyCode == Keys.S && e.Control)
            {
                this.Height = FrmController.TmpHeight;
                this.Width = FrmController.TmpWidth;
                return;
            }

            if (e.KeyCode == Keys.C && e.Control)
            {
                FrmController.TmpHeight = this.Height;
                FrmController.TmpWidth = this.Width;
                return;
            }

            if (e.KeyCode == Keys.Escape)
            {
                _mSelectedLocation = 0;
                return;
            }
        }

        /// <summary>
        /// Moves the form by i pixels; negative values move it the other way.
        /// </summary>
        public void MoveUp(int i) { this.Top -= i; }
        public void MoveDown(int i) { this.Top += i; }
        public void MoveLeft(int i) { this.Left -= i; }
        public void MoveRight(int i) { this.Left += i; }
        /// <summary>
        /// Grows each side by 3 % and truncates, so 300 becomes 309 and 301 becomes 310.
        /// </summary>
        public void EnlargeFrame()
        {
            this.Height = (int)(1.03 * this.Height);
            this.Width = (int)(1.03 * this.Width);
        }

        /// <summary>
        /// Shrinks each side by 3 % and truncates, so 300 becomes 291; shrinking after an enlarge
        /// does not restore the size exactly, since 309 × 0.97 gives 299.
        /// </summary>
        public void ShrinkFrame()
        {
            this.Height = (int)(0.97 * this.Height);
            this.Width = (int)(0.97 * this.Width);
        }

        /// <summary>
        /// Captures the form's bounds into the chart properties; this runs on activation and at the
        /// start of a resize.
        /// </summary>
        public void StoreFormLocation()
        {
            chartTop = this.Top;
            chartLeft = this.Left;
            chartHeight = this.Height;
            chartWidth = this.Width;
        }

        /// <summary>
        /// Writes back the bounds captured by StoreFormLocation.
        /// </summary>
        public void RestoreFormLocation()
        {
            this.Top = chartTop;
            this.Left = chartLeft;
            this.Height = chartHeight;
            this.Width = chartWidth;
        }

        /// <summary>
        /// On every move, marks a chart as the active window type in FrmController. A move with
        /// Ctrl held while this form is active is recorded as this chart's move; without Ctrl, a
        /// form with no active control clears the chart flag again.
        /// </summary>
        private void WaveForm_LocationChanged(object sender, EventArgs e)
        {
            FrmController.isMovieFormActivated = false;
            FrmController.isWaveFormActivated = true;

            if ((ModifierKeys & Keys.Control) == Keys.Control)
            {
                if (activateFlag)
                {
                    movedFlag = true;
                    FrmController.lastMovedWaveForm = wfindex;
                    FrmController.lastMovedForm = -1;
                }
            }
            else if (this.ActiveControl == null)
            {
                FrmController.isWaveFormActivated = false;
            }

            // With auto layout on, every move marks the chart as aligned.
            if (FrmController.autoLayout)
            {
                alignedFlag = true;
            }
        }

        private void WaveForm_ResizeBegin(object sender, EventArgs e)
        {
            StoreFormLocation();
        }

        private void WaveForm_Deactivate(object sender, EventArgs e)
        {
            this.activateFlag = false;
        }

        /// <summary>
        /// Records this chart as the last one activated, clears the movie-form marker and snapshots
        /// the bounds.
        /// </summary>
        private void WaveForm_Activated(object sender, EventArgs e)
        {
            this.activateFlag = true;
            FrmController.isMovieFormActivated = false;
            FrmController.isWaveFormActivated = true;
            FrmController.lastActivateWaveForm = wfindex;
            FrmController.lastActivateForm = -1;
            StoreFormLocation();
        }

        public void RefreshChart()
        {
            pictureBox1.Refresh();
        }
        /// <summary>
        /// Repeats time steps for arrow keys held at least 300 ms, once per tick: Right and Left by
        /// stepTime, Up and Down by ten times it. With no Interval set, the Timer default of 100 ms
        /// applies. The timer is stopped while this runs and restarted afterwards, and unlike the
        /// wheel these steps are not clamped to 0..maxEndTime.
        /// </summary>
        private void tmrKeyCheck3_Tick(object sender, EventArgs e)
        {
            tmrKeyCheck3.Enabled = false;

            DateTime now = DateTime.Now;

            if (pressedKeys3.Contains(Keys.Right) && keyPressTimes3.ContainsKey(Keys.Right) && (now - keyPressTimes3[Keys.Right] >= longPressThreshold3))
                FrmController.ControllerTime += FrmController.stepTime;
            if (pressedKeys3.Contains(Keys.Left) && keyPressTimes3.ContainsKey(Keys.Left) && (now - keyPressTimes3[Keys.Left] >= longPressThreshold3))
                FrmController.ControllerTime -= FrmController.stepTime;
            if (pressedKeys3.Contains(Keys.Up) && keyPressTimes3.ContainsKey(Keys.Up) && (now - keyPressTimes3[Keys.Up] >= longPressThreshold3))
                FrmController.ControllerTime += FrmController.stepTime * 10;
            if (pressedKeys3.Contains(Keys.Down) && keyPressTimes3.ContainsKey(Keys.Down) && (now - keyPressTimes3[Keys.Down] >= longPressThreshold3))
                FrmController.ControllerTime -= FrmController.stepTime * 10;
            tmrKeyCheck3.Enabled = true;
        }

        /// <summary>
        /// Releasing a key ends its long press and always applies one more step: Left and Right by
        /// stepTime, Up and Down by TmpLargeStep × stepTime, which need not match the factor of 10
        /// used while held. Home, Enter and 0 reset the time to 0.
        /// </summary>
        private void WaveForm_KeyUp(object sender, KeyEventArgs e)
        {
            if (pressedKeys3.Contains(e.KeyCode))
            {
                pressedKeys3.Remove(e.KeyCode);
                keyPressTimes3.Remove(e.KeyCode);
            }

            if (e.KeyCode == Keys.Left)
            {
                FrmController.ControllerTime -= FrmController.stepTime;
            }
            if (e.KeyCode == Keys.Right)
            {
                FrmController.ControllerTime += FrmController.stepTime;
            }
            if (e.KeyCode == Keys.Up)
            {
                FrmController.ControllerTime += FrmController.TmpLargeStep * FrmController.stepTime;
            }
            if (e.KeyCode == Keys.Down)
            {
                FrmController.ControllerTime -= FrmController.TmpLargeStep * FrmController.stepTime;
            }
            if (e.KeyCode == Keys.Home || e.KeyCode == Keys.Enter || e.KeyCode == Keys.D0)
            {
                FrmController.ControllerTime = 0;
            }
        }

        /// <summary>
        /// Releases the container that owns the timer, then the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the picture box and cursor boxes and wires every event handler except the mouse
        /// wheel. The cursors are added before pictureBox1, which puts them in front of it; the
        /// sizes set here are replaced by Dock fill in the constructor and by the Load handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WaveForm));
            this.pictureBox1 = new PictureBox();
            this.pbIndicator1 = new PictureBox();
            this.pbIndicator3 = new PictureBox();
            this.pbIndicator2 = new PictureBox();
            this.pbIndicator5 = new PictureBox();
            this.pbIndicator4 = new PictureBox();
            this.tmrKeyCheck3 = new Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)this.pictureBox1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)this.pbIndicator1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)this.pbIndicator3).BeginInit();
            ((System.ComponentModel.ISupportInitialize)this.pbIndicator2).BeginInit();
            ((System.ComponentModel.ISupportInitialize)this.pbIndicator5).BeginInit();
            ((System.ComponentModel.ISupportInitialize)this.pbIndicator4).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.pictureBox1.BackColor = Color.Silver;
            this.pictureBox1.Location = new Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(1442, 73);
            this.pictureBox1.TabIndex = 1;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Paint += new PaintEventHandler(this.pictureBox1_Paint);
            this.pictureBox1.MouseDown += new MouseEventHandler(this.pictureBox1_MouseDown);
            // 
            // pbIndicator1
            // 
            this.pbIndicator1.BackColor = Color.Black;
            this.pbIndicator1.Location = new Point(971, 367);
            this.pbIndicator1.Margin = new Padding(3, 2, 3, 2);
            this.pbIndicator1.Name = "pbIndicator1";
            this.pbIndicator1.Size = new Size(1, 127);
            this.pbIndicator1.TabIndex = 2;
            this.pbIndicator1.TabStop = false;
            // 
            // pbIndicator3
            // 
            this.pbIndicator3.BackColor = Color.Black;
            this.pbIndicator3.Location = new Point(990, 369);
            this.pbIndicator3.Margin = new Padding(3, 2, 3, 2);
            this.pbIndicator3.Name = "pbIndicator3";
            this.pbIndicator3.Size = new Size(1, 127);
            this.pbIndicator3.TabIndex = 3;
            this.pbIndicator3.TabStop = false;
            this.pbIndicator3.Visible = false;
            // 
            // pbIndicator2
            // 
            this.pbIndicator2.BackColor = Color.Black;
            this.pbIndicator2.Location = new Point(1000, 369);
            this.pbIndicator2.Margin = new Padding(3, 2, 3, 2);
            this.pbIndicator2.Name = "pbIndicator2";
            this.pbIndicator2.Size = new Size(1, 127);
            this.pbIndicator2.TabIndex = 4;
            this.pbIndicator2.TabStop = false;
            this.pbIndicator2.Visible = false;
            // 
            // pbIndicator5
            // 
            this.pbIndicator5.BackColor = Color.Black;
            this.pbIndicator5.Location = new Point(1040, 369);
            this.pbIndicator5.Margin = new Padding(3, 2, 3, 2);
            this.pbIndicator5.Name = "pbIndicator5";
            this.pbIndicator5.Size = new Size(1, 127);
            this.pbIndicator5.TabIndex = 6;
            this.pbIndicator5.TabStop = false;
            this.pbIndicator5.Visible = false;
            // 
            // pbIndicator4
            // 
            this.pbIndicator4.BackColor = Color.Black;
            this.pbIndicator4.Location = new Point(1030, 369);
            this.pbIndicator4.Margin = new Padding(3, 2, 3, 2);
            this.pbIndicator4.Name = "pbIndicator4";
            this.pbIndicator4.Size = new Size(1, 127);
            this.pbIndicator4.TabIndex = 5;
            this.pbIndicator4.TabStop = false;
            this.pbIndicator4.Visible = false;
            // 
            // tmrKeyCheck3
            // 
            this.tmrKeyCheck3.Enabled = true;
            this.tmrKeyCheck3.Tick += new EventHandler(this.tmrKeyCheck3_Tick);
            // 
            // WaveForm
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1438, 65);
            this.Controls.Add(this.pbIndicator5);
            this.Controls.Add(this.pbIndicator4);
            this.Controls.Add(this.pbIndicator2);
            this.Controls.Add(this.pbIndicator3);
            this.Controls.Add(this.pbIndicator1);
            this.Controls.Add(this.pictureBox1);
            this.Font = new Font("Calibri", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WaveForm";
            this.ShowInTaskbar = false;
            this.Text = "Chart";
            this.Activated += new EventHandler(this.WaveForm_Activated);
            this.Deactivate += new EventHandler(this.WaveForm_Deactivate);
            this.FormClosing += new FormClosingEventHandler(this.WaveForm_FormClosing);
            this.Load += new EventHandler(this.WaveForm_Load);
            this.ResizeBegin += new EventHandler(this.WaveForm_ResizeBegin);
            this.LocationChanged += new EventHandler(this.WaveForm_LocationChanged);
            this.DragDrop += new DragEventHandler(this.WaveForm_DragDrop);
            this.DragEnter += new DragEventHandler(this.WaveForm_DragEnter);
            this.KeyDown += new KeyEventHandler(this.WaveForm_KeyDown);
            this.KeyUp += new KeyEventHandler(this.WaveForm_KeyUp);
            this.Resize += new EventHandler(this.WaveForm_Resize);
            ((System.ComponentModel.ISupportInitialize)this.pictureBox1).EndInit();
            ((System.ComponentModel.ISupportInitialize)this.pbIndicator1).EndInit();
            ((System.ComponentModel.ISupportInitialize)this.pbIndicator3).EndInit();
            ((System.ComponentModel.ISupportInitialize)this.pbIndicator2).EndInit();
            ((System.ComponentModel.ISupportInitialize)this.pbIndicator5).EndInit();
            ((System.ComponentModel.ISupportInitialize)this.pbIndicator4).EndInit();
            this.ResumeLayout(false);
        }

    }
}
