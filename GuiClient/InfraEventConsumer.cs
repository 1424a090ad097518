/*
 * Tracks host state around the local node and keeps event subscriptions in step with it.
 * InfraEventConsumer subscribes to the local node's event supplier and passes every batch to the
 * domain delegate. On HostStatus events it creates or disposes one HostConsumer per host, and each
 * HostConsumer feeds system events. GuiConsumer feeds GUI events and is refreshed when the local
 * node changes state. Each consumer first pushes a snapshot of current state through its delegate,
 * and arms a one-shot timer to retry when fetching that snapshot fails.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ru.InfraServer;
using garvito.ru.Notification;

namespace GuiClient
{
  using omg.org.CosNaming;
  using omg.org.CORBA;

  using ConfiguratorInterface;
  using CommonNotification;

  class InfraEventConsumer 
  {
    private readonly IContainer _container;

    private readonly String _node;

    private object _lockThis = new object();

    private readonly Robust<HostAgent> _hostAgent;

    private readonly Robust<Domain> _domain;

    /// <summary>
    /// Per-host consumers keyed by host name. Every read and write holds _lockThis, and removed
    /// entries are disposed after the lock is released.
    /// </summary>
    private readonly Dictionary<String, HostConsumer> _nodeConsumers;

    private readonly ReceiveDelegate _domainEventsDelegate;

    private readonly ReceiveDelegate _systemEventsDelegate;

    private readonly ReceiveDelegate _guiEventsDelegate;

    private readonly ActiveConsumer _hostAgentConsumer;

    private readonly GuiConsumer _guiConsumer;

    /// <summary>
    /// Created without a due time, so it fires only after InitState arms it for a single retry.
    /// </summary>
    private Timer _timer;

    private readonly ActiveConsumerFactory _consumerFactory;

    public InfraEventConsumer(IContainer container, String node, IConfiguartionTransaction transaction, IBatchLoader batchLoader, ReceiveDelegate domainEventsDelegate, ReceiveDelegate systemEventsDelegate, ReceiveDelegate guiEventsDelegate)
    {
      _container = container;

      _nodeConsumers = new Dictionary<string, HostConsumer>();

      _node = node;

      _domainEventsDelegate = domainEventsDelegate;

      _systemEventsDelegate = systemEventsDelegate;

      _guiEventsDelegate = guiEventsDelegate;

      _hostAgent = new Robust<HostAgent>(
        () =>
        {
          return _container.FindExternalObject("HostAgent/HostAgent") as garvito.ru.InfraServer.HostAgent;
        });

      // Resolves the domain through the host agent. The result stays null if the host agent action
      // does not run.
      _domain = new Robust<Domain>(
        () => 
        {
          Domain result = null;

          _hostAgent.ExecuteMethod(
            hostAgent =>
            {
              result = hostAgent.GetDomain();
            });

          return result;
        });

      _timer = new Timer(OnTimeout);

      _consumerFactory = new ActiveConsumerFactory(_container);

      _hostAgentConsumer = _consumerFactory.Create();

      // The handler is attached and _guiConsumer assigned before Run, because OnReceive calls
      // _guiConsumer.Refresh when events for the local node arrive.
      _hostAgentConsumer.Receive += OnReceive;

      _guiConsumer = new GuiConsumer(_consumerFactory, _container, _guiEventsDelegate, transaction, batchLoader);

      _hostAgentConsumer.Run(string.Format("hosts/{0}/ExecutionManager/EventSupplier", _node));

      InitState();
    }

    ~InfraEventConsumer()
    {
      _timer.Dispose();
      
      DisposeAll();

      _hostAgentConsumer.Dispose();
    }

    private void OnTimeout(object state)
    {
      InitState();
    }

    private void InitState()
    {
      // Stays empty when the domain call fails. A failed attempt therefore sends nothing and only
      // schedules another attempt 2000 ms later, with no period.
      HostStatus[] statusEvent = new HostStatus[0];

      _domain.ExecuteMethod(
        domain =>
        {
          statusEvent = domain.EnumerateHostStatuses(false, true);
        },
        e => 
        {
          _timer.Change(2 * 1000, Timeout.Infinite);
        });

      List<_Event> eventss = new List<_Event>();

      foreach (HostStatus hostStatus in statusEvent)
      {
        eventss.Add(new _Event(EEventScope.Local, string.Empty, new String[] { string.Empty }, hostStatus));
      }

      // Отослать события для инициализации (отсылаются всегда, и не факт, что один раз)
      
      if (eventss.Count > 0)
      {
        OnReceive(this, eventss.ToArray());
      }
    }

    /// <summary>
    /// Removes one host's consumer; the shared consumer factory and the other consumers stay.
    /// </summary>
    private void Dispose(string node)
    {
      HostConsumer consumer = null;

      lock (_lockThis) 
      {
        if (_nodeConsumers.ContainsKey(node))
        {
          consumer = _nodeConsumers[node];

          _nodeConsumers.Remove(node);
        }
      }

      // Disposed outside the lock, so the consumer's teardown does not hold _lockThis. For an
      // unknown node, consumer stays null and nothing happens.
      if (consumer != null)
      {
        consumer.Dispose();
      }
    }

    private void DisposeAll()
    {
      Dictionary<string, HostConsumer> nodeConsumers;
      lock (_lockThis) 
      {
        // Copies and clears under the lock, then disposes the copies without it. Consumers added
        // after the clear are not disposed.
        nodeConsumers = new Dictionary<string, HostConsumer>(_nodeConsumers);
        _nodeConsumers.Clear();
      }
      foreach (HostConsumer hostConsumer in nodeConsumers.Values)
      {
        hostConsumer.Dispose();
      }
    }

    private void OnReceive(Object sender, _Event[] events)
    {
      // The whole batch goes to the domain delegate unfiltered. Only HostStatus bodies are
      // inspected afterwards, and states not listed below are ignored.
      _domainEventsDelegate(this, events);

      foreach (_Event ev in events)
      {
        if (ev.Body is HostStatus)
        {
          HostStatus hostStatus = (HostStatus)ev.Body;
          string node = hostStatus.HostName;

          switch (hostStatus.State)
          {
            case EHostState.AgentRunning:

              // Built before taking the lock, because its constructor fetches state and
              // subscribes. A repeated AgentRunning for the same host replaces and disposes the
              // earlier consumer, so each host keeps one entry.
              HostConsumer hostConsumer = new HostConsumer(_consumerFactory, _container, node, _systemEventsDelegate);

              HostConsumer old = null;

              lock (_lockThis) 
              {
                if (_nodeConsumers.ContainsKey(node))
                {
                  old = _nodeConsumers[node];
                }

                _nodeConsumers[node] = hostConsumer;
              }

              if (old != null)
              {
                old.Dispose();
              }
              if (_node == node)
              {
                _guiConsumer.Refresh();
              }

              break;


            case EHostState.ManualInactive:
            case EHostState.NoManvr:
            case EHostState.AgentDeath:
            case EHostState.ShuttingDown:

              // Example: with _node "n1", AgentDeath for "n1" drops every host consumer and renews
              // the GUI subscription, while AgentDeath for "n2" drops only the "n2" consumer.
              if (_node == node)
              {
                DisposeAll();
                _guiConsumer.Refresh();
              }
              else
              {
                Dispose(node);
              }

              break;
          }
        }
      }
    }

    /// <summary>
    /// Subscribes to one host's execution event supplier. It forwards those events to the system
    /// events delegate, together with a startup snapshot of the host's configuration names and
    /// execution statuses.
    /// </summary>
    private class HostConsumer 
    {
      private readonly IContainer _container;
      private readonly string _node;
      private readonly ReceiveDelegate _onReceived;
      ActiveConsumer _execConsumer;

      private Timer _timer;

      /// <summary>
      /// Set once under _lockThis. It makes Dispose run only once and stops InitState from arming
      /// the timer afterwards.
      /// </summary>
      private bool _disposed;

      private object _lockThis = new object();

      public HostConsumer(ActiveConsumerFactory consumerFactory, IContainer container, string node, ReceiveDelegate receiveDelegate)
      {
        _container = container;
        _node = node;
        _onReceived = receiveDelegate;
        _timer = new Timer(OnTimeout);
        
        _execConsumer = consumerFactory.Create();
        _execConsumer.Receive += _onReceived;

        // Начальная инициализация

        InitState();
        
        // Произвести подписку

        _execConsumer.Run("hosts/" + node + "/ExecutionManager/EventSupplier");
      }

      public void Dispose()
      {
        lock (_lockThis)
        {
          if (_disposed)
          {
            return;
          }

          _disposed = true;
        }

        _timer.Dispose();

        _execConsumer.Receive -= _onReceived;

        _execConsumer.Dispose();
      }

      private void OnTimeout(Object state)
      {
        InitState();
      }

      private void InitConfiguration()
      {
        // Only the first component of each name is used, prefixed with "hosts" and the node. For
        // node "n1" and first component X, the item name is the string form of the components
        // hosts, n1, X, and each item gets Status 0.
        NameComponent[][] names = ((ConfigManager)_container.FindExternalObject("hosts/" + _node + "/ConfigManagement/Manager")).ConfigRepository().GetAllNames();

        List<_Event> eventss = new List<_Event>();

        NameComponent hosts = new NameComponent("hosts", "");

        NameComponent node = new NameComponent(_node, "");

        for (int i = 0; i < names.Length; i++)
        {
          SItemStatus cs = new SItemStatus();

          cs.ItemName = CorbaHelpers.CosNameToString(new[] { hosts, node, names[i][0] });

          cs.Status = 0;

          eventss.Add(new _Event(EEventScope.Local, string.Empty, new String[] { string.Empty }, cs));
        }

        // The batch is delivered even when it is empty. If InitExec then throws, the retry in
        // InitState sends these configuration events again.
        _onReceived(this, eventss.ToArray());
      }

      private void InitExec()
      {
        SItemStatus[] values = ((ExecutionManager)_container.FindExternalObject("hosts/" + _node + "/ExecutionManager/ExecutionManager")).GetStatuses();
        
        List<_Event> eventss = new List<_Event>();
        
        foreach (SItemStatus itemStatus in values)
        {
          eventss.Add(new _Event(EEventScope.Local, string.Empty, new String[] { string.Empty }, itemStatus));
        }

        _onReceived(this, eventss.ToArray());
      }

      /// <summary>
      /// Any exception from either step is logged, and one retry is armed 2000 ms later unless
      /// Dispose has already set the flag. Failures here do not propagate to the constructor.
      /// </summary>
      private void InitState()
      {
        try
        {
          InitConfiguration();

          InitExec();
        }
        catch (Exception ex)
        {
          Log.Error(ex);

          lock (_lockThis)
          {
            if (!_disposed)
            {
              _timer.Change(2 * 1000, Timeout.Infinite);
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// Subscribes to the GUI event supplier and sends a snapshot of every role and its configuration
  /// names, each with Status 0, to the GUI events delegate.
  /// </summary>
  class GuiConsumer 
  {
    private static TypeCode itemStatusesTypeCode = OrbServices.GetSingleton().create_tc_for_type(typeof(SItemStatus));

    private readonly IContainer _container;
    private readonly ReceiveDelegate _onReceived;
    private readonly Robust<GuiManagerNew> _guiManager;

    private ActiveConsumerFactory _consumerFactory;
    private Object _lockThis = new Object();

    private Timer _timer;
    private ActiveConsumer _consumer;

    public GuiConsumer(ActiveConsumerFactory consumerFactory, IContainer container, ReceiveDelegate onReceived, IConfiguartionTransaction transaction, IBatchLoader batchLoader)
    {
      _consumerFactory = consumerFactory;

      _container = container;

      _onReceived = onReceived;

      _guiManager = new Robust<GuiManagerNew>(
        () =>
        {
          return new GuiManagerNew(_container, transaction, batchLoader);
        });

      _timer = new Timer(OnTimeout);

      Refresh();
      
      InitState();
    }

    /// <summary>
    /// The replacement is created and wired outside the lock. The consumer it replaces is read in
    /// the same lock that installs the new one, and it is disposed only after the new one runs, so
    /// the new subscription starts before the old one ends.
    /// </summary>
    public void Refresh()
    {
      ActiveConsumer oldConsumer = null;

      lock (_lockThis)
      {
        oldConsumer = _consumer;
      }

      ActiveConsumer newConsumer = _consumerFactory.Create();

      newConsumer.Receive += _onReceived;

      lock(_lockThis)
      {
        oldConsumer = _consumer;
        _consumer = newConsumer;
      }

      newConsumer.Run("ExecutionManager/EventSupplier");

      if (oldConsumer != null)
      {
        oldConsumer.Dispose();
      }
    }

    private void OnTimeout(object state)
    {
      InitState();
    }

    /// <summary>
    /// Any exception discards every event collected so far and retries the whole snapshot after
    /// 1000 ms. On success, all roles go out in one batch; an empty role list sends nothing and
    /// schedules no retry.
    /// </summary>
    private void InitState()
    {
      List<_Event> eventsList = new List<_Event>();

      try
      {
        foreach (var role in GetRoles())
        {
          List<NameComponent[]> rolesComponentNames = GetRolesComponentNames(role);

          CreateEvent(role, rolesComponentNames, ref eventsList);
        }
      }
      catch
      {
        _timer.Change(1000, Timeout.Infinite);

        return;
      }

      if (eventsList.Count > 0)
      {
        _onReceived(this, eventsList.ToArray());
      }
    }

    private string[] GetRoles()
    {
      string[] result = new String[0];

      _guiManager.ExecuteMethod(
        guiManager =>
        {
          result = guiManager.EnumerateRoles();
        },
        e =>
        {
          throw e;
        });

      return result;
    }

    private List<NameComponent[]> GetRolesComponentNames(string role)
    {
      List<NameComponent[]> result = new List<NameComponent[]>();

      _guiManager.ExecuteMethod(
        guiManager =>
        {
          var repos = guiManager.GetConfigRepository(role);
          // A null repository leaves the list empty, and the role still gets its own status event
          // in CreateEvent.
          if (repos != null)
          {
            result = new List<NameComponent[]>(repos.GetConfigNames());
          }
        },
        e =>
        {
          throw e;
        });

      return result;
    }

    /// <summary>
    /// Appends one event for the role itself, named by an ObjectName of type Role, then one per
    /// configuration name. For example, role "R" with two names adds three events.
    /// </summary>
    private void CreateEvent(string role, List<NameComponent[]> rolesComponentNames, ref List<_Event> events)
    {
      ObjectName ro = new ObjectName(ENameType.Role, "", role);

      SItemStatus s = new SItemStatus();

      s.ItemName = ro.ToString();

      s.Status = 0;

      events.Add(new _Event(EEventScope.Local, string.Empty, new String[] { string.Empty }, s));


      foreach (var r in rolesComponentNames)
      {
        SItemStatus itemStatus = new SItemStatus();
        
        itemStatus.ItemName = CorbaHelpers.CosNameToString(r);

        itemStatus.Status = 0;

        events.Add(new _Event(EEventScope.Local, string.Empty, new String[] { string.Empty }, itemStatus));
      }
    }
  }
}
