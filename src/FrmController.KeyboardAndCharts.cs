
/*
 * Handles the controller window's menu clicks, keyboard input and polling timers, and fans each
 * action out to the movie and waveform windows it manages. A repeating timer polls a queue file in
 * the temporary work folder and loads the project or video it names. Key-down dispatches through a
 * table keyed by (key, modifiers), key-up performs single steps and loop or trigger marks, and a
 * second timer repeats arrow and Escape actions while a key stays held past a threshold;
 * pressedKeys and keyPressTimes are shared by all three. Three display timers redraw the counter
 * on every tick but refresh frames only when the controller time changed and their own window has
 * focus. Most handlers act on the selected movies, or on every movie when none is selected.
 */
namespace avitest04
{
    public partial class FrmController : Form
    {
        #region [Menu Events]
        /// <summary>
        /// Toggles the menu check and applies the same TopMost value to this form, lc and tb
        /// together, so the three always share one stacking state.
        /// </summary>
        private void topMostMenu_Click(object sender, EventArgs e)
        {
            if (topMostMenu.Checked)
            {
                topMostMenu.Checked = false;
                TopMost = false;
                lc.TopMost = false;
                tb.TopMost = false;
            }
            else
            {
                topMostMenu.Checked = true;
                TopMost = true;
                lc.TopMost = true;
                tb.TopMost = true;
            }
        }
        private void tmrAddFiles_Tick(object sender, EventArgs e)
        {
            // The timer is disabled while the tick runs, so a slow load or a dialog opened inside
            // it cannot let another tick start on top of this one; it is re-enabled on the last
            // line.
            tmrAddFiles.Enabled = false;
            // A pending duplicate request takes the whole tick: the queue file is not read until
            // the next tick.
            if (duplicateVideo)
            {
                Services.MovieService.DuplicateMovie(this, duplicateFormIndex);
                duplicateVideo = false;
            }
            else
            {
                string sessionFile = Services.SessionService.ProcessQueueFile(TmpWorkFolder);
                // ProcessQueueFile may return an empty string; only a path that exists on disk is
                // loaded.
                if (!string.IsNullOrEmpty(sessionFile) && File.Exists(sessionFile))
                {
                    string ext = Path.GetExtension(sessionFile).ToLowerInvariant();
                    if (ext == ".fvp")
                    {
                        // The current movies are cleared before reading, so a loaded project
                        // replaces the session rather than adding to it, and the view is rebuilt
                        // after the read.
                        ClearFormInstace();
                        Services.ProjectService.ReadFVPFiles(this, sessionFile);
                        ChangeControllerView();
                        if (expertMode)
                        {
                            // Trying WaveForms File Exists
                            string waveForms = Path.ChangeExtension(sessionFile, ".fwp");
                            // Path.ChangeExtension replaces only the extension, so "show.fvp"
                            // looks for "show.fwp" in the same folder; a missing file is skipped
                            // without a message.
                            if (File.Exists(waveForms))
                            {
                                Services.ProjectService.LoadWaveProject(this, waveForms);
                            }
                        }
                    }
                    else if (new[] { ".avi", ".mp4", ".m4v", ".mpg", ".mpeg" }.Contains(ext))
                    {
                        // The extension was lower-cased above, so ".MP4" matches too; any other
                        // extension loads nothing but still runs the two calls below.
                        LoadMovieFile(sessionFile);
                    }

                    // These run for every existing queued file, whatever its extension.
                    CheckMaxMinValues();
                    BringToFrontAllForms();
                }

                // The warning appears once per stretch of off-screen ticks: outOfScreenMsgShown
                // stays true until a tick sees outOfScreen false, and only then can the message
                // show again.
                if (outOfScreen)
                {
                    if (!outOfScreenMsgShown)
                    {
                        ShowOutOfScreenMessage();
                    }
                    outOfScreen = false;
                }
                else
                {
                    outOfScreenMsgShown = false;
                }
            }
            tmrAddFiles.Enabled = true;
        }

        private void ShowOutOfScreenMessage()
        {
            var msg = new frmMyMessageBox("Some Video Forms are Off Screen.", 4000)
            {
                Height = 80,
                BackColor = Color.MistyRose,
                StartPosition = FormStartPosition.Manual,
                Top = this.Top
            };

            // Same placement rule as the lc window: to the right of the controller when its right
            // edge is left of 95% of the working area's right edge, otherwise to the left,
            // overlapping by borderSize. Example: working area right 1920 gives a limit of 1824; a
            // controller right edge of 1500 puts the message at Left = 1500 - borderSize.
            var screen = Screen.FromControl(this);
            if (this.Right < screen.WorkingArea.Right * 0.95)
            {
                msg.Left = this.Right - borderSize;
            }
            else
            {
                msg.Left = this.Left - msg.Width + borderSize;
            }

            msg.TopMost = true;
            msg.Show();
            // Recorded here so the polling tick does not show it again.
            outOfScreenMsgShown = true;
        }
        
        private void aboutFVMenu_Click(object sender, EventArgs e)
        {
            // TopMost is dropped while the modal banner is open so the controller cannot cover it,
            // and it is restored afterwards only if it was set before.
            bool isTopMost = false;
            if (TopMost)
            {
                isTopMost = true;
                TopMost = false;
            }

            frmTitleBanner aboutForm = new frmTitleBanner();
            aboutForm.timer1.Interval = 6000;
            aboutForm.ShowDialog();
            // A form shown with ShowDialog is not disposed when it closes, so it is disposed here.
            aboutForm.Dispose();

            if (isTopMost) TopMost = true;
        }
        private void showTopMostMenu_Click(object sender, EventArgs e)
        {
            BringToFrontAllForms();
        }

        public void BringToFrontAllForms()
        {
            // Setting TopMost true and then false raises a form to the top of the z-order without
            // pinning it there. Each later call raises its form above the earlier ones, so movies
            // end up below waveforms, and both end up below the controller, lc and tb.
            foreach (var movie in GetAllMovies())
                FlashTopMost(movie);

            if (expertMode)
            {
                foreach (var wave in GetAllWaveForms())
                    FlashTopMost(wave);   // FlashTopMost is a helper that warps TopMost true→false
            }

            FlashTopMost(this);          // Controller
            FlashTopMost(lc);            // Large counter
            FlashTopMost(tb);            // Trackbar

            TopMost = true;   // 最後讓 Controller 壓在最上層

            // Null, disposed and hidden forms are skipped, so closed windows are neither touched
            // nor brought back into view.
            static void FlashTopMost(Form? f)
            {
                if (f is not null && !f.IsDisposed && f.Visible)
                {
                    f.TopMost = true;
                    f.TopMost = false;
                }
            }
        }
        private void fileMenu_Click(object sender, EventArgs e)
        {
            // Enabled states are recomputed on each opening of the File menu. The export items
            // need expert mode and an openedMovieNumber above -1; the project items need only the
            // movie number.
            if (expertMode)
            {
                if (openedMovieNumber > -1)
                {
                    exportProjectAsMp4Menu.Enabled = true;
                    exportProjectAsPngMenu.Enabled = true;

                }
                else
                {
                    exportProjectAsMp4Menu.Enabled = false;
                    exportProjectAsPngMenu.Enabled = false;
                }
            }
            else
            {
                exportProjectAsMp4Menu.Enabled = false;
                exportProjectAsPngMenu.Enabled = false;
            }


            if (openedMovieNumber > -1)
            {
                clearProjectMenu.Enabled = true;
                saveProjectFileMenu.Enabled = true;
            }
            else
            {
                clearProjectMenu.Enabled = false;
                saveProjectFileMenu.Enabled = false;
            }

            // The reopen item is enabled only while deletedPath has entries;
            // MenuShowClosedVideo_Click empties the list.
            if (deletedPath.Count != 0)
            {
                MenuShowClosedVideo.Enabled = true;
            }
            else
            {
                MenuShowClosedVideo.Enabled = false;
            }


            if (openedMovieNumber > -1)
            {
                duplicateVideoFileMenu.Enabled = true;
            }
            else
            {
                duplicateVideoFileMenu.Enabled = false;
            }
        }     

        #endregion
        
        #region [Initialization]
        private void FrmController_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Auto-save last session to LastSession.fvp in work folder
            string lastSessionPath = Path.Combine(Services.SettingsManager.GetWorkFolder(), "LastSession.fvp");
            // This runs after the window has closed, so the saved session reflects the
            // controller's state at exit.
            Services.ProjectService.SaveFVPFiles(this, lastSessionPath);
        }
        private void FrmController_Move(object sender, EventArgs e)
        {
            // The position is stored on every move, so ControllerTop and ControllerLeft always
            // hold the latest location.
            ControllerTop = this.Top;
            ControllerLeft = this.Left;
        }

        #endregion

        #region [Keyboard Inputs]


        private void tmrKeyCheck_Tick(object sender, EventArgs e)
        {
            // Each tick, every key in the table that is still held and was first pressed at least
            // longPressThreshold ago fires again, so holding Right steps one frame per tick. The
            // timer is off during the tick so an action cannot overlap the next tick.
            tmrKeyCheck.Enabled = false;

            // One timestamp is used for every key in this tick, so all keys are judged against the
            // same moment.
            var currentTime = DateTime.Now;

            // The table is rebuilt each tick, so it reads the current TmpLargeStep. Held Up and
            // Down repeat with half of it under integer division: TmpLargeStep 10 repeats in steps
            // of 5, and 5 gives 2. A single release steps the full value in KeyUp.
            var keyActions = new[]
            {
                (Keys.Right, new Action(() => StepFwd(1))),
                (Keys.Left, new Action(() => StepFwd(-1))),
                (Keys.Up, new Action(() => StepFwd(-TmpLargeStep / 2))),
                (Keys.Down, new Action(() => StepFwd(TmpLargeStep / 2))),
                (Keys.Escape, new Action(() => StepTriggerFrame()))
            };

            foreach (var (key, action) in keyActions)
            {
                if (pressedKeys.Contains(key) && keyPressTimes.TryGetValue(key, out var startTime) &&
                    (currentTime - startTime) >= longPressThreshold)
                {
                    action();
                }
            }
            tmrKeyCheck.Enabled = true;
        }
        private void FrmController_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Record key press for long press detection
            if (!pressedKeys.Contains(e.KeyCode))
            {
                // Only the first KeyDown of a press stores its time; while a key is held,
                // auto-repeat sends more KeyDown events, and overwriting the time would restart
                // the long-press clock so the threshold would never be reached.
                pressedKeys.Add(e.KeyCode);
                keyPressTimes[e.KeyCode] = DateTime.Now;
            }

            isMovieFormActivated = false;

            // The lookup needs the exact pair, so X, Ctrl+X and Ctrl+Shift+X are separate entries.
            var keyTuple = (e.KeyCode, e.Modifiers);
            if (_keyActions.TryGetValue(keyTuple, out Action? action))
            {
                bool handled = false;
                // An expert action outside expert mode is skipped and the key is left unhandled,
                // so it continues through normal key processing.
                if (IsExpertAction(keyTuple))
                {
                    if (expertMode)
                    {
                        action();
                        handled = true;
                    }
                }
                else
                {
                    action();
                    handled = true;
                }

                if (handled)
                {
                    e.Handled = true;
                    // SuppressKeyPress also stops the KeyPress event, so a handled key is not
                    // typed into the focused control.
                    e.SuppressKeyPress = true;
                }
            }
        }

        private bool IsExpertAction((Keys key, Keys modifiers) keyTuple)
        {
            // HasFlag(Control | Shift) needs both bits, so Ctrl alone or Shift alone does not
            // count, while any combination containing Alt does. Any other pair is expert only when
            // _expertActions lists it.
            return keyTuple.modifiers.HasFlag(Keys.Control | Keys.Shift) || 
                   keyTuple.modifiers.HasFlag(Keys.Alt) ||
                   _expertActions.Contains(keyTuple);
        }

        private void HandlePanMovies(bool isHorizontal, int factor)
        {
            var movies = GetSelectedMoviesOrAll();
            if (!movies.Any()) return;

            foreach (var movie in movies)
            {
                // The shift is a fraction of each movie's own size: aviWidth 640 with factor 8
                // moves 80. A negative factor reverses the direction, and the horizontal sign is
                // also negated for a mirrored movie.
                float amount = (float)(isHorizontal ? movie.aviWidth : movie.aviHeight) / factor;
                if (isHorizontal)
                    movie.oX += movie.mirrorImage ? -amount : amount;
                else
                    movie.oY += amount;

                movie.dirty = true;
                movie.SwapVideoPath();
                // Each movie is redrawn at its current frame right after its offset changes.
                movie.RefreshFrame(movie.currentFrame);
            }
        }

        private void HandleLoopPlay()
        {
            LoopPlayExec();
        }

        private void HandleToggleLargeCounter()
        {
            LargeCounterShowNoshow();
        }

        private void HandleToggleTrackBar()
        {
            TrackbarShowNoshow();
        }

        private void HandleSetAllDirty()
        {
            // Marks the movies dirty and calls SwapVideoPath without redrawing them, unlike
            // HandlePanMovies.
            var movies = GetSelectedMoviesOrAll();
            if (!movies.Any()) return;

            foreach (var movie in movies)
            {
                movie.dirty = true;
                movie.SwapVideoPath();
            }
        }

        private void HandleToggleWaveForm()
        {
            // One flag drives every non-null entry of wf and waveFormTimer, so the timer runs only
            // while they are shown.
            waveForm = !waveForm;
            foreach (var w in wf.Where(x => x != null))
            {
                w.Visible = waveForm;
            }
            waveFormTimer.Enabled = waveForm;
        }

        private void HandleMoveForms(Keys direction)
        {
            // Coarse move of 10 pixels; HandleMoveFormsFine moves 1 pixel.
            HandleMoveFormsInternal(direction, 10);
        }

        private void HandleMoveFormsFine(Keys direction)
        {
            HandleMoveFormsInternal(direction, 1);
        }

        private void HandleMoveFormsInternal(Keys direction, int step)
        {
            // Movies fall back to all when none is selected, but waveforms move only when
            // selected. With nothing selected, every movie moves and no waveform does. Keys other
            // than the four arrows change nothing.
            var movies = GetSelectedMoviesOrAll();
            var waves = GetSelectedWaveForms();

            foreach (var movie in movies)
            {
                Move(movie);
            }

            foreach (var wave in waves)
            {
                Move(wave);
            }

            void Move(Form form)
            {
                switch (direction)
                {
                    case Keys.Right: form.Left += step; break;
                    case Keys.Left: form.Left -= step; break;
                    case Keys.Down: form.Top += step; break;
                    case Keys.Up: form.Top -= step; break;
                }
            }
        }

        private void HandleSetTriggerFrameToCurrent()
        {
            foreach (var movie in GetSelectedMoviesOrAll())
            {
                // Overwrites each movie's trigger frame with the frame it is showing now.
                movie.triggerFrame = movie.currentFrame;
            }
        }

        private void HandleChangeGamma(double delta)
        {
            foreach (var movie in GetSelectedMoviesOrAll())
            {
                // The delta is added without a bound here; all frames are refreshed once after the
                // loop rather than once per movie.
                movie.cGamma += delta;
                movie.set_gamma();
            }
            RefreshAllFrames();
        }

        private void HandleSetStepTime(int time)
        {
            stepTime = time;
        }

        private void HandleSetExpertMode(bool mode)
        {
            expertMode = mode;
            // The view is rebuilt after every mode change so the layout matches the new mode.
            ChangeControllerView();
        }

        private void HandleToggleExpertMode()
        {
            HandleSetExpertMode(!expertMode);
        }

        private void HandleSetLayoutMode(int mode)
        {
            LayoutMode = mode;
        }

        private void HandleCompressAllVideos()
        {
            CompressAllVideos();
        }

        private void HandleSelectAll()
        {
            SelectAllFrames();
            RefreshAllFrames();
        }

        private void HandlePlayBackward()
        {
            // While timer2 runs, the key stops all timers; otherwise it starts backward play, so
            // one key both starts and stops.
            if (timer2.Enabled)
            {
                StopTimers();
            }
            else
            {
                PlayBackwardExec();
            }
        }

        private void HandleEnlargeFrames()
        {
            // As in HandleMoveFormsInternal, waveforms change only when selected.
            var movies = GetSelectedMoviesOrAll();
            var waves = GetSelectedWaveForms();

            foreach (var movie in movies) movie.EnlargeFrame();
            foreach (var wave in waves) wave.EnlargeFrame();
        }

        private void HandleShrinkFrames()
        {
            var movies = GetSelectedMoviesOrAll();
            var waves = GetSelectedWaveForms();

            foreach (var movie in movies) movie.ShrinkFrame();
            foreach (var wave in waves) wave.ShrinkFrame();
        }

        private void HandleProportionalShrink(double rate)
        {
            ProportionalShrink(rate);
        }

        private void HandlePlayForward()
        {
            PlayForwardExec();
        }

        private void HandleShowContextMenu()
        {
            // The point is relative to the controller's client area, so the menu opens at a fixed
            // offset from its top-left corner.
            CmController.Show(this, new Point(20, 20));
        }

        private void HandleCycleViewMode()
        {
            if (expertMode)
            {
                // Expert views cycle between 2 and 3: 3 becomes (3+1)%4 = 0, which is raised to 2,
                // and 0 or 1 also go to 2. Simple views alternate between 0 and 1.
                viewModeExpert = (viewModeExpert + 1) % 4;
                if (viewModeExpert < 2) viewModeExpert = 2;
            }
            else
            {
                viewModeSimple = (viewModeSimple + 1) % 2;
            }
            ChangeControllerView();
        }

        private void HandleSetLoop(bool isStart)
        {
            // Key-down only swaps the button image; on release FrmController_KeyUp records the
            // loop time and swaps the image back.
            if (isStart)
                SwapButtonImage(PbxLoopStart, avitest04.Properties.Resources._05b);
            else
                SwapButtonImage(PbxLoopEnd, avitest04.Properties.Resources._06b);
        }

        private void HandleGoToTriggerFrame()
        {
            SwapButtonImage(PbxTriggerFrame, avitest04.Properties.Resources._13b);
        }

        private void HandleEscape()
        {
            // The first Escape stops any running playback; a second one, with no timer running,
            // clears the selection and the copy source and destination.
            if (timer1.Enabled || timer2.Enabled || timer3.Enabled)
            {
                StopTimers();
                stopTimerIconRefresh();
            }
            else
            {
                DeselectAllFrames();
                xMovieSrcIndex = -1;
                xMovieDestIndex = -1;
                isCopied = false;
                RefreshAllFrames();
            }
        }

        private IEnumerable<frmMovie> GetSelectedMoviesOrAll()
        {
            // The result is a list, so callers get a fixed snapshot, and selection changes made
            // while they loop do not affect it.
            var selected = GetSelectedMovies().ToList();
            return selected.Any() ? selected : GetAllMovies().ToList();
        }

        private void FrmController_KeyUp(object sender, KeyEventArgs e)
        {
            // Remove from pressed keys
            if (pressedKeys.Contains(e.KeyCode))
            {
                // Removal comes before the modifier check, so a key released while Ctrl, Alt or
                // Shift is held still ends its long press.
                pressedKeys.Remove(e.KeyCode);
                keyPressTimes.Remove(e.KeyCode);
            }
            
            if (e.Control || e.Alt || e.Shift) return; // Ignore key up if modifiers were involved in the press

            // Each release steps once: Left and Right by one frame, Down and Up by TmpLargeStep.
            // This happens even after a long press has already repeated steps.
            if (e.KeyCode == Keys.Left)
            {
                StepFwd(-1);
            }
            if (e.KeyCode == Keys.Right)
            {
                StepFwd(1);
            }
            if (e.KeyCode == Keys.Down)
            {
                StepFwd(TmpLargeStep);
            }
            if (e.KeyCode == Keys.Up)
            {
                StepFwd(-TmpLargeStep);
            }
            

            // Open Bracket
            if (e.KeyCode == Keys.OemOpenBrackets)
            {
                // Bracket keys do nothing in simple mode; the return ends the handler.
                if (!expertMode) return;
                SwapButtonImage(PbxLoopStart, avitest04.Properties.Resources._05a);
                // The loop start is the controller time at release, and tb is repainted only when
                // visible.
                loopStartTime = ControllerTime;
                if (tb.Visible)
                {
                    tb.DrawLoopRange();
                    tb.DrawTics();
                }
            }
            // Closed Bracket 
            else if (e.KeyCode == Keys.OemCloseBrackets)
            {
                if (!expertMode) return;
                SwapButtonImage(PbxLoopEnd, avitest04.Properties.Resources._06a);

                loopEndTime = ControllerTime;

                if (tb.Visible)
                {
                    tb.DrawLoopRange();
                    tb.DrawTics();

                }
            }
            else if (e.KeyCode == Keys.Home || e.KeyCode == Keys.Enter || e.KeyCode == Keys.D0)
            {
                // Home, Enter and the main-row 0 key all jump to the trigger frame.
                SwapButtonImage(PbxTriggerFrame, avitest04.Properties.Resources._13a);
                StepTriggerFrame();
            }

        }
        #endregion

        #region [Timer Methods]
        private void largeCounterTimer_Tick(object sender, EventArgs e)
        {
            // Frames are redrawn only when the time changed and this form or its text box has focus,
            // so the form driving the time triggers one refresh. The counter is always redrawn.
            if (ControllerTime != oldControllerTime)
                if (lc.ContainsFocus)
                {
                    RefreshAllFrames();
                    oldControllerTime = ControllerTime;
                }
            DrawCounter();
        }
        private void waveFormTimer_Tick(object sender, EventArgs e)
        {
            if (ControllerTime != oldControllerTime)
            {
                // Only the first four entries of wf are checked, each guarded for null and
                // disposal. Focused is used here and for tb, while lc uses ContainsFocus.
                if ((wf[0] != null && !wf[0].IsDisposed && wf[0].Focused) ||
                    (wf[1] != null && !wf[1].IsDisposed && wf[1].Focused) ||
                    (wf[2] != null && !wf[2].IsDisposed && wf[2].Focused) ||
                    (wf[3] != null && !wf[3].IsDisposed && wf[3].Focused))
                {
                    RefreshAllFrames();
                    // oldControllerTime is shared by all three timers, so the first one that
                    // refreshes for a time change consumes it, and the others do not refresh again
                    // for the same time.
                    oldControllerTime = ControllerTime;
                }
            }
            DrawCounter();
        }
        private void TrackBarTimer_Tick(object sender, EventArgs e)
        {
            if (ControllerTime != oldControllerTime)
                if (tb.Focused)
                {
                    RefreshAllFrames();
                    oldControllerTime = ControllerTime; 
                }
            DrawCounter();
        }

        #endregion
      
        #region [WaveFormChart Functions]

        private void MenuSaveWaveForm_Click(object sender, EventArgs e)
        {
            int n = -1;
            // n starts at -1 and counts visible waveforms, so n < 0 means none is visible.
            for (int i = 0; i < cMaxWaveForm; i++)
            {
                if (wf[i].Visible)
                {
                    n++;
                }
            }
            if (n < 0)
            {
                MessageBox.Show("No visible WaveForm to save.");
                return;
            }

            SaveFileDialog sfd = new SaveFileDialog();
            sfd.FileName = "New Project.fvp";
            sfd.Filter = "Session File(*.fvp)|*.fvp|All files(*.*)|*.*";
            sfd.Title = "Enter Save name.";
            sfd.RestoreDirectory = true;
            sfd.OverwritePrompt = true;
            sfd.CheckPathExists = true;
            sfd.AddExtension = true;
            sfd.InitialDirectory = Services.SettingsManager.GetWorkFolder();
            if (sfd.ShowDialog() == DialogResult.OK)
            {
                // The project name and title change only when the dialog is confirmed; cancelling
                // leaves everything as it was.
                Services.ProjectService.SaveProject(this, sfd.FileName);
                projectName = Path.GetFileName(sfd.FileName);
                updateTitle();
            }
        }
        private void MenuOpenBlankChart_Click(object sender, EventArgs e)
        {
            // The first hidden entry of wf is shown, cleared, marked used and the method returns.
            // If all cMaxWaveForm entries are visible, a dialog reports the limit, though waveForm
            // has already been set true.
            waveForm = true;
            for (int n = 0; n < cMaxWaveForm; n++)
            {
                if (!wf[n].Visible)
                {
                    wf[n].Visible = true;
                    wf[n].ClearChart();
                    wf[n].usingFlag = true;
                    return;
                }
            }

            //no WF is available
            var location = this.Location;
            using (var dialog = new Utilities.CustomDialog("Exceeded Max waveforms Number."))
            {
                // The dialog is placed 100 pixels above the controller's top-left corner.
                dialog.Location = new Point(location.X, location.Y - 100);
                dialog.ShowDialog();
            }
        }

        private void MenuOpenFWPFiles_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.FileName = "WaveForms.fwp";
            ofd.Filter = "FWP File(*.fwp)|*.fwp|All files(*.*)|*.*";
            ofd.Title = "Open WaveForms";
            ofd.RestoreDirectory = true;
            ofd.CheckFileExists = true;
            ofd.CheckPathExists = true;
            ofd.InitialDirectory = Services.SettingsManager.GetWorkFolder();
            // The project loads only on OK, but the refresh loop below runs either way.
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                Services.ProjectService.LoadWaveProject(this, ofd.FileName);
            }
            // The line below reduces the time lag for first displaying waveform.
            for (int n = 0; n < cMaxWaveForm; n++)
                if (wf[n] != null && !wf[n].IsDisposed)
                    if (wf[n].usingFlag == true)
                        wf[n].pictureBox1.Refresh(); 
        }
        private void FrmController_Activated(object sender, EventArgs e)
        {
            // Activation resets the movie and waveform activation flags and the last-moved indices
            // to -1 before the range check and the tb repaint.
            isMovieFormActivated = false;
            lastMovedForm = -1;
            isWaveFormActivated = false;
            lastMovedWaveForm = -1;

            CheckMaxMinValues();

            if (mainTrackBar)
            {
                // repaint trackbar loop
                tb.DrawLoopRange();
                tb.DrawTics();
            }
        }

        public void SetMinTimeStep()
        {
            // Raises stepTime to the minimum allowed by minFrameRate. Example: minFrameRate 1000
            // gives a limit of 10000 / 1000 = 10, so a stepTime of 5 becomes 10 through ms10TMSI.
            // A rate not listed resets minFrameRate to 1 and leaves stepTime unchanged.
            if (stepTime < (10000 / minFrameRate))
            {
                switch (minFrameRate)
                {
                    case 10000: SetStepTime(1, ms01Menu); break;
                    case 5000: SetStepTime(2, ms02Menu); break;
                    case 2000: SetStepTime(5, ms05Menu); break;
                    case 1000: SetStepTime(10, ms10TMSI); break;
                    case 500: SetStepTime(20, ms20Menu); break;
                    case 250: SetStepTime(40, ms40Menu); break;
                    case 120: SetStepTime(41, ms416Menu); break;
                    case 60: SetStepTime(166, ms166Menu); break;
                    case 30: SetStepTime(333, ms333Menu); break;
                    default: minFrameRate = 1; break;
                }
            }
        }

        private void tmsiLargeCounter_Click(object sender, EventArgs e)
        {
            if (largeCounter)
            {
                lc.Visible = false;
                tmsiLargeCounter.Checked = false;
                largeCounter = false;
                largeCounterTimer.Enabled = false;
            }
            else
            {
                // When shown, lc is aligned with the controller's top and placed to its right or
                // left by the same 95% rule used for the off-screen message; largeCounterTimer
                // runs only while lc is visible.
                lc.Top = this.Top;
                var screen = Screen.FromControl(this);
                if (this.Right < screen.WorkingArea.Right * 0.95)
                {
                    lc.Left = this.Right - borderSize;
                    lc.shownLocation = 0; //on the right
                }
                else
                {
                    lc.Left = this.Left - lc.Width + borderSize;
                    lc.shownLocation = 1; //on the left
                }
                lc.TopMost = true;
                lc.Visible = true;
                tmsiLargeCounter.Checked = true;
                largeCounter = true;
                largeCounterTimer.Enabled = true;
                lc.combo = true;
            }
        }

        private void MenuCacheNow_Click(object sender, EventArgs e)
        {
            CompressAllVideos();
        }

        private void MenuShowClosedVideo_Click(object sender, EventArgs e)
        {
            // Each stored path is reloaded and the list is then cleared, so the same videos are
            // not reopened twice.
            foreach(var path in deletedPath)
            {
                LoadMovieFile(path);
            }
            deletedPath.Clear();
        }
        #endregion
        private void tsmiOpenFCS_Click(object sender, EventArgs e)
        {
            // The first hidden entry of wf is claimed before the file dialog opens. If the dialog
            // is cancelled, that form stays visible with a cleared chart, and its location and
            // usingFlag are still set.
            var freeWaveForm = wf.FirstOrDefault(w => w.Visible == false);
            if(freeWaveForm == null)
            {
                //no WF is available
                var location = this.Location;
                using (var dialog = new Utilities.CustomDialog("Exceeded Max waveforms Number."))
                {
                    dialog.Location = new Point(location.X, location.Y - 100);
                    dialog.ShowDialog();
                }
                return;
            }

            waveForm = true;

            freeWaveForm.Visible = true;
            freeWaveForm.ClearChart();
            
            var ofd = new OpenFileDialog
            {
                FileName = "New WaveForm.fcs",
                Filter = "FCS File(*.fcs)|*.fcs|All files(*.*)|*.*",
                Title = "Open WaveForm",
                RestoreDirectory = true,
                CheckFileExists = true,
                CheckPathExists = true
            };
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                // Parsing fills the form first; GetPlotData and RefreshChart then run in that
                // order to draw it.
                ParseFCSFile(freeWaveForm, ofd.FileName);
                freeWaveForm.GetPlotData();
                freeWaveForm.RefreshChart();
            }
            
            freeWaveForm.StoreFormLocation();

            freeWaveForm.usingFlag = true;
        }
    }
}
