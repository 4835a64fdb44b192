/*
 * Handles the controller window's mouse input, its pop-up and edit menus, and its file dialogs,
 * and loads waveform settings from comma-separated key,value text. ParseFCS maps each known key to
 * a setter that writes one WaveForm field and skips unknown or bad lines. Mouse handlers swap
 * button bitmaps, step frames, stop timers or open the context menu. The open, save and append
 * handlers pass the chosen path to ProjectService and then refresh the title and frames. Shared
 * state such as fM, openedMovieNumber, wf and xMovieSrcIndex/xMovieDestIndex is read through the
 * GetAll/GetSelected iterators and by SwapMovie.
 */
using avitest04.Services;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace avitest04
{
    public partial class FrmController
    {
        /// <summary>
        /// Opens the file as UTF-8 and gives the reader to ParseFCS, whose using block closes it,
        /// so nothing needs disposing here.
        /// </summary>
        private void ParseFCSFile(WaveForm w, string filePath) => ParseFCS(w, new StreamReader(filePath, Encoding.UTF8));

        /// <summary>
        /// The same key mapping for any reader of key,value lines; the reader is closed at the end.
        /// </summary>
        internal void ParseFCS(WaveForm w, StreamReader source)
        {
            // Each key names exactly one WaveForm field. The lookup is ordinal and case-sensitive,
            // and a repeated key simply overwrites, so the last occurrence in the file wins.
            // Colour values are signed ARGB integers: for example -16777216 (0xFF000000) becomes
            // opaque black.
            var mapping = new Dictionary<string, Action<string>>
            {
                ["CsvPath"] = v => w._csvFilePath = v,
                ["XMinValue"] = v => w._xMinValue = float.Parse(v),
                ["XMaxValue"] = v => w._xMaxValue = float.Parse(v),
                ["XTics"] = v => w._xTics = int.Parse(v),
                ["YMinValue"] = v => w._yMinValue = float.Parse(v),
                ["YMaxValue"] = v => w._yMaxValue = float.Parse(v),
                ["YTics"] = v => w._yTics = int.Parse(v),
                ["YMinValue2"] = v => w._yMinValue2 = float.Parse(v),
                ["YMaxValue2"] = v => w._yMaxValue2 = float.Parse(v),
                ["YTics2"] = v => w._yTics2 = int.Parse(v),
                ["LineColor1"] = v => w.LineColor[0] = Color.FromArgb(int.Parse(v)),
                ["LineColor2"] = v => w.LineColor[1] = Color.FromArgb(int.Parse(v)),
                ["LineColor3"] = v => w.LineColor[2] = Color.FromArgb(int.Parse(v)),
                ["LineColor4"] = v => w.LineColor[3] = Color.FromArgb(int.Parse(v)),
                ["LineColor5"] = v => w.LineColor[4] = Color.FromArgb(int.Parse(v)),
                ["BackgColor"] = v => w._backgColor = Color.FromArgb(int.Parse(v)),
                ["TickColor"] = v => w._tickColor = Color.FromArgb(int.Parse(v)),
                ["SkipRow"] = v => w._skipRow = int.Parse(v),
                ["Legend1"] = v => w._legends[0] = v,
                ["Legend2"] = v => w._legends[1] = v,
                ["Legend3"] = v => w._legends[2] = v,
                ["Legend4"] = v => w._legends[3] = v,
                ["Legend5"] = v => w._legends[4] = v,
                ["PlotLine2"] = v => w._plotLine[1] = bool.Parse(v),
                ["PlotLine3"] = v => w._plotLine[2] = bool.Parse(v),
                ["PlotLine4"] = v => w._plotLine[3] = bool.Parse(v),
                ["PlotLine5"] = v => w._plotLine[4] = bool.Parse(v),
                ["Top"] = v => w.Top = int.Parse(v),
                ["Left"] = v => w.Left = int.Parse(v),
                ["Width"] = v => w.Width = int.Parse(v),
                ["Height"] = v => w.Height = int.Parse(v),
                ["TimeUnit"] = v => w._timeUnit = v,
                ["Visible"] = v => w.Visible = bool.Parse(v),
            };
            // Adds four per-line keys for each wave index. For i = 0 these are Line1TColum,
            // Line1XColum, Line1YColum and UseY2_1, which write element 0 of the matching arrays.
            for (int i = 0; i < WaveForm.MaxWaveCount; i++)
            {
                // The loop variable is copied so that each lambda keeps its own index rather than
                // sharing i.
                int idx = i; // capture for lambda
                mapping[$"Line{idx + 1}TColum"] = v => w._lineTColumns[idx] = int.Parse(v);
                mapping[$"Line{idx + 1}XColum"] = v => w._lineXColumns[idx] = int.Parse(v);
                mapping[$"Line{idx + 1}YColum"] = v => w._lineYColumns[idx] = int.Parse(v);
                mapping[$"UseY2_{idx + 1}"] = v => w._y2Axes[idx] = bool.Parse(v);
            }

            // The using disposes the reader that was passed in, so a caller must not read from it
            // after this call returns.
            using (var sr = source)
            {
                // Counts every line read, blank ones included. The post-decrement test lets
                // exactly 300 lines through (300 down to 1) before stopping, even if the stream
                // has more.
                int lineCount = 300; // Limit lines to first 300 only
                while (lineCount-- > 0 && !sr.EndOfStream)
                {
                    var line = sr.ReadLine();
                    if (string.IsNullOrWhiteSpace(line)) continue;

                    // Only the first two fields are used: "XMinValue,1.5" gives key XMinValue and
                    // value "1.5". Any further fields are ignored, so a value that itself contains
                    // a comma is cut at that comma. Keys are not trimmed, so leading spaces stop a
                    // match.
                    var parts = line.Split(',');
                    if (parts.Length < 2) continue;

                    string key = parts[0];
                    string value = parts[1];

                    if (mapping.TryGetValue(key, out var setter))
                    {
                        // A value that fails to parse leaves the field unchanged, and reading
                        // carries on with the next line.
                        try { setter(value); }
                        catch { }
                    }
                }
            }
        }

        /// <summary>
        /// ファイルオープン：CON Menu操作: ビデオファイル拡張子関連付け設定ダイアログ呼び出しへ
        /// </summary> 
        private void tsmiAssociateExtension_Click(object sender, EventArgs e)
        {
            FileAssociateForm dlg = new FileAssociateForm();    //インスタンス生成
            // The dialog opens offset by 50 px from the controller's top-left corner.
            dlg.Top = Top + 50;
            // The dialog is modal, so Dispose only runs after the user closes it.
            dlg.Left = Left + 50;
            dlg.ShowDialog();   //フォーム表示
            dlg.Dispose();      //フォームのリソースを解放する
        }

        /// <summary>
        /// CON Pop-Up Menu 生成時に呼ばれる: 表示と同時
        /// </summary>
        private void CmController_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Every check group is cleared first, so only the items set below end up checked,
            // whatever was left from the last time the menu opened.
            ClearMenuChecks(Cm40ms, Cm20ms, Cm10ms, Cm05ms, Cm02ms, Cm01ms);
            ClearMenuChecks(CmSlow, CmModerate, CmFast, CmMax);
            ClearMenuChecks(CmSimpleMode, CmExpertMode);
            ClearMenuChecks(CmTrackBar, CmLargeCounter);

            if (expertMode)
                CmExpertMode.Checked = true;
            else
                CmSimpleMode.Checked = true;
            CmTrackBar.Checked = mainTrackBar;
            CmLargeCounter.Checked = largeCounter;

            // load playback speed setting
            switch (playbackSpeed)
            {
                // Speeds 5, 10, 20 and 30 each map to one item. Any other value shows Moderate
                // checked, but playbackSpeed itself is not changed.
                case 5:
                    CmSlow.Checked = true; break;
                case 10:
                    CmModerate.Checked = true; break;
                case 20:
                    CmFast.Checked = true; break;
                case 30:
                    CmMax.Checked = true; break;
                default:
                    CmModerate.Checked = true; break;
            }

            // Unlike the speed switch there is no default here, so a stepTime other than 1, 2, 5,
            // 10, 20 or 40 leaves every step item unchecked.
            switch (stepTime)
            {
                case 1:
                    Cm01ms.Checked = true; break;
                case 2:
                    Cm02ms.Checked = true; break;
                case 5:
                    Cm05ms.Checked = true; break;
                case 10:
                    Cm10ms.Checked = true; break;
                case 20:
                    Cm20ms.Checked = true; break;
                case 40:
                    Cm40ms.Checked = true; break;
            }
        }

        private void FrmController_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                // The menu is shown at the click point in client coordinates relative to this
                // form.
                CmController.Show(this, e.Location); // メニュー表示　CmControllerはVisual Studio/designerで生成したポップアップメニュー
            }
            else
            {
                // Any non-right click shows the current mode as a tooltip and stops the playback
                // timers and the icon refresh.
                string mode = expertMode ? "Expert Mode" : "Simple Mode";
                modeToolTip.SetToolTip(this, mode);
                StopTimers();
                stopTimerIconRefresh();
            }
        }

        /* ------ メイン(Controller)Formが表示期間の操作部分 ------------------------------------} */
        /// <summary> メインメニューメニュー部（上端部バー部分）mouse down 時のイベントハンドラ
        /// メニュー部を右クリックした場合はコンテキストメニュー(CmController)を表示し、それ以外のボタンの場合は何もしない
        /// メニュー部をマウスでクリックするとタイマー (timer1) を停止する
        /// </summary>
        private void menuStrip1_MouseDown(object sender, MouseEventArgs e)
        {
            // The timer is stopped for every button, before the right-button test.
            timer1.Enabled = false;
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                CmController.Show(this, e.Location); // メニュー表示 CmControllerはVisual Studio/designerで生成したポップアップメニュー
            }
        }

        private void FrmController_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Double-click playback works only in expert mode; in simple mode it is ignored.
            if (expertMode == false)
                return;
            else
                PlayForwardExec(); // Play Forward！
        }

        /// <summary> メインメニューメニュー部（上端部バー部分）の編集サブメニュー部でmouse down時のイベントハンドラ </summary>
        private void editMenu_MouseDown(object sender, MouseEventArgs e)
        {
            // openedMovieNumber is the highest used index into fM, and -1 means no movie is open.
            // So all six edit items are enabled together or disabled together.
            if (openedMovieNumber > -1)
            {
                copyScreenMenu.Enabled = true;      // 現在１枚のフレームのみコピー
                copyAllFramesMenu.Enabled = true;
                selectAllVideoMenu.Enabled = true;  // ビデオ全選択
                deselectAllMenu.Enabled = true;     // ビデオ全非選択
                resetVideoLocationMenu.Enabled = true;      // ビデオ５分割レイアウトリセット
                editVideoPropertyMenu.Enabled = true;
            }
            else
            {
                copyScreenMenu.Enabled = false;
                copyAllFramesMenu.Enabled = false;
                selectAllVideoMenu.Enabled = false;
                deselectAllMenu.Enabled = false;
                resetVideoLocationMenu.Enabled = false;
                editVideoPropertyMenu.Enabled = false;
            }
        }

        private void PbxProportionalEnlarge_MouseDown(object sender, MouseEventArgs e)
        {
            // TmpAlignDistance is doubled only for the duration of the call and then restored. For
            // example, 10 becomes 20 while ProportionalShrink(1.05f) runs and returns to 10
            // afterwards. The shrink handler below does the same with 0.95f.
            SwapButtonImage(PbxProportionalEnlarge, Properties.Resources._23b);
            int OriginalDist = TmpAlignDistance;
            TmpAlignDistance *= 2;
            ProportionalShrink(1.05f);
            TmpAlignDistance = OriginalDist;
        }

        private void PbxProportionalEnlarge_MouseUp(object sender, MouseEventArgs e)
        {
            // Restores the released bitmap that MouseDown swapped out.
            SwapButtonImage(PbxProportionalEnlarge, Properties.Resources._23a);
        }

        private void PbxProportionalShrink_MouseDown(object sender, MouseEventArgs e)
        {
            SwapButtonImage(PbxProportionalShrink, Properties.Resources._21b);
            int OriginalDist = TmpAlignDistance;
            TmpAlignDistance *= 2;
            ProportionalShrink(0.95f);
            TmpAlignDistance = OriginalDist;
        }

        private void PbxProportionalShrink_MouseUp(object sender, MouseEventArgs e)
        {
            SwapButtonImage(PbxProportionalShrink, Properties.Resources._21a);
        }


        /* ------ ユーティリティ系・小物 ------------------------------------------------} */
        /// <summary> メインメニューが移動した場合  に、タイムスタンプウィンドウ等の枠外フォームを同期して移動させる処理 </summary>
        private void FrmController_LocationChanged(object sender, EventArgs e)
        {
            // The timestamp window follows only while it is shown and docked (combo). It sits on
            // the right (shownLocation 0) or left (1) edge, overlapping by borderSize, and its Top
            // always matches the controller's.
            if (lc.Visible && lc.combo) // タイムスタンプ窓
            {
                lc.Top = Top;
                if (lc.shownLocation == 0)
                {
                    lc.Left = Right - borderSize;
                }
                else if (lc.shownLocation == 1)
                {
                    lc.Left = Left - lc.Width + borderSize;
                }
            }
            // The track bar keeps the controller's Left and sits above it (0) or below it (1). The
            // 2 × border width plus 4 px offset pulls it onto the controller's edge.
            if (tb.Visible && tb.combo) // トラックバー
            {
                tb.Left = Left; // トラックバーのX座標はメインフォームと同一固定
                if (tb.shownLocation == 0)
                {
                    tb.Top = Top - tb.Height + 2 * SystemInformation.BorderSize.Width + 4; // サイズ４はちょっと分解能に翻弄された微調整
                    tb.shownLocation = 0;
                }
                else if (tb.shownLocation == 1)
                {
                    tb.Top = Bottom - 2 * SystemInformation.BorderSize.Width - 4;
                    tb.shownLocation = 1;
                }
                // The loop-range rectangle and the tics are drawn separately from the window, so
                // they are redrawn after every move.
                tb.DrawLoopRange(); // TrackBarはすでに表示されていて、自動的に移動してくれるのだが、長方形は動かないので再描画
                tb.DrawTics();  // マウスに連動して、表示ツマミが動くので再描画
                tb.combo = true; // 先方には TrackBar の FormClosing 用。本来は TrackBarのLocationChanged を使うべきだが・・・
            }
        }

        /// <summary>
        /// ボタンのビットマップイメージを差し替える
        /// </summary>
        private void SwapButtonImage(PictureBox pb, Image newImage)
        {
            // The old image is read before the swap and disposed after it, so the PictureBox never
            // shows a disposed image.
            Image oldImage = pb.Image;
            pb.Image = newImage;

            // 古い画像が存在する場合のみDispose
            oldImage?.Dispose();
        }
        /// <summary>
        /// 渡されたメニューアイテムのチェック状態をすべて解除する。
        /// </summary>
        /// <param name="items">対象メニューアイテム群</param>
        private void ClearMenuChecks(params ToolStripMenuItem[] items)
        {
            // Only unchecks items; which item to check again is left to the caller.
            foreach (var item in items)
                item.Checked = false;
        }
        /// <summary>
        /// 現在開いている全frmMovieを返す（iteratorとして）
        /// </summary>
        private IEnumerable<frmMovie> GetAllMovies()
        {
            // The loop bound is inclusive because openedMovieNumber is an index, not a count. With
            // -1 the loop yields nothing. Because this is a lazy iterator, fM is read when the
            // caller enumerates, not when the method is called.
            for (int i = 0; i <= openedMovieNumber; i++)
            {
                if (fM[i] != null && !fM[i].IsDisposed)
                    yield return fM[i];
            }
        }
        /// <summary>
        /// 選択状態（selectedFlag==true）のfrmMovieのみを返す
        /// </summary>
        private IEnumerable<frmMovie> GetSelectedMovies()
        {
            // Same walk as GetAllMovies, keeping only windows whose selectedFlag is set.
            for (int i = 0; i <= openedMovieNumber; i++)
            {
                if (fM[i] != null && !fM[i].IsDisposed && fM[i].selectedFlag)
                    yield return fM[i];
            }
        }
        /// <summary>
        /// 現在開いている全WaveFormを返す
        /// </summary>
        private IEnumerable<WaveForm> GetAllWaveForms()
        {
            // Unlike the movie iterators, this scans the fixed range 0 to cMaxWaveForm - 1 and
            // skips empty or disposed slots.
            for (int i = 0; i < cMaxWaveForm; i++)
            {
                if (wf[i] != null && !wf[i].IsDisposed)
                    yield return wf[i];
            }
        }
        /// <summary>
        /// 選択状態（selectedFlag==true）のWaveFormのみを返す
        /// </summary>
        private IEnumerable<WaveForm> GetSelectedWaveForms()
        {
            // Same scan as GetAllWaveForms, keeping only windows whose selectedFlag is set.
            for (int i = 0; i < cMaxWaveForm; i++)
            {
                if (wf[i] != null && !wf[i].IsDisposed && wf[i].selectedFlag)
                    yield return wf[i];
            }
        }

        /// <summary> チックタック Mouse Down 左右矢印ボタン </summary>
        private void FrmController_MouseDown(object sender, MouseEventArgs e)
        {
            // The mouse side buttons act like the on-screen arrows. XButton1 steps forward one
            // frame and XButton2 steps back one, each pressing the matching button image.
            if (e.Button == System.Windows.Forms.MouseButtons.XButton1) // frwd button
            {
                SwapButtonImage(PbxNextFrame, Properties.Resources._03b);
                StepFwd(1);
            }
            else if (e.Button == System.Windows.Forms.MouseButtons.XButton2) // back BUTTON
            {
                SwapButtonImage(PbxPrevFrame, Properties.Resources._04b);
                StepFwd(-1);
            }
            // Runs for every mouse button, so a plain left click also redraws every open movie.
            RefreshAllDirty(); // チックタックボタンでジャンプした時の再描画処理
        }

        /// <summary>
        /// Redraws each open, undisposed movie through RefreshDirty.
        /// </summary>
        private void RefreshAllDirty()
        {
            foreach (var f in GetAllMovies())
                f.RefreshDirty();
        }

        /// <summary> チックタック Mouse Up 左右矢印ボタン(戻す) </summary>
        private void FrmController_MouseUp(object sender, MouseEventArgs e)
        {
            // Restores the button bitmap that MouseDown replaced for the same side button.
            if (e.Button == System.Windows.Forms.MouseButtons.XButton1) // frwd button
            {
                SwapButtonImage(PbxNextFrame, Properties.Resources._03a);
            }
            else if (e.Button == System.Windows.Forms.MouseButtons.XButton2) // back BUTTON
            {
                SwapButtonImage(PbxPrevFrame, Properties.Resources._04a);
            }
        }

        /// <summary>
        /// 指定された２つのビデオウィンドウの位置とサイズを入れ替える
        /// </summary>
        public void SwapMovie()
        {
            // Both indices must be set (not -1) and must differ, otherwise there is nothing to
            // swap.
            if (xMovieSrcIndex < 0 || xMovieDestIndex < 0 || xMovieSrcIndex == xMovieDestIndex)
                return; // 入力値が不正なら何もしない

            if (xMovieSrcIndex >= fM.Length || xMovieDestIndex >= fM.Length)
                return; // 配列外参照防止

            // These are form references, so the swaps below change the windows themselves, not
            // copies.
            var src = fM[xMovieSrcIndex];
            var dest = fM[xMovieDestIndex];

            if (src == null || dest == null || src.IsDisposed || dest.IsDisposed)
                return; // 該当ウィンドウが存在しない場合は処理しない

            // 位置・サイズの入れ替え
            (src.Top, dest.Top) = (dest.Top, src.Top);
            (src.Left, dest.Left) = (dest.Left, src.Left);
            (src.Width, dest.Width) = (dest.Width, src.Width);
            (src.Height, dest.Height) = (dest.Height, src.Height);

            // 入れ替え後の位置を保存
            src.StoreFormLocation();
            // Each window stores its new position and size through StoreFormLocation.
            dest.StoreFormLocation();

            // Both indices are cleared before the redraw, so the next swap needs a fresh pair of
            // picks even if a redraw below throws.
            xMovieSrcIndex = xMovieDestIndex = -1;

            // 入れ替えた２ウィンドウを個別に再描画
            foreach (var win in new[] { src, dest })
            {
                // Each window is redrawn in its own try, so an error in one does not stop the
                // other from being redrawn.
                try
                {
                    win.AdjustAspectRatio(0);
                    win.RefreshFrame(win.currentFrame);
                }
                catch { }
            }
        }

        private void openAVIFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // OpenFileDialog クラスのインスタンスを作成
            OpenFileDialog ofd = new OpenFileDialog();

            //[ファイルの種類] に表示される選択肢を指定する
            //指定しないとすべてのファイルが表示される
            ofd.Multiselect = true;
            // The first entry groups all four video extensions and is the one shown by default.
            ofd.Filter =
                "Video files|*.mp4;*.m4v;*.avi;*.mpg|" +
                "Mp4 files(*.mp4)|*.mp4|" +
                "Avi files(*.avi)|*.avi|" +
                "mpeg files(*.mpg)|*.mpg|" +
                "All files(*.*)|*.*";

            // ダイアログを表示する
            DialogResult result = ofd.ShowDialog();

            // OKボタンがクリックされたとき
            if (result == DialogResult.OK)
            {
                // Each chosen file is loaded in turn. The range check, z-order and redraw after
                // the loop run once for the whole batch, not once per file.
                foreach (var fn in ofd.FileNames) // 複数ビデオファイル選択対応
                {
                    if (File.Exists(fn))
                        LoadMovieFile(fn);
                    else
                    {
                        MessageBox.Show("Can't Open Movie File.", "Error.", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        Application.Exit();
                    }
                }
                CheckMaxMinValues();
                BringToFrontAllForms(); // 全フォームのZオーダを最前面に持ってくる
                RefreshAllFrames(); // 画面描画更新
            }
        }

        private void saveProjectFileTMSI_Click(object sender, EventArgs e)
        {
            // SaveFileDialog クラスのインスタンスを作成
            SaveFileDialog sfd = new SaveFileDialog();
            // The dialog starts in the work folder with a default file name. AddExtension adds
            // .fvp when the name typed has no extension.
            sfd.FileName = "New Project.fvp";

            // [ファイルの種類] ボックスに表示される選択肢を設定する
            string directoryName = SettingsManager.GetWorkFolder();
            sfd.InitialDirectory = directoryName;
            sfd.Filter = "Session File(*.fvp)|*.fvp|All files(*.*)|*.*";
            sfd.FilterIndex = 1;
            sfd.Title = "Enter Save name.";
            sfd.RestoreDirectory = true;

            sfd.OverwritePrompt = true;             // 上書き指示の確認
            sfd.CheckPathExists = true;             // 存在する パスを指定する 
            sfd.AddExtension = true;                // 拡張子を自動で付加する
            // ダイアログを表示する
            DialogResult result = sfd.ShowDialog();

            // OKボタンがクリックされたとき
            if (result == DialogResult.OK)
            {
                // The title shows just the file name; the folder is left out.
                ProjectService.SaveProject(this, sfd.FileName);
                projectName = Path.GetFileName(sfd.FileName);
                updateTitle();
            }
        }

        private void openProjectFileTMSI_Click(object sender, EventArgs e)
        {
            // OpenFileDialogクラスのインスタンスを作成
            OpenFileDialog ofd = new OpenFileDialog();
            // On OK, the current windows are cleared by ClearFormInstace before the project loads,
            // so the project replaces the current session rather than adding to it.
            ofd.FileName = "New Project.fvp";
            ofd.InitialDirectory = SettingsManager.GetWorkFolder();
            ofd.Filter = "Project File(*.fvp)|*.fvp|All files(*.*)|*.*";
            ofd.FilterIndex = 1;
            ofd.Title = "Select Project file.";
            ofd.RestoreDirectory = true;
            // ダイアログを表示する
            DialogResult result = ofd.ShowDialog();
            if (result == DialogResult.OK)
            {
                ClearFormInstace();
                ProjectService.OpenProject(this, ofd.FileName);
                projectName = Path.GetFileName(ofd.FileName);
                updateTitle();
                ChangeControllerView();
            }
        }

        private void addProjectFileTMSI_Click(object sender, EventArgs e)
        {
            // OpenFileDialogクラスのインスタンスを作成
            OpenFileDialog ofd = new OpenFileDialog();
            // Adds a project to the current session without clearing anything first.
            ofd.FileName = "Add Project.fvp";
            ofd.InitialDirectory = SettingsManager.GetWorkFolder();
            ofd.Filter = "Session File(*.fvp)|*.fvp|All files(*.*)|*.*";
            ofd.FilterIndex = 1;
            ofd.Title = "Select Project file.";
            ofd.RestoreDirectory = true;
            // ダイアログを表示する
            DialogResult result = ofd.ShowDialog();
            if (result == DialogResult.OK)
            {
                ProjectService.AppendProject(this, ofd.FileName);
                // Each appended name is joined with a colon. For example, "A.fvp" followed by
                // adding "B.fvp" becomes "A.fvp:B.fvp".
                projectName += ":" + Path.GetFileName(ofd.FileName);
                updateTitle();
            }
            // Runs whether the dialog was confirmed or cancelled.
            RefreshAllFrames();
        }

        protected override void Dispose(bool disposing)
        {
            // The designer's components container is released only on an explicit Dispose, not
            // during finalization.
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }
    }
}
