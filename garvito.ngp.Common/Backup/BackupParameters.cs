/*
 * Plain option bags for backup, restore and offline ticket operations, handed to the processor
 * factory in the same namespace. The backup and restore bags switch every work area on by default,
 * and restore also deletes local and shared data unless told otherwise. The ticket bags differ
 * mostly by runtime type; only the add variant carries extra domain and endpoint text.
 */
namespace garvito.ngp.Common.Backup
{
    public class BackupParameters
    {
        public string File { get; set; }
        public string Host { get; set; }
        public bool WorkLocal { get; set; }
        public bool WorkShared { get; set; }
        public bool WorkLicense { get; set; }
        public bool WorkTickets { get; set; }
        public bool WorkVersionInfo { get; set; }
        public BackupParameters()
        {
            WorkLocal = true;
            WorkShared = true;
            WorkLicense = true;
            WorkTickets = true;
            WorkVersionInfo = true;
        }
    }

    public class RestoreParameters : BackupParameters
    {
        public bool DeleteLocal { get; set; }
        public bool DeleteShared { get; set; }
        public RestoreParameters()
        {
            DeleteLocal = true;
            DeleteShared = true;
        }
    }

    public class TicketParameters
    {
        public string Path { get; set; }
        public string Node { get; set; }
    }

    public class CleanupTicketParameters : TicketParameters
    {
    }

    public class AddTicketParameters : TicketParameters
    {
        public string Domain { get; set; }
        public string Endpoints { get; set; }
    }

    public class RemoveTicketParameters : TicketParameters
    {
    }

    public class ListTicketParameters : TicketParameters
    {
    }

}
