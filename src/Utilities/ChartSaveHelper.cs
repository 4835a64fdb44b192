/*
 * Writes a chart's axis ranges, colors, legends, data column indexes and Y2-axis flags as one
 * "Key,value" line per setting. SaveChart writes into a caller-supplied TextWriter if one is
 * given. Otherwise it calls OpenChartFile, which shows a save dialog and opens the chosen file.
 * The lines always come out in the same fixed order.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using avitest04;
using static avitest04.FrmController;

namespace avitest04.Utilities
{
    public static class ChartSaveHelper
    {
        /// <summary>
        /// 指定されたパラメータでチャート設定をファイルに保存する。
        /// </summary>
        public static void SaveChart(
            IWin32Window owner,
            string csvFilePath,
            float xMinValue,
            float xMaxValue,
            int xTics,
            float yMinValue,
            float yMaxValue,
            int yTics,
            float yMinValue2,
            float yMaxValue2,
            int yTics2,
            Color[] lineColors,
            string legend1,
            string legend2,
            string legend3,
            string legend4,
            string legend5,
            Color backgColor,
            Color tickColor,
            int skipRow,
            bool plotLine2,
            bool plotLine3,
            bool plotLine4,
            bool plotLine5,
            int line1TColum,
            int line2TColum,
            int line3TColum,
            int line4TColum,
            int line5TColum,
            int line1XColum,
            int line2XColum,
            int line3XColum,
            int line4XColum,
            int line5XColum,
            int line1YColum,
            int line2YColum,
            int line3YColum,
            int line4YColum,
            int line5YColum,
            bool y2ax1,
            bool y2ax2,
            bool y2ax3,
            bool y2ax4,
            bool y2ax5,
            string timeUnit,
            TextWriter? target = null
            )
        {
            // With a target the lines go there and no dialog is shown.
            using var writer = target ?? OpenChartFile(owner);
            // Null only when the dialog was cancelled; then nothing is written and no file is
            // created. The using above disposes whichever writer was obtained, so a
            // caller-supplied target is also closed when this method returns.
            if (writer == null)
                return;

            // Each value is appended with its default ToString: numbers as text, bools as "True"
            // or "False", and strings unchanged, so any comma inside a legend stays inside the
            // value text.
            writer.WriteLine("CsvPath," + csvFilePath);
            writer.WriteLine("XMinValue," + xMinValue);
            writer.WriteLine("XMaxValue," + xMaxValue);
            writer.WriteLine("XTics," + xTics);
            writer.WriteLine("YMinValue," + yMinValue);
            writer.WriteLine("YMaxValue," + yMaxValue);
            writer.WriteLine("YTics," + yTics);
            writer.WriteLine("YMinValue2," + yMinValue2);
            writer.WriteLine("YMaxValue2," + yMaxValue2);
            writer.WriteLine("YTics2," + yTics2);
            // lineColors needs at least five entries; a shorter array throws
            // IndexOutOfRangeException after the earlier lines are already written. Colors are
            // stored as signed ARGB integers, e.g. opaque white 0xFFFFFFFF is written as -1.
            writer.WriteLine("LineColor1," + lineColors[0].ToArgb());
            writer.WriteLine("LineColor2," + lineColors[1].ToArgb());
            writer.WriteLine("LineColor3," + lineColors[2].ToArgb());
            writer.WriteLine("LineColor4," + lineColors[3].ToArgb());
            writer.WriteLine("LineColor5," + lineColors[4].ToArgb());
            writer.WriteLine("Legend1," + legend1);
            writer.WriteLine("Legend2," + legend2);
            writer.WriteLine("Legend3," + legend3);
            writer.WriteLine("Legend4," + legend4);
            writer.WriteLine("Legend5," + legend5);
            writer.WriteLine("BackgColor," + backgColor.ToArgb());
            writer.WriteLine("TickColor," + tickColor.ToArgb());
            writer.WriteLine("SkipRow," + skipRow);
            writer.WriteLine("PlotLine2," + plotLine2);
            writer.WriteLine("PlotLine3," + plotLine3);
            writer.WriteLine("PlotLine4," + plotLine4);
            writer.WriteLine("PlotLine5," + plotLine5);
            writer.WriteLine("Line1TColum," + line1TColum);
            writer.WriteLine("Line2TColum," + line2TColum);
            writer.WriteLine("Line3TColum," + line3TColum);
            writer.WriteLine("Line4TColum," + line4TColum);
            writer.WriteLine("Line5TColum," + line5TColum);
            writer.WriteLine("Line1XColum," + line1XColum);
            writer.WriteLine("Line2XColum," + line2XColum);
            writer.WriteLine("Line3XColum," + line3XColum);
            writer.WriteLine("Line4XColum," + line4XColum);
            writer.WriteLine("Line5XColum," + line5XColum);
            writer.WriteLine("Line1YColum," + line1YColum);
            writer.WriteLine("Line2YColum," + line2YColum);
            writer.WriteLine("Line3YColum," + line3YColum);
            writer.WriteLine("Line4YColum," + line4YColum);
            writer.WriteLine("Line5YColum," + line5YColum);
            writer.WriteLine("UseY2_1," + y2ax1);
            writer.WriteLine("UseY2_2," + y2ax2);
            writer.WriteLine("UseY2_3," + y2ax3);
            writer.WriteLine("UseY2_4," + y2ax4);
            writer.WriteLine("UseY2_5," + y2ax5);
            writer.WriteLine("TimeUnit," + timeUnit);
        }

        /// <summary>
        /// Shows a modal save dialog over owner and, on OK, opens the chosen path with a new
        /// StreamWriter, which creates the file or overwrites an existing one; the caller owns and
        /// disposes the returned writer. Returns null on Cancel.
        /// </summary>
        private static StreamWriter? OpenChartFile(IWin32Window owner)
        {
            using var saveFileDialog = new SaveFileDialog();
            saveFileDialog.FileName = "New File Name.fcs";
            // Starts in FrmController.TmpWorkFolder when that is not the empty string, otherwise
            // in the user's Documents folder.
            saveFileDialog.InitialDirectory = (FrmController.TmpWorkFolder != "") ?
                FrmController.TmpWorkFolder :
                Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            saveFileDialog.Filter = "FCS File(*.fcs)|*.fcs|All Files(*.*)|*.*";
            saveFileDialog.FilterIndex = 1;
            saveFileDialog.Title = "Select Save File";
            // Puts the process's current directory back after the dialog closes, so browsing here
            // does not change how relative paths resolve elsewhere.
            saveFileDialog.RestoreDirectory = true;

            if (saveFileDialog.ShowDialog(owner) != DialogResult.OK)
                return null;

            return new StreamWriter(saveFileDialog.FileName);
        }
    }
}
