/*
 * Base for backup processors. It keeps the sponsor endpoints and typed parameters given at
 * construction, and inherits ShellExecuter so subclasses can launch commands.
 */
using garvito.ngp.Common.Backup;

namespace GuiClient.Backup
{
    public abstract class ProcessorBase<TParams> : garvito.ngp.Common.ShellExecuter
        where TParams : BackupParameters
    {
        protected string _sponsorEndpoints;

        /// <summary>
        /// The private setter means it is assigned only in the constructor.
        /// </summary>
        protected TParams Parameters { get; private set; }

        /// <summary>
        /// ProcessorBase contructor
        /// </summary>
        protected ProcessorBase(TParams parameters, string sponsorEndpoints)
        {
            _sponsorEndpoints = sponsorEndpoints;
            Parameters = parameters;
        }
    }
}
