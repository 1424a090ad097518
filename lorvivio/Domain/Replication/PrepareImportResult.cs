/*
 * Holds the device, archive, binding and source strings set by the constructor. All four
 * properties stay publicly settable afterwards.
 */
namespace lorvivio.Domain.Replication
{
    public class PrepareImportResult
    {
        public PrepareImportResult(string deviceId, string archiveId, string bindingId, string vmdaSource)
        {
            DeviceId = deviceId;
            ArchiveId = archiveId;
            BindingId = bindingId;
            VmdaSource = vmdaSource;
        }

        public string DeviceId { get; set; }
        public string ArchiveId { get; set; }
        public string BindingId { get; set; }
        public string VmdaSource { get; set; }
    }
}
