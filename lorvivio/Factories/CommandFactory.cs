/*
 * Turns a parsed console command into an executable ICommand. It is exported through MEF and built
 * from injected parsers, the model object container and persistent storage. CreateCommand
 * dispatches on the lowercased command name and, for several commands, on the object type or verb.
 * Unknown names become a NullCommand, and rejected object types or verbs become a
 * ReportErrorCommand. Commands that take a parameter object go through buildAbstractCommand, which
 * fills a fresh parameter instance from the parsed input and then creates the command by
 * reflection with a per-command argument list.
 */
using System;
using System.ComponentModel.Composition;
using System.Runtime.CompilerServices;

using lorvivio.Interfaces;
using lorvivio.Commands;
using lorvivio.Parsers;
using lorvivio.Commands.ModelCrud;
using lorvivio.Commands.Vmda;
using lorvivio.Commands.Replication;
using lorvivio.Domain;
using lorvivio.Domain.Cloud;
using lorvivio.Domain.Replication;
using lorvivio.Commands.Cloud;
using garvito.ngp.Common.Backup;
using garvito.ngp.Common.Logging;

namespace lorvivio.Factories
{
    [Export(typeof(ICommandFactory))]
    public class CommandFactory : ICommandFactory
    {
        private readonly ParametersParser _parametersParser;
        private readonly EquipmentParser _equipmentParser;
        private readonly IModelObjectContainer _modelObjectContainer;
        private readonly IPersistentStorage _storage;
        /// <summary>
        /// Object type compared against in create, update, list and delete; only delete ignores its
        /// case.
        /// </summary>
        private const string OBJECT_TYPE_MODEL = "model";
        /// <summary>
        /// Name of the optional flag read when building the replication progress command.
        /// </summary>
        private const string UPDATE_CACHE_PARAM = "updateCache";

        [ImportingConstructor]
        public CommandFactory(ParametersParser parametersParser, 
            EquipmentParser equipmentParser, IModelObjectContainer modelObjectContainer, IPersistentStorage storage)
        {
            _parametersParser = parametersParser;
            _equipmentParser = equipmentParser;
            _modelObjectContainer = modelObjectContainer;
            _storage = storage;
        }
        
        public ICommand CreateCommand(ParsedCommandResult commandInfo)
        {
            // Command names match in any case, so "Connect" and "CONNECT" both reach the connect
            // branch; object types and verbs are checked inside each branch.
            switch(commandInfo.CommandName.ToLower())
            {
                case "connect":
                    return buildConnectCommand(commandInfo);
                case "disconnect":
                    return new DisconnectCommand();
                case "create":
                    return buildCreateCommand(commandInfo);
                case "update":
                    return buildUpdateCommand(commandInfo);
                case "list":
                    return buildListCommand(commandInfo);
                case "delete":
                    return buildRemoveCommand(commandInfo);
                case "backup":
                    // Backup and restore accept only the "configuration" object type, and their
                    // constructors receive just the parsed parameters.
                    return buildConfigurationCommand<BackupCommand, BackupParameters>(commandInfo);
                case "restore":
                    return buildConfigurationCommand<RestoreCommand, RestoreParameters>(commandInfo);
                case "exit":
                    return new ExitCommand();
                case "flush":
                    return new FlushCommand();
                case "prepareimport":
                    // Besides parameters and host, this command's constructor also gets the
                    // storage and the factory itself.
                    return buildPrepareImportCommand<PrepareImportCommand, PrepareImportParameters>(commandInfo);
                case "replication":
                    return buildReplicationCommand(commandInfo);
                case "bind":
                    // Only the "cloud" object type, in any case, is accepted; the bind command's
                    // constructor receives just its parsed parameters.
                    if (commandInfo.ObjectType.Equals("cloud", StringComparison.OrdinalIgnoreCase))
                    {
                        return buildAbstractCommand<BindDomainCommand, BindDomainParameters>(commandInfo, prms => new object[]{prms});
                    }
                    
                    return new ReportErrorCommand("bind", "Wrong object type");
                case "unbind":
                    if (commandInfo.ObjectType.Equals("cloud", StringComparison.OrdinalIgnoreCase))
                    {
                        return new UnbindDomainCommand();
                    }

                    return new ReportErrorCommand("unbind", "Wrong object type");
                default:
                    // Anything unrecognised is handed to NullCommand together with the whole
                    // parsed input rather than failing here.
                    return new NullCommand(commandInfo);
            }
        }

        private ICommand buildConnectCommand(ParsedCommandResult commandInfo)
        {
            // The array is matched against constructors by reflection, so ConnectCommand needs one
            // taking the parameters and then the host, in that order.
            return buildAbstractCommand<ConnectCommand, ConnectModel>(commandInfo, prms => new object[]{prms, commandInfo.Host});
        }

        private ICommand buildCreateCommand(ParsedCommandResult commandInfo)
        {
            // Ordinal match: only the exact lowercase "model" picks the model variant, and "Model"
            // falls through to CreateCommand.
            if (commandInfo.ObjectType.Equals(OBJECT_TYPE_MODEL, StringComparison.Ordinal))
            {
                return new CreateModelCommand(_parametersParser, _modelObjectContainer, commandInfo);
            }

            return new CreateCommand(_parametersParser, commandInfo);
        }

        private ICommand buildUpdateCommand(ParsedCommandResult commandInfo)
        {
            if (commandInfo.ObjectType.Equals(OBJECT_TYPE_MODEL, StringComparison.Ordinal))
            {
                // The model update command takes no arguments, unlike the other model commands.
                return new UpdateModelCommand();
            }

            return new UpdateCommand(_parametersParser, _modelObjectContainer, commandInfo);
        }

        private ICommand buildListCommand(ParsedCommandResult commandInfo)
        {
            if (commandInfo.ObjectType.Equals(OBJECT_TYPE_MODEL, StringComparison.Ordinal))
            {
                return new ListModelCommand(_modelObjectContainer, commandInfo);
            }

            return new ListCommand(commandInfo, _equipmentParser);
        }

        private ICommand buildRemoveCommand(ParsedCommandResult commandInfo)
        {
            // Unlike create, update and list, delete matches "model" ignoring case; "vmdadata" is
            // cleared by object id and host without going through the parameter parser.
            if (commandInfo.ObjectType.Equals(OBJECT_TYPE_MODEL, StringComparison.OrdinalIgnoreCase))
            {
                return new DeleteModelCommand(_modelObjectContainer, commandInfo);
            }

            if (commandInfo.ObjectType.Equals("vmdadata", StringComparison.OrdinalIgnoreCase))
            {
                return new ClearVmdaDataCommand(commandInfo.ObjectId, commandInfo.Host);
            }

            return new DeleteCommand(_parametersParser, commandInfo);
        }

        private ICommand buildReplicationCommand(ParsedCommandResult commandInfo)
        {
            // Replication branches on the verb: start parses parameters, stop needs only the
            // object id, and progress needs a numeric token.
            if (commandInfo.Verb.Equals("start", StringComparison.OrdinalIgnoreCase))
            {
                return buildCommand<StartReplicationCommand, StartReplicationParameters>(commandInfo);
            }

            if (commandInfo.Verb.Equals("stop", StringComparison.OrdinalIgnoreCase))
            {
                return new StopReplicationCommand(commandInfo.ObjectId);
            }

            if (commandInfo.Verb.Equals("progress", StringComparison.OrdinalIgnoreCase))
            {
                int token;
                // The object id must parse as an int, e.g. "42"; "abc" or an empty id yields an
                // error naming the bad token.
                if (int.TryParse(commandInfo.ObjectId, out token))
                {
                    var updateCache = false;
                    // The flag is optional. When it is absent, or has a value bool.TryParse
                    // rejects such as "yes", it stays false; "True" or "false" in any case is
                    // accepted.
                    var param = commandInfo[UPDATE_CACHE_PARAM];
                    if (param != null)
                    {
                        bool.TryParse(param.Value, out updateCache);
                    }
                    return new GetReplicationProgressCommand(token, commandInfo.Host, updateCache);
                }

                return new ReportErrorCommand(commandInfo.CommandName, string.Format("Wrong token {0}", commandInfo.ObjectId));
            }

            var msg = string.Format("Wrong replication verb {0}", commandInfo.Verb);
            return new ReportErrorCommand(commandInfo.CommandName, msg);
        }

        private ICommand buildCommand<TCommand, TParams>(ParsedCommandResult commandInfo)
            where TCommand : ICommand
            where TParams : new()
        {
            // The factory passes itself as the third constructor argument, after the parameters
            // and host.
            return buildAbstractCommand<TCommand, TParams>(commandInfo, prms => new object[] {prms, commandInfo.Host, this});
        }

        private ICommand buildPrepareImportCommand<TCommand, TParams>(ParsedCommandResult commandInfo)
            where TCommand : ICommand
            where TParams : new()
        {
            return buildAbstractCommand<TCommand, TParams>(commandInfo,
                prms => new object[] { prms, commandInfo.Host, _storage, this });
        }

        private ICommand buildConfigurationCommand<TCommand, TParams>(ParsedCommandResult commandInfo)
            where TCommand : ICommand
            where TParams : new()
        {
            // Checked before parsing, so a wrong object type is reported by name rather than as a
            // list of supported parameters.
            if (!commandInfo.ObjectType.Equals("configuration", StringComparison.OrdinalIgnoreCase))
            {
                return new ReportErrorCommand(commandInfo.CommandName,
                    string.Format("Wrong object type '{0}'", commandInfo.ObjectType));
            }

            return buildAbstractCommand<TCommand, TParams>(commandInfo, prms => new object[] { prms });
        }

        /// <summary>
        /// Shared path for parameterised commands: getCtorArgs decides the constructor argument
        /// list from the filled parameter object.
        /// </summary>
        private ICommand buildAbstractCommand<TCommand, TParams>(ParsedCommandResult commandInfo, Func<TParams, object[]> getCtorArgs) 
            where TCommand : ICommand
            where TParams : new()
        {
            var commandParams = new TParams();
            // Parse fills commandParams from commandInfo; a false return skips creation and goes
            // straight to the error listing the parameters TParams supports.
            if (_parametersParser.Parse(commandInfo, commandParams))
            {
                try
                {
                    // Activator picks the TCommand constructor matching the array; no matching
                    // constructor, or one that throws, raises an exception here.
                    return Activator.CreateInstance(typeof (TCommand), getCtorArgs(commandParams)) as ICommand;
                }
                catch (Exception ex)
                {
                    // After logging, control falls through to the same error as a failed parse, so
                    // a construction failure is reported as invalid parameters.
                    Log.Error(ex, "Can't create command {0}", commandInfo.CommandName);
                }
            }

            var error = string.Format("No valid parameters for command {0}. Supported parameters are {1}", commandInfo.CommandName,
                string.Join(", ", _parametersParser.GetParameterList<TParams>()));

            return new ReportErrorCommand(commandInfo.CommandName, error);
        }
    }
}
