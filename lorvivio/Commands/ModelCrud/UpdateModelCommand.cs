/*
 * Command that always fails with an Error, because update is not supported for the model object
 * type.
 */
using lorvivio.Interfaces;

namespace lorvivio.Commands.ModelCrud
{
    internal class UpdateModelCommand : ICommand
    {
        public CommandResult Execute( IBusinessLayerProvider blProvider )
        {
            return new CommandResult( ECommandResult.Error, "Object type 'model' is not supported for update command" );
        }
    }
}
