/*
 * A timeline strip that floats on top and edits FrmController's shared static playback state. It
 * maps pixels in backPanelPict to times between minStartTime and maxEndTime and back, and draws
 * the ticks, the loop range and a draggable indicator. It also shows the current time in the title
 * bar. Clicks and drags set FrmController.ControllerTime, while the wheel and the arrow keys step
 * it by stepTime; a timer polls the arrow keys to repeat steps while a key is held. Context-menu
 * items and expert-mode keys call methods on the open FrmController or set stepTime. Every
 * conversion shares x0 and xL, so they must stay in step.
 */
namespace avitest04;

public partial class TrackBarForm : Form
{
    // Timeline X position and length
    int x0;
    int xL;

    public bool combo { get; set; }
    public int shownLocation { get; set; }

    public TrackBarForm()
    {
        InitializeComponent();

        // With these values the timeline covers backPanelPict pixels 20 to 405, and
        // GetControllerTime, SetIndicatorPosition, DrawLoopRange and DrawTics all convert with
        // them.
        x0 = 20;
        xL = 385;

        // The bar is moved and resized away from its designer bounds (x 12, width 394) so that it
        // covers exactly the span the conversions use.
        MovieLengthPict.Location = new Point(x0, MovieLengthPict.Location.Y);
        MovieLengthPict.Size = new Size(xL, MovieLengthPict.Size.Height);

        // combo starts true; TrackBarForm_LocationChanged clears it when the form moves while
        // focused, and nothing in this class sets it back.
        combo = true;
        shownLocation = 0;
    }

    private void TrackBarForm_Shown(object sender, EventArgs e)
    {
        // DrawLoopRange ends with Refresh, which repaints the back panel and would erase ticks
        // drawn before it, so DrawTics runs afterwards.
        DrawLoopRange();

        SetIndicatorPosition();
        DrawTics();
    }

    private void backPanelPict_Click(object sender, EventArgs e)
    {
        GetMousePosition(sender, e);
    }

    private void MovieLengthPict_Click(object sender, EventArgs e)
    {
        GetMousePosition(sender, e);
    }

    private void LoopRangePict_Click(object sender, EventArgs e)
    {
        GetMousePosition(sender, e);
    }

    private void IndicatorPict_Click(object sender, EventArgs e)
    {
        GetMousePosition(sender, e);
    }
    /// <summary>
    /// The cursor is read in backPanelPict coordinates whichever control raised the event, so
    /// sender only passes through. Subtracting 6 centres the 11-pixel-wide indicator on the cursor.
    /// The indicator itself is not clamped; only the time that GetControllerTime computes is kept
    /// inside the range.
    /// </summary>
    private void GetMousePosition(object sender, EventArgs e)
    {
        Point pt = backPanelPict.PointToClient(Cursor.Position);
        IndicatorPict.Location = new Point(pt.X - 6, IndicatorPict.Location.Y);
        GetControllerTime(sender, e);

        DrawCounter();
    }

    /// <summary>
    /// This is the inverse of SetIndicatorPosition. The pixel offset from x0 is clamped to 0..xL
    /// and scaled linearly onto minStartTime..maxEndTime. It is then snapped to a multiple of
    /// stepTime, clamped again and stored.
    /// </summary>
    private void GetControllerTime(object sender, EventArgs e)
    {
        Point pt = backPanelPict.PointToClient(Cursor.Position);
        int px = pt.X - x0;

        if (px < 0)
            px = 0;

        if (px > xL)
            px = xL;

        // Example with range -1000..2850 and px 123: 123 / 385 * 3850 - 1000 = 230.
        double time = px / ((double)xL) * (FrmController.maxEndTime - FrmController.minStartTime) + FrmController.minStartTime;

        // With stepTime 40, 230 / 40 = 5.75 rounds to 6, giving 240. Math.Round rounds halves to
        // even by default, so 5.5 and 6.5 steps both become 6.
        if (time % FrmController.stepTime != 0)
            time = Math.Round(time / FrmController.stepTime) * FrmController.stepTime;
        // Rounding can pass either end of the range, so the time is kept inside it.
        time = Math.Max(FrmController.minStartTime, Math.Min(time, FrmController.maxEndTime));

        // stepTime is an int, so after snapping the value is already whole and the cast loses
        // nothing.
        FrmController.ControllerTime = (int)time;
    }

    // Paint hands in its own Graphics: the picture box is double-buffered, so lines drawn
    // through CreateGraphics while it paints are covered when its buffer reaches the screen.
    public void DrawTics(Graphics? paintGraphics = null)
    {
        // When called from Paint, the caller's Graphics is used and own stays null, so the using
        // block disposes nothing. Otherwise a Graphics is created on the back panel and disposed
        // when the block ends.
        using (Graphics? own = paintGraphics == null ? this.backPanelPict.CreateGraphics() : null)
        {
            Graphics g = paintGraphics ?? own!;
            int ticUnit = 100;

            // Major ticks are 100 units apart, counted from 0 up to maxEndTime with integer
            // division. A maxEndTime below 100 still gets one tick, so the spacing below never
            // divides by zero.
            int majorTicCount = FrmController.maxEndTime / ticUnit;
            if (majorTicCount == 0)
                majorTicCount = 1;

            // zeroOffset stays 0 when the range is empty, which avoids dividing by zero.
            int zeroOffset = 0;

            // zeroOffset is the pixel offset of time 0 from x0. Example: range -1000..2850 gives
            // 385 * 1000 / 3850 = 100.
            if (FrmController.maxEndTime - FrmController.minStartTime != 0)
                zeroOffset = xL * (-FrmController.minStartTime) / (FrmController.maxEndTime - FrmController.minStartTime);


            // Pixels between major ticks. In the example majorTicCount is 28, and this is
            // (385 - 100) / 28, about 10.2.
            double majorTicSpacing = 1.0 * (xL - zeroOffset) / majorTicCount;

            // 小刻み線
            double minorTicSpacing = majorTicSpacing;
            // Minor ticks split a major interval into 10 when it is wider than 100 px, and into 5
            // at 30 to 100 px. At 30 px or less the spacing equals the major spacing, so the inner
            // loop draws none; the -1000..2850 example therefore shows no minor ticks.
            if (majorTicSpacing > 100)
                minorTicSpacing = majorTicSpacing / 10;

            if (majorTicSpacing <= 100 && majorTicSpacing > 30)
                minorTicSpacing = majorTicSpacing / 5;

            if (majorTicSpacing <= 30)
                minorTicSpacing = majorTicSpacing;

            Pen p1;
            // One pen is reused, and its width and colour are reset before each line.
            p1 = new Pen(Color.DarkSlateGray, 1);

            //1直線
            for (int i = 0; i <= majorTicCount; i++)
            {
                // Major tick i sits i * 100 units to the right of time 0, so ticks start at zero
                // and negative times get none.
                int ticX = x0 + zeroOffset + (int)(1.0 * majorTicSpacing * i);

                if (i == 0)
                {
                    // Tick 0 marks time zero, wider than the others and in dark red.
                    p1.Width = 4;
                    p1.Color = Color.DarkRed;

                    g.DrawLine(p1, ticX, 15, ticX, 18);
                }
                else
                {
                    p1.Width = 2;
                    p1.Color = Color.DarkSlateGray;

                    ticX = x0 + zeroOffset + (int)(1.0 * majorTicSpacing * i);
                    g.DrawLine(p1, ticX, 15, ticX, 17);

                }

                // Minor ticks stop before the next major tick, and any that fall past the right
                // end (x0 + xL) are skipped.
                for (double minorOffset = minorTicSpacing; minorOffset < majorTicSpacing; minorOffset += minorTicSpacing)
                {
                    p1.Width = 1;
                    p1.Color = Color.DarkSlateGray;

                    int minorTicX = x0 + zeroOffset + (int)(1.0 * (majorTicSpacing * i + minorOffset));

                    if (minorTicX < x0 + xL)
                        g.DrawLine(p1, minorTicX, 15, minorTicX, 16);
                }

                // Labels thin out as ticks crowd. Every tick is labelled below 16 ticks, then
                // every 2nd from 16, 5th from 32, 10th from 64, 20th from 128, 50th from 256 and
                // 100th from 512. The text is ticUnit / 10 * i in integer arithmetic, so tick 3
                // reads 30. DrawCounter shows one unit as 0.1 ms, so the labels are milliseconds.
                // With 28 ticks only even ones are labelled: 0, 20, 40 and so on up to 280.
                if (majorTicCount < 16)
                {
                    avitest04.Utilities.MyDraw.DrawStringCenter(g, Math.Round((double)(ticUnit / 10 * i), 1).ToString(), this.Font.FontFamily,
                        7f, Color.DarkSlateGray, ticX, 2);
                }
                else if (majorTicCount >= 16 && majorTicCount < 32 && i % 2 == 0)
                {
                    avitest04.Utilities.MyDraw.DrawStringCenter(g, Math.Round((double)(ticUnit / 10 * i), 1).ToString(), this.Font.FontFamily,
                        7f, Color.DarkSlateGray, ticX, 2);
                }
                else if (majorTicCount >= 32 && majorTicCount < 64 && i % 5 == 0)
                {
                    avitest04.Utilities.MyDraw.DrawStringCenter(g, Math.Round((double)(ticUnit / 10 * i), 1).ToString(), this.Font.FontFamily,
                        7f, Color.DarkSlateGray, ticX, 2);
                }
                else if (majorTicCount >= 64 && majorTicCount < 128 && i % 10 == 0)
                {
                    avitest04.Utilities.MyDraw.DrawStringCenter(g, Math.Round((double)(ticUnit / 10 * i), 1).ToString(), this.Font.FontFamily,
                        7f, Color.DarkSlateGray, ticX, 2);
                }
                else if (majorTicCount >= 128 && majorTicCount < 256 && i % 20 == 0)
                {
                    avitest04.Utilities.MyDraw.DrawStringCenter(g, Math.Round((double)(ticUnit / 10 * i), 1).ToString(), this.Font.FontFamily,
                        7f, Color.DarkSlateGray, ticX, 2);
                }
                else if (majorTicCount >= 256 && majorTicCount < 512 && i % 50 == 0)
                {
                    avitest04.Utilities.MyDraw.DrawStringCenter(g, Math.Round((double)(ticUnit / 10 * i), 1).ToString(), this.Font.FontFamily,
                        7f, Color.DarkSlateGray, ticX, 2);
                }
                else if (majorTicCount >= 512 && i % 100 == 0)
                {
                    avitest04.Utilities.MyDraw.DrawStringCenter(g, Math.Round((double)(ticUnit / 10 * i), 1).ToString(), this.Font.FontFamily,
                        7f, Color.DarkSlateGray, ticX, 2);
                }

            }

            // Only the pen is disposed here; a Graphics passed in by Paint belongs to the caller.
            p1.Dispose();
        }
    }

    /// <summary>
    /// Subscribing with -= before += keeps a single subscription if Load runs more than once, so
    /// one wheel notch never moves the time twice.
    /// </summary>
    private void TrackBarForm_Load(object sender, EventArgs e)
    {
        //TrackBarForm.MouseWheelイベントハンドラを追加
        this.MouseWheel -= TrackBarForm_MouseWheel;
        this.MouseWheel += TrackBarForm_MouseWheel;
    }

    private void TrackBarForm_MouseWheel(object sender, MouseEventArgs e)
    {
        // Focusing the form lets its KeyDown and KeyUp handlers receive later key presses.
        if (!this.Focused)
            this.Focus();

        // Positive Delta moves the time back one step and negative Delta moves it forward, and any
        // notch size counts as one step. The result is clamped but, unlike a click, not snapped to
        // the stepTime grid.
        int direction = e.Delta > 0 ? 1 : -1;
        int time = FrmController.ControllerTime - direction * FrmController.stepTime;

        if (time < FrmController.minStartTime)
            time = FrmController.minStartTime;

        if (time > FrmController.maxEndTime)
            time = FrmController.maxEndTime;

        FrmController.ControllerTime = time;

        SetIndicatorPosition();
    }

    /// <summary>
    /// Uses the same x0/xL scale as GetControllerTime. Example: time 0 in -1000..2850 gives 20 +
    /// 1000 / 3850 * 385 = 120, so the indicator's left edge goes to 114 and its centre sits on
    /// 120.
    /// </summary>
    public void SetIndicatorPosition()
    {
        int indicatorX = x0 + (int)(1.0 * (FrmController.ControllerTime - FrmController.minStartTime)
                                  / (FrmController.maxEndTime - FrmController.minStartTime) * xL);

        IndicatorPict.Location = new Point(indicatorX - 6, IndicatorPict.Location.Y);

        DrawCounter();
    }

    private void IndicatorPict_MouseDown(object sender, MouseEventArgs e)
    {
        ChangeIndicatorColor(true);
    }

    private void IndicatorPict_MouseUp(object sender, MouseEventArgs e)
    {
        ChangeIndicatorColor(false);
    }

    private void ChangeIndicatorColor(bool pressed)
    {
        if (pressed)
        {
            // Application.DoEvents processes pending messages so the pressed image paints at once,
            // while the button is still down.
            IndicatorPict.BackgroundImage = Properties.Resources.IndicatorPressed;
            Application.DoEvents();
        }
        else
        {
            IndicatorPict.BackgroundImage = Properties.Resources.Indicator;
        }
    }

    /// <summary>
    /// The left edge places loopStartTime offset by maxTriggerTime, and the width is the loop
    /// length; both are scaled by xL over the full range. Example: a loop of 0..1000 over a
    /// 3850-unit range is 1000 / 3850 * 385 = 100 px wide.
    /// </summary>
    public void DrawLoopRange()
    {
        LoopRangePict.Location = new Point(
                          x0 + (int)((double)(FrmController.loopStartTime + FrmController.maxTriggerTime)
                                            / (FrmController.maxEndTime - FrmController.minStartTime) * xL),
                          LoopRangePict.Location.Y);

        LoopRangePict.Size = new Size((int)((double)(FrmController.loopEndTime - FrmController.loopStartTime)
                                              / (FrmController.maxEndTime - FrmController.minStartTime) * xL),
                       LoopRangePict.Size.Height);

        // This repaints the form; backPanelPict's Paint draws the ticks again.
        this.Refresh();
    }

    // 押下中のキーを保持するコレクション
    private HashSet<Keys> pressedKeys2 = new HashSet<Keys>();
    // キーが押下された時刻を記録するDictionary
    private Dictionary<Keys, DateTime> keyPressTimes2 = new Dictionary<Keys, DateTime>();
    // 長押し判定のしきい値を指定
    private TimeSpan longPressThreshold2 = TimeSpan.FromMilliseconds(300);

    /// <summary>
    /// The press time is stored only on the first KeyDown of a key. Auto-repeated KeyDown events
    /// find the key already in the set, so the long-press clock runs from the original press.
    /// </summary>
    private void TrackBarForm_KeyDown(object sender, KeyEventArgs e)
    {
        // 押下中のキーに追加（重複防止）
        if (!pressedKeys2.Contains(e.KeyCode))
        {
            pressedKeys2.Add(e.KeyCode);
            keyPressTimes2[e.KeyCode] = DateTime.Now;
        }


        if (e.KeyCode == Keys.Escape)
        {
            // Escape only hides the form, so the instance and its fields survive and it can be
            // shown again.
            this.Visible = false;
            e.Handled = true;
        }

        if (e.KeyCode == Keys.Apps)
        {
            // The menu is shown first and then moved so that its top-left corner sits 10 px inside
            // the form's top-left corner.
            CmTrackBar.Show();
            CmTrackBar.Top = this.Top + 10;
            CmTrackBar.Left = this.Left + 10;
        }


        if (FrmController.expertMode)
        {
            // [ and ] store the current time as loop start or end and redraw. Ctrl+Space must be
            // tested before plain Space, because the plain test ignores modifiers. The Space keys
            // look up the open FrmController by name and do nothing when it is absent.
            if (e.KeyCode == Keys.OemOpenBrackets) // [
            {
                FrmController.loopStartTime = FrmController.ControllerTime;

                DrawLoopRange();
                DrawTics();
            }
            else if (e.KeyCode == Keys.OemCloseBrackets) // ]
            {
                FrmController.loopEndTime = FrmController.ControllerTime;

                DrawLoopRange();
                DrawTics();
            }
            else if (e.KeyCode == Keys.Space && e.Control)
            {
                FrmController? frmController = (FrmController?)Application.OpenForms["FrmController"];
                frmController?.LoopPlayExec();
            }
            else if (e.KeyCode == Keys.Space)
            {
                FrmController? frmController = (FrmController?)Application.OpenForms["FrmController"];
                frmController?.PlayForwardExec();
            }
        }

        //エイリアス
        if (e.KeyCode == Keys.Home || e.KeyCode == Keys.D0 || e.KeyCode == Keys.Enter)
            FrmController.ControllerTime = 0;
    }

    /// <summary>
    /// Clears the key's long-press state, then applies one step on release. Left and Up move back
    /// and Right and Down move forward, with Up and Down moving TmpLargeStep steps. A held key
    /// therefore gets this final step on top of the timer's repeats.
    /// </summary>
    private void TrackBarForm_KeyUp(object sender, KeyEventArgs e)
    {
        if (pressedKeys2.Contains(e.KeyCode))
        {
            pressedKeys2.Remove(e.KeyCode);
            keyPressTimes2.Remove(e.KeyCode);
        }

        if (e.KeyCode == Keys.Left)
        {
            // tmrKeyCheckで長押し後に左:等間隔移動
            FrmController.ControllerTime -= FrmController.stepTime;
        }
        else if (e.KeyCode == Keys.Right)
        {
            // tmerKeyCheckで長押し後に：右:等間隔移動
            FrmController.ControllerTime += FrmController.stepTime;
        }
        else if (e.KeyCode == Keys.Up)
        {
            FrmController.ControllerTime -= FrmController.TmpLargeStep * FrmController.stepTime;
        }
        else if (e.KeyCode == Keys.Down)
        {
            FrmController.ControllerTime += FrmController.TmpLargeStep * FrmController.stepTime;
        }
    }

    /// <summary>
    /// Each arrow key held for at least longPressThreshold2 (300 ms) moves the time on every tick:
    /// one step for Left/Right, ten for Up/Down. Several held keys all apply in the same tick.
    /// Re-enabling the timer at the end restarts its interval; the designer sets no Interval, so
    /// the WinForms default of 100 ms applies.
    /// </summary>
    private void tmrKeyCheck2_Tick(object sender, EventArgs e)
    {
        tmrKeyCheck2.Enabled = false;

        DateTime now = DateTime.Now;

        // 右キー長押し
        if (pressedKeys2.Contains(Keys.Right) &&
            keyPressTimes2.ContainsKey(Keys.Right) &&
            (now - keyPressTimes2[Keys.Right]) >= longPressThreshold2)
        {
            FrmController.ControllerTime += FrmController.stepTime;
        }

        // 左キー長押し
        if (pressedKeys2.Contains(Keys.Left) &&
            keyPressTimes2.ContainsKey(Keys.Left) &&
            (now - keyPressTimes2[Keys.Left]) >= longPressThreshold2)
        {
            FrmController.ControllerTime -= FrmController.stepTime;
        }

        // 上方向キー長押し
        if (pressedKeys2.Contains(Keys.Up) &&
           keyPressTimes2.ContainsKey(Keys.Up) &&
           (now - keyPressTimes2[Keys.Up]) >= longPressThreshold2)
        {
            FrmController.ControllerTime -= FrmController.stepTime * 10;
        }

        // 下方向キー長押し
        if (pressedKeys2.Contains(Keys.Down) &&
           keyPressTimes2.ContainsKey(Keys.Down) &&
           (now - keyPressTimes2[Keys.Down]) >= longPressThreshold2)
        {
            FrmController.ControllerTime += FrmController.stepTime * 10;
        }

        tmrKeyCheck2.Enabled = true;
    }

    private void TrackBarForm_MouseDown(object sender, MouseEventArgs e)
    {
        // The right button opens the context menu at the cursor; any other button jumps the
        // indicator as a click does.
        if (e.Button == MouseButtons.Right)
        {
            CmTrackBar.Show(Cursor.Position);
        }
        else
        {
            GetMousePosition(sender, e);
        }
    }

    private void backPanelPict_MouseDown(object sender, MouseEventArgs e)
    {
        // Same split as the form's MouseDown, for presses on the tick panel across the top of the
        // form.
        if (e.Button == MouseButtons.Right)
        {
            CmTrackBar.Show(Cursor.Position);
        }
        else
        {
            GetMousePosition(sender, e);
        }
    }

    private void IndicatorPict_MouseMove(object sender, MouseEventArgs e)
    {
        // Pressing on the indicator captures the mouse, so moves keep arriving while the left
        // button is held, even outside it. The location set from e.X, which is relative to the
        // indicator, is replaced at once by GetMousePosition, which works from the screen cursor.
        if (e.Button == MouseButtons.Left)
        {
            IndicatorPict.Visible = false;
            IndicatorPict.Location = new Point(e.X - 6, IndicatorPict.Location.Y);
            GetMousePosition(sender, e);
            IndicatorPict.Visible = true;
        }
    }

    private void backPanelPict_Paint(object sender, PaintEventArgs e)
    {
        // Drawing through e.Graphics puts the ticks into the panel's own repaint, so they survive
        // a Refresh.
        DrawTics(e.Graphics);
    }

    public void DrawCounter()
    {
        // One unit of ControllerTime shows as 0.1 ms. Example for 1234: "123.4ms", "0.1234s", or
        // 0.1234 / 60 ≈ 0.00206 shown as "0.0021m". Any other timeUnit falls back to milliseconds.
        switch (FrmController.timeUnit)
        {
            case "mSecond":
                this.Text = (1e-3 * 100 * FrmController.ControllerTime).ToString("F1") + "ms";
                break;
            case "Second":
                this.Text = (1e-3 * 0.1 * FrmController.ControllerTime).ToString("F4") + "s";
                break;
            case "Minute":
                this.Text = (1e-3 * 0.1 / 60 * FrmController.ControllerTime).ToString("F4") + "m";
                break;
            default:
                this.Text = (1e-3 * 100 * FrmController.ControllerTime).ToString("F1") + "ms";
                break;
        }
    }

    private void CmTrackBar_Opening(object sender, System.ComponentModel.CancelEventArgs e)
    {
        // The check marks are rebuilt each time the menu opens from the shared values: all are
        // cleared, then one per group is checked. A value with no matching item checks Fast or
        // 1.0ms instead.
        Cm40ms.Checked = false;
        Cm20ms.Checked = false;
        Cm10ms.Checked = false;
        Cm05ms.Checked = false;
        Cm02ms.Checked = false;
        Cm01ms.Checked = false;

        //speed
        CmSlow.Checked = false;
        CmModerate.Checked = false;
        CmFast.Checked = false;
        CmMax.Checked = false;

        switch (FrmController.playbackSpeed)
        {
            case 5:
                CmSlow.Checked = true;
                break;
            case 10:
                CmModerate.Checked = true;
                break;
            case 20:
                CmFast.Checked = true;
                break;
            case 30:
                CmMax.Checked = true;
                break;
            default:
                CmFast.Checked = true;
                break;
        }

        switch (FrmController.stepTime)
        {
            case 40:
                Cm40ms.Checked = true;
                break;
            case 20:
                Cm20ms.Checked = true;
                break;
            case 10:
                Cm10ms.Checked = true;
                break;
            case 5:
                Cm05ms.Checked = true;
                break;
            case 2:
                Cm02ms.Checked = true;
                break;
            case 1:
                Cm01ms.Checked = true;
                break;
            default:
                Cm10ms.Checked = true;
                break;
        }
    }

    private void CmPlayForward_Click(object sender, EventArgs e)
    {
        // Each playback item finds the open FrmController by its form name and calls one method on
        // it. The null-conditional call does nothing when that form is not open.
        FrmController? frmController = (FrmController?)Application.OpenForms["FrmController"];
        frmController?.PlayForward();
    }

    private void CmPlayBackward_Click(object sender, EventArgs e)
    {
        FrmController? frmController = (FrmController?)Application.OpenForms["FrmController"];
        frmController?.PlayBackward();
    }

    private void CmStop_Click(object sender, EventArgs e)
    {
        FrmController? frmController = (FrmController?)Application.OpenForms["FrmController"];
        frmController?.StopTimersNow();
    }

    private void CmLoopPlay_Click(object sender, EventArgs e)
    {
        FrmController? frmController = (FrmController?)Application.OpenForms["FrmController"];
        frmController?.PlayLoopPlay();
    }

    private void CmLoopStart_Click(object sender, EventArgs e)
    {
        FrmController? frmController = (FrmController?)Application.OpenForms["FrmController"];
        frmController?.SetLoopStart();
    }

    private void CmLoopEnd_Click(object sender, EventArgs e)
    {
        FrmController? frmController = (FrmController?)Application.OpenForms["FrmController"];
        frmController?.SetLoopEnd();
    }

    private void CmTriggerTime_Click(object sender, EventArgs e)
    {
        FrmController? frmController = (FrmController?)Application.OpenForms["FrmController"];
        frmController?.StepTriggerFrame();
    }

    private void CmSlow_Click(object sender, EventArgs e)
    {
        FrmController? frmController = (FrmController?)Application.OpenForms["FrmController"];
        // The speed items pass 5, 10, 20 or 30, the values CmTrackBar_Opening matches for its
        // check marks.
        frmController?.SetPlaybackSpeed(5);
    }

    private void CmModerate_Click(object sender, EventArgs e)
    {
        FrmController? frmController = (FrmController?)Application.OpenForms["FrmController"];
        frmController?.SetPlaybackSpeed(10);
    }

    private void CmFast_Click(object sender, EventArgs e)
    {
        FrmController? frmController = (FrmController?)Application.OpenForms["FrmController"];
        frmController?.SetPlaybackSpeed(20);
    }

    private void CmMax_Click(object sender, EventArgs e)
    {
        FrmController? frmController = (FrmController?)Application.OpenForms["FrmController"];
        frmController?.SetPlaybackSpeed(30);
    }

    private void Cm40ms_Click(object sender, EventArgs e)
    {
        // Step items set the shared stepTime in time units, so 40 shows as 4.0 ms at 0.1 ms per
        // unit. The wheel and arrow keys use the new step at once, and the next click snaps to the
        // new grid.
        FrmController.stepTime = 40;
    }

    private void Cm20ms_Click(object sender, EventArgs e)
    {
        FrmController.stepTime = 20;
    }

    private void Cm10ms_Click(object sender, EventArgs e)
    {
        FrmController.stepTime = 10;
    }

    private void Cm05ms_Click(object sender, EventArgs e)
    {
        FrmController.stepTime = 5;
    }

    private void Cm02ms_Click(object sender, EventArgs e)
    {
        FrmController.stepTime = 2;
    }

    private void Cm01ms_Click(object sender, EventArgs e)
    {
        FrmController.stepTime = 1;
    }

    private void TrackBarForm_LocationChanged(object sender, EventArgs e)
    {
        //操作中のみcombo = falseにする
        if (this.Focused)
            combo = false;
    }
}
