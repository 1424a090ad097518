/*
 * Plain proxy configuration: type, endpoint and login credentials, all in public settable fields.
 */
using System;


namespace garvito.ngp.BusinessLayer
{
    public class ProxySettings
    {
        public ECloudProxyType Type;
        public string     Endpoint;
        public string     Login;
        public string     Password;
    }
}
