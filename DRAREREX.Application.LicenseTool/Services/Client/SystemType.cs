/*
 * Wraps the system type id from either SOAP client's SystemType into a client-neutral object; the
 * id string is copied as is, and a null source throws when its id is read.
 */
using AG = DRAREREX.Application.LicenseTool.Services.Client.AutogenImpl;
using MN = DRAREREX.Application.LicenseTool.Services.Client.ManualImpl;

namespace DRAREREX.Application.LicenseTool.Services.Client
{
    public class SystemType
    {
        public readonly string Id;

        public SystemType(AG::SystemType systemType) 
            : this(systemType.id)
        {
        }

        public SystemType(MN::SystemType systemType)
            : this(systemType.id)
        {
        }

        private SystemType(string id)
        {
            Id = id;
        }
    }
}
