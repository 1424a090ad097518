/*
 * Strategy contract that returns an activation request string for a given product id.
 */
namespace DRAREREX.Application.LicenseTool.Contracts
{
	public interface IReceivingActivationRequestStrategy
	{
		string GetRequest(string productId);
	}
}
