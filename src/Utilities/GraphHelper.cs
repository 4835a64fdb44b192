/*
 * Helpers for plotting CSV data and filling a DataGridView. CalculateOptimalTics rounds an axis
 * range to tidy bounds. ReadCsvData turns a CSV file into float rows, which GetMinMax scans per
 * column. FillCsv2DataGridView shows up to 1024 raw CSV lines, and FillChn2DataGridView builds a
 * Time-plus-channels grid from a set of channel files, saves it as a .csv beside the source and
 * returns a row offset. The methods share no state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace avitest04.Utilities
{
    public static class GraphHelper
    {
        /// <summary>
        /// Calculates optimal tic positions with approximately 5-10 divisions.
        /// </summary>
        public static (float min, float max, int tics) CalculateOptimalTics(float min, float max)
        {
            // Every pass uses this original range, while the bounds are rounded from min and max
            // as last updated.
            float range = max - min;
            int[] candidates = new int[] { 1, 2, 5, 10 };
            // Starting from 5 and the input bounds means a candidate only wins with 6 to 10 tics,
            // which is strictly closer to 8; otherwise the input bounds come back unrounded with 5
            // tics.
            int bestTics = 5;
            for (int target = 5; target <= 10; target++)
            {
                float step = range / target;
                // Adjust step to the nearest candidate order.
                float power = (float)Math.Pow(10, Math.Floor(Math.Log10(step)));
                float bestStep = candidates.Select(d => d * power)
                                           .OrderBy(d => Math.Abs(d - step))
                                           .First();
                float newMin = (float)Math.Floor(min / bestStep) * bestStep;
                float newMax = (float)Math.Ceiling(max / bestStep) * bestStep;
                // Rounded, so floating error in the division does not lose a tic.
                int ticks = (int)Math.Round((newMax - newMin) / bestStep);

                // The strict comparison keeps the earliest target on a tie. For min 0 and max 37,
                // target 5 gives step 7.4, nearest candidate 5, bounds 0 and 40 and 8 tics, which
                // no later target can beat, so the result is (0, 40, 8).
                if (Math.Abs(ticks - 8) < Math.Abs(bestTics - 8))
                {
                    bestTics = ticks;
                    min = newMin;
                    max = newMax;
                }
            }
            return (min, max, bestTics);
        }

        /// <summary>
        /// Reads CSV data from file.
        /// </summary>
        public static List<float[]> ReadCsvData(string filePath, int skipRows)
        {
            // Read all lines, and remove the first line if it is empty.
            var lines = File.ReadAllLines(filePath).ToList();
            // Only one blank line is dropped at each end, and the leading one is dropped before
            // skipRows applies; skipRows beyond the line count yields an empty list. Fields parse
            // in the current culture, rows may differ in length, and e.g. "1.5,abc,3" becomes
            // {1.5, 0, 3}.
            if (lines.Count > 0 && string.IsNullOrWhiteSpace(lines[0]))
                lines = lines.Skip(1).ToList();

            // Skip the specified number of rows.
            lines = lines.Skip(skipRows).ToList();

            // Remove the last line if it is empty.
            if (lines.Count > 0 && string.IsNullOrWhiteSpace(lines[lines.Count - 1]))
                lines.RemoveAt(lines.Count - 1);

            // Convert each line to a float[] array (non-convertible values are treated as zero).
            return lines.Select(line =>
                line.Split(',').Select(v => float.TryParse(v, out float num) ? num : 0).ToArray()
            ).ToList();
        }


        /// <summary>
        /// Retrieves the minimum and maximum values for a specified column.
        /// </summary>
        public static (float min, float max) GetMinMax(List<float[]> data, int columnIndex)
        {
            // Min and Max throw InvalidOperationException on an empty list, and any row shorter
            // than columnIndex + 1 throws IndexOutOfRangeException.
            float min = data.Min(d => d[columnIndex]);
            float max = data.Max(d => d[columnIndex]);
            return (min, max);
        }


        public static void FillCsv2DataGridView(DataGridView dgCSV,string filePath)
        {
            // A missing file leaves the grid's current contents untouched; otherwise the grid is
            // cleared before loading.
            if (!File.Exists(filePath))
            {
                MessageBox.Show("File not exist.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            dgCSV.Rows.Clear();
            dgCSV.Columns.Clear();

            //CSVファイルを文字列配列として読み込む
            string[] records = File.ReadAllLines(filePath);

            //始めのレコードが空なら削除
            if (records.Length > 0)
                if (string.IsNullOrWhiteSpace(records[0]))
                    records = records.Skip(1).ToArray();

            // The column count comes from the first kept line alone, and that line is also shown
            // as the first grid row. Columns are named "0", "1" and so on, and sorting is off so
            // rows keep file order.
            if (records.Length > 0)
            {
                //列数を取得
                dgCSV.ColumnCount = records[0].Split(',').Length;
                //始め列をIndex(０始まりの数値文字列）にしておく
                for (int c = 0; c < dgCSV.ColumnCount; c++)
                {
                    dgCSV.Columns[c].Name = string.Concat(c);
                    dgCSV.Columns[c].SortMode = DataGridViewColumnSortMode.NotSortable;
                }
                //行数を1024行までに制限
                for (int h = 0; h < Math.Min(records.Length, 1024); h++)
                {
                    //配列から列データを取得
                    string[] items = records[h].Split(',');
                    //１行データをdgCSVに転送
                    dgCSV.Rows.Add(items);

                }

                //全てのカラムのデフォルトセルスタイル
                foreach (DataGridViewColumn column in dgCSV.Columns)
                {
                    column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                    column.DefaultCellStyle.Format = "N2";
                }
            }
        }

        /// <summary>
        /// Reads the channel count from the header file, then sibling files base.001, base.002 and
        /// so on, and builds a grid with a Time column plus one column per found channel. Row 0
        /// holds the names. The grid is then saved as a .csv beside the header file. Returns the
        /// grid row of the time-zero sample, or 0 if no count is found, the interval or sample
        /// count is zero, or overwriting is declined.
        /// </summary>
        public static int FillChn2DataGridView(DataGridView dgCSV,string chnfilePath)
        {
            int num_channels = 0;
            double interval = 0.0;
            double firstTime = 0.0;
            int maxSamples = 0;
            int calculatedTimeline = 0; // Calculated timeline range
            // Interval, first-sample time and sample count are read only from the first channel
            // file that exists; later files contribute just a name and values.
            bool firstChannelParsed = false;

            List<string> channelNames = new List<string>();
            List<List<float>> channelData = new List<List<float>>();

            using (var form = new frmMyMessageBox())
            {
                form.Show();
                form.TopMost = true;

                dgCSV.Rows.Clear();
                dgCSV.Columns.Clear();

                string[] lines = File.ReadAllLines(chnfilePath);
                foreach (string line in lines)
                {
                    if (!string.IsNullOrWhiteSpace(line) && line.ToLower().StartsWith("number of channels"))
                    {
                        int colonIndex = line.IndexOf(':');
                        if (colonIndex >= 0)
                        {
                            if (int.TryParse(line.Substring(colonIndex + 1).Trim(), out int parsedChannels))
                            {
                                num_channels = parsedChannels;
                                break;
                            }
                        }
                    }
                }
                // No parsable count line gives 0 here, after the grid has already been cleared.
                if (num_channels == 0)
                    return 0;


                string baseName = Path.GetFileNameWithoutExtension(chnfilePath);
                string folder = Path.GetDirectoryName(chnfilePath) ?? "";

                form.label1.Text = "Converting DiaDem files. This may take some time.";
                // Lets the status window paint its new text before the long, blocking file reads
                // start.
                Application.DoEvents();

                for (int i = 1; i <= num_channels; i++)
                {
                    // Channel 7 of "run.dat" is "run.007" in the same folder. A missing file is
                    // skipped, so later channels shift one column left.
                    string ext = i.ToString("D3");
                    string channelFile = Path.Combine(folder, baseName + "." + ext);
                    if (File.Exists(channelFile))
                    {
                        string[] chLines = File.ReadAllLines(channelFile);
                        string channelName = $"CH{i}";
                        List<float> dataList = new List<float>();
                        foreach (var chLine in chLines)
                        {
                            if (!string.IsNullOrWhiteSpace(chLine))
                            {
                                string trimmedLine = chLine.Trim();
                                if (!firstChannelParsed)
                                {
                                    if (trimmedLine.StartsWith("Sampling interval", StringComparison.OrdinalIgnoreCase))
                                    {
                                        int colonIndex = trimmedLine.IndexOf(':');
                                        if (colonIndex >= 0)
                                            double.TryParse(trimmedLine.Substring(colonIndex + 1).Trim(), out interval);
                                        // TryParse leaves 0 on failure, so a bad interval stays 0
                                        // after scaling and the method later returns 0.
                                        interval *= 1000;

                                    }
                                    else if (trimmedLine.StartsWith("Time of first sample", StringComparison.OrdinalIgnoreCase))
                                    {
                                        int colonIndex = trimmedLine.IndexOf(':');
                                        if (colonIndex >= 0)
                                            double.TryParse(trimmedLine.Substring(colonIndex + 1).Trim(), out firstTime);
                                        firstTime *= 1000;

                                    }
                                    else if (trimmedLine.StartsWith("Number of samples", StringComparison.OrdinalIgnoreCase))
                                    {
                                        int colonIndex = trimmedLine.IndexOf(':');
                                        if (colonIndex >= 0)
                                            int.TryParse(trimmedLine.Substring(colonIndex + 1).Trim(), out maxSamples);
                                        // A count that is unreadable or not positive becomes 1,
                                        // but a file without this line leaves the count 0, and the
                                        // method then returns 0.
                                        if (maxSamples <= 0)
                                            maxSamples = 1;
                                    }
                                }

                                if (trimmedLine.StartsWith("Name of the channel", StringComparison.OrdinalIgnoreCase))
                                {
                                    int colonIndex = trimmedLine.IndexOf(':');
                                    if (colonIndex >= 0)
                                        channelName = trimmedLine.Substring(colonIndex + 1).Trim();
                                }
                                else
                                {
                                    // Any other non-blank line that parses as a float becomes the
                                    // next sample, so header lines are not mistaken for data.
                                    if (float.TryParse(trimmedLine, out float val))
                                        dataList.Add(val);
                                }
                            }
                        }
                        channelNames.Add(channelName);
                        channelData.Add(dataList);
                        if (!firstChannelParsed)
                            firstChannelParsed = true;
                    }
                }
                // Calculate the timeline offset from the time of the first sample
                calculatedTimeline = (int)(-firstTime / interval) + 1;

                // The offset above is computed before this check and discarded here. Example: a
                // first time of -0.5 and an interval of 0.001 become -500 and 1, so the offset is
                // 500 + 1 = 501, because the names occupy row 0.
                if ((maxSamples == 0) || (interval == 0d))
                    return 0;

                // Create a list that stores the time axis
                List<double> timeValues = new List<double>();
                for (int i = 0; i < maxSamples; i++)
                {
                    timeValues.Add(firstTime + i * interval);
                }

                // Set the DataGridView columns: the first column is Time, and then each channel's data
                dgCSV.ColumnCount = channelNames.Count + 1;
                dgCSV.Columns[0].Name = "0";
                dgCSV.Columns[0].HeaderText = "0";
                dgCSV.Columns[0].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                for (int c = 0; c < channelNames.Count; c++)
                {
                    dgCSV.Columns[c + 1].Name = (c + 1).ToString();
                    dgCSV.Columns[c + 1].HeaderText = (c + 1).ToString();
                    dgCSV.Columns[c + 1].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                }
                // Add the first line as column names
                object[] header = new object[channelNames.Count + 1];
                header[0] = "Time";
                for (int c = 0; c < channelNames.Count; c++)
                {
                    header[c + 1] = channelNames[c];
                }
                dgCSV.Rows.Add(header);


                // Add a line
                for (int row = 0; row < maxSamples; row++)
                {
                    // Exactly maxSamples rows are built: shorter channels get empty cells, and
                    // values past maxSamples are dropped.
                    object[] rowData = new object[channelNames.Count + 1];
                    rowData[0] = (row < timeValues.Count) ? (object)timeValues[row] : null;
                    for (int c = 0; c < channelNames.Count; c++)
                    {
                        rowData[c + 1] = (row < channelData[c].Count) ? (object)channelData[c][row] : null;
                    }
                    dgCSV.Rows.Add(rowData);
                }

                // CSVファイルのパスを構築
                string csvPath = Path.ChangeExtension(chnfilePath, ".csv");
                // 既存ファイルがあれば上書き確認
                if (File.Exists(csvPath))
                {
                    var result = MessageBox.Show("CSV file already exists. Do you want to overwrite it?", "Overwrite Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    // Declining returns 0 even though the grid is already filled.
                    if (result == DialogResult.No)
                    {
                        return 0;
                    }
                }

                // DataGridViewのデータをCSV形式で保存
                try
                {
                    // Encoding.UTF8 writes a byte order mark first. Cells are written with
                    // ToString, and empty cells become empty fields.
                    using (StreamWriter writer = new StreamWriter(csvPath, false, System.Text.Encoding.UTF8))
                    {
                        foreach (DataGridViewRow row in dgCSV.Rows)
                        {
                            if (!row.IsNewRow)
                            {
                                string line = string.Join(",", row.Cells.Cast<DataGridViewCell>().Select(cell => cell.Value?.ToString() ?? ""));
                                writer.WriteLine(line);
                            }
                        }
                    }
                    form.label1.Text =  "CSV file saved as " + csvPath;
                    // Painted first, then the UI thread blocks for two seconds so the saved path
                    // stays readable.
                    form.label1.Refresh();
                    System.Threading.Thread.Sleep(2000);
                }
                catch (Exception ex)
                {
                    // The failure is only reported, and the method still returns
                    // calculatedTimeline.
                    MessageBox.Show("Error saving CSV file: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                return calculatedTimeline;
            } // using (var form = new frmMyMessageBox()) の終わり
        }
    }
}
