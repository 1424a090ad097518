/*
 * Command that returns stored model objects as the result payload: all of them when no id is
 * given, otherwise only the entry whose key equals the id exactly.
 */
using System.Collections.Generic;
using System.Linq;
using lorvivio.Interfaces;
using lorvivio.Parsers;

namespace lorvivio.Commands.ModelCrud
{
    internal class ListModelCommand : ICommand
    {
        private IModelObjectContainer _modelObjectContainer;
        private ParsedCommandResult _parsedCommandResult;

        public ListModelCommand( IModelObjectContainer modelObjectContainer, ParsedCommandResult parsedCommandResult )
        {
            _modelObjectContainer = modelObjectContainer;
            _parsedCommandResult = parsedCommandResult;
        }

        public CommandResult Execute( IBusinessLayerProvider blProvider )
        {
            IEnumerable<KeyValuePair<string, IModelObject>> objects;
            if( string.IsNullOrEmpty( _parsedCommandResult.ObjectId ) )
                objects = _modelObjectContainer.Objects;
            else
                objects = _modelObjectContainer.Objects.Where( o => o.Key.Equals( _parsedCommandResult.ObjectId ) ).ToList();

            return new CommandResult(ECommandResult.Success, objects);
        }
    }
}
