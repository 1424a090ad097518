/*
 * Wraps a native security session handle from MMClient.dll as a managed user session. The
 * constructor reads user, role, password and token data from the native side, resolves the role
 * through the security manager, then starts three timers. One polls for permission changes through
 * RefreshInfoIntervalGuard, one renews the session as a keep-alive and reports the sponsor host
 * invalid on a hang or failure, and one rechecks the timezone and raises TimezoneDenied. Loss of
 * the connection arrives through Root.OnInvalidSponsorHost and sets a flag, shared under a lock
 * with Dispose, that makes the timer handlers stop calling into the native session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ru.InfraServer.SecurityManager;

namespace garvito.ngp.BusinessLayer.Impl
{
    public class UserSession : IUserSession, IDisposable
    {
        /// <summary>
        /// Native session handle from the caller; every native call takes it, Dispose closes it and
        /// the finalizer releases it.
        /// </summary>
        private IntPtr _ptr;
        /// <summary>
        /// Filters permission-change notifications with a quiet window: a change reported by the
        /// native side opens the window by starting the timer, and changes seen while it runs are
        /// held back and reported once after it stops.
        /// </summary>
        private class RefreshInfoIntervalGuard : IDisposable
        {
            internal RefreshInfoIntervalGuard()
            {
                // Reading the interval here also fills _refreshInfoInterval, which Changed uses to
                // decide whether any filtering applies.
                _timer = new System.Timers.Timer(REFRESH_INFO_INTERVAL_CORRECTED);
                _timer.Elapsed+=  onTimer;
            }

            /// <summary>
            /// Stopping the timer on its first tick makes each Start run one window only, and
            /// Enabled turning false is what Changed reads as the window's end.
            /// </summary>
            private void onTimer(object sender, ElapsedEventArgs e)
            {
                lock (_lock)
                {
                    _timer.Stop();
                }
            }

            public void Dispose()
            {
                _timer.Elapsed -= onTimer;
                _timer.Stop();
                _timer.Dispose();
            }

            /// <summary>
            /// Reads REFRESH_INFO_INTERVAL once and caches it, with 500 ms as the floor: "3000"
            /// gives 3000, "200" is raised to 500, and "abc" or an out-of-range number makes
            /// Convert.ToInt32 throw, which is swallowed and leaves 500.
            /// </summary>
            private int REFRESH_INFO_INTERVAL_CORRECTED
            {
                get
                {
                    lock (_lock)
                    {
                        if (_refreshInfoInterval == null)
                        {
                            // Set before parsing so that any exception caught below still leaves a
                            // valid cached value.
                            _refreshInfoInterval = REFRESH_INFO_INTERVAL_DEFAULT;
                            string refreshInfoIntervalStr = Environment.GetEnvironmentVariable("REFRESH_INFO_INTERVAL");
                            string diagMessage = "REFRESH_INFO_INTERVAL is ";
                            diagMessage = string.IsNullOrEmpty(refreshInfoIntervalStr)? $"{diagMessage} default" : $"{diagMessage}{refreshInfoIntervalStr}";
                            Log.Debug(diagMessage);
                            if (!string.IsNullOrEmpty(refreshInfoIntervalStr))
                            {
                                try
                                {
                                    _refreshInfoInterval = Convert.ToInt32(refreshInfoIntervalStr);
                                    if (_refreshInfoInterval < REFRESH_INFO_INTERVAL_DEFAULT)
                                    {
                                        Log.Debug("REFRESH_INFO_INTERVAL reset to default cause the value less 500");
                                        _refreshInfoInterval = REFRESH_INFO_INTERVAL_DEFAULT;
                                    }
                                }
                                catch
                                {

                                }
                            }
                        }
                    }
                    return _refreshInfoInterval.Value;
                }
            }

            internal bool Changed(bool changedNative)
            {
                // At or below the 500 ms default no window is used and the native flag is passed
                // straight through.
                if (_refreshInfoInterval == null || _refreshInfoInterval.Value <= REFRESH_INFO_INTERVAL_DEFAULT)
                {
                    return changedNative;
                }

                // Example with a 2000 ms interval and 500 ms polling: a change at 0 ms returns
                // true and starts the window, a change at 500 ms is deferred, and the first poll
                // after 2000 ms with no new native change returns true for it.
                bool result = false;
                lock (_lock)
                {
                    if (changedNative)
                    {
                        if (!_timer.Enabled)
                        {
                            _timer.Start();
                            result = true;
                        }
                        else
                        {
                            _changeLater = true;
                        }
                    }
                    else
                    {
                        if (!_timer.Enabled)
                        {
                            // Reported only once the window has closed and the native side has
                            // nothing new, and cleared so it is reported a single time.
                            result = _changeLater;
                            _changeLater = false;
                        }
                    }
                }

                return result;
            }
            private int? _refreshInfoInterval;
            private bool _changeLater;
            /// <summary>
            /// Guards the timer state and _changeLater between Changed and onTimer, which run on
            /// different thread-pool threads.
            /// </summary>
            private object _lock = new object();
            private System.Timers.Timer _timer;

        }
        /// <summary>
        /// Holds a char pointer into the native session info; AsString copies it as an ANSI string,
        /// giving null for a zero pointer.
        /// </summary>
        private struct StringWrapper
        {
            private IntPtr s;

            public string AsString
            {
                get
                {
                    return Marshal.PtrToStringAnsi(s);
                }
            }
        }


        private RefreshInfoIntervalGuard _guard = new RefreshInfoIntervalGuard();
        /// <summary>
        /// Serializes Dispose, checkCC and onConnectionReset over _isDisposing and
        /// _connectionClosed.
        /// </summary>
        private readonly object _disposingLocker = new object();

        /// <summary>
        /// Field order and types must match the native struct returned by value from
        /// SecurityClient_GetSessionInfo, since the default sequential layout is used for
        /// marshalling.
        /// </summary>
        private struct SessionInfoPlainC
        {
            public StringWrapper userId;
            public StringWrapper roleId;
            public long passwordTimeLeft;
            public StringWrapper token;
            public ulong tokenExpirationTime;
        }

        private const string MMClient_dll = "MMClient.dll";

        [DllImport("MMClient.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SecurityClient_ReleaseSession(System.IntPtr ptr);


        [DllImport("MMClient.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SecurityClient_CloseSession(IntPtr ptr);

        [DllImport("MMClient.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool SecurityClient_RenewSession(IntPtr ptr);

        [DllImport("MMClient.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern SessionInfoPlainC SecurityClient_GetSessionInfo(IntPtr ptr);

        [DllImport("MMClient.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool SecurityClient_IsUnrestricted(IntPtr ptr);

        [DllImport("MMClient.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool SecurityClient_IsAllowedTimezone(IntPtr ptr);

        /// <summary>
        /// Both strings are marshalled as ANSI; the int result is cast to AuthAccessCode by the
        /// callers.
        /// </summary>
        [DllImport("MMClient.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int SecurityClient_CheckAccess(IntPtr ptr, [In] [MarshalAs(UnmanagedType.LPStr)] string objectName, [In] [MarshalAs(UnmanagedType.LPStr)] string operatioId);

        /// <summary>
        /// Takes the request buffer built by ManyRequest and returns a pointer that
        /// ManyResponse.Get decodes.
        /// </summary>
        [DllImport("MMClient.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr SecurityClient_CheckManyAccess(IntPtr session, IntPtr request);

        [DllImport("MMClient.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool SecurityClient_IsPermissionsChanged(IntPtr ptr);


        /// <summary>
        /// Gate flag switched between 0 and 1 with Interlocked so only one checkTZAllowed runs at a
        /// time; CHECK_STATE_NOT_PROCESSING is never assigned and so is 0.
        /// </summary>
        private int _checkStateProcessing;
        private readonly int CHECK_STATE_NOT_PROCESSING;
        private readonly int CHECK_STATE_PROCESSING = 1;
        /// <summary>
        /// Both the permission polling period and the floor for the configured guard interval.
        /// </summary>
        const int REFRESH_INFO_INTERVAL_DEFAULT = 500;
        /// <summary>
        /// Both the timezone recheck period and the default keep-alive period.
        /// </summary>
        const int REFRESH_SESSION_INTERVAL = 10000;
        private System.Timers.Timer _progressTimer;
        private string _login;
        /// <summary>
        /// Set on connection loss or at the end of Dispose; once true, the timer handlers return
        /// early, CheckManyAccess returns defaults and Dispose skips closing.
        /// </summary>
        private bool _connectionClosed;
        private bool _isDisposing;

        private string _userId;

        private RoleInfo _roleInfo;
        private Root _root;
        private AdditionalAuthFlags _flags;
        /// <summary>
        /// Stays long.MaxValue only until the constructor copies the native value.
        /// </summary>
        private long _passwordTimeLeft = long.MaxValue;

        private SponsorNodeIsChecking _sponsorNodeCheckingState;
        /// <summary>
        /// Never assigned, so 0; the two constants give the 0/1 states of
        /// _sponsorNodeCheckingState._value.
        /// </summary>
        private readonly int SPONSOR_NODE_IS_NOT_CHECHKING;
        private readonly int SPONSOR_NODE_IS_CHECHKING = 1;
        private System.Timers.Timer _keepAliveTimer;

        /// <summary>
        /// Reads SPONSOR_NODE_KEEP_ALIVE anew and logs on every access: "15000" gives 15000 ms,
        /// while an empty or unparsable value gives 10000 ms.
        /// </summary>
        public static int NodeKeepAlive
        {
            get
            {
                int result = REFRESH_SESSION_INTERVAL;
                string renewSessionTimeout = Environment.GetEnvironmentVariable("SPONSOR_NODE_KEEP_ALIVE");
                if (!string.IsNullOrEmpty(renewSessionTimeout))
                {
                    try
                    {
                        result = Convert.ToInt32(renewSessionTimeout);
                    }
                    catch
                    {

                    }
                }

                Log.Debug("Node keep alive is {0} ms", result);
                return result;
            }
        }

        /// <summary>
        /// Starts true so the first check that finds the timezone denied raises TimezoneDenied.
        /// </summary>
        private bool _isTZAllowed = true;
        private System.Timers.Timer _recheckTimezoneTimer;

        public UserSession(Robust<ISecurityManager> sm, IntPtr ptr, string login, Root root)
        {
            _root = root;
            _ptr = ptr;
            // A zero handle is rejected before any native call or timer is set up.
            if (this._ptr == IntPtr.Zero)
            {
                throw new AuthenticationException("Authentication failed !");
            }
            this._login = login;
            // The info strings point into native memory and are copied to managed strings right
            // away.
            SessionInfoPlainC info = SecurityClient_GetSessionInfo(this._ptr);

            _userId = info.userId.AsString;
            _passwordTimeLeft = info.passwordTimeLeft;

            if (root != null)
            {
                root.NativeBLAuthToken = info.token.AsString;
            }

            // An empty role id gives a default RoleInfo; otherwise the role is fetched from the
            // security manager and its index and timezone strings are parsed as Guids and its
            // limits copied.
            if (string.IsNullOrEmpty(info.roleId.AsString))
            {
                this._roleInfo = new RoleInfo();
            }
            else
            {
                SRole roleInfo = new SRole();
                sm.ExecuteMethod(manager => roleInfo = manager.GetRoleById(info.roleId.AsString), Log.Error);
                Guid roleIndex = new Guid(roleInfo.index);
                List<Limit> lim = new List<Limit>();
                foreach (var item in roleInfo.restrictions.limits)
                {
                    lim.Add(new Limit { Name = item.name, Value = item.value });
                }
                this._roleInfo = new RoleInfo(roleIndex, roleInfo.name, new Guid(roleInfo.timezone), roleInfo.supervisor,
                    roleInfo.supervisorExport, new Restrictions { Limits = lim.ToArray() });
            }

            if (_root != null)
            {
                _root.OnInvalidSponsorHost += onConnectionReset;
            }

            // System.Timers.Timer raises Elapsed on thread-pool threads, so ticks of these three
            // timers can run concurrently with each other and with Dispose.
            _progressTimer = new System.Timers.Timer();
            _progressTimer.Elapsed += checkPermissionsChanged;
            _progressTimer.Interval = REFRESH_INFO_INTERVAL_DEFAULT;
            _progressTimer.Start();

            _sponsorNodeCheckingState = new SponsorNodeIsChecking(NodeKeepAlive);
            _keepAliveTimer = new System.Timers.Timer();
            _keepAliveTimer.Elapsed += sendKeepAliveCommand;
            _keepAliveTimer.Interval = NodeKeepAlive;
            _keepAliveTimer.Start();

            _recheckTimezoneTimer = new System.Timers.Timer();
            _recheckTimezoneTimer.Elapsed += checkTZAllowed;
            _recheckTimezoneTimer.Interval = REFRESH_SESSION_INTERVAL;
            _recheckTimezoneTimer.Start();
        }

        /// <summary>
        /// Dispose does not suppress finalization, so the native release also runs for sessions
        /// that were closed by Dispose.
        /// </summary>
        ~UserSession()
        {
            SecurityClient_ReleaseSession(_ptr);
        }

        public string Login
        {
            get
            {
                return _login;
            }
        }

        public Guid UserId
        {
            get
            {
                // Parsed on every read; a malformed string makes new Guid throw FormatException,
                // while an empty one gives Guid.Empty.
                if (!string.IsNullOrEmpty(_userId)) return new Guid(_userId);
                return Guid.Empty;
            }
        }

        public RoleInfo Role
        {
            get
            {
                return _roleInfo;
            }
        }

        /// <summary>
        /// Asks the native session on every read; nothing is cached.
        /// </summary>
        public bool IsUnrestricted
        {
            get
            {
                return SecurityClient_IsUnrestricted(_ptr);
            }
        }

        public bool IsAllowedTimezone
        {
            get
            {
                return SecurityClient_IsAllowedTimezone(_ptr);
            }
        }

        public AdditionalAuthFlags Flags
        {
            get { return _flags; }
            set { _flags = value; }
        }

        public long PasswordTimeLeft
        {
            get { return _passwordTimeLeft; }
        }

        /// <summary>
        /// Timers are unhooked and stopped first, then, under the lock, _isDisposing makes checkCC
        /// true for any tick still in flight before the native session is closed.
        /// </summary>
        public void Dispose()
        {
            if (_root != null)
            {
                _root.OnInvalidSponsorHost -= onConnectionReset;
            }

            _progressTimer.Stop();
            _progressTimer.Elapsed -= checkPermissionsChanged;
            _progressTimer.Dispose();
            _keepAliveTimer.Stop();
            _keepAliveTimer.Elapsed -= sendKeepAliveCommand;
            _keepAliveTimer.Dispose();
            _recheckTimezoneTimer.Stop();
            _recheckTimezoneTimer.Elapsed -= checkTZAllowed;
            _recheckTimezoneTimer.Dispose();

            lock (_disposingLocker)
            {
                _isDisposing = true;
                if (!_connectionClosed)
                {
                    // Closed only when no connection loss was reported; _connectionClosed is then
                    // set either way so later handlers and CheckManyAccess stay away from the
                    // session.
                    SecurityClient_CloseSession(_ptr);
                }
                else
                {
                    Log.Error("Skipped closing user session due to server connection lost!");
                }

                _connectionClosed = true;
            }

            _guard.Dispose();
        }

        /// <summary>
        /// True once Dispose has begun or the connection is closed; each timer handler checks it
        /// before using _ptr.
        /// </summary>
        private bool checkCC
        {
            get
            {
                lock (_disposingLocker)
                {
                    if (_isDisposing)
                    {
                        return true;
                    }
                    if (_connectionClosed)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        private void checkTZAllowed(object sender, ElapsedEventArgs args)
        {
            // A tick that finds the flag already set skips, so a slow native call is never
            // overlapped by the next tick.
            if (Interlocked.CompareExchange(ref _checkStateProcessing, CHECK_STATE_PROCESSING, CHECK_STATE_NOT_PROCESSING) == CHECK_STATE_PROCESSING)
            {
                return;
            }
            try
            {
                if (checkCC) return;

                var isAllowedTimezone = SecurityClient_IsAllowedTimezone(_ptr);
                // Fires only on a change from allowed to denied: true then false raises the event,
                // false then false does not, and false then true rearms it.
                if (_isTZAllowed && !isAllowedTimezone)
                {
                    TimezoneDenied?.Invoke(this, new System.EventArgs());
                }

                _isTZAllowed = isAllowedTimezone;
            }
            finally
            {
                // Reset in finally so an exception from the native call does not leave every later
                // tick skipped.
                _checkStateProcessing = CHECK_STATE_NOT_PROCESSING;
            }
        }

        private void checkPermissionsChanged(object sender, ElapsedEventArgs args)
        {
            if (checkCC) return;

            // The native flag is polled every 500 ms and filtered by the guard before
            // PermissionsChanged is raised.
            var isPermissionsChanged = _guard.Changed(SecurityClient_IsPermissionsChanged(_ptr));
            if (isPermissionsChanged)
            {
                Log.Debug("Permissions has been changed. Call PermissionsChanged.");
                PermissionsChanged?.Invoke(this, new System.EventArgs());
            }
        }

        private void sendKeepAliveCommand(object sender, ElapsedEventArgs args)
        {
            if (checkCC) return;
            // A false result from CheckAndResetTime logs a warning and skips this tick.
            if (!this._sponsorNodeCheckingState.CheckAndResetTime())
            {
                Log.Warn("heartBeatTimer has some problem with delegate execution, skip!");
                return;
            }
            //set value if the value is SPONSOR_NODE_IS_NOT_CHECHKING
            if (Interlocked.CompareExchange(ref this._sponsorNodeCheckingState._value, SPONSOR_NODE_IS_CHECHKING, SPONSOR_NODE_IS_NOT_CHECHKING) == SPONSOR_NODE_IS_CHECHKING)
            {
                // Reached when the flag is still 1 from an earlier renew on another tick, which is
                // reported as a hang; this tick still goes on to renew.
                Log.Error("Previous RenewSession to hostagent  hang for {0} milliseconds", NodeKeepAlive);
                _root?.SendInvalidSponsorHost(InvalidSponsorHostReason.channelClosed);
            }
            // Checked again since Dispose or a connection reset may have happened on another
            // thread after the first check.
            if (checkCC) return;
            if (!SecurityClient_RenewSession(_ptr))
            {
                Log.Error("RenewSession Failed - send InvalidSponsorHost.");
                _root?.SendInvalidSponsorHost(InvalidSponsorHostReason.channelClosed);
            }
            // Cleared after every renew attempt, failed or not, so the next tick only sees a hang
            // if a renew is still running.
            Interlocked.Exchange(ref this._sponsorNodeCheckingState._value, SPONSOR_NODE_IS_NOT_CHECHKING);

        }

        public AuthAccessCode CheckAccess(string objectName, Guid operationId)
        {
            // The Guid is sent in its default hyphenated text form.
            return (AuthAccessCode)SecurityClient_CheckAccess(_ptr, objectName, operationId.ToString());
        }

        public AuthAccessCode CheckMacroAccess(Guid operationId, Guid macroId)
        {
            // Returns Forbidden for every input without asking the native session.
            return AuthAccessCode.Forbidden;
        }

        public AuthAccessCode CheckGlobalAccess(Guid operationId)
        {
            // Global operations are checked against one fixed object name.
            return (AuthAccessCode)SecurityClient_CheckAccess(_ptr,
                "security/SecurityManager.0", operationId.ToString());
        }

        /// <summary>
        /// On a closed connection or any exception, every request entry is returned in order with
        /// UnknownError, so two entries give two UnknownError tuples.
        /// </summary>
        public Tuple<string, Guid, AuthAccessCode>[] CheckManyAccess(KeyValuePair<string, Guid>[] request)
        {
            if (!_connectionClosed)
            {
                try
                {
                    // The request buffer is disposed only after ManyResponse.Get has decoded the
                    // native result.
                    using (var inputMessage = new ManyRequest(request))
                    {
                        return ManyResponse.Get(
                            SecurityClient_CheckManyAccess(_ptr, inputMessage.Ptr));
                    }
                }
                catch (Exception e)
                {
                    Log.Error(e, "CheckManyAccess failed!");
                }
            }
            var defaultResult = request.Select(r => Tuple.Create(r.Key, r.Value, AuthAccessCode.UnknownError));
            return defaultResult.ToArray();
        }

        public event PermissionsChangedEventHandler PermissionsChanged;

        public event TimezoneDeniedEventHandler TimezoneDenied;

        /// <summary>
        /// The reason is not used; any report closes the connection, which also makes Dispose skip
        /// SecurityClient_CloseSession.
        /// </summary>
        private void onConnectionReset(InvalidSponsorHostReason reason)
        {
            lock (_disposingLocker)
            {
                _connectionClosed = true;
            }
        }
    }
}
