using lorvivio.Attributes;

namespace lorvivio.Domain
{
    /// <summary>
    /// Parameters of 'connect host[:port]': how long to retry (seconds) and the address to reach the
    /// host at when its name is not one. Both may be left out.
    /// </summary>
    [AllowEmptyParameterList]
    public class ConnectModel
    {
        public int? Timeout { get; set; }

        public string IpAddress { get; set; }
    }
}
