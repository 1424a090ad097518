/*
 * Clears the current host, flushes local config and drops the root if one is set, and always
 * reports success.
 */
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
                // Flush runs while Root is still set, before the provider disposes it.
                blProvider.FlushLocalConfig();
                blProvider.Root = null; // the provider unsubscribes from the root, then disposes it

            }
            return new CommandResult(ECommandResult.Success);
        }
    }
}
