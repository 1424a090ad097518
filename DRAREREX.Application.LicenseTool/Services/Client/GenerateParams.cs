/*
 * Holds client-neutral key-generation options, only the demo flag, and converts them into the
 * parameter type of each SOAP client implementation. Every conversion call builds a new AG or MN
 * object with the flag copied.
 */
using AG = DRAREREX.Application.LicenseTool.Services.Client.AutogenImpl;
using MN = DRAREREX.Application.LicenseTool.Services.Client.ManualImpl;
namespace DRAREREX.Application.LicenseTool.Services.Client
{
    public class GenerateParams
    {
        public readonly bool Demo;

        public GenerateParams(bool demo)
        {
            Demo = demo;
        }

        public AG::GenerateParams ToAutogenClientImpl()
        {
            return new AG::GenerateParams
                       {
                           demo = Demo
                       };
        }

        public MN::GenerateParams ToManualClientImpl()
        {
            return new MN::GenerateParams()
            {
                demo = Demo
            };
        }
    }
}
