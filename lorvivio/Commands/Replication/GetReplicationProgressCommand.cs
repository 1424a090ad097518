/*
 * Looks up replication import progress for a token. It first confirms there is a host connection,
 * then asks the business layer provider for ImportProgressInfo, passing the update-cache flag
 * through unchanged, and wraps the result in a ReplicationProgressModel.
 */
namespace lorvivio.Commands.Replication
{
  using lorvivio.Domain.Replication;
  using lorvivio.Interfaces;
  using lorvivio.Utility;

  internal class GetReplicationProgressCommand : ICommand
  {
    private readonly int _token;
    private readonly string _host;
    private readonly bool _updateCache;

    public GetReplicationProgressCommand(int token, string host, bool updateCache)
    {
      _token = token;
      _host = host;
      _updateCache = updateCache;
    }

    public CommandResult Execute(IBusinessLayerProvider blProvider)
    {
      var currentHost = blProvider.GetCurrentHost(_host);
      if (currentHost == null)
      {
        return new CommandResult(ECommandResult.CriticalError, "No connection to any server");
      }

      ImportProgressInfo info;
      // A false return is reported as a wrong token, which is a plain Error rather than the
      // CriticalError used when there is no connection.
      if (blProvider.TryGetReplicationProgress(_token, _updateCache, out info))
      {
        return new CommandResult(ECommandResult.Success, new ReplicationProgressModel(info));
      }

      return new CommandResult(ECommandResult.Error, string.Format("Wrong token {0}", _token));
    }
  }
}
