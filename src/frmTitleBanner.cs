/*
 * Shows a borderless, topmost, centred banner whose two labels take the title and version text
 * from FrmController's static fields when it is built. timer1 is enabled in InitializeComponent
 * with a 3000 ms interval. The banner therefore closes itself about three seconds after it is
 * constructed, unless a click closes it first.
 */
namespace avitest04
{
    /// <summary>
    /// The start-up banner and About box: the program's name, version and edition. timer1 closes
    /// it when it ticks, and a click closes it at once.
    /// </summary>
    public class frmTitleBanner : Form
    {
        private System.ComponentModel.IContainer components;
        public System.Windows.Forms.Timer timer1;
        private Label lblTitle;
        private Label lblVersion;

        public frmTitleBanner()
        {
            InitializeComponent();
            lblTitle.Text = FrmController.AppTitle;
            lblVersion.Text = "Version " + FrmController.currentVersion + " (" + FrmController.AppVersion + ")";
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            timer1.Stop();
            Close();
        }

        private void frmTitleBanner_Click(object sender, EventArgs e)
        {
            // The form and both labels share this handler, because a click on a label does not
            // raise the form's Click.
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
            this.lblTitle = new Label();
            this.lblVersion = new Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.Font = new Font("Arial", 20F, FontStyle.Bold);
            this.lblTitle.Location = new Point(0, 40);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new Size(400, 40);
            this.lblTitle.TextAlign = ContentAlignment.MiddleCenter;
            this.lblTitle.Click += new EventHandler(this.frmTitleBanner_Click);
            // 
            // lblVersion
            // 
            this.lblVersion.Location = new Point(0, 100);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new Size(400, 20);
            this.lblVersion.TextAlign = ContentAlignment.MiddleCenter;
            this.lblVersion.Click += new EventHandler(this.frmTitleBanner_Click);
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 3000;
            this.timer1.Tick += new EventHandler(this.timer1_Tick);
            // 
            // frmTitleBanner
            // 
            this.BackColor = Color.White;
            this.ClientSize = new Size(400, 160);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.lblVersion);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "frmTitleBanner";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.Click += new EventHandler(this.frmTitleBanner_Click);
            this.ResumeLayout(false);
        }
    }
}
