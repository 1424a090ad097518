/*
 * Replication verbs: start, stop and progress.
 */
namespace lorvivio.Parsers
{
    public static class ReplicationVerbs
    {
        public const string START = "start";
        public const string STOP = "stop";
        public const string PROGRESS = "progress";
    }
}
