/*
 * Implements IConnectionInfo with nothing set. Every string property stays null and LANPort stays
 * 0. IpDevice returns an instance of it when no connection-info offer matches the device, so
 * callers get an object rather than null but must still allow for null fields.
 */
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class EmptyConnectionInfo : IConnectionInfo
    {
        public string Vendor
        {
            get;
            private set;
        }

        public string Model
        {
            get;
            set;
        }

        public string Firmware
        {
            get;
            private set;
        }

        public string DriverName
        {
            get;
            private set;
        }

        public string DriverVersion
        {
            get;
            private set;
        }

        public string LANAddress
        {
            get;
            private set;
        }

        public ushort LANPort
        {
            get;
            private set;
        }

        public string MACAddress
        {
            get;
            private set;
        }
    }
}
