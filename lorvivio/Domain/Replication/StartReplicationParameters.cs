using garvito.ngp.BusinessLayer.Replication;

namespace lorvivio.Domain.Replication
{
    /// <summary>
    /// Parameters for starting replication: archive and binding names, begin and end times as long
    /// values, and a maximum speed kept as text.
    /// </summary>
    class StartReplicationParameters
    {
        public string Archive { get; set; }

        public string BindingName { get; set; }

        public long BeginTime { get; set; }

        public long EndTime { get; set; }

        public string MaximumSpeed { get; set; }
    }
}
