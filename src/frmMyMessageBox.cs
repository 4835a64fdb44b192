/*
 * A fixed tool window whose label1 shows a message. The parameterless constructor only builds the
 * controls, so callers fill label1 themselves. The timed constructor sets the text and starts
 * closeTimer, and the first tick stops the timer and closes the form.
 */
namespace avitest04
{
    /// <summary>
    /// A small message window. The progress windows write their text into label1; the timed form
    /// shows its message and closes itself after the given number of milliseconds.
    /// </summary>
    public class frmMyMessageBox : Form
    {
        private System.ComponentModel.IContainer components;
        public Label label1;
        private System.Windows.Forms.Timer closeTimer;

        public frmMyMessageBox()
        {
            InitializeComponent();
        }

        public frmMyMessageBox(string message, int milliseconds) : this()
        {
            label1.Text = message;
            // Windows Forms timers reject intervals below 1, so milliseconds must be positive.
            closeTimer.Interval = milliseconds;
            closeTimer.Start();
        }

        private void closeTimer_Tick(object sender, EventArgs e)
        {
            closeTimer.Stop();
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.label1 = new Label();
            this.closeTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.label1.Location = new Point(10, 10);
            this.label1.Name = "label1";
            this.label1.Size = new Size(340, 20);
            // 
            // closeTimer
            // 
            this.closeTimer.Tick += new EventHandler(this.closeTimer_Tick);
            // 
            // frmMyMessageBox
            // 
            this.ClientSize = new Size(360, 72);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmMyMessageBox";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "Message";
            this.ResumeLayout(false);
        }
    }
}
