/*
 * Lower-case command names held in the CommandName of parsed commands; the start replication
 * command builds its update and flush commands from UPDATE and FLUSH, and REPLICATION pairs with
 * the verbs in ReplicationVerbs.
 */
namespace lorvivio.Parsers
{
    public static class CommandIds
    {
        public const string CREATE = "create";
        public const string UPDATE = "update";
        public const string LIST = "list";
        public const string DELETE = "delete";
        public const string BACKUP = "backup";
        public const string RESTORE = "restore";
        public const string FLUSH = "flush";
        public const string PREPARE_IMPORT = "prepareimport";
        public const string CONNECT = "connect";
        public const string DISCONNECT = "disconnect";
        public const string REPLICATION = "replication";
        public const string EXIT = "exit";
        public const string UNKNOWN = "unknown";
        public const string BIND = "bind";
        public const string UNBIND = "unbind";
    }
}
