/*
 * Command that removes the model object stored under the parsed command's id from the shared
 * container.
 */
using lorvivio.Interfaces;
using lorvivio.Parsers;

namespace lorvivio.Commands.ModelCrud
{
    internal class DeleteModelCommand : ICommand
    {
        private IModelObjectContainer _modelObjectContainer;
        private ParsedCommandResult _parsedCommandResult;

        public DeleteModelCommand( IModelObjectContainer modelObjectContainer, ParsedCommandResult parsedCommandResult )
        {
            _modelObjectContainer = modelObjectContainer;
            _parsedCommandResult = parsedCommandResult;
        }
        public CommandResult Execute( IBusinessLayerProvider blProvider )
        {
            // A false result from Remove means no object had that id, and it is reported as
            // NotFoundError rather than as a general Error.
            if( !_modelObjectContainer.Remove(_parsedCommandResult.ObjectId) )
                return new CommandResult( ECommandResult.NotFoundError, string.Format( "Object with id '{0}' doesn't exists", _parsedCommandResult.ObjectId ) );

            return new CommandResult( ECommandResult.Success );
        }
    }
}
