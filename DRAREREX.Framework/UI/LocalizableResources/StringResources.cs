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
        public static string ConnectionForm_HostLabel => get();
        public static string ConnectionForm_UserNameLabel => get();
        public static string ConnectionForm_PasswordLabel => get();
        public static string ConnectionForm_ConnectButton => get();
        public static string ConnectionForm_EmptyHostName => get();
        public static string ConnectionForm_TimezoneDenied => get();
        public static string ReconnectionForm_Message => get();
        public static string LogoffForm_Message => get();

        public static string TrayTool_GUIFormat(object arg0)
        {
            return string.Format(Culture, TrayTool_GUI, arg0);
        }
    

        // 030 LicenseTool; shared with 002 BackupTool and 001: the licence tool's strings, the message box's and the password dialog's.
        public static string ChangePasswordDialog_Caption => get();
        public static string ChangePasswordDialog_UserNameLabel => get();
        public static string ChangePasswordDialog_PasswordLabel => get();
        public static string ChangePasswordDialog_ConfirmationLabel => get();
        public static string ChangePasswordDialog_PasswordsDiffer => get();
        public static string ChangePasswordDialog_MustChangeDefaultCredentials => get();
        public static string ChangePasswordDialog_MustChangeInvalidPassword => get();
        public static string ChangePasswordDialog_PasswordExpired => get();
        public static string ChangePasswordDialog_PasswordExpireSoon => get();
        public static string ChooseLicenseUtilityModePage_ErrorOpeningPdf => get();
        public static string ConnectionForm_FormCaptionText => get();
        public static string ConnectionForm_ConnectionErrorMessage => get();
        public static string ConnectionForm_ConnectionFailed => get();
        public static string ConnectionForm_GeneralConnectionErrorMessage => get();
        public static string ConnectionForm_InvalidDiskSpace => get();
        public static string ConnectionForm_InvalidUri => get();
        public static string ConnectionForm_InvalidUserNameOrPassword => get();
        public static string ConnectionForm_RoleNotAdmin => get();
        public static string ConnectionForm_ServerNotInDomain => get();
        public static string ConnectionForm_UnassignedRole => get();
        public static string ConnectionForm_UnknownError => get();
        public static string ConnectionForm_UserLocked => get();
        public static string ConnectionForm_IpBlocked => get();
        public static string ConnectionForm_AlreadyLoggedIn => get();
        public static string Global_ErrorCaption => get();
        public static string Global_InformationCaption => get();
        public static string Global_ErrorWhileLoadingDataFromFile => get();
        public static string Global_ErrorWhileSavingDataToFile => get();
        public static string Global_IncorrectFilePath => get();
        public static string Global_OkButton => get();
        public static string Global_CancelButton => get();
        public static string Global_YesButton => get();
        public static string Global_NoButton => get();
        public static string Global_AbortButton => get();
        public static string Global_RetryButton => get();
        public static string Global_IgnoreButton => get();
        public static string HostNotInDomain_Description => get();
        public static string HostTypeDescriptor_ExcludeServer => get();
        public static string LicenseChecking_ExceedingLicenseRestrictions_NotificationTitle => get();
        public static string LicenseTool_Header => get();
        public static string LicenseTool_LoginPageHeader => get();
        public static string LicenseTool_LoginPageDescription => get();
        public static string LicenseTool_HostLabel => get();
        public static string LicenseTool_UserNameLabel => get();
        public static string LicenseTool_PasswordLabel => get();
        public static string LicenseTool_AsyncOperations_ConnectingToServer => get();
        public static string LicenseTool_AsyncOperations_LoadingServersList => get();
        public static string LicenseTool_AsyncOperations_ActivationInProgress => get();
        public static string LicenseTool_AsyncOperations_ActivationRequestGenerating => get();
        public static string LicenseTool_AsyncOperations_ExcludingFromDomain => get();
        public static string LicenseTool_AsyncOperations_LicenseKeyLoading => get();
        public static string LicenseTool_AsyncOperations_LicenseKeyRemoving => get();
        public static string LicenseTool_CurrentLicenseText => get();
        public static string LicenseTool_ActivationGuide => get();
        public static string LicenseTool_ActivationGuideTooltip => get();
        public static string LicenseTool_ChooseLicenseUtilityMode_ActivateButtonTitle => get();
        public static string LicenseTool_ChooseLicenseUtilityMode_DeactivateButtonTitle => get();
        public static string LicenseTool_ChooseLicenseUtilityMode_advancedModeButtonTitle => get();
        public static string LicenseTool_ChooseLicenseUtilityMode_enterSerialButtonTitle => get();
        public static string LicenseTool_ChooseLicenseUtilityMode_enterSerialButtonDescription => get();
        public static string LicenseTool_ChooseLicenseUtilityMode_DemoActivateButtonTitle => get();
        public static string LicenseTool_ChooseLicenseUtilityMode_DemoActivateButtonDescription => get();
        public static string LicenseTool_ChooseLicenseUtilityMode_ObvetixStartActivateButtonTitle => get();
        public static string LicenseTool_ChooseLicenseUtilityMode_ObvetixStartActivateButtonDescription => get();
        public static string LicenseTool_ChooseLicenseUtilityMode_LanriNixActivateButtonTitle => get();
        public static string LicenseTool_ChooseLicenseUtilityMode_LanriNixActivateButtonDescription => get();
        public static string LicenseTool_ChooseLicenseUtilityMode_MqStartLicenseNotification => get();
        public static string LicenseTool_ChooseLicenseUtilityMode_Description => get();
        public static string LicenseTool_ChooseLicenseUtilityMode_DescriptionSmartUpgrade => get();
        public static string LicenseTool_ChooseLicenseUtilityMode_DescriptionStartUpgrade => get();
        public static string LicenseTool_ChooseUtilityModeWarningDescription => get();
        public static string LicenseTool_ActivationModePageHeader => get();
        public static string LicenseTool_AdvancedModePageHeader => get();
        public static string LicenseTool_AdvancedModePageDescription => get();
        public static string LicenseTool_AdvancedMode_Description => get();
        public static string LicenseTool_AdvancedMode_loadActivationKeyButtonTitle => get();
        public static string LicenseTool_AdvancedMode_loadActivationKeyButtonDescription => get();
        public static string LicenseTool_AdvancedMode_saveActivationKeyButtonTitle => get();
        public static string LicenseTool_AdvancedMode_saveActivationKeyButtonDescription => get();
        public static string LicenseTool_AdvancedMode_renameDomainButtonTitle => get();
        public static string LicenseTool_AdvancedMode_renameDomainButtonDescription => get();
        public static string LicenseTool_AdvancedMode_excludeFromDomainButtonDescription => get();
        public static string LicenseTool_AdvancedModeDeleteLicenseKeyQuestion => get();
        public static string LicenseTool_AdvancedModeDeleteLicenseKeyQuestionCaption => get();
        public static string LicenseTool_ActivationPageHeader => get();
        public static string LicenseTool_ActivationPageDescription => get();
        public static string LicenseTool_OnlineActivationOption => get();
        public static string LicenseTool_OfflineActivationOption => get();
        public static string LicenseTool_OpenFile => get();
        public static string LicenseTool_Activation_Description => get();
        public static string LicenseTool_LanriNixStartActivation_Description => get();
        public static string LicenseTool_ActivationOfflineStatusOk => get();
        public static string LicenseTool_ActivationResultHeader => get();
        public static string LicenseTool_ActivationStatusOk => get();
        public static string LicenseTool_ActivationStatusError => get();
        public static string LicenseTool_AutoActivationFailed => get();
        public static string LicenseTool_ErrorWhilePreparingActivationRequest => get();
        public static string LicenseTool_OnlineActivationError => get();
        public static string LicenseTool_EmptyPathToSaveRequestWarning => get();
        public static string LicenseTool_WarningMessageHeader => get();
        public static string LicenseTool_ActivationRequestSavePage_pressButtonToSaveLicenseLabel => get();
        public static string LicenseTool_ActivationRequestSavePage_BottomDescription => get();
        public static string LicenseTool_ActivationRequestSavePage_BottomDescriptionFreeVersion => get();
        public static string LicenseTool_ActivationRequestSavePage_BottomDescriptionNoKey => get();
        public static string LicenseTool_DistributeActivationKeyPageDescription => get();
        public static string LicenseTool_DistributeActivationKey_Description => get();
        public static string LicenseTool_DeleteActivationKeyResultHeader => get();
        public static string LicenseTool_DeleteActivationKeyStatusOk => get();
        public static string LicenseTool_ExcludeFromDomainStatusOk => get();
        public static string LicenseTool_EmptyDomainWarning => get();
        public static string LicenseTool_RenameDomainPage_Header => get();
        public static string LicenseTool_RenameDomainPage_Description => get();
        public static string LicenseTool_RenameDomainLabel => get();
        public static string LicenseTool_RenameDomainResultHeader => get();
        public static string LicenseTool_RenameDomainStatusOk => get();
        public static string Validator_IncorrectDomainName => get();
        public static string LicenseTool_KeyFilesFilter => get();
        public static string LicenseTool_LoadKeyDialogTitle => get();
        public static string LicenseTool_SaveKeyDialogTitle => get();
        public static string LicenseTool_SaveActivationRequestDialogTitle => get();
        public static string LicenseTool_LicenseKeyLoadPage_HeaderDescription => get();
        public static string LicenseTool_LicenseKeyLoadPage_browseButton => get();
        public static string LicenseTool_LicenseKeyLoadPage_chooseBrowseLabel => get();
        public static string LicenseTool_LicenseKeyLoadPage_dragToAreaLabel => get();
        public static string LicenseTool_LicenseKeySavingPage_HeaderDescription => get();
        public static string LicenseTool_LicenseKeySavingPage_pressButtonToSaveLicenseLabel => get();
        public static string LicenseTool_LicenseKeySavingPage_goToFolderLabel => get();
        public static string LicenseTool_LicenseKeySavingPage_dragImageLabel => get();
        public static string LicenseTool_LicenseKeyDeletePage_HeaderDescription => get();
        public static string LicenseTool_LicenseKeyDeletePage_youCouldSaveLabel => get();
        public static string LicenseTool_LicenseRestrictionsPageHeader => get();
        public static string LicenseTool_LicenseRestrictionsPageDescription => get();
        public static string LicenseTool_LicenseRestrictions_Description => get();
        public static string LicenseTool_RestrictionsConfiguration_ServerNameColumnHeaderText => get();
        public static string LicenseTool_RestrictionsConfiguration_MaxAllowedCamerasColumnHeaderText => get();
        public static string LicenseTool_RestrictionsConfiguration_MaxAllowedTextColumnHeaderText => get();
        public static string LicenseTool_RestrictionsConfiguration_MomentQuestAvailabilityColumnHeaderText => get();
        public static string LicenseTool_RestrictionsConfiguration_MaxAllowedOfflineAnaliticsColumnHeaderText => get();
        public static string LicenseTool_RestrictionsConfiguration_MaxAllowedFaceRealtimeColumnHeaderText => get();
        public static string LicenseTool_RestrictionsConfiguration_MaxAllowedLPRRealtimeColumnHeaderText => get();
        public static string LicenseTool_RestrictionsConfiguration_MaxAllowedNVRColumnHeaderText => get();
        public static string LicenseTool_RestrictionsConfiguration_NeuroCounter => get();
        public static string LicenseTool_RestrictionsConfiguration_NeuroTracker => get();
        public static string LicenseTool_LanriNixStartLicenseRestrictionsPageHeader => get();
        public static string LicenseTool_LanriNixStartLicenseRestrictionsPageDescription => get();
        public static string LicenseTool_LanriNixStartCountOfCameras => get();
        public static string LicenseTool_LanriNixStartCountOfTerabytes => get();
        public static string LicenseTool_SerialNumberEnterPage_HeaderDescription => get();
        public static string LicenseTool_SerialNumberEnterPage_enterSerialLabel => get();
        public static string LicenseTool_SerialNumberEnterPage_UseCurrentSerialNumberCheckBox => get();
        public static string LicenseTool_OperationResult_Description => get();
        public static string LicenseTool_OperationResult_ActivationFailed => get();
        public static string LicenseTool_OperationResult_ActivationFailedDescription => get();
        public static string LicenseTool_OperationResult_EmptyRequestErrorDescription => get();
        public static string LicenseTool_NotEnoughModuleQuantityError => get();
        public static string LicenseTool_RequestKeyHasMoreComputers => get();
        public static string LicenseTool_ComputerFromRequestNotFoundInConfiguration => get();
        public static string LicenseTool_RequestFileHasModuleWhichNotInOrder => get();
        public static string LicenseTool_RequestFileHasMoreModulesThenInOrder => get();
        public static string LicenseTool_ConfiguriationNotFoundBySerialNumber => get();
        public static string LicenseTool_SerialNumberIsEmpty => get();
        public static string LicenseTool_SerialNumberNotFound => get();
        public static string LicenseTool_SerialNumberIsInHistory => get();
        public static string LicenseTool_SerialNumberIsExpired => get();
        public static string LicenseTool_SerialNumberIsNotActiveYet => get();
        public static string LicenseTool_ExceededModuleQuantityInConfiguration => get();
        public static string LicenseTool_ComputerNotFoundByHID => get();
        public static string LicenseTool_NotUniqueComputersInRequest => get();
        public static string LicenseTool_CantIncreaseModuleQuantityMoreThanInSystem => get();
        public static string ConnectionForm_ConnectionErrorMessageFormat(object arg0)
        {
            return string.Format(Culture, ConnectionForm_ConnectionErrorMessage, arg0);
        }
        public static string Global_ErrorWhileLoadingDataFromFileFormat(object arg0)
        {
            return string.Format(Culture, Global_ErrorWhileLoadingDataFromFile, arg0);
        }
        public static string Global_ErrorWhileSavingDataToFileFormat(object arg0)
        {
            return string.Format(Culture, Global_ErrorWhileSavingDataToFile, arg0);
        }
        public static string Global_IncorrectFilePathFormat(object arg0)
        {
            return string.Format(Culture, Global_IncorrectFilePath, arg0);
        }
        public static string HostNotInDomain_DescriptionFormat(object arg0)
        {
            return string.Format(Culture, HostNotInDomain_Description, arg0);
        }
        public static string LicenseTool_ChooseLicenseUtilityMode_DescriptionFormat(object arg0)
        {
            return string.Format(Culture, LicenseTool_ChooseLicenseUtilityMode_Description, arg0);
        }
        public static string LicenseTool_ChooseLicenseUtilityMode_DescriptionSmartUpgradeFormat(object arg0)
        {
            return string.Format(Culture, LicenseTool_ChooseLicenseUtilityMode_DescriptionSmartUpgrade, arg0);
        }
        public static string LicenseTool_ChooseLicenseUtilityMode_DescriptionStartUpgradeFormat(object arg0)
        {
            return string.Format(Culture, LicenseTool_ChooseLicenseUtilityMode_DescriptionStartUpgrade, arg0);
        }
        public static string LicenseTool_Activation_DescriptionFormat(object arg0)
        {
            return string.Format(Culture, LicenseTool_Activation_Description, arg0);
        }
        public static string LicenseTool_LanriNixStartActivation_DescriptionFormat(object arg0, object arg1)
        {
            return string.Format(Culture, LicenseTool_LanriNixStartActivation_Description, arg0, arg1);
        }
        public static string LicenseTool_ActivationRequestSavePage_BottomDescriptionFormat(object arg0)
        {
            return string.Format(Culture, LicenseTool_ActivationRequestSavePage_BottomDescription, arg0);
        }
        public static string LicenseTool_ActivationRequestSavePage_BottomDescriptionFreeVersionFormat(object arg0)
        {
            return string.Format(Culture, LicenseTool_ActivationRequestSavePage_BottomDescriptionFreeVersion, arg0);
        }
        public static string LicenseTool_ActivationRequestSavePage_BottomDescriptionNoKeyFormat(object arg0)
        {
            return string.Format(Culture, LicenseTool_ActivationRequestSavePage_BottomDescriptionNoKey, arg0);
        }
    

        // 030 LicenseTool: the wizard window's and the licence service's.
        public static string LicenseTool_Title => get();
        public static string Global_BackButton => get();
        public static string Global_NextButton => get();
        public static string Global_FinishButton => get();
        public static string LicenseTool_LicenseServiceError => get();
        public static string LicenseTool_LicenseDistributingFailedError => get();
        public static string LicenseTool_LicenseServiceErrorFormat(object arg0)
        {
            return string.Format(Culture, LicenseTool_LicenseServiceError, arg0);
        }

        // 002 BackupTool: the backup wizard's.
        public static string BackupTool_Backup_ButtonCheckAll => get();
        public static string BackupTool_Backup_ChooseFolder => get();
        public static string BackupTool_Backup_ChooseServers => get();
        public static string BackupTool_Backup_InProgress => get();
        public static string BackupTool_Backup_OperationResult_Failed => get();
        public static string BackupTool_Backup_OperationResult_Ok => get();
        public static string BackupTool_Backup_PageDescription => get();
        public static string BackupTool_Guide => get();
        public static string BackupTool_GuideTooltip => get();
        public static string BackupTool_Mode_Backup => get();
        public static string BackupTool_Mode_DomainName => get();
        public static string BackupTool_Mode_DomainUnavailable => get();
        public static string BackupTool_Mode_NumberOfHosts => get();
        public static string BackupTool_Mode_Rename => get();
        public static string BackupTool_Mode_Restore => get();
        public static string BackupTool_Mode_Revert => get();
        public static string BackupTool_Mode_Select => get();
        public static string BackupTool_RenameNotComplete => get();
        public static string BackupTool_RenameServerLabel => get();
        public static string BackupTool_RenameServerPage_Description => get();
        public static string BackupTool_RenameServerPage_Header => get();
        public static string BackupTool_RenameServerResultHeader => get();
        public static string BackupTool_RenameServerStatusFailed => get();
        public static string BackupTool_RenameServerStatusOk => get();
        public static string BackupTool_Rename_InProgress => get();
        public static string BackupTool_Restore_ChooseFile => get();
        public static string BackupTool_Restore_InProgress => get();
        public static string BackupTool_Restore_OperationResult_Failed => get();
        public static string BackupTool_Restore_OperationResult_Ok => get();
        public static string BackupTool_Restore_PageDescription => get();
        public static string BackupTool_Revert_ChooseRevision => get();
        public static string BackupTool_Revert_InProgress => get();
        public static string BackupTool_Revert_OperationResult_Failed => get();
        public static string BackupTool_Revert_OperationResult_Ok => get();
        public static string BackupTool_Revert_PageDescription => get();
        public static string BackupTool_RightsNotEnough => get();
        public static string Global_WarningCaption => get();
    }
}
