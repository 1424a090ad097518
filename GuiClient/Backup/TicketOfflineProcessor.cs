using System;
using garvito.ngp.Common.Backup;

namespace GuiClient.Backup
{
    /// <summary>
    /// Works on the tickets folder of a stopped node (Path) through ngpsh, without a server;
    /// the kind of the parameters picks the operation.
    /// </summary>
    public class TicketOfflineProcessor : garvito.ngp.Common.ShellExecuter, ITicketOfflineProcessor
    {
        private readonly TicketParameters _parameters;

        public TicketOfflineProcessor(TicketParameters parameters)
        {
            _parameters = parameters;
        }

        public string Error { get; private set; }

        public string Output { get; private set; }

        public bool Exec()
        {
            string operation = "list";
            var add = _parameters as AddTicketParameters;
            if (add != null)
            {
                operation = String.Format("add {0} {1}", add.Domain, add.Endpoints);
            }
            else if (_parameters is RemoveTicketParameters)
            {
                operation = "remove";
            }
            else if (_parameters is CleanupTicketParameters)
            {
                operation = "cleanup";
            }

            string sout, serr;
            bool started = RunCommand("ngpsh",
                String.Format("--command ticket {0} \"{1}\"", operation, _parameters.Path.Replace(@"\", @"/")),
                out sout, out serr, _parameters.Node);
            Output = sout;
            Error = serr;
            return started && serr.Trim().Length == 0;
        }
    }
}
