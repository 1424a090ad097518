/*
 * Discovers system nodes through a native querier in CorbaHelpers.dll and keeps a table of them by
 * name. A timer polls the querier, Convert turns the returned native strings into managed ones,
 * and Parse reads each as whitespace-separated key=value pairs. Process diffs the parsed nodes
 * against the table. It reports additions and removals to the handler on pool threads and wakes
 * callers waiting in GetNodes.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using System.Runtime.InteropServices;

namespace GuiClient
{
  /// <summary>
  /// Распознавание узлов системы
  /// </summary>
  public class NodeDetector : IDisposable
  {

    #region DllImport

    private const string DLL = "CorbaHelpers.dll";

    [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr Querier_Create();

    [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
    private static extern void Querier_Query(IntPtr querier, string domain);

    [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr Querier_GetResults(IntPtr querier,out int count);

    [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
    private static extern void Querier_Destroy(IntPtr querier);

    #endregion

    public class Node
    {
      public string Name;
      public string Domain;
      public string Endpoints;
      public string NativeBLEndpoints;
    }

    #region WorkData

    private Timer _timer;

    private IntPtr _querier = IntPtr.Zero;

    private bool _destroyed;

    private NodeEventHandler _handler;

    /// <summary>
    /// Распознанные узлы
    /// </summary>
    Dictionary<string, Node> _nodes = new Dictionary<string, Node>();

    /// <summary>
    /// Замок доступа
    /// </summary>
    private object _lockThis = new object();

    #endregion

    public delegate void NodeEventHandler(Node node, bool dead);

    public NodeDetector(NodeEventHandler handler)
    {
      _handler = handler;

      _querier = Querier_Create();

      // Without a querier the timer is created but never started, so no poll runs and the table
      // stays empty.
      if (IntPtr.Zero == _querier)
      {
        _timer = new Timer(state =>
        {
          Process(IntPtr.Zero, 0);
        });

        return;
      }

      Querier_Query(_querier, "_ngp._tcp.local");

      _timer = new Timer(state => 
      {
        int count;

        IntPtr rawData;

        lock (_lockThis)
        {
          if (_destroyed)
          {
            return;
          }

          // Fetched under the lock so that Dispose cannot destroy the querier during the call.
          // Process runs after the lock is released and takes the lock again itself.
          rawData = Querier_GetResults(_querier, out count);
        }

        Process(rawData, count);
      });

      // The first poll comes after 500 ms, then one every 5000 ms.
      _timer.Change(TimeSpan.FromMilliseconds(500), TimeSpan.FromMilliseconds(5 * 1000));
    }

    public Dictionary<string, Node> Nodes
    {
      get
      {
        lock (_lockThis)
        {
          return new Dictionary<string, Node>(_nodes);
        }
      }
    }

    /// <summary>
    /// Monitor.Wait releases the lock and returns on the PulseAll at the end of any poll, or after
    /// delayIfEmpty, so the result can still be empty.
    /// </summary>
    public Dictionary<string, Node> GetNodes(TimeSpan delayIfEmpty)
    {
      lock (_lockThis)
      {
        if (_nodes.Count == 0)
        {
          Monitor.Wait(_lockThis, delayIfEmpty);
        }

        return new Dictionary<string, Node>(_nodes);
      }
    }

    private void Process(IntPtr rawData, int count)
    {
      string[] result;

      Convert(rawData, count, out result);

      lock (_lockThis)
      {
        // Starts as every known node and loses each name seen in this poll. For example, with
        // known {a, b} and results a and c, c is added and reported alive, and b is removed and
        // reported dead. A name that is already known keeps its first Node object.
        Dictionary<string, Node> dead = new Dictionary<string, Node>(_nodes);

        foreach (string str in result)
        {
          Node node;

          Parse(str, out node);

          if (node.Name == null)
          {
            continue;
          }

          dead.Remove(node.Name);

          if (!_nodes.ContainsKey(node.Name))
          {
            _nodes.Add(node.Name, node);

            Notify(node, false);
          }
        }

        foreach (Node node in dead.Values)
        {
          _nodes.Remove(node.Name);

          Notify(node, true);
        }

        Monitor.PulseAll(_lockThis);
      }
    }

    private void Notify(Node node, bool dead)
    {
      lock (_lockThis)
      {
        NodeEventHandler nodeEvent = _handler;

        if (nodeEvent == null)
        {
          return;
        }

        // Нужен асинхронный вызов

        ThreadPool.QueueUserWorkItem(state => nodeEvent(node, dead));
      }
    }

    private static void Parse(string txt, out Node node)
    {
      // "node=... domain=... endpoints=...:port"

      Dictionary<string, string> dictionary = new Dictionary<string, string>();

      // A null separator array splits on whitespace. A token without '=' is skipped, only the text
      // between the first and second '=' is kept, and a repeated key keeps its last value.
      foreach (string pair in txt.Split((char[])null))
      {
        string[] keyValue = pair.Split(new [] { '=' });

        if (keyValue.Length < 2)
        {
          continue;
        }

        dictionary[keyValue[0]] = keyValue[1];
      }

      node = new Node();

      dictionary.TryGetValue("node", out node.Name);

      dictionary.TryGetValue("domain", out node.Domain);

      dictionary.TryGetValue("endpoints", out node.Endpoints);

      dictionary.TryGetValue("bl-endpoints", out node.NativeBLEndpoints);
    }

    private static void Convert(IntPtr unmanagedStrArray, int strCount, out string[] result)
    {
      result = new string[strCount];

      if (strCount == 0 ||
        unmanagedStrArray == IntPtr.Zero)
      {
        return;
      }

      IntPtr[] pointers = new IntPtr[strCount];

      // Each string is read as ANSI and freed with FreeCoTaskMem, and then the pointer table
      // itself is freed.
      Marshal.Copy(unmanagedStrArray, pointers, 0, strCount);

      for (int j = 0; j < strCount; j++)
      {
        result[j] = Marshal.PtrToStringAnsi(pointers[j]);

        Marshal.FreeCoTaskMem(pointers[j]);
      }

      Marshal.FreeCoTaskMem(unmanagedStrArray);
    }

    #region IDisposable

    /// <summary>
    /// Repeated calls return at once. The querier is destroyed under the same lock that guards the
    /// result fetch, so the two cannot overlap.
    /// </summary>
    public void Dispose()
    {
      lock (_lockThis)
      {
        if (_destroyed)
        {
          return;
        }

        _timer.Dispose();

        _timer = null;

        if (IntPtr.Zero != _querier)
        {
          Querier_Destroy(_querier);
        }

        _querier = IntPtr.Zero;

        _destroyed = true;
      }
    }

    #endregion
  }

}
