/*
 * Handles the controller window's events: startup from saved settings, mouse-wheel, drag-and-drop
 * and button input, and the three playback timers. All movies share one clock, ControllerTime,
 * where 10000 units equal one second of video and zero sits on each movie's trigger frame. Most
 * navigation paths change that value, clamp it between CheckMinStartTime and CheckMaxEndTime, then
 * call RefreshAllFrames, which turns it into a frame index per movie and moves the trackbar and
 * waveform indicators. Movies occupy the fixed fM array from slot 0 upward, with openedMovieNumber
 * as the last used slot. ClearFormInstace resets both window arrays before a project file is read.
 */
#pragma warning disable CS8625
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using avitest04.Services;

namespace avitest04
{
    public partial class FrmController : Form
    {
        /// <summary>
        /// Startup sequence. It copies persisted settings into the form's working fields, creates
        /// the marker file, applies the license rules, and shows the launcher banner when no
        /// command-line file is given. It then fills the movie and waveform arrays, starts the
        /// timers, applies the view layout, and only then makes the window visible. The arrays are
        /// filled before ChangeControllerView and the timers run, because those read fM and wf.
        /// </summary>
        private void FrmController_Load(object? sender, EventArgs e)
        {
            viewModeSimple = AppSettings.ViewModeSimple;
            viewModeExpert = AppSettings.ViewModeExpert;

            // The Tmp value holds the saved setting, and expertMode is the live flag that
            // ChangeControllerView reads later in this method.
            TmpExpertMode = AppSettings.TmpExpertMode;
            expertMode = TmpExpertMode;

            TmpTriggerFrame = AppSettings.TmpTriggerFrame;
            TmpFrameRate = AppSettings.TmpFrameRate;
            TmpOffsetFrame = AppSettings.TmpOffsetFrame;

            TmpVirLine = AppSettings.TmpVirLine;
            TmpHorLine = AppSettings.TmpHorLine;
            TmpVirLine_Loc_X = AppSettings.TmpVirLine_Loc_X;
            TmpHorLine_Loc_Y = AppSettings.TmpHorLine_Loc_Y;
            TmpVirLineColor = AppSettings.TmpVirLineColor;
            TmpHorLineColor = AppSettings.TmpHorLineColor;

            TmpMirrorImage = AppSettings.TmpMirrorImage;

            TmpWidth = AppSettings.TmpWidth;
            TmpHeight = AppSettings.TmpHeight;

            TmpcX = AppSettings.TmpcX;
            TmpcY = AppSettings.TmpcY;
            TmpcR = AppSettings.TmpcR;
            TmpcA = AppSettings.TmpcA;
            TmpoX = AppSettings.TmpoX;
            TmpoY = AppSettings.TmpoY;

            tmpVideoThresh1 = AppSettings.TmpVideoThresh1;
            tmpManyVideoNo = AppSettings.TmpManyVideoNo;
            // The compression size starts out equal to the video threshold loaded just above.
            tmpCompressVideoSize1 = tmpVideoThresh1;

            TmpAlignDistance = AppSettings.TmpAlignDistance;

            TmpLargeStep = AppSettings.TmpLargeStep;

            TmpLargeCounter = AppSettings.TmpLargeCounter;
            // Both the Tmp copy and the live flag are set; the live flag decides below whether the
            // large counter is shown once the form is visible.
            largeCounter = TmpLargeCounter;

            TmpTrackBar = AppSettings.TmpTrackBar;
            mainTrackBar = TmpTrackBar;

            MaxCorners = AppSettings.MaxCorners;
            MinDistance= AppSettings.MinDistance;
            QualityLevel = AppSettings.QualityLevel;

            BlockSize = AppSettings.BlockSize;

            KValue = AppSettings.KValue;
            WinSize = AppSettings.WinSize;
            MaxLevel = AppSettings.MaxLevel;

            TmpGamma = AppSettings.TmpGamma;

            stepTime = AppSettings.StepTime;

            playbackSpeed = AppSettings.PlayBackSpeed;
            // Applied right away so the playback timers use the saved speed before any playback
            // starts.
            SetPlaybackSpeed(playbackSpeed);
            tmpPlaybackSpeed = AppSettings.PlayBackSpeed;

            timeUnit = AppSettings.TimeUnit;

            loopStartTime = AppSettings.LoopStartTime;
            loopEndTime = AppSettings.LoopEndTime;

            topMost = AppSettings.TopMost;

            autoLayout = AppSettings.AutoLayout;

            TmpLayoutMode = AppSettings.TmpLayoutMode;
            LayoutMode = AppSettings.LayoutMode;

            TmpWorkFolder = AppSettings.TmpWorkFolder;

            //Check and Make FormObj file
            string baseDirC = Application.LocalUserAppDataPath;
            // The file's presence is only checked and an empty file is created when missing. The
            // trial branch below reads its last write time as the install time, so deleting the
            // file resets that reference.
            string FormObjFile = Path.Combine(baseDirC, "XFormViewer.obj");
            if (File.Exists(FormObjFile) == false)
            {
                using (File.Create(FormObjFile)) { }
            }

            // The window width minus the client width gives the frame thickness. LayoutAssist uses
            // it when placing movie windows next to each other.
            borderSize = this.Width - this.ClientSize.Width;

            updateTitle();

            // show form and sub forms
            string[] args = Environment.GetCommandLineArgs();

            // hide everything temporarily
            this.Visible = false;

            // “materialize” those two forms without actually showing them yet
            lc.Show();
            // Showing and then hiding the form creates its window handle, so later calls such as
            // tb.Text, DrawTics and SetIndicatorPosition can work before it appears.
            lc.Visible = false;
            tb.Show();
            tb.Visible = false;

            // the one and only license check
            if (AppVersion == "lorneren" || AppVersion == "registered")
            {
                // OK—no expiration
            }
            else if (AppVersion == "free" || AppVersion == "Free")
            {
                if (DateTime.Now > new DateTime(2028, 12, 31))
                {
                    MessageBox.Show(
                        "The free usage period has expired. \nPlease contact the address below to continue using the service. \n" +
                        "info@galtavel.com",
                        "Information",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    Application.Exit();
                }
            }
            else if (AppVersion == "trial" || AppVersion == "Trial")
            {
                // 100 day trial
                var installTime = File.GetLastWriteTime(FormObjFile);
                // Trial length is counted in days from the marker file's last write time. For
                // example, a file written 90 days ago still passes, and one written 101 days ago
                // does not.
                if (DateTime.Today > installTime.AddDays(100))
                {
                    MessageBox.Show(
                        "The trial usage period has expired. \nPlease contact the address below to continue using the service. \n" +
                        "info@galtavel.com",
                        "Information",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    Application.Exit();
                    // Returning stops the rest of startup, so no movie windows or timers are set
                    // up after the exit request.
                    return;
                }

                // then also enforce the end-of-2028 cap
                if (DateTime.Now > new DateTime(2028, 12, 31))
                {
                    MessageBox.Show(
                        "The free usage period has expired. \nPlease contact the address below to continue using the service. \n" +
                        "info@galtavel.com",
                        "Information",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    Application.Exit();
                }
            }

            // show the title banner dialog
            try
            {
                // If no argument follows the program path, indexing args[1] throws and the catch
                // shows the launcher banner. A file argument with any extension skips the banner,
                // because the switch cases do nothing.
                string ext = Path.GetExtension(args[1]);

                switch (ext)
                {
                    case ".nb":
                        break;

                    case ".fvp":
                        break;
                }
            }
            catch
            {
                // no command-line arg => show launcher page
                using var banner = new frmTitleBanner();
                banner.ShowDialog();
            }

            // The saved folder is passed through the session service, and its result replaces
            // TmpWorkFolder for the rest of the session.
            TmpWorkFolder = avitest04.Services.SessionService.InitializeWorkFolder(TmpWorkFolder);

            for (int i = 0; i < cMaxFileNum; i++)
            {
                // Every slot gets a window up front, and formIndex records the slot number.
                // LoadMovieFile later only fills and shows the next slot.
                fM[i] = new frmMovie();
                fM[i].formIndex = i;
            }

            for (int i = 0; i < cMaxWaveForm; i++)
            {
                wf[i] = new WaveForm();
                wf[i].wfindex = i;
                // usingFlag false marks the waveform slot as free until a project or the plot menu
                // uses it.
                wf[i].usingFlag = false;
            }

            tmrAddFiles.Enabled = true;
            tmrFrmControl.Enabled = true;

            // The layout is applied while the form is still hidden, so the user only sees the
            // finished button row.
            ChangeControllerView();

            // finally show the form (controller + subforms)
            this.Visible = true;

            // restore main-track and large-counter
            if (mainTrackBar)
            {
                // The track bar and the large counter are restored only after the controller is
                // visible.
                ShowTrackBar();
            }
            if (largeCounter)
            {
                ShowLargeCounter();
            }
        }

        public const string AppTitle = "XForm Viewer";

        /// <summary>
        /// The placeholder name "New Project" shows the application title instead. The same text
        /// goes to both the controller and the track-bar window.
        /// </summary>
        private void updateTitle()
        {
            if (projectName == "New Project")
            {
                this.Text = AppTitle;
                tb.Text = AppTitle;
                return;
            }
            this.Text = projectName;
            tb.Text = projectName;
        }

        // MouseWheel handlers

        private void FrmController_MouseWheel(object sender, MouseEventArgs e)
        {
            // Focus is taken so that later wheel and key events reach this form rather than a
            // child control.
            Focus();

            // Only the direction is kept, not the size of the scroll. Scrolling up (positive
            // Delta) gives -1 and scrolling down gives +1, so a plain wheel-down steps forward one
            // step.
            double wheelCount = e.Delta > 0 ? -1 : 1;

            // Only the Control, Shift and Alt bits are kept, so other key state cannot spoil the
            // lookup. An unmapped combination, including no modifier, falls back to frame
            // stepping.
            Keys modKeys = ModifierKeys & (Keys.Control | Keys.Shift | Keys.Alt);

            if (_mouseWheelActions.TryGetValue(modKeys, out var action))
            {
                action(wheelCount);
            }
            else
            {
                HandleStepFwd(wheelCount);
            }
        }

        /// <summary>
        /// Zooms the selected movies, or all movies when none is selected. The scale cR changes by
        /// 0.01 per wheel notch: scrolling up gives wheelCount -1, so cR rises from 1.00 to 1.01.
        /// It is then clamped to the range 0.2 to 10. Wide videos are redrawn through a debounce
        /// timer, and narrow ones at once.
        /// </summary>
        private void HandleZoom(double wheelCount)
        {
            var targets = CheckSelectedFormExist()
                ? GetAllMovies().Where(m => m.selectedFlag).ToList()
                : GetAllMovies().ToList();

            if (!targets.Any()) return;
            if (wheelCount == 0) return;

            foreach (var movie in targets)
            {
                movie.cR -= wheelCount / 100;
                movie.dirty = true;
                // The scale is changed and the movie marked dirty before the clamp below. Any
                // value out of range is corrected before the redraw or timer path reads it.
                movie.SwapVideoPath();

                if (movie.cR > 10) movie.cR = 10;
                if (movie.cR < 0.2) movie.cR = 0.2;

                int threshold = movie.GetTmpVideoThresh();
                if (movie.aviWidth > threshold)
                {
                    // large video → debounced
                    lock (movie.interactionLock)
                    {
                        // The flag and the timer restart happen under the movie's lock. Each
                        // further notch restarts the timer, so one rescale runs after the wheel
                        // stops rather than one per notch.
                        movie.pendingScale = true;
                        movie.interactionTimer.Stop();
                        movie.interactionTimer.Start();
                    }
                }
                else
                {
                    // 小サイズ → 従来どおり即時描画
                    movie.RefreshFrame(movie.currentFrame);
                }

                // Reference points are reset after each scale change, whether the redraw was
                // immediate or deferred.
                movie.ResetReferencePoints();
            }
        }


        /// <summary>
        /// Rotates the selected movies, or all movies when none is selected, by one unit of cA per
        /// wheel notch. The sign is flipped for mirrored movies: wheelCount 1 lowers cA for a
        /// normal movie and raises it for a mirrored one. The redraw follows the same wide-video
        /// debounce as zooming.
        /// </summary>
        private void HandleRotate(double wheelCount)
        {
            var targets = CheckSelectedFormExist()
                ? GetAllMovies().Where(m => m.selectedFlag).ToList()
                : GetAllMovies().ToList();

            if (!targets.Any()) return;
            if (wheelCount == 0) return;

            foreach (var movie in targets)
            {
                if (movie.mirrorImage)
                    movie.cA += wheelCount;
                else
                    movie.cA -= wheelCount;

                movie.dirty = true;
                movie.SwapVideoPath();

                int thresh = movie.GetTmpVideoThresh();
                if (movie.aviWidth > thresh)
                {
                    // large video → debounced
                    lock (movie.interactionLock)
                    {
                        // pendingRotate is set separately from pendingScale, so the timer handler
                        // can tell which changes to apply when zoom and rotation are mixed within
                        // one debounce interval.
                        movie.pendingRotate = true;
                        movie.interactionTimer.Stop();
                        movie.interactionTimer.Start();
                    }
                }
                else
                {
                    // 小サイズ → 従来どおり即時描画
                    movie.RefreshFrame(movie.currentFrame);
                }

                movie.ResetReferencePoints();
            }
        }

        private void HandleProportionalShrinkWithWheel(double wheelCount)
        {
            // Scrolling up (wheelCount -1) applies cRateShrink and scrolling down applies
            // cRateEnlarge, to the same ProportionalShrink routine the shrink and enlarge buttons
            // use.
            double mult = wheelCount < 0 ? cRateShrink : cRateEnlarge;
            ProportionalShrink(mult);
        }

        private void HandleStepFwd(double wheelCount)
        {
            // The wheel value is always -1 or +1, so the cast to int is exact and gives one step
            // back or forward.
            StepFwd((int)wheelCount);
        }

        /// <summary>
        /// Chooses the button layout from expertMode. Frames are redrawn only when at least one
        /// movie is loaded, because openedMovieNumber is -1 when none is.
        /// </summary>
        private void ChangeControllerView()
        {
            if (expertMode)
            {
                ExpertView();
            }
            else
            {
                SimpleView();
            }

            if (openedMovieNumber >= 0) RefreshAllFrames();
        }

        #region Drag&Drop
        public void FrmController_DragEnter(object? sender, DragEventArgs e)
        {
            // Every drop is accepted whatever its content; DragDrop filters by data format and
            // file extension.
            e.Effect = DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Scroll;
        }

        public void FrmController_DragDrop(object? sender, DragEventArgs e)
        {
            // Drops that carry no file list, such as plain text, are ignored.
            if (!e.Data.GetDataPresent(DataFormats.FileDrop))
                return;

            foreach (var path in (string[])e.Data.GetData(DataFormats.FileDrop))
            {
                // The extension is lowercased, so ".MP4" and ".mp4" are handled the same. Files
                // with other extensions are skipped apart from the frame-rate refresh at the end
                // of the loop.
                var ext = Path.GetExtension(path).ToLowerInvariant();

                if (new[] { ".avi", ".mp4", ".m4v", ".mpg", ".mpeg" }.Contains(ext))
                {
                    LoadMovieFile(path);
                }
                else if (ext == ".fvp")
                {
                    // Opening a project clears every movie and waveform window first, so its
                    // movies load from slot 0 instead of after the ones already open.
                    ClearFormInstace();
                    avitest04.Services.ProjectService.ReadFVPFiles(this, path);
                    ChangeControllerView();

                    if (expertMode)
                    {
                        // A waveform project with the same base name next to the .fvp is loaded
                        // automatically, but only in expert mode, where waveform windows can be
                        // shown.
                        var fwpPath = Path.ChangeExtension(path, ".fwp");
                        if (File.Exists(fwpPath))
                        {
                            avitest04.Services.ProjectService.LoadWaveProject(this, fwpPath);
                        }
                    }
                }
                else if (ext == ".fwp")
                {
                    avitest04.Services.ProjectService.LoadWaveProject(this, path);
                }

                // Recomputed after each dropped file, so the value reflects every movie loaded so
                // far.
                minFrameRate = GetMinFramerate();
            }

            // After all files are read, the time limits are recomputed once and the track bar
            // redraws its tics and loop range to match.
            CheckMaxMinValues();
            tb.DrawTics();
            tb.DrawLoopRange();
            BringToFrontAllForms();
            HandleSetAllDirty();
        }

        /// <summary>
        /// Puts the file into the next free fM slot and syncs it to the current controller time.
        /// When every slot is in use, the counter is restored and the file is ignored. For example,
        /// with cMaxFileNum 4 and slots 0–3 filled, the increment to 4 is undone.
        /// </summary>
        private void LoadMovieFile(string filePath)
        {
            openedMovieNumber++;
            if (openedMovieNumber >= cMaxFileNum)
            {
                openedMovieNumber--;
                return;
            }

            var movie = fM[openedMovieNumber];
            movie.aviPath = filePath;
            movie.Show();

            movie.virLine = false;
            movie.horLine = false;
            movie.deShake = false;
            movie.isDeshaked = false;

            // With auto layout on, only the first movie gets the saved width; later movies are
            // sized and placed by LayoutAssist relative to the ones already open.
            if (autoLayout)
            {
                if (openedMovieNumber == 0)
                {
                    movie.Width = TmpWidth;
                    movie.AdjustAspectRatio(LayoutMode);
                }
                LayoutAssist(openedMovieNumber);
            }
            else
            {
                movie.Width = TmpWidth;
                movie.AdjustAspectRatio(LayoutMode);
            }

            movie.CheckCpform();
            // The first frame shown matches the shared clock. With triggerFrame 100, frameRate 30
            // and ControllerTime 5000, round(5000 × 30 / 10000) = 15, so frame 115 is drawn.
            movie.RefreshFrame(movie.triggerFrame + (int)Math.Round(ControllerTime * movie.frameRate / 10000.0));
        }
        #endregion

        /// <summary>
        /// Returns the highest frame rate among loaded movies, or 1 when none is loaded, despite
        /// the method name.
        /// </summary>
        public int GetMinFramerate()
        {
            return GetAllMovies()
                   .Select(m => m.GetFrameRate())
                   .DefaultIfEmpty(1)
                   .Max();
        }

        /// <summary>
        /// Stops playback and disables the whole form during compression. The finally block
        /// re-enables the form even if the service throws.
        /// </summary>
        private void CompressAllVideos()
        {
            StopTimers();
            stopTimerIconRefresh();
            Enabled = false;
            try
            {
                avitest04.Services.MovieService.CompressAllVideos(this);
            }
            finally
            {
                Enabled = true;
            }
        }

        public void LayoutAssist(int openedMovieNumber)
        {
            avitest04.Services.LayoutManager.LayoutAssist(this, fM, openedMovieNumber, LayoutMode, borderSize);
        }

        /// <summary>
        /// Disposes every movie and waveform window and puts a fresh, unused one in each slot.
        /// openedMovieNumber -1 makes the next LoadMovieFile start at slot 0. The title returns to
        /// the application name, and minFrameRate to 1.
        /// </summary>
        private void ClearFormInstace()
        {
            openedMovieNumber = -1;

            // Dispose and recreate all frmMovie instances
            for (int i = 0; i < cMaxFileNum; i++)
            {
                if (fM[i] != null)
                {
                    fM[i].Dispose();
                    fM[i] = null; // Clear the reference
                }
            }

            // Recreate all frmMovie instances
            for (int i = 0; i < cMaxFileNum; i++)
            {
                fM[i] = new frmMovie();
                fM[i].formIndex = i;
            }

            projectName = "New Project";
            updateTitle();

            // Dispose and recreate all WaveForm instances
            for (int i = 0; i < cMaxWaveForm; i++)
            {
                if (wf[i] != null)
                {
                    wf[i].Dispose();
                    wf[i] = null; // Clear the reference
                }
            }

            // Recreate all WaveForm instances
            for (int i = 0; i < cMaxWaveForm; i++)
            {
                wf[i] = new WaveForm();
                wf[i].wfindex = i;
                // Fresh waveform windows start hidden and marked unused, so RefreshAllFrames and
                // SimpleView skip them until they are shown.
                wf[i].Visible = false; // Set visibility to false
                wf[i].usingFlag = false; // Inactive
            }

            minFrameRate = 1;
        }

        private void PbxNextFrame_MouseDown(object sender, MouseEventArgs e)
        {
            // Each button swaps to its pressed image ("b") on mouse down and back to its normal
            // image ("a") on mouse up. The action runs on mouse down.
            SwapButtonImage(PbxNextFrame, Properties.Resources._03b);
            StepFwd(1);
        }

        private void PbxNextFrame_MouseUp(object sender, MouseEventArgs e)
        {
            SwapButtonImage(PbxNextFrame, Properties.Resources._03a);
        }

        private void PbxTriggerFrame_MouseDown(object sender, MouseEventArgs e)
        {
            TriggerFrameIconOn();
        }
        private void TriggerFrameIconOn()
        {
            SwapButtonImage(PbxTriggerFrame, Properties.Resources._13b);
            // Jumps to controller time 0, where every movie shows its own trigger frame.
            StepTriggerFrame();
        }

        private void PbxTriggerFrame_MouseUp(object sender, MouseEventArgs e)
        {
            TriggerFrameMouseUp();
        }
        private void TriggerFrameMouseUp()
        {
            SwapButtonImage(PbxTriggerFrame, Properties.Resources._13a);
        }

        private void PbxPrevFrame_MouseDown(object sender, MouseEventArgs e)
        {
            SwapButtonImage(PbxPrevFrame, Properties.Resources._04b);
            StepFwd(-1);
        }

        private void PbxPrevFrame_MouseUp(object sender, MouseEventArgs e)
        {
            SwapButtonImage(PbxPrevFrame, Properties.Resources._04a);
        }

        /// <summary>
        /// Forward playback. When the end is already reached, the timer is switched off, but the
        /// step still runs and StepFwd clamps it to the end, so the last frame is drawn.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e) //PlayForward
        {
            if (ControllerTime >= CheckMaxEndTime())
            {
                timer1.Enabled = false;
            }

            StepFwd(1);
        }

        /// <summary>
        /// Backward playback mirrors the forward timer: it stops once the earliest start is
        /// reached, and the final step is clamped to CheckMinStartTime.
        /// </summary>
        private void timer2_Tick(object sender, EventArgs e) // PlayBackward
        {
            if (ControllerTime <= CheckMinStartTime())
            {
                timer2.Enabled = false;
            }
            StepFwd(-1);
        }

        private void timer3_Tick(object sender, EventArgs e) // PlayLoop
        {
            StepFwd(1);
            // The loop wraps once a step reaches or passes the end (StepFwd stops at the clip's
            // end), after that step has drawn its frame.
            if (ControllerTime >= loopEndTime)
            {
                ControllerTime = loopStartTime;
            }
        }


        /// <summary>
        /// Redraws every movie at the frame matching the shared clock: triggerFrame +
        /// round(ControllerTime × frameRate / 10000). For example, triggerFrame 50, frameRate 60
        /// and ControllerTime -2500 give 50 − 15 = 35. Calling CheckMaxEndTime first also pulls
        /// loopEndTime back inside the longest movie.
        /// </summary>
        public void RefreshAllFrames()
        {
            maxEndTime = CheckMaxEndTime();

            foreach (var movie in GetAllMovies())
            {
                // Get frameRate
                int frameRate = movie.GetFrameRate();

                // Get triggerFrame
                int triggerFrame = movie.GetTriggerFrame();

                // Calculate intervalFrame
                float intervalFrame = 10000f / frameRate;

                // Check if it's time to update the frame
                if (ControllerTime % intervalFrame < intervalFrame)
                {
                    // Update the frame
                    movie.RefreshFrame(triggerFrame + (int)Math.Round(ControllerTime * frameRate / 10000.0));
                }
            }

            if (mainTrackBar)
            {
                // The track bar indicator moves only while the main track bar is enabled.
                tb.SetIndicatorPosition();
            }

            for (int i = 0; i < cMaxWaveForm; i++)
            {
                // Only waveform windows that exist, are not disposed and are visible get their
                // indicator moved; hidden slots are skipped.
                if (wf[i] != null && !wf[i].IsDisposed && wf[i].Visible) // for WaveForm
                {
                    wf[i].SetIndicator();
                }
            }
        }

        public void StepTriggerFrame()
        {
            ControllerTime = 0;
            DrawCounter();
            RefreshAllFrames();
        }

        /// <summary>
        /// Moves the clock by n steps of stepTime and clamps it to the range in which some movie
        /// still has frames. For example, stepTime 333, n -1 and ControllerTime 0 with minimum
        /// start -20000 give -333. While the track bar has focus, the time changes but no redraw
        /// happens here.
        /// </summary>
        internal void StepFwd(int n)
        {
            ControllerTime += stepTime * n;

            // CheckMaxEndTime is evaluated again for the assignment; each call also pulls
            // loopEndTime back inside the range.
            if (ControllerTime >= CheckMaxEndTime())
            {
                ControllerTime = CheckMaxEndTime();
            }

            if (ControllerTime < CheckMinStartTime())
            {
                ControllerTime = CheckMinStartTime();
            }

            if (tb.Focused) return;

            RefreshAllFrames();
        }
        private void PbxStop_MouseDown(object sender, MouseEventArgs e)
        {
            StopTimers();
        }

        /// <summary>
        /// Stops all three playback timers, resets the play, backward and loop buttons, and leaves
        /// the stop button pressed. Callers that do not come from a mouse press call
        /// stopTimerIconRefresh afterwards to release it.
        /// </summary>
        private void StopTimers()
        {
            SwapButtonImage(PbxPlayForward, Properties.Resources._09a);
            SwapButtonImage(PbxPlayBackward, Properties.Resources._10a);
            SwapButtonImage(PbxLoopPlay, Properties.Resources._11a);
            SwapButtonImage(PbxStop, Properties.Resources._12b);
            StopTimersNow();
        }

        public void StopTimersNow()
        {
            // The chained assignment disables all three timers without changing any button image.
            timer1.Enabled = timer2.Enabled = timer3.Enabled = false;
        }

        private void stopTimerIconRefresh()
        {
            SwapButtonImage(PbxStop, Properties.Resources._12a);
        }

        private void PbxStop_MouseUp(object sender, MouseEventArgs e)
        {
            stopTimerIconRefresh();
        }

        private void PbxPlayForward_Click(object sender, EventArgs e)
        {
            PlayForwardExec();
        }

        /// <summary>
        /// Acts as a toggle. If backward or loop playback is running, the click only stops those
        /// and resets their icons; a second click starts forward playback. If forward playback is
        /// running, it stops. Otherwise the icon is pressed and timer1 starts.
        /// </summary>
        public void PlayForwardExec()
        {
            if (timer2.Enabled == true || timer3.Enabled == true) // timer2 or timer3 is Live
            {
                timer2.Enabled = false;
                timer3.Enabled = false;
                SwapButtonImage(PbxPlayBackward, Properties.Resources._10a);
                SwapButtonImage(PbxLoopPlay, Properties.Resources._11a);
                return;
            }
            else if (timer1.Enabled == true) // timer1 is Live stop timer
            {
                SwapButtonImage(PbxPlayForward, Properties.Resources._09a);
                timer1.Enabled = false;
                return;
            }
            else // every timer1, timer2, timer3 is Stop start timer
            {
                SwapButtonImage(PbxPlayForward, Properties.Resources._09b);
            }

            PlayForward();
        }

        public void PlayForward()
        {
            timer1.Enabled = true;
        }

        private void PbxPlayBackward_Click(object sender, EventArgs e)
        {
            // Toggles backward playback only. It does not stop timer1 or timer3, so forward or
            // loop playback keeps running alongside it.
            if (timer2.Enabled == true) // timer2 is Live
            {
                SwapButtonImage(PbxPlayBackward, Properties.Resources._10a);
                timer2.Enabled = false;
                return;
            }
            else
            {
                SwapButtonImage(PbxPlayBackward, Properties.Resources._10b);
            }

            PlayBackward();
        }

        /// <summary>
        /// If backward playback is already running, forward playback is switched off; otherwise
        /// backward playback starts. Any forward or loop playback still running after that is
        /// stopped, and the backward and loop icons are reset.
        /// </summary>
        public void PlayBackwardExec()
        {
            if (timer2.Enabled == true)
            {
                timer1.Enabled = false;
            }
            else
            {
                PlayBackward();
            }

            if (timer1.Enabled == true || timer3.Enabled == true)
            {
                timer1.Enabled = false;
                timer3.Enabled = false;
                SwapButtonImage(PbxPlayBackward, Properties.Resources._10a);
                SwapButtonImage(PbxLoopPlay, Properties.Resources._11a);
            }
        }


        public void PlayBackward()
        {
            timer2.Enabled = true;
        }

        private void PbxLoopPlay_Click(object sender, EventArgs e)
        {
            LoopPlayExec();
        }

        /// <summary>
        /// Toggles loop playback. Starting it first stops every timer through StopTimers, then
        /// releases the stop icon, so loop play never runs together with forward or backward
        /// playback.
        /// </summary>
        public void LoopPlayExec()
        {
            if (timer3.Enabled == true) // timer3 live
            {
                SwapButtonImage(PbxLoopPlay, Properties.Resources._11a);
                timer3.Enabled = false;
                return;
            }
            else
            {
                StopTimers();
                stopTimerIconRefresh();
                SwapButtonImage(PbxLoopPlay, Properties.Resources._11b);
            }

            PlayLoopPlay();
        }

        public void PlayLoopPlay()
        {
            timer3.Enabled = true;
        }

        private void PbxLoopEnd_MouseDown(object sender, MouseEventArgs e)
        {
            SwapButtonImage(PbxLoopEnd, Properties.Resources._06b);
            SetLoopEnd();
        }

        private void PbxLoopEnd_MouseUp(object sender, MouseEventArgs e)
        {
            SwapButtonImage(PbxLoopEnd, Properties.Resources._06a);
        }

        private void PbxLoopStart_MouseDown(object sender, MouseEventArgs e)
        {
            SwapButtonImage(PbxLoopStart, Properties.Resources._05b);
            SetLoopStart();
        }

        private void PbxLoopStart_MouseUp(object sender, MouseEventArgs e)
        {
            SwapButtonImage(PbxLoopStart, Properties.Resources._05a);
        }

        private void PbxGotoLoopStart_MouseDown(object sender, MouseEventArgs e)
        {
            SwapButtonImage(PbxGotoLoopStart, Properties.Resources._18b);
            // Jumps straight to the loop start without clamping, since CheckMaxEndTime keeps
            // loopEndTime within range.
            ControllerTime = loopStartTime;
            DrawCounter();
            RefreshAllFrames();
        }

        public void SetLoopStart() // 再生ループ開始時刻設定
        {
            // The saved setting takes the controller time before the check below. If the new start
            // is later than the loop end, the in-memory start is moved to one step after the end.
            loopStartTime = ControllerTime;
            Properties.Settings.Default.dLoopStartTime = loopStartTime;
            if (loopStartTime > loopEndTime)
            {
                loopStartTime = loopEndTime + stepTime;
            }
            DrawCounter();
            tb.DrawLoopRange();
            tb.DrawTics();
        }

        public void SetLoopEnd() // 再生ループ終了時刻設定
        {
            // The check compares the current end, before it is replaced, with the start. If that
            // end is earlier than the start, the start is moved to one step before it. Only then
            // is the end set to the controller time and saved.
            if (loopEndTime < loopStartTime)
            {
                loopStartTime = loopEndTime - stepTime;
            }
            loopEndTime = ControllerTime;
            Properties.Settings.Default.dLoopEndTime = loopEndTime;
            DrawCounter();
            tb.DrawLoopRange();
            tb.DrawTics();
        }

        private void PbxGotoLoopStart_MouseUp(object sender, MouseEventArgs e)
        {
            SwapButtonImage(PbxGotoLoopStart, Properties.Resources._18a);
        }

        private void PbxLastFrame_MouseDown(object sender, MouseEventArgs e)
        {
            // The clock goes to the latest end time, but each movie is drawn at its own last
            // frame, aviFrameNumber − 1. If reading that frame throws, the one before it is tried,
            // and a second failure is ignored. RefreshAllFrames is not called here, so the track
            // bar and waveform indicators are not moved.
            SwapButtonImage(PbxLastFrame, Properties.Resources._01b);
            ControllerTime = CheckMaxEndTime();
            DrawCounter();
            foreach (var movie in GetAllMovies())
            {
                try
                {
                    movie.RefreshFrame(movie.aviFrameNumber - 1);
                }
                catch
                {
                    try
                    {
                        movie.RefreshFrame(movie.aviFrameNumber - 2);
                    }
                    catch
                    {
                    }
                }
            }
        }

        private void PbxLastFrame_MouseUp(object sender, MouseEventArgs e)
        {
            SwapButtonImage(PbxLastFrame, Properties.Resources._01a);
        }

        private void PbxFirstFrame_MouseDown(object sender, MouseEventArgs e)
        {
            SwapButtonImage(PbxFirstFrame, Properties.Resources._02b);
            ControllerTime = CheckMinStartTime();
            DrawCounter();
            RefreshAllFrames();
        }

        private void PbxFirstFrame_MouseUp(object sender, MouseEventArgs e)
        {
            SwapButtonImage(PbxFirstFrame, Properties.Resources._02a);
        }

        private void PbxPrev20Frame_MouseDown(object sender, MouseEventArgs e)
        {
            SwapButtonImage(PbxPrev20Frame, Properties.Resources._20b);
            // Steps back 20 steps, and the 10-frame button back 10 steps. Each clamps to the
            // earliest start, then redraws the counter and every frame.
            ControllerTime -= stepTime * 20;
            if (ControllerTime < CheckMinStartTime())
            {
                ControllerTime = CheckMinStartTime();
            }
            DrawCounter();
            RefreshAllFrames();
        }

        private void PbxPrev20Frame_MouseUp(object sender, MouseEventArgs e)
        {
            SwapButtonImage(PbxPrev20Frame, Properties.Resources._20a);
        }

        private void PbxPrev10Frame_MouseDown(object sender, MouseEventArgs e)
        {
            SwapButtonImage(PbxPrev10Frame, Properties.Resources._19b);
            ControllerTime -= stepTime * 10;
            if (ControllerTime < CheckMinStartTime())
            {
                ControllerTime = CheckMinStartTime();
            }
            DrawCounter();
            RefreshAllFrames();
        }

        private void PbxPrev10Frame_MouseUp(object sender, MouseEventArgs e)
        {
            SwapButtonImage(PbxPrev10Frame, Properties.Resources._19a);
        }

        /// <summary>
        /// Earliest clock value at which some movie still has a frame: each movie's frame 0 sits at
        /// −triggerFrame × 10000 / frameRate. For example, triggerFrame 100 at 50 fps gives -20000.
        /// With no movies loaded the result is 0.
        /// </summary>
        public int CheckMinStartTime()
        {
            int minFrames = GetAllMovies()
                .Select(m => (int)((-1) * m.triggerFrame * 10000.0 / m.frameRate))
                .DefaultIfEmpty(0)
                .Min();
            return minFrames;
        }

        /// <summary>
        /// Latest clock value at which some movie still has a frame: its last frame, aviFrameNumber
        /// − 1, minus the trigger frame, converted to time. For example, 500 frames with
        /// triggerFrame 100 at 50 fps gives 10000 × 399 / 50 = 79800. With no movies the result is
        /// 1000. Each call also pulls loopEndTime down to this value.
        /// </summary>
        public int CheckMaxEndTime()
        {
            int maxFrames = GetAllMovies()
                .Select(m => (int)(10000.0 * (m.aviFrameNumber - m.triggerFrame - 1) / m.frameRate))
                .DefaultIfEmpty(1000)
                .Max();

            if (loopEndTime > maxFrames)
                loopEndTime = maxFrames;

            return maxFrames;
        }

        /// <summary>
        /// Largest trigger offset among movies, in clock units: triggerFrame 100 at 50 fps gives
        /// 20000. With no movies the result is 0.
        /// </summary>
        public int CheckMaxTriggerTime()
        {
            int maxFrames = GetAllMovies()
                .Select(m => (int)(10000.0 * m.triggerFrame / m.frameRate))
                .DefaultIfEmpty(0)
                .Max();
            return maxFrames;
        }

        /// <summary>
        /// Refreshes the cached limits together. The frame-rate value is set first, then the time
        /// step, then the start, end and trigger limits.
        /// </summary>
        public void CheckMaxMinValues()
        {
            minFrameRate = GetMinFramerate();
            SetMinTimeStep();
            minStartTime = CheckMinStartTime();
            maxEndTime = CheckMaxEndTime();
            maxTriggerTime = CheckMaxTriggerTime();
        }

        /// <summary>
        /// Hides all sixteen buttons, then lays out only the ones listed for the mode in a single
        /// row at y 24 with 29-pixel-wide cells. Integers in the list are gaps in pixels. Modes 0
        /// and 1 use the narrow window and modes 2 and 3 the wide one. Any other mode value leaves
        /// every button hidden and the size unchanged.
        /// </summary>
        private void SetControllerLayout(int mode) // Layout definition for controller
        {
            var controls = new Control[]
            {
                PbxStop, PbxPlayForward, PbxFirstFrame, PbxPrevFrame, PbxTriggerFrame, PbxNextFrame,
                PbxLastFrame, PbxLoopStart, PbxLoopPlay, PbxLoopEnd, PbxPlayBackward, PbxGotoLoopStart,
                PbxPrev10Frame, PbxPrev20Frame, PbxProportionalShrink, PbxProportionalEnlarge
            };

            foreach (var control in controls)
            {
                control.Visible = false;
            }

            (int x, int y, int w) f;

            f.x = 0;
            f.y = 24;
            f.w = 29;

            int spacer = 5;
            var row = (f.y, f.w);

            if (mode == 0) // Simple view
            {
                Size = new Size(cControllerNarrowWidth, cCtrlHeight); // width, height
                ArrangeInRow(new object[] { PbxStop, PbxPlayForward, spacer, PbxFirstFrame, PbxPrev20Frame, PbxPrevFrame, PbxTriggerFrame, PbxNextFrame, PbxLastFrame }, ref row);
            }
            else if (mode == 1)
            {
                Size = new Size(cControllerNarrowWidth, cCtrlHeight); // width, height
                ArrangeInRow(new object[] { PbxStop, PbxPlayForward, spacer * 2, PbxFirstFrame, spacer, PbxPrevFrame, PbxTriggerFrame, PbxNextFrame
                    , spacer * 2, PbxProportionalShrink, PbxProportionalEnlarge }, ref row);
            }
            else if (mode == 2) // Expert view
            {
                Size = new Size(cControllerWideWidth, cCtrlHeight); // width, height
                ArrangeInRow(new object[] { PbxStop, PbxPlayForward, spacer * 2, PbxFirstFrame, spacer, PbxPrevFrame, PbxTriggerFrame, PbxNextFrame
                    , spacer * 2, PbxProportionalShrink, PbxProportionalEnlarge
                    , spacer * 2, PbxGotoLoopStart, PbxLoopStart, PbxLoopPlay, PbxLoopEnd }, ref row);
            }
            else if (mode == 3)
            {
                Size = new Size(cControllerWideWidth, cCtrlHeight); // width, height
                ArrangeInRow(new object[] { PbxStop, PbxPlayForward, spacer, PbxFirstFrame, PbxPrev20Frame, PbxPrev10Frame, PbxPrevFrame, PbxTriggerFrame, PbxNextFrame, spacer
                    , PbxGotoLoopStart, PbxLoopStart, PbxLoopPlay, PbxLoopEnd
                    , spacer
                    , PbxProportionalShrink, PbxProportionalEnlarge }, ref row);
            }

            foreach (var control in controls) // refresh text data
            {
                // Only the buttons placed for the current mode are repainted.
                if (control.Visible) control.Refresh();
            }
        }

        /// <summary>
        /// Switching views stops playback first. The expert layout comes from the saved
        /// viewModeExpert, and the export, plot and waveform-save menus are enabled.
        /// </summary>
        private void ExpertView()
        {
            StopTimers();
            stopTimerIconRefresh();

            SetControllerLayout(viewModeExpert);

            exportProjectAsMp4Menu.Enabled = true;
            exportProjectAsPngMenu.Enabled= true;
            MenuOpenPlotForm.Enabled = true;
            MenuSaveWaveForm.Enabled = true;
        }

        /// <summary>
        /// The simple view stops playback, applies the saved simple layout, disables the
        /// expert-only menus, and hides every existing waveform window, without disposing them.
        /// </summary>
        private void SimpleView()
        {
            StopTimers();
            stopTimerIconRefresh();

            SetControllerLayout(viewModeSimple);

            exportProjectAsMp4Menu.Enabled = false;
            exportProjectAsPngMenu.Enabled = false;
            MenuOpenPlotForm.Enabled = false;
            MenuSaveWaveForm.Enabled = false;

            for (int i = 0; i < cMaxWaveForm; i++)
            {
                if (wf[i] != null && !wf[i].IsDisposed)
                {
                    wf[i].Visible = false;
                }
            }
        }

        private void simpleModeMenu_Click(object sender, EventArgs e)
        {
            // The view is applied before expertMode changes, then all frames are redrawn for the
            // new mode.
            SimpleView();
            expertMode = false;
            RefreshAllFrames();
        }

        private void expertModeMenu_Click(object sender, EventArgs e)
        {
            ExpertView();
            expertMode = true;
            RefreshAllFrames();
        }

        /// <summary>
        /// Each time the options menu opens, its check marks and submenus are rebuilt from the live
        /// fields, so they always match the current state. The video-buffer entry is available only
        /// while at least one movie is loaded.
        /// </summary>
        private void optionMenu_MouseDown(object sender, MouseEventArgs e)
        {
            simpleModeMenu.Checked = !expertMode;
            expertModeMenu.Checked = expertMode;
            ClearFpsMenu();
            SetPlaybackSpeed(playbackSpeed);
            ClearStepTimeMenu();
            SetStepTime(stepTime);
            ClearTimeUnitMenu();
            SetTimeUnit(timeUnit);
            showMainTrackMenu.Checked = mainTrackBar;
            tmsiLargeCounter.Checked = largeCounter;
            if (openedMovieNumber < 0)
            {
                MenuVideoBuffer.Enabled = false; 
            }
            else
                MenuVideoBuffer.Enabled = true; 
        }


    }

}
#pragma warning restore CS8625
