/*
 * Chooses the SOAP client implementation by platform: the MN client under Unix, otherwise the AG
 * client. Each MakeNew call returns a new instance, so callers do not share client state.
 */
using AG = DRAREREX.Application.LicenseTool.Services.Client.AutogenImpl;
using MN = DRAREREX.Application.LicenseTool.Services.Client.ManualImpl;
using DRAREREX.Framework.Utility.Portability;

namespace DRAREREX.Application.LicenseTool.Services.Client
{
    internal class SaleSoapServiceClientFactory
    {
        public static ISaleSoapServiceClient MakeNew()
        {
            if (PortabilityUtils.IsRunUnderUnix)
            {
                return new MN::SaleSoapServiceClient();
            }
            return new AG::SaleSoapServiceClient();
        }
    }
}
