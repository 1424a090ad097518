namespace lorvivio.Domain.Cloud
{
    /// <summary>
    /// Holds a single Token string for the domain bind operation.
    /// </summary>
    public class BindDomainParameters
    {
        public string Token { get; set; }
    }
}
