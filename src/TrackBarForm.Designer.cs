namespace avitest04;

partial class TrackBarForm
{
    /// <summary>
    /// 必要なデザイナー変数です。
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// 使用中のリソースをすべてクリーンアップします。
    /// </summary>
    /// <param name="disposing">マネージド リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows フォーム デザイナーで生成されたコード

    /// <summary>
    /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
    /// コード エディターで変更しないでください。
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TrackBarForm));
        MovieLengthPict = new PictureBox();
        IndicatorPict = new PictureBox();
        LoopRangePict = new PictureBox();
        backPanelPict = new PictureBox();
        tmrKeyCheck2 = new System.Windows.Forms.Timer(components);
        CmTrackBar = new ContextMenuStrip(components);
        CmPlayForward = new ToolStripMenuItem();
        CmPlayBackward = new ToolStripMenuItem();
        CmStop = new ToolStripMenuItem();
        CmTriggerTime = new ToolStripMenuItem();
        toolStripSeparator1 = new ToolStripSeparator();
        CmLoopPlay = new ToolStripMenuItem();
        CmLoopStart = new ToolStripMenuItem();
        CmLoopEnd = new ToolStripMenuItem();
        toolStripSeparator4 = new ToolStripSeparator();
        CmSlow = new ToolStripMenuItem();
        CmModerate = new ToolStripMenuItem();
        CmFast = new ToolStripMenuItem();
        CmMax = new ToolStripMenuItem();
        toolStripSeparator2 = new ToolStripSeparator();
        Cm40ms = new ToolStripMenuItem();
        Cm20ms = new ToolStripMenuItem();
        Cm10ms = new ToolStripMenuItem();
        Cm05ms = new ToolStripMenuItem();
        Cm02ms = new ToolStripMenuItem();
        Cm01ms = new ToolStripMenuItem();
        ((System.ComponentModel.ISupportInitialize)MovieLengthPict).BeginInit();
        ((System.ComponentModel.ISupportInitialize)IndicatorPict).BeginInit();
        ((System.ComponentModel.ISupportInitialize)LoopRangePict).BeginInit();
        ((System.ComponentModel.ISupportInitialize)backPanelPict).BeginInit();
        CmTrackBar.SuspendLayout();
        SuspendLayout();
        // 
        // MovieLengthPict
        // 
        MovieLengthPict.Anchor = AnchorStyles.Top;
        MovieLengthPict.BackColor = SystemColors.ControlDarkDark;
        MovieLengthPict.BorderStyle = BorderStyle.FixedSingle;
        MovieLengthPict.Location = new Point(12, 33);
        MovieLengthPict.Margin = new Padding(3, 4, 3, 4);
        MovieLengthPict.Name = "MovieLengthPict";
        MovieLengthPict.Size = new Size(394, 5);
        MovieLengthPict.TabIndex = 1;
        MovieLengthPict.TabStop = false;
        MovieLengthPict.Click += MovieLengthPict_Click;
        // 
        // IndicatorPict
        // 
        IndicatorPict.Anchor = AnchorStyles.Top;
        IndicatorPict.BackColor = Color.Transparent;
        IndicatorPict.BackgroundImage = Properties.Resources.Indicator;
        IndicatorPict.BackgroundImageLayout = ImageLayout.None;
        IndicatorPict.Location = new Point(199, 21);
        IndicatorPict.Margin = new Padding(3, 4, 3, 4);
        IndicatorPict.Name = "IndicatorPict";
        IndicatorPict.Size = new Size(11, 25);
        IndicatorPict.TabIndex = 2;
        IndicatorPict.TabStop = false;
        IndicatorPict.Click += IndicatorPict_Click;
        IndicatorPict.MouseDown += IndicatorPict_MouseDown;
        IndicatorPict.MouseMove += IndicatorPict_MouseMove;
        IndicatorPict.MouseUp += IndicatorPict_MouseUp;
        // 
        // LoopRangePict
        // 
        LoopRangePict.Anchor = AnchorStyles.Top;
        LoopRangePict.BackColor = Color.Silver;
        LoopRangePict.BorderStyle = BorderStyle.FixedSingle;
        LoopRangePict.Location = new Point(36, 33);
        LoopRangePict.Margin = new Padding(3, 4, 3, 4);
        LoopRangePict.Name = "LoopRangePict";
        LoopRangePict.Size = new Size(349, 5);
        LoopRangePict.TabIndex = 3;
        LoopRangePict.TabStop = false;
        LoopRangePict.Click += LoopRangePict_Click;
        // 
        // backPanelPict
        // 
        backPanelPict.BackColor = Color.LightGray;
        backPanelPict.BackgroundImageLayout = ImageLayout.None;
        backPanelPict.Location = new Point(0, 0);
        backPanelPict.Margin = new Padding(0);
        backPanelPict.Name = "backPanelPict";
        backPanelPict.Size = new Size(420, 21);
        backPanelPict.TabIndex = 4;
        backPanelPict.TabStop = false;
        backPanelPict.Click += backPanelPict_Click;
        backPanelPict.MouseDown += backPanelPict_MouseDown;
        backPanelPict.Paint += backPanelPict_Paint;
        // 
        // tmrKeyCheck2
        // 
        tmrKeyCheck2.Enabled = true;
        tmrKeyCheck2.Tick += tmrKeyCheck2_Tick;
        // 
        // CmTrackBar
        // 
        CmTrackBar.ImageScalingSize = new Size(20, 20);
        CmTrackBar.Items.AddRange(new ToolStripItem[] { CmPlayForward, CmPlayBackward, CmStop, CmTriggerTime, toolStripSeparator1, CmLoopPlay, CmLoopStart, CmLoopEnd, toolStripSeparator4, CmSlow, CmModerate, CmFast, CmMax, toolStripSeparator2, Cm40ms, Cm20ms, Cm10ms, Cm05ms, Cm02ms, Cm01ms });
        CmTrackBar.Name = "contextMenuStrip1";
        CmTrackBar.Size = new Size(185, 396);
        CmTrackBar.Opening += CmTrackBar_Opening;
        // 
        // CmPlayForward
        // 
        CmPlayForward.Name = "CmPlayForward";
        CmPlayForward.Size = new Size(184, 22);
        CmPlayForward.Text = "Play Forward(&F)";
        CmPlayForward.Click += CmPlayForward_Click;
        // 
        // CmPlayBackward
        // 
        CmPlayBackward.Name = "CmPlayBackward";
        CmPlayBackward.Size = new Size(184, 22);
        CmPlayBackward.Text = "Play BackWard(&B)";
        CmPlayBackward.Click += CmPlayBackward_Click;
        // 
        // CmStop
        // 
        CmStop.Name = "CmStop";
        CmStop.Size = new Size(184, 22);
        CmStop.Text = "Stop(&S)";
        CmStop.Click += CmStop_Click;
        // 
        // CmTriggerTime
        // 
        CmTriggerTime.Name = "CmTriggerTime";
        CmTriggerTime.Size = new Size(184, 22);
        CmTriggerTime.Text = "Go to Trigger Time(&T)";
        CmTriggerTime.Click += CmTriggerTime_Click;
        // 
        // toolStripSeparator1
        // 
        toolStripSeparator1.Name = "toolStripSeparator1";
        toolStripSeparator1.Size = new Size(181, 6);
        // 
        // CmLoopPlay
        // 
        CmLoopPlay.Name = "CmLoopPlay";
        CmLoopPlay.Size = new Size(184, 22);
        CmLoopPlay.Text = "Loop Play(&P)";
        CmLoopPlay.Click += CmLoopPlay_Click;
        // 
        // CmLoopStart
        // 
        CmLoopStart.Name = "CmLoopStart";
        CmLoopStart.Size = new Size(184, 22);
        CmLoopStart.Text = "Set Loop Start(&Q)";
        CmLoopStart.Click += CmLoopStart_Click;
        // 
        // CmLoopEnd
        // 
        CmLoopEnd.Name = "CmLoopEnd";
        CmLoopEnd.Size = new Size(184, 22);
        CmLoopEnd.Text = "Set Loop End(&W)";
        CmLoopEnd.Click += CmLoopEnd_Click;
        // 
        // toolStripSeparator4
        // 
        toolStripSeparator4.Name = "toolStripSeparator4";
        toolStripSeparator4.Size = new Size(181, 6);
        // 
        // CmSlow
        // 
        CmSlow.Name = "CmSlow";
        CmSlow.Size = new Size(184, 22);
        CmSlow.Text = "Slow(&L)";
        CmSlow.Click += CmSlow_Click;
        // 
        // CmModerate
        // 
        CmModerate.Name = "CmModerate";
        CmModerate.Size = new Size(184, 22);
        CmModerate.Text = "Moderate(&M)";
        CmModerate.Click += CmModerate_Click;
        // 
        // CmFast
        // 
        CmFast.Name = "CmFast";
        CmFast.Size = new Size(184, 22);
        CmFast.Text = "Fast(&F)";
        CmFast.Click += CmFast_Click;
        // 
        // CmMax
        // 
        CmMax.Name = "CmMax";
        CmMax.Size = new Size(184, 22);
        CmMax.Text = "Max(&X)";
        CmMax.Click += CmMax_Click;
        // 
        // toolStripSeparator2
        // 
        toolStripSeparator2.Name = "toolStripSeparator2";
        toolStripSeparator2.Size = new Size(181, 6);
        // 
        // Cm40ms
        // 
        Cm40ms.Name = "Cm40ms";
        Cm40ms.Size = new Size(184, 22);
        Cm40ms.Text = "4.0ms";
        Cm40ms.Click += Cm40ms_Click;
        // 
        // Cm20ms
        // 
        Cm20ms.Name = "Cm20ms";
        Cm20ms.Size = new Size(184, 22);
        Cm20ms.Text = "2.0ms";
        Cm20ms.Click += Cm20ms_Click;
        // 
        // Cm10ms
        // 
        Cm10ms.Name = "Cm10ms";
        Cm10ms.Size = new Size(184, 22);
        Cm10ms.Text = "1.0ms(&0)";
        Cm10ms.Click += Cm10ms_Click;
        // 
        // Cm05ms
        // 
        Cm05ms.Name = "Cm05ms";
        Cm05ms.Size = new Size(184, 22);
        Cm05ms.Text = "0.5ms(&5)";
        Cm05ms.Click += Cm05ms_Click;
        // 
        // Cm02ms
        // 
        Cm02ms.Name = "Cm02ms";
        Cm02ms.Size = new Size(184, 22);
        Cm02ms.Text = "0.2ms(&2)";
        Cm02ms.Click += Cm02ms_Click;
        // 
        // Cm01ms
        // 
        Cm01ms.Name = "Cm01ms";
        Cm01ms.Size = new Size(184, 22);
        Cm01ms.Text = "0.1ms(&1)";
        Cm01ms.Click += Cm01ms_Click;
        // 
        // TrackBarForm
        // 
        AutoScaleMode = AutoScaleMode.None;
        AutoSize = true;
        BackColor = Color.LightGray;
        ClientSize = new Size(421, 48);
        ControlBox = false;
        Controls.Add(IndicatorPict);
        Controls.Add(LoopRangePict);
        Controls.Add(MovieLengthPict);
        Controls.Add(backPanelPict);
        DoubleBuffered = true;
        FormBorderStyle = FormBorderStyle.FixedSingle;
        Icon = (Icon)resources.GetObject("$this.Icon");
        Margin = new Padding(3, 4, 3, 4);
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "TrackBarForm";
        ShowInTaskbar = false;
        Text = "XForm Viewer";
        TopMost = true;
        Load += TrackBarForm_Load;
        LocationChanged += TrackBarForm_LocationChanged;
        KeyDown += TrackBarForm_KeyDown;
        KeyUp += TrackBarForm_KeyUp;
        MouseDown += TrackBarForm_MouseDown;
        ((System.ComponentModel.ISupportInitialize)MovieLengthPict).EndInit();
        ((System.ComponentModel.ISupportInitialize)IndicatorPict).EndInit();
        ((System.ComponentModel.ISupportInitialize)LoopRangePict).EndInit();
        ((System.ComponentModel.ISupportInitialize)backPanelPict).EndInit();
        CmTrackBar.ResumeLayout(false);
        ResumeLayout(false);
    }

    #endregion
    private PictureBox MovieLengthPict;
    private PictureBox IndicatorPict;
    private PictureBox LoopRangePict;
    public PictureBox backPanelPict;
    private System.Windows.Forms.Timer tmrKeyCheck2;
    private ContextMenuStrip CmTrackBar;
    private ToolStripMenuItem CmPlayForward;
    private ToolStripMenuItem CmPlayBackward;
    private ToolStripMenuItem CmStop;
    private ToolStripSeparator toolStripSeparator1;
    private ToolStripMenuItem CmLoopStart;
    private ToolStripMenuItem CmLoopEnd;
    private ToolStripSeparator toolStripSeparator4;
    private ToolStripMenuItem CmSlow;
    private ToolStripMenuItem CmModerate;
    private ToolStripMenuItem CmFast;
    private ToolStripMenuItem CmMax;
    private ToolStripSeparator toolStripSeparator2;
    private ToolStripMenuItem Cm10ms;
    private ToolStripMenuItem Cm05ms;
    private ToolStripMenuItem Cm02ms;
    private ToolStripMenuItem Cm01ms;
    private ToolStripMenuItem CmLoopPlay;
    private ToolStripMenuItem CmTriggerTime;
    private ToolStripMenuItem Cm40ms;
    private ToolStripMenuItem Cm20ms;
}
