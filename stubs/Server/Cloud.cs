// Stand-in for the node's cloud client service ("CloudClient.0/RegHelper": garvito.ru.CloudClient RegHelper),
// which binds the domain to the vendor's cloud, an outside service. It holds the cloud's address (the setting
// NGP_CLOUD_URL, else a port on this machine where no cloud listens) and, as the service does, reaches the cloud
// before it answers: an unreachable cloud is an internal error; a cloud that answers is not one the stand-in
// can speak to, so the cloud refuses. The domain is never bound here.
using System;
using System.Net.Sockets;
using garvito.ru.CloudClient;

namespace NgpServerStub
{
    public class CloudClientServant : Servant, RegHelper
    {
        private string _cloudUrl = Environment.GetEnvironmentVariable("NGP_CLOUD_URL") ?? "http://127.0.0.1:9/";
        private ProxyInfo _proxy = Idl.Fill(new ProxyInfo { Type = EProxyType.PT_NONE });

        public EDomainOperationResult Bind(string token) { return Reach(); }
        public EDomainOperationResult Unbind() { return Reach(); }
        public bool IsDomainBound() { return false; }
        public string GetCloudUrl() { lock (this) return _cloudUrl; }
        public void UpdateCloudUrl(string cloudUrl) { lock (this) _cloudUrl = cloudUrl; }
        public bool UpdateProxySettings(ProxyInfo info) { lock (this) _proxy = Idl.Fill(info); return true; }

        public ConnectionInfo GetConnectionInfo()
        {
            lock (this)
                return Idl.Fill(new ConnectionInfo { CloudUrl = _cloudUrl, ProxyInfo = _proxy });
        }

        private EDomainOperationResult Reach()
        {
            var url = new Uri(GetCloudUrl());
            try
            {
                using (var client = new TcpClient())
                {
                    if (!client.ConnectAsync(url.Host, url.Port).Wait(TimeSpan.FromSeconds(5)))
                        return EDomainOperationResult.DR_INTERNAL_ERROR;
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("NgpServerStub: the cloud {0} is unreachable: {1}", url, e.GetBaseException().Message);
                return EDomainOperationResult.DR_INTERNAL_ERROR;
            }
            return EDomainOperationResult.DR_CLOUD_ERROR;
        }
    }
}
