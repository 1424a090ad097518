/*
 * Command that unbinds the connected domain from the cloud; it follows the same steps as the bind
 * command but takes no parameters.
 */
using System.Globalization;
using garvito.ngp.BusinessLayer;
using lorvivio.Interfaces;

namespace lorvivio.Commands.Cloud
{
    public class UnbindDomainCommand : ICommand
    {
        public CommandResult Execute( IBusinessLayerProvider blProvider )
        {
            // A missing root means there is no host connection, and this is reported as a critical
            // error.
            if ( blProvider.Root == null )
                return new CommandResult( ECommandResult.CriticalError, "No connecton to any host" );

            EBindDomainResult result = blProvider.Root.Domain.CloudClient.Unbind();
            // AlreadyDone maps to success, so unbinding a domain that is already unbound still
            // succeeds; other results become an Error with the value formatted invariantly.
            if ( result == EBindDomainResult.Success || result == EBindDomainResult.AlreadyDone )
                return new CommandResult( ECommandResult.Success,
                                          result == EBindDomainResult.Success ? "Domain unbound from cloud" : "Domain already unbound from cloud" );

            return new CommandResult( ECommandResult.Error, string.Format( CultureInfo.InvariantCulture,
                                                                           "Can't unbind domain from cloud. Server returned {0}",
                                                                           result ) );
        }
    }
}
