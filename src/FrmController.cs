/*
 * Builds the main controller window for a multi-video viewer. It also declares the static settings
 * that other code reads through the type rather than through an instance. Each controller keeps
 * fixed-size arrays of movie windows and waveform windows and exposes them by reference. Its
 * constructor fills two lookup tables. One maps a keyboard key together with its modifier flags to
 * a handler, and the other maps the modifier state during a mouse-wheel turn to a handler that
 * takes a double. Sixteen of the key pairs are also listed in a separate set, _expertActions.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;

namespace avitest04
{
	public partial class FrmController : Form
	{
		/// <summary>
		/// Sets the length of the fM array, so movie slots run from index 0 to 127.
		/// </summary>
		private const int	cMaxFileNum = 128;
		/// <summary>
		/// Sets the length of the wf array, giving waveform slots 0 to 3.
		/// </summary>
		private const int	cMaxWaveForm = 4;
		private const int cControllerNarrowWidth = 305;
		private const int cControllerWideWidth = 435;
		private const int cCtrlHeight = 90;

        // constant
        public const int cPanS = 10;
        /// <summary>
        /// Ctrl+Shift with an arrow pans by the frame size divided by this. Ctrl+Alt with an arrow
        /// divides by cPanS.
        /// </summary>
        public const int cPanL = 50;
        /// <summary>
        /// Shift+Up passes this rate and Shift+Down passes cRateEnlarge to the same
        /// HandleProportionalShrink method. The two rates are not exact inverses: 100 × 0.97 × 1.03
        /// = 99.91, so alternating them slowly drifts smaller.
        /// </summary>
        private const double cRateShrink = 0.97;   // 3%shrink
        private const double cRateEnlarge = 1.03;  // 3%enlarge
		/// <summary>
		/// These are static fields, not const, so any code can reassign them. They hold 0 and 1
		/// only until something changes them.
		/// </summary>
		public static int viewModeSimple = 0;
		public static int viewModeExpert = 1;		//	for compatibility
		/// <summary>
		/// Both flags are static, so every FrmController instance and any other class reading them
		/// share one copy of each value.
		/// </summary>
		public static bool TmpExpertMode = false;
		public static bool expertMode = false;  // for compatibility

        /// <summary>
        /// Every Tmp* field here is static and starts at the default for its type (0, false or an
        /// empty Color) unless an initializer says otherwise.
        /// </summary>
        public static int TmpTriggerFrame;
        public static int TmpFrameRate;
        public static int TmpOffsetFrame;
				public static bool TmpVirLine;
				public static bool TmpHorLine;
        public static int TmpVirLine_Loc_X;
				public static int TmpHorLine_Loc_Y;
        public static Color TmpVirLineColor;
        public static Color TmpHorLineColor;
        public static bool TmpMirrorImage;
        public static int TmpWidth;
        public static int TmpHeight;
        public static int TmpcX;
        public static int TmpcY;
        public static double TmpcR; //added 230313
        public static double TmpcA; //added 230313  //added 240728_1517 winRot(->Rot)
        public static float TmpoX;  //added 240329_1610 
        public static float TmpoY;
        /// <summary>
        /// Both points start at the origin. Point is a struct, so reading one copies its value, and
        /// changing that copy leaves the static field unchanged.
        /// </summary>
        public static Point referencePoint1 = new Point(0, 0); //added 230605 //250101
        public static Point referencePoint2 = new Point(0, 0); //added 230605 //250101

        public static int tmpVideoThresh1; //added 230710
        public static int tmpCompressVideoSize1; //added 230711
        public static int tmpManyVideoNo; //added 230719


        //	Auto alignment distance for control-D, <All>
        public static int TmpAlignDistance = 20;
		/// <summary>
		/// Defaults to 8, while TmpAlignDistance above defaults to 20.
		/// </summary>
		public static int TmpLargeStep = 8;
		public static bool TmpLargeCounter;
        public static bool TmpTrackBar;
        public static bool mainTrackBar; //added 230630
        public static int MaxCorners;
        public static int MinDistance;
        public static double QualityLevel;
        public static int BlockSize;
        public static double KValue;
        public static int WinSize;
        public static int MaxLevel;
				/// <summary>
				/// Starts at 1.0. The constructor binds Ctrl+W and Ctrl+Q to HandleChangeGamma with
				/// steps of +0.1 and -0.1.
				/// </summary>
				public static double TmpGamma = 1.0;	//230303

    public static string TmpTitle; //added 230403
/// <summary>
/// Both controller coordinates are static ints that start at 0.
/// </summary>
public static int ControllerTop;
        public static int ControllerLeft;

        int borderSize;
        /// <summary>
        /// This read-only property exposes borderSize and has no setter.
        /// </summary>
        public int BorderSize => borderSize;

        /// <summary>
        /// The constructor binds Ctrl+1, Ctrl+2, Ctrl+5 and Ctrl+0, on both the top row and the
        /// numpad, to HandleSetStepTime with 1, 2, 5 and 10. Ctrl+0 therefore gives 10, not 0.
        /// </summary>
        public static int stepTime ; //add 221023
        public static int playbackSpeed; //added 230525
        public static int tmpPlaybackSpeed; //added 230528
        public static string timeUnit;         //added 241132
        /// <summary>
        /// Both loop bounds start at 0. The '[' key calls HandleSetLoop(true) and Oem6 calls
        /// HandleSetLoop(false).
        /// </summary>
        public static int loopStartTime; //added 230511
        public static int loopEndTime; //added 230511
        public static bool topMost; //added 230714
        public static bool autoLayout; //added 230714
        /// <summary>
        /// The constructor binds Ctrl+Z and Ctrl+N to HandleSetLayoutMode with 0 and 1.
        /// </summary>
        public static int TmpLayoutMode; //added 230714
        public static int LayoutMode; //added 230714
        public static string TmpWorkFolder; //added 230719

        /// <summary>
        /// Starts false for each new controller. Ctrl+P is bound to HandleToggleWaveForm.
        /// </summary>
        private bool waveForm = false;

				/// <summary>
				/// The array is created with 128 null slots, and a slot stays null until a frmMovie
				/// is stored there. Movies returns this same array object, so a caller that writes
				/// into it changes the controller's slots.
				/// </summary>
				private frmMovie[] fM = new frmMovie[cMaxFileNum];
				public frmMovie[] Movies => fM;       //230304 public化

		        /// <summary>
		        /// The array is created with four null slots, and WaveForms hands out the same
		        /// array reference.
		        /// </summary>
		        private WaveForm[] wf = new WaveForm[cMaxWaveForm];
        public WaveForm[] WaveForms => wf;    //230331 public化

        /// <summary>
        /// Both get and set pass straight through to openedMovieNumber with no check against
        /// cMaxFileNum.
        /// </summary>
        public int OpenedMovieNumber { get => openedMovieNumber; set => openedMovieNumber = value; }

        /// <summary>
        /// Read once, when the form is constructed. If the system caption height changes later,
        /// this value does not follow it.
        /// </summary>
        int titleHeight = SystemInformation.CaptionHeight;
        public int TitleHeight => titleHeight;    //added 240130

        ToolTip modeToolTip = new ToolTip();

		/// <summary>
		/// Keys are (key code, modifier flags) tuples compared by value. The field is readonly and
		/// is filled only in the constructor.
		/// </summary>
		private readonly Dictionary<(Keys, Keys), Action> _keyActions;
		/// <summary>
		/// Keys here are modifier combinations alone. A wheel turn with a combination that has no
		/// entry, such as Alt alone or Ctrl alone, matches nothing in this table.
		/// </summary>
		private readonly Dictionary<Keys, Action<double>> _mouseWheelActions;

		/// <summary>
		/// Being a HashSet, it holds each key at most once, however many times that key is added.
		/// </summary>
		private HashSet<Keys> pressedKeys = new HashSet<Keys>();
		/// <summary>
		/// Maps a key to a DateTime. Setting the indexer for a key that is already present replaces
		/// its time rather than throwing.
		/// </summary>
		private Dictionary<Keys, DateTime> keyPressTimes = new Dictionary<Keys, DateTime>();
		/// <summary>
		/// The long-press threshold is 300 milliseconds.
		/// </summary>
		private TimeSpan longPressThreshold = TimeSpan.FromMilliseconds(300);

		/// <summary>
		/// Each of these 16 pairs is also a key in _keyActions. Because the elements are value
		/// tuples, membership is checked by key and modifier value, not by reference.
		/// </summary>
		private readonly HashSet<(Keys, Keys)> _expertActions = new HashSet<(Keys, Keys)>
{
    (Keys.Space, Keys.Control),
    (Keys.Left, Keys.Control),
    (Keys.Right, Keys.Control),
    (Keys.Up, Keys.Control),
    (Keys.Down, Keys.Control),
    (Keys.D1, Keys.Control),
    (Keys.NumPad1, Keys.Control),
    (Keys.D2, Keys.Control),
    (Keys.NumPad2, Keys.Control),
    (Keys.D5, Keys.Control),
    (Keys.NumPad5, Keys.Control),
    (Keys.D0, Keys.Control),
    (Keys.NumPad0, Keys.Control),
    (Keys.Z, Keys.Control),
    (Keys.N, Keys.Control),
    (Keys.Space, Keys.Shift)
};

		private System.ComponentModel.IContainer components;
		private PictureBox PbxFirstFrame;
		private PictureBox PbxStop;
		private PictureBox PbxNextFrame;
		private PictureBox PbxLastFrame;
		private PictureBox PbxPlayBackward;
		private PictureBox PbxLoopEnd;
		private PictureBox PbxLoopStart;
		private PictureBox PbxPrevFrame;
		private PictureBox PbxTriggerFrame;
		private PictureBox PbxLoopPlay;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.Timer timer2;
		private PictureBox PbxPlayForward;
		private PictureBox PbxPrev20Frame;
		private PictureBox PbxGotoLoopStart;
		private PictureBox PbxPrev10Frame;
		private System.Windows.Forms.Timer timer3;
		private System.Windows.Forms.Timer tmrFrmControl;
		private ToolTip toolTip1;
		private ToolStripMenuItem fileMenu;
		private ToolStripMenuItem openAVIFileMenu;
		private ToolStripMenuItem duplicateVideoFileMenu;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripMenuItem openProjectFileMenu;
		private ToolStripMenuItem saveProjectFileMenu;
		private ToolStripMenuItem addProjectFileMenu;
		private ToolStripSeparator toolStripSeparator5;
		private ToolStripMenuItem exportProjectAsMp4Menu;
		private ToolStripMenuItem exportProjectAsPngMenu;
		private ToolStripSeparator toolStripSeparator3;
		private ToolStripMenuItem clearProjectMenu;
		private ToolStripMenuItem quitMenu;
		private ToolStripMenuItem editMenu;
		private ToolStripMenuItem copyScreenMenu;
		private ToolStripMenuItem copyAllFramesMenu;
		private ToolStripSeparator toolStripSeparator6;
		private ToolStripMenuItem selectAllVideoMenu;
		private ToolStripMenuItem deselectAllMenu;
		private ToolStripSeparator toolStripSeparator8;
		private ToolStripMenuItem editVideoPropertyMenu;
		private ToolStripSeparator toolStripSeparator7;
		private ToolStripMenuItem resetVideoLocationMenu;
		private ToolStripMenuItem optionMenu;
		private ToolStripMenuItem simpleModeMenu;
		private ToolStripMenuItem expertModeMenu;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripMenuItem stepMenu;
		private ToolStripMenuItem ms01Menu;
		private ToolStripMenuItem ms02Menu;
		private ToolStripMenuItem ms05Menu;
		private ToolStripMenuItem ms10TMSI;
		private ToolStripMenuItem ms20Menu;
		private ToolStripMenuItem ms40Menu;
		private ToolStripMenuItem ms416Menu;
		private ToolStripMenuItem ms166Menu;
		private ToolStripMenuItem ms333Menu;
		private ToolStripMenuItem playSpeedMenu;
		private ToolStripMenuItem pbsSlowMenu;
		private ToolStripMenuItem pbsModerateMenu;
		private ToolStripMenuItem pbsFastMenu;
		private ToolStripMenuItem pbsMaxMenu;
		private ToolStripSeparator toolStripSeparator4;
		private ToolStripMenuItem showMainTrackMenu;
		private ToolStripMenuItem layoutAssistMenu;
		private ToolStripMenuItem topMostMenu;
		private ToolStripSeparator toolStripSeparator9;
		private ToolStripMenuItem saveDefaultMenu;
		private ToolStripMenuItem msCounterMenu;
		private ToolStripMenuItem msecTMSI;
		private ToolStripMenuItem secondTMSI;
		private ToolStripMenuItem minuteTMSI;
		private ToolStripMenuItem showTopMostMenu;
		private MenuStrip menuStrip1;
		private System.Windows.Forms.Timer tmrAddFiles;
		private ToolStripSeparator toolStripSeparator10;
		private ToolStripMenuItem aboutFVMenu;
		private ToolStripMenuItem tmsiLargeCounter;
		internal ToolStripMenuItem MenuShowClosedVideo;
		public System.Windows.Forms.Timer waveFormTimer;
		private ToolStripSeparator toolStripSeparator11;
		private ToolStripMenuItem MenuOpenPlotForm;
		private ToolStripMenuItem MenuSaveWaveForm;
		private ToolStripMenuItem MenuOpenBlankChart;
		private ToolStripMenuItem MenuOpenFWPFiles;
		private ToolStripMenuItem MenuVideoBuffer;
		private ToolStripMenuItem MenuCacheNow;
		private System.Windows.Forms.Timer tmrKeyCheck;
		private ToolStripMenuItem tsmiOpenFCS;
		private System.Windows.Forms.Timer TrackBarTimer;
		private ToolStripMenuItem tsmiAssociateExtension;
		private ContextMenuStrip CmController;
		private ToolStripSeparator toolStripSeparator13;
		private ToolStripMenuItem CmSlow;
		private ToolStripMenuItem CmModerate;
		private ToolStripMenuItem CmFast;
		private ToolStripMenuItem CmMax;
		private ToolStripSeparator toolStripSeparator14;
		private ToolStripMenuItem Cm10ms;
		private ToolStripMenuItem Cm05ms;
		private ToolStripMenuItem Cm02ms;
		private ToolStripMenuItem Cm01ms;
		private ToolStripMenuItem CmLargeCounter;
		private ToolStripMenuItem CmTrackBar;
		private ToolStripMenuItem CmExpertMode;
		private ToolStripMenuItem CmSimpleMode;
		private ToolStripSeparator toolStripSeparator12;
		private ToolStripMenuItem Cm20ms;
		private ToolStripMenuItem Cm40ms;
		private PictureBox PbxProportionalShrink;
		private PictureBox PbxProportionalEnlarge;
		private System.Windows.Forms.Timer largeCounterTimer;


		/// <summary>
		/// Key bindings to note: Home, Enter and a bare D0 all go to HandleGoToTriggerFrame, while
		/// Ctrl+D0 sets the step time. Ctrl+A and Shift+A both call HandleSelectAll, and the Apps
		/// key opens the context menu.
		/// </summary>
		public FrmController()
				{
						// Runs first so the designer-created controls, menus and timers exist
						// before the handlers and tables below are set up.
						InitializeComponent();
						// Removing before adding leaves exactly one wheel subscription. When
						// nothing is attached yet, the removal does nothing.
						this.MouseWheel -= FrmController_MouseWheel;
						this.MouseWheel += FrmController_MouseWheel;

						// Keys are (key, modifiers) tuples compared by value, so Ctrl+Right,
						// Ctrl+Shift+Right, Alt+Ctrl+Right and Alt+Right are separate entries.
						// Adding a pair that is already present throws ArgumentException when the
						// controller is built. For pan, Right and Down pass negative amounts and
						// Left and Up pass positive ones.
						_keyActions = new Dictionary<(Keys, Keys), Action>
		{
			// arrow
			{ (Keys.Right,Keys.Control | Keys.Shift), () => HandlePanMovies(true, -cPanL) },
			{ (Keys.Left,Keys.Control | Keys.Shift) , () => HandlePanMovies(true, cPanL) },
			{ (Keys.Up,Keys.Control | Keys.Shift),    () => HandlePanMovies(false, cPanL)},
            { (Keys.Down,Keys.Control | Keys.Shift), () => HandlePanMovies(false, -cPanL) },
            { (Keys.Right,Keys.Alt | Keys.Control), () => HandlePanMovies(true, -cPanS) },
			{ (Keys.Left,Keys.Alt | Keys.Control), () => HandlePanMovies(true, cPanS ) },
			{ (Keys.Up,Keys.Alt | Keys.Control),    () => HandlePanMovies(false, cPanS ) },
            { (Keys.Down,Keys.Alt | Keys.Control), () => HandlePanMovies(false, -cPanS) },
            // Control
            { (Keys.Space,Keys.Control), HandleLoopPlay},
            { (Keys.L,Keys.Control), HandleToggleLargeCounter}, // switch LargeCounter
			{ (Keys.P,Keys.Control), HandleToggleWaveForm}, 
			{ (Keys.T,Keys.Control), HandleToggleTrackBar},
            { (Keys.U,Keys.Control), HandleSetAllDirty},
            { (Keys.Left,Keys.Control), () => HandleMoveForms(Keys.Left) },
            { (Keys.Right,Keys.Control), () => HandleMoveForms(Keys.Right)}, // contoler form move
			{ (Keys.Up,Keys.Control), () => HandleMoveForms(Keys.Up) },
			{ (Keys.Down,Keys.Control), () => HandleMoveForms(Keys.Down)},
			{ (Keys.Home,Keys.Control), HandleSetTriggerFrameToCurrent},
			{ (Keys.W,Keys.Control), () => HandleChangeGamma(0.1)},
            { (Keys.Q,Keys.Control), () => HandleChangeGamma(-0.1)},
            { (Keys.D1,Keys.Control), () => HandleSetStepTime(1)}, // step time
            { (Keys.NumPad1,Keys.Control), () => HandleSetStepTime(1)},
			{ (Keys.D2,Keys.Control), () => HandleSetStepTime(2) },
            { (Keys.NumPad2,Keys.Control), () => HandleSetStepTime(2)},
            { (Keys.D5,Keys.Control), () => HandleSetStepTime(5)},
			{ (Keys.NumPad5,Keys.Control), () => HandleSetStepTime(5)},
			{ (Keys.D0,Keys.Control), () => HandleSetStepTime(10)},
			{ (Keys.NumPad0,Keys.Control), () => HandleSetStepTime(10)},
            { (Keys.E,Keys.Control), () => HandleSetExpertMode(true)},
			{ (Keys.S,Keys.Control), () => HandleSetExpertMode(false)},
			{ (Keys.X,Keys.Control), HandleToggleExpertMode}, 
			{ (Keys.Z,Keys.Control), () => HandleSetLayoutMode(0)},
			{ (Keys.N,Keys.Control), () => HandleSetLayoutMode(1)},
			{ (Keys.R,Keys.Control), HandleCompressAllVideos}, //compless <all>
            { (Keys.A,Keys.Control), HandleSelectAll},
			{ (Keys.V,Keys.Control), HandleCycleViewMode},
            { (Keys.Left,Keys.Alt), () => HandleMoveFormsFine(Keys.Left)}, // contoler form move fine
            { (Keys.Right,Keys.Alt), () => HandleMoveFormsFine(Keys.Right)},
            { (Keys.Up,Keys.Alt), () => HandleMoveFormsFine(Keys.Up)},
			{ (Keys.Down,Keys.Alt), () => HandleMoveFormsFine(Keys.Down)},

            // Shift
            { (Keys.Space,Keys.Shift), HandlePlayBackward},
            { (Keys.Right,Keys.Shift), HandleEnlargeFrames},
            { (Keys.Left,Keys.Shift), HandleShrinkFrames},
            { (Keys.Up,Keys.Shift), () => HandleProportionalShrink(cRateShrink)},
            { (Keys.Down, Keys.Shift), () => HandleProportionalShrink(cRateEnlarge)},
            { (Keys.A,Keys.Shift), HandleSelectAll},
            //no key
            { (Keys.Space,Keys.None), HandlePlayForward},
            { (Keys.Apps,Keys.None), HandleShowContextMenu},
			{ (Keys.OemOpenBrackets,Keys.None), () => HandleSetLoop(true)},
			{ (Keys.Oem6,Keys.None), () => HandleSetLoop(false)},
			{ (Keys.Home,Keys.None), HandleGoToTriggerFrame},
			{ (Keys.Enter,Keys.None), HandleGoToTriggerFrame},
			{ (Keys.D0,Keys.None), HandleGoToTriggerFrame},
			{ (Keys.Escape,Keys.None), HandleEscape}
		};

						// Ctrl+Shift with the wheel zooms, Alt+Ctrl rotates, Shift alone applies
						// proportional shrink, and the wheel with no modifier steps forward. As
						// with the key table, a duplicate modifier key would throw
						// ArgumentException during construction.
						_mouseWheelActions = new Dictionary<Keys, Action<double>>
		{
			{ ( Keys.Control | Keys.Shift), HandleZoom },
			{ ( Keys.Alt | Keys.Control),  HandleRotate },
			{ Keys.Shift, HandleProportionalShrinkWithWheel },
			{ Keys.None, HandleStepFwd }
						};
		}

	}
}
