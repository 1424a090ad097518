/*
 * A single executable command that returns a CommandResult using the provider it is given.
 */
namespace lorvivio.Interfaces
{
    public interface ICommand
    {
        CommandResult Execute( IBusinessLayerProvider blProvider );
    }
}
