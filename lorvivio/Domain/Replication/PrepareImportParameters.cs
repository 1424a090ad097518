using lorvivio.Enums;
using lorvivio.Interfaces;

namespace lorvivio.Domain.Replication
{
    public class PrepareImportParameters
    {
        /// <summary>
        /// full url to the devices service
        /// </summary>
        public string ServiceAddress { get; set; }

        /// <summary>
        /// device identifier
        /// </summary>
        public string DeviceGuid { get; set; }

        /// <summary>
        /// user external login
        /// </summary>
        public string ExtLogin { get; set; }

        /// <summary>
        /// user private login
        /// </summary>
        public string Login { get; set; }

        /// <summary>
        /// user password
        /// </summary>
        public string Password { get; set; }

        public ushort? Port { get; set; }

        public int ArchiveSize { get; set; }

        public EImportDetectorType DetectorType { get; set; }

        public string PathToArchive { get; set; }

        public bool EnableLiveVideo { get; set; }

        public bool IsValid()
        {
            return !string.IsNullOrEmpty(ServiceAddress) &&
                   !string.IsNullOrEmpty(DeviceGuid) &&
                   (!string.IsNullOrEmpty(Login) || !string.IsNullOrEmpty(ExtLogin));
        }
    }
}
