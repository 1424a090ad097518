/*
 * Read-only id and value pair for one hardware entry, copied from either SOAP client's
 * SystemHardware. Both public constructors pass the two strings unchanged to the private one, so
 * nulls in the source stay null here.
 */
using AG = DRAREREX.Application.LicenseTool.Services.Client.AutogenImpl;
using MN = DRAREREX.Application.LicenseTool.Services.Client.ManualImpl;

namespace DRAREREX.Application.LicenseTool.Services.Client
{
    public class SystemHardware
    {
        public readonly string Id;
        public readonly string Value;

        public SystemHardware(AG::SystemHardware systemHardware) 
            : this(systemHardware.id, systemHardware.value)
        {
        }

        public SystemHardware(MN::SystemHardware systemHardware)
            : this(systemHardware.id, systemHardware.value)
        {
        }

        private SystemHardware(string id, string value)
        {
            Id = id;
            Value = value;
        }
    }
}
