using System.ServiceModel;

namespace DRAREREX.Application.LicenseTool.Services.Client.AutogenImpl
{
    /// <summary>The sale service's client on Windows: WCF's generated client at the service's address (SaleServiceSettings).</summary>
    internal class SaleSoapServiceClient : ISaleSoapServiceClient
    {
        private readonly SaleSoapServiceImplClient _client =
            new SaleSoapServiceImplClient(new BasicHttpBinding(), new EndpointAddress(SaleServiceSettings.Url));

        public Client.GenerateKeyResult GenerateKeyAdvanced(string requestKey, Client.GenerateParams @params)
        {
            return new Client.GenerateKeyResult(_client.generateKeyAdvanced(requestKey, @params.ToAutogenClientImpl()));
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
