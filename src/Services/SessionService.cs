/*
 * Manages the application's work folder. It takes one-line jobs from .que files in a temporary
 * folder, prepares the work folder and its .TmpFormViewer subfolder, and records the chosen folder
 * path in a file under My Documents. Every method catches its own exceptions, so callers get null
 * or the computed path instead of an error.
 */
using System;
using System.IO;
using System.Text;
using avitest04.Properties;

namespace avitest04.Services;

public static class SessionService
{
    /// <summary>
    /// Takes the first line of the first .que file found; the rest of its lines are written back,
    /// and the file is deleted once it is empty, so no line is handled twice.
    /// </summary>
    public static string? ProcessQueueFile(string? tmpWorkFolder)
    {
        try
        {
            // Null is returned for an empty or missing folder, for no .que files, for a blank
            // first line, or if reading throws.
            if (string.IsNullOrEmpty(tmpWorkFolder) || !Directory.Exists(tmpWorkFolder))
            {
                return null;
            }

            string[] queFiles = Directory.GetFiles(tmpWorkFolder, "*.que");
            if (queFiles == null || queFiles.Length == 0)
            {
                return null;
            }

            // When several .que files exist, whichever one Directory.GetFiles lists first is used,
            // and that order is not guaranteed.
            string queFile = queFiles[0];
            string[] lines = File.ReadAllLines(queFile, Encoding.UTF8);
            string? queInfo = lines.FirstOrDefault();

            try
            {
                if (lines.Length > 1)
                    File.WriteAllLines(queFile, lines.Skip(1), Encoding.UTF8);
                else
                    File.Delete(queFile);
            }
            catch { }

            return string.IsNullOrWhiteSpace(queInfo) ? null : queInfo;
        }
        catch
        {
            return null;
        }
    }

    public static string InitializeWorkFolder(string configuredWorkFolder)
    {
        // A blank setting falls back to SettingsManager.GetWorkFolder, which in turn falls back to
        // My Documents; either way the result ends with a separator.
        string workFolderPath = string.IsNullOrWhiteSpace(configuredWorkFolder)
            ? SettingsManager.GetWorkFolder()
            : PathExtensions.EnsureTrailingSeparator(configuredWorkFolder);

        try
        {
            if (!Directory.Exists(workFolderPath))
            {
                Directory.CreateDirectory(workFolderPath);
            }

            string tmpDir = Path.Combine(workFolderPath, ".TmpFormViewer");
            if (!Directory.Exists(tmpDir))
            {
                Directory.CreateDirectory(tmpDir);
            }
            else
            {
                // clear old temporary files
                string[] tempFiles = Directory.GetFiles(tmpDir);
                // Only files directly in the temporary folder are deleted; subfolders stay, and a
                // file that cannot be deleted is left in place.
                foreach (string file in tempFiles)
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch { }
                }
            }

            // Skipped if creating either folder throws, but the path is still returned below.
            SaveWorkFolderInfo(workFolderPath);
        }
        catch { }

        return workFolderPath;
    }

    public static void SaveWorkFolderInfo(string workFolder)
    {
        try
        {
            // The file is overwritten with the bare path text on each call.
            string infoPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "XFormViwer.info");
            File.WriteAllText(infoPath, workFolder, Encoding.UTF8);
        }
        catch { }
    }
}
