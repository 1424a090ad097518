using System.ServiceModel;

namespace DRAREREX.Application.LanriNix
{
	/// <summary>
	/// The client's local REST API (Program starts it at http://localhost:RestApiPort). Nothing in the code names an
	/// operation of it, so the contract holds none.
	/// </summary>
	[ServiceContract]
	public interface IHttpApi
	{
	}
}
