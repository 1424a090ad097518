/*
 * States of a storage volume, returned through the out parameter of IArchive.QueryVolumeStatus.
 */
namespace garvito.ngp.BusinessLayer
{
	public enum VolumeStatus
	{
		VS_Unloaded,
		VS_Loaded,
		VS_Formatting,
		VS_Opening,
		VS_Error,
		VS_Ready,
	}
}
