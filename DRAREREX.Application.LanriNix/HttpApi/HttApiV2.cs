namespace DRAREREX.Application.LanriNix
{
	/// <summary>The service of the second version of the client's local REST API (IHttApiV2).</summary>
	public class HttApiV2 : IHttApiV2
	{
	}
}
