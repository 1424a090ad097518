/*
 * Keeps a lookup from component Id to its IPrerequisite, filled once in the constructor from the
 * prerequisite objects held by Program. The two delegates describe the shape of an installed-check
 * and of an install routine, matching the static methods in IsInstalledFunctions and
 * InstallFunctions.
 */
using System.Collections.Generic;
using Setup.Prerequisites;

namespace Setup
{
    public class ComponentsInfo
    {
        public delegate Constants.InstallStatus IsInstalledFunc(string exePath);

        public delegate Constants.InstallResult InstallingFunc(string path, string cmdLine);

        private readonly Dictionary<string, IPrerequisite> _componentsInfoMap;

        public ComponentsInfo()
        {
            _componentsInfoMap = new Dictionary<string, IPrerequisite>();
            fillComponentsInfo();
        }

        public IPrerequisite GetDataById(string idStr)
        {
            // An unknown Id returns null rather than throwing; keys are compared with the default
            // case-sensitive string comparison.
            return _componentsInfoMap.ContainsKey(idStr) ? _componentsInfoMap[idStr] : null;
        }

        private void fillComponentsInfo()
        {
            addPrerequisite(Program.VcRedist2008X86);

            addPrerequisite(Program.VcRedist2008X64);

            addPrerequisite(Program.VcRedist2013X86);

            addPrerequisite(Program.VcRedist2013X64);
            
            addPrerequisite(Program.VcRedist2010);
            
            addPrerequisite(Program.VcRedist2010X64);
            
            addPrerequisite(Program.VcRedist2017X86);
            
            addPrerequisite(Program.VcRedist2017X64);

            addPrerequisite(Program.GuardantX86);

            addPrerequisite(Program.GuardantX64);

            addPrerequisite(Program.Postgres);

            addPrerequisite(Program.MsiBaseProduct);

            addPrerequisite(Program.IpDriverPackX86);

            addPrerequisite(Program.IpDriverPackX64);


            addPrerequisite(Program.DetectorPackX86);

            addPrerequisite(Program.DetectorPackX64);

            addPrerequisite(Program.AcrobatReader);

            addPrerequisite(Program.RaftLauncherX86);

            addPrerequisite(Program.RaftLauncherX64);
        }

        private void addPrerequisite(IPrerequisite prerequisite)
        {
            // Dictionary.Add throws if two prerequisites share an Id, so Ids must be unique across
            // both platforms' packages.
            _componentsInfoMap.Add(prerequisite.Id, prerequisite);
        }
    } //ComponentsInfo
}
