/*
 * Condition data: a storage name, a volume name and a VolumeInformation health case.
 */
using garvito.ngp.BusinessLayer.Archive;

namespace garvito.ngp.BusinessLayer
{
    public interface IVolumeHealthCondition
    {
        string Storage { get; set; }
        string Volume { get; set; }
        VolumeInformation.VolumeHealthCase Health { get; set; }
    }
}
