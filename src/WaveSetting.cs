/*
 * Runs a settings dialog for a five-line waveform chart. The caller pushes current values in
 * through SetWaveSetting. The user edits them against a grid preview of a data file, and the
 * public controls carry the result back once Set closes the dialog with OK. Files arrive by the
 * Open button, by drag and drop, or through the CsvPath line of an FCS key-value file; each route
 * sets csvFilePath and fills dgCSV through GraphHelper. Clicking a column or legend box arms
 * SelectTextBox, so the next header or cell click in the grid writes into that box and the grid
 * handler detaches itself. Preset blocks come from FcsPreset.csv beside the executable; they are
 * counted at Load and cycled by the pattern button, while Save hands every field to
 * ChartSaveHelper.
 */
using avitest04.Utilities;
using System.Windows.Forms;

namespace avitest04
{
    public class WaveSetting : Form
    {
        /// <summary>
        /// Path of the data file shown in dgCSV. Open, drop, an FCS CsvPath line and SetWaveSetting
        /// all write it, and Save and AutoAdjustGraphRange read it. For .chn input it ends up
        /// holding the sibling .csv path.
        /// </summary>
        public string? csvFilePath = null;
        /// <summary>
        /// The text box waiting for a grid click. SelectTextBox sets it and restores the previous
        /// box's colour, and both grid pick handlers return at once while it is null. It is never
        /// cleared after a pick.
        /// </summary>
        private object? lastSelectedColumn = null;
        /// <summary>
        /// Index of the preset block last loaded. btnSelectPattern advances it before loading and
        /// wraps it to 0 on reaching _chPatternMax.
        /// </summary>
        private int _chPattern = 0;
        /// <summary>
        /// Number of '#' header lines counted in the preset file at Load. It stays 1 when the file
        /// is missing, which pins _chPattern to 0.
        /// </summary>
        private int _chPatternMax = 1;
        /// <summary>
        /// Set in Form_Load; until then it is null, File.Exists returns false for null, and both
        /// preset buttons do nothing.
        /// </summary>
        private string? presetFilePath;

        public TextBox[] TColumn = new TextBox[WaveForm.MaxWaveCount];
        public TextBox[] XColumn = new TextBox[WaveForm.MaxWaveCount];
        public TextBox[] YColumn = new TextBox[WaveForm.MaxWaveCount];
        public TextBox[] Legend = new TextBox[WaveForm.MaxWaveCount];

        /// <summary>
        /// InitializeComponent must run before the arrays are filled, because it creates the text
        /// boxes they point at.
        /// </summary>
        public WaveSetting()
        {
            InitializeComponent();
            this.Load += Form_Load;

            TColumn[0] = tbLine1TColum;
            TColumn[1] = tbLine2TColum;
            TColumn[2] = tbLine3TColum;
            TColumn[3] = tbLine4TColum;
            TColumn[4] = tbLine5TColum;

            XColumn[0] = tbLine1XColum;
            XColumn[1] = tbLine2XColum;
            XColumn[2] = tbLine3XColum;
            XColumn[3] = tbLine4XColum;
            XColumn[4] = tbLine5XColum;

            YColumn[0] = tbLine1YColum;
            YColumn[1] = tbLine2YColum;
            YColumn[2] = tbLine3YColum;
            YColumn[3] = tbLine4YColum;
            YColumn[4] = tbLine5YColum;

            Legend[0] = tbLegend1;
            Legend[1] = tbLegend2;
            Legend[2] = tbLegend3;
            Legend[3] = tbLegend4;
            Legend[4] = tbLegend5;
        }
        /// <summary>
        /// Resolves the preset file beside the executable and counts its pattern headers. Example:
        /// "#0", three rows, "#1", five rows gives _chPatternMax = 2. A file with no '#' lines
        /// gives 0, and btnSelectPattern then always wraps straight back to 0.
        /// </summary>
        private void Form_Load(object? sender, EventArgs e)
        {
            // プリセットパターンを読み出す
            string appDirectory = AppDomain.CurrentDomain.BaseDirectory;
            presetFilePath = Path.Combine(appDirectory, "FcsPreset.csv");

            if(File.Exists(presetFilePath) ) 
            {
                // Only the count is taken here; btnSelectPattern rereads the file on every click.
                string[] lines = File.ReadAllLines(presetFilePath);

                // 行頭を '#' で始まるものをパターンの数とする
                _chPatternMax = lines.Count(line => line.StartsWith("#"));
            }
        }
        /// <summary>
        /// Copies the caller's chart state into the controls, styles the grid, syncs which per-line
        /// boxes are enabled and loads the data file if one is given. LineColor needs at least five
        /// entries, or indexing it throws IndexOutOfRangeException. Numbers are written with
        /// ToString in the current culture, the same culture btnSave_Click parses them back with.
        /// </summary>
        public void SetWaveSetting(
            float xMinValue, float xMaxValue, int xTics,
            float yMinValue, float yMaxValue, int yTics,
            float yMinValue2, float yMaxValue2, int yTics2,
            Color[] LineColor,
            Color backgColor, Color tickColor,
            string Legend1, string Legend2, string Legend3, string Legend4, string Legend5,
            string FilePath, int skipRow,
            bool plotLine2, bool plotLine3, bool plotLine4, bool plotLine5,
            int Line1TColum, int Line2TColum, int Line3TColum, int Line4TColum, int Line5TColum,
            int Line1XColum, int Line2XColum, int Line3XColum, int Line4XColum, int Line5XColum,
            int Line1YColum, int Line2YColum, int Line3YColum, int Line4YColum, int Line5YColum,
            bool yAx2_1, bool yAx2_2, bool yAx2_3, bool yAx2_4, bool yAx2_5,
            string TimeUnit)
        {
            // パラメータをテキストボックスに設定する
            tbXmin.Text = xMinValue.ToString();
            tbXmax.Text = xMaxValue.ToString();
            tbXtics.Text = xTics.ToString();

            tbYmin.Text = yMinValue.ToString();
            tbYmax.Text = yMaxValue.ToString();
            tbYtics.Text = yTics.ToString();

            tbYmin2.Text = yMinValue2.ToString();
            tbYmax2.Text = yMaxValue2.ToString();
            tbYtics2.Text = yTics2.ToString();

            tbSkipRow.Text = skipRow.ToString();

            pb1stLineColor.BackColor = LineColor[0];
            pb2ndLineColor.BackColor = LineColor[1];
            pb3rdLineColor.BackColor = LineColor[2];
            pb4thLineColor.BackColor = LineColor[3];
            pb5thLineColor.BackColor = LineColor[4];

            tbLegend1.Text = Legend1;
            tbLegend2.Text = Legend2;
            tbLegend3.Text = Legend3;
            tbLegend4.Text = Legend4;
            tbLegend5.Text = Legend5;

            // Assigning Checked raises CheckedChanged only when the value differs from the current
            // one, so these lines alone do not always resync the column boxes.
            chkPlotLine2.Checked = plotLine2;
            chkPlotLine3.Checked = plotLine3;
            chkPlotLine4.Checked = plotLine4;
            chkPlotLine5.Checked = plotLine5;

            tbLine1TColum.Text = Line1TColum.ToString();
            tbLine2TColum.Text = Line2TColum.ToString();
            tbLine3TColum.Text = Line3TColum.ToString();
            tbLine4TColum.Text = Line4TColum.ToString();
            tbLine5TColum.Text = Line5TColum.ToString();

            tbLine1XColum.Text = Line1XColum.ToString();
            tbLine2XColum.Text = Line2XColum.ToString();
            tbLine3XColum.Text = Line3XColum.ToString();
            tbLine4XColum.Text = Line4XColum.ToString();
            tbLine5XColum.Text = Line5XColum.ToString();

            tbLine1YColum.Text = Line1YColum.ToString();
            tbLine2YColum.Text = Line2YColum.ToString();
            tbLine3YColum.Text = Line3YColum.ToString();
            tbLine4YColum.Text = Line4YColum.ToString();
            tbLine5YColum.Text = Line5YColum.ToString();

            chkY2_1.Checked = yAx2_1;
            chkY2_2.Checked = yAx2_2;
            chkY2_3.Checked = yAx2_3;
            chkY2_4.Checked = yAx2_4;
            chkY2_5.Checked = yAx2_5;

            pbBackgColor.BackColor = backgColor;
            pbTickColor.BackColor = tickColor;

            tbTimeUnit.Text = TimeUnit;

            dgCSV.Font = new Font(dgCSV.Font.FontFamily, 8);

            // Only columns already present get width 10; columns created by the
            // FillCsv2DataGridView call at the end of this method are not touched here.
            foreach (DataGridViewColumn column in dgCSV.Columns)
            {
                column.Width = 10;
            }
            // RowTemplate applies to rows added afterwards, which is why it is set before the file
            // is loaded below.
            dgCSV.RowTemplate.Height = 16;

            dgCSV.BackgroundColor = Color.LightGray;
            dgCSV.DefaultCellStyle.BackColor = Color.White;
            dgCSV.DefaultCellStyle.ForeColor = Color.Black;
            dgCSV.DefaultCellStyle.SelectionBackColor = Color.Blue;
            dgCSV.DefaultCellStyle.SelectionForeColor = Color.White;

            dgCSV.ColumnHeadersDefaultCellStyle.BackColor = Color.Gray;
            dgCSV.ColumnHeadersDefaultCellStyle.ForeColor = Color.White;
            dgCSV.ColumnHeadersDefaultCellStyle.Font = new Font(dgCSV.Font, FontStyle.Bold);

            // With header visual styles on, WinForms draws headers in the system theme and ignores
            // the header colours set above, so this must be false for them to show.
            dgCSV.EnableHeadersVisualStyles = false;
            dgCSV.GridColor = Color.Black;
            dgCSV.BorderStyle = BorderStyle.Fixed3D;
            dgCSV.CellBorderStyle = DataGridViewCellBorderStyle.Single;
            dgCSV.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
            dgCSV.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;

            // 各checkbox に対応するテキストボックスの利用可否を設定
            if (chkPlotLine2.Checked)
            {
                // Both states are set explicitly, because the Checked assignments above fire
                // CheckedChanged only on a change. Without this, a box could keep its enabled
                // state from an earlier call.
                tbLine2TColum.Enabled = true;
                tbLine2XColum.Enabled = true;
                tbLine2YColum.Enabled = true;
            }
            else
            {
                tbLine2TColum.Enabled = false;
                tbLine2XColum.Enabled = false;
                tbLine2YColum.Enabled = false;
            }
            if (chkPlotLine3.Checked)
            {
                tbLine3TColum.Enabled = true;
                tbLine3XColum.Enabled = true;
                tbLine3YColum.Enabled = true;
            }
            else
            {
                tbLine3TColum.Enabled = false;
                tbLine3XColum.Enabled = false;
                tbLine3YColum.Enabled = false;
            }
            if (chkPlotLine4.Checked)
            {
                tbLine4TColum.Enabled = true;
                tbLine4XColum.Enabled = true;
                tbLine4YColum.Enabled = true;
            }
            else
            {
                tbLine4TColum.Enabled = false;
                tbLine4XColum.Enabled = false;
                tbLine4YColum.Enabled = false;
            }
            if (chkPlotLine5.Checked)
            {
                tbLine5TColum.Enabled = true;
                tbLine5XColum.Enabled = true;
                tbLine5YColum.Enabled = true;
            }
            else
            {
                tbLine5TColum.Enabled = false;
                tbLine5XColum.Enabled = false;
                tbLine5YColum.Enabled = false;
            }

            // CsvファイルのPATHをDataGridViewの表示
            csvFilePath = FilePath;
            // A null or empty path skips the grid load and leaves tbFilePath showing its previous
            // text.
            if (!string.IsNullOrEmpty(csvFilePath))
            {
                tbFilePath.Text = csvFilePath;

                GraphHelper.FillCsv2DataGridView(dgCSV, csvFilePath);
            }
        }
        /// <summary>
        /// Sets the result to OK, so a caller of ShowDialog can read the public controls; Close
        /// then dismisses the form.
        /// </summary>
        private void btnSet_Click(object sender, EventArgs e)
        {
            //OK ボタンをクリックしてプロパティを閉じる
            DialogResult = DialogResult.OK;

            Close();
        }
        /// <summary>
        /// Nothing typed into the controls is reverted; the caller only sees Cancel as the result.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            //Cancel ボタンをクリックしてプロパティを閉じる
            DialogResult = DialogResult.Cancel;

            Close();
        }
        /// <summary>
        /// Moves the swatch to the colour after its current one, wrapping at the end. Example with
        /// eight colours: Black at index 0 becomes index 1, and index 7 gives (7+1)%8 = 0. A colour
        /// not in the list gives IndexOf −1, so the swatch jumps to the first entry. Color equality
        /// also compares named-colour state, so a swatch set by Color.FromArgb from an FCS file
        /// matches no named entry, even with the same ARGB, and restarts at the first.
        /// </summary>
        private void ChangeColorOnClick(PictureBox pictureBox, Color[] colors)
        {
            int currentIndex = Array.IndexOf(colors, pictureBox.BackColor);
            int nextIndex = (currentIndex + 1) % colors.Length;

            pictureBox.BackColor = colors[nextIndex];
        }
        private void pb1stLineColor_Click(object sender, EventArgs e)
        {
            // The five line lists are rotations of the same eight colours, so the cycle order is
            // shared and only the fallback first entry differs per line.
            ChangeColorOnClick(pb1stLineColor, new[] { Color.Black, Color.Blue, Color.Red, Color.Yellow, Color.Green, Color.Gray, Color.LightGray, Color.White });
        }
        private void pb2ndLineColor_Click(object sender, EventArgs e)
        {
            ChangeColorOnClick(pb2ndLineColor, new[] { Color.Blue, Color.Red, Color.Yellow, Color.Green, Color.Gray, Color.LightGray, Color.White, Color.Black });
        }
        private void pb3rdLineColor_Click(object sender, EventArgs e)
        {
            ChangeColorOnClick(pb3rdLineColor, new[] { Color.Red, Color.Yellow, Color.Green, Color.Gray, Color.LightGray, Color.White, Color.Black, Color.Blue });
        }
        private void pb4thLineColor_Click(object sender, EventArgs e)
        {
            ChangeColorOnClick(pb4thLineColor, new[] { Color.Yellow, Color.Green, Color.Gray, Color.LightGray, Color.White, Color.Black, Color.Blue, Color.Red });
        }
        private void pb5thLineColor_Click(object sender, EventArgs e)
        {
            ChangeColorOnClick(pb5thLineColor, new[] { Color.Green, Color.Gray, Color.LightGray, Color.White, Color.Black, Color.Blue, Color.Red, Color.Yellow });
        }
        /// <summary>
        /// Mirrors the new background onto the preview panel. The two labels inside it turn white
        /// only on black; every other background leaves them black.
        /// </summary>
        private void pbBackgColor_Click(object sender, EventArgs e)
        {
            ChangeColorOnClick(pbBackgColor, new[] { Color.LightGray, Color.White, Color.Black, Color.Blue, Color.Red, Color.Yellow, Color.Green, Color.Gray });
            pbGraphPaper.BackColor = pbBackgColor.BackColor;

            Color txtCol = (pbBackgColor.BackColor == Color.Black) ? Color.White : Color.Black;
            lblTickColor.ForeColor = txtCol;
            lblBackColor.ForeColor = txtCol;
        }
        /// <summary>
        /// Same eight-colour list as the background, cycled independently of it.
        /// </summary>
        private void pbTickColor_Click(object sender, EventArgs e)
        {
            ChangeColorOnClick(pbTickColor, new[] { Color.LightGray, Color.White, Color.Black, Color.Blue, Color.Red, Color.Yellow, Color.Green, Color.Gray });
        }
        private void btnFile_Click(object sender, EventArgs e)
        {
            openCSVFile();
        }
        /// <summary>
        /// Picks a file and routes it by extension: .fcs is parsed as settings, .chn is replaced by
        /// its .csv sibling, and anything else loads straight into the grid. EndsWith is
        /// case-sensitive here, so a name ending in ".FCS" takes the plain branch.
        /// </summary>
        private void openCSVFile()
        {
            using (var openFileDialog1 = new OpenFileDialog())
            {
                openFileDialog1.FileName = "";

                // An empty TmpWorkFolder falls back to the user's Documents folder.
                if (FrmController.TmpWorkFolder != "")
                {
                    openFileDialog1.InitialDirectory = FrmController.TmpWorkFolder;
                }
                else
                {
                    openFileDialog1.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                }

                openFileDialog1.Filter = "CSV or FCS File(*.csv;*.fcs;*.chn)|*.csv;*.fcs;*.chn|CSV File(*.csv)|*.csv|FCS File(*.fcs)|*.fcs|Chn File(*.chn)|*.chn|All File(*.*)|*.*";
                // FilterIndex is 1-based, so 1 selects the combined CSV/FCS/Chn pair, the first in
                // the filter string above.
                openFileDialog1.FilterIndex = 1;
                openFileDialog1.Title = "Select CSV File";
                openFileDialog1.RestoreDirectory = true;
                openFileDialog1.CheckFileExists = true;
                openFileDialog1.CheckPathExists = true;

                // Cancelling the dialog leaves the path, the grid and every field unchanged.
                if (openFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    if (openFileDialog1.FileName.EndsWith(".fcs"))
                    {
                        // LoadFcsFile may already fill the grid when it meets a CsvPath line; the
                        // grid is then filled once more from whatever csvFilePath holds
                        // afterwards.
                        LoadFcsFile(openFileDialog1.FileName);

                        if(csvFilePath != "")
                        {
                            tbFilePath.Text = csvFilePath;
                            GraphHelper.FillCsv2DataGridView(dgCSV, csvFilePath);
                        }
                    }else if(openFileDialog1.FileName.EndsWith(".chn"))
                    {
                        tbFilePath.Text = openFileDialog1.FileName;
                        csvFilePath = openFileDialog1.FileName;

                        // .csv のパスを生成
                        string csvPath = Path.ChangeExtension(csvFilePath, ".csv");

                        // An existing .csv is used as it is, and the .chn is never read.
                        if (File.Exists(csvPath) ) 
                        {
                            tbFilePath.Text = csvPath;
                            csvFilePath = csvPath;
                            GraphHelper.FillCsv2DataGridView(dgCSV, csvFilePath);

                            return;
                        }

                        // Otherwise the .chn is read into the grid, and the returned count goes
                        // into the skip-row box. The grid is then reloaded from the .csv path, so
                        // tbFilePath and csvFilePath both end on the .csv name, not the .chn.
                        int skipRow = GraphHelper.FillChn2DataGridView(dgCSV, csvFilePath);

                        // SkipRows に１行スキップの値を設定
                        tbSkipRow.Text = skipRow.ToString();

                        tbFilePath.Text = csvPath;
                        csvFilePath = csvPath;
                        GraphHelper.FillCsv2DataGridView(dgCSV, csvFilePath);
                    }
                    else
                    {
                        // Any other extension, including .csv and the All Files choice, is treated
                        // as CSV.
                        tbFilePath.Text = openFileDialog1.FileName;
                        csvFilePath = openFileDialog1.FileName;

                        GraphHelper.FillCsv2DataGridView(dgCSV, csvFilePath);
                    }
                }
            }
        }
        /// <summary>
        /// Normalises the unit when focus leaves the box, matching the trimmed lower-case text.
        /// Example: " MS " becomes "ms", then "mSec"; "m" maps to "Min". Unmatched text is written
        /// back trimmed and lower-cased, so "Hour" becomes "hour".
        /// </summary>
        private void tbTimeUnit_Leave(object sender, EventArgs e)
        {
            string unit = tbTimeUnit.Text.Trim().ToLower();
            switch (unit)
            {
                case "msec":
                case "ms":
                    tbTimeUnit.Text = "mSec"; break;
                case "sec":
                case "s":
                case "second":
                case "seconds":
                    tbTimeUnit.Text = "Sec"; break;
                case "min":
                case "m":
                case "minute":
                case "minutes":
                    tbTimeUnit.Text = "Min"; break;
                default:
                    tbTimeUnit.Text = unit;
                    break;
            }
        }
        /// <summary>
        /// All twenty MouseDown handlers below, fifteen column boxes and five legend boxes, forward
        /// the clicked box to SelectTextBox.
        /// </summary>
        private void tbLine1TColum_MouseDown(object sender, MouseEventArgs e)
        {
            SelectTextBox(sender);
        }
        private void tbLine2TColum_MouseDown(object sender, MouseEventArgs e)
        {
            SelectTextBox(sender);
        }
        private void tbLine3TColum_MouseDown(object sender, MouseEventArgs e)
        {
            SelectTextBox(sender);
        }
        private void tbLine4TColum_MouseDown(object sender, MouseEventArgs e)
        {
            SelectTextBox(sender);
        }
        private void tbLine5TColum_MouseDown(object sender, MouseEventArgs e)
        {
            SelectTextBox(sender);
        }
        private void tbLine1XColum_MouseDown(object sender, MouseEventArgs e)
        {
            SelectTextBox(sender);
        }
        private void tbLine2XColum_MouseDown(object sender, MouseEventArgs e)
        {
            SelectTextBox(sender);
        }
        private void tbLine3XColum_MouseDown(object sender, MouseEventArgs e)
        {
            SelectTextBox(sender);
        }
        private void tbLine4XColum_MouseDown(object sender, MouseEventArgs e)
        {
            SelectTextBox(sender);
        }
        private void tbLine5XColum_MouseDown(object sender, MouseEventArgs e)
        {
            SelectTextBox(sender);
        }
        private void tbLine1YColum_MouseDown(object sender, MouseEventArgs e)
        {
            SelectTextBox(sender);
        }
        private void tbLine2YColum_MouseDown(object sender, MouseEventArgs e)
        {
            SelectTextBox(sender);
        }
        private void tbLine3YColum_MouseDown(object sender, MouseEventArgs e)
        {
            SelectTextBox(sender);
        }
        private void tbLine4YColum_MouseDown(object sender, MouseEventArgs e)
        {
            SelectTextBox(sender);
        }
        private void tbLine5YColum_MouseDown(object sender, MouseEventArgs e)
        {
            SelectTextBox(sender);
        }
        private void tbLegend1_MouseDown(object sender, MouseEventArgs e)
        {
            SelectTextBox(sender);
        }
        private void tbLegend2_MouseDown(object sender, MouseEventArgs e)
        {
            SelectTextBox(sender);
        }
        private void tbLegend3_MouseDown(object sender, MouseEventArgs e)
        {
            SelectTextBox(sender);
        }
        private void tbLegend4_MouseDown(object sender, MouseEventArgs e)
        {
            SelectTextBox(sender);
        }
        private void tbLegend5_MouseDown(object sender, MouseEventArgs e)
        {
            SelectTextBox(sender);
        }
        /// <summary>
        /// Makes the clicked box the target of the next grid click. The previous target returns to
        /// the window colour, the new one turns pink and the grid handlers are re-armed. Column
        /// boxes take a header click; legend boxes also take a cell click.
        /// </summary>
        private void SelectTextBox(object sender)
        {
            if (lastSelectedColumn != null)
            {
            // 前回の色を戻す
            if (lastSelectedColumn is TextBox previousTextBox)
                    previousTextBox.BackColor = SystemColors.Window;
            }

            lastSelectedColumn = (TextBox)sender;

            // 最後にクリックされた列の背景色を変更
            if (lastSelectedColumn is TextBox textBox)
                textBox.BackColor = Color.Pink;

            // Detaching before attaching keeps at most one subscription of each handler. A second
            // += of an attached handler would add another copy and make it fire twice.
            dgCSV.CellClick -= dgCSV_CellClick;
            dgCSV.ColumnHeaderMouseClick -= dgCSV_ColumnHeaderMouseClick;

            // Legend は　Cell をクリック
            if (lastSelectedColumn == tbLegend1
                || lastSelectedColumn == tbLegend2
                || lastSelectedColumn == tbLegend3
                || lastSelectedColumn == tbLegend4
                || lastSelectedColumn == tbLegend5
                )
            {
                dgCSV.CellClick += dgCSV_CellClick;
            }

            // TColumn,XColumn,YColumn は　ColumnHeader をクリック
            dgCSV.ColumnHeaderMouseClick += dgCSV_ColumnHeaderMouseClick;
        }
        /// <summary>
        /// Writes the clicked header's column index into the target and detaches itself, so one
        /// arming gives one pick. It is also attached in InitializeComponent, which is why it
        /// returns early while no box has been selected. Example: clicking the fourth column header
        /// writes "3".
        /// </summary>
        private void dgCSV_ColumnHeaderMouseClick(object? sender, DataGridViewCellMouseEventArgs e)
        {
            if(lastSelectedColumn == null) return;

            // セルの値や座標を処理
            if (e.ColumnIndex >= 0)
            {
                // 選択されたテキストボックスに列番号を設定
                if (lastSelectedColumn is TextBox textBox)
                {
                    textBox.Text = e.ColumnIndex.ToString();

                    // lastSelectedColumn stays set, but later header clicks do nothing until a box
                    // is clicked again and re-arms the handler.
                    dgCSV.ColumnHeaderMouseClick -= dgCSV_ColumnHeaderMouseClick;

                    // テキストボックスの背景色を戻す
                    textBox.BackColor = SystemColors.Window;
                }
            }
        }

        /// <summary>
        /// Puts the zero-based index of the clicked row header into the skip-row box; the third row
        /// header writes "2". It is attached once in InitializeComponent and never detached, so it
        /// needs no arming.
        /// </summary>
        private void dgCSV_RowHeaderMouseClick(object? sender, DataGridViewCellMouseEventArgs e)
        {
            // セルの値や座標を処理
            if (e.RowIndex >= 0)
            {
                // skipRow にクリックした行番号を設定
                tbSkipRow.Text = e.RowIndex.ToString();
            }
        }
        /// <summary>
        /// Copies the clicked cell's text into the target; a null cell value gives an empty string.
        /// Header clicks arrive with index −1 and are ignored. It detaches itself after one pick,
        /// but unlike the header handler it leaves the pink highlight on.
        /// </summary>
        private void dgCSV_CellClick(object? sender, DataGridViewCellEventArgs e)
        {
            if(lastSelectedColumn == null) return;

            // セルの値や座標を処理
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
            {
                // 選択された列の種別に応じた処理を行う
                // Legend
                if (lastSelectedColumn is TextBox textBox)
                {
                    // The displayed value's ToString is taken, so numeric cells are copied in
                    // their default string form.
                    textBox.Text = dgCSV.Rows[e.RowIndex].Cells[e.ColumnIndex].Value?.ToString() ?? "";

                    dgCSV.CellClick -= dgCSV_CellClick;
                }
            }
        }
        private void chkPlotLine2_CheckedChanged(object sender, EventArgs e)
        {
            // textbox を有効化
            SetLineTextBoxEnabled(chkPlotLine2.Checked, tbLine2TColum, tbLine2XColum, tbLine2YColum);
        }

        private void chkPlotLine3_CheckedChanged(object sender, EventArgs e)
        {
            // textbox を有効化
            SetLineTextBoxEnabled(chkPlotLine3.Checked, tbLine3TColum, tbLine3XColum, tbLine3YColum);
        }

        private void chkPlotLine4_CheckedChanged(object sender, EventArgs e)
        {
            // textbox を有効化
            SetLineTextBoxEnabled(chkPlotLine4.Checked, tbLine4TColum, tbLine4XColum, tbLine4YColum);
        }

        private void chkPlotLine5_CheckedChanged(object sender, EventArgs e)
        {
            // textbox を有効化
            SetLineTextBoxEnabled(chkPlotLine5.Checked, tbLine5TColum, tbLine5XColum, tbLine5YColum);
        }
        /// <summary>
        /// params lets each caller pass its three boxes inline.
        /// </summary>
        private void SetLineTextBoxEnabled(bool isEnabled, params TextBox[] textBoxes)
        {
            foreach (var textBox in textBoxes)
            {
                textBox.Enabled = isEnabled;
            }
        }
        /// <summary>
        /// Only file drops are accepted. The Copy effect lets DragDrop fire, while None refuses the
        /// drop.
        /// </summary>
        private void WaveSetting_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.Copy; // ドロップを許可
            }
            else
            {
                e.Effect = DragDropEffects.None; // それ以外は拒否
            }
        }

        /// <summary>
        /// Loads the first dropped file straight into the grid as CSV, whatever its extension.
        /// Further files are ignored, and the .fcs and .chn routing of openCSVFile is not applied.
        /// </summary>
        private void WaveSetting_DragDrop(object sender, DragEventArgs e)
        {
            string[]? files = (string[]?)e.Data!.GetData(DataFormats.FileDrop, false);

            csvFilePath = files[0];

            if (files.Length > 0)
            {
                tbFilePath.Text = files[0];
                csvFilePath = files[0];
                GraphHelper.FillCsv2DataGridView(dgCSV, csvFilePath);
            }
        }
        /// <summary>
        /// Parses every field and passes them to ChartSaveHelper.SaveChart, then closes. Parsing
        /// uses the current culture, so any empty or non-numeric box throws FormatException before
        /// anything is saved. Legends come before the background and tick colours here, unlike in
        /// SetWaveSetting, so this order must follow SaveChart's parameters.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            ChartSaveHelper.SaveChart(this, csvFilePath, float.Parse(tbXmin.Text), float.Parse(tbXmax.Text), int.Parse(tbXtics.Text)
                , float.Parse(tbYmin.Text), float.Parse(tbYmax.Text), int.Parse(tbYtics.Text)
                , float.Parse(tbYmin2.Text), float.Parse(tbYmax2.Text), int.Parse(tbYtics2.Text)
                , new[] { pb1stLineColor.BackColor, pb2ndLineColor.BackColor, pb3rdLineColor.BackColor, pb4thLineColor.BackColor, pb5thLineColor.BackColor }
                , tbLegend1.Text, tbLegend2.Text, tbLegend3.Text, tbLegend4.Text, tbLegend5.Text
                , pbBackgColor.BackColor, pbTickColor.BackColor, int.Parse(tbSkipRow.Text), chkPlotLine2.Checked, chkPlotLine3.Checked, chkPlotLine4.Checked, chkPlotLine5.Checked
                , int.Parse(tbLine1TColum.Text), int.Parse(tbLine2TColum.Text), int.Parse(tbLine3TColum.Text), int.Parse(tbLine4TColum.Text), int.Parse(tbLine5TColum.Text)
                , int.Parse(tbLine1XColum.Text), int.Parse(tbLine2XColum.Text), int.Parse(tbLine3XColum.Text), int.Parse(tbLine4XColum.Text), int.Parse(tbLine5XColum.Text)
                , int.Parse(tbLine1YColum.Text), int.Parse(tbLine2YColum.Text), int.Parse(tbLine3YColum.Text), int.Parse(tbLine4YColum.Text), int.Parse(tbLine5YColum.Text)
                , chkY2_1.Checked, chkY2_2.Checked, chkY2_3.Checked, chkY2_4.Checked, chkY2_5.Checked
                , tbTimeUnit.Text
                );
            Close();
        }
        /// <summary>
        /// Reads the whole file and applies each "key,value" line to its control. Lines that split
        /// into anything other than two fields are skipped, so a legend containing a comma is
        /// dropped. Unknown keys are ignored, and keys match case-sensitively. Example:
        /// "XMinValue,0.5" puts "0.5" in tbXmin. Text values are copied unchecked, while bool.Parse
        /// and int.Parse throw on bad input; that stops the load partway, with earlier lines
        /// already applied.
        /// </summary>
        private void LoadFcsFile(string FilePath)
        {
            using (var reader = new StringReader(File.ReadAllText(FilePath)))
            {
                string? line;
                while ((line = reader.ReadLine()) != null)
                {
                    string[] split = line.Split(",".ToCharArray());

                    if (split.Length == 2)
                    {
                        switch (split[0])
                        {
                            // The grid loads as soon as this line is met, before later lines in
                            // the file are applied.
                            case "CsvPath":
                                csvFilePath = split[1];
                                tbFilePath.Text = csvFilePath;
                                GraphHelper.FillCsv2DataGridView(dgCSV, csvFilePath);
                                break;
                            case "XMinValue":
                                tbXmin.Text = split[1];
                                break;
                            case "XMaxValue":
                                tbXmax.Text = split[1];
                                break;
                            case "XTics":
                                tbXtics.Text = split[1];
                                break;
                            case "YMinValue":
                                tbYmin.Text = split[1];
                                break;
                            case "YMaxValue":
                                tbYmax.Text = split[1];
                                break;
                            case "YTics":
                                tbYtics.Text = split[1];
                                break;
                            case "YMinValue2":
                                tbYmin2.Text = split[1];
                                break;
                            case "YMaxValue2":
                                tbYmax2.Text = split[1];
                                break;
                            case "YTics2":
                                tbYtics2.Text = split[1];
                                break;
                            // bool.Parse accepts "True" or "False" in any letter case and with
                            // surrounding white space; anything else throws.
                            case "UseY2_1":
                                chkY2_1.Checked = bool.Parse(split[1]);
                                break;
                            case "UseY2_2":
                                chkY2_2.Checked = bool.Parse(split[1]);
                                break;
                            case "UseY2_3":
                                chkY2_3.Checked = bool.Parse(split[1]);
                                break;
                            case "UseY2_4":
                                chkY2_4.Checked = bool.Parse(split[1]);
                                break;
                            case "UseY2_5":
                                chkY2_5.Checked = bool.Parse(split[1]);
                                break;
                            // FromArgb(int) takes one packed ARGB value, so opaque black is stored
                            // as -16777216.
                            case "LineColor1":
                                pb1stLineColor.BackColor = Color.FromArgb(int.Parse(split[1]));
                                break;
                            case "LineColor2":
                                pb2ndLineColor.BackColor = Color.FromArgb(int.Parse(split[1]));
                                break;
                            case "LineColor3":
                                pb3rdLineColor.BackColor = Color.FromArgb(int.Parse(split[1]));
                                break;
                            case "LineColor4":
                                pb4thLineColor.BackColor = Color.FromArgb(int.Parse(split[1]));
                                break;
                            case "LineColor5":
                                pb5thLineColor.BackColor = Color.FromArgb(int.Parse(split[1]));
                                break;
                            case "Legend1":
                                tbLegend1.Text = split[1];
                                break;
                            case "Legend2":
                                tbLegend2.Text = split[1];
                                break;
                            case "Legend3":
                                tbLegend3.Text = split[1];
                                break;
                            case "Legend4":
                                tbLegend4.Text = split[1];
                                break;
                            case "Legend5":
                                tbLegend5.Text = split[1];
                                break;
                            // Also tints the preview panel. Unlike pbBackgColor_Click, it does not
                            // switch the label text colour for a black background.
                            case "BackgColor":
                                pbBackgColor.BackColor = Color.FromArgb(int.Parse(split[1]));
                                pbGraphPaper.BackColor = pbBackgColor.BackColor;
                                break;
                            case "TickColor":
                                pbTickColor.BackColor = Color.FromArgb(int.Parse(split[1]));
                                break;
                            case "SkipRow":
                                tbSkipRow.Text = split[1];
                                break;
                            // A change of Checked fires CheckedChanged, which enables or disables
                            // that line's column boxes.
                            case "PlotLine2":
                                chkPlotLine2.Checked = bool.Parse(split[1]);
                                break;
                            case "PlotLine3":
                                chkPlotLine3.Checked = bool.Parse(split[1]);
                                break;
                            case "PlotLine4":
                                chkPlotLine4.Checked = bool.Parse(split[1]);
                                break;
                            case "PlotLine5":
                                chkPlotLine5.Checked = bool.Parse(split[1]);
                                break;
                            case "Line1TColum":
                                tbLine1TColum.Text = split[1];
                                break;
                            case "Line2TColum":
                                tbLine2TColum.Text = split[1];
                                break;
                            case "Line3TColum":
                                tbLine3TColum.Text = split[1];
                                break;
                            case "Line4TColum":
                                tbLine4TColum.Text = split[1];
                                break;
                            case "Line5TColum":
                                tbLine5TColum.Text = split[1];
                                break;
                            case "Line1XColum":
                                tbLine1XColum.Text = split[1];
                                break;
                            case "Line2XColum":
                                tbLine2XColum.Text = split[1];
                                break;
                            case "Line3XColum":
                                tbLine3XColum.Text = split[1];
                                break;
                            case "Line4XColum":
                                tbLine4XColum.Text = split[1];
                                break;
                            case "Line5XColum":
                                tbLine5XColum.Text = split[1];
                                break;
                            case "Line1YColum":
                                tbLine1YColum.Text = split[1];
                                break;
                            case "Line2YColum":
                                tbLine2YColum.Text = split[1];
                                break;
                            case "Line3YColum":
                                tbLine3YColum.Text = split[1];
                                break;
                            case "Line4YColum":
                                tbLine4YColum.Text = split[1];
                                break;
                            case "Line5YColum":
                                tbLine5YColum.Text = split[1];
                                break;
                            case "TimeUnit":
                                tbTimeUnit.Text = split[1];
                                break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Clicking the preview panel recomputes the X and primary Y ranges from the loaded data.
        /// </summary>
        private void pbGraphPaper_Click(object sender, EventArgs e)
        {
            AutoAdjustGraphRange();
        }

        public void AutoAdjustGraphRange()
        {
            // CSVファイルを読み込む
            var data = GraphHelper.ReadCsvData(csvFilePath!, int.Parse(tbSkipRow.Text));
            // X of a line that plots its time column is scaled by the time unit, as the chart plots it.
            float XScale(int i) => int.Parse(XColumn[i].Text) == int.Parse(TColumn[i].Text) ? WaveForm.TimeScale(tbTimeUnit.Text) : 1f;

            // line1 XYの最小値、最大値を求める
            var xRange = GraphHelper.GetMinMax(data, int.Parse(tbLine1XColum.Text));
            // Example: with X and T both column 0 and data spanning 0 to 500, X runs from 0 to 500
            // times the time-unit factor; with different columns the factor is 1.
            float xMin = xRange.min * XScale(0);
            float xMax = xRange.max * XScale(0);

            var yRange = GraphHelper.GetMinMax(data, int.Parse(tbLine1YColum.Text));
            float yMin = yRange.min;
            float yMax = yRange.max;

            // チェックボックスがチェックされているなら、XYの最小値、最大値を更新
            if (chkPlotLine2.Checked)
            {
                var xRange2 = GraphHelper.GetMinMax(data, int.Parse(tbLine2XColum.Text));
                float xMin2 = xRange2.min * XScale(1);
                float xMax2 = xRange2.max * XScale(1);
                var yRange2 = GraphHelper.GetMinMax(data, int.Parse(tbLine2YColum.Text));
                float yMin2 = yRange2.min;
                float yMax2 = yRange2.max;

                xMin = Math.Min(xMin, xMin2);
                xMax = Math.Max(xMax, xMax2);
                yMin = Math.Min(yMin, yMin2);
                yMax = Math.Max(yMax, yMax2);
            }
            if (chkPlotLine3.Checked)
            {
                var xRange3 = GraphHelper.GetMinMax(data, int.Parse(tbLine3XColum.Text));
                float xMin3 = xRange3.min * XScale(2);
                float xMax3 = xRange3.max * XScale(2);
                var yRange3 = GraphHelper.GetMinMax(data, int.Parse(tbLine3YColum.Text));
                float yMin3 = yRange3.min;
                float yMax3 = yRange3.max;

                xMin = Math.Min(xMin, xMin3);
                xMax = Math.Max(xMax, xMax3);
                yMin = Math.Min(yMin, yMin3);
                yMax = Math.Max(yMax, yMax3);
            }
            // Lines 4 and 5 widen the range in the same way when plotted.
            foreach (var (plotted, i) in new[] { (chkPlotLine4.Checked, 3), (chkPlotLine5.Checked, 4) })
            {
                if (!plotted) continue;
                var xRangeN = GraphHelper.GetMinMax(data, int.Parse(XColumn[i].Text));
                var yRangeN = GraphHelper.GetMinMax(data, int.Parse(YColumn[i].Text));
                xMin = Math.Min(xMin, xRangeN.min * XScale(i));
                xMax = Math.Max(xMax, xRangeN.max * XScale(i));
                yMin = Math.Min(yMin, yRangeN.min);
                yMax = Math.Max(yMax, yRangeN.max);
            }

            // 最小値、最大値を適切な値に調整した範囲で目盛の間隔を求める
            var (xMinValue, xMaxValue, xTics) = GraphHelper.CalculateOptimalTics(xMin, xMax);
            // X and Y are rounded independently; the second axis is not recalculated.
            var (yMinValue, yMaxValue, yTics) = GraphHelper.CalculateOptimalTics(yMin, yMax);

            // Textbox に設定する
            tbXmin.Text = xMinValue.ToString();
            tbXmax.Text = xMaxValue.ToString();
            tbYmin.Text = yMinValue.ToString();
            tbYmax.Text = yMaxValue.ToString();
            tbXtics.Text = xTics.ToString();
            tbYtics.Text = yTics.ToString();
        }
        /// <summary>
        /// Cuts the legend to its first 16 characters when focus leaves, so 20 characters keep only
        /// the first 16. Text set by presets, FCS files or grid cell clicks is cut only once the
        /// box is entered and left.
        /// </summary>
        private void tbLegend1_Leave(object sender, EventArgs e)
        {
            if (tbLegend1.Text.Length > 16)
                tbLegend1.Text = tbLegend1.Text.Substring(0, 16);
        }

        private void tbLegend2_Leave(object sender, EventArgs e)
        {
            if (tbLegend2.Text.Length > 16)
                tbLegend2.Text = tbLegend2.Text.Substring(0, 16);
        }

        private void tbLegend3_Leave(object sender, EventArgs e)
        {
            if (tbLegend3.Text.Length > 16)
                tbLegend3.Text = tbLegend3.Text.Substring(0, 16);
        }

        private void tbLegend4_Leave(object sender, EventArgs e)
        {
            if (tbLegend4.Text.Length > 16)
                tbLegend4.Text = tbLegend4.Text.Substring(0, 16);
        }

        private void tbLegend5_Leave(object sender, EventArgs e)
        {
            if (tbLegend5.Text.Length > 16)
                tbLegend5.Text = tbLegend5.Text.Substring(0, 16);
        }
        /// <summary>
        /// Advances to the next pattern, then loads that block from the preset file. The index
        /// moves before loading, so with three patterns successive clicks load 1, 2, 0, 1. The file
        /// is reread on every click, so edits to existing blocks apply at once, but the pattern
        /// count is the one taken at Load.
        /// </summary>
        private void btnSelectPattern_Click(object sender, EventArgs e)
        {
            _chPattern++;
            if(_chPattern >= _chPatternMax )  _chPattern = 0;

            if (File.Exists(presetFilePath))
            {
                List<string> lines = File.ReadAllLines(presetFilePath).ToList();

                // 指定した行頭 ('#') を持つ行の位置を見つける
                int lineIndex = lines.FindIndex(line => line.StartsWith($"#{_chPattern}"));

                if (lineIndex != -1)
                {
                    // 指定行の次の行から次の '#' が見つかるまで取得
                    List<string> values = lines
                        .Skip(lineIndex + 1) // 指定行の次の行から
                        .TakeWhile(line => !line.StartsWith("#")) // 次の '#' が見つかるまで
                        .ToList();

                    // Fewer than five rows leaves every control unchanged. Each of the five rows
                    // needs at least five comma-separated fields (time, X, Y column, colour name,
                    // legend), or the indexing below throws.
                    if(values.Count >= 5)
                    {
                        // 各行をカンマで分割して使用
                        string[] line1Values = values[0].Split(',');
                        string[] line2Values = values[1].Split(',');
                        string[] line3Values = values[2].Split(',');
                        string[] line4Values = values[3].Split(',');
                        string[] line5Values = values[4].Split(',');

                        // 値をコントロールに設定
                        tbLine1TColum.Text = line1Values[0];
                        tbLine1XColum.Text = line1Values[1];
                        tbLine1YColum.Text = line1Values[2];
                        // Color.FromName with a name that is not a known colour gives a colour
                        // whose ARGB components are all zero.
                        pb1stLineColor.BackColor = Color.FromName(line1Values[3]);
                        tbLegend1.Text = line1Values[4];

                        tbLine2TColum.Text = line2Values[0];
                        tbLine2XColum.Text = line2Values[1];
                        tbLine2YColum.Text = line2Values[2];
                        pb2ndLineColor.BackColor = Color.FromName(line2Values[3]); // 色
                        tbLegend2.Text = line2Values[4];

                        tbLine3TColum.Text = line3Values[0];
                        tbLine3XColum.Text = line3Values[1];
                        tbLine3YColum.Text = line3Values[2];
                        pb3rdLineColor.BackColor = Color.FromName(line3Values[3]); // 色
                        tbLegend3.Text = line3Values[4];

                        tbLine4TColum.Text = line4Values[0];
                        tbLine4XColum.Text = line4Values[1];
                        tbLine4YColum.Text = line4Values[2];
                        pb4thLineColor.BackColor = Color.FromName(line4Values[3]); // 色
                        tbLegend4.Text = line4Values[4];

                        tbLine5TColum.Text = line5Values[0];
                        tbLine5XColum.Text = line5Values[1];
                        tbLine5YColum.Text = line5Values[2];
                        pb5thLineColor.BackColor = Color.FromName(line5Values[3]); // 色
                        tbLegend5.Text = line5Values[4];

                        // An optional sixth row holds the skip row and then the time unit, both
                        // copied as text without the time-unit normalising.
                        if (values.Count > 5)
                        {
                            string[] setValues = values[5].Split(',');
                            tbSkipRow.Text = setValues[0];
                            tbTimeUnit.Text = setValues[1];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Closes on a right-click of the form's own background; clicks on child controls go to
        /// those controls instead.
        /// </summary>
        private void WaveSetting_MouseDown(object sender, MouseEventArgs e)
        {
            if(e.Button == MouseButtons.Right)  Close();
        }

        /// <summary>
        /// KeyPreview, set in InitializeComponent, routes keys here even while a child control has
        /// focus, so Escape closes the form from anywhere.
        /// </summary>
        private void WaveSetting_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.KeyCode == Keys.Escape)  Close();
        }

        /// <summary>
        /// Opens the preset file in Notepad without waiting. Pattern headers added there are not
        /// counted until the form loads again.
        /// </summary>
        private void btnEditPresetPattern_Click(object sender, EventArgs e)
        {
            if (File.Exists(presetFilePath))
            {
                System.Diagnostics.Process.Start("notepad.exe", presetFilePath);
            }
        }

        /// <summary>
        /// The components container is disposed only on the Dispose() path; the base call then
        /// releases the form and its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Container for non-visual components; InitializeComponent adds none, so it stays null.
        /// </summary>
        private System.ComponentModel.IContainer? components = null;
        private Panel pbGraphPaper;
        private Button btnSet;
        private Button btnCancel;
        private Label lblTickColor;
        private Label lblBackColor;
        private DataGridView dgCSV;
        private OpenFileDialog openFileDialog1;
        private Button btnFile;
        private Label label9;
        private Label label1;
        private CheckBox chkPlotLine1;
        private Label lblSkipRow;
        /// <summary>
        /// Public so that code holding the form can read the edited values after it closes.
        /// </summary>
        public CheckBox chkPlotLine2;
        public CheckBox chkPlotLine3;
        public TextBox tbSkipRow;
        public TextBox tbYmax;
        public TextBox tbYmin;
        public TextBox tbXmin;
        public TextBox tbXmax;
        public PictureBox pb2ndLineColor;
        public PictureBox pb1stLineColor;
        public PictureBox pb3rdLineColor;
        public TextBox tbXtics;
        public TextBox tbYtics;
        public PictureBox pbTickColor;
        public PictureBox pbBackgColor;
        public TextBox tbFilePath;
        public TextBox tbTimeUnit;
        public TextBox tbLine1XColum;
        public TextBox tbLine2XColum;
        public TextBox tbLine3XColum;
        public TextBox tbLine3YColum;
        public TextBox tbLine2YColum;
        public TextBox tbLine1YColum;
        public TextBox tbLine3TColum;
        public TextBox tbLine2TColum;
        public TextBox tbLine1TColum;
        private Button btnSave;
        public TextBox tbLegend1;
        public TextBox tbLegend2;
        public TextBox tbLegend3;
        public TextBox tbLegend5;
        public TextBox tbLegend4;
        public CheckBox chkPlotLine5;
        public CheckBox chkPlotLine4;
        public TextBox tbLine5TColum;
        public TextBox tbLine4TColum;
        public PictureBox pb5thLineColor;
        public PictureBox pb4thLineColor;
        public TextBox tbLine5YColum;
        public TextBox tbLine4YColum;
        public TextBox tbLine5XColum;
        public TextBox tbLine4XColum;
        private Button btnSelectPattern;
        public TextBox tbYtics2;
        public TextBox tbYmin2;
        public TextBox tbYmax2;
        public CheckBox chkY2_1;
        public CheckBox chkY2_2;
        public CheckBox chkY2_3;
        public CheckBox chkY2_4;
        public CheckBox chkY2_5;

        private void InitializeComponent()
        {
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
            pbGraphPaper = new Panel();
            lblTickColor = new Label();
            pbTickColor = new PictureBox();
            lblBackColor = new Label();
            pbBackgColor = new PictureBox();
            pb3rdLineColor = new PictureBox();
            pb2ndLineColor = new PictureBox();
            pb1stLineColor = new PictureBox();
            tbYmax = new TextBox();
            tbYmin = new TextBox();
            tbXmin = new TextBox();
            tbXmax = new TextBox();
            btnSet = new Button();
            btnCancel = new Button();
            tbXtics = new TextBox();
            tbYtics = new TextBox();
            dgCSV = new DataGridView();
            openFileDialog1 = new OpenFileDialog();
            tbFilePath = new TextBox();
            btnFile = new Button();
            tbTimeUnit = new TextBox();
            tbLine1XColum = new TextBox();
            tbLine2XColum = new TextBox();
            tbLine3XColum = new TextBox();
            tbLine3YColum = new TextBox();
            tbLine2YColum = new TextBox();
            tbLine1YColum = new TextBox();
            label9 = new Label();
            tbLine3TColum = new TextBox();
            tbLine2TColum = new TextBox();
            tbLine1TColum = new TextBox();
            label1 = new Label();
            chkPlotLine1 = new CheckBox();
            chkPlotLine2 = new CheckBox();
            chkPlotLine3 = new CheckBox();
            lblSkipRow = new Label();
            tbSkipRow = new TextBox();
            btnSave = new Button();
            tbLegend1 = new TextBox();
            tbLegend2 = new TextBox();
            tbLegend3 = new TextBox();
            tbLegend5 = new TextBox();
            tbLegend4 = new TextBox();
            chkPlotLine5 = new CheckBox();
            chkPlotLine4 = new CheckBox();
            tbLine5TColum = new TextBox();
            tbLine4TColum = new TextBox();
            pb5thLineColor = new PictureBox();
            pb4thLineColor = new PictureBox();
            tbLine5YColum = new TextBox();
            tbLine4YColum = new TextBox();
            tbLine5XColum = new TextBox();
            tbLine4XColum = new TextBox();
            btnSelectPattern = new Button();
            tbYtics2 = new TextBox();
            tbYmin2 = new TextBox();
            tbYmax2 = new TextBox();
            chkY2_1 = new CheckBox();
            chkY2_2 = new CheckBox();
            chkY2_3 = new CheckBox();
            chkY2_4 = new CheckBox();
            chkY2_5 = new CheckBox();
            pbGraphPaper.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)pbTickColor).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pbBackgColor).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pb3rdLineColor).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pb2ndLineColor).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pb1stLineColor).BeginInit();
            ((System.ComponentModel.ISupportInitialize)dgCSV).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pb5thLineColor).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pb4thLineColor).BeginInit();
            SuspendLayout();
            // 
            // pbGraphPaper
            // 
            pbGraphPaper.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            pbGraphPaper.BackColor = Color.Silver;
            pbGraphPaper.BorderStyle = BorderStyle.FixedSingle;
            pbGraphPaper.Controls.Add(lblTickColor);
            pbGraphPaper.Controls.Add(pbTickColor);
            pbGraphPaper.Controls.Add(lblBackColor);
            pbGraphPaper.Controls.Add(pbBackgColor);
            pbGraphPaper.Location = new Point(528, 183);
            pbGraphPaper.Name = "pbGraphPaper";
            pbGraphPaper.Size = new Size(150, 80);
            pbGraphPaper.TabIndex = 0;
            pbGraphPaper.Click += pbGraphPaper_Click;
            // 
            // lblTickColor
            // 
            lblTickColor.AutoSize = true;
            lblTickColor.Location = new Point(57, 56);
            lblTickColor.Name = "lblTickColor";
            lblTickColor.Size = new Size(66, 15);
            lblTickColor.TabIndex = 11;
            lblTickColor.Text = ": Grid Color";
            // 
            // pbTickColor
            // 
            pbTickColor.BackColor = Color.DimGray;
            pbTickColor.BorderStyle = BorderStyle.FixedSingle;
            pbTickColor.Location = new Point(27, 57);
            pbTickColor.Margin = new Padding(4, 4, 4, 4);
            pbTickColor.Name = "pbTickColor";
            pbTickColor.Size = new Size(26, 15);
            pbTickColor.TabIndex = 58;
            pbTickColor.TabStop = false;
            pbTickColor.Click += pbTickColor_Click;
            // 
            // lblBackColor
            // 
            lblBackColor.AutoSize = true;
            lblBackColor.Location = new Point(57, 34);
            lblBackColor.Name = "lblBackColor";
            lblBackColor.Size = new Size(69, 15);
            lblBackColor.TabIndex = 10;
            lblBackColor.Text = ": Back Color";
            // 
            // pbBackgColor
            // 
            pbBackgColor.BackColor = Color.Silver;
            pbBackgColor.BorderStyle = BorderStyle.FixedSingle;
            pbBackgColor.Location = new Point(27, 34);
            pbBackgColor.Margin = new Padding(4, 4, 4, 4);
            pbBackgColor.Name = "pbBackgColor";
            pbBackgColor.Size = new Size(26, 15);
            pbBackgColor.TabIndex = 57;
            pbBackgColor.TabStop = false;
            pbBackgColor.Click += pbBackgColor_Click;
            // 
            // pb3rdLineColor
            // 
            pb3rdLineColor.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            pb3rdLineColor.BackColor = Color.Blue;
            pb3rdLineColor.BorderStyle = BorderStyle.FixedSingle;
            pb3rdLineColor.Location = new Point(603, 76);
            pb3rdLineColor.Margin = new Padding(4, 4, 4, 4);
            pb3rdLineColor.Name = "pb3rdLineColor";
            pb3rdLineColor.Size = new Size(19, 19);
            pb3rdLineColor.TabIndex = 56;
            pb3rdLineColor.TabStop = false;
            pb3rdLineColor.Click += pb3rdLineColor_Click;
            // 
            // pb2ndLineColor
            // 
            pb2ndLineColor.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            pb2ndLineColor.BackColor = Color.Red;
            pb2ndLineColor.BorderStyle = BorderStyle.FixedSingle;
            pb2ndLineColor.Location = new Point(603, 52);
            pb2ndLineColor.Margin = new Padding(4, 4, 4, 4);
            pb2ndLineColor.Name = "pb2ndLineColor";
            pb2ndLineColor.Size = new Size(19, 19);
            pb2ndLineColor.TabIndex = 55;
            pb2ndLineColor.TabStop = false;
            pb2ndLineColor.Click += pb2ndLineColor_Click;
            // 
            // pb1stLineColor
            // 
            pb1stLineColor.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            pb1stLineColor.BackColor = Color.Black;
            pb1stLineColor.BorderStyle = BorderStyle.FixedSingle;
            pb1stLineColor.Location = new Point(603, 28);
            pb1stLineColor.Margin = new Padding(4, 4, 4, 4);
            pb1stLineColor.Name = "pb1stLineColor";
            pb1stLineColor.Size = new Size(19, 19);
            pb1stLineColor.TabIndex = 54;
            pb1stLineColor.TabStop = false;
            pb1stLineColor.Click += pb1stLineColor_Click;
            // 
            // tbYmax
            // 
            tbYmax.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            tbYmax.BorderStyle = BorderStyle.FixedSingle;
            tbYmax.ForeColor = Color.DimGray;
            tbYmax.Location = new Point(491, 184);
            tbYmax.Name = "tbYmax";
            tbYmax.Size = new Size(32, 23);
            tbYmax.TabIndex = 1;
            tbYmax.Text = "100";
            // 
            // tbYmin
            // 
            tbYmin.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            tbYmin.BorderStyle = BorderStyle.FixedSingle;
            tbYmin.ForeColor = Color.DimGray;
            tbYmin.Location = new Point(491, 239);
            tbYmin.Name = "tbYmin";
            tbYmin.Size = new Size(32, 23);
            tbYmin.TabIndex = 2;
            tbYmin.Text = "0";
            // 
            // tbXmin
            // 
            tbXmin.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            tbXmin.BorderStyle = BorderStyle.FixedSingle;
            tbXmin.ForeColor = Color.DimGray;
            tbXmin.Location = new Point(528, 265);
            tbXmin.Name = "tbXmin";
            tbXmin.Size = new Size(32, 23);
            tbXmin.TabIndex = 4;
            tbXmin.Text = "0";
            // 
            // tbXmax
            // 
            tbXmax.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            tbXmax.BorderStyle = BorderStyle.FixedSingle;
            tbXmax.ForeColor = Color.DimGray;
            tbXmax.Location = new Point(646, 265);
            tbXmax.Name = "tbXmax";
            tbXmax.Size = new Size(32, 23);
            tbXmax.TabIndex = 3;
            tbXmax.Text = "100";
            // 
            // btnSet
            // 
            btnSet.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnSet.ForeColor = Color.DimGray;
            btnSet.Location = new Point(655, 296);
            btnSet.Name = "btnSet";
            btnSet.Size = new Size(60, 22);
            btnSet.TabIndex = 6;
            btnSet.Text = "Set";
            btnSet.UseVisualStyleBackColor = true;
            btnSet.Click += btnSet_Click;
            // 
            // btnCancel
            // 
            btnCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnCancel.ForeColor = Color.DimGray;
            btnCancel.Location = new Point(593, 296);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(60, 22);
            btnCancel.TabIndex = 7;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            // 
            // tbXtics
            // 
            tbXtics.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            tbXtics.BorderStyle = BorderStyle.FixedSingle;
            tbXtics.ForeColor = Color.DimGray;
            tbXtics.Location = new Point(595, 265);
            tbXtics.Name = "tbXtics";
            tbXtics.Size = new Size(22, 23);
            tbXtics.TabIndex = 8;
            tbXtics.Text = "5";
            // 
            // tbYtics
            // 
            tbYtics.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            tbYtics.BorderStyle = BorderStyle.FixedSingle;
            tbYtics.ForeColor = Color.DimGray;
            tbYtics.Location = new Point(500, 212);
            tbYtics.Name = "tbYtics";
            tbYtics.Size = new Size(22, 23);
            tbYtics.TabIndex = 9;
            tbYtics.Text = "5";
            // 
            // dgCSV
            // 
            dgCSV.AllowUserToResizeColumns = false;
            dgCSV.AllowUserToResizeRows = false;
            dgCSV.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            dgCSV.CellBorderStyle = DataGridViewCellBorderStyle.Raised;
            dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = SystemColors.ControlDark;
            dataGridViewCellStyle1.Font = new Font("Yu Gothic UI", 9F);
            dataGridViewCellStyle1.ForeColor = SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = DataGridViewTriState.True;
            dgCSV.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            dgCSV.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = SystemColors.Window;
            dataGridViewCellStyle2.Font = new Font("Yu Gothic UI", 7.8F);
            dataGridViewCellStyle2.ForeColor = Color.DimGray;
            dataGridViewCellStyle2.SelectionBackColor = SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = DataGridViewTriState.False;
            dgCSV.DefaultCellStyle = dataGridViewCellStyle2;
            dgCSV.Location = new Point(12, 36);
            dgCSV.Name = "dgCSV";
            dataGridViewCellStyle3.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = SystemColors.ActiveCaption;
            dataGridViewCellStyle3.Font = new Font("Yu Gothic UI", 9F);
            dataGridViewCellStyle3.ForeColor = SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = DataGridViewTriState.True;
            dgCSV.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            dgCSV.RowHeadersWidth = 30;
            dgCSV.Size = new Size(432, 282);
            dgCSV.TabIndex = 10;
            dgCSV.ColumnHeaderMouseClick += dgCSV_ColumnHeaderMouseClick;
            dgCSV.RowHeaderMouseClick += dgCSV_RowHeaderMouseClick;
            // 
            // openFileDialog1
            // 
            openFileDialog1.FileName = "openFileDialog1";
            // 
            // tbFilePath
            // 
            tbFilePath.BorderStyle = BorderStyle.FixedSingle;
            tbFilePath.ForeColor = Color.DimGray;
            tbFilePath.Location = new Point(78, 10);
            tbFilePath.Name = "tbFilePath";
            tbFilePath.Size = new Size(364, 23);
            tbFilePath.TabIndex = 11;
            // 
            // btnFile
            // 
            btnFile.Font = new Font("Segoe UI Variable Display", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnFile.ForeColor = Color.DimGray;
            btnFile.Location = new Point(12, 10);
            btnFile.Name = "btnFile";
            btnFile.Size = new Size(60, 22);
            btnFile.TabIndex = 12;
            btnFile.Text = "Open";
            btnFile.UseVisualStyleBackColor = true;
            btnFile.Click += btnFile_Click;
            // 
            // tbTimeUnit
            // 
            tbTimeUnit.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            tbTimeUnit.BorderStyle = BorderStyle.FixedSingle;
            tbTimeUnit.ForeColor = Color.DimGray;
            tbTimeUnit.Location = new Point(672, 150);
            tbTimeUnit.Name = "tbTimeUnit";
            tbTimeUnit.Size = new Size(42, 23);
            tbTimeUnit.TabIndex = 13;
            tbTimeUnit.Text = "mSec";
            tbTimeUnit.Leave += tbTimeUnit_Leave;
            // 
            // tbLine1XColum
            // 
            tbLine1XColum.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            tbLine1XColum.BorderStyle = BorderStyle.FixedSingle;
            tbLine1XColum.ForeColor = Color.DimGray;
            tbLine1XColum.Location = new Point(522, 27);
            tbLine1XColum.Name = "tbLine1XColum";
            tbLine1XColum.Size = new Size(23, 23);
            tbLine1XColum.TabIndex = 14;
            tbLine1XColum.Text = "0";
            tbLine1XColum.MouseDown += tbLine1XColum_MouseDown;
            // 
            // tbLine2XColum
            // 
            tbLine2XColum.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            tbLine2XColum.BorderStyle = BorderStyle.FixedSingle;
            tbLine2XColum.Enabled = false;
            tbLine2XColum.ForeColor = Color.DimGray;
            tbLine2XColum.Location = new Point(522, 51);
            tbLine2XColum.Name = "tbLine2XColum";
            tbLine2XColum.Size = new Size(23, 23);
            tbLine2XColum.TabIndex = 15;
            tbLine2XColum.Text = "0";
            tbLine2XColum.MouseDown += tbLine2XColum_MouseDown;
            // 
            // tbLine3XColum
            // 
            tbLine3XColum.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            tbLine3XColum.BorderStyle = BorderStyle.FixedSingle;
            tbLine3XColum.Enabled = false;
            tbLine3XColum.ForeColor = Color.DimGray;
            tbLine3XColum.Location = new Point(522, 75);
            tbLine3XColum.Name = "tbLine3XColum";
            tbLine3XColum.Size = new Size(23, 23);
            tbLine3XColum.TabIndex = 16;
            tbLine3XColum.Text = "0";
            tbLine3XColum.MouseDown += tbLine3XColum_MouseDown;
            // 
            // tbLine3YColum
            // 
            tbLine3YColum.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            tbLine3YColum.BorderStyle = BorderStyle.FixedSingle;
            tbLine3YColum.Enabled = false;
            tbLine3YColum.ForeColor = Color.DimGray;
            tbLine3YColum.Location = new Point(550, 75);
            tbLine3YColum.Name = "tbLine3YColum";
            tbLine3YColum.Size = new Size(25, 23);
            tbLine3YColum.TabIndex = 20;
            tbLine3YColum.Text = "3";
            tbLine3YColum.MouseDown += tbLine3YColum_MouseDown;
            // 
            // tbLine2YColum
            // 
            tbLine2YColum.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            tbLine2YColum.BorderStyle = BorderStyle.FixedSingle;
            tbLine2YColum.Enabled = false;
            tbLine2YColum.ForeColor = Color.DimGray;
            tbLine2YColum.Location = new Point(550, 51);
            tbLine2YColum.Name = "tbLine2YColum";
            tbLine2YColum.Size = new Size(25, 23);
            tbLine2YColum.TabIndex = 19;
            tbLine2YColum.Text = "2";
            tbLine2YColum.MouseDown += tbLine2YColum_MouseDown;
            // 
            // tbLine1YColum
            // 
            tbLine1YColum.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            tbLine1YColum.BorderStyle = BorderStyle.FixedSingle;
            tbLine1YColum.ForeColor = Color.DimGray;
            tbLine1YColum.Location = new Point(550, 27);
            tbLine1YColum.Name = "tbLine1YColum";
            tbLine1YColum.Size = new Size(25, 23);
            tbLine1YColum.TabIndex = 18;
            tbLine1YColum.Text = "1";
            tbLine1YColum.MouseDown += tbLine1YColum_MouseDown;
            // 
            // label9
            // 
            label9.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            label9.AutoSize = true;
            label9.Font = new Font("Segoe UI Variable Display", 8.25F);
            label9.ForeColor = Color.DimGray;
            label9.Location = new Point(610, 153);
            label9.Name = "label9";
            label9.Size = new Size(59, 15);
            label9.TabIndex = 24;
            label9.Text = "Time Unit :";
            // 
            // tbLine3TColum
            // 
            tbLine3TColum.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            tbLine3TColum.BorderStyle = BorderStyle.FixedSingle;
            tbLine3TColum.Enabled = false;
            tbLine3TColum.ForeColor = Color.DimGray;
            tbLine3TColum.Location = new Point(492, 75);
            tbLine3TColum.Name = "tbLine3TColum";
            tbLine3TColum.Size = new Size(25, 23);
            tbLine3TColum.TabIndex = 27;
            tbLine3TColum.Text = "0";
            tbLine3TColum.MouseDown += tbLine3TColum_MouseDown;
            // 
            // tbLine2TColum
            // 
            tbLine2TColum.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            tbLine2TColum.BorderStyle = BorderStyle.FixedSingle;
            tbLine2TColum.Enabled = false;
            tbLine2TColum.ForeColor = Color.DimGray;
            tbLine2TColum.Location = new Point(492, 51);
            tbLine2TColum.Name = "tbLine2TColum";
            tbLine2TColum.Size = new Size(25, 23);
            tbLine2TColum.TabIndex = 26;
            tbLine2TColum.Text = "0";
            tbLine2TColum.MouseDown += tbLine2TColum_MouseDown;
            // 
            // tbLine1TColum
            // 
            tbLine1TColum.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            tbLine1TColum.BorderStyle = BorderStyle.FixedSingle;
            tbLine1TColum.ForeColor = Color.DimGray;
            tbLine1TColum.Location = new Point(492, 27);
            tbLine1TColum.Name = "tbLine1TColum";
            tbLine1TColum.Size = new Size(25, 23);
            tbLine1TColum.TabIndex = 25;
            tbLine1TColum.Text = "0";
            tbLine1TColum.MouseDown += tbLine1TColum_MouseDown;
            // 
            // label1
            // 
            label1.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            label1.AutoSize = true;
            label1.Font = new Font("Segoe UI Variable Display", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label1.ForeColor = Color.DimGray;
            label1.Location = new Point(459, 10);
            label1.Name = "label1";
            label1.Size = new Size(210, 15);
            label1.TabIndex = 57;
            label1.Text = "Plot  Time  Xaxis  Yaxis   Y2  Color  Legend";
            // 
            // chkPlotLine1
            // 
            chkPlotLine1.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            chkPlotLine1.AutoSize = true;
            chkPlotLine1.CheckAlign = ContentAlignment.MiddleRight;
            chkPlotLine1.Checked = true;
            chkPlotLine1.CheckState = CheckState.Checked;
            chkPlotLine1.Enabled = false;
            chkPlotLine1.ForeColor = Color.DimGray;
            chkPlotLine1.Location = new Point(449, 30);
            chkPlotLine1.Margin = new Padding(3, 2, 3, 2);
            chkPlotLine1.Name = "chkPlotLine1";
            chkPlotLine1.Size = new Size(41, 19);
            chkPlotLine1.TabIndex = 61;
            chkPlotLine1.Text = "L1:";
            chkPlotLine1.UseVisualStyleBackColor = true;
            // 
            // chkPlotLine2
            // 
            chkPlotLine2.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            chkPlotLine2.AutoSize = true;
            chkPlotLine2.CheckAlign = ContentAlignment.MiddleRight;
            chkPlotLine2.ForeColor = Color.DimGray;
            chkPlotLine2.Location = new Point(449, 53);
            chkPlotLine2.Margin = new Padding(3, 2, 3, 2);
            chkPlotLine2.Name = "chkPlotLine2";
            chkPlotLine2.Size = new Size(41, 19);
            chkPlotLine2.TabIndex = 62;
            chkPlotLine2.Text = "L2:";
            chkPlotLine2.UseVisualStyleBackColor = true;
            chkPlotLine2.CheckedChanged += chkPlotLine2_CheckedChanged;
            // 
            // chkPlotLine3
            // 
            chkPlotLine3.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            chkPlotLine3.AutoSize = true;
            chkPlotLine3.CheckAlign = ContentAlignment.MiddleRight;
            chkPlotLine3.ForeColor = Color.DimGray;
            chkPlotLine3.Location = new Point(449, 77);
            chkPlotLine3.Margin = new Padding(3, 2, 3, 2);
            chkPlotLine3.Name = "chkPlotLine3";
            chkPlotLine3.Size = new Size(41, 19);
            chkPlotLine3.TabIndex = 63;
            chkPlotLine3.Text = "L3:";
            chkPlotLine3.UseVisualStyleBackColor = true;
            chkPlotLine3.CheckedChanged += chkPlotLine3_CheckedChanged;
            // 
            // lblSkipRow
            // 
            lblSkipRow.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            lblSkipRow.AutoSize = true;
            lblSkipRow.Font = new Font("Segoe UI Variable Display", 8.25F);
            lblSkipRow.ForeColor = Color.DimGray;
            lblSkipRow.Location = new Point(464, 152);
            lblSkipRow.Name = "lblSkipRow";
            lblSkipRow.Size = new Size(55, 15);
            lblSkipRow.TabIndex = 65;
            lblSkipRow.Text = "Skip Row :";
            // 
            // tbSkipRow
            // 
            tbSkipRow.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            tbSkipRow.BorderStyle = BorderStyle.FixedSingle;
            tbSkipRow.ForeColor = Color.DimGray;
            tbSkipRow.Location = new Point(522, 150);
            tbSkipRow.Name = "tbSkipRow";
            tbSkipRow.Size = new Size(53, 23);
            tbSkipRow.TabIndex = 64;
            tbSkipRow.Text = "1";
            // 
            // btnSave
            // 
            btnSave.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnSave.ForeColor = Color.DimGray;
            btnSave.Location = new Point(453, 296);
            btnSave.Name = "btnSave";
            btnSave.Size = new Size(94, 22);
            btnSave.TabIndex = 66;
            btnSave.Text = "Save as FCS";
            btnSave.UseVisualStyleBackColor = true;
            btnSave.Click += btnSave_Click;
            // 
            // tbLegend1
            // 
            tbLegend1.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            tbLegend1.BorderStyle = BorderStyle.FixedSingle;
            tbLegend1.ForeColor = Color.DimGray;
            tbLegend1.Location = new Point(629, 27);
            tbLegend1.Name = "tbLegend1";
            tbLegend1.Size = new Size(85, 23);
            tbLegend1.TabIndex = 67;
            tbLegend1.Text = "Line 1";
            tbLegend1.Leave += tbLegend1_Leave;
            tbLegend1.MouseDown += tbLegend1_MouseDown;
            // 
            // tbLegend2
            // 
            tbLegend2.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            tbLegend2.BorderStyle = BorderStyle.FixedSingle;
            tbLegend2.ForeColor = Color.DimGray;
            tbLegend2.Location = new Point(629, 51);
            tbLegend2.Name = "tbLegend2";
            tbLegend2.Size = new Size(85, 23);
            tbLegend2.TabIndex = 68;
            tbLegend2.Text = "Line 2";
            tbLegend2.Leave += tbLegend2_Leave;
            tbLegend2.MouseDown += tbLegend2_MouseDown;
            // 
            // tbLegend3
            // 
            tbLegend3.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            tbLegend3.BorderStyle = BorderStyle.FixedSingle;
            tbLegend3.ForeColor = Color.DimGray;
            tbLegend3.Location = new Point(629, 75);
            tbLegend3.Name = "tbLegend3";
            tbLegend3.Size = new Size(85, 23);
            tbLegend3.TabIndex = 69;
            tbLegend3.Text = "Line 3";
            tbLegend3.Leave += tbLegend3_Leave;
            tbLegend3.MouseDown += tbLegend3_MouseDown;
            // 
            // tbLegend5
            // 
            tbLegend5.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            tbLegend5.BorderStyle = BorderStyle.FixedSingle;
            tbLegend5.ForeColor = Color.DimGray;
            tbLegend5.Location = new Point(629, 123);
            tbLegend5.Name = "tbLegend5";
            tbLegend5.Size = new Size(85, 23);
            tbLegend5.TabIndex = 81;
            tbLegend5.Text = "Line 5";
            tbLegend5.Leave += tbLegend5_Leave;
            tbLegend5.MouseDown += tbLegend5_MouseDown;
            // 
            // tbLegend4
            // 
            tbLegend4.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            tbLegend4.BorderStyle = BorderStyle.FixedSingle;
            tbLegend4.ForeColor = Color.DimGray;
            tbLegend4.Location = new Point(629, 99);
            tbLegend4.Name = "tbLegend4";
            tbLegend4.Size = new Size(85, 23);
            tbLegend4.TabIndex = 80;
            tbLegend4.Text = "Line 4";
            tbLegend4.Leave += tbLegend4_Leave;
            tbLegend4.MouseDown += tbLegend4_MouseDown;
            // 
            // chkPlotLine5
            // 
            chkPlotLine5.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            chkPlotLine5.AutoSize = true;
            chkPlotLine5.CheckAlign = ContentAlignment.MiddleRight;
            chkPlotLine5.ForeColor = Color.DimGray;
            chkPlotLine5.Location = new Point(449, 124);
            chkPlotLine5.Margin = new Padding(3, 2, 3, 2);
            chkPlotLine5.Name = "chkPlotLine5";
            chkPlotLine5.Size = new Size(41, 19);
            chkPlotLine5.TabIndex = 79;
            chkPlotLine5.Text = "L5:";
            chkPlotLine5.UseVisualStyleBackColor = true;
            chkPlotLine5.CheckedChanged += chkPlotLine5_CheckedChanged;
            // 
            // chkPlotLine4
            // 
            chkPlotLine4.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            chkPlotLine4.AutoSize = true;
            chkPlotLine4.CheckAlign = ContentAlignment.MiddleRight;
            chkPlotLine4.ForeColor = Color.DimGray;
            chkPlotLine4.Location = new Point(449, 101);
            chkPlotLine4.Margin = new Padding(3, 2, 3, 2);
            chkPlotLine4.Name = "chkPlotLine4";
            chkPlotLine4.Size = new Size(41, 19);
            chkPlotLine4.TabIndex = 78;
            chkPlotLine4.Text = "L4:";
            chkPlotLine4.UseVisualStyleBackColor = true;
            chkPlotLine4.CheckedChanged += chkPlotLine4_CheckedChanged;
            // 
            // tbLine5TColum
            // 
            tbLine5TColum.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            tbLine5TColum.BorderStyle = BorderStyle.FixedSingle;
            tbLine5TColum.Enabled = false;
            tbLine5TColum.ForeColor = Color.DimGray;
            tbLine5TColum.Location = new Point(492, 123);
            tbLine5TColum.Name = "tbLine5TColum";
            tbLine5TColum.Size = new Size(25, 23);
            tbLine5TColum.TabIndex = 75;
            tbLine5TColum.Text = "0";
            tbLine5TColum.MouseDown += tbLine5TColum_MouseDown;
            // 
            // tbLine4TColum
            // 
            tbLine4TColum.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            tbLine4TColum.BorderStyle = BorderStyle.FixedSingle;
            tbLine4TColum.Enabled = false;
            tbLine4TColum.ForeColor = Color.DimGray;
            tbLine4TColum.Location = new Point(492, 99);
            tbLine4TColum.Name = "tbLine4TColum";
            tbLine4TColum.Size = new Size(25, 23);
            tbLine4TColum.TabIndex = 74;
            tbLine4TColum.Text = "0";
            tbLine4TColum.MouseDown += tbLine4TColum_MouseDown;
            // 
            // pb5thLineColor
            // 
            pb5thLineColor.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            pb5thLineColor.BackColor = Color.Yellow;
            pb5thLineColor.BorderStyle = BorderStyle.FixedSingle;
            pb5thLineColor.Location = new Point(603, 124);
            pb5thLineColor.Margin = new Padding(4, 4, 4, 4);
            pb5thLineColor.Name = "pb5thLineColor";
            pb5thLineColor.Size = new Size(19, 19);
            pb5thLineColor.TabIndex = 77;
            pb5thLineColor.TabStop = false;
            pb5thLineColor.Click += pb5thLineColor_Click;
            // 
            // pb4thLineColor
            // 
            pb4thLineColor.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            pb4thLineColor.BackColor = Color.Green;
            pb4thLineColor.BorderStyle = BorderStyle.FixedSingle;
            pb4thLineColor.Location = new Point(603, 100);
            pb4thLineColor.Margin = new Padding(4, 4, 4, 4);
            pb4thLineColor.Name = "pb4thLineColor";
            pb4thLineColor.Size = new Size(19, 19);
            pb4thLineColor.TabIndex = 76;
            pb4thLineColor.TabStop = false;
            pb4thLineColor.Click += pb4thLineColor_Click;
            // 
            // tbLine5YColum
            // 
            tbLine5YColum.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            tbLine5YColum.BorderStyle = BorderStyle.FixedSingle;
            tbLine5YColum.Enabled = false;
            tbLine5YColum.ForeColor = Color.DimGray;
            tbLine5YColum.Location = new Point(550, 123);
            tbLine5YColum.Name = "tbLine5YColum";
            tbLine5YColum.Size = new Size(25, 23);
            tbLine5YColum.TabIndex = 73;
            tbLine5YColum.Text = "5";
            tbLine5YColum.MouseDown += tbLine5YColum_MouseDown;
            // 
            // tbLine4YColum
            // 
            tbLine4YColum.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            tbLine4YColum.BorderStyle = BorderStyle.FixedSingle;
            tbLine4YColum.Enabled = false;
            tbLine4YColum.ForeColor = Color.DimGray;
            tbLine4YColum.Location = new Point(550, 99);
            tbLine4YColum.Name = "tbLine4YColum";
            tbLine4YColum.Size = new Size(25, 23);
            tbLine4YColum.TabIndex = 72;
            tbLine4YColum.Text = "4";
            tbLine4YColum.MouseDown += tbLine4XColum_MouseDown;
            // 
            // tbLine5XColum
            // 
            tbLine5XColum.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            tbLine5XColum.BorderStyle = BorderStyle.FixedSingle;
            tbLine5XColum.Enabled = false;
            tbLine5XColum.ForeColor = Color.DimGray;
            tbLine5XColum.Location = new Point(522, 123);
            tbLine5XColum.Name = "tbLine5XColum";
            tbLine5XColum.Size = new Size(23, 23);
            tbLine5XColum.TabIndex = 71;
            tbLine5XColum.Text = "0";
            tbLine5XColum.MouseDown += tbLine5XColum_MouseDown;
            // 
            // tbLine4XColum
            // 
            tbLine4XColum.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            tbLine4XColum.BorderStyle = BorderStyle.FixedSingle;
            tbLine4XColum.Enabled = false;
            tbLine4XColum.ForeColor = Color.DimGray;
            tbLine4XColum.Location = new Point(522, 99);
            tbLine4XColum.Name = "tbLine4XColum";
            tbLine4XColum.Size = new Size(23, 23);
            tbLine4XColum.TabIndex = 70;
            tbLine4XColum.Text = "0";
            tbLine4XColum.MouseDown += tbLine4XColum_MouseDown;
            // 
            // btnSelectPattern
            // 
            btnSelectPattern.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnSelectPattern.Font = new Font("Yu Gothic UI", 6F, FontStyle.Regular, GraphicsUnit.Point, 128);
            btnSelectPattern.Location = new Point(678, 5);
            btnSelectPattern.Name = "btnSelectPattern";
            btnSelectPattern.Size = new Size(35, 22);
            btnSelectPattern.TabIndex = 82;
            btnSelectPattern.Text = "<<";
            btnSelectPattern.UseVisualStyleBackColor = true;
            btnSelectPattern.Click += btnSelectPattern_Click;
            // 
            // tbYtics2
            // 
            tbYtics2.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            tbYtics2.BorderStyle = BorderStyle.FixedSingle;
            tbYtics2.ForeColor = Color.DimGray;
            tbYtics2.Location = new Point(684, 212);
            tbYtics2.Name = "tbYtics2";
            tbYtics2.Size = new Size(22, 23);
            tbYtics2.TabIndex = 85;
            tbYtics2.Text = "5";
            // 
            // tbYmin2
            // 
            tbYmin2.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            tbYmin2.BorderStyle = BorderStyle.FixedSingle;
            tbYmin2.ForeColor = Color.DimGray;
            tbYmin2.Location = new Point(683, 239);
            tbYmin2.Name = "tbYmin2";
            tbYmin2.Size = new Size(32, 23);
            tbYmin2.TabIndex = 84;
            tbYmin2.Text = "0";
            // 
            // tbYmax2
            // 
            tbYmax2.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            tbYmax2.BorderStyle = BorderStyle.FixedSingle;
            tbYmax2.ForeColor = Color.DimGray;
            tbYmax2.Location = new Point(683, 184);
            tbYmax2.Name = "tbYmax2";
            tbYmax2.Size = new Size(32, 23);
            tbYmax2.TabIndex = 83;
            tbYmax2.Text = "100";
            // 
            // chkY2_1
            // 
            chkY2_1.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            chkY2_1.AutoSize = true;
            chkY2_1.ForeColor = Color.DimGray;
            chkY2_1.Location = new Point(582, 32);
            chkY2_1.Name = "chkY2_1";
            chkY2_1.Size = new Size(15, 14);
            chkY2_1.TabIndex = 86;
            chkY2_1.UseVisualStyleBackColor = true;
            // 
            // chkY2_2
            // 
            chkY2_2.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            chkY2_2.AutoSize = true;
            chkY2_2.ForeColor = Color.DimGray;
            chkY2_2.Location = new Point(582, 56);
            chkY2_2.Name = "chkY2_2";
            chkY2_2.Size = new Size(15, 14);
            chkY2_2.TabIndex = 87;
            chkY2_2.UseVisualStyleBackColor = true;
            // 
            // chkY2_3
            // 
            chkY2_3.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            chkY2_3.AutoSize = true;
            chkY2_3.ForeColor = Color.DimGray;
            chkY2_3.Location = new Point(582, 80);
            chkY2_3.Name = "chkY2_3";
            chkY2_3.Size = new Size(15, 14);
            chkY2_3.TabIndex = 88;
            chkY2_3.UseVisualStyleBackColor = true;
            // 
            // chkY2_4
            // 
            chkY2_4.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            chkY2_4.AutoSize = true;
            chkY2_4.ForeColor = Color.DimGray;
            chkY2_4.Location = new Point(582, 104);
            chkY2_4.Name = "chkY2_4";
            chkY2_4.Size = new Size(15, 14);
            chkY2_4.TabIndex = 89;
            chkY2_4.UseVisualStyleBackColor = true;
            // 
            // chkY2_5
            // 
            chkY2_5.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            chkY2_5.AutoSize = true;
            chkY2_5.ForeColor = Color.DimGray;
            chkY2_5.Location = new Point(582, 127);
            chkY2_5.Name = "chkY2_5";
            chkY2_5.Size = new Size(15, 14);
            chkY2_5.TabIndex = 90;
            chkY2_5.UseVisualStyleBackColor = true;
            // 
            // WaveSetting
            // 
            AllowDrop = true;
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSize = true;
            BackColor = Color.WhiteSmoke;
            ClientSize = new Size(727, 327);
            ControlBox = false;
            Controls.Add(chkY2_5);
            Controls.Add(chkY2_4);
            Controls.Add(chkY2_3);
            Controls.Add(chkY2_2);
            Controls.Add(chkY2_1);
            Controls.Add(tbYtics2);
            Controls.Add(tbYmin2);
            Controls.Add(tbYmax2);
            Controls.Add(btnSelectPattern);
            Controls.Add(tbLegend5);
            Controls.Add(tbLegend4);
            Controls.Add(chkPlotLine5);
            Controls.Add(chkPlotLine4);
            Controls.Add(tbLine5TColum);
            Controls.Add(tbLine4TColum);
            Controls.Add(pb5thLineColor);
            Controls.Add(pb4thLineColor);
            Controls.Add(tbLine5YColum);
            Controls.Add(tbLine4YColum);
            Controls.Add(tbLine5XColum);
            Controls.Add(tbLine4XColum);
            Controls.Add(tbLegend3);
            Controls.Add(tbLegend2);
            Controls.Add(tbLegend1);
            Controls.Add(btnSave);
            Controls.Add(lblSkipRow);
            Controls.Add(tbSkipRow);
            Controls.Add(chkPlotLine3);
            Controls.Add(chkPlotLine2);
            Controls.Add(chkPlotLine1);
            Controls.Add(label1);
            Controls.Add(tbLine3TColum);
            Controls.Add(tbLine2TColum);
            Controls.Add(tbLine1TColum);
            Controls.Add(label9);
            Controls.Add(pb3rdLineColor);
            Controls.Add(pb2ndLineColor);
            Controls.Add(tbLine3YColum);
            Controls.Add(tbLine2YColum);
            Controls.Add(pb1stLineColor);
            Controls.Add(tbLine1YColum);
            Controls.Add(tbLine3XColum);
            Controls.Add(tbLine2XColum);
            Controls.Add(tbLine1XColum);
            Controls.Add(tbTimeUnit);
            Controls.Add(btnFile);
            Controls.Add(tbFilePath);
            Controls.Add(dgCSV);
            Controls.Add(tbYtics);
            Controls.Add(tbXtics);
            Controls.Add(btnCancel);
            Controls.Add(btnSet);
            Controls.Add(tbXmin);
            Controls.Add(tbXmax);
            Controls.Add(tbYmin);
            Controls.Add(tbYmax);
            Controls.Add(pbGraphPaper);
            ForeColor = Color.DimGray;
            KeyPreview = true;
            MaximizeBox = false;
            Name = "WaveSetting";
            Text = "Setting";
            TopMost = true;
            DragDrop += WaveSetting_DragDrop;
            DragEnter += WaveSetting_DragEnter;
            KeyDown += WaveSetting_KeyDown;
            MouseDown += WaveSetting_MouseDown;
            pbGraphPaper.ResumeLayout(false);
            pbGraphPaper.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)pbTickColor).EndInit();
            ((System.ComponentModel.ISupportInitialize)pbBackgColor).EndInit();
            ((System.ComponentModel.ISupportInitialize)pb3rdLineColor).EndInit();
            ((System.ComponentModel.ISupportInitialize)pb2ndLineColor).EndInit();
            ((System.ComponentModel.ISupportInitialize)pb1stLineColor).EndInit();
            ((System.ComponentModel.ISupportInitialize)dgCSV).EndInit();
            ((System.ComponentModel.ISupportInitialize)pb5thLineColor).EndInit();
            ((System.ComponentModel.ISupportInitialize)pb4thLineColor).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
