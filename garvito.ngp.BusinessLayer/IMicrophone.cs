using Drarerex.Ngp.BusinessLayer.Configuration;

namespace garvito.ngp.BusinessLayer
{
	////////////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// Represents a device audio signal source.
	/// </summary>
	public interface IMicrophone : IMediaSource, IEquipmentEventComponent, IPermissionsHolder
    {
        double Gain { get; set; }
        string DecoderAccessPoint { get; }
    }
}
