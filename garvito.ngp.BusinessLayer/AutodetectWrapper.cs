/*
 * Carries the results of a device autodetect. AutodetectInfo holds the brand, address, port and
 * credentials that were found. AutodetectFinishedEventArgs wraps that info together with the
 * outcome state and a device factory method. All values are fixed by the constructors and
 * read-only afterwards.
 */
using System;

namespace garvito.ngp.BusinessLayer
{
    public class AutodetectInfo
    {
        public AutodetectInfo(String brand, String ipAddress, UInt16 port, String login, String password)
        {
            Brand = brand;
            IpAddress = ipAddress;
            Port = port;
            Login = login;
            Password = password;
        }

        public String Brand { get; private set; }

        public String IpAddress { get; private set; }

        /// <summary>
        /// UInt16 keeps the port within 0 to 65535.
        /// </summary>
        public UInt16 Port { get; private set; }

        public String Login { get; private set; }

        public String Password { get; private set; }
    }

    public class AutodetectFinishedEventArgs : EventArgs
    {
        public AutodetectFinishedEventArgs(AutodetectInfo autodetectInfo, AutodetectState state, IConfigurableFactoryMethod deviceFactoryMethod)
        {
            this.AutodetectInfo = autodetectInfo;
            State = state;
            DeviceFactoryMethod = deviceFactoryMethod;
        }

        public AutodetectInfo AutodetectInfo { get; private set; }

        public AutodetectState State { get; private set; }

        public IConfigurableFactoryMethod DeviceFactoryMethod { get; private set; }
    }
}
