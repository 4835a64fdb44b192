/*
 * Builds a minimal message box with an auto-sized label at (10,10) and an OK button 10 pixels
 * below it, with Enter bound to OK. The client area is sized around both with 10-pixel margins.
 * StartPosition is Manual, so the box opens at whatever Location the caller sets.
 */
using System.Windows.Forms;

namespace avitest04.Utilities
{

    public class CustomDialog : Form
    {
        public CustomDialog(string message)
        {
            Label label = new()
            {
                Text = message,
                AutoSize = true,
                Location = new System.Drawing.Point(10, 10)
            };

            Button okButton = new()
            {
                Text = "OK",
                DialogResult = DialogResult.OK,
                Location = new System.Drawing.Point(10, label.Bottom + 10)
            };

            Controls.Add(label);
            Controls.Add(okButton);

            AcceptButton = okButton;

            StartPosition = FormStartPosition.Manual;
            FormBorderStyle = FormBorderStyle.FixedDialog;

            ClientSize = new System.Drawing.Size(label.Width + 20, label.Height + okButton.Height + 30);
        }

    }

}
