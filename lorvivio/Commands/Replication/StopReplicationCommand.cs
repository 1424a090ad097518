/*
 * Command that stops a replication job identified by the numeric ticket returned when the job was
 * started.
 */
using lorvivio.Domain.Replication;
using lorvivio.Interfaces;

namespace lorvivio.Commands.Replication
{
    internal class StopReplicationCommand : ICommand
    {
        private readonly string _token;

        public StopReplicationCommand(string token)
        {
            _token = token;
        }

        public CommandResult Execute( IBusinessLayerProvider blProvider )
        {
            int ticket;
            // The token must parse as an int: a non-numeric token is an Error, while a numeric
            // token the provider does not know is a NotFoundError.
            if( !int.TryParse( _token, out ticket ) )
                return new CommandResult( ECommandResult.Error, "Wrong token. Number expected." );

            if ( !blProvider.StopReplication(ticket) )
                return new CommandResult( ECommandResult.NotFoundError, "Wrong token" );

            return new CommandResult( ECommandResult.Success );
        }
    }
}
