namespace DRAREREX.Application.LanriNix
{
	/// <summary>The service of the client's local REST API (IHttpApi).</summary>
	public class HttpApi : IHttpApi
	{
	}
}
