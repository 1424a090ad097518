/*
 * Command that creates an in-memory model object of a requested type, fills it from the parsed
 * command's parameters and stores it under the command's object id. The checks run in this order:
 * id, type parameter, model creation, then adding to the container. The first failure returns an
 * Error, and in that case nothing is stored.
 */
using lorvivio.Interfaces;
using lorvivio.Parsers;
using lorvivio.Utility;

namespace lorvivio.Commands.ModelCrud
{
    public class CreateModelCommand : ICommand
    {
        private readonly ParametersParser _parametersParser;
        private readonly IModelObjectContainer _modelObjectContainer;
        private readonly ParsedCommandResult _parsedCommandResult;

        public CreateModelCommand( ParametersParser parametersParser, IModelObjectContainer modelObjectContainer, ParsedCommandResult parsedCommandResult )
        {
            _parametersParser = parametersParser;
            _modelObjectContainer = modelObjectContainer;
            _parsedCommandResult = parsedCommandResult;
        }

        public CommandResult Execute( IBusinessLayerProvider blProvider )
        {
            // The id is the container key, so it must be non-empty before anything is built.
            if( string.IsNullOrEmpty( _parsedCommandResult.ObjectId ) )
                return new CommandResult( ECommandResult.Error, "Object id is not set" );

            string modelType = getModelType();
            if( string.IsNullOrEmpty( modelType ) )
                return new CommandResult( ECommandResult.Error, "'model' parameter is not set" );

            IModelObject modelObject = ModelObjectHelper.CreateModel( modelType );
            if( modelObject == null )
                return new CommandResult( ECommandResult.Error, string.Format( "Can't create model with type '{0}'", modelType ) );

            _parametersParser.Parse( _parsedCommandResult, modelObject );
            // A false result from Add is reported as an id that already exists; the newly built
            // model is then not kept by this command.
            if( !_modelObjectContainer.Add( _parsedCommandResult.ObjectId, modelObject ) )
                return new CommandResult( ECommandResult.Error, string.Format( "Object with id '{0}' already exists", _parsedCommandResult.ObjectId ) );

            return new CommandResult( ECommandResult.Success );
        }

        /// <summary>
        /// Returns whatever TryGetValue outputs for the "type" key; the caller treats null or empty
        /// as not set.
        /// </summary>
        private string getModelType()
        {
            string modelType;
            _parsedCommandResult.TryGetValue( "type", out modelType );
            return modelType;
        }
    }
}
