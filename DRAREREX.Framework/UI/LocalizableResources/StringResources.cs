using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;

namespace DRAREREX.Framework.UI.LocalizableResources
{
    /// <summary>The framework's strings (StringResources.resx), in the current UI culture.</summary>
    public static class StringResources
    {
        public static ResourceManager ResourceManager { get; } =
            new ResourceManager("DRAREREX.Framework.UI.LocalizableResources.StringResources", typeof(StringResources).Assembly);

        public static CultureInfo Culture { get; set; }

        private static string get([CallerMemberName] string name = null)
        {
            return ResourceManager.GetString(name, Culture);
        }

        public static string Global_Save => get();
        public static string Global_DateFormat => get();
        public static string Global_TimeFormat => get();
        public static string Global_MonthDayFormat => get();
        public static string Program_ApplicationRequirementsNotSuitableCaption => get();
        public static string ApplicationRequirements_NotHaveGpu20 => get();
        public static string ApplicationRequirements_NotHaveEnoughMemory => get();
        public static string ApplicationRequirements_LowHorizontalResolution => get();
        public static string ApplicationRequirements_Question => get();
        public static string SaveInfoPanel_SaveProcessCompleted => get();
        public static string NTServiceOpts => get();
        public static string NTServiceOpts_emtpyFields => get();
        public static string NTServiceOpts_forbiddenSymbols => get();
        public static string Ngp_port_base => get();
        public static string Ngp_port_span => get();
        public static string Ngp_iface_whitelist => get();
        public static string Ngp_alt_addr => get();
        public static string TrayTool_GUI => get();
        public static string TrayTool_Activate => get();
        public static string TrayTool_Logs => get();
        public static string TrayTool_BackupRestore => get();
        public static string TrayTool_StartSelfDiagnostic => get();
        public static string TrayTool_StopSelfDiagnostic => get();
        public static string TrayTool_Start => get();
        public static string TrayTool_Stop => get();
        public static string TrayTool_Started => get();
        public static string TrayTool_Starting => get();
        public static string TrayTool_StopPending => get();
        public static string TrayTool_Stopped => get();
        public static string WatermarkChecker_Name => get();
        public static string WatermarkChecker_SelectFileButton_Text => get();
        public static string WatermarkChecker_SelectFile_Description => get();
        public static string WatermarkChecker_SupportedFormats => get();
        public static string WatermarkChecker_PreviewError => get();
        public static string WatermarkChecker_CheckResult_OK => get();
        public static string WatermarkChecker_CheckResult_Wrong => get();

        public static string TrayTool_GUIFormat(object arg0)
        {
            return string.Format(Culture, TrayTool_GUI, arg0);
        }
    }
}
