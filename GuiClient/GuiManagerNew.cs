/*
 * Wraps a remote GUI manager, which it resolves from the container under
 * "SharedDatabaseManagement/Manager", and forwards role creation, deletion and listing to it
 * through Robust. Each call passes an error handler that rethrows, so failures reach the caller.
 * Repositories fetched for a role are wrapped in ConfigRepoNew over a SharedRepositoryProxy. They
 * are cached by role name under _lockThis, so later calls for the same role return the same
 * wrapper.
 */
namespace GuiClient
{
  using System;
  using System.Collections.Generic;

  using garvito.ngp.Common;
  using garvito.ru.InfraServer;
  using garvito.ru.InfraServer._New;

  using ConfiguratorInterface;
  using garvito.ngp.Common.Logging;

  public class GuiManagerNew : garvito.ru.InfraServer.GuiManager
  {
    /// <summary>
    /// Cache of wrappers keyed by role name. This class only ever adds entries, and every access
    /// holds _lockThis.
    /// </summary>
    private Dictionary<string, garvito.ru.InfraServer.ConfigRepository> _repositories;
    private Robust<garvito.ru.InfraServer.GuiManager> _guiManager;

    private IConfiguartionTransaction _transaction;
    private IBatchLoader _batchLoader;

    IContainer _container;

    private object _lockThis = new object();

    public GuiManagerNew(IContainer container, IConfiguartionTransaction transaction, IBatchLoader loader)
    {
      _container = container;

      _transaction = transaction;
      _batchLoader = loader;

      _repositories = new Dictionary<string, garvito.ru.InfraServer.ConfigRepository>();

      _guiManager = new Robust<garvito.ru.InfraServer.GuiManager>(
        () =>
        {
          var smp = _container.FindExternalObject("SharedDatabaseManagement/Manager") as SharedDatabaseManager;

          return smp.GetGuiManager();
        });
    }

    public void CreateRole(string name)
    {
      _guiManager.ExecuteMethod(
        manager =>
        {
          manager.CreateRole(name);
        },
        e =>
        {
          throw e;
        });
    }

    public void DeleteRole(string name)
    {
      _guiManager.ExecuteMethod(
        manager =>
        {
          manager.DeleteRole(name);
        },
        e =>
        {
          throw e;
        });
    }


    /// <summary>
    /// The caller gets this empty array if the action is not run; otherwise the remote result
    /// replaces it.
    /// </summary>
    public String[] EnumerateRoles()
    {
      String[] result = new String[0];

      _guiManager.ExecuteMethod(
        manager =>
        {
          result = manager.EnumerateRoles();
        },
        e =>
        {
          throw e;
        });

      return result;
    }

    /// <summary>
    /// A cached wrapper is returned without a remote call. The lock is not held across the remote
    /// fetch, so two threads may both fetch the same role. The second check inside the lock keeps
    /// the first stored wrapper and returns it to both callers, and the later fetch is dropped.
    /// </summary>
    public garvito.ru.InfraServer.ConfigRepository GetConfigRepository(String roleName)
    {
      lock (_lockThis)
      {
        if (_repositories.ContainsKey(roleName))
        {
          return _repositories[roleName];
        }
      }

      garvito.ru.InfraServer.ConfigRepository result = null;

      _guiManager.ExecuteMethod(
        manager =>
        {
          garvito.ru.InfraServer._New.ConfigRepository repository = manager.GetConfigRepository(roleName, 0);

          lock (_lockThis)
          {
            if (_repositories.ContainsKey(roleName))
            {
              result = _repositories[roleName];

              return;
            }

            result = new ConfigRepoNew(_container, new SharedRepositoryProxy(repository, roleName, _transaction, _batchLoader), _transaction, _batchLoader);

            _repositories.Add(roleName, result);
          }
        },
        e =>
        {
          throw e;
        });

      return result;
    }

    public garvito.ru.InfraServer._New.ConfigRepository GetConfigRepository(string roleName, int fake)
    {
      garvito.ru.InfraServer._New.ConfigRepository result = null;
      
      _guiManager.ExecuteMethod(
        manager =>
        {
          result = manager.GetConfigRepository(roleName, 0);
        },
        e =>
        {
          throw e;
        });
     

      return result;
    }
  }
}
