/*
 * Client contract for the sale SOAP service: key generation from a serial number or from advanced
 * parameters, a test call, and system information lookup by serial.
 */
namespace DRAREREX.Application.LicenseTool.Services.Client
{
	public interface ISaleSoapServiceClient
	{
		GenerateKeyResult GenerateKeyAdvanced(string requestKey, GenerateParams @params);

		string TesService(string testString);

		SystemInformation FindSystemInformationBySerialNumber(string serialNumber);

		GenerateKeyResult GenerateKey(string configurationSerialNumber, string requestKey);
	}
}
