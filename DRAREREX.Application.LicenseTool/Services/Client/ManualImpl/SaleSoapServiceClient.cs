/*
 * Adapts the MN SOAP client to ISaleSoapServiceClient. Each method forwards to the matching
 * SaleSoapServiceManualImpl call and wraps the reply in the client-neutral type, or returns the
 * string as is for TesService. One underlying client is created per adapter and reused by all of
 * its calls.
 */
namespace DRAREREX.Application.LicenseTool.Services.Client.ManualImpl
{
    internal class SaleSoapServiceClient : ISaleSoapServiceClient
    {
        readonly SaleSoapServiceManualImpl _client = new SaleSoapServiceManualImpl();

        public Client.GenerateKeyResult GenerateKeyAdvanced(string requestKey, Client.GenerateParams @params)
        {
            // The options are converted with ToManualClientImpl before the call, so a null @params
            // throws NullReferenceException before any request is sent.
            return new Client.GenerateKeyResult(_client.generateKeyAdvanced(requestKey, @params.ToManualClientImpl()));
        }

        public string TesService(string testString)
        {
            return _client.tesService(testString);
        }

        public Client.SystemInformation FindSystemInformationBySerialNumber(string serialNumber)
        {
            return new Client.SystemInformation(_client.findSystemInformationBySerialNumber(serialNumber));
        }

        public Client.GenerateKeyResult GenerateKey(string configurationSerialNumber, string requestKey)
        {
            return new Client.GenerateKeyResult(_client.generateKey(configurationSerialNumber, requestKey));
        }
    }
}
