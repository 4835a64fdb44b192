/*
 * Shows a large, always-on-top time readout and lets the user move the shared playback time kept
 * in FrmController's static fields by mouse wheel, keys, or typing a value and pressing Enter.
 * Each path writes FrmController.ControllerTime and then keeps it within 0 to maxEndTime. Shift
 * plus wheel resizes the digits instead, and the box's SizeChanged event makes FitFormSize refit
 * the window. Loop marks and playback are reached through FrmController only while expertMode is
 * on.
 */
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace avitest04
{
    public partial class largeCounter : Form
    {
        /// <summary>
        /// Starts true in the constructor and becomes false in largeCounter_LocationChanged;
        /// nothing in this class sets it back to true.
        /// </summary>
        public bool combo { get; set; }
        public int shownLocation { get; set; }

        public largeCounter()
        {
            InitializeComponent();
            // 既存のイベント ハンドラを削除
            this.MouseWheel -= new System.Windows.Forms.MouseEventHandler(largeCounter_MouseWheel);

            // イベント ハンドラを追加
            this.MouseWheel += new System.Windows.Forms.MouseEventHandler(largeCounter_MouseWheel);

            combo = true;
            shownLocation = 0;
        }

        private void largeCounter_MouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // 修飾キー (ctrl/Shift/Alt... ) の状態を取得する
            Keys modKey = System.Windows.Forms.Control.ModifierKeys;

            // The test is for Shift alone, so Shift combined with Ctrl or Alt falls through to
            // time stepping.
            if (modKey == Keys.Shift)
            {
                // フォントの大きさを変更
                if (e.Delta > 0)
                {
                    // Shift+wheel up shrinks the digits by one point and the box by 8×10 per
                    // notch, down to digits of one point or less. The box's SizeChanged then
                    // refits the form.
                    if (counterDisplay.Font.Size <= 1) return;
                    counterDisplay.Font = new Font("Arial", counterDisplay.Font.Size - 1, FontStyle.Bold);
                    counterDisplay.Width = counterDisplay.Width - 8;
                    counterDisplay.Height = counterDisplay.Height - 10;
                }
                else
                {
                    // Growing has no upper limit. One notch from the designer size turns 27.75pt
                    // digits in a 183×43 box into 28.75pt in 191×53, and the form becomes 211×93.
                    // A Delta of zero also lands here.
                    counterDisplay.Font = new Font("Arial", counterDisplay.Font.Size + 1, FontStyle.Bold);
                    counterDisplay.Width = counterDisplay.Width + 8;
                    counterDisplay.Height = counterDisplay.Height + 10;
                }
            }
            else
            {
                // -1:マウスボイールが下向き、 1:上向きとなるのを直す
                int wheel = (e.Delta > 0 ? -1 : 1);

                // Each wheel event moves the time by one stepTime, however large e.Delta is. Wheel
                // up moves back and wheel down moves forward.
                if (wheel > 0)
                {
                    FrmController.ControllerTime = FrmController.ControllerTime + FrmController.stepTime;
                }
                else
                {
                    FrmController.ControllerTime = FrmController.ControllerTime - FrmController.stepTime;
                }

                // The lower bound is applied first, then maxEndTime.
                if (FrmController.ControllerTime < 0)
                {
                    FrmController.ControllerTime = 0;
                }

                if (FrmController.ControllerTime > FrmController.maxEndTime)
                {
                    FrmController.ControllerTime = FrmController.maxEndTime;
                }

                // 親フォームを取得して、更新要求を出す
                if (this.Owner is FrmController controller)
                {
                    // The refresh is requested only when the owner is a FrmController. Without
                    // such an owner the time still changes, but no redraw is asked for here.
                    controller.RefreshAllFrames();
                }

                // フォーカスを元のウインドウに戻す
                this.ActiveControl = null;
                // Clearing ActiveControl and focusing the form takes keyboard focus out of
                // counterDisplay, so later keys stop being typed into it.
                this.Focus();
            }
        }

        private void counterDisplay_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                // 文字列数値なら処理を実行する
                double result;
                // Every character except digits, '.' and '-' is removed, so "12.5ms" parses as
                // 12.5. A string such as "1-2" fails TryParse and leaves the time unchanged.
                string tempStr = Regex.Replace(counterDisplay.Text, @"[^0-9\.-]", "");
                if (double.TryParse(tempStr, out result))
                {
                    // 現在の表示単位を取り出す
                    switch (FrmController.timeUnit)
                    {
                        case "mSecond":
                            // One millisecond equals 10 ControllerTime units, one second 10000 and
                            // one minute 600000. For example, "2.5" in Second becomes 25000.
                            // Math.Min caps large input at int.MaxValue before the cast.
                            FrmController.ControllerTime = (int)Math.Min(result * 10, int.MaxValue);
                            break;
                        case "Second":
                            FrmController.ControllerTime = (int)Math.Min(result * 10000, int.MaxValue);
                            break;
                        case "Minute":
                            FrmController.ControllerTime = (int)Math.Min(result * 600000, int.MaxValue);
                            break;
                        default:    // なんらかの理由で不正になった場合には、mSecondで取り出す
                            FrmController.ControllerTime = (int)Math.Min(result * 10, int.MaxValue);
                            break;
                    }
                    // Like the wheel, a time past either end stops at that end.
                    FrmController.ControllerTime = Math.Max(0, Math.Min(FrmController.ControllerTime, FrmController.maxEndTime));
                }
                // フォーカスを元のウインドウに戻す
                this.ActiveControl = null;
                // Focus leaves the text box after every Enter, whether or not the text parsed.
                this.Focus();
            }
        }

        private void largeCounter_Load(object sender, EventArgs e)
        {
            FitFormSize();
        }

        private void largeCounter_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                // Escape only hides the window, so the same instance and its settings remain.
                this.Visible = false;
            }
            else if (FrmController.expertMode)
            {

                if (e.KeyCode == Keys.OemOpenBrackets)
                {
                    // '[' and ']' store the current time as the loop start or end, then redraw the
                    // loop range and tics through FrmController.tb.
                    FrmController.loopStartTime = FrmController.ControllerTime;
                    FrmController.tb.DrawLoopRange();
                    FrmController.tb.DrawTics();
                }
                else if (e.KeyCode == Keys.OemCloseBrackets)
                {
                    FrmController.loopEndTime = FrmController.ControllerTime;
                    FrmController.tb.DrawLoopRange();
                    FrmController.tb.DrawTics();
                }
                else if (e.KeyCode == Keys.Space && e.Control)
                {
                    // Ctrl+Space must be tested before plain Space, since KeyCode is Space in both
                    // cases. The form is found by name among the open forms, and the
                    // null-conditional call does nothing if none is open.
                    var controller = Application.OpenForms["FrmController"] as FrmController;
                    controller?.LoopPlayExec();
                    (Application.OpenForms["FrmController"] as FrmController)?.Focus();
                }
                else if (e.KeyCode == Keys.Space)
                {
                    var controller = Application.OpenForms["FrmController"] as FrmController;
                    controller?.PlayForwardExec();
                    (Application.OpenForms["FrmController"] as FrmController)?.Focus();
                }
                else if (e.KeyCode == Keys.Home || e.KeyCode == Keys.D0 || e.KeyCode == Keys.Return)
                {
                    // Home, 0 and Enter all jump to time zero.
                    FrmController.ControllerTime = 0;
                    (Application.OpenForms["FrmController"] as FrmController)?.Focus();
                }
                else if (e.KeyCode == Keys.Left)
                {
                    FrmController.ControllerTime = FrmController.ControllerTime - FrmController.stepTime;

                }
                else if (e.KeyCode == Keys.Right)
                {
                    FrmController.ControllerTime = FrmController.ControllerTime + FrmController.stepTime;
                }
                else if (e.KeyCode == Keys.Up)
                {
                    // Up and Down move by TmpLargeStep steps. For example, with TmpLargeStep 10
                    // and stepTime 100, Up moves back 1000 units.
                    FrmController.ControllerTime = FrmController.ControllerTime - FrmController.TmpLargeStep * FrmController.stepTime;
                }
                else if (e.KeyCode == Keys.Down)
                {
                    FrmController.ControllerTime = FrmController.ControllerTime + FrmController.TmpLargeStep * FrmController.stepTime;
                }
                // Like the wheel, a step past either end stops at that end.
                FrmController.ControllerTime = Math.Max(0, Math.Min(FrmController.ControllerTime, FrmController.maxEndTime));

            }

        }

        private void counterDisplay_SizeChanged(object sender, EventArgs e)
        {
            // Any change to the box's size, including one from Shift plus wheel, refits the
            // window.
            FitFormSize();
        }

        private void FitFormSize()
        {
            // The form is kept 20 wider and 40 taller than the box, so 183×43 gives 203×83. On
            // Load this replaces the designer's ClientSize.
            this.Width = counterDisplay.Width + 20;
            this.Height = counterDisplay.Height + 40;
        }

        private void largeCounter_LocationChanged(object sender, EventArgs e)
        {
            // Only a move made while the form itself has focus clears combo.
            if (this.Focused == true)
            {
                this.combo = false;
            }
        }
    }
}
