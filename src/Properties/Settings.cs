/*
 * Declares the program's persisted defaults on ApplicationSettingsBase. Each property is a typed
 * view over the base indexer, keyed by its own name through nameof. Its attribute gives the
 * default text, which the settings machinery converts to the property's type. A single shared
 * instance is exposed through Default. The setters change only the in-memory values, and nothing
 * reaches disk until Save runs.
 */
using System.Configuration;
using System.Drawing;

namespace avitest04.Properties
{
    /// <summary>
    /// The program's user-scoped default settings; Save() writes them to the user's config file.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that indexer reads and writes from different threads
        /// are serialized. It is declared to return SettingsBase, hence the cast back to Settings.
        /// </summary>
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        /// <summary>
        /// Every caller shares this one object, so a Save from anywhere persists the changes made
        /// by all callers.
        /// </summary>
        public static Settings Default => defaultInstance;

        /// <summary>
        /// Mono writes a value that is still at its default as empty, which a string setting
        /// reads back as ""; assigning each loaded value first writes it out as it is.
        /// </summary>
        public override void Save()
        {
            // Assigning each value to itself marks it as changed, so the provider serializes its
            // current content instead of treating it as an untouched default.
            foreach (SettingsPropertyValue value in PropertyValues)
                value.PropertyValue = value.PropertyValue;
            // This must come after the loop; the base implementation writes only through the
            // provider, using the values as the loop left them.
            base.Save();
        }

        /// <summary>
        /// The default strings are converted with the invariant culture to the declared type. Each
        /// getter's cast then unboxes that object, so the attribute text and the cast type must
        /// agree; for example, "480" becomes the int 480 here.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("480")]
        public int dWidth { get => (int)this[nameof(dWidth)]; set => this[nameof(dWidth)] = value; }
        [UserScopedSetting, DefaultSettingValue("360")]
        public int dHeight { get => (int)this[nameof(dHeight)]; set => this[nameof(dHeight)] = value; }
        [UserScopedSetting, DefaultSettingValue("30")]
        public int dFrameRate { get => (int)this[nameof(dFrameRate)]; set => this[nameof(dFrameRate)] = value; }
        [UserScopedSetting, DefaultSettingValue("0")]
        public int dTriggerFrame { get => (int)this[nameof(dTriggerFrame)]; set => this[nameof(dTriggerFrame)] = value; }
        [UserScopedSetting, DefaultSettingValue("0")]
        public int dOffsetFrame { get => (int)this[nameof(dOffsetFrame)]; set => this[nameof(dOffsetFrame)] = value; }
        [UserScopedSetting, DefaultSettingValue("")]
        public string dTitle { get => (string)this[nameof(dTitle)]; set => this[nameof(dTitle)] = value; }
        /// <summary>
        /// Boolean defaults are the text "False" or "True", parsed as bool.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool dMirrorImage { get => (bool)this[nameof(dMirrorImage)]; set => this[nameof(dMirrorImage)] = value; }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool dVirLine { get => (bool)this[nameof(dVirLine)]; set => this[nameof(dVirLine)] = value; }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool dHorLine { get => (bool)this[nameof(dHorLine)]; set => this[nameof(dHorLine)] = value; }
        /// <summary>
        /// The colour default is the colour name, which the Color type converter turns into
        /// Color.Red when the property is first read.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("Red")]
        public Color dVirLineColor { get => (Color)this[nameof(dVirLineColor)]; set => this[nameof(dVirLineColor)] = value; }
        [UserScopedSetting, DefaultSettingValue("Red")]
        public Color dHorLineColor { get => (Color)this[nameof(dHorLineColor)]; set => this[nameof(dHorLineColor)] = value; }
        [UserScopedSetting, DefaultSettingValue("0")]
        public int dVirLine_Loc_X { get => (int)this[nameof(dVirLine_Loc_X)]; set => this[nameof(dVirLine_Loc_X)] = value; }
        [UserScopedSetting, DefaultSettingValue("0")]
        public int dHorLine_Loc_Y { get => (int)this[nameof(dHorLine_Loc_Y)]; set => this[nameof(dHorLine_Loc_Y)] = value; }
        [UserScopedSetting, DefaultSettingValue("0")]
        public int dCX { get => (int)this[nameof(dCX)]; set => this[nameof(dCX)] = value; }
        [UserScopedSetting, DefaultSettingValue("0")]
        public int dCY { get => (int)this[nameof(dCY)]; set => this[nameof(dCY)] = value; }
        /// <summary>
        /// A double setting whose default is 1 rather than 0; the text "1" converts to 1.0.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("1")]
        public double dCR { get => (double)this[nameof(dCR)]; set => this[nameof(dCR)] = value; }
        [UserScopedSetting, DefaultSettingValue("0")]
        public double dCA { get => (double)this[nameof(dCA)]; set => this[nameof(dCA)] = value; }
        /// <summary>
        /// The offsets are float settings, so a stored value keeps only float precision when read
        /// back through this getter.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0")]
        public float doX { get => (float)this[nameof(doX)]; set => this[nameof(doX)] = value; }
        [UserScopedSetting, DefaultSettingValue("0")]
        public float doY { get => (float)this[nameof(doY)]; set => this[nameof(doY)] = value; }
        [UserScopedSetting, DefaultSettingValue("1")]
        public double dGamma { get => (double)this[nameof(dGamma)]; set => this[nameof(dGamma)] = value; }
        [UserScopedSetting, DefaultSettingValue("0")]
        public int dViewSimpleMode { get => (int)this[nameof(dViewSimpleMode)]; set => this[nameof(dViewSimpleMode)] = value; }
        [UserScopedSetting, DefaultSettingValue("2")]
        public int dViewExpertMode { get => (int)this[nameof(dViewExpertMode)]; set => this[nameof(dViewExpertMode)] = value; }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool dExpertMode { get => (bool)this[nameof(dExpertMode)]; set => this[nameof(dExpertMode)] = value; }
        [UserScopedSetting, DefaultSettingValue("1280")]
        public int dVideoThresh1 { get => (int)this[nameof(dVideoThresh1)]; set => this[nameof(dVideoThresh1)] = value; }
        [UserScopedSetting, DefaultSettingValue("0")]
        public int dVideoThresh2 { get => (int)this[nameof(dVideoThresh2)]; set => this[nameof(dVideoThresh2)] = value; }
        [UserScopedSetting, DefaultSettingValue("0")]
        public int dManyVideoNo { get => (int)this[nameof(dManyVideoNo)]; set => this[nameof(dManyVideoNo)] = value; }
        [UserScopedSetting, DefaultSettingValue("20")]
        public int dAlignDistance { get => (int)this[nameof(dAlignDistance)]; set => this[nameof(dAlignDistance)] = value; }
        [UserScopedSetting, DefaultSettingValue("8")]
        public int dLargeStep { get => (int)this[nameof(dLargeStep)]; set => this[nameof(dLargeStep)] = value; }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool dLargeCounter { get => (bool)this[nameof(dLargeCounter)]; set => this[nameof(dLargeCounter)] = value; }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool dMainTrackBar { get => (bool)this[nameof(dMainTrackBar)]; set => this[nameof(dMainTrackBar)] = value; }
        [UserScopedSetting, DefaultSettingValue("200")]
        public int dMaxCorners { get => (int)this[nameof(dMaxCorners)]; set => this[nameof(dMaxCorners)] = value; }
        /// <summary>
        /// Because defaults are parsed with the invariant culture, "0.01" reads as one hundredth
        /// even where the system uses a decimal comma.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0.01")]
        public double dQualityLevel { get => (double)this[nameof(dQualityLevel)]; set => this[nameof(dQualityLevel)] = value; }
        [UserScopedSetting, DefaultSettingValue("30")]
        public int dMinDistance { get => (int)this[nameof(dMinDistance)]; set => this[nameof(dMinDistance)] = value; }
        [UserScopedSetting, DefaultSettingValue("3")]
        public int dBlockSize { get => (int)this[nameof(dBlockSize)]; set => this[nameof(dBlockSize)] = value; }
        [UserScopedSetting, DefaultSettingValue("0.04")]
        public double dK { get => (double)this[nameof(dK)]; set => this[nameof(dK)] = value; }
        [UserScopedSetting, DefaultSettingValue("21")]
        public int dWinSize { get => (int)this[nameof(dWinSize)]; set => this[nameof(dWinSize)] = value; }
        [UserScopedSetting, DefaultSettingValue("3")]
        public int dMaxLevel { get => (int)this[nameof(dMaxLevel)]; set => this[nameof(dMaxLevel)] = value; }
        [UserScopedSetting, DefaultSettingValue("0")]
        public int dLayoutMode { get => (int)this[nameof(dLayoutMode)]; set => this[nameof(dLayoutMode)] = value; }
        [UserScopedSetting, DefaultSettingValue("")]
        public string dWorkFolder { get => (string)this[nameof(dWorkFolder)]; set => this[nameof(dWorkFolder)] = value; }
        [UserScopedSetting, DefaultSettingValue("333")]
        public int dStepTime { get => (int)this[nameof(dStepTime)]; set => this[nameof(dStepTime)] = value; }
        [UserScopedSetting, DefaultSettingValue("10")]
        public int dPlayBackSpeed { get => (int)this[nameof(dPlayBackSpeed)]; set => this[nameof(dPlayBackSpeed)] = value; }
        /// <summary>
        /// The time unit is stored as free text, not an enum, so any string assigned here is saved
        /// and read back as it is.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("mSecond")]
        public string dTimeUnit { get => (string)this[nameof(dTimeUnit)]; set => this[nameof(dTimeUnit)] = value; }
        [UserScopedSetting, DefaultSettingValue("0")]
        public int dLoopStartTime { get => (int)this[nameof(dLoopStartTime)]; set => this[nameof(dLoopStartTime)] = value; }
        [UserScopedSetting, DefaultSettingValue("10000")]
        public int dLoopEndTime { get => (int)this[nameof(dLoopEndTime)]; set => this[nameof(dLoopEndTime)] = value; }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool dTopMost { get => (bool)this[nameof(dTopMost)]; set => this[nameof(dTopMost)] = value; }
        /// <summary>
        /// The only boolean in this class whose default is True; every other bool starts as False.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool dAutoLayout { get => (bool)this[nameof(dAutoLayout)]; set => this[nameof(dAutoLayout)] = value; }
    }
}
