using avitest04.Services;
using avitest04.Utilities;
using OpenCvSharp;
using OpenCvSharp.Extensions;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace avitest04
{
    /// <summary>
    /// One movie window. The controller sets aviPath and calls Show(); the video opens then.
    /// RefreshFrame draws any frame with this window's stabilization, zoom, rotation, offset,
    /// mirror, gamma and guide lines.
    /// </summary>
    public class frmMovie : Form
    {
        public string aviPath = "";
        public string title = "";
        public int formIndex;

        public int playerTop;
        public int playerLeft;
        public int playerWidth;
        public int playerHeight;

        public int triggerFrame;
        public int frameRate = 30;
        public int offsetFrame;
        public int currentFrame;

        public int aviFrameNumber;
        public int aviWidth;
        public int aviHeight;
        public double aspectRatio = 4.0 / 3.0;
        public double aviScale = 1.0;
        /// <summary>
        /// Cache width over source width, set when the cache is written.
        /// </summary>
        public float mRate = 1f;

        public bool mirrorImage;
        public bool virLine;
        public bool horLine;
        public int VirLine_Loc_X;
        public int HorLine_Loc_Y;
        public Color virLineColor = Color.Red;
        public Color horLineColor = Color.Red;

        /// <summary>
        /// View geometry: rotation cA (degrees) and scale 1/cR about (cX, cY) in source pixels,
        /// then the offset (oX, oY). cGamma 1.0 leaves brightness unchanged.
        /// </summary>
        public int cX;
        public int cY;
        public double cR = 1.0;
        public double cA;
        public double cGamma = 1.0;
        public float oX;
        public float oY;

        /// <summary>
        /// True while the cache file does not show the current view; a new window has no cache
        /// yet, and a file left by an earlier window in the same slot must not be read.
        /// </summary>
        public bool dirty = true;
        public bool selectedFlag = false;
        public bool movedFlag = false;
        public bool alignedFlag = false;
        public bool deShake = false;
        public bool isDeshaked = false;

        public readonly object interactionLock = new object();
        public System.Windows.Forms.Timer interactionTimer;
        public bool pendingScale = false;
        public bool pendingRotate = false;

        private VideoCapture? capture;
        private string sourcePath = "";
        private bool usingCache = false;
        private int lastReadFrame = -1;
        private readonly Mat frameMat = new Mat();
        private readonly Mat lut = new Mat(1, 256, MatType.CV_8UC3);

        private bool whiteBalance = false;
        private bool wbParamsValid = false;
        private double sB = 1.0;
        private double sG = 1.0;
        private double sR = 1.0;

        private readonly List<float> dx = new List<float>();
        private readonly List<float> dy = new List<float>();
        private readonly List<float> da = new List<float>();
        private bool isDeshaking = false;

        private bool activateFlag = false;

        private System.ComponentModel.IContainer components;
        public DoubleBufferedPictureBox pictureBox1;

        public frmMovie()
        {
            InitializeComponent();
        }

        private void frmMovie_Load(object sender, EventArgs e)
        {
            SettingsManager.ApplyMovieDefaults(this);
            SwapVideoPath();
            aviFrameNumber = (int)capture!.Get(VideoCaptureProperties.FrameCount);
            aviWidth = capture.FrameWidth;
            aviHeight = capture.FrameHeight;
            if (aviHeight > 0)
                aspectRatio = (double)aviWidth / aviHeight;
            cX = aviWidth / 2;
            cY = aviHeight / 2;
            set_gamma();

            Text = title == "" ? Path.GetFileName(aviPath) : title;
            if (FrmController.TmpWidth > 0 && FrmController.TmpHeight > 0)
                ClientSize = new Size(FrmController.TmpWidth, FrmController.TmpHeight);
            pictureBox1.Size = ClientSize;
            StoreFormLocation();
        }

        public int GetFrameRate() => frameRate;

        public int GetTriggerFrame() => triggerFrame;

        /// <summary>
        /// Movies wider than this are cached.
        /// </summary>
        public int GetTmpVideoThresh() => FrmController.tmpVideoThresh1;

        public void CheckCpform()
        {
            if (aviWidth > GetTmpVideoThresh())
                dirty = true;
        }

        /// <summary>
        /// Reads from "&lt;TmpWorkFolder&gt;/.TmpFormViewer/&lt;formIndex&gt;.mp4", which holds the view
        /// geometry already, while the movie is not dirty and that file exists; otherwise from
        /// aviPath with the geometry applied live.
        /// </summary>
        public void SwapVideoPath()
        {
            string cachePath = Path.Combine(FrmController.TmpWorkFolder ?? "", ".TmpFormViewer", formIndex.ToString() + ".mp4");
            bool cached = !dirty && File.Exists(cachePath);
            string path = cached ? cachePath : aviPath;
            if (capture != null && path == sourcePath)
                return;

            capture?.Dispose();
            capture = new VideoCapture(path);
            sourcePath = path;
            usingCache = cached;
            lastReadFrame = -1;
        }

        /// <summary>
        /// Shows the given frame index, kept inside the video, at the picture box's size.
        /// </summary>
        public void RefreshFrame(int frame)
        {
            if (capture == null || !capture.IsOpened() || aviFrameNumber <= 0 || pictureBox1.Width <= 0 || pictureBox1.Height <= 0)
                return;

            frame = Math.Max(0, Math.Min(frame, aviFrameNumber - 1));
            // Reading on from the previous frame needs no seek, which keeps playback fast.
            if (frame != lastReadFrame + 1)
                capture.Set(VideoCaptureProperties.PosFrames, frame);
            if (!capture.Read(frameMat) || frameMat.Empty())
            {
                lastReadFrame = -1;
                return;
            }
            lastReadFrame = frame;
            currentFrame = frame;

            Bitmap bitmap;
            using (Mat view = RenderView(frame))
            using (Mat shown = new Mat())
            {
                Cv2.Resize(view, shown, new OpenCvSharp.Size(pictureBox1.Width, pictureBox1.Height));
                // 32 bit, as Mono's GDI+ draws a 24 bit bitmap on screen as transparent.
                Cv2.CvtColor(shown, shown, ColorConversionCodes.BGR2BGRA);
                bitmap = BitmapConverter.ToBitmap(shown);
            }
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                if (virLine)
                    MyDraw.DrawLine(g, virLineColor, 1, VirLine_Loc_X, 0, VirLine_Loc_X, bitmap.Height);
                if (horLine)
                    MyDraw.DrawLine(g, horLineColor, 1, 0, HorLine_Loc_Y, bitmap.Width, HorLine_Loc_Y);
                if (selectedFlag)
                    MyDraw.DrawRectangle(g, Color.Red, 2, 1, 1, bitmap.Width - 2, bitmap.Height - 2);
            }

            Image? oldImage = pictureBox1.Image;
            pictureBox1.Image = bitmap;
            oldImage?.Dispose();
        }

        /// <summary>
        /// Stabilization first, then the geometry (unless the cache holds it already), then the
        /// gamma and white-balance table.
        /// </summary>
        private Mat RenderView(int frame)
        {
            Mat view = frameMat.Clone();
            if (deShake && isDeshaked && frame < dx.Count)
            {
                // The correction is in source pixels, so a smaller cache frame scales it down.
                double scale = (double)view.Width / aviWidth;
                using Mat shake = Cv2.GetRotationMatrix2D(new Point2f(view.Width / 2f, view.Height / 2f), -da[frame] * 180.0 / Math.PI, 1.0);
                Warp(ref view, shake, dx[frame] * scale, dy[frame] * scale, view.Size());
            }
            if (!usingCache && (cR != 1.0 || cA != 0.0 || oX != 0 || oY != 0 || mirrorImage))
            {
                // The matrix of MovieService.CompressVideo: rotation and scale about the centre,
                // then the offset. When mirrored the centre is reflected, as the flip comes after.
                var center = new Point2f(mirrorImage ? aviWidth - cX : cX, cY);
                using Mat geometry = Cv2.GetRotationMatrix2D(center, cA, 1.0 / cR);
                Warp(ref view, geometry, oX, oY, new OpenCvSharp.Size(aviWidth, aviHeight));
                if (mirrorImage)
                    Cv2.Flip(view, view, FlipMode.Y);
            }
            if (cGamma != 1.0 || (whiteBalance && wbParamsValid))
                Cv2.LUT(view, lut, view);
            return view;
        }

        private static void Warp(ref Mat view, Mat matrix, double shiftX, double shiftY, OpenCvSharp.Size size)
        {
            matrix.Set(0, 2, matrix.At<double>(0, 2) + shiftX);
            matrix.Set(1, 2, matrix.At<double>(1, 2) + shiftY);
            var warped = new Mat();
            Cv2.WarpAffine(view, warped, matrix, size);
            view.Dispose();
            view = warped;
        }

        /// <summary>
        /// Redraws the current frame when the view has changed.
        /// </summary>
        public void RefreshDirty()
        {
            if (dirty)
                RefreshFrame(currentFrame);
        }

        public void set_gamma()
        {
            ImageProcessor.SetGammaLut(lut, cGamma, whiteBalance, wbParamsValid, sB, sG, sR);
        }

        public void ResetReferencePoints()
        {
            FrmController.referencePoint1 = new Point(0, 0);
            FrmController.referencePoint2 = new Point(0, 0);
        }

        public void AdjustAspectRatio(int Mode) => LayoutManager.AdjustAspectRatio(this, Mode);
        public void EnlargeFrame() => LayoutManager.EnlargeFrame(this);
        public void ShrinkFrame() => LayoutManager.ShrinkFrame(this);
        public void StoreFormLocation() => LayoutManager.StoreFormLocation(this);
        public void RestoreFormLocation() => LayoutManager.RestoreFormLocation(this);
        public void MoveUp(int i) => LayoutManager.MoveUp(this, i);
        public void MoveDown(int i) => LayoutManager.MoveDown(this, i);
        public void MoveLeft(int i) => LayoutManager.MoveLeft(this, i);
        public void MoveRight(int i) => LayoutManager.MoveRight(this, i);

        /// <summary>
        /// Edit > Edit Video Setting. OK applies the values and redraws; Cancel changes nothing.
        /// </summary>
        public void ShowVideoProperty()
        {
            bool wasMirrored = mirrorImage;
            using (var dialog = new SettingRowsForm("Video Setting: " + Text))
            {
                dialog.AddText("Title", title, v => title = v);
                dialog.AddText("Trigger Frame", triggerFrame, v => triggerFrame = v);
                dialog.AddText("Frame Rate", frameRate, v => frameRate = v);
                dialog.AddText("Offset Frame", offsetFrame, v => offsetFrame = v);
                dialog.AddCheck("Mirror Image", mirrorImage, v => mirrorImage = v);
                dialog.AddCheck("Vertical Line", virLine, v => virLine = v);
                dialog.AddText("Vertical Line X", VirLine_Loc_X, v => VirLine_Loc_X = v);
                dialog.AddColor("Vertical Line Color", virLineColor, v => virLineColor = v);
                dialog.AddCheck("Horizontal Line", horLine, v => horLine = v);
                dialog.AddText("Horizontal Line Y", HorLine_Loc_Y, v => HorLine_Loc_Y = v);
                dialog.AddColor("Horizontal Line Color", horLineColor, v => horLineColor = v);
                dialog.AddText("Gamma", cGamma, v => cGamma = v);
                dialog.AddCheck("Stabilize", deShake, v => deShake = v);
                dialog.AddCheck("White Balance", whiteBalance, v => whiteBalance = v);
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;
            }

            Text = title == "" ? Path.GetFileName(aviPath) : title;
            // The first use of each switch works out its values for this movie.
            if (deShake && !isDeshaked)
            {
                // A video that can no longer be read is reported, as a failed cache is.
                try { MovieService.StabilizeVideo(dx, dy, da, ref isDeshaking, new Point(Left, Top), aviPath); }
                catch (Exception ex) { MessageBox.Show("Error stabilizing video: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
                isDeshaked = dx.Count > 0;
            }
            if (whiteBalance && !wbParamsValid)
                ImageProcessor.CalculateWhiteBalanceParams(frameMat, out sB, out sG, out sR, out wbParamsValid);
            set_gamma();
            if (mirrorImage != wasMirrored)
            {
                dirty = true;
                SwapVideoPath();
            }
            RefreshFrame(currentFrame);
        }

        private void frmMovie_Activated(object sender, EventArgs e)
        {
            activateFlag = true;
            FrmController.isMovieFormActivated = true;
            FrmController.isWaveFormActivated = false;
            FrmController.lastActivateForm = formIndex;
            FrmController.duplicateFormIndex = formIndex;
            StoreFormLocation();
        }

        private void frmMovie_Deactivate(object sender, EventArgs e)
        {
            activateFlag = false;
        }

        private void frmMovie_LocationChanged(object sender, EventArgs e)
        {
            // Moving the active window with Ctrl held moves the group with it (tmrFrmControl).
            if ((ModifierKeys & Keys.Control) == Keys.Control && activateFlag)
            {
                movedFlag = true;
                FrmController.isMovieFormActivated = true;
                FrmController.lastMovedForm = formIndex;
                FrmController.lastMovedWaveForm = -1;
            }

            if (FrmController.autoLayout)
            {
                alignedFlag = true;
            }
        }

        private void frmMovie_ResizeEnd(object sender, EventArgs e)
        {
            AdjustAspectRatio(0);
            StoreFormLocation();
            RefreshFrame(currentFrame);
        }

        private void pictureBox1_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;
            selectedFlag = !selectedFlag;
            RefreshFrame(currentFrame);
        }

        /// <summary>
        /// Arrows step the controller time, Home, Enter and 0 go back to the trigger frame, and X
        /// marks this window as the swap source, or on a second window as the destination.
        /// </summary>
        private void frmMovie_KeyUp(object sender, KeyEventArgs e)
        {
            FrmController? controller = (FrmController?)Application.OpenForms["FrmController"];
            if (controller == null)
                return;

            if (e.KeyCode == Keys.X)
            {
                if (!FrmController.isCopied)
                {
                    FrmController.xMovieSrcIndex = formIndex;
                    FrmController.isCopied = true;
                }
                else
                {
                    FrmController.xMovieDestIndex = formIndex;
                    FrmController.isCopied = false;
                    controller.SwapMovie();
                }
                return;
            }

            int steps = e.KeyCode switch
            {
                Keys.Left => -1,
                Keys.Right => 1,
                Keys.Up => -FrmController.TmpLargeStep,
                Keys.Down => FrmController.TmpLargeStep,
                _ => 0
            };
            if (e.KeyCode == Keys.Home || e.KeyCode == Keys.Enter || e.KeyCode == Keys.D0)
            {
                FrmController.ControllerTime = 0;
                controller.RefreshAllFrames();
            }
            else if (steps != 0)
                controller.StepFwd(steps);
            else
                return;

            controller.DrawCounter();
        }

        /// <summary>
        /// Wide videos redraw once the wheel stops: HandleZoom and HandleRotate restart this timer.
        /// </summary>
        private void interactionTimer_Tick(object sender, EventArgs e)
        {
            lock (interactionLock)
            {
                pendingScale = false;
                pendingRotate = false;
                interactionTimer.Stop();
            }
            RefreshFrame(currentFrame);
        }

        private void frmMovie_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Restore Closed Video opens these again.
            FrmController.deletedPath.Add(aviPath);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
                capture?.Dispose();
                frameMat.Dispose();
                lut.Dispose();
                pictureBox1.Image?.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pictureBox1 = new DoubleBufferedPictureBox();
            this.interactionTimer = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)this.pictureBox1).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = Color.Black;
            this.pictureBox1.Location = new Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(480, 360);
            this.pictureBox1.TabStop = false;
            this.pictureBox1.MouseClick += new MouseEventHandler(this.pictureBox1_MouseClick);
            // 
            // interactionTimer
            // 
            this.interactionTimer.Interval = 200;
            this.interactionTimer.Tick += new EventHandler(this.interactionTimer_Tick);
            // 
            // frmMovie
            // 
            this.BackColor = Color.Black;
            this.ClientSize = new Size(480, 360);
            this.Controls.Add(this.pictureBox1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmMovie";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "Movie";
            this.Activated += new EventHandler(this.frmMovie_Activated);
            this.Deactivate += new EventHandler(this.frmMovie_Deactivate);
            this.FormClosed += new FormClosedEventHandler(this.frmMovie_FormClosed);
            this.KeyUp += new KeyEventHandler(this.frmMovie_KeyUp);
            this.Load += new EventHandler(this.frmMovie_Load);
            this.LocationChanged += new EventHandler(this.frmMovie_LocationChanged);
            this.ResizeEnd += new EventHandler(this.frmMovie_ResizeEnd);
            ((System.ComponentModel.ISupportInitialize)this.pictureBox1).EndInit();
            this.ResumeLayout(false);
        }
    }
}
