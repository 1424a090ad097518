/*
 * Client-neutral result of a system lookup by serial number, built from either SOAP client's
 * SystemInformation. Common modules and computers are wrapped element by element, with each
 * computer wrapping its own hardware and modules, and the system type is wrapped as well. ErrorKey
 * is copied unchanged. A null commonModules or computers collection makes Select throw, and a null
 * systemType fails inside the SystemType wrapper when its id is read.
 */
using System.Linq;
using AG = DRAREREX.Application.LicenseTool.Services.Client.AutogenImpl;
using MN = DRAREREX.Application.LicenseTool.Services.Client.ManualImpl;

namespace DRAREREX.Application.LicenseTool.Services.Client
{
    public class SystemInformation
    {
        public readonly SystemModule[] CommonModules;
        public readonly SystemComputer[] Computers;
        public readonly string ErrorKey;
        public readonly SystemType SystemType;

        public SystemInformation(AG::SystemInformation systemInformation) 
            : this(systemInformation.commonModules.Select(e => new SystemModule(e)),
                    systemInformation.computers.Select(e => new SystemComputer(e)), systemInformation.errorKey,
                    new SystemType(systemInformation.systemType))
        {
        }

        public SystemInformation(MN::SystemInformation systemInformation)
            : this(systemInformation.commonModules.Select(e => new SystemModule(e)),
                    systemInformation.computers.Select(e => new SystemComputer(e)), systemInformation.errorKey,
                    new SystemType(systemInformation.systemType))
        {
        }

        private SystemInformation(
            System.Collections.Generic.IEnumerable<SystemModule> commonModules, 
            System.Collections.Generic.IEnumerable<SystemComputer> computers, string errorKey, SystemType systemType)
        {
            // ToArray runs the deferred projections here, so any failure in a nested wrapper
            // surfaces during construction and not on later access.
            CommonModules = commonModules.ToArray();
            Computers = computers.ToArray();
            ErrorKey = errorKey;
            SystemType = systemType;
        }
    }
}
