/*
 * Command that binds the connected domain to the cloud with the token from its parameters, and
 * turns the cloud client's result into a CommandResult.
 */
using System.Globalization;
using garvito.ngp.BusinessLayer;
using lorvivio.Domain.Cloud;
using lorvivio.Interfaces;

namespace lorvivio.Commands.Cloud
{
    public class BindDomainCommand : ICommand
    {
        private readonly BindDomainParameters _parameters;

        public BindDomainCommand ( BindDomainParameters parameters )
        {
            _parameters = parameters;
        }

        public CommandResult Execute( IBusinessLayerProvider blProvider )
        {
            // Without a root there is no connected host, so the command fails as critical before
            // touching the cloud client.
            if( blProvider.Root == null )
                return new CommandResult( ECommandResult.CriticalError, "No connecton to any host" );

            EBindDomainResult result = blProvider.Root.Domain.CloudClient.Bind( _parameters.Token );
            // AlreadyDone also counts as success, so repeating a bind is harmless and only the
            // message differs; any other result becomes an Error naming the server's value.
            if( result == EBindDomainResult.Success || result == EBindDomainResult.AlreadyDone )
                return new CommandResult( ECommandResult.Success,
                                          result == EBindDomainResult.Success ? "Domain bound to cloud" : "Domain already bound to cloud" );
            
            return new CommandResult( ECommandResult.Error, string.Format( CultureInfo.InvariantCulture, "Can't bind domain to cloud. Server returned {0}", result ) );
        }
    }
}
