/*
 * Keeps image files in memory so repeated lookups by name skip the disk. Files come from an
 * "images" folder under each addon path, and each one is copied into a MemoryStream held in a
 * concurrent dictionary. A timer removes entries that have not been read for the configured
 * lifetime. The timer runs only while the cache holds something: Get switches it on when it adds
 * an entry, and cleanup switches it off once the dictionary is empty.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Timers;
using garvito.ngp.Common.Logging;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;

namespace garvito.ngp.BusinessLayer.Impl
{
    // ReSharper disable once UnusedMember.Global
    public class CacheProvider
    {
        /// <summary>
        /// Guards only the lazy creation of the shared instance in Instance.
        /// </summary>
        private static readonly object LOCKER = new object();
        // ReSharper disable once InconsistentNaming
        const string IMAGES_SUB_PATH = "images";
        private static readonly TimeSpan CLEANUP_PERIOD_DEFAULT = TimeSpan.FromSeconds(30);
        private static readonly TimeSpan LIFETIME_DEFAULT = TimeSpan.FromMinutes(10);

        /// <summary>
        /// A System.Timers.Timer starts disabled, so no cleanup runs until Get first adds an entry.
        /// </summary>
        private readonly Timer _cleaner;
        private readonly TimeSpan _lifeTime;
        /// <summary>
        /// Keyed by the name passed to Get. Each value's idle clock restarts whenever its Value is
        /// read.
        /// </summary>
        private readonly ConcurrentDictionary<string, CacheData<Stream>> _dictionary = new ConcurrentDictionary<string, CacheData<Stream>>();
        private readonly HashSet<string> _sourcePaths;

        private static CacheProvider _instance;

        public CacheProvider(IEnumerable<string> paths, string subPath, TimeSpan cleanupPeriod, TimeSpan lifeTime)
        {
            _cleaner = new Timer(cleanupPeriod.TotalMilliseconds);
            _cleaner.Elapsed += cleanup;
            _lifeTime = lifeTime;
            // Only folders that exist when the provider is built are searched later, and the
            // HashSet drops duplicate paths.
            _sourcePaths = new HashSet<string>(paths.Select(p => Path.Combine(p, subPath)).Where(Directory.Exists));
        }

        // public for business_lib imports
        public static CacheProvider Instance
        {
            get
            {
                lock (LOCKER)
                {
                    return _instance ?? (_instance = new CacheProvider(AddonPathHelper.Paths, IMAGES_SUB_PATH,
                        CLEANUP_PERIOD_DEFAULT, LIFETIME_DEFAULT));
                }
            }
        }

        private void cleanup(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            // Enumerating a ConcurrentDictionary while removing from it does not throw, so expired
            // entries can be removed inside the loop.
            IEnumerable<KeyValuePair<string, CacheData<Stream>>> expired =
                _dictionary.Where(p => p.Value.NotUsingTime >= _lifeTime);

            foreach (KeyValuePair<string, CacheData<Stream>> pair in expired)
            {
                // TryRemove fails if another thread removed the key between the scan and this
                // call.
                if (_dictionary.TryRemove(pair.Key, out CacheData<Stream> removed))
                {
                    Log.Trace("Cleaning cache data {0}. Already passed {1} after the last using", pair.Key, removed.NotUsingTime);
                }
                else
                {
                    Log.Warn("Can't delete cache data {0}", pair.Key);
                }
            }
            
            _cleaner.Enabled = _dictionary.Any();
        }

        // public for business_lib imports
        public Stream Get(string name)
        {
            if (!_dictionary.TryGetValue(name, out CacheData<Stream> value))
            {
                if (tryCachingData(name, out value))
                {
                    // TryAdd returns false if another thread cached the same name first. The
                    // loaded stream is still returned but is not kept, and |= leaves an already
                    // running timer on.
                    _cleaner.Enabled |= _dictionary.TryAdd(name, value);
                }
            }
            
            if (value != null)
            {
                // Reading Value restarts the idle clock. The position is rewound because the same
                // stream object goes to every caller of this name.
                value.Value.Position = 0;
            }

            return value == null ? null : value.Value;
        }

        private bool tryCachingData(string name, out CacheData<Stream> value)
        {
            // in theory we should control access for same files, but really it's not important
            value = null;
            foreach (string path in _sourcePaths)
            {
                if (Directory.Exists(Path.Combine(path, Path.GetDirectoryName(name) ?? "")))
                {
                    // The extension is ignored: for example, "door.png" becomes "door.*", so
                    // "door.jpg" also matches, and the first file found wins.
                    string pattern = Path.ChangeExtension(name, "*");
                    string foundPath = Directory.GetFiles(path, pattern, SearchOption.TopDirectoryOnly).FirstOrDefault();
                    if (!string.IsNullOrWhiteSpace(foundPath))
                    {
                        using (var fileStream = File.Open(foundPath, FileMode.Open, FileAccess.Read))
                        {
                            var buf = new MemoryStream();
                            fileStream.CopyTo(buf);
                            // The file is closed once its bytes are copied into the MemoryStream.
                            value = new CacheData<Stream>(buf);
                        }

                        return true;
                    }
                }
            }

            return false;
        }
    }
}
