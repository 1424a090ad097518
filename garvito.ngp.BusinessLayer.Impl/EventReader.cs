/*
 * Queries a host's event database and relays its pushed events. The constructor subscribes to the
 * host's EventDatabase.0 topic and re-raises each message as GrpcEventReceived with this reader as
 * sender; Dispose ends the subscription. Each read method converts the time range to POSIX strings
 * and serializes the filters as JSON under a "filters" key, leaving out null members. It then
 * passes a new random Guid to the database call. Event, LPR and count queries first expand their
 * filters through withAnalyticsFilters; text queries send only subjects and texts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using garvito.ru.ORM;
using garvito.ru.Notification;
using DateTime = System.DateTime;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;

namespace garvito.ngp.BusinessLayer.Impl
{
    using TimeRange = garvito.ru.Notification.TimeRange;
    /// <summary>
    /// Holds only subjects and texts, so text-search JSON has no type or values.
    /// </summary>
    internal struct SearchTextFilter
    {
        public IEnumerable<string> subjects;
        public IEnumerable<string> texts;

        public SearchTextFilter(IEnumerable<string> s, IEnumerable<string> t)
        {
            subjects = s;
            texts = t;
        }
    }

    internal class EventReader : IEventReader, IDisposable
    {
        private Host _node;
        private readonly EventReceiver.Subscription _subscription;

        public EventReader(Host node)
        {
            _node = node;
            // The subscription starts at construction. Messages that arrive while nobody handles
            // GrpcEventReceived are dropped by the ?. call.
            _subscription = _node.MultiplexerEvents.Subscribe<GrpcEventReceivedEventArgs>($"hosts/{node.Name}/EventDatabase.0",
                                                                                          (sender, args) => GrpcEventReceived?.Invoke(this, args));
        }

        public void Dispose()
        {
            _subscription.Dispose();
        }
        
        public event EventHandler<GrpcEventReceivedEventArgs> GrpcEventReceived;

        public IEnumerable<string> ReadEvents(DateTime from, DateTime to, IEnumerable<SearchFilter> filters, int limit, int offset)
        {
            // Stays an empty array if the database call does not complete, because the error
            // callback only logs.
            string[] result = new string[0];
            _node.EventDatabase.ExecuteMethod(eventDatabase =>
            {
                TimeRange timeRange = new TimeRange();
                timeRange.Begin.value = from.ToPosixString();
                timeRange._End.value = to.ToPosixString();
                List<SearchFilter> fs = withAnalyticsFilters(filters);
                string jFilter =
                      JsonConvert.SerializeObject(new Dictionary<string, IEnumerable<SearchFilter>>()
                      {
                                { "filters", fs},
                      },
                          new JsonSerializerSettings
                          {
                              NullValueHandling = NullValueHandling.Ignore
                          });
                // Each call converts a fresh random Guid into the notification Guid.
                result = eventDatabase.ReadEvents(new garvito.ru.Notification.Guid(System.Guid.NewGuid().ToByteArray()), timeRange, jFilter, limit, offset, true);
            }, e => Log.Error(e, "Can't execute ReadEvents"));
            return result;
        }


        public IEnumerable<string> ReadTextEvents(DateTime from, DateTime to, IEnumerable<SearchFilter> filters, int limit, int offset)
        {
            string[] result = new string[0];
            _node.EventDatabase.ExecuteMethod(eventDatabase =>
            {
                TimeRange timeRange = new TimeRange();
                timeRange.Begin.value = from.ToPosixString();
                timeRange._End.value = to.ToPosixString();
                List<SearchTextFilter> fs = new List<SearchTextFilter>();
                // Type and values are dropped here, and no analytics filters are added.
                filters.ToList().ForEach(x => { fs.Add(new SearchTextFilter(x.subjects, x.texts)); });
                string jFilter =
                      JsonConvert.SerializeObject(new Dictionary<string, IEnumerable<SearchTextFilter>>()
                      {
                                { "filters", fs},
                      },
                          new JsonSerializerSettings
                          {
                              NullValueHandling = NullValueHandling.Ignore
                          });
                result = eventDatabase.ReadTextEvents(new garvito.ru.Notification.Guid(System.Guid.NewGuid().ToByteArray()), timeRange, jFilter, limit, offset, true);
            }, e => Log.Error(e, "Can't execute ReadTextEvents"));
            return result;
        }

        public IEnumerable<string> ReadLprEvents(DateTime from, DateTime to, IEnumerable<SearchFilter> filters, string searchPredicate, int limit, int offset)
        {
            string[] result = new string[0];
            _node.EventDatabase.ExecuteMethod(eventDatabase =>
            {
                TimeRange timeRange = new TimeRange();
                timeRange.Begin.value = from.ToPosixString();
                timeRange._End.value = to.ToPosixString();
                List<SearchFilter> fs = withAnalyticsFilters(filters);
                string jFilter =
                      JsonConvert.SerializeObject(new Dictionary<string, IEnumerable<SearchFilter>>()
                      {
                                { "filters", fs},
                      },
                          new JsonSerializerSettings
                          {
                              NullValueHandling = NullValueHandling.Ignore
                          });
                // searchPredicate goes to the database unchanged, next to the JSON filters.
                result = eventDatabase.ReadLprEvents(new garvito.ru.Notification.Guid(System.Guid.NewGuid().ToByteArray()), timeRange, jFilter, searchPredicate, limit, offset, true);
            }, e => Log.Error(e, "Can't execute ReadLprEvents"));
            return result;
        }

        public int ReadCount(DateTime from, DateTime to, IEnumerable<SearchFilter> filters)
        {
            // A failed call returns 0, which looks the same as an empty match.
            int result = 0;
            _node.EventDatabase.ExecuteMethod(eventDatabase =>
            {
                TimeRange timeRange = new TimeRange();
                timeRange.Begin.value = from.ToPosixString();
                timeRange._End.value = to.ToPosixString();
                List<SearchFilter> fs = withAnalyticsFilters(filters);

                string jFilter =
                      JsonConvert.SerializeObject(new Dictionary<string, IEnumerable<SearchFilter>>()
                      {
                                { "filters", fs},
                      },
                          new JsonSerializerSettings
                          {
                              NullValueHandling = NullValueHandling.Ignore
                          });
                result = eventDatabase.ReadCount(new garvito.ru.Notification.Guid(System.Guid.NewGuid().ToByteArray()), timeRange, jFilter);
            }, e => Log.Error(e, "Can't execute ReadCount"));
            return result;
        }

        // The caller's filters, a filter without a type marked unspecified, and for each camera of a detector event
        // filter the same filter on its backup source and on that source's offline event suppliers.
        private List<SearchFilter> withAnalyticsFilters(IEnumerable<SearchFilter> filters)
        {
            List<SearchFilter> fs = filters.ToList();
            List<SearchFilter> analyticsFilters = new List<SearchFilter>();
            // Example: one ET_DetectorEvent filter for camera C, whose backup source B has
            // suppliers S1 and S2, yields four filters: the original, then B, S1 and S2. Each copy
            // keeps the original texts, type and values.
            fs.ForEach(x =>
            {
                // An empty type is replaced, so every serialized filter carries a type.
                if (string.IsNullOrEmpty(x.type))
                    x.type = "EEventType_UNSPECIFIED";
                if (x.type == "ET_DetectorEvent")
                {
                    x.subjects.ToList().ForEach(s =>
                    {
                        //It's for Analytics server to parse json correctly
                        string backSourceId = OfflineAnalyticsManager.FindBackupSourceByCamera(_node.TradingHelper, s);
                        // A camera without a backup source adds nothing, and its supplier lookup
                        // is skipped.
                        if (!string.IsNullOrEmpty(backSourceId))
                        {
                            analyticsFilters.Add(new SearchFilter
                            {
                                texts = x.texts,
                                type = x.type,
                                values = x.values,
                                subjects = new string[1] {backSourceId}
                            });
                            List<string> offlineEvenSupplierIds = OfflineAnalyticsManager.FindOfflineEventSuppliersByBackupSource(_node.TradingHelper, backSourceId);
                            offlineEvenSupplierIds.ForEach(g =>
                            {
                                analyticsFilters.Add(new SearchFilter
                                {
                                    texts = x.texts,
                                    type = x.type,
                                    values = x.values,
                                    subjects = new string[1] { g }
                                });
                            });
                        }
                    });
                }
            });
            // The extra filters follow all of the caller's filters, whose order is kept.
            fs.AddRange(analyticsFilters);
            return fs;
        }
    }
}
