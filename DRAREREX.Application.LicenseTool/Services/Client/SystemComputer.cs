/*
 * Client-neutral copy of one computer in a system description, built from either SOAP client's
 * SystemComputer. The public constructors project hardware and module entries into SystemHardware
 * and SystemModule wrappers lazily. The private constructor runs those projections once with
 * ToArray, so the wrappers are created a single time and the arrays don't follow later changes to
 * the source. A null hardwares or modules collection in the source makes Select throw, and name
 * and osVersion are copied unchanged.
 */
using System.Linq;
using AG = DRAREREX.Application.LicenseTool.Services.Client.AutogenImpl;
using MN = DRAREREX.Application.LicenseTool.Services.Client.ManualImpl;

namespace DRAREREX.Application.LicenseTool.Services.Client
{
    public class SystemComputer
    {
        public readonly SystemHardware[] Hardwares;
        public readonly SystemModule[] Modules;
        public readonly string Name;
        public readonly string OsVersion;

        public SystemComputer(AG::SystemComputer systemComputer)
            : this(systemComputer.hardwares.Select(e => new SystemHardware(e)),
                systemComputer.modules.Select(e => new SystemModule(e)), systemComputer.name,
                systemComputer.osVersion)
        {
        }

        public SystemComputer(MN::SystemComputer systemComputer)
            : this(systemComputer.hardwares.Select(e => new SystemHardware(e)),
                systemComputer.modules.Select(e => new SystemModule(e)), systemComputer.name,
                systemComputer.osVersion)
        {
        }

        private SystemComputer(System.Collections.Generic.IEnumerable<SystemHardware> hardwares,
            System.Collections.Generic.IEnumerable<SystemModule> modules, string name, string osVersion)
        {
            Hardwares = hardwares.ToArray();
            Modules = modules.ToArray();
            Name = name;
            OsVersion = osVersion;
        }
    }
}
