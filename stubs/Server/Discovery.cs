// Stand-in for the vendor server's serial port discovery (garvito.ru.Discovery.SerialPortDiscovery,
// "PortDiscovery.0/Discovery"), which a host asks for the node's serial ports and GSM modems: the serial
// ports are this machine's (the tty devices the kernel backs with hardware); the stand-in probes no modem.
using System.IO;
using System.Linq;
using garvito.ru.Discovery;
using Newtonsoft.Json;

namespace NgpServerStub
{
    public class SerialPortDiscoveryServant : Servant, SerialPortDiscovery
    {
        public string GetPorts()
        {
            var ports = Directory.Exists("/sys/class/tty")
                ? Directory.GetDirectories("/sys/class/tty").Where(d => Directory.Exists(Path.Combine(d, "device")))
                    .Select(d => "/dev/" + Path.GetFileName(d)).OrderBy(p => p)
                : Enumerable.Empty<string>();
            return JsonConvert.SerializeObject(new { data = ports.Select(p => new { name = p }) });
        }

        public string GetGSMPorts()
        {
            return JsonConvert.SerializeObject(new { data = new object[0] });
        }
    }
}
