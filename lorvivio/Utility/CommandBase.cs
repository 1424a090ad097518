/*
 * Base for commands that act on one kind of configuration object. Execute first checks that there
 * is a root and a domain. It then maps the parsed ObjectType string to a handler and runs it
 * between BeginUpdateLocalConfig and EndUpdateLocalConfig, so End runs even when the handler
 * throws. Host-bound object kinds go through processOnHost, which resolves the target host before
 * the subclass's Handle method is called. User, role and rule handlers get the provider directly.
 * Instances are not thread safe.
 */
using lorvivio.Parsers;
using System;
using System.Collections.Generic;
using System.Linq;
using lorvivio.Interfaces;
using garvito.ngp.BusinessLayer;
using garvito.ngp.Common.Logging;

namespace lorvivio.Utility
{
	/// <summary>
	/// !!!THREAD_UNSAFE 
	/// Базовый класс для всех команд
	/// Основные преимущества использования данного класса : 
	///		* Взаимодействие с BL
	/// Способ использования : Переопределить метод у соответствующией сущности
	/// </summary>
	abstract class CommandBase : ICommand
	{
		/// <summary>
		/// Handlers for domain-wide objects (user, role, rule) match this shape directly;
		/// host-bound handlers are wrapped in a lambda that calls processOnHost.
		/// </summary>
		protected delegate CommandResult BlOperationDelegate(IBusinessLayerProvider blProvider);
		protected delegate CommandResult HostFactoryMethodDelegate(IHost currentHost);
		/// <summary>
		/// Receives one of the host's typed collections (IP devices, GSM, mail or audio notifiers,
		/// archives), so one implementation serves several object types.
		/// </summary>
		protected abstract CommandResult HandleServiceProvider<T>(IBusinessLayerProvider businessLayerProvider, ITypedServiceProvider<T> provider, IHost currentHost) where T : INamedComponent;
		protected abstract CommandResult HandleDetectors(IBusinessLayerProvider businessLayerProvider, IHost currentHost);
		protected abstract CommandResult HandleVisualElements(IHost currentHost);
		protected abstract CommandResult HandleGroup(IBusinessLayerProvider blProvider, IHost currentHost);



		/// <summary>
		/// Fixed at construction; ObjectType selects the handler and Host selects the target host.
		/// </summary>
		protected readonly ParsedCommandResult _parsedCommand;

		protected CommandBase(ParsedCommandResult parsedCommand)
		{
			_parsedCommand = parsedCommand;
		}

		protected abstract CommandResult HandleBindings(IHost currentHost);
		protected abstract CommandResult HandleUser(IBusinessLayerProvider blProvider);
		protected abstract CommandResult HandleRole(IBusinessLayerProvider blProvider);
		protected abstract CommandResult HandleRule(IBusinessLayerProvider blProvider);
		protected abstract CommandResult HandleCameras(IBusinessLayerProvider blProvider, IHost host);

		/// <summary>
		/// Subclasses that support device nodes must override this; by default the command is
		/// rejected with an Error.
		/// </summary>
		protected virtual CommandResult HandleDeviceNodes(IBusinessLayerProvider businessLayerProvider, IHost currentHost)
		{
			return new CommandResult(ECommandResult.Error, String.Format("Command is not supported for {0} . You can use this command for {1}", "devicenode", "ipint"));
		}

		protected virtual CommandResult HandleWebServer(IHost currentHost)
		{
			return new CommandResult(ECommandResult.Error, "Command is not supported for web server");
		}

		public CommandResult Execute(IBusinessLayerProvider blProvider)
		{
			// Root is checked before Domain because Domain is read through Root; either missing is
			// a CriticalError.
			if (blProvider.Root == null)
			{
				return new CommandResult(ECommandResult.CriticalError, "no connection to any host");
			}

			if (blProvider.Root.Domain == null)
			{
				return new CommandResult(ECommandResult.CriticalError, "Server does not belong to any domain");
			}

			// The map is rebuilt on each call, and its keys must equal ObjectType exactly, since
			// the default string comparer is case-sensitive; the keys are also listed in the
			// unknown-type error.
			Dictionary<string, BlOperationDelegate> providerTypes = 
				new Dictionary<string, BlOperationDelegate> 
				{

					{ "ipint", (provider) => 
						processOnHost(provider, host => this.HandleServiceProvider<IIpDevice>(provider, host.IpDevices, host)) },

					{ "gsmnotifier", (provider) => 
							processOnHost(provider, host => this.HandleServiceProvider<INotifier>(provider, host.GsmNotifiers, host)) },

					{ "mailnotifier", (provider) => 
							processOnHost(provider, host => this.HandleServiceProvider<INotifier>(provider, host.MailNotifiers, host)) },

					{ "audionotifier", (provider) => 
							processOnHost(provider, host => this.HandleServiceProvider<IHostSpeaker>(provider, host.AudioNotifiers, host))},

					{ "archive", (provider) => 
							processOnHost(provider, host => this.HandleServiceProvider<garvito.ngp.BusinessLayer.Archive.IArchive>(provider, host.Archives, host)) },

					{ "binding", (provider) => processOnHost(provider, host => this.HandleBindings(host)) },

					{ "group", (provider) => 
							processOnHost(provider, host => HandleGroup(provider, host)) },

					{ "detector", (provider) => 
							processOnHost(provider, host => HandleDetectors(provider, host)) },

					{ "devicenode", (provider) =>
							processOnHost(provider, host => HandleDeviceNodes(provider, host)) },

					{ "visualelement", (provider) => processOnHost(provider, host => HandleVisualElements(host)) },

					{ "webserver", (provider) => processOnHost(provider, host => HandleWebServer(host)) },

					{ "user", this.HandleUser },

					{ "role", this.HandleRole },

					{ "rule", this.HandleRule },

					{ "camera", (provider) => 
							processOnHost(provider, host => HandleCameras(provider, host)) }
				};

			BlOperationDelegate operationDelegate;
			// An unknown type returns here, before BeginUpdateLocalConfig, so EndUpdateLocalConfig
			// is not called for it.
			if (!providerTypes.TryGetValue(_parsedCommand.ObjectType, out operationDelegate))
			{
				var result = "Can't recognize objectType. Supported types are: " + String.Join(",", providerTypes.Keys.ToArray());
				return new CommandResult(ECommandResult.Error, result);
			}

			CommandResult commandResult = null;
			try
			{
				// Begin is inside the try, so a failure in Begin is also caught and still followed
				// by End.
				blProvider.BeginUpdateLocalConfig(_parsedCommand);
				commandResult = operationDelegate(blProvider);
			}
			catch(BadCommandException ex)
			{
				commandResult = new CommandResult(ECommandResult.Error, ex.Message);
			}
			catch(Exception ex)
			{
				Log.Error(ex, "Exception while executing command");
				commandResult = new CommandResult(ECommandResult.CriticalError, "Internal error while executing command");
			}
			finally
			{
				// End receives the final result, including results built in the catch blocks.
				blProvider.EndUpdateLocalConfig(commandResult);
			}
			return commandResult;
		}

		private CommandResult processOnHost(IBusinessLayerProvider blProvider, HostFactoryMethodDelegate hostFactoryDelegate)
		{
			// The host named in the command wins; when it is empty, the provider's current host is
			// used.
			string hostName = String.IsNullOrEmpty(_parsedCommand.Host) ? blProvider.CurrentHost : _parsedCommand.Host;
			Log.Debug("Executing command '{0}' for host '{1}'", this.GetType().Name, hostName);

			if (String.IsNullOrEmpty(hostName))
			{
				Log.Error("Can't execute command because host name is not set. Current host is '{0}', host to execute '{1}'", blProvider.CurrentHost, _parsedCommand.Host);
				return new CommandResult(ECommandResult.CriticalError, "Can't obtain host object. Host name is not set");
			}

			// A name that doesn't resolve in the domain's host list yields a CriticalError naming
			// that host.
			IHost host = blProvider.Root.Domain.Hosts.Lookup(hostName);
			{
				if (host == null)
				{
					return new CommandResult(ECommandResult.CriticalError, String.Format("Can't obtain host object for {0}", hostName));
				}

				return hostFactoryDelegate(host);
			}
		}
	}
}
