using System.Text;

namespace avitest04.Services;

/// <summary>
/// The .fwp wave project file: one section per visible chart, opened by a "Chart,n" line and
/// holding the chart's FCS keys followed by its window keys.
/// </summary>
public static class WaveProjectService
{
    private const string SectionKey = "Chart";

    public static void SaveWaveProject(FrmController controller, string filePath)
    {
        using (var sw = new StreamWriter(filePath, false, Encoding.UTF8))
        {
            foreach (WaveForm wf in controller.WaveForms.Where(w => w != null && !w.IsDisposed && w.Visible))
            {
                sw.WriteLine(SectionKey + "," + wf.wfindex);
                using (var chart = new StringWriter())
                {
                    wf.SaveChart(chart);
                    sw.Write(chart.ToString());
                }
                // Visible comes first: the first show sets the chart's default size, which the
                // window keys after it then replace.
                sw.WriteLine("Visible," + wf.Visible);
                sw.WriteLine("Top," + wf.Top);
                sw.WriteLine("Left," + wf.Left);
                sw.WriteLine("Width," + wf.Width);
                sw.WriteLine("Height," + wf.Height);
            }
        }
    }

    /// <summary>
    /// Fills the chart slots in order, at most four, and reads and draws each chart's CSV data.
    /// </summary>
    public static void LoadWaveProject(FrmController controller, string filePath)
    {
        var sections = new List<StringBuilder>();
        foreach (string line in File.ReadAllLines(filePath, Encoding.UTF8))
        {
            if (line.StartsWith(SectionKey + ","))
                sections.Add(new StringBuilder());
            else if (sections.Count > 0)
                sections[sections.Count - 1].AppendLine(line);
        }

        for (int n = 0; n < sections.Count && n < controller.WaveForms.Length; n++)
        {
            WaveForm wf = controller.WaveForms[n];
            wf.ClearChart();
            controller.ParseFCS(wf, new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(sections[n].ToString())), Encoding.UTF8));
            wf.usingFlag = true;
            wf.GetPlotData();
            wf.StoreFormLocation();
            wf.SetIndicator();
            wf.RefreshChart();
        }
    }
}
