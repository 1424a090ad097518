/*
 * Read-only module entry from either SOAP client: a module type with its activated and
 * non-activated quantities. The quantities are kept as the strings received and nothing here
 * parses them, so any caller needing numbers must convert them and deal with text that doesn't
 * parse.
 */
using AG = DRAREREX.Application.LicenseTool.Services.Client.AutogenImpl;
using MN = DRAREREX.Application.LicenseTool.Services.Client.ManualImpl;

namespace DRAREREX.Application.LicenseTool.Services.Client
{
    public class SystemModule
    {
        public readonly string ActivatedQuantity;
        public readonly string NonActivatedQuantity;
        public readonly string Type;

        public SystemModule(AG::SystemModule systemModule) 
            : this(systemModule.activatedQuantity, systemModule.nonActivatedQuantity, systemModule.type)
        {
        }

        public SystemModule(MN::SystemModule systemModule)
            : this(systemModule.activatedQuantity, systemModule.nonActivatedQuantity, systemModule.type)
        {
        }

        private SystemModule(string activatedQuantity, string nonActivatedQuantity, string type)
        {
            ActivatedQuantity = activatedQuantity;
            NonActivatedQuantity = nonActivatedQuantity;
            Type = type;
        }
    }
}
