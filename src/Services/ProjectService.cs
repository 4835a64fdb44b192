/*
 * Saves and restores a project as a tab-separated UTF-8 text file. The file holds one header line
 * of global playback settings, then one line per open movie window, and wave charts go in a
 * separate .fwp file beside it. SaveProject and ReindexTemporary write through SaveFVPFiles.
 * OpenProject and AppendProject read through ReadFVPFiles, which overwrites the static
 * FrmController settings and opens each listed movie in the next slot. The field order written by
 * SaveFVPFiles must match the indexes that ReadFVPFiles parses.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using OpenCvSharp.Extensions;

namespace avitest04.Services;

public static class ProjectService
{
    public static void SaveProject(FrmController controller, string path)
    {
        SaveFVPFiles(controller, path);

        // Only the first four wave slots are checked; the .fwp file is written when at least one
        // of them exists and is visible, otherwise no chart file is created or updated.
        bool hasWave = false;
        for (int n = 0; n < 4; n++)
        {
            WaveForm wf = controller.WaveForms[n];
            if (wf != null && wf.Visible)
            {
                hasWave = true;
                break;
            }
        }
        if (hasWave)
        {
            // The charts go beside the project, where OpenProject looks for them.
            SaveWaveProject(controller, Path.ChangeExtension(path, ".fwp"));
        }
    }

    public static void OpenProject(FrmController controller, string path)
    {
        ReadFVPFiles(controller, path);
        // expertMode has just been set from the header of the file being read, so the file itself
        // decides whether its chart file is loaded; a missing .fwp is skipped without a message.
        if (FrmController.expertMode)
        {
            string fwpPath = Path.ChangeExtension(path, ".fwp");
            if (File.Exists(fwpPath))
            {
                LoadWaveProject(controller, fwpPath);
            }
        }
    }

    /// <summary>
    /// Reads the same file as OpenProject but never loads charts; new movies take slots after those
    /// already open, while the header still replaces the global settings.
    /// </summary>
    public static void AppendProject(FrmController controller, string path)
    {
        ReadFVPFiles(controller, path);
    }

    public static void SaveFVPFiles(FrmController controller, string path)
    {
        // Times are stored divided by ten, and ReadFVPFiles multiplies by ten and truncates to
        // int; for example a stepTime of 50 is written as 5 and read back as 50.
        double t1 = 0.1 * FrmController.stepTime;
        double t2 = 0.1 * FrmController.ControllerTime;
        double t3 = 0.1 * FrmController.loopStartTime;
        double t4 = 0.1 * FrmController.loopEndTime;

        using (StreamWriter sw = new StreamWriter(path, false, Encoding.UTF8))
        {
            // Header field order: expertMode, step time, playback speed, time unit, controller
            // time, loop start, loop end, topMost.
            sw.WriteLine($"{FrmController.expertMode}\t{t1}\t{FrmController.playbackSpeed}\t{FrmController.timeUnit}\t{t2}\t{t3}\t{t4}\t{FrmController.topMost}");

            // The bound is inclusive, so slots 0 through OpenedMovieNumber are scanned; null or
            // disposed windows are skipped and leave no line.
            for (int n = 0; n <= controller.OpenedMovieNumber; n++)
            {
                frmMovie? f = controller.Movies[n];
                if (f != null && !f.IsDisposed)
                {
                    // Called before the line is built, so any location fields it updates are
                    // written with their current values.
                    LayoutManager.StoreFormLocation(f);

                    // ReadFVPFiles reads these 23 fields back by index; fields 20 and 21 carry a
                    // leading space, which float.Parse accepts under its default number style.
                    sw.WriteLine(
                        $"{f.aviPath}\t{f.title}\t{f.playerTop}\t{f.playerLeft}\t{f.playerWidth}\t{f.playerHeight}\t{f.triggerFrame}" +
                        $"\t{f.frameRate}\t{f.mirrorImage}\t{f.virLine}\t{f.horLine}\t{f.VirLine_Loc_X}\t{f.HorLine_Loc_Y}" +
                        $"\t{f.virLineColor.Name}\t{f.horLineColor.Name}\t{f.cX}\t{f.cY}\t{f.cR}\t{f.cA}\t{f.cGamma}\t {f.oX}\t {f.oY}\t{f.offsetFrame}");
                }
            }
        }
    }

    public static void SaveWaveProject(FrmController controller, string filePath)
    {
        WaveProjectService.SaveWaveProject(controller, filePath);
    }

    public static void LoadWaveProject(FrmController controller, string filePath)
    {
        WaveProjectService.LoadWaveProject(controller, filePath);
    }

    public static void ReadFVPFiles(FrmController controller, string fname)
    {
        using (StreamReader sr = new StreamReader(fname, Encoding.UTF8))
        {
            // An empty file returns here, so CheckMaxMinValues and RefreshAllFrames at the end of
            // the method do not run.
            string? line = sr.ReadLine();
            if (line == null) return;

            string[] data = line.Split('\t');
            FrmController.expertMode = bool.Parse(data[0]);
            var t1 = double.Parse(data[1]);
            FrmController.playbackSpeed = int.Parse(data[2]);
            controller.SetPlaybackSpeed(FrmController.playbackSpeed);
            FrmController.timeUnit = data[3];
            var t2 = double.Parse(data[4]);
            var t3 = double.Parse(data[5]);
            var t4 = double.Parse(data[6]);
            FrmController.topMost = bool.Parse(data[7]);

            FrmController.stepTime = (int)(t1 * 10);
            FrmController.ControllerTime = (int)(t2 * 10);
            FrmController.loopStartTime = (int)(t3 * 10);
            FrmController.loopEndTime = (int)(t4 * 10);

            var failed = new List<string>();
            while (!sr.EndOfStream)
            {
                line = sr.ReadLine();
                if (string.IsNullOrWhiteSpace(line)) continue;
                data = line.Split('\t');
                // A line whose video path does not exist opens no window and uses no slot; its
                // path is collected, and all such paths are reported in one message after the
                // loop.
                if (File.Exists(data[0]))
                {
                    controller.OpenedMovieNumber++;
                    frmMovie f = controller.Movies[controller.OpenedMovieNumber];
                    f.aviPath = data[0];
                    f.Show();

                    // An empty title leaves the window's current title and caption unchanged.
                    if (data[1] != "")
                    {
                        f.title = data[1];
                        f.Text = data[1];
                    }

                    // Fields 2 to 14 are parsed without a guard, so a short or malformed line
                    // throws and ends the whole read.
                    f.playerTop = int.Parse(data[2]);
                    f.playerLeft = int.Parse(data[3]);
                    f.playerWidth = int.Parse(data[4]);
                    f.playerHeight = int.Parse(data[5]);
                    f.triggerFrame = int.Parse(data[6]);
                    f.frameRate = int.Parse(data[7]);
                    f.mirrorImage = bool.Parse(data[8]);
                    f.virLine = bool.Parse(data[9]);
                    f.horLine = bool.Parse(data[10]);
                    f.VirLine_Loc_X = int.Parse(data[11]);
                    f.HorLine_Loc_Y = int.Parse(data[12]);
                    // A colour without a name was written as hex ARGB (Color.Name).
                    static Color ReadColor(string name) => int.TryParse(name, System.Globalization.NumberStyles.HexNumber, null, out int argb) ? Color.FromArgb(argb) : Color.FromName(name);
                    // For example "ffff0000" parses as hex to -65536 and gives opaque red, while a
                    // name such as "Red" fails the hex parse and goes to Color.FromName.
                    f.virLineColor = ReadColor(data[13]);
                    f.horLineColor = ReadColor(data[14]);

                    // Fields 15 onward fall back to defaults when missing or unparsable, so lines
                    // with fewer fields still load; a missing centre becomes half the player size,
                    // e.g. 320 for a width of 640.
                    try { f.cX = int.Parse(data[15]); } catch { f.cX = f.playerWidth / 2; }
                    try { f.cY = int.Parse(data[16]); } catch { f.cY = f.playerHeight / 2; }
                    try { f.cR = double.Parse(data[17]); } catch { f.cR = 1; }
                    try { f.cA = double.Parse(data[18]); } catch { f.cA = 0.0; }
                    // set_gamma is called only when the gamma field parses; the fallback value of
                    // 1 is assigned without that call.
                    try { f.cGamma = double.Parse(data[19]); f.set_gamma(); } catch { f.cGamma = 1; }
                    try { f.oX = float.Parse(data[20]); } catch { f.oX = 0; }
                    try { f.oY = float.Parse(data[21]); } catch { f.oY = 0; }
                    try { f.offsetFrame = int.Parse(data[22]); } catch { f.offsetFrame = 0; }

                    // These calls come after every field above is assigned, so they work on the
                    // loaded values.
                    f.RestoreFormLocation();
                    f.AdjustAspectRatio(0);
                    f.RefreshFrame(0);
                    f.StoreFormLocation();
                }
                else
                {
                    failed.Add(data[0]);
                }
            }

            if (failed.Count > 0)
            {
                MessageBox.Show("Could not open these video files.:\n" + string.Join("\n", failed), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        // Runs once after all lines are read and the reader is closed, not once per movie.
        controller.CheckMaxMinValues();
        controller.RefreshAllFrames();
    }

    /// <summary>
    /// Writes the current project to tempPath and returns that path, or returns null if writing
    /// throws for any reason.
    /// </summary>
    public static string? ReindexTemporary(FrmController controller, string tempPath)
    {
        try
        {
            SaveFVPFiles(controller, tempPath);
            return tempPath;
        }
        catch
        {
            return null;
        }
    }
}
