/*
 * Fetches every zone of a host from the logic server in one call the first time a zone is
 * requested, and caches the zone references by name. Later lookups are answered from the cache
 * without calling the server again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using garvito.ngp.Common.Logging;
using idl_aMApi = garvito.ru.NVRBL;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class ZoneBatchLoader : IDisposable
    {
        private bool _isLoaded = false;
        private Host _host;
        private object _lockThis = new object();
        private Dictionary<string, idl_aMApi.Zone> _cachedZones = new Dictionary<string, idl_aMApi.Zone>();

        public ZoneBatchLoader(Host host)
        {
            _host = host;
        }

        private void loadZones()
        {
            // An unlocked check serves the common already-loaded case; it is repeated under the
            // lock so that only one thread performs the load.
            if (_isLoaded) return;

            lock (_lockThis)
            {
                if (_isLoaded) return;

                var timer = Stopwatch.StartNew();
                var zones = new idl_aMApi.ZoneInfo[] { };

                _host.LogicServer.ExecuteMethod(logicServer =>
                {
                    zones = logicServer.GetAllZones();
                },
                    e=> Log.Error(e, "Can't batch load zones name = {0}!", _host.Name)
                    );

                // A failed or empty fetch leaves _isLoaded false, so the next lookup tries again.
                if (zones == null || zones.Length == 0)
                    return;

                foreach (var zoneInfo in zones)
                {
                    _cachedZones.Add(zoneInfo.Name, zoneInfo.ZoneRef);
                }

                _isLoaded = true;
                timer.Stop();

                Log.Info("BatchLoaded zones for {0} milliseconds for host {1}.", timer.ElapsedMilliseconds, _host.Name);
            }
        }

        public idl_aMApi.Zone GetZoneByName(string name)
        {
            loadZones();

            idl_aMApi.Zone zone = null;
            // An unknown name logs a warning and returns null.
            if (!_cachedZones.TryGetValue(name, out zone))
                Log.Warn("Can't find zone in bacth load {0}", name);

            return zone;
        }

        public void Dispose()
        {
        }
    }
}
