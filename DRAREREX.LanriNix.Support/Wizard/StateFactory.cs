/*
 * Builds the wizard's states and, for the collection step, the list of operations that step is
 * given. Every state receives the state it came from and the factory itself, so a state can create
 * the one that follows it. CreateCollectingLogsState names the archive from the current local time
 * and builds the operations from the settings. It then hands both the archive path and an
 * OperationsExecuter over those operations to the new state. CreateFinishState takes an archive
 * path for its page.
 */
using System;
using System.Collections.Generic;
using DRAREREX.LanriNix.Support.Contracts;
using DRAREREX.LanriNix.Support.OperationExecuter;
using DRAREREX.LanriNix.Support.Operations;
using DRAREREX.LanriNix.Support.Operations.ReestrOperation;
using DRAREREX.LanriNix.Support.Wizard.Page;
using DRAREREX.LanriNix.Support.Wizard.State;
using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.BaseUtils.WindowsRegistry;
using DRAREREX.Framework.UI.Utility.Wizard.Contracts;

namespace DRAREREX.LanriNix.Support.Wizard
{
    public class StateFactory
    {
        public IState CreateSystemInformationState(IState previousState)
        {
            // The product, IP driver pack and detector pack versions are read once, when the state
            // is built.
            var page = new SystemInformationPage(RegistryHelper.GetProductVersion(),
                                                 AddonsInfo.GetIpDriverPackVersion(),
                                                 AddonsInfo.GetDetectorPackVersion());

            return new SystemInformationState(page, previousState, this);
        }

        public IState CreateFinishState(IState previousState, string archiveFilePath)
        {
            return new FinishState(new FinishPage(archiveFilePath), previousState, this);
        }

        public IState CreateCollectingLogsState(IState previousState, CollectionLogsStateSettings settings)
        {
            DateTime now = DateTime.Now;

            // Each part is zero-padded to two digits except the year, which is written in full.
            // For example, day 5 and month 3 at 9:07:03 give support_05-03- followed by the year
            // and _09-07-03.7z. Two archives made within the same second get the same name.
            var archiveFilePath = System.IO.Path.Combine(Const.Locations.ResultFolder,
                                                         String.Format("support_{0:00}-{1:00}-{2}_{3:00}-{4:00}-{5:00}.7z",
                                                                       now.Day, now.Month, now.Year,
                                                                       now.Hour, now.Minute, now.Second));

            IEnumerable<IOperation> operations = getOperations(settings, archiveFilePath);

            return new CollectingLogsState(new CollectingLogsPage(), previousState, this,
                                           new OperationsExecuter(operations), archiveFilePath);
        }

        private static IEnumerable<IOperation> getOperations(CollectionLogsStateSettings settings, string archiveFilePath)
        {
            // Creating the temp directory and preparing come first, and compression comes last.
            // Compress7ZResultOperation is the only operation given the archive path.
            var list = new List<IOperation>();

            list.Add(new CreateTempDirectoryOperation());
            list.Add(new PrepareOperation());
            list.Add(new GetModulesInfoOperation());
            list.Add(new CheckInstalledFilesOperation());
            list.Add(new GetInstalledProgramsInfoOperation());
            if (settings.AllowObvetixProcessDumpCollection)
                list.Add(new CreateObvetixProcessDumpsOperation());
            // This is always added. The security-log choice is handed to the operation rather than
            // deciding whether it is added. SaveSelfAnalyzeOperation below is handled the same
            // way.
            list.Add(new SaveWindowsEventLogOperation(settings.AllowSecurityLogCollection));
            if (settings.AllowObvetixSystemEventLogCollection)
                list.Add(new SaveObvetixSystemEventLogOperation());
            list.Add(new SaveSelfAnalyzeOperation(settings.AllowSelfAnalyzeDataCollection));
            list.Add(new SaveSysInfoOperation());
            list.Add(new CollectOpenGlVersion());
            list.Add(new CollectDxDiagInfoOperation());
            list.Add(new CollectDiskInfoOperation());
            list.Add(new CollectHkcuRegistrySectionOperation());
            list.Add(new CollectHklmRegistrySectionOperation());
            list.Add(new CollectTaoRegistrySectionOperation());
            list.Add(new CollectPsqlRegistrySectionOperation());
            list.Add(new CollectServiceRegistrySectionOperation());
            list.Add(new CollectVc8RedistRegistrySectionOperation());
            list.Add(new CopyConfigFileOperation());
            list.Add(new CopyLogAndDumpFilesOperation());
            list.Add(new CollectNetworkPortOperation());
            list.Add(new CollectChipsetInfoOperation());
            list.Add(new GetGuardantInfoOperation());
            list.Add(new Compress7ZResultOperation(archiveFilePath));

            return list;
        }
    }
}
