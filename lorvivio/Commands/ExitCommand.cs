using lorvivio.Interfaces;

namespace lorvivio.Commands
{
    /// <summary>
    /// Always returns a Finished result without using the provider.
    /// </summary>
    class ExitCommand : ICommand
    {
        public CommandResult Execute(IBusinessLayerProvider blProvider)
        {
            return new CommandResult(ECommandResult.Finished);
        }
    }
}
