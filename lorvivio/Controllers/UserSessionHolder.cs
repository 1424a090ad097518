using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using garvito.ngp.BusinessLayer;
using garvito.ngp.Common.Logging;
using lorvivio.Interfaces;

namespace lorvivio.Controllers
{
    /// <summary>
    /// The signed-in users of the HTTP front end: a user's session is opened by the server's sign-in on
    /// the first request, kept for the next ones with the same password, and closed when no request used
    /// it for one period of the timer (ms).
    /// </summary>
    public class UserSessionHolder : IDisposable
    {
        private class Entry
        {
            public IUserSession Session;
            public string Password;
            public bool Used;
        }

        private readonly IBusinessLayerProvider _provider;
        private readonly Dictionary<string, Entry> _sessions = new Dictionary<string, Entry>();
        private readonly Timer _timer;

        public UserSessionHolder(IBusinessLayerProvider provider, double sessionTimeout)
        {
            _provider = provider;
            _timer = new Timer(sessionTimeout);
            _timer.Elapsed += onTimer;
            _timer.Start();
        }

        /// <summary>The user's session, or null when the server refuses the login and password.</summary>
        public IUserSession GetSession(string login, string password)
        {
            lock (_sessions)
            {
                Entry entry;
                if (_sessions.TryGetValue(login, out entry) && entry.Password == password)
                {
                    entry.Used = true;
                    return entry.Session;
                }

                var session = _provider.Authenticate(login, password);
                if (session == null)
                {
                    Log.Warn("User '{0}' is refused", login);
                    return null;
                }
                close(login);
                _sessions[login] = new Entry { Session = session, Password = password, Used = true };
                return session;
            }
        }

        public void Dispose()
        {
            _timer.Dispose();
            lock (_sessions)
            {
                foreach (var login in _sessions.Keys.ToList())
                {
                    close(login);
                }
            }
        }

        private void onTimer(object sender, ElapsedEventArgs e)
        {
            lock (_sessions)
            {
                foreach (var pair in _sessions.ToList())
                {
                    if (pair.Value.Used)
                    {
                        pair.Value.Used = false;
                    }
                    else
                    {
                        close(pair.Key);
                    }
                }
            }
        }

        private void close(string login)
        {
            Entry entry;
            if (!_sessions.TryGetValue(login, out entry))
            {
                return;
            }
            _sessions.Remove(login);
            try
            {
                entry.Session.Dispose();
            }
            catch (Exception e)
            {
                Log.Warn(e, "Can't close the session of '{0}'", login);
            }
        }
    }
}
