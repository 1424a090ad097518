/*
 * Command that starts importing archive data for a replication binding over a time range. Execute
 * resolves the host, the named archive and its replication binding, and checks that the binding's
 * source archive belongs to a DeviceIpint object. It then optionally sets the import speed, asks
 * the provider to start the job and returns the job's ticket. Setting the speed runs two more
 * commands built by the factory: an update of the camera's IP device, then a flush. Both must
 * succeed before replication starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garvito.ngp.BusinessLayer;
using garvito.ngp.BusinessLayer.Archive;
using garvito.ngp.BusinessLayer.Impl.ArchiveImpl;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using lorvivio.Domain.Replication;
using lorvivio.Interfaces;
using lorvivio.Parsers;
using lorvivio.Utility;

namespace lorvivio.Commands.Replication
{
    internal class StartReplicationCommand : ICommand
    {
        /// <summary>
        /// Word accepted instead of a number to request the highest speed; it is compared
        /// case-insensitively.
        /// </summary>
        private const string MAX_SPEED = "maximum";
        /// <summary>
        /// Allowed speed values; the set uses ordinal ignore-case comparison, so "MAXIMUM" also
        /// matches.
        /// </summary>
        private static readonly HashSet<string> SPEED_VALUES = new HashSet<string>( new[] {"1", "2", "4", "8", "16", "32", MAX_SPEED}, StringComparer.OrdinalIgnoreCase );
        /// <summary>
        /// Unix epoch; the begin and end times in the parameters are counted in seconds from it.
        /// </summary>
        private static readonly DateTime EPOCH = new DateTime( 1970, 1, 1, 0, 0, 0, 0 );

        private readonly StartReplicationParameters _parameters;
        private readonly string _host;
        private readonly ICommandFactory _factory;

        public StartReplicationCommand( StartReplicationParameters parameters, string host, ICommandFactory factory )
        {
            _parameters = parameters;
            _host = host;
            _factory = factory;
        }

        public CommandResult Execute( IBusinessLayerProvider blProvider )
        {
            IHost localhost = blProvider.GetCurrentHost( _host );
            if( localhost == null )
                return new CommandResult( ECommandResult.CriticalError, "No connection to any server" );

            // Archive names are matched with string.Equals, which is ordinal and case-sensitive.
            IArchive archive = localhost.Archives.FirstOrDefault( arch => arch.Name.Equals( _parameters.Archive ) );
            if( archive == null )
                return new CommandResult( ECommandResult.Error, string.Format( "Can't find archive with name {0}", _parameters.Archive ) );

            // Takes the first replication binding with the given name and casts it with as; a
            // missing binding and one without IOfflineAnaliticsSupported both give null and the
            // same error.
            var binding = archive.GetBindings<IReplicationArchiveBinding>( _parameters.BindingName ).FirstOrDefault() as IOfflineAnaliticsSupported;
            if( binding == null )
                return new CommandResult( ECommandResult.Error, string.Format( "Can't find binding with name {0}", _parameters.BindingName ) );

            // Only bindings whose source archive name parses to object type DeviceIpint may be
            // imported.
            if( ObjectName.Parse( ((IReplicationArchiveBinding) binding).SourceArchiveName ).ObjectType != "DeviceIpint" )
                return new CommandResult( ECommandResult.Error, "Data can be imported only from embedded storage" );

            // The speed is set only when a value was given; a failure there aborts before any
            // replication starts.
            if( !string.IsNullOrEmpty( _parameters.MaximumSpeed ) && !setImportSpeed( blProvider, localhost, _parameters.MaximumSpeed ) )
                return new CommandResult( ECommandResult.CriticalError, "Error while setting import speed" );

            try
            {
                int? result = blProvider.StartReplication( binding, convertTimeStamp( _parameters.BeginTime ), convertTimeStamp( _parameters.EndTime ) );
                // A null ticket from the provider means an import job for this binding already
                // exists.
                if( result == null )
                    return new CommandResult( ECommandResult.DuplicateImportJobError, string.Format( "Import job for '{0}' already exists", ((IArchiveBinding) binding).Name ) );
                return new CommandResult( ECommandResult.Success, new ReplicationStartResult( result.Value ) );
            }
            catch( Exception e )
            {
                // Any exception while starting is logged and turned into a generic Error, so the
                // caller still gets a result.
                Log.Error( e, "Can't start replication" );
                return new CommandResult( ECommandResult.Error, "Can't start replication because of internal error. See log for details." );
            }
        }

        /// <summary>
        /// Adds the seconds to the epoch; for example, 3600 gives one hour past the epoch.
        /// </summary>
        private static DateTime convertTimeStamp( long timestamp )
        {
            return EPOCH.AddSeconds( timestamp );
        }

        private bool setImportSpeed( IBusinessLayerProvider provider, IHost host, string speed )
        {
            if( !SPEED_VALUES.Contains( speed ) )
            {
                Log.Error( "Wrong speed value specified" );
                return false;
            }

            // "maximum" is sent as "64"; numeric values pass through unchanged, so "8" stays "8".
            string speedValue = speed.Equals( MAX_SPEED, StringComparison.OrdinalIgnoreCase ) ? "64" : speed;

            // The camera is found by an exact ordinal match of its name against the binding name,
            // so the binding must carry the camera's name.
            ICamera camera = host.Cameras.FirstOrDefault( c => c.Name.Equals( _parameters.BindingName, StringComparison.Ordinal ) );
            if( camera == null )
            {
                Log.Error( "Can't find camera for binding " + _parameters.BindingName );
                return false;
            }

            ParsedCommandResult commandInfo = new ParsedCommandResult();
            commandInfo.CommandName = CommandIds.UPDATE;
            commandInfo.ObjectType = ObjectTypes.IPINT;
            // The device name is wrapped in ^ and $, so "Cam1" becomes "^Cam1$".
            commandInfo.ObjectId = string.Format( "^{0}$", camera.IpDevice.Name );
            commandInfo.Parameters.Add( new ParameterDescriptor( "/maxRecordingPlaybackSpeed", speedValue ) );

            ICommand updateCommand = _factory.CreateCommand( commandInfo );
            // Only Success counts; any other result, including Finished, is treated as a failure.
            bool success = updateCommand.Execute( provider ).Result == ECommandResult.Success;
            if( !success )
            {
                Log.Error( "Can't update import speed" );
                return false;
            }

            // The flush must also succeed; if it fails, the speed change is reported as failed
            // even though the update ran.
            commandInfo = new ParsedCommandResult();
            commandInfo.CommandName = CommandIds.FLUSH;
            ICommand flushCommand = _factory.CreateCommand( commandInfo );
            success = flushCommand.Execute( provider ).Result == ECommandResult.Success;
            if( !success )
            {
                Log.Error( "Can't update import speed. Error while flushing configuration." );
                return false;
            }

            return true;
        }
    }
}
