/*
 * Caches stream and frame-size statistics for each endpoint, keyed by endpoint name. The cache is
 * filled in two ways: statistics events pushed through the host's multiplexer subscription
 * overwrite entries and raise EndpointStatisticsChanged, and TryGetEndpointStatistics asks the
 * statistics service for endpoints not yet cached. Clear removes entries so that the next request
 * fetches them again. Dispose sets a flag that stops both paths, ends the subscription and empties
 * the cache.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using garvito.ngp.Common.Logging;
using garvito.ngp.Common;
using garvito.ru.NVRBL;
using garvito.ru.Notification;
using Guid = garvito.ru.Notification.Guid;
using ConfiguratorInterface;

namespace garvito.ngp.BusinessLayer.Impl
{
  internal class EndpointsStatistics : IEndpointsStatistics, IDisposable
  {
    private ConcurrentDictionary<string, SEndpointStatistics> _collectedStatistics = new ConcurrentDictionary<string, SEndpointStatistics>();
    private Robust<garvito.ru.NVRBL.StatisticsService> _statisticsService;
    private Host _host;    
    private readonly Guid _clientGui;
    private readonly EventHandler<EndpointsStatisticsEventArgs> _endpointStatisticsEventHandler;
    private readonly EventReceiver.Subscription _subscription;
    private bool _isDisposed;

    public event EventHandler<EndpointStatisticsEventArgs> EndpointStatisticsChanged;

    public EndpointsStatistics(Host host)
    {           
      _host = host;
      _clientGui = new Guid(System.Guid.NewGuid().ToByteArray());
      
      _endpointStatisticsEventHandler = onEvent;
      // The subscription starts in the constructor, so onEvent can run as soon as the multiplexer
      // delivers.
      _subscription = host.MultiplexerEvents.Subscribe<EndpointsStatisticsEventArgs>(EndpointsStatisticsEventArgs.ENDPOINTS_STATISTICS_EVENT, _endpointStatisticsEventHandler);

      // The service is looked up by name inside the Robust factory delegate, not during
      // construction.
      _statisticsService = new Robust<garvito.ru.NVRBL.StatisticsService>(
        () => { return _host.AdminHelper.ResolveObject("StatisticsServer.0/StatisticsService") as garvito.ru.NVRBL.StatisticsService; }
      );       
    }

    /// <summary>
    /// Cached endpoints are answered from the dictionary, and the rest are requested in one service
    /// call. A failed call is only logged, so the result can hold fewer entries than requested,
    /// with cached entries first. After Dispose the result is always empty.
    /// </summary>
    public IEnumerable<SEndpointStatistics> TryGetEndpointStatistics(IEnumerable<String> endpoints)
    {
      var result = new List<SEndpointStatistics>();
      if (_isDisposed)
      {
        return result;
      }

      var notPresentedEndpoints = new List<string>();
      foreach (var endpoint in endpoints)
      {
        SEndpointStatistics cachedValue;
        if (_collectedStatistics.TryGetValue(endpoint, out cachedValue))
        {
          result.Add(cachedValue);
        }
        else
        {
          notPresentedEndpoints.Add(endpoint);
        }
      }

      if (notPresentedEndpoints.Any())
      {                        
        _statisticsService.ExecuteMethod(
          statisticsService =>
          {
            var stat = statisticsService.GetStatisticsByEndpoints(notPresentedEndpoints.ToArray());
            foreach (garvito.ru.NVRBL.EndpointStatistics item in stat)
            {
              SEndpointStatistics sendPointStat = new SEndpointStatistics(convertStreamStat(item), convertSizeStat(item));

              // TryAdd keeps any entry stored meanwhile by onEvent, so a pushed value is never
              // overwritten by a fetched one. The fetched item is still returned to the caller.
              _collectedStatistics.TryAdd(sendPointStat.StreamStatistics.EndpointName, sendPointStat);
              result.Add(sendPointStat);
            }
          },
          e => { Log.Error(e, "GetStatisticsByEndpoints failed"); }
        );
      }

      return result;
    }

    private SEndpointFrameStreamStatistics convertStreamStat(garvito.ru.NVRBL.EndpointStatistics item)
    {
      return new SEndpointFrameStreamStatistics(item.EndpointName, item.Bitrate, item.FPS, item.StreamType);
    }

    private SEndpointsFrameSizeStatistics convertSizeStat(garvito.ru.NVRBL.EndpointStatistics item)
    {
      return new SEndpointsFrameSizeStatistics(item.EndpointName, item.Width, item.Height);
    }

    public void Clear(IEnumerable<String> endpoints)
    {
      // The endpoints sequence is enumerated twice, once for the count and once for the loop.
      Log.Debug(String.Format("Clear() called for {0} endpoints", endpoints.Count()));

      foreach (var endpoint in endpoints)
      {
        SEndpointStatistics dummy;
        // Removing an endpoint that is not cached is not an error; it only produces a warning.
        if (!_collectedStatistics.TryRemove(endpoint, out dummy))
        {
          Log.Warn(String.Format("Endpoint '{0}' is not presented in collection", endpoint));
        }
      }
    }

    /// <summary>
    /// Pushed values always overwrite the cache. Subscribers get one event per batch listing every
    /// changed endpoint, and no event when the batch is empty.
    /// </summary>
    private void onEvent(object sender, EndpointsStatisticsEventArgs args)
    {
      if (_isDisposed)
        return;

      var changedValues = new List<SEndpointStatistics>();

      foreach (garvito.ru.NVRBL.EndpointStatistics item in args.EndpointsStatistics.Statistics)
      {
        SEndpointStatistics sendPointStat = new SEndpointStatistics(convertStreamStat(item), convertSizeStat(item));
        _collectedStatistics[sendPointStat.StreamStatistics.EndpointName] = sendPointStat;

        changedValues.Add(sendPointStat);
      }

      if (changedValues.Count > 0)
      {
        var handler = EndpointStatisticsChanged;
        if (handler != null)
          handler(this, new EndpointStatisticsEventArgs(changedValues));
      }
    }

    public void Dispose()
    {            
      _isDisposed = true;
      // The subscription is disposed only when its runtime type implements IDisposable.
      var subscription = (object)_subscription as IDisposable;
      if (subscription != null)
        subscription.Dispose();
      _collectedStatistics.Clear();
    }
  }
}
