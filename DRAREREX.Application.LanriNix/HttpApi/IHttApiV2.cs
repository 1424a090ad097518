using System.ServiceModel;

namespace DRAREREX.Application.LanriNix
{
	/// <summary>
	/// The second version of the client's local REST API (Program starts it under /v2 of IHttpApi's address).
	/// Nothing in the code names an operation of it, so the contract holds none.
	/// </summary>
	[ServiceContract]
	public interface IHttApiV2
	{
	}
}
