using System;
using lorvivio.Interfaces;

namespace lorvivio.Commands
{
    public class DisconnectCommand : ICommand
    {
        public CommandResult Execute(IBusinessLayerProvider blProvider)
        {
            blProvider.CurrentHost = string.Empty;
            if (blProvider.Root != null)
            {
                blProvider.FlushLocalConfig();
                ((IDisposable)blProvider.Root).Dispose();
                blProvider.Root = null;

            }
            return new CommandResult(ECommandResult.Success);
        }
    }
}
