/*
 * Connects the tool to a monitor. It parses a host:port string and keeps an existing connection
 * when its sponsor node can be read and is not null. Otherwise it creates a new root, retrying
 * once a second until the optional timeout runs out. On success, the root and host name are stored
 * on the provider for later commands to use.
 */
using System;
using garvito.ngp.BusinessLayer.Impl;
using garvito.ngp.Common.Logging;
using lorvivio.Domain;
using lorvivio.Interfaces;
using lorvivio.Utility;
using garvito.ngp.BusinessLayer;

namespace lorvivio.Commands
{
    public class ConnectCommand : ICommand
    {
        /// <summary>
        /// Порт по умолчанию для сервера.
        /// </summary>
        private const int DEFAULT_PORT = 20111;

        private readonly ConnectModel _parameters;
        private readonly string _host;

        /// <summary>
        /// Создает объект класса
        /// </summary>
        /// <param name="host">Хост и порт монитора в формате <code>host:port</code>.</param>
        public ConnectCommand(ConnectModel parameters, string host)
        {
            _host = host;
            _parameters = parameters;
        }

        public CommandResult Execute(IBusinessLayerProvider blProvider)
        {
            // Example: "srv:20112" gives name srv and port 20112, and "srv" keeps the default
            // port. "srv:x" fails to parse and returns a critical error. "srv:1:2" uses port 1 and
            // ignores the rest.
            string[] address = _host.Split(':');
            int hostPort = DEFAULT_PORT;
            if (address.Length > 1 && !int.TryParse(address[1], out hostPort))
            {
                return new CommandResult(ECommandResult.CriticalError, "Incorrect connection address");
            }
            string hostName = address[0];
            // A missing timeout counts as zero seconds, so the first failed attempt ends the
            // command without a retry.
            var timeout = TimeSpan.FromSeconds(_parameters.Timeout == null ? 0 : _parameters.Timeout.Value);
            if (blProvider.Root != null)
            {
                try
                {
                    // If the sponsor node is null or reading it throws, the old root is dropped
                    // and a fresh connection is made below.
                    if (blProvider.Root.Domain.SponsorNode != null)
                    {
                        Log.Warn("Already connected to host '{0}'", blProvider.CurrentHost);
                        return new CommandResult(ECommandResult.Success);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Invalid sponsor node. Trying to reconnect");
                }
                blProvider.Root = null;
            }
            DateTime connectTime = DateTime.Now;
            while (true)
            {
                try
                {
                    blProvider.Root = createRoot(blProvider, hostName, hostPort, _parameters.IpAddress);
                    blProvider.CurrentHost = hostName;
                    Log.Debug("Root created for host '{0}'", hostName);
                    break;
                }
                catch (Exception ex)
                {
                    // Elapsed time counts from before the first attempt and includes both the time
                    // spent in each attempt and each one-second pause.
                    if ((DateTime.Now - connectTime) < timeout)
                    {
                        Log.Warn(ex, "Exception in 'connect' command, wait a second and retry.");
                        System.Threading.Thread.Sleep(1000);
                    }
                    else
                    {
                        Log.Error(ex, "Exception in 'connect' command");
                        return new CommandResult(ECommandResult.CriticalError, "Internal error while connecting to host");
                    }
                }
            }
            return new CommandResult(ECommandResult.Success);
        }

        private IRoot createRoot(IBusinessLayerProvider blProvider, string hostName, int hostPort, string ipAddress)
        {
            var logFileFullPath = PathHelper.GetLogFileFullPath("lorvivioMonitorContainer.log");

            // An IP address, when given, is used for the connection in place of the host name. The
            // host name is still what is stored as the current host.
            var address = string.IsNullOrEmpty(ipAddress) ? hostName : ipAddress;
            return Root.CreateRoot(address, hostPort, blProvider.LoggerLevel, logFileFullPath);
        }
    }
}
