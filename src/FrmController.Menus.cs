/*
 * Handles the controller's menu commands: step time, time unit, playback speed, showing the track
 * bar and large counter, selecting and scaling forms, layout, image and video export, and saving
 * defaults. Each group of menu items acts like radio buttons: a Clear helper unchecks the whole
 * group through ClearMenuChecks, and then one item is checked. State is shared through form
 * fields: the fM movie array, used from 0 to openedMovieNumber; the wf array of cMaxWaveForm
 * slots; and timeUnit, playbackSpeed, stepTime and the Tmp default values. Export and copy
 * commands renumber fM when it has gaps, then take the bounding box of the picture boxes in screen
 * coordinates.
 */
using OpenCvSharp;
using OpenCvSharp.Extensions;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using avitest04.Services;
using avitest04.Properties;

namespace avitest04
{
    public partial class FrmController : Form
    {
        /// <summary>
        /// Maps a speed to its menu item and timer interval, then applies both through the
        /// three-argument overload. Both the click handlers and saveDefaultMenu_Click use it to
        /// bring the menu and timers in line with playbackSpeed.
        /// </summary>
        public void SetPlaybackSpeed(int speed)
        {
            // Clearing first means an unknown speed ends with only Moderate checked, not with
            // Moderate plus a stale item.
            ClearFpsMenu();

            // Each speed's menu item and play-timer interval. An unknown value checks Moderate but
            // changes neither playbackSpeed nor the timers.
            var speedToMenu = new Dictionary<int, (ToolStripMenuItem menu, int interval)>
            {
                { 5, (pbsSlowMenu, 240) },
                { 10, (pbsModerateMenu, 120) },
                { 20, (pbsFastMenu, 30) },
                { 30, (pbsMaxMenu, 5) }
            };

            // For example, speed 20 finds (pbsFastMenu, 30), so playbackSpeed becomes 20 and
            // timer1, timer2 and timer3 tick every 30 ms.
            if (speedToMenu.TryGetValue(speed, out var selected))
                SetPlaybackSpeed(speed, selected.interval, selected.menu);
            else
                pbsModerateMenu.Checked = true; // default fallback
        }
        /// <summary>
        /// Only checks the menu item for a step time. Unlike SetStepTime(int, ToolStripMenuItem),
        /// it leaves stepTime and the setting alone and does not call StepTriggerFrame.
        /// </summary>
        private void SetStepTime(int time)
        {
            ClearStepTimeMenu();

            var timeToMenu = new Dictionary<int, ToolStripMenuItem>
            {
                { 1, ms01Menu },
                { 2, ms02Menu },
                { 5, ms05Menu },
                { 10, ms10TMSI },
                { 20, ms20Menu },
                { 40, ms40Menu },
                { 41, ms416Menu },
                { 166, ms166Menu },
                { 333, ms333Menu }
            };

            // An unknown step time checks the ms10TMSI item only. stepTime itself is left as it was.
            if (timeToMenu.TryGetValue(time, out var selected))
                selected.Checked = true;
            else
                ms10TMSI.Checked = true; // default fallback
        }

        /// <summary>
        /// Checks the menu item for a time unit. The keys must match the strings DrawCounter
        /// switches on and the time-unit click handlers assign.
        /// </summary>
        private void SetTimeUnit(string unit)
        {
            ClearTimeUnitMenu();

            var unitToMenu = new Dictionary<string, ToolStripMenuItem>
            {
                { "mSecond", msecTMSI },
                { "Second", secondTMSI },
                { "Minute", minuteTMSI }
            };

            // An unknown unit leaves all three items unchecked, while DrawCounter still shows such
            // a unit in milliseconds.
            if (unitToMenu.TryGetValue(unit, out var selected))
                selected.Checked = true;
        }


        //SECTION BEGIN "Each Menu Click Event"
        private void ClearStepTimeMenu()
        {
            // Unchecks the same nine items as ClearmsxxMenu.
            ClearMenuChecks(
           new[] {
        ms01Menu, ms02Menu, ms05Menu, ms10TMSI,
        ms20Menu, ms40Menu, ms416Menu, ms166Menu, ms333Menu
           });
        }

        private void ClearTimeUnitMenu()
        {
            ClearMenuChecks(
            new[] { msecTMSI, secondTMSI, minuteTMSI                });
        }

        private void ClearFpsMenu()
        {
            // Then clear FPS menu checks directly (slow, moderate, fast, max)
            ClearMenuChecks(new[] { pbsSlowMenu, pbsModerateMenu, pbsFastMenu, pbsMaxMenu });
        }
        //END of Section "Each Menu Click Event"

        //SECTION BEGIN "Menu Click Event"
        private void ms01TMSI_Click(object sender, EventArgs e)
        {
            // Each step-time handler passes its value and its own menu item to the two-argument
            // SetStepTime.
            SetStepTime(1, ms01Menu);
        }

        private void ms02TMSI_Click(object sender, EventArgs e)
        {
            SetStepTime(2, ms02Menu);
        }

        private void ms05TMSI_Click(object sender, EventArgs e)
        {
            SetStepTime(5, ms05Menu);
        }

        private void ms10TMSI_Click(object sender, EventArgs e)
        {
            SetStepTime(10, ms10TMSI);
        }

        private void ms20TMSI_Click(object sender, EventArgs e)
        {
            SetStepTime(20, ms20Menu);
        }

        private void ms40TMSI_Click(object sender, EventArgs e)
        {
            SetStepTime(40, ms40Menu);
        }

        private void ms416Menu_Click(object sender, EventArgs e)
        {
            SetStepTime(41, ms416Menu);
        }

        private void ms166TMSI_Click(object sender, EventArgs e)
        {
            SetStepTime(166, ms166Menu);
        }

        private void ms333TMSI_Click(object sender, EventArgs e)
        {
            SetStepTime(333, ms333Menu);
        }
        /// <summary>
        /// Performs the full step-time change: it moves the check mark, stores the value in
        /// stepTime and in the settings object, then calls StepTriggerFrame.
        /// </summary>
        private void SetStepTime(int time, ToolStripMenuItem menuItem)
        {
            ClearmsxxMenu();
            menuItem.Checked = true;
            stepTime = time;
            // This only changes the value in memory. It reaches disk when Settings.Default.Save
            // runs, as it does in saveDefaultMenu_Click.
            Settings.Default.dStepTime = stepTime;

            // Called last, once stepTime and the setting both hold the new value.
            StepTriggerFrame();
        }

        private void ClearmsxxMenu()
        {
            ClearMenuChecks(new[] { ms01Menu, ms02Menu, ms05Menu, ms10TMSI, ms20Menu, ms40Menu, ms416Menu, ms166Menu, ms333Menu });
        }



        //END of Section "Menu Click Event"


        //SECTION BEGIN "DIRECTLY CALLED USER FUNCTION""

        public void DrawCounter()
        {
          
            // ControllerTime is scaled so that 0.1 of a unit is one millisecond. For example,
            // 12345 shows as "1234.5ms", as "1.2345s" (0.0001 × 12345), or as "0.0206m" (1.2345 /
            // 60 = 0.020575, rounded to four places).
            switch (timeUnit)
            {
                case "mSecond":
                    msCounterMenu.Text = (0.1 * ControllerTime).ToString("F1") + "ms";
                    break;
                case "Second":
                    msCounterMenu.Text = (0.0001 * ControllerTime).ToString("F4") + "s";
                    break;
                case "Minute":
                    msCounterMenu.Text = (0.0001d / 60 * ControllerTime).ToString("F4") + "m";
                    break;
                default:
                    // Any other timeUnit value, including one not set through the menus, is shown
                    // in milliseconds.
                    msCounterMenu.Text = (0.1 * ControllerTime).ToString("F1") + "ms";
                    break;
            }

            // LargeCounter は focused 状態を見る
            if (!lc.counterDisplay.Focused)
            {
                // When the large counter's box has focus it is left alone, so text being typed in
                // it is not replaced on each redraw.
                lc.counterDisplay.Text = msCounterMenu.Text;
            }
        }
        //END OF SECTION "DIRCTLY CALLED USEUR FUNCTION"

        //SECTION BEGIN "OTHERS(TOOLBAR)
        private void clearProjectTMSI_Click(object sender, EventArgs e)
        {
            ClearFormInstace();
        }

        private void quitTMSI_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        //END of SECTION "OTHER(TOOLBAR)"

        //SECTION BEGIN "TrackBarShowNoShow"
        public void TrackbarShowNoshow()
        {
            // Toggles the track bar. Hiding turns off its checkbox, its visibility, the flag and
            // TrackBarTimer. Showing sets the flag first, because ShowTrackBar does nothing to the
            // bar unless mainTrackBar is true.
            if (mainTrackBar) 
            {
                showMainTrackMenu.Checked = false;
                tb.Visible = false;
                mainTrackBar = false;
                TrackBarTimer.Enabled = false;
            }
            else // not visble
            {
                showMainTrackMenu.Checked = true;
                mainTrackBar = true;
                ShowTrackBar();
            }

        }
        //END OF SECTION BEGIN "MainTrackBarShowNoShow"

        //SECTION BEGIN "MainCounterShowNoShow"
        public void LargeCounterShowNoshow() 
        {
            // Toggles the large counter window. The flag, the menu check and largeCounterTimer
            // change together, so FrmController_SizeChanged, which reads largeCounter, hides and
            // shows it consistently.
            if (largeCounter)
            {
                largeCounter = false;
                lc.Visible = false;
                tmsiLargeCounter.Checked = false;

                largeCounterTimer.Enabled = false;

            }
            else // not visble
            {
                lc.Top = this.Top;
                var formScreen = Screen.FromControl(this);
                // The counter docks on the right when the controller's right edge is under 95% of
                // the work area's right edge, and on the left otherwise. For example, with a work
                // area ending at 1920 the limit is 1824, so Right = 1500 puts lc.Left at 1500 −
                // borderSize.
                if (this.Right < formScreen.WorkingArea.Right * 0.95)
                {
                    lc.Left = this.Right - borderSize;
                    // shownLocation records the side used: 0 for right, 1 for left.
                    lc.shownLocation = 0;
                }
                else
                {
                    lc.Left = this.Left - lc.Width + borderSize;
                    lc.shownLocation = 1;
                }

                // TopMost, the menu check and the flag are set only on this path. ShowLargeCounter
                // repeats the placement without them.
                lc.TopMost = true;
                lc.Visible = true;
                tmsiLargeCounter.Checked = true;

                largeCounter = true;
                largeCounterTimer.Enabled = true;

                lc.combo = true;
            }
        }//end of SECTION "MainCounterShowNoShow"

        //SECTIOM BEGIN "directly called  trackBarShow_private function"
        private void ShowLargeCounter() 
        {
            // Places and shows the large counter exactly as LargeCounterShowNoshow does, but
            // leaves largeCounter, TopMost and the menu check unchanged.
            lc.Top = this.Top;
            var formScreen = Screen.FromControl(this);
            if (this.Right < formScreen.WorkingArea.Right * 0.95)
            {
                lc.Left = this.Right - borderSize;
                lc.shownLocation = 0;
            }
            else
            {
                lc.Left = this.Left - lc.Width + borderSize;
                lc.shownLocation = 1;
            }
            lc.Visible = true;
            largeCounterTimer.Enabled = true;
            lc.combo = true;
        }

        private void ShowTrackBar()
        {
            // The bar takes the controller's Left. Its vertical side depends on how close the
            // controller's bottom is to the work area's bottom.
            if (mainTrackBar)
            {
                tb.Visible = true;
                tb.Left = this.Left;
                int systemBorder = SystemInformation.BorderSize.Width;

                var formScreen = Screen.FromControl(this);
                // When the bottoms are less than 40 px apart in either direction, the bar goes
                // above the controller, with 1 px borders at Top − tb.Height + 6. Otherwise it
                // overlaps the bottom edge at Bottom − 6 (shownLocation 1).
                if (this.Bottom - formScreen.WorkingArea.Bottom < 40 && this.Bottom - formScreen.WorkingArea.Bottom > -40)
                {
                    tb.Top = this.Top - tb.Height + 2 * systemBorder + 4;
                    tb.shownLocation = 0;
                }
                else
                {
                    tb.Top = this.Bottom - 2 * systemBorder - 4;
                    tb.shownLocation = 1;
                }

                // Redraws the loop range, the ticks and the indicator for the new position before
                // combo is set.
                tb.DrawLoopRange();
                tb.DrawTics();
                tb.SetIndicatorPosition();
                tb.combo = true;
            }

            // The timer is enabled even when mainTrackBar is false and nothing was shown.
            TrackBarTimer.Enabled = true;

        }

       
        /// <summary>
        /// Scales positions and sizes by P around the top-left corner of the targeted movie forms.
        /// The targets are the selected forms if any movie or waveform is selected, and every form
        /// otherwise. Waveforms use the same anchor.
        /// </summary>
        private void ProportionalShrink(double P)
        {
            bool targetFlag;
            if (CheckSelectedFormExist()) targetFlag = true;
            else targetFlag = false;

            // フィルタ処理: true の場合は選択されたフォームのみ、false は全フォーム
            List<frmMovie> TargetedForm = (targetFlag == true? GetAllMovies().Where(m => m.selectedFlag == true).ToList(): GetAllMovies().ToList());
            // With no movie to anchor on, nothing is scaled, and that includes waveforms.
            if (!TargetedForm.Any()) return;

            // 左上の基準位置（Top, Left）を取得
            int minTop = TargetedForm.Min(m => m.Top);
            // The anchor's top and left come from separate forms. They are the smallest Top and
            // the smallest Left, so the anchor point stays in place while scaling.
            int minLeft = TargetedForm.Min(m => m.Left);
            foreach (frmMovie m in TargetedForm)
            {
                // For example, with P = 0.5, minLeft = 100, Left = 500 and Width = 640, the form
                // moves to 100 + round(0.5 × 400) = 300 and its width becomes 320.
                m.Left = (int)(Math.Round(P * (m.Left - minLeft)) + minLeft);
                m.Top = (int)(Math.Round(P * (m.Top - minTop)) + minTop);

                m.Width = (int)Math.Round(P * m.Width);
                m.Height = (int)Math.Round(P * m.Height);
                // Width and height are rounded separately, so the ratio is corrected after both
                // have been set.
                m.AdjustAspectRatio(0);

                int tmpThresh = m.GetTmpVideoThresh();
                // Only growth past the form's own threshold marks it dirty and swaps its video
                // path. Shrinking never calls SwapVideoPath.
                if (m.Width > tmpThresh && P > 1)
                {
                    m.dirty = true;
                    m.SwapVideoPath(); 
                }
            }


            //wf4 form wf1 form Fine tune
            for (int i = 0; i < cMaxWaveForm; i++)
            {
                // Slots that were never used or have been closed are skipped.
                if (wf[i] == null || wf[i].IsDisposed) continue;

                // targetFlag == true: 選択フォームのみ、false: 全フォーム
                if (targetFlag)
                {
                    if (wf[i].selectedFlag)
                    {
                        // The offset is measured from the movie forms' minTop and minLeft, so a
                        // waveform above or left of every movie moves further away as it grows and
                        // closer as it shrinks.
                        wf[i].Left = (int)Math.Round(P * (wf[i].Left - minLeft)) + minLeft;
                        wf[i].Top = (int)Math.Round(P * (wf[i].Top - minTop)) + minTop;
                        wf[i].Width = (int)Math.Round(P * wf[i].Width);
                        wf[i].Height = (int)Math.Round(P * wf[i].Height);
                    }
                }
                else
                {
                    // 全フォーム再配置
                    wf[i].Left = (int)Math.Round(P * (wf[i].Left - minLeft)) + minLeft;
                    wf[i].Top = (int)Math.Round(P * (wf[i].Top - minTop)) + minTop;
                    wf[i].Width = (int)Math.Round(P * wf[i].Width);
                    wf[i].Height = (int)Math.Round(P * wf[i].Height);
                   

                }
            }

            // Redraws every frame once after all forms are moved, not once per form.
            RefreshAllFrames();
        }//END OF PROPORTIONAL SHRINK (Private void)


        //END of "SECTIOM BEGIN directly called user function (Private void)
        private void msecTMSI_Click_1(object sender, EventArgs e)
        {
            // Each unit handler unchecks the group, stores the string that DrawCounter switches on
            // and checks its own item, then redraws the counter so the new unit shows at once.
            ClearTimeUnitMenu();
            timeUnit = "mSecond";
            msecTMSI.Checked = true;
            
            this.DrawCounter();
        }

        private void secondTMSI_Click_1(object sender, EventArgs e)
        {
            ClearTimeUnitMenu();
            timeUnit = "Second";
            secondTMSI.Checked = true;

            this.DrawCounter();
        }

        private void minuteTMSI_Click_1(object sender, EventArgs e)
        {
            ClearTimeUnitMenu();
            timeUnit = "Minute";
            minuteTMSI.Checked = true;

            this.DrawCounter();
        }
        //SECTION BEGIN Speed Selection function

        private void pbsSlowMenu_Click(object sender, EventArgs e)
        {
            SetPlaybackSpeed(5);
        }

        private void pbsModerateMenu_Click(object sender, EventArgs e)
        {
            SetPlaybackSpeed(10);
        }

        private void pbsFastMenu_Click(object sender, EventArgs e)
        {
            SetPlaybackSpeed(20);
        }

        private void pbsMaxMenu_Click(object sender, EventArgs e)
        {
            SetPlaybackSpeed(30);
        }

        private void SetPlaybackSpeed(int speed, int interval, ToolStripMenuItem menuItem)
        {
            // All three play timers share one interval, so they stay in step after a speed change.
            playbackSpeed = speed;

            // 全タイマーのインターバルを更新
            timer1.Interval = interval;
            timer2.Interval = interval;
            timer3.Interval = interval;

            ClearPlaybackSpeedMenu();
            menuItem.Checked = true;


        }


        private void ClearPlaybackSpeedMenu()
        {
            ClearMenuChecks(new[] { pbsSlowMenu, pbsModerateMenu, pbsFastMenu, pbsMaxMenu });
        }
        //END of Section begin speed selection function

        //scection begin frmcontrol
        private void tmrFrmControl_Tick(object sender, EventArgs e)
        {

            // The timer is stopped while forms are moved and restarted at the end of the method.
            tmrFrmControl.Enabled = false;

            int controllerMovedDeltaY = 0;
            int controllerMovedDeltaX = 0;

            bool targetFlag = CheckSelectedFormExist();


            // A movie counts as the moved form only when isMovieFormActivated is set and the index
            // is not −1. If both a movie and a waveform qualify, the movie's offset is used.
            bool lastMovedFormExists = (isMovieFormActivated && lastMovedForm != -1);
            bool lastMovedWaveFormExists = (isWaveFormActivated && lastMovedWaveForm != -1);

            if (lastMovedFormExists)
            {
                frmMovie lastTemp = fM[lastMovedForm];
                // The offset is the form's current position minus its stored player position. For
                // example, Top 250 with playerTop 200 moves the other targets down by 50.
                controllerMovedDeltaY = lastTemp.Top - lastTemp.playerTop;
                controllerMovedDeltaX = lastTemp.Left - lastTemp.playerLeft;
            }
            else if (lastMovedWaveFormExists)
            {
                WaveForm lastTemp = wf[lastMovedWaveForm];
                controllerMovedDeltaY = lastTemp.Top - lastTemp.chartTop;
                controllerMovedDeltaX = lastTemp.Left - lastTemp.chartLeft;
            }


            if (lastMovedFormExists)
            {
                // The dragged movie is not moved again, but the location of every live movie is
                // stored, the dragged one included.
                for (int i = 0; i <= openedMovieNumber; i++)
                {
                    if (fM[i] != null && !fM[i].IsDisposed)
                    {
                        // When some form is selected, only selected forms follow. Otherwise every
                        // form follows.
                        if (!(i == lastMovedForm))
                        {
                            if (targetFlag == false)
                            {
                                fM[i].Top += controllerMovedDeltaY;
                                fM[i].Left += controllerMovedDeltaX;

                            }
                            else if (fM[i].selectedFlag == true)
                            {
                                fM[i].Top += controllerMovedDeltaY;
                                fM[i].Left += controllerMovedDeltaX;
                            }
                        }
                        // LayoutManager.StoreFormLocation is called on each live movie whether or
                        // not it moved.
                        LayoutManager.StoreFormLocation(fM[i]);
                    }
                }
            }

            if (lastMovedFormExists || lastMovedWaveFormExists)
            {
                for (int i = 0; i < cMaxWaveForm; i++)
                {
                    if (wf[i] != null && !wf[i].IsDisposed)
                    {
                        // A waveform is excluded only when it is the dragged one. When a movie was
                        // dragged, every live waveform follows.
                        if (!(lastMovedWaveFormExists && (i == lastMovedWaveForm)))
                        {
                            if (targetFlag == false)
                            {
                                wf[i].Top += controllerMovedDeltaY;
                                wf[i].Left += controllerMovedDeltaX;
                            }
                            else if (wf[i].selectedFlag == true)
                            {
                                wf[i].Top += controllerMovedDeltaY;
                                wf[i].Left += controllerMovedDeltaX;
                            }
                        }
                        wf[i].StoreFormLocation();
                    }
                }
            }

            // flag reset
            for (int i = 0; i <= openedMovieNumber; i++)
            {
                // The moved flags are cleared on each tick, and forms marked aligned are
                // re-aligned against the others.
                if (fM[i] != null && !fM[i].IsDisposed)
                {
                    fM[i].movedFlag = false;
                    if (fM[i].alignedFlag)
                        AlignForms(i);  // if needed, aligned the other frmMovie
                }
            }

            for (int i = 0; i < cMaxWaveForm; i++)
            {
                if (wf[i] != null && !wf[i].IsDisposed)
                    wf[i].movedFlag = false;
            }

            tmrFrmControl.Enabled = true;
        }

        /// <summary>
        /// Returns true if any movie or waveform is selected. This switches the move and scale
        /// commands from all forms to only the selected ones.
        /// </summary>
        private bool CheckSelectedFormExist()
        {
            if (GetAllMovies().Any(m => m.selectedFlag == true) ||
                GetAllWaveForms().Any(w => w.selectedFlag == true))
                return true;
            else
                return false;
        }

        private void AlignForms(int targetForm)
        {
            // Passes the form array, the last used index, the form to align against, the align
            // distance and the border size to AlignManager.
            AlignManager.AlignForms(fM, openedMovieNumber, targetForm, TmpAlignDistance, borderSize);
        }


        //END OF FRM CONTROLLER

        private void copyScreenTMSI_Click(object sender, EventArgs e)
        {
            // This uses lastActivateForm without checking it. The index must point to a live form
            // with an image; with no video open there is none.
            if (openedMovieNumber < 0) return;
            Clipboard.SetImage(fM[lastActivateForm].pictureBox1.Image);
        }



        private void editVideoPropertyTMSI_Click(object sender, EventArgs e)
        {
            fM[lastActivateForm].ShowVideoProperty();
        }


        private void FrmController_SizeChanged(object sender, EventArgs e) // minimize all others when this form is minimized.
        {

            // Only Minimized and Normal are handled. A change to Maximized neither hides nor shows
            // the other windows.
            if (this.WindowState == FormWindowState.Minimized)
            {
                for (int i = 0; i <= openedMovieNumber; i++)
                {
                    if (fM[i] != null && !fM[i].IsDisposed)
                        fM[i].Hide();
                }
                if (largeCounter)
                    lc.Hide();
                if (mainTrackBar)
                    tb.Hide();
                for (int i = 0; i < cMaxWaveForm; i++)
                {
                    // Only waveforms with usingFlag set are hidden, and only those are shown
                    // again.
                    if (wf[i] != null && !wf[i].IsDisposed)
                        if (wf[i].usingFlag == true)
                            wf[i].Visible = false;
                }
            }
            else if (this.WindowState == FormWindowState.Normal)
            {
                for (int i = 0; i <= openedMovieNumber; i++)
                {
                    if (fM[i] != null && !fM[i].IsDisposed)
                        fM[i].Show();
                }
                if (largeCounter)
                    lc.Show();
                if (mainTrackBar)
                    tb.Show();
                for (int i = 0; i < cMaxWaveForm; i++)
                {
                    if (wf[i] != null && !wf[i].IsDisposed)
                        if (wf[i].usingFlag == true)
                            wf[i].Visible = true;
                }
            }
        }//END OF FRM SIZE CHANGED PRIVATE VOID.
        private void resetVideoLocationTMSI_Click(object sender, EventArgs e)
        {
            int[] tmpTopGrid = new int[cMaxFileNum];
            int[] tmpLeftGrid = new int[cMaxFileNum];
            for (int i = 0; i < cMaxFileNum; i++)
            {
                // 9999 fills unused slots so they do not win the Min below. A live form further
                // than 9999 px from the origin would still be larger.
                tmpTopGrid[i] = 9999;
                tmpLeftGrid[i] = 9999;
            }
            for (int i = 0; i <= openedMovieNumber; i++)
            {
                if (fM[i] != null && !fM[i].IsDisposed)
                {
                    tmpTopGrid[i] = fM[i].Top;
                    tmpLeftGrid[i] = fM[i].Left;
                }
            }
            // All live movies move by the same amount, so the top-most and left-most edges land on
            // 0. For example, Tops of 120 and 300 become 0 and 180.
            int minimumTopGrid = tmpTopGrid.Min();
            int minimumLeftGrid = tmpLeftGrid.Min();
            for (int i = 0; i <= openedMovieNumber; i++)
            {
                if (fM[i] != null && !fM[i].IsDisposed)
                {
                    fM[i].Top = fM[i].Top - minimumTopGrid;
                    fM[i].Left = fM[i].Left - minimumLeftGrid;
                }
            }
        }

        private void layoutAssistTMSI_Click(object sender, EventArgs e)
        {
            // Toggles autoLayout and keeps the menu check equal to it.
            if (autoLayout)
            {
                autoLayout = false;
                layoutAssistMenu.Checked = false;
            }
            else
            {
                autoLayout = true;
                layoutAssistMenu.Checked = true;
            }
        }

        private void selectAllVideoMenu_Click(object sender, EventArgs e)
        {
            SelectAllFrames();
            // Frames are redrawn so the new selection shows.
            RefreshAllFrames();
        }

        private void SelectAllFrames()
        {
            foreach (var m in GetAllMovies())
                m.selectedFlag = true;

            foreach (var w in GetAllWaveForms())
                w.selectedFlag = true;
        }

        private void deselectAllMenu_Click(object sender, EventArgs e)
        {
            DeselectAllFrames();
            RefreshAllFrames();
        }

        private void DeselectAllFrames()
        {
            foreach (var m in GetAllMovies())
                m.selectedFlag = false;

            // Only waveforms that are already selected are cleared, so after this no waveform is
            // selected.
            foreach (var w in GetSelectedWaveForms())
                w.selectedFlag = false;
        }
        private void SaveProjectAsVideo(string savePath, string filetype)
        {
            // Gaps in fM are removed before export by reloading the project.
            if (CheckEmptyForm()) RenumFMIndex();

            List<frmMovie> formArr = GetAllMovies().ToList();
            if (!formArr.Any()) return;

            // The box covers the picture areas, not the window frames: each form is shifted by
            // titleHeight and borderSize. For example, with borderSize 8, Lefts of 100 and 400,
            // and 320-px pictures, the box runs from 108 to 728.
            int firstTop = formArr.Min(m => m.Top + titleHeight);
            int firstLeft = formArr.Min(m => m.Left + borderSize);
            int finalRight = formArr.Max(m => m.Left + borderSize + m.pictureBox1.Width);
            int finalBottom = formArr.Max(m => m.Top + titleHeight + m.pictureBox1.Height);

            Rectangle lastRect = new Rectangle(firstLeft, firstTop, finalRight - firstLeft, finalBottom - firstTop);
            MovieService.ExportVideo(this, formArr, savePath, filetype, lastRect);
        }

        private void duplicateVideoFileTMSI_Click(object sender, EventArgs e)
        {
            duplicateVideo = true;
        }

        private void exportProjectAsMp4TMSI_Click(object sender, EventArgs e)
        {
            SaveFileDialog SFD1 = new SaveFileDialog();
            // The dialog prompts before overwriting, requires an existing folder and adds .mp4 if
            // no extension is typed.
            SFD1.FileName = "New Movie File.mp4";
            SFD1.InitialDirectory = SettingsManager.GetWorkFolder();
            SFD1.Filter = "MP4 File(*.mp4)|*.mp4|All files(*.*)|*.*";
            SFD1.FilterIndex = 1;
            SFD1.Title = "Enter Save name.";
            SFD1.RestoreDirectory = true;
            SFD1.OverwritePrompt = true;
            SFD1.CheckPathExists = true;
            SFD1.AddExtension = true;
            if (SFD1.ShowDialog() == DialogResult.OK)
            {
                SaveProjectAsVideo(SFD1.FileName, "mp4");
            }
        }

        private void exportProjectAsPngMenu_Click(object sender, EventArgs e)
        {
            SaveFileDialog SFD1 = new SaveFileDialog();
            // The name is a header name. It is passed on without an added extension, without an
            // overwrite prompt and without a check that the path exists.
            SFD1.FileName = "New Png Header Name";
            SFD1.InitialDirectory = SettingsManager.GetWorkFolder();
            SFD1.Filter = "PNG File(*.png)|*.png|All files(*.*)|*.*";
            SFD1.FilterIndex = 1;
            SFD1.Title = "Enter Save name of Header.";
            SFD1.RestoreDirectory = true;
            SFD1.OverwritePrompt = false;
            SFD1.CheckPathExists = false;
            SFD1.AddExtension = false;
            if (SFD1.ShowDialog() == DialogResult.OK)
            {
                SaveProjectAsVideo(SFD1.FileName, "png");
            }
        }

        private void clipboardAllFrameMenu(object sender, EventArgs e)
        {
            // Renumbering runs first, when any slot up to openedMovieNumber is null or disposed.
            if (CheckEmptyForm()) RenumFMIndex();
            // With no video open there is nothing to copy.
            if (openedMovieNumber < 0) return;
            // One entry per index up to openedMovieNumber. A slot that is skipped below keeps 0 in
            // all four arrays.
            int[] fmTop = new int[openedMovieNumber + 1];
            int[] fmLeft = new int[openedMovieNumber + 1];
            int[] fmRight = new int[openedMovieNumber + 1];
            int[] fmBottom = new int[openedMovieNumber + 1];
            for (int i = 0; i <= openedMovieNumber; i++)
            {
                if (fM[i] != null && !fM[i].IsDisposed)
                {
                    fmTop[i] = fM[i].Top + titleHeight;
                    fmLeft[i] = fM[i].Left + borderSize;
                    fmRight[i] = fmLeft[i] + fM[i].pictureBox1.Width;
                    fmBottom[i] = fmTop[i] + fM[i].pictureBox1.Height;
                }
            }
            // For example, picture boxes at x = 108 and 408, each 320 wide, give firstLeft 108,
            // finalRight 728 and a width of 620. The second image is drawn at x = 300.
            int firstTop = fmTop.Min();
            int firstLeft = fmLeft.Min();
            int finalRight = fmRight.Max();
            int finalBottom = fmBottom.Max();
            int tmpWidth = finalRight - firstLeft;
            int tmpHeight = finalBottom - firstTop;

            // The bitmap stays undisposed: the clipboard keeps it, and Mono reads it at each paste.
            Bitmap bitmap1 = new Bitmap(tmpWidth, tmpHeight);
            using Graphics g1 = Graphics.FromImage(bitmap1);
            // A white fill shows in gaps between the frames inside the bounding box.
            g1.FillRectangle(Brushes.White, 0, 0, tmpWidth, tmpHeight);
            for (int i = 0; i <= openedMovieNumber; i++)
            {
                if (fM[i] != null && !fM[i].IsDisposed)
                    g1.DrawImage(fM[i].pictureBox1.Image, fM[i].Left + borderSize - firstLeft, fM[i].Top + titleHeight - firstTop, fM[i].pictureBox1.Width, fM[i].pictureBox1.Height);
            }
            Clipboard.SetImage(bitmap1);

        }

        public void RenumFMIndex()
        {
            // The temporary project path in the work folder, passed to ReindexTemporary.
            string workDir = Path.Combine(SettingsManager.GetWorkFolder(), "___Tmp___.fvp");

            string newFVP = ProjectService.ReindexTemporary(this, workDir);
            if (!string.IsNullOrEmpty(newFVP) && File.Exists(newFVP))
            {
                ClearFormInstace();
                openedMovieNumber = -1;
                // openedMovieNumber is set to −1, the value used in this file for "no video open",
                // before the renumbered project is read back in.
                ProjectService.ReadFVPFiles(this, newFVP);
                // The temporary project is deleted after it is read. A failed delete is ignored.
                try { File.Delete(newFVP); } catch { }
            }
        }

        private bool CheckEmptyForm()
        {
            bool checkEmptyFM = false;

            // Returns true if any slot from 0 to openedMovieNumber is null or disposed. With
            // openedMovieNumber at −1 the loop does not run and the result is false.
            for (int i = 0; i <= openedMovieNumber; i++)
            {
                if (fM[i] == null || fM[i].IsDisposed)
                    checkEmptyFM = true;
            }
            return checkEmptyFM;
        }

        private void showMainTrackMenu_Click(object sender, EventArgs e)
        {
            TrackbarShowNoshow();
            // The new state goes into TmpTrackBar, which saveDefaultMenu_Click writes to
            // dMainTrackBar.
            TmpTrackBar = mainTrackBar;
        }

        private void saveDefaultMenu_Click(object sender, EventArgs e)
        {
            frmDefaultSetting frmSetDlg = new frmDefaultSetting();
            frmSetDlg.ShowDialog();
            // After the modal dialog closes, the speed menu and timers are reapplied for whatever
            // playbackSpeed now holds.
            SetPlaybackSpeed(playbackSpeed);

            Settings.Default.dWidth = TmpWidth;
            Settings.Default.dHeight = TmpHeight;
            Settings.Default.dFrameRate = TmpFrameRate;
            Settings.Default.dTriggerFrame = TmpTriggerFrame;
            Settings.Default.dGamma = TmpGamma;
            Settings.Default.dHorLine = TmpHorLine;
            Settings.Default.dVirLine = TmpVirLine;
            Settings.Default.dVirLineColor = TmpVirLineColor;
            Settings.Default.dHorLineColor = TmpHorLineColor;
            Settings.Default.dHorLine_Loc_Y = TmpHorLine_Loc_Y;
            Settings.Default.dVirLine_Loc_X = TmpVirLine_Loc_X;
            Settings.Default.dWorkFolder = TmpWorkFolder;
            Settings.Default.dPlayBackSpeed = playbackSpeed;
            Settings.Default.dAlignDistance = TmpAlignDistance;
            Settings.Default.dLayoutMode = LayoutMode;
            Settings.Default.dVideoThresh1 = tmpVideoThresh1;
            Settings.Default.dManyVideoNo = tmpManyVideoNo;
            Settings.Default.dMaxCorners = MaxCorners;
            Settings.Default.dMinDistance = MinDistance;
            Settings.Default.dQualityLevel = QualityLevel;
            Settings.Default.dBlockSize = BlockSize;
            Settings.Default.dK = KValue;
            Settings.Default.dWinSize = WinSize;
            Settings.Default.dMaxLevel = MaxLevel;
            Settings.Default.dExpertMode = TmpExpertMode;
            Settings.Default.dViewSimpleMode = viewModeSimple;
            Settings.Default.dViewExpertMode = viewModeExpert;
            Settings.Default.dLargeStep = TmpLargeStep;
            Settings.Default.dMainTrackBar = TmpTrackBar;
            Settings.Default.dLargeCounter = TmpLargeCounter;
            // dLayoutMode is assigned twice. This later assignment, TmpLayoutMode, is the value
            // that is saved.
            Settings.Default.dLayoutMode = TmpLayoutMode;
            Settings.Default.Save();

            // The work folder path is also written as UTF-8 text to a file in the user's Documents
            // folder.
            File.WriteAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "XFormViwer.info"), TmpWorkFolder, Encoding.UTF8);

            // The dialog is disposed only at the end, after every setting has been saved and the
            // file written.
            frmSetDlg.Dispose();
        }
    }
}
