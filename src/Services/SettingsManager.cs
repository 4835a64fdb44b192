/*
 * Copies the application's saved defaults from Settings.Default into plain objects and onto movie
 * windows, and resolves the work folder path. MovieDefaults holds the per-movie values that
 * ApplyMovieDefaults writes onto a frmMovie, while AppSettings gathers a wider set of stored
 * values in one snapshot. Each Get call reads Settings.Default afresh and builds a new object, so
 * changing a returned object does not change the stored settings. PathExtensions supplies the
 * trailing-separator rule used for the returned folder paths.
 */
using System;
using System.Drawing;
using avitest04.Properties;

namespace avitest04.Services;

/// <summary>
/// Filled only by GetMovieDefaults; CR, CA, oX, oY and Gamma map to the movie's cR, cA, oX, oY and
/// cGamma fields in ApplyMovieDefaults.
/// </summary>
public class MovieDefaults
{
    public int FrameRate { get; set; }
    public int TriggerFrame { get; set; }
    public int OffsetFrame { get; set; }
    public string Title { get; set; }
    public bool MirrorImage { get; set; }
    public bool VirLine { get; set; }
    public bool HorLine { get; set; }
    public Color VirLineColor { get; set; }
    public Color HorLineColor { get; set; }
    public int VirLineLocX { get; set; }
    public int HorLineLocY { get; set; }
    public double CR { get; set; }
    public double CA { get; set; }
    public float oX { get; set; }
    public float oY { get; set; }
    public double Gamma { get; set; }
}

/// <summary>
/// Many Tmp values come from the same settings keys as MovieDefaults, and TmpLayoutMode and
/// LayoutMode both start from dLayoutMode, so they are equal until one is changed.
/// </summary>
public class AppSettings
{
    public int ViewModeSimple { get; set; }
    public int ViewModeExpert { get; set; }
    public bool TmpExpertMode { get; set; }
    public int TmpTriggerFrame { get; set; }
    public int TmpFrameRate { get; set; }
    public int TmpOffsetFrame { get; set; }
    public bool TmpVirLine { get; set; }
    public bool TmpHorLine { get; set; }
    public int TmpVirLine_Loc_X { get; set; }
    public int TmpHorLine_Loc_Y { get; set; }
    public Color TmpVirLineColor { get; set; }
    public Color TmpHorLineColor { get; set; }
    public bool TmpMirrorImage { get; set; }
    public int TmpWidth { get; set; }
    public int TmpHeight { get; set; }
    public int TmpcX { get; set; }
    public int TmpcY { get; set; }
    public double TmpcR { get; set; }
    public double TmpcA { get; set; }
    public float TmpoX { get; set; }
    public float TmpoY { get; set; }
    public int TmpVideoThresh1 { get; set; }
    public int TmpVideoThresh2 { get; set; }
    public int TmpManyVideoNo { get; set; }
    public int TmpAlignDistance { get; set; }
    public int TmpLargeStep { get; set; }
    public bool TmpLargeCounter { get; set; }
    public bool TmpTrackBar { get; set; }
    public int MaxCorners { get; set; }
    public int MinDistance { get; set; }
    public double QualityLevel { get; set; }
    public int BlockSize { get; set; }
    public double KValue { get; set; }
    public int WinSize { get; set; }
    public int MaxLevel { get; set; }
    public double TmpGamma { get; set; }
    public int TmpLayoutMode { get; set; }
    public int LayoutMode { get; set; }
    public string TmpWorkFolder { get; set; }
    public int StepTime { get; set; }
    public int PlayBackSpeed { get; set; }
    public string TimeUnit { get; set; }
    public int LoopStartTime { get; set; }
    public int LoopEndTime { get; set; }
    public bool TopMost { get; set; }
    public bool AutoLayout { get; set; }
}

public static class SettingsManager
{
    public static MovieDefaults GetMovieDefaults()
    {
        return new MovieDefaults
        {
            FrameRate = Settings.Default.dFrameRate,
            TriggerFrame = Settings.Default.dTriggerFrame,
            OffsetFrame = Settings.Default.dOffsetFrame,
            Title = Settings.Default.dTitle,
            MirrorImage = Settings.Default.dMirrorImage,
            VirLine = Settings.Default.dVirLine,
            HorLine = Settings.Default.dHorLine,
            VirLineColor = Settings.Default.dVirLineColor,
            HorLineColor = Settings.Default.dHorLineColor,
            VirLineLocX = Settings.Default.dVirLine_Loc_X,
            HorLineLocY = Settings.Default.dHorLine_Loc_Y,
            CR = Settings.Default.dCR,
            CA = Settings.Default.dCA,
            oX = Settings.Default.doX,
            oY = Settings.Default.doY,
            Gamma = Settings.Default.dGamma
        };
    }

    /// <summary>
    /// Builds a new AppSettings from the current Settings.Default values; nothing is cached between
    /// calls.
    /// </summary>
    public static AppSettings GetAppSettings()
    {
        return new AppSettings
        {
            ViewModeSimple = Settings.Default.dViewSimpleMode,
            ViewModeExpert = Settings.Default.dViewExpertMode,
            TmpExpertMode = Settings.Default.dExpertMode,

            TmpTriggerFrame = Settings.Default.dTriggerFrame,
            TmpFrameRate = Settings.Default.dFrameRate,
            TmpOffsetFrame = Settings.Default.dOffsetFrame,
            TmpVirLine = Settings.Default.dVirLine,
            TmpHorLine = Settings.Default.dHorLine,
            TmpVirLine_Loc_X = Settings.Default.dVirLine_Loc_X,
            TmpHorLine_Loc_Y = Settings.Default.dHorLine_Loc_Y,
            TmpVirLineColor = Settings.Default.dVirLineColor,
            TmpHorLineColor = Settings.Default.dHorLineColor,
            TmpMirrorImage = Settings.Default.dMirrorImage,
            TmpWidth = Settings.Default.dWidth,
            TmpHeight = Settings.Default.dHeight,
            TmpcX = Settings.Default.dCX,
            TmpcY = Settings.Default.dCY,
            TmpcR = Settings.Default.dCR,
            TmpcA = Settings.Default.dCA,
            TmpoX = Settings.Default.doX,
            TmpoY = Settings.Default.doY,
            TmpVideoThresh1 = Settings.Default.dVideoThresh1,
            TmpVideoThresh2 = Settings.Default.dVideoThresh2,
            TmpManyVideoNo = Settings.Default.dManyVideoNo,
            TmpAlignDistance = Settings.Default.dAlignDistance,
            TmpLargeStep = Settings.Default.dLargeStep,
            TmpLargeCounter = Settings.Default.dLargeCounter,
            TmpTrackBar = Settings.Default.dMainTrackBar,

            MaxCorners = Settings.Default.dMaxCorners,
            MinDistance = Settings.Default.dMinDistance,
            QualityLevel = Settings.Default.dQualityLevel,
            BlockSize = Settings.Default.dBlockSize,
            KValue = Settings.Default.dK,

            WinSize = Settings.Default.dWinSize,
            MaxLevel = Settings.Default.dMaxLevel,

            TmpGamma = Settings.Default.dGamma,
            TmpLayoutMode = Settings.Default.dLayoutMode,
            LayoutMode = Settings.Default.dLayoutMode,
            TmpWorkFolder = Settings.Default.dWorkFolder,

            StepTime = Settings.Default.dStepTime,
            PlayBackSpeed = Settings.Default.dPlayBackSpeed,
            TimeUnit = Settings.Default.dTimeUnit,
            LoopStartTime = Settings.Default.dLoopStartTime,
            LoopEndTime = Settings.Default.dLoopEndTime,
            TopMost = Settings.Default.dTopMost,
            AutoLayout = Settings.Default.dAutoLayout
        };
    }

    /// <summary>
    /// Overwrites sixteen fields of the movie with the stored defaults, including the title; size
    /// and centre position (cX, cY) are not touched, and no method on the movie is called directly.
    /// </summary>
    public static void ApplyMovieDefaults(frmMovie movie)
    {
        if (movie == null) return;
        MovieDefaults defaults = GetMovieDefaults();
        
        movie.frameRate = defaults.FrameRate;
        movie.triggerFrame = defaults.TriggerFrame;
        movie.offsetFrame = defaults.OffsetFrame;
        movie.title = defaults.Title;
        movie.mirrorImage = defaults.MirrorImage;
        movie.virLine = defaults.VirLine;
        movie.horLine = defaults.HorLine;
        movie.virLineColor = defaults.VirLineColor;
        movie.horLineColor = defaults.HorLineColor;
        movie.VirLine_Loc_X = defaults.VirLineLocX;
        movie.HorLine_Loc_Y = defaults.HorLineLocY;
        movie.cR = defaults.CR;
        movie.cA = defaults.CA;
        movie.oX = defaults.oX;
        movie.oY = defaults.oY;
        movie.cGamma = defaults.Gamma;
    }

    public static string GetWorkFolder()
    {
        // A null setting is treated like an empty one; for example C:\Data comes back as C:\Data\
        // and a blank value as the My Documents path with a separator.
        string path = Settings.Default.dWorkFolder ?? string.Empty;
        if (string.IsNullOrWhiteSpace(path))
        {
            // default to MyDocuments
            return PathExtensions.EnsureTrailingSeparator(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments));
        }
        return PathExtensions.EnsureTrailingSeparator(path);
    }
}

internal static class PathExtensions
{
    /// <summary>
    /// Null or empty input is returned unchanged; a path already ending in either separator, such
    /// as C:/Data/, is kept, otherwise the platform's main separator is appended.
    /// </summary>
    public static string EnsureTrailingSeparator(string path)
    {
        if (string.IsNullOrEmpty(path)) return path;
        if (path.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) || path.EndsWith(System.IO.Path.AltDirectorySeparatorChar.ToString()))
            return path;
        return path + System.IO.Path.DirectorySeparatorChar;
    }
}
