/*
 * Deletes the stored VMDA data of one source from the host's first VMDA database using the fixed
 * schema vmda_schema. It returns a CriticalError when there is no host connection, when there is
 * no database, or when the cleanup fails.
 */
namespace lorvivio.Commands.Vmda
{
  using System.Linq;

  using lorvivio.Interfaces;
  using garvito.ngp.Common.Logging;
  using lorvivio.Utility;

  public class ClearVmdaDataCommand : ICommand
  {
    private const string VMDA_SCHEMA = "vmda_schema";

    private readonly string _vmdaSource;
    private readonly string _host;

    public ClearVmdaDataCommand(string vmdaSource, string host)
    {
      _vmdaSource = vmdaSource;
      _host = host;
    }

    public CommandResult Execute(IBusinessLayerProvider blProvider)
    {
      var currentHost = blProvider.GetCurrentHost(_host);
      if (currentHost == null)
      {
        return new CommandResult(ECommandResult.CriticalError, "No connection to any server");
      }

      var vmdaDatabase = currentHost.VmdaDatabases.FirstOrDefault();
      if (vmdaDatabase == null)
      {
        return new CommandResult(ECommandResult.CriticalError, "Can't find vmda any database");
      }

      // The source comes in without its leading hosts/ segment, the form PrepareImportCommand
      // returns, and the prefix is restored here.
      string source = string.Format("hosts/{0}", _vmdaSource);
      Log.Debug("Cleaning up vmda source '{0}' on database {1}", source, vmdaDatabase.Name);
      if (!vmdaDatabase.Cleanup(source, VMDA_SCHEMA))
      {
        string msg = string.Format("Error while cleaning vmda for source '{0}'.", source);
        Log.Error(msg);
        return new CommandResult(ECommandResult.CriticalError, msg);
      }

      return new CommandResult(ECommandResult.Success);
    }
  }
}
