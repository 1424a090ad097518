/*
 * Gives the support tool typed access to its localized strings. Each static property looks up one
 * named entry through a single shared ResourceManager, and each ...Format method fills one of
 * those entries with arguments. The manager is built on the first property read, from whichever
 * thread gets there first, under a lock on a lazily created sync object; later reads reuse it. The
 * static Culture value is passed to every lookup and every format call. The ResourceNames
 * constants repeat the same keys as compile-time strings for callers that need a key rather than
 * the text.
 */
namespace DRAREREX.LanriNix.SupportTool.Resources {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("DMKSoftware.CodeGenerators.Tools.StronglyTypedResourceBuilderEx", "3.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Reflection.Obfuscation(Exclude=true, ApplyToMembers=true)]
    public class StringResources {
        
        /// <summary>
        /// Each constant's value equals its own name and the key that the matching property below
        /// passes to GetString. So ResourceManager.GetString(ResourceNames.X, Culture) returns the
        /// same text as the property X. Being const, the values are copied into calling assemblies
        /// at build time, so renaming a key means rebuilding those callers as well as editing the
        /// resource file.
        /// </summary>
        public class ResourceNames {
            public const string CollectChipsetInfoOperation_Desc = "CollectChipsetInfoOperation_Desc";
            public const string CollectDefragInfoOperation_Desc = "CollectDefragInfoOperation_Desc";
            public const string CollectDxDiagInfoOperation_Desc = "CollectDxDiagInfoOperation_Desc";
            public const string CollectHKCUReestrSectionOperation_Desc = "CollectHKCUReestrSectionOperation_Desc";
            public const string CollectHKLMReestrSectionOperation_Desc = "CollectHKLMReestrSectionOperation_Desc";
            public const string CollectingLogsPage_Header = "CollectingLogsPage_Header";
            /// <summary>
            /// Backs CollectingLogsPage_ProgressTable_CompleteFormat. Keys that feed a ...Format
            /// method are still ordinary keys here, and the plain property returns their stored
            /// text with no argument substitution.
            /// </summary>
            public const string CollectingLogsPage_ProgressTable_Complete = "CollectingLogsPage_ProgressTable_Complete";
            public const string CollectingLogsPage_ProgressTable_Failed = "CollectingLogsPage_ProgressTable_Failed";
            public const string CollectingLogsPage_ProgressTable_Starting = "CollectingLogsPage_ProgressTable_Starting";
            public const string CollectingLogsPage_ProgressTable_StatusHeader = "CollectingLogsPage_ProgressTable_StatusHeader";
            public const string CollectingLogsPage_ProgressTable_StepHeader = "CollectingLogsPage_ProgressTable_StepHeader";
            public const string CollectNetworkPortOperation_Desc = "CollectNetworkPortOperation_Desc";
            public const string CollectOpenGLVersion_Desc = "CollectOpenGLVersion_Desc";
            public const string CollectPSQLReestrSectionOperation_Desc = "CollectPSQLReestrSectionOperation_Desc";
            public const string CollectServiceReestrSectionOperation_Desc = "CollectServiceReestrSectionOperation_Desc";
            public const string CollectTaoReestrSectionOperation_Desc = "CollectTaoReestrSectionOperation_Desc";
            public const string CollectVC8RedistReestrSectionOperation_Desc = "CollectVC8RedistReestrSectionOperation_Desc";
            public const string Compress7ZResultOperation_Desc = "Compress7ZResultOperation_Desc";
            public const string CopyConfigFileOperation_Desc = "CopyConfigFileOperation_Desc";
            public const string CopyLogAndDumpFilesOperation_Desc = "CopyLogAndDumpFilesOperation_Desc";
            public const string CreateObvetixProcessDumpsOperation_Desc = "CreateObvetixProcessDumpsOperation_Desc";
            public const string DeleteTempFilesOperation_Desc = "DeleteTempFilesOperation_Desc";
            public const string FinishPage_Description = "FinishPage_Description";
            public const string FinishPage_DescriptionWithError = "FinishPage_DescriptionWithError";
            public const string FinishPage_Header = "FinishPage_Header";
            public const string FinishPage_OpenArchiveButton = "FinishPage_OpenArchiveButton";
            public const string FinishPage_OpenLogButton = "FinishPage_OpenLogButton";
            /// <summary>
            /// GetGuardantInfoOperation_AllDonglesFound and _DongleInfo also serve ...Format
            /// methods at the end of the class. Those methods read them through the properties
            /// rather than through these constants.
            /// </summary>
            public const string GetGuardantInfoOperation_AllDonglesFound = "GetGuardantInfoOperation_AllDonglesFound";
            public const string GetGuardantInfoOperation_Desc = "GetGuardantInfoOperation_Desc";
            public const string GetGuardantInfoOperation_DongleInfo = "GetGuardantInfoOperation_DongleInfo";
            public const string GetGuardantInfoOperation_DonglesNotFound = "GetGuardantInfoOperation_DonglesNotFound";
            public const string GetInstalledProgramsInfoOperation_Desc = "GetInstalledProgramsInfoOperation_Desc";
            public const string GetModulesInfoOperation_Desc = "GetModulesInfoOperation_Desc";
            public const string Global_BackButton = "Global_BackButton";
            public const string Global_CancelButton = "Global_CancelButton";
            /// <summary>
            /// Global_DateFormat, Global_MonthDayFormat and Global_TimeFormat end in Format but
            /// have no ...Format method. This class never passes them to string.Format.
            /// </summary>
            public const string Global_DateFormat = "Global_DateFormat";
            public const string Global_FinishButton = "Global_FinishButton";
            public const string Global_MonthDayFormat = "Global_MonthDayFormat";
            public const string Global_NextButton = "Global_NextButton";
            public const string Global_TimeFormat = "Global_TimeFormat";
            public const string ProcessListView_Header = "ProcessListView_Header";
            public const string ProcessListView_ProcessId = "ProcessListView_ProcessId";
            public const string ProcessListView_ProcessName = "ProcessListView_ProcessName";
            public const string ProcessListView_ProcessorWorkload = "ProcessListView_ProcessorWorkload";
            public const string ProcessListView_ProcessOwnerName = "ProcessListView_ProcessOwnerName";
            public const string ProcessListView_ReadTransferCount = "ProcessListView_ReadTransferCount";
            public const string ProcessListView_ShowAllProcess = "ProcessListView_ShowAllProcess";
            public const string ProcessListView_VirtualSize = "ProcessListView_VirtualSize";
            public const string ProcessListView_WorkingSetChange = "ProcessListView_WorkingSetChange";
            public const string ProcessListView_WorkingSetSize = "ProcessListView_WorkingSetSize";
            public const string ProcessListView_WriteTransferCount = "ProcessListView_WriteTransferCount";
            public const string SaveObvetixSystemEventLogOperation_Desc = "SaveObvetixSystemEventLogOperation_Desc";
            public const string SaveSelfAnalyzeOperation_Desc = "SaveSelfAnalyzeOperation_Desc";
            public const string SaveSysInfoOperation_Desc = "SaveSysInfoOperation_Desc";
            public const string SaveWindowsEventLogOperation_Desc = "SaveWindowsEventLogOperation_Desc";
            public const string SystemInformationPage_AllowCollectEventDatabase = "SystemInformationPage_AllowCollectEventDatabase";
            public const string SystemInformationPage_AllowDumps = "SystemInformationPage_AllowDumps";
            public const string SystemInformationPage_AllowLogs = "SystemInformationPage_AllowLogs";
            public const string SystemInformationPage_AllowSelfAnalyze = "SystemInformationPage_AllowSelfAnalyze";
            public const string SystemInformationPage_Detectors = "SystemInformationPage_Detectors";
            public const string SystemInformationPage_DriverVersion = "SystemInformationPage_DriverVersion";
            public const string SystemInformationPage_Header = "SystemInformationPage_Header";
            public const string SystemInformationPage_Modules = "SystemInformationPage_Modules";
            public const string SystemInformationPage_ProcessTool_Description = "SystemInformationPage_ProcessTool_Description";
            public const string SystemInformationPage_ProcessTool_Starter = "SystemInformationPage_ProcessTool_Starter";
            public const string SystemInformationPage_SmartVersion = "SystemInformationPage_SmartVersion";
            public const string SystemInformationPage_SupportInformation = "SystemInformationPage_SupportInformation";
            public const string Utility_Header = "Utility_Header";
            public const string WizardView_ClosingMessage = "WizardView_ClosingMessage";
        }
        
        /// <summary>
        /// Built once by the ResourceManager getter and never replaced or cleared afterwards. It is
        /// null only until the first string is read.
        /// </summary>
        private static global::System.Resources.ResourceManager _resourceManager;

        /// <summary>
        /// Lock object that guards creation of _resourceManager. It is reached only through
        /// InternalSyncObject, which makes sure it exists before anyone locks on it.
        /// </summary>
        private static object _internalSyncObject;
        
        /// <summary>
        /// Culture for every lookup and format call in this class, and null by default. GetString
        /// treats null as the current UI culture, and string.Format treats a null provider as the
        /// current culture. It is one static value shared by all threads and read without a lock,
        /// so a change affects every later call from any thread.
        /// </summary>
        private static global::System.Globalization.CultureInfo _resourceCulture;

        public StringResources() {
        }

        /// <summary>
        /// Returns the one lock object for this class and creates it on first use without taking a
        /// lock.
        /// </summary>
        public static object InternalSyncObject {
            get {
                if ((_internalSyncObject == null)) {
                    // CompareExchange stores the new object only if the field is still null. When
                    // two threads race here, both read back the same winner and the losing object
                    // is dropped. A plain assignment could hand them different locks and let both
                    // enter the manager creation at once.
                    global::System.Threading.Interlocked.CompareExchange(ref _internalSyncObject, new object(), null);
                }
                // Read after the exchange, so this is the winning object even when this thread's
                // own object lost the race.
                return _internalSyncObject;
            }
        }
        
        /// <summary>
        /// Exposes the manager for direct lookups such as GetString(ResourceNames.X, Culture) or
        /// GetObject. The Advanced setting hides it from completion lists unless advanced members
        /// are shown.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                // This outer check lets every read after the first return without touching the
                // lock.
                if (object.ReferenceEquals(_resourceManager, null)) {
                    global::System.Threading.Monitor.Enter(InternalSyncObject);
                    try {
                        // Checked again inside the lock: a thread that waited while another one
                        // created the manager finds it set and does not build a second one.
                        if (object.ReferenceEquals(_resourceManager, null)) {
                            // Looks for a resource with this base name, plus culture-specific
                            // satellite resources, relative to the assembly that defines
                            // StringResources. The constructor loads nothing yet, so a missing or
                            // misnamed resource surfaces later as a
                            // MissingManifestResourceException from GetString, not here. Exchange
                            // writes the field with a full fence, so threads passing the unlocked
                            // outer check see a fully built manager.
                            global::System.Threading.Interlocked.Exchange(ref _resourceManager,
                                new global::System.Resources.ResourceManager(
                                "DRAREREX.LanriNix.SupportTool.Resources.StringResources",
                                typeof(StringResources).Assembly));
                        }
                    }
                    finally {
                        // Releasing in finally stops the lock from staying held if the
                        // ResourceManager constructor throws. The field then stays null, and the
                        // next read tries again.
                        global::System.Threading.Monitor.Exit(InternalSyncObject);
                    }
                }
                return _resourceManager;
            }
        }
        
        /// <summary>
        /// Overrides the lookup and formatting culture for this whole class. Setting it back to
        /// null returns to the thread's own cultures. A culture with no matching satellite
        /// resources falls back along its parent chain to the neutral resources.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return _resourceCulture;
            }
            set {
                _resourceCulture = value;
            }
        }

        /// <summary>
        /// Each property below calls GetString on every read and returns the text for its key under
        /// _resourceCulture. ResourceManager caches the loaded resource sets, so repeated reads do
        /// not reload them. If a key is absent from every culture, including the neutral one, the
        /// result is null rather than an exception. Callers that concatenate or display the result
        /// must allow for that.
        /// </summary>
        public static string CollectChipsetInfoOperation_Desc {
            get {
                // This literal must stay equal to ResourceNames.CollectChipsetInfoOperation_Desc
                // and to the key in the resource file. The property name itself plays no part in
                // the lookup, and the same holds for every property below.
                return ResourceManager.GetString("CollectChipsetInfoOperation_Desc", _resourceCulture);
            }
        }
        
        public static string CollectDefragInfoOperation_Desc {
            get {
                return ResourceManager.GetString("CollectDefragInfoOperation_Desc", _resourceCulture);
            }
        }
        
        public static string CollectDxDiagInfoOperation_Desc {
            get {
                return ResourceManager.GetString("CollectDxDiagInfoOperation_Desc", _resourceCulture);
            }
        }
        
        public static string CollectHKCUReestrSectionOperation_Desc {
            get {
                return ResourceManager.GetString("CollectHKCUReestrSectionOperation_Desc", _resourceCulture);
            }
        }
        
        public static string CollectHKLMReestrSectionOperation_Desc {
            get {
                return ResourceManager.GetString("CollectHKLMReestrSectionOperation_Desc", _resourceCulture);
            }
        }
        
        public static string CollectingLogsPage_Header {
            get {
                return ResourceManager.GetString("CollectingLogsPage_Header", _resourceCulture);
            }
        }
        
        /// <summary>
        /// Returned unfilled here. CollectingLogsPage_ProgressTable_CompleteFormat reads it through
        /// this property and substitutes one argument.
        /// </summary>
        public static string CollectingLogsPage_ProgressTable_Complete {
            get {
                return ResourceManager.GetString("CollectingLogsPage_ProgressTable_Complete", _resourceCulture);
            }
        }
        
        public static string CollectingLogsPage_ProgressTable_Failed {
            get {
                return ResourceManager.GetString("CollectingLogsPage_ProgressTable_Failed", _resourceCulture);
            }
        }
        
        public static string CollectingLogsPage_ProgressTable_Starting {
            get {
                return ResourceManager.GetString("CollectingLogsPage_ProgressTable_Starting", _resourceCulture);
            }
        }
        
        public static string CollectingLogsPage_ProgressTable_StatusHeader {
            get {
                return ResourceManager.GetString("CollectingLogsPage_ProgressTable_StatusHeader", _resourceCulture);
            }
        }
        
        public static string CollectingLogsPage_ProgressTable_StepHeader {
            get {
                return ResourceManager.GetString("CollectingLogsPage_ProgressTable_StepHeader", _resourceCulture);
            }
        }
        
        public static string CollectNetworkPortOperation_Desc {
            get {
                return ResourceManager.GetString("CollectNetworkPortOperation_Desc", _resourceCulture);
            }
        }
        
        public static string CollectOpenGLVersion_Desc {
            get {
                return ResourceManager.GetString("CollectOpenGLVersion_Desc", _resourceCulture);
            }
        }
        
        public static string CollectPSQLReestrSectionOperation_Desc {
            get {
                return ResourceManager.GetString("CollectPSQLReestrSectionOperation_Desc", _resourceCulture);
            }
        }
        
        public static string CollectServiceReestrSectionOperation_Desc {
            get {
                return ResourceManager.GetString("CollectServiceReestrSectionOperation_Desc", _resourceCulture);
            }
        }
        
        public static string CollectTaoReestrSectionOperation_Desc {
            get {
                return ResourceManager.GetString("CollectTaoReestrSectionOperation_Desc", _resourceCulture);
            }
        }
        
        public static string CollectVC8RedistReestrSectionOperation_Desc {
            get {
                return ResourceManager.GetString("CollectVC8RedistReestrSectionOperation_Desc", _resourceCulture);
            }
        }
        
        public static string Compress7ZResultOperation_Desc {
            get {
                return ResourceManager.GetString("Compress7ZResultOperation_Desc", _resourceCulture);
            }
        }
        
        public static string CopyConfigFileOperation_Desc {
            get {
                return ResourceManager.GetString("CopyConfigFileOperation_Desc", _resourceCulture);
            }
        }
        
        public static string CopyLogAndDumpFilesOperation_Desc {
            get {
                return ResourceManager.GetString("CopyLogAndDumpFilesOperation_Desc", _resourceCulture);
            }
        }
        
        public static string CreateObvetixProcessDumpsOperation_Desc {
            get {
                return ResourceManager.GetString("CreateObvetixProcessDumpsOperation_Desc", _resourceCulture);
            }
        }
        
        public static string DeleteTempFilesOperation_Desc {
            get {
                return ResourceManager.GetString("DeleteTempFilesOperation_Desc", _resourceCulture);
            }
        }
        
        /// <summary>
        /// Template for FinishPage_DescriptionFormat, which supplies two arguments. This property
        /// gives the stored text with no substitution.
        /// </summary>
        public static string FinishPage_Description {
            get {
                return ResourceManager.GetString("FinishPage_Description", _resourceCulture);
            }
        }
        
        /// <summary>
        /// Template for FinishPage_DescriptionWithErrorFormat, which supplies a single argument.
        /// </summary>
        public static string FinishPage_DescriptionWithError {
            get {
                return ResourceManager.GetString("FinishPage_DescriptionWithError", _resourceCulture);
            }
        }
        
        public static string FinishPage_Header {
            get {
                return ResourceManager.GetString("FinishPage_Header", _resourceCulture);
            }
        }
        
        public static string FinishPage_OpenArchiveButton {
            get {
                return ResourceManager.GetString("FinishPage_OpenArchiveButton", _resourceCulture);
            }
        }
        
        public static string FinishPage_OpenLogButton {
            get {
                return ResourceManager.GetString("FinishPage_OpenLogButton", _resourceCulture);
            }
        }
        
        /// <summary>
        /// Template for GetGuardantInfoOperation_AllDonglesFoundFormat, which passes one argument.
        /// </summary>
        public static string GetGuardantInfoOperation_AllDonglesFound {
            get {
                return ResourceManager.GetString("GetGuardantInfoOperation_AllDonglesFound", _resourceCulture);
            }
        }
        
        public static string GetGuardantInfoOperation_Desc {
            get {
                return ResourceManager.GetString("GetGuardantInfoOperation_Desc", _resourceCulture);
            }
        }
        
        /// <summary>
        /// Template for GetGuardantInfoOperation_DongleInfoFormat, the only method here that passes
        /// four arguments.
        /// </summary>
        public static string GetGuardantInfoOperation_DongleInfo {
            get {
                return ResourceManager.GetString("GetGuardantInfoOperation_DongleInfo", _resourceCulture);
            }
        }
        
        public static string GetGuardantInfoOperation_DonglesNotFound {
            get {
                return ResourceManager.GetString("GetGuardantInfoOperation_DonglesNotFound", _resourceCulture);
            }
        }
        
        public static string GetInstalledProgramsInfoOperation_Desc {
            get {
                return ResourceManager.GetString("GetInstalledProgramsInfoOperation_Desc", _resourceCulture);
            }
        }
        
        public static string GetModulesInfoOperation_Desc {
            get {
                return ResourceManager.GetString("GetModulesInfoOperation_Desc", _resourceCulture);
            }
        }
        
        public static string Global_BackButton {
            get {
                return ResourceManager.GetString("Global_BackButton", _resourceCulture);
            }
        }
        
        public static string Global_CancelButton {
            get {
                return ResourceManager.GetString("Global_CancelButton", _resourceCulture);
            }
        }
        
        /// <summary>
        /// Returned as a resource string like any other entry. Despite the name, this class never
        /// applies it as a pattern; any use as a date or time format happens in the caller.
        /// </summary>
        public static string Global_DateFormat {
            get {
                return ResourceManager.GetString("Global_DateFormat", _resourceCulture);
            }
        }
        
        public static string Global_FinishButton {
            get {
                return ResourceManager.GetString("Global_FinishButton", _resourceCulture);
            }
        }
        
        public static string Global_MonthDayFormat {
            get {
                return ResourceManager.GetString("Global_MonthDayFormat", _resourceCulture);
            }
        }
        
        public static string Global_NextButton {
            get {
                return ResourceManager.GetString("Global_NextButton", _resourceCulture);
            }
        }
        
        public static string Global_TimeFormat {
            get {
                return ResourceManager.GetString("Global_TimeFormat", _resourceCulture);
            }
        }
        
        public static string ProcessListView_Header {
            get {
                return ResourceManager.GetString("ProcessListView_Header", _resourceCulture);
            }
        }
        
        public static string ProcessListView_ProcessId {
            get {
                return ResourceManager.GetString("ProcessListView_ProcessId", _resourceCulture);
            }
        }
        
        public static string ProcessListView_ProcessName {
            get {
                return ResourceManager.GetString("ProcessListView_ProcessName", _resourceCulture);
            }
        }
        
        public static string ProcessListView_ProcessorWorkload {
            get {
                return ResourceManager.GetString("ProcessListView_ProcessorWorkload", _resourceCulture);
            }
        }
        
        public static string ProcessListView_ProcessOwnerName {
            get {
                return ResourceManager.GetString("ProcessListView_ProcessOwnerName", _resourceCulture);
            }
        }
        
        public static string ProcessListView_ReadTransferCount {
            get {
                return ResourceManager.GetString("ProcessListView_ReadTransferCount", _resourceCulture);
            }
        }
        
        public static string ProcessListView_ShowAllProcess {
            get {
                return ResourceManager.GetString("ProcessListView_ShowAllProcess", _resourceCulture);
            }
        }
        
        public static string ProcessListView_VirtualSize {
            get {
                return ResourceManager.GetString("ProcessListView_VirtualSize", _resourceCulture);
            }
        }
        
        public static string ProcessListView_WorkingSetChange {
            get {
                return ResourceManager.GetString("ProcessListView_WorkingSetChange", _resourceCulture);
            }
        }
        
        public static string ProcessListView_WorkingSetSize {
            get {
                return ResourceManager.GetString("ProcessListView_WorkingSetSize", _resourceCulture);
            }
        }
        
        public static string ProcessListView_WriteTransferCount {
            get {
                return ResourceManager.GetString("ProcessListView_WriteTransferCount", _resourceCulture);
            }
        }
        
        /// <summary>
        /// Template for SaveObvetixSystemEventLogOperation_DescFormat. Among the *_Desc entries,
        /// only this one has a formatting method.
        /// </summary>
        public static string SaveObvetixSystemEventLogOperation_Desc {
            get {
                return ResourceManager.GetString("SaveObvetixSystemEventLogOperation_Desc", _resourceCulture);
            }
        }
        
        public static string SaveSelfAnalyzeOperation_Desc {
            get {
                return ResourceManager.GetString("SaveSelfAnalyzeOperation_Desc", _resourceCulture);
            }
        }
        
        public static string SaveSysInfoOperation_Desc {
            get {
                return ResourceManager.GetString("SaveSysInfoOperation_Desc", _resourceCulture);
            }
        }
        
        public static string SaveWindowsEventLogOperation_Desc {
            get {
                return ResourceManager.GetString("SaveWindowsEventLogOperation_Desc", _resourceCulture);
            }
        }
        
        public static string SystemInformationPage_AllowCollectEventDatabase {
            get {
                return ResourceManager.GetString("SystemInformationPage_AllowCollectEventDatabase", _resourceCulture);
            }
        }
        
        /// <summary>
        /// Template for SystemInformationPage_AllowDumpsFormat. The other Allow* entries have no
        /// formatting method and are used as stored.
        /// </summary>
        public static string SystemInformationPage_AllowDumps {
            get {
                return ResourceManager.GetString("SystemInformationPage_AllowDumps", _resourceCulture);
            }
        }
        
        public static string SystemInformationPage_AllowLogs {
            get {
                return ResourceManager.GetString("SystemInformationPage_AllowLogs", _resourceCulture);
            }
        }
        
        public static string SystemInformationPage_AllowSelfAnalyze {
            get {
                return ResourceManager.GetString("SystemInformationPage_AllowSelfAnalyze", _resourceCulture);
            }
        }
        
        /// <summary>
        /// SystemInformationPage_Detectors, _DriverVersion, _SmartVersion and _SupportInformation
        /// each back a ...Format method below. The last two take two arguments, the first two take
        /// one.
        /// </summary>
        public static string SystemInformationPage_Detectors {
            get {
                return ResourceManager.GetString("SystemInformationPage_Detectors", _resourceCulture);
            }
        }
        
        public static string SystemInformationPage_DriverVersion {
            get {
                return ResourceManager.GetString("SystemInformationPage_DriverVersion", _resourceCulture);
            }
        }
        
        public static string SystemInformationPage_Header {
            get {
                return ResourceManager.GetString("SystemInformationPage_Header", _resourceCulture);
            }
        }
        
        public static string SystemInformationPage_Modules {
            get {
                return ResourceManager.GetString("SystemInformationPage_Modules", _resourceCulture);
            }
        }
        
        public static string SystemInformationPage_ProcessTool_Description {
            get {
                return ResourceManager.GetString("SystemInformationPage_ProcessTool_Description", _resourceCulture);
            }
        }
        
        public static string SystemInformationPage_ProcessTool_Starter {
            get {
                return ResourceManager.GetString("SystemInformationPage_ProcessTool_Starter", _resourceCulture);
            }
        }
        
        public static string SystemInformationPage_SmartVersion {
            get {
                return ResourceManager.GetString("SystemInformationPage_SmartVersion", _resourceCulture);
            }
        }
        
        public static string SystemInformationPage_SupportInformation {
            get {
                return ResourceManager.GetString("SystemInformationPage_SupportInformation", _resourceCulture);
            }
        }
        
        public static string Utility_Header {
            get {
                return ResourceManager.GetString("Utility_Header", _resourceCulture);
            }
        }
        
        /// <summary>
        /// Last of the plain lookups. The ...Format methods below build on these properties rather
        /// than calling GetString themselves.
        /// </summary>
        public static string WizardView_ClosingMessage {
            get {
                return ResourceManager.GetString("WizardView_ClosingMessage", _resourceCulture);
            }
        }

        /// <summary>
        /// Each ...Format method reads its template through the matching property, so the text is
        /// looked up under _resourceCulture. It then passes _resourceCulture again as the
        /// IFormatProvider for the arguments. With Culture left null the two can differ: the text
        /// follows the UI culture, while numbers and dates follow the current culture. If the
        /// lookup returns null, string.Format throws ArgumentNullException. A placeholder index at
        /// or above the argument count, {1} or higher here, throws FormatException.
        /// </summary>
        public static string CollectingLogsPage_ProgressTable_CompleteFormat(object arg0) {
            return string.Format(_resourceCulture, CollectingLogsPage_ProgressTable_Complete, arg0);
        }
        
        /// <summary>
        /// Two arguments, so the template may use {0} and {1}. For a template shaped like "{0}
        /// files, {1} errors", passing 12 and 0 gives "12 files, 0 errors".
        /// </summary>
        public static string FinishPage_DescriptionFormat(object arg0, object arg1) {
            return string.Format(_resourceCulture, FinishPage_Description, arg0, arg1);
        }
        
        /// <summary>
        /// Single argument. A null arg0 is formatted as an empty string by string.Format, not
        /// rejected.
        /// </summary>
        public static string FinishPage_DescriptionWithErrorFormat(object arg0) {
            return string.Format(_resourceCulture, FinishPage_DescriptionWithError, arg0);
        }
        
        /// <summary>
        /// One argument, {0}. The lookup runs on every call, so a Culture change takes effect at
        /// the next call.
        /// </summary>
        public static string GetGuardantInfoOperation_AllDonglesFoundFormat(object arg0) {
            return string.Format(_resourceCulture, GetGuardantInfoOperation_AllDonglesFound, arg0);
        }
        
        /// <summary>
        /// Four arguments, {0} to {3}, filled in the order given. Swapping two at a call site swaps
        /// them in the output without any error.
        /// </summary>
        public static string GetGuardantInfoOperation_DongleInfoFormat(object arg0, object arg1, object arg2, object arg3) {
            return string.Format(_resourceCulture, GetGuardantInfoOperation_DongleInfo, arg0, arg1, arg2, arg3);
        }
        
        /// <summary>
        /// One argument. Only this *_Desc template is formatted; the other *_Desc texts go through
        /// their plain properties.
        /// </summary>
        public static string SaveObvetixSystemEventLogOperation_DescFormat(object arg0) {
            return string.Format(_resourceCulture, SaveObvetixSystemEventLogOperation_Desc, arg0);
        }
        
        /// <summary>
        /// As in every method here, arguments that implement IFormattable are formatted with
        /// _resourceCulture. With Culture set to a culture that uses a comma decimal separator, an
        /// argument of 2.5 appears as 2,5.
        /// </summary>
        public static string SystemInformationPage_AllowDumpsFormat(object arg0) {
            return string.Format(_resourceCulture, SystemInformationPage_AllowDumps, arg0);
        }
        
        /// <summary>
        /// One argument, {0}. Placing {0} more than once in the template repeats the same value.
        /// </summary>
        public static string SystemInformationPage_DetectorsFormat(object arg0) {
            return string.Format(_resourceCulture, SystemInformationPage_Detectors, arg0);
        }
        
        /// <summary>
        /// One argument, {0}. A value that is not IFormattable is rendered through its ToString.
        /// </summary>
        public static string SystemInformationPage_DriverVersionFormat(object arg0) {
            return string.Format(_resourceCulture, SystemInformationPage_DriverVersion, arg0);
        }
        
        /// <summary>
        /// Two arguments, {0} and {1}, like SupportInformationFormat below.
        /// </summary>
        public static string SystemInformationPage_SmartVersionFormat(object arg0, object arg1) {
            return string.Format(_resourceCulture, SystemInformationPage_SmartVersion, arg0, arg1);
        }
        
        /// <summary>
        /// Two arguments. Arguments the template does not reference are ignored, so a template that
        /// uses only {0} still formats without error.
        /// </summary>
        public static string SystemInformationPage_SupportInformationFormat(object arg0, object arg1) {
            return string.Format(_resourceCulture, SystemInformationPage_SupportInformation, arg0, arg1);
        }
    }
}
