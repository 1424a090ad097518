using garvito.ngp.Common.Backup;
using lorvivio.Interfaces;

namespace lorvivio.Commands
{
    /// <summary>
    /// Asks the provider to flush its local configuration, and turns a false return into an error
    /// result saying nothing was flushed.
    /// </summary>
    class FlushCommand : ICommand
    {
        public CommandResult Execute(IBusinessLayerProvider blProvider)
        {
            if (!blProvider.FlushLocalConfig())
            {
                return new CommandResult(ECommandResult.Error, "Nothing to flush, no operations were performed");
            }
            return new CommandResult(ECommandResult.Success);
        }
    }
}
