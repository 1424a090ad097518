/*
 * Values 0 to 3 are explicit; Cell through Satellite continue implicitly as 4 to 7.
 */
namespace garvito.ngp.BusinessLayer
{
	public enum NetworkTransportType
	{
		EAUTO = 0,
		ETCP = 1,
		EUDP = 2,
		EMULTICAST = 3,
		Cell,
		Leased,
		Other,
		Satellite
	}

}
