/*
 * Contract SaleService implements: key generation from an activation request, and system
 * information lookup by serial number.
 */
using DRAREREX.Application.LicenseTool.Services.Client;

namespace DRAREREX.Application.LicenseTool.Contracts
{
	public interface ISaleService
	{
		string GenerateKey(string productId, bool isDemo, string activationRequest);

		SystemInformation FindSystemInformationBySerialNumber(string serialNumber);
	}
}
