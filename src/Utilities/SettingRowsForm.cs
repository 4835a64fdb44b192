/*
 * Builds a settings dialog from calls to AddText, AddCheck and AddColor. Each call places a
 * caption and an editor through AddRow, then registers a reader closure over that editor. The
 * reader returns a second closure that holds the value it read and the caller's setter, so
 * okButton_Click can keep reading apart from writing. The form is laid out and resized as each row
 * arrives, so all rows must be added before the dialog is shown.
 */
namespace avitest04.Utilities
{
    /// <summary>
    /// A modal dialog of labelled rows, sixteen to a column. OK first reads every row and writes
    /// the values back only when all of them parse; Cancel writes nothing.
    /// </summary>
    public class SettingRowsForm : Form
    {
        private const int RowHeight = 26;
        private const int RowsPerColumn = 16;
        private const int ColumnWidth = 300;

        /// <summary>
        /// Each entry reads its editor and returns the assignment to run when OK is accepted.
        /// </summary>
        private readonly List<Func<Action>> rows = new List<Func<Action>>();
        /// <summary>
        /// The OK button has no DialogResult of its own, so the dialog stays open until the click
        /// handler sets one after every row has parsed.
        /// </summary>
        private readonly Button okButton = new Button { Text = "OK" };
        private readonly Button cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };

        public SettingRowsForm(string caption)
        {
            Text = caption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            okButton.Click += okButton_Click;
            // Enter presses OK and Escape presses Cancel; Cancel closes through its DialogResult
            // without running any handler.
            AcceptButton = okButton;
            CancelButton = cancelButton;
            Controls.Add(okButton);
            Controls.Add(cancelButton);
        }

        /// <summary>
        /// A text box whose text is converted to T with the current culture.
        /// </summary>
        public void AddText<T>(string caption, T value, Action<T> apply)
        {
            var box = new TextBox { Text = Convert.ToString(value) };
            AddRow(caption, box);
            rows.Add(() =>
            {
                // Parsing uses the current culture and runs only when OK is clicked. Empty or
                // malformed text for a numeric T throws, for example FormatException, which
                // okButton_Click catches. When T is string, the text passes through unchanged.
                T parsed = (T)Convert.ChangeType(box.Text, typeof(T));
                // The parsed value is captured now, but the setter runs only after every row has
                // parsed.
                return () => apply(parsed);
            });
        }

        public void AddCheck(string caption, bool value, Action<bool> apply)
        {
            var box = new CheckBox { Checked = value };
            AddRow(caption, box);
            rows.Add(() =>
            {
                bool isChecked = box.Checked;
                return () => apply(isChecked);
            });
        }

        /// <summary>
        /// A colour swatch; a click on it opens the colour dialog.
        /// </summary>
        public void AddColor(string caption, Color value, Action<Color> apply)
        {
            var swatch = new Label { BackColor = value, BorderStyle = BorderStyle.FixedSingle };
            swatch.Click += (s, e) =>
            {
                // The dialog opens on the swatch's current colour. Choosing a colour changes only
                // the swatch; the caller's setter sees it only after OK.
                using var dialog = new ColorDialog { Color = swatch.BackColor };
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    swatch.BackColor = dialog.Color;
            };
            AddRow(caption, swatch);
            rows.Add(() =>
            {
                Color color = swatch.BackColor;
                return () => apply(color);
            });
        }

        private void AddRow(string caption, Control editor)
        {
            // rows.Count is the number of rows already added, because the reader is added after
            // AddRow returns. The 17th row (Count 16) therefore lands at x = 10 + 1 * 300 = 310
            // and y = 10, at the top of the second column.
            int x = 10 + rows.Count / RowsPerColumn * ColumnWidth;
            int y = 10 + rows.Count % RowsPerColumn * RowHeight;
            Controls.Add(new Label { Text = caption, Location = new Point(x, y + 3), Size = new Size(150, 20) });
            editor.Location = new Point(x + 155, y);
            editor.Size = new Size(ColumnWidth - 175, 22);
            Controls.Add(editor);

            int columns = rows.Count / RowsPerColumn + 1;
            // The +1 counts the row being added. When the 20th row is added, Count is 19, so
            // columns = 2 and lines = 16, giving a client size of 600 by 20 + 416 + 40 = 476.
            int lines = Math.Min(rows.Count + 1, RowsPerColumn);
            ClientSize = new Size(Math.Max(columns * ColumnWidth, 200), 20 + lines * RowHeight + 40);
            // The buttons are moved on every row so they stay in the bottom right corner as the
            // form grows.
            okButton.Location = new Point(ClientSize.Width - 170, ClientSize.Height - 35);
            cancelButton.Location = new Point(ClientSize.Width - 85, ClientSize.Height - 35);
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            List<Action> assignments;
            try
            {
                // ToList forces every reader to run before any assignment, because Select alone is
                // lazy.
                assignments = rows.Select(read => read()).ToList();
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
            {
                // Only the first failing row is reported, and no value from any row has been
                // applied at this point.
                MessageBox.Show("Invalid value: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // Setters run in the order the rows were added.
            assignments.ForEach(assign => assign());
            DialogResult = DialogResult.OK;
        }
    }
}
