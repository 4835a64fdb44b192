/*
 * Gives the controller's movie forms four services: duplicating a movie into the next slot,
 * caching oversized edited movies as resized MJPG files, computing stabilization offsets from
 * optical flow, and exporting several forms as one composite video or PNG sequence.
 * CompressAllVideos first calls CountDirtyNumber for the progress total, then calls CompressVideo
 * for each qualifying movie. The Cancel button that CompressVideo adds sets the shared
 * bufferingCancelled flag. Both the batch loop and the per-frame loop read that flag. Progress
 * windows are frmMyMessageBox forms, and Application.DoEvents keeps them responsive during these
 * long synchronous loops.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using OpenCvSharp;
using OpenCvSharp.Extensions;
using Point = System.Drawing.Point;
using Size = OpenCvSharp.Size;

namespace avitest04.Services
{
    public static class MovieService
    {
        /// <summary>
        /// Shared cancel flag, set only by the Cancel button's click handler in CompressVideo.
        /// CompressAllVideos clears it before and after each batch, so a cancel affects only the
        /// batch that is running.
        /// </summary>
        private static volatile bool bufferingCancelled = false;

        /// <summary>
        /// Fills the form in slot OpenedMovieNumber + 1 from the selected form and shows it. For
        /// example, with OpenedMovieNumber 2 and duplicateFormIndex 1, slot 3 gets form 1's path.
        /// The destination form must already exist in Movies; this method does not create one.
        /// </summary>
        public static void DuplicateMovie(FrmController controller, int duplicateFormIndex)
        {
            // A negative index means no form is selected, so this returns before OpenedMovieNumber
            // is touched.
            if (duplicateFormIndex < 0)
            {
                MessageBox.Show("No Video Form is selected.", "Error",
                              MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // 新しいフォーム用のインデックスを割り当て
            controller.OpenedMovieNumber++;
            // OpenedMovieNumber is incremented before the range check; a duplicate rejected there
            // gives the slot number back, so the number never passes the last slot.
            int newFormIndex = controller.OpenedMovieNumber;

            // ガード（念のため）
            if (newFormIndex < 0 || newFormIndex >= controller.Movies.Length)
            {
                controller.OpenedMovieNumber--;
                MessageBox.Show("Cannot duplicate movie: index out of range.", "Error",
                              MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // ソース（複製元）と複製先
            frmMovie? src = controller.Movies[duplicateFormIndex];
            frmMovie? destForm = controller.Movies[newFormIndex];

            // This path returns without drawing anything.
            if (src == null || src.IsDisposed || destForm == null || destForm.IsDisposed)
            {
                MessageBox.Show("Cannot duplicate movie: source or destination form invalid.", "Error",
                              MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // minimal duplication: set path, show, then refresh frames
            destForm.aviPath = src.aviPath;
            destForm.Show();

            // With auto layout off, only the path is copied, and the destination keeps its own
            // slider and crop values. RefreshFrame below still uses the source's current frame.
            if (FrmController.autoLayout)
            {
                // Layout runs before the state copy, so it positions the form using whatever
                // values the destination already holds.
                controller.LayoutAssist(newFormIndex);

                // Copy the slider and crop/stabilization state from the source form.
                destForm.triggerFrame = src.triggerFrame;
                destForm.frameRate = src.frameRate;
                destForm.currentFrame = src.currentFrame;
                destForm.cGamma = src.cGamma;
                destForm.cA = src.cA;
                destForm.cR = src.cR;
                destForm.cX = src.cX;
                destForm.cY = src.cY;
                destForm.oX = src.oX;
                destForm.oY = src.oY;
                destForm.virLine = src.virLine;
                destForm.horLine = src.horLine;
                destForm.VirLine_Loc_X = src.VirLine_Loc_X;
                destForm.HorLine_Loc_Y = src.HorLine_Loc_Y;
            }

            // **ここが重要**：フレームを描画して複製先に反映させる
            destForm.RefreshFrame(src.currentFrame);
        }


        /// <summary>
        /// Caches every open movie that is both dirty and wider than its own threshold. An
        /// exception from one movie is shown in a message box and the loop moves on to the next. A
        /// cancel ends the batch after the current movie.
        /// </summary>
        public static void CompressAllVideos(FrmController controller)
        {
            bufferingCancelled = false;

            // The total is counted up front so the progress text can read
            // "(processedNumber/dirtyNumber)". Example: three qualifying movies give "(1/3)", then
            // "(2/3)", then "(3/3)".
            int dirtyNumber = CountDirtyNumber(controller);

            // Every progress window in the batch is anchored to the controller's top-left corner;
            // CompressVideo places each window just above this point.
            Point location = new Point(controller.Left, controller.Top);

            // processed counter only increments when we found a movie to process
            int processedNumber = 0;
            // The bound is inclusive because OpenedMovieNumber is the highest used slot index, not
            // a count.
            for (int i = 0; i <= controller.OpenedMovieNumber; i++)
            {
                // Checked before each movie, so a cancel never starts another compression.
                if (bufferingCancelled) break;

                frmMovie? movie = controller.Movies[i];
                if (movie == null || movie.IsDisposed) continue;

                int tmpVideoThresh = movie.GetTmpVideoThresh();
                // This test must stay the same as the one in CountDirtyNumber, or processedNumber
                // could go past dirtyNumber in the progress text.
                if (movie.aviWidth > tmpVideoThresh && movie.dirty)
                {
                    processedNumber++;
                    try
                    {
                        CompressVideo(movie, location, processedNumber, dirtyNumber);
                    }
                    catch (Exception ex)
                    {
                        // Wrapped so that a failure in the message box itself cannot stop the
                        // remaining movies.
                        try
                        {
                            MessageBox.Show("Error compressing video: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        catch { }
                    }

                    // The flag is set from the progress window during CompressVideo; breaking here
                    // skips every later movie.
                    if (bufferingCancelled)
                    {
                        break;
                    }
                }
            }

            // Cleared so the next batch, or a later direct call to CompressVideo, does not start
            // already cancelled.
            bufferingCancelled = false;
        }

        /// <summary>
        /// Counts with the same open-and-dirty-and-too-wide test as CompressAllVideos. The count is
        /// zero when no slot qualifies.
        /// </summary>
        public static int CountDirtyNumber(FrmController controller)
        {
            int count = 0;
            for (int i = 0; i <= controller.OpenedMovieNumber; i++)
            {
                var movie = controller.Movies[i];
                if (movie == null || movie.IsDisposed) continue;
                int tmpVideoThresh = movie.GetTmpVideoThresh();
                if (movie.aviWidth > tmpVideoThresh && movie.dirty)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Fills dx, dy and da with one value per frame: the smoothed camera trajectory minus the
        /// raw accumulated trajectory. The caller's isDeshaking flag prevents re-entry and is
        /// cleared on every exit. Errors, such as a video that cannot be opened, propagate to the
        /// caller.
        /// </summary>
        public static void StabilizeVideo(List<float> dx, List<float> dy, List<float> da, ref bool isDeshaking,
            Point location, string inputFilePath)
        {
            // A call made while a run is active returns at once and leaves the lists untouched.
            if (isDeshaking) return;
            isDeshaking = true;

            try
            {
                // 以前のトランスフォーム情報を破棄
                dx.Clear();
                dy.Clear();
                da.Clear();

                // 進捗表示用ウィンドウ
                // Disposed on every way out of this block, a failure too.
                using frmMyMessageBox aviProgressWindow = new frmMyMessageBox();
                aviProgressWindow.Show();
                aviProgressWindow.TopMost = true;
                // Placed so the window's bottom edge overlaps the anchor point by 8 pixels.
                aviProgressWindow.Location = new Point(location.X, location.Y - aviProgressWindow.Height + 8);
                aviProgressWindow.Text = "Stabilizing Progress";

                // 1) Optical Flow ベースでフレーム間の変位(dx,dy,da)を求める
                // 2) その累積を滑らかにした累積（trajectory）を作る
                // 3) smoothed - accumulated を差分として返す

                using (VideoCapture capture = new VideoCapture(inputFilePath))
                {
                    // The thrown exception leaves through both finally blocks, so isDeshaking is
                    // reset and the progress window is disposed.
                    if (!capture.IsOpened())
                        throw new Exception("Can't Open Video file..");

                    double fps = capture.Fps;
                    int width = capture.FrameWidth;
                    int height = capture.FrameHeight;
                    // The frame count comes from the container's metadata, and every per-frame
                    // array is sized by it. Entries for frames that are never read stay at 0.
                    int totalFrames = (int)capture.Get(VideoCaptureProperties.FrameCount);

                    // accDx[i] holds the motion from frame i-1 to frame i. Index 0 is never
                    // written and stays 0, because the first frame has no predecessor.
                    double[] accDx = new double[totalFrames];
                    double[] accDy = new double[totalFrames];
                    double[] accDa = new double[totalFrames];

                    using (Mat prev = new Mat())
                    using (Mat prevGray = new Mat())
                    using (Mat curr = new Mat())
                    using (Mat currGray = new Mat())
                    {
                        // 読み始め
                        capture.Read(prev);
                        // The first frame is converted to gray because corner detection and
                        // Lucas-Kanade tracking both work on single-channel images.
                        Cv2.CvtColor(prev, prevGray, ColorConversionCodes.BGR2GRAY);

                        int oldProgress = -1;

                        for (int i = 1; i < totalFrames; i++)
                        {
                            // UI 進捗更新（あまり頻繁にやらない）
                            if (i % 10 == 0 || i == totalFrames - 1)
                            {
                                // This phase reports 0 to 99. For example, i = 500 of 1000 frames
                                // gives 50. The oldProgress check skips repeated values.
                                int progress = (int)(((float)i / totalFrames) * 100.0f);
                                if (progress != oldProgress)
                                {
                                    oldProgress = progress;
                                    try
                                    {
                                        if (aviProgressWindow != null && !aviProgressWindow.IsDisposed)
                                        {
                                            // Invoke runs the label update on the window's UI
                                            // thread, and DoEvents inside it lets the window
                                            // repaint during this blocking loop.
                                            aviProgressWindow.Invoke(new Action(() =>
                                            {
                                                aviProgressWindow.label1.Text = "Wait a moment. Stabilizing video files:(" + progress.ToString() + "/100)";
                                                Application.DoEvents();
                                            }));
                                        }
                                    }
                                    catch { }
                                }
                            }

                            // A failed read ends the loop early. The remaining entries stay 0, so
                            // they add no motion to the trajectory.
                            if (!capture.Read(curr))
                                break;

                            Cv2.CvtColor(curr, currGray, ColorConversionCodes.BGR2GRAY);

                            // 特徴点検出
                            Point2f[] prevPts = Cv2.GoodFeaturesToTrack(
                                prevGray,
                                FrmController.MaxCorners,
                                FrmController.QualityLevel,
                                FrmController.MinDistance,
                                null,
                                FrmController.BlockSize,
                                false,
                                FrmController.KValue
                            );

                            // Optical Flow（Lucas-Kanade）
                            Point2f[] nextPts = new Point2f[prevPts.Length];
                            // status[k] is 1 where corner k was found in the current frame;
                            // nextPts[k] is its new position.
                            Cv2.CalcOpticalFlowPyrLK(
                                prevGray,
                                currGray,
                                prevPts,
                                ref nextPts,
                                out byte[] status,
                                out float[] err,
                                winSize: new Size(FrmController.WinSize, FrmController.WinSize),
                                maxLevel: FrmController.MaxLevel,
                                criteria: null,
                                flags: OpticalFlowFlags.None,
                                minEigThreshold: 0.0001
                            );

                            // 対応点フィルタリング
                            List<Point2f> prevPointsFiltered = new List<Point2f>();
                            List<Point2f> nextPointsFiltered = new List<Point2f>();
                            for (int k = 0; k < status.Length; k++)
                            {
                                if (status[k] == 1)
                                {
                                    prevPointsFiltered.Add(prevPts[k]);
                                    nextPointsFiltered.Add(nextPts[k]);
                                }
                            }

                            // With fewer than 10 tracked pairs, the frame repeats the previous
                            // frame's motion, or 0 for the first pair. prev still advances, so the
                            // next pair starts from this frame.
                            if (prevPointsFiltered.Count < 10)
                            {
                                // 足りなければ直近値で補完（なければ0）
                                if (i > 1)
                                {
                                    accDx[i] = accDx[i - 1];
                                    accDy[i] = accDy[i - 1];
                                    accDa[i] = accDa[i - 1];
                                }
                                else
                                {
                                    accDx[i] = 0;
                                    accDy[i] = 0;
                                    accDa[i] = 0;
                                }
                                currGray.CopyTo(prevGray);
                                curr.CopyTo(prev);
                                continue;
                            }

                            // 変位推定
                            using (Mat affine = Cv2.EstimateAffine2D(
                                InputArray.Create(prevPointsFiltered.ToArray()),
                                InputArray.Create(nextPointsFiltered.ToArray()),
                                null,
                                RobustEstimationAlgorithms.RANSAC,
                                ransacReprojThreshold: 3.0, // 3 pixel
                                maxIters: 2000,
                                confidence: 0.99,
                                refineIters: 10))
                            {
                                // An empty result means RANSAC found no model. The previous motion
                                // is reused; for i = 1 the entry keeps its initial 0.
                                if (affine.Empty())
                                {
                                    if (i > 1)
                                    {
                                        accDx[i] = accDx[i - 1];
                                        accDy[i] = accDy[i - 1];
                                        accDa[i] = accDa[i - 1];
                                    }
                                    currGray.CopyTo(prevGray);
                                    curr.CopyTo(prev);
                                    continue;
                                }

                                // Translation comes from the third column, and rotation in radians
                                // from atan2(m10, m00). For a pure rotation by θ, m00 = cosθ and
                                // m10 = sinθ, which gives θ.
                                double txRaw = affine.At<double>(0, 2);
                                double tyRaw = affine.At<double>(1, 2);
                                double raRaw = Math.Atan2(affine.At<double>(1, 0), affine.At<double>(0, 0));

                                accDx[i] = txRaw;
                                accDy[i] = tyRaw;
                                accDa[i] = raRaw;
                            }

                            // 次反復のために prev を更新
                            currGray.CopyTo(prevGray);
                            curr.CopyTo(prev);
                        }

                        // 累積（生変位を積分して軌跡を作る）
                        double[] accX = new double[totalFrames];
                        double[] accY = new double[totalFrames];
                        double[] accA = new double[totalFrames];

                        // Running sums turn per-frame motion into a trajectory. For example, accDx
                        // = 0, 2, -1, 3 gives accX = 0, 2, 1, 4.
                        accX[0] = accDx[0];
                        accY[0] = accDy[0];
                        accA[0] = accDa[0];

                        for (int i = 1; i < totalFrames; i++)
                        {
                            accX[i] = accX[i - 1] + accDx[i];
                            accY[i] = accY[i - 1] + accDy[i];
                            accA[i] = accA[i - 1] + accDa[i];
                        }

                        // 軌跡を滑らかにする（ガウスカーネル平滑化）
                        double[] smoothX = new double[totalFrames];
                        double[] smoothY = new double[totalFrames];
                        double[] smoothA = new double[totalFrames];

                        // The window reaches 30 frames on each side with sigma = 10. The weight is
                        // 1 at distance 0 and exp(-900/200) ≈ 0.011 at distance 30.
                        int windowSize = 30;
                        double[] gaussianWeights = new double[windowSize + 1];
                        double sigma = windowSize / 3.0;
                        for (int i = 0; i <= windowSize; i++)
                        {
                            gaussianWeights[i] = Math.Exp(-Math.Pow(i, 2) / (2 * sigma * sigma));
                        }

                        // This phase reports 50 to 59.
                        for (int i = 0; i < totalFrames; i++)
                        {
                            if (i % 10 == 0 || i == totalFrames - 1)
                            {
                                int progress = 50 + (int)(((float)i / totalFrames) * 10);
                                try
                                {
                                    if (aviProgressWindow != null && !aviProgressWindow.IsDisposed)
                                    {
                                        aviProgressWindow.Invoke(new Action(() =>
                                        {
                                            aviProgressWindow.label1.Text = "Wait a moment. Stabilizing video files:(" + progress.ToString() + "/100)";
                                            Application.DoEvents();
                                        }));
                                    }
                                }
                                catch { }
                            }

                            double sumX = 0, sumY = 0, sumA = 0;
                            double weightSum = 0;
                            // The window is clipped at both ends of the video. Dividing by
                            // weightSum still gives a true weighted average, and weightSum is at
                            // least 1 because j = i is always included.
                            int start = Math.Max(0, i - windowSize);
                            int end = Math.Min(totalFrames - 1, i + windowSize);
                            for (int j = start; j <= end; j++)
                            {
                                // The clamped start and end keep idx within 0..windowSize, so the
                                // weight lookup stays inside the array.
                                int idx = Math.Abs(i - j);
                                double w = gaussianWeights[idx];
                                sumX += accX[j] * w;
                                sumY += accY[j] * w;
                                sumA += accA[j] * w;
                                weightSum += w;
                            }

                            smoothX[i] = sumX / weightSum;
                            smoothY[i] = sumY / weightSum;
                            smoothA[i] = sumA / weightSum;
                        }

                        // 最終的にメンバ配列（dx,dy,da）へ「滑らかなトラジェクトリーと積算値の差分」を格納する
                        using (Mat transform = new Mat())
                        {
                            try
                            {
                                // Each entry is the offset from the raw trajectory to the smoothed
                                // one. For example, accX = 4 and smoothX = 2.5 give dx = -1.5.
                                for (int i = 0; i < totalFrames; i++)
                                {
                                    double diffX = smoothX[i] - accX[i];
                                    double diffY = smoothY[i] - accY[i];
                                    double diffA = smoothA[i] - accA[i];

                                    // **逆符号にしない（正の差分を保存する）**
                                    dx.Add((float)diffX);
                                    dy.Add((float)diffY);
                                    da.Add((float)diffA);
                                }


                                // cleanup
                                capture.Release();
                                aviProgressWindow.Close();
                                aviProgressWindow.Dispose();

                                // Forces a full collection and waits for finalizers before the
                                // method returns.
                                GC.Collect();
                                GC.WaitForPendingFinalizers();
                            }
                            finally
                            {
                                transform?.Dispose();
                            }
                        }
                    }
                }
            }
            finally
            {
                // Runs on success, on the early return, and on failure, so the caller can start a
                // new run.
                isDeshaking = false;
            }
        }

        /// <summary>
        /// Re-encodes movie.aviPath to TmpWorkFolder/.TmpFormViewer/&lt;formIndex&gt;.mp4, applying
        /// rotation, scale, offset and mirroring, then resizing and sharpening each frame. A
        /// finished run clears dirty and calls SwapVideoPath. A cancelled run deletes the partial
        /// file instead.
        /// </summary>
        public static void CompressVideo(frmMovie movie, Point location, int processedNumber, int dirtyNumber)
        {
            using (var aviProgressWindow = new frmMyMessageBox())
            {
                ///////////////////// Add Cancel button
                aviProgressWindow.Show();
                aviProgressWindow.TopMost = true;
                aviProgressWindow.Location = new Point(location.X, location.Y - aviProgressWindow.Height + 8);
                aviProgressWindow.Width = 400;

                // create cancel button inside form so user can cancel writing
                var btnCancel = new Button();
                btnCancel.Text = "Cancel";
                btnCancel.Width = 72;
                btnCancel.Height = 24;
                int rightMargin = 18;
                int bottomMargin = 8;
                // The button sits at the bottom-right of the client area. Math.Max keeps it at
                // least 8 pixels from the left edge and bottomMargin from the top when the window
                // is small.
                btnCancel.Left = Math.Max(aviProgressWindow.ClientSize.Width - btnCancel.Width - rightMargin, 8);
                btnCancel.Top = Math.Max(aviProgressWindow.ClientSize.Height - btnCancel.Height - bottomMargin, bottomMargin);
                btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                aviProgressWindow.Controls.Add(btnCancel);
                btnCancel.BringToFront();

                // The handler runs inside the frame loop's DoEvents call. The flag it sets is seen
                // before the next frame, and CompressAllVideos also stops after this movie.
                btnCancel.Click += (s, e) =>
                {
                    bufferingCancelled = true;
                    // disable to avoid double presses
                    btnCancel.Enabled = false;
                    try
                    {
                        aviProgressWindow.label1.Text = "Cancelling...";
                        Application.DoEvents();
                    }
                    catch { }
                };

                // There is one cache file per form slot, so compressing the same slot again
                // overwrites its file.
                string filePath = Path.Combine(FrmController.TmpWorkFolder, ".TmpFormViewer", movie.formIndex.ToString() + ".mp4");

                // movie の tmp size thresh を取得
                int tmpVideoThresh = movie.GetTmpVideoThresh();

                // cancelled flag: if true we will not finalize the cache
                bool cancelled = false;

                // display画面を生成する
                using (Bitmap bitmap = new Bitmap(movie.playerWidth, movie.playerHeight))
                using (Graphics graphics = Graphics.FromImage(bitmap))
                using (VideoWriter writer = new VideoWriter())  // VCを使ってキャッシュ用に保存する
                using (VideoCapture capture = new VideoCapture(movie.aviPath))
                {
                    // The output width is the threshold, or the player width if that is larger.
                    // For example, threshold 1280, player 1600 and source 3840 give thresh 1600
                    // and mRate ≈ 0.417; an aspect ratio of 16/9 then gives height 900.
                    int thresh = tmpVideoThresh;
                    if (movie.playerWidth > tmpVideoThresh)
                    {
                        thresh = movie.playerWidth;
                    }

                    movie.mRate = 1f * thresh / movie.aviWidth;
                    int newHeight = (int)(1f * thresh / movie.aspectRatio);
                    // mRate is computed before this rounding, so it ignores the extra pixel. For
                    // example, a width of 1281 becomes 1282.
                    if (thresh % 2 != 0) thresh++;
                    if (newHeight % 2 != 0) newHeight++;

                    // The output is always 30 fps, whatever the source rate; each output frame
                    // matches one source frame.
                    writer.Open(filePath, FourCC.MJPG, 30, new Size(thresh, newHeight));
                    writer.Set(VideoWriterProperties.Quality, 90);

                    // The center weight is 1.5 and the eight neighbors are -0.05 each, so the
                    // kernel sums to 1.1: it sharpens and also raises overall intensity by 10%.
                    using (Mat kernel = new Mat(3, 3, MatType.CV_32F))
                    {
                        kernel.Set(0, 0, -0.05f);
                        kernel.Set(0, 1, -0.05f);
                        kernel.Set(0, 2, -0.05f);
                        kernel.Set(1, 0, -0.05f);
                        kernel.Set(1, 1, 1.5f);
                        kernel.Set(1, 2, -0.05f);
                        kernel.Set(2, 0, -0.05f);
                        kernel.Set(2, 1, -0.05f);
                        kernel.Set(2, 2, -0.05f);

                        // The warp is built only when rotation, scale, offset or mirroring differ
                        // from identity; otherwise frames go straight to resizing.
                        bool hasGeometry = (movie.cR != 1.0 || movie.cA != 0.0 || movie.oX != 0 || movie.oY != 0 || movie.mirrorImage);

                        Mat? warpMat = null;
                        try
                        {
                            if (hasGeometry)
                            {
                                // Both point sets are the unit triangle, one shifted by (oX, oY),
                                // so m1 is a pure translation by that offset.
                                Point2f center = new Point2f(movie.cX, movie.cY);
                                Point2f[] srcPts = new Point2f[]
                                {
                            new Point2f(0.0f, 0.0f),
                            new Point2f(1.0f, 0.0f),
                            new Point2f(0.0f, 1.0f)
                                };
                                Point2f[] dstPts = new Point2f[]
                                {
                            new Point2f(movie.oX, movie.oY),
                            new Point2f(movie.oX + 1.0f, movie.oY),
                            new Point2f(movie.oX, movie.oY + 1.0f)
                                };

                                if (movie.mirrorImage)
                                {
                                    // The frame is flipped after the warp, so the rotation center
                                    // is reflected across the width to match.
                                    center.X = movie.aviWidth - movie.cX;
                                }

                                // Rotates by cA degrees about the center and scales by 1/cR.
                                // OpenCV treats positive angles as counterclockwise.
                                using (Mat m2 = Cv2.GetRotationMatrix2D(center, movie.cA, 1.0 / movie.cR))
                                using (Mat m1 = Cv2.GetAffineTransform(srcPts, dstPts))
                                {
                                    // Convert to 3x3 and compose
                                    using (Mat mat3_1 = (Mat)Mat.Eye(3, 3, MatType.CV_64F))
                                    using (Mat mat3_2 = (Mat)Mat.Eye(3, 3, MatType.CV_64F))
                                    {
                                        // Both 2x3 affines are padded to 3x3 with the identity's
                                        // bottom row. The product mat3_2 * mat3_1 applies the
                                        // rotation first and then the translation, and its top two
                                        // rows form the combined warp.
                                        for (int y = 0; y < 2; y++)
                                            for (int x = 0; x < 3; x++)
                                                mat3_1.Set(y, x, m2.Get<double>(y, x));

                                        for (int y = 0; y < 2; y++)
                                            for (int x = 0; x < 3; x++)
                                                mat3_2.Set(y, x, m1.Get<double>(y, x));

                                        using (Mat tmpMat = (Mat)(mat3_2 * mat3_1))
                                        {
                                            warpMat = new Mat(2, 3, MatType.CV_64F);
                                            for (int y = 0; y < 2; y++)
                                                for (int x = 0; x < 3; x++)
                                                    warpMat.Set(y, x, tmpMat.Get<double>(y, x));
                                        }
                                    }
                                }
                            }

                            using (Mat image = new Mat())
                            using (Mat geometryResult = new Mat())
                            using (Mat resizedImage = new Mat())
                            using (Mat outputImage = new Mat())
                            {
                                // The loop is bounded by the stored frame count but stops earlier
                                // if a read returns an empty frame.
                                for (int i = 0; i < movie.aviFrameNumber; i++)
                                {
                                    // check cancellation between frames
                                    if (bufferingCancelled)
                                    {
                                        cancelled = true;
                                        break;
                                    }

                                    // The label updates on every tenth frame and on the last
                                    // frame; the DoEvents call here is also what lets the Cancel
                                    // click run.
                                    if (i % 10 == 0 || i == movie.aviFrameNumber - 1)
                                    {
                                        aviProgressWindow.Text = "Conversion Progress";
                                        aviProgressWindow.label1.Text = "Wait a moment. Caching video files:(" + processedNumber.ToString() + "/" + dirtyNumber.ToString() + ") "
                                        + i.ToString() + "/" + movie.aviFrameNumber.ToString();
                                        Application.DoEvents();
                                    }

                                    capture.Read(image);
                                    if (image.Empty())
                                    {
                                        break;
                                    }

                                    Mat currentMat = image;

                                    if (hasGeometry)
                                    {
                                        if (warpMat != null)
                                        {
                                            // The warp keeps the source size; resizing to the
                                            // cache size happens after it.
                                            Cv2.WarpAffine(image, geometryResult, warpMat, new Size(movie.aviWidth, movie.aviHeight));
                                            currentMat = geometryResult;
                                        }
                                        if (movie.mirrorImage)
                                        {
                                            Cv2.Flip(currentMat, currentMat, FlipMode.Y);
                                        }
                                    }

                                    // リサイズして新しいにファイルに保存する
                                    // writerに対してodd numberだとfalseが帰ってくるので強制refreshしたあとに、保存する。
                                    Cv2.Resize(currentMat, resizedImage, new Size(thresh, newHeight));
                                    currentMat = resizedImage;

                                    // Sharpen filter
                                    Cv2.Filter2D(currentMat, outputImage, currentMat.Depth(), kernel);
                                    // Every frame that reaches this point is written, so a
                                    // cancelled run leaves a partial file.
                                    writer.Write(outputImage);

                                }// for frame numbers
                            }//{ Mat image = ...
                        }
                        finally
                        {
                            // warpMat is created outside any using statement, so it is disposed
                            // here, whether or not an exception occurred.
                            warpMat?.Dispose();
                        }
                    }//using (Mat kernel = ...
                }//{ Mat bitmap = ...

                // Only finalize cache if not cancelled
                if (cancelled)
                {
                    // attempt to remove partially written tmp file
                    try
                    {
                        // Deletion errors are ignored, so a partial file may remain.
                        if (File.Exists(filePath)) File.Delete(filePath);
                    }
                    catch { }
                }
                else
                {
                    // finalize cache
                    movie.dirty = false;
                    // Clearing dirty drops this movie from CountDirtyNumber's count in later
                    // batches.
                    movie.SwapVideoPath();
                }

                // ensure our cancel button removed
                try
                {
                    // Cancel ボタンの後始末
                    btnCancel.Dispose();
                    // Close is guarded; the using statement disposes the window anyway.
                    aviProgressWindow.Close();
                }
                catch { }
            }//using (var frm = ....
        }


        /// <summary>
        /// Composites each listed form's picture box image into a frame the size of bounds, once
        /// per step from loopStartTime to loopEndTime. The result is written as one mp4, or as a
        /// separate PNG per step for any other fileType. The controller is disabled for the whole
        /// export.
        /// </summary>
        public static void ExportVideo(FrmController controller, List<frmMovie> movies, string savePath, string fileType, Rectangle bounds)
        {
            // Returns before any window is created or the controller is disabled.
            if (movies == null || movies.Count == 0) return;

            // 進捗表示用ウィンドウ
            frmMyMessageBox aviProgressWindow = new frmMyMessageBox();
            aviProgressWindow.Show();
            aviProgressWindow.TopMost = true;
            aviProgressWindow.Text = "Conversion Progress";
            
            // Disable controller while exporting
            controller.Enabled = false;

            try
            {
                int exportWidth = bounds.Width;
                int exportHeight = bounds.Height;

                int divisor = 2;
                // For an odd positive size, x % 2 is 1, so 1279 becomes 1280.
                if (exportWidth % divisor != 0) exportWidth += exportWidth % divisor;
                if (exportHeight % divisor != 0) exportHeight += exportHeight % divisor;


                using (VideoWriter writer = new VideoWriter())
                {
                    // For any other fileType the writer is never opened, and frames are saved as
                    // PNG files instead.
                    if (fileType == "mp4")
                    {
                        // H.264 で書き出し
                        writer.Open(savePath, FourCC.H264, FrmController.playbackSpeed, new OpenCvSharp.Size(exportWidth, exportHeight));
                        // Without an H.264 encoder, MPEG-4 Part 2 writes the same .mp4.
                        if (!writer.IsOpened())
                            writer.Open(savePath, FourCC.MP4V, FrmController.playbackSpeed, new OpenCvSharp.Size(exportWidth, exportHeight));
                        if (!writer.IsOpened())
                        {
                            MessageBox.Show("Failed to create video file.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            // This return is inside the try block, so the finally block still
                            // re-enables the controller and closes the window.
                            return;
                        }
                    }

                    int startTime = FrmController.loopStartTime;
                    int endTime = FrmController.loopEndTime;
                    int step = FrmController.stepTime;

                    // output image reused
                    using (Bitmap outBitmap = new Bitmap(exportWidth, exportHeight))
                    using (Graphics g = Graphics.FromImage(outBitmap))
                    {
                        // For mp4, t may reach endTime + 1, while PNG stops at endTime. For
                        // example, start 0, end 3 and step 1 give five mp4 frames (t = 0 to 4) but
                        // four PNGs.
                        for (int t = startTime; t <= endTime + 1; t += step)
                        {
                            if (t > endTime && fileType != "mp4") break;

                            aviProgressWindow.label1.Text = $"Wait a moment. Creating Movie File({t}/{endTime})";
                            Application.DoEvents();

                            // clear
                            g.FillRectangle(Brushes.White, 0, 0, exportWidth, exportHeight);

                            foreach (var movie in movies)
                            {
                                if (movie == null || movie.IsDisposed) continue;

                                // frame index calculation
                                long currentTick = t;
                                // The offset from triggerFrame is t scaled by the movie's
                                // frameRate over 10000 and rounded. For example, frameRate 30 and
                                // t = 1000 give triggerFrame + 3.
                                int frameIndex = movie.triggerFrame + (int)Math.Round(currentTick * movie.frameRate / 10000.0);

                                // The form is redrawn at frameIndex before its picture box image
                                // is copied into the composite.
                                movie.RefreshFrame(frameIndex);

                                // The picture box is placed at the form's position plus the border
                                // and title offsets, then shifted into the coordinates of bounds.
                                int movieLeft = movie.Left + controller.BorderSize;
                                int movieTop = movie.Top + controller.TitleHeight;

                                int drawX = movieLeft - bounds.Left;
                                int drawY = movieTop - bounds.Top;

                                if (movie.pictureBox1.Image != null)
                                {
                                    // The image is drawn at the picture box's displayed size, not
                                    // at its native size.
                                    g.DrawImage(movie.pictureBox1.Image, drawX, drawY, movie.pictureBox1.Width, movie.pictureBox1.Height);
                                }
                            } // foreach

                            if (fileType == "mp4")
                            {
                                // VideoWriter は Mat を受け取る（OpenCvSharpの Bitmap -> Mat 変換を使用）
                                using (Mat matFrame = BitmapConverter.ToMat(outBitmap))
                                {
                                    // The 32 bit bitmap gives four channels; the writer drops
                                    // any frame that is not three-channel.
                                    Cv2.CvtColor(matFrame, matFrame, ColorConversionCodes.BGRA2BGR);
                                    writer.Write(matFrame);
                                }
                            }
                            else
                            {
                                // savePath is used as a prefix followed by t/10 with one decimal.
                                // For example, "clip_" with t = 125 gives "clip_12.5.png".
                                string filename = savePath + Math.Round(0.1 * t, 2).ToString("F1") + ".png";
                                outBitmap.Save(filename, System.Drawing.Imaging.ImageFormat.Png);
                            }
                        } // for time

                        if (fileType == "mp4")
                        {
                            // Disposing here finalizes the mp4 before the frames are redrawn; the
                            // using statement disposes the writer again.
                            writer.Dispose();
                        }

                        // Redraws every form after the export loop has moved each listed movie to
                        // other frames.
                        controller.RefreshAllFrames();
                    }
                } // using writer
            }
            finally
            {
                // Re-enable controller
                controller.Enabled = true;
                // Both calls run whether the export finished, returned early, or threw.
                aviProgressWindow.Close();
                aviProgressWindow.Dispose();
            }
        }
    }
}
