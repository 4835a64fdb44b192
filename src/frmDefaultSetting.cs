/*
 * Fills the shared row dialog with thirty rows over FrmController's static members. At sixteen
 * rows per column, the dialog opens two columns wide. Each lambda writes straight into a static
 * member, so after OK the new values are seen at once by every reader of those members.
 */
using avitest04.Utilities;

namespace avitest04
{
    /// <summary>
    /// Option > Save Setting as Default: shows the controller's values that are then saved as the
    /// defaults. OK writes the edited values back to those FrmController fields.
    /// </summary>
    public class frmDefaultSetting : SettingRowsForm
    {
        public frmDefaultSetting() : base("Default Setting")
        {
            // T is inferred from the member's type, so each box parses to that member's own type,
            // and one unparsable box rejects the whole OK.
            AddText("Video Width", FrmController.TmpWidth, v => FrmController.TmpWidth = v);
            AddText("Video Height", FrmController.TmpHeight, v => FrmController.TmpHeight = v);
            AddText("Frame Rate", FrmController.TmpFrameRate, v => FrmController.TmpFrameRate = v);
            AddText("Trigger Frame", FrmController.TmpTriggerFrame, v => FrmController.TmpTriggerFrame = v);
            // Gamma is decimal text, so it must use the current culture's decimal separator.
            AddText("Gamma", FrmController.TmpGamma, v => FrmController.TmpGamma = v);
            AddCheck("Vertical Line", FrmController.TmpVirLine, v => FrmController.TmpVirLine = v);
            AddCheck("Horizontal Line", FrmController.TmpHorLine, v => FrmController.TmpHorLine = v);
            AddColor("Vertical Line Color", FrmController.TmpVirLineColor, v => FrmController.TmpVirLineColor = v);
            AddColor("Horizontal Line Color", FrmController.TmpHorLineColor, v => FrmController.TmpHorLineColor = v);
            AddText("Vertical Line X", FrmController.TmpVirLine_Loc_X, v => FrmController.TmpVirLine_Loc_X = v);
            AddText("Horizontal Line Y", FrmController.TmpHorLine_Loc_Y, v => FrmController.TmpHorLine_Loc_Y = v);
            // The work folder row has T = string, so any text, including an empty box, is accepted
            // unchanged.
            AddText("Work Folder", FrmController.TmpWorkFolder, v => FrmController.TmpWorkFolder = v);
            AddText("Playback Speed", FrmController.playbackSpeed, v => FrmController.playbackSpeed = v);
            AddText("Align Distance", FrmController.TmpAlignDistance, v => FrmController.TmpAlignDistance = v);
            AddText("Layout Mode", FrmController.TmpLayoutMode, v => FrmController.TmpLayoutMode = v);
            AddText("Cache Width Threshold", FrmController.tmpVideoThresh1, v => FrmController.tmpVideoThresh1 = v);
            // The seventeenth row (index 16) opens the second column at its top, at x = 310 and y
            // = 10.
            AddText("Many Video Number", FrmController.tmpManyVideoNo, v => FrmController.tmpManyVideoNo = v);
            AddText("Max Corners", FrmController.MaxCorners, v => FrmController.MaxCorners = v);
            AddText("Min Distance", FrmController.MinDistance, v => FrmController.MinDistance = v);
            AddText("Quality Level", FrmController.QualityLevel, v => FrmController.QualityLevel = v);
            AddText("Block Size", FrmController.BlockSize, v => FrmController.BlockSize = v);
            AddText("K", FrmController.KValue, v => FrmController.KValue = v);
            AddText("Window Size", FrmController.WinSize, v => FrmController.WinSize = v);
            AddText("Max Level", FrmController.MaxLevel, v => FrmController.MaxLevel = v);
            AddCheck("Expert Mode", FrmController.TmpExpertMode, v => FrmController.TmpExpertMode = v);
            AddText("Simple View Mode", FrmController.viewModeSimple, v => FrmController.viewModeSimple = v);
            AddText("Expert View Mode", FrmController.viewModeExpert, v => FrmController.viewModeExpert = v);
            AddText("Large Step", FrmController.TmpLargeStep, v => FrmController.TmpLargeStep = v);
            AddCheck("Show Track Bar", FrmController.TmpTrackBar, v => FrmController.TmpTrackBar = v);
            // The last row, index 29, is the fourteenth row of the second column, at y = 10 + 13 *
            // 26 = 348.
            AddCheck("Show Large Counter", FrmController.TmpLargeCounter, v => FrmController.TmpLargeCounter = v);
        }
    }
}
