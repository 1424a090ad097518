// Stand-in for the sign-in and access checks of the vendor's native MMClient.dll (its SecurityClient_*
// functions), managed half: MMClient.c calls these methods through Mono's embedding API. They talk to the
// server's security manager (SecurityManager/Server) and shared database as a client does:
// - sign-in: PreAuthenticate(login) gives a challenge, Authenticate(SHA-256(challenge + UTF-8 of
//   CryptoHelper.EncodePassword(password)), challenge) a token; the server refuses a wrong password;
// - the user and role: the server's configuration (users, user assignments, roles);
// - permissions: an entry (role, operation, facility = the object's name) in the access control list of
//   the object's packet (or its nearest parent's): the shared database's for global names such as
//   "security/SecurityManager.0", the node's configuration for "hosts/<node>/..." names. A role that holds
//   the super user permission globally is unrestricted;
// - timezones: the shared database's timezones manager, evaluated with 044's interval enumerators.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using garvito.ngp.BusinessLayer;
using garvito.ngp.BusinessLayer.Global;
using garvito.ngp.BusinessLayer.Impl.Global;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ru.InfraServer;
using garvito.ru.InfraServer.SecurityManager;
using garvito.ru.InfraServer._New;
using garvito.ru.InfraServer._New.ConfigRepository_package;
using ConfigRepository = garvito.ru.InfraServer._New.ConfigRepository;
using SConfigPacket = garvito.ru.InfraServer._New.SConfigPacket;
using Raw = garvito.ru.InfraServer.Global;

namespace MMClientBridge
{
    public static class Bridge
    {
        private const string GlobalFacility = "security/SecurityManager.0";
        private static readonly Guid SuperUserPermissionId = new Guid("DA354BBF-7BA7-4A9E-B8EE-99F5F7364574");

        /// <summary>Answers of CheckAccess (043's AuthAccessCode).</summary>
        private const int Granted = 0, Forbidden = 1, InvalidParamsError = 2, UnknownError = 3;

        private class Session
        {
            public string Endpoints, UserId, RoleId, Token, Permissions;
            public bool TimezoneAllowed = true;
        }

        private static readonly Dictionary<int, Session> Sessions = new Dictionary<int, Session>();
        private static int _lastId;

        private static T Find<T>(string endpoints, string name) where T : class
        {
            return CorbaUtils.InitializeNamingServiceContainer(endpoints).FindExternalObject(name) as T;
        }

        private static Session Get(int id)
        {
            lock (Sessions)
                return Sessions[id];
        }

        /// <summary>A session's id (above 0); -1 when the server refuses the login or password, -2 on any other failure.</summary>
        public static int Authenticate(string endpoints, string login, string password)
        {
            try
            {
                var sm = Find<ISecurityManager>(endpoints, "SecurityManager/Server");
                byte[] challenge = sm.PreAuthenticate(login), response;
                using (var sha = SHA256.Create())
                    response = sha.ComputeHash(challenge.Concat(Encoding.UTF8.GetBytes(CryptoHelper.EncodePassword(password))).ToArray());
                var session = new Session { Endpoints = endpoints, Token = Encoding.UTF8.GetString(sm.Authenticate(response, challenge, false)) };
                SConfig config = sm.GetConfig();
                session.UserId = config.users.First(u => string.Equals(u.login, login, StringComparison.OrdinalIgnoreCase)).index;
                session.RoleId = config.userAssignments.Where(a => a.userId == session.UserId).Select(a => a.roleId).FirstOrDefault() ?? "";
                session.Permissions = Permissions(session);
                lock (Sessions)
                {
                    Sessions[++_lastId] = session;
                    return _lastId;
                }
            }
            catch (AuthFailed)
            {
                return -1;
            }
            catch (Exception e)
            {
                Log.Error(e, "Authentication failed");
                return -2;
            }
        }

        /// <summary>"userId\nroleId\ntoken".</summary>
        public static string Info(int id)
        {
            Session s = Get(id);
            return s.UserId + "\n" + s.RoleId + "\n" + s.Token;
        }

        public static bool RenewSession(int id)
        {
            try
            {
                Session s = Get(id);
                Find<ISecurityManager>(s.Endpoints, "SecurityManager/Server").RenewSession(s.Token);
                return true;
            }
            catch (Exception e)
            {
                Log.Error(e, "RenewSession failed");
                return false;
            }
        }

        public static void CloseSession(int id)
        {
            Session s = Get(id);
            Find<ISecurityManager>(s.Endpoints, "SecurityManager/Server").CloseSession(s.Token);
        }

        public static void Release(int id)
        {
            lock (Sessions)
                Sessions.Remove(id);
        }

        /// <summary>The access control list entries that name the object, from its packet or its nearest parent's.</summary>
        private static SPermission[] Acl(string endpoints, string objectName)
        {
            string[] parts = objectName.Split('/');
            ConfigRepository repo = parts.Length > 2 && parts[0] == "hosts"
                ? Find<ConfigManager>(endpoints, "hosts/" + parts[1] + "/ConfigManagement/Manager").ConfigRepository()
                : Find<SharedDatabaseManager>(endpoints, "SharedDatabaseManagement/Manager").GetSharedRepository();
            for (int n = parts.Length; ; n--)
            {
                try
                {
                    SConfigPacket packet = repo.GetConfigPart(CorbaHelpers.StringToCosName(string.Join("/", parts.Take(n))), CONF_META.ConstVal);
                    return packet.Meta.AccessControlList.Where(p => p.facility == objectName).ToArray();
                }
                catch (XNotFound)
                {
                    if (n <= (parts[0] == "hosts" ? 3 : 1))
                        throw;
                }
            }
        }

        private static bool Holds(SPermission[] acl, string roleId, Guid operationId)
        {
            Guid op;
            return acl.Any(p => string.Equals(p.roleId, roleId, StringComparison.OrdinalIgnoreCase)
                && Guid.TryParse(p.operationId, out op) && op == operationId);
        }

        public static bool IsUnrestricted(int id)
        {
            Session s = Get(id);
            return Holds(Acl(s.Endpoints, GlobalFacility), s.RoleId, SuperUserPermissionId);
        }

        public static int CheckAccess(int id, string objectName, string operationId)
        {
            Guid op;
            if (string.IsNullOrEmpty(objectName) || !Guid.TryParse(operationId, out op))
                return InvalidParamsError;
            try
            {
                Session s = Get(id);
                if (IsUnrestricted(id) || Holds(Acl(s.Endpoints, objectName), s.RoleId, op))
                    return Granted;
                return Forbidden;
            }
            catch (XNotFound)
            {
                return InvalidParamsError;
            }
            catch (Exception e)
            {
                Log.Error(e, "CheckAccess failed");
                return UnknownError;
            }
        }

        /// <summary>The role (as the server holds it) and its global permissions, to see them change.</summary>
        private static string Permissions(Session s)
        {
            SRole role = Find<ISecurityManager>(s.Endpoints, "SecurityManager/Server").GetRoleById(s.RoleId);
            return string.Join("|", new[] { role.index, role.timezone, role.supervisor, role.supervisorExport }
                .Concat(role.restrictions.limits.Select(l => l.name + "=" + l.value))
                .Concat(Acl(s.Endpoints, GlobalFacility).Where(p => string.Equals(p.roleId, s.RoleId, StringComparison.OrdinalIgnoreCase))
                    .Select(p => p.operationId + ":" + p.restrictions)));
        }

        /// <summary>True once after the session's role or global permissions have changed on the server.</summary>
        public static bool IsPermissionsChanged(int id)
        {
            Session s = Get(id);
            string now = Permissions(s);
            lock (s)
            {
                bool changed = now != s.Permissions;
                s.Permissions = now;
                return changed;
            }
        }

        /// <summary>A role without a timezone may work at any time. While the server cannot be asked, the last answer stands.</summary>
        public static bool IsAllowedTimezone(int id)
        {
            Session s = Get(id);
            try
            {
                string tz = Find<ISecurityManager>(s.Endpoints, "SecurityManager/Server").GetRoleById(s.RoleId).timezone;
                return s.TimezoneAllowed = string.IsNullOrEmpty(tz) || new Guid(tz) == Guid.Empty || IsInTimezone(s.Endpoints, tz);
            }
            catch (Exception e)
            {
                Log.Warn(e, "IsAllowedTimezone: the server cannot be asked; the last answer stands");
                return s.TimezoneAllowed;
            }
        }

        /// <summary>Whether now lies in the timezone; false for an unknown one.</summary>
        public static bool IsInTimezone(string endpoints, string tzId)
        {
            Raw.Slice slice = Find<SharedDatabaseManager>(endpoints, "SharedDatabaseManagement/Manager").GetTimezonesManager().MakeSlice(true);
            Raw.SPacket[] packets = slice._Get(Raw.EGeneration.All, 0, 0);
            slice.Destroy();
            var zones = packets.Where(p => p.Discriminator == Raw.EPackContent.PackContentModifyTimezone)
                .Select(p => TzHelper.Convert(p.GetTimezone())).ToDictionary(z => z.Id);
            var relations = packets.Where(p => p.Discriminator == Raw.EPackContent.Relation).Select(p => p.GetRelation()).ToList();
            Timezone zone;
            if (!zones.TryGetValue(new Guid(tzId), out zone))
                return false;
            DateTime now = DateTime.Now;
            var ranges = new Ranges(zones, relations, now.AddYears(-1), now.AddYears(1)).Of(zone);
            while (ranges.MoveNext() && ranges.Current.Begin <= now)
            {
                if (now < ranges.Current.End)
                    return true;
            }
            return false;
        }

        /// <summary>The time ranges of a timezone, composed from its operands as 044's timezone tests do.</summary>
        private class Ranges
        {
            private readonly Dictionary<Guid, Timezone> _zones;
            private readonly List<Raw.SRelation> _relations;
            private readonly DateTime _start, _limit;

            public Ranges(Dictionary<Guid, Timezone> zones, List<Raw.SRelation> relations, DateTime start, DateTime limit)
            {
                _zones = zones;
                _relations = relations;
                _start = start;
                _limit = limit;
            }

            public IEnumerator<TimeRange> Of(Timezone zone)
            {
                var basic = zone as TimezoneBasic;
                if (basic != null)
                {
                    if (!basic.Start.DayOfWeek.HasValue)
                        return new BasicEnum(basic, _start, _limit);
                    var days = new DayOfWeekEnum((DayOfWeek)(basic.Start.DayOfWeek.Value % 7), _start, _limit);
                    var onlyDay = new Start { DayOfWeek = basic.Start.DayOfWeek };
                    var time = onlyDay.Equals(basic.Start)
                        ? new TimezoneBasic(new Start(hour: 0, minute: 0, second: 0, millisecond: 0), basic.Length, basic.Period)
                        : basic;
                    return new IntersectionEnum(days, new BasicEnum(time, _start, _limit));
                }
                var operands = new Stack<Timezone>(_relations.Where(r => new Guid(r.Parent.value) == zone.Id)
                    .Select(r => _zones[new Guid(r.Child.value)]));
                switch (((TimezoneComposite)zone).Operation)
                {
                    case SetOperation.Complement:
                        return operands.Count == 0 ? Infinity() : new NegationEnum(Of(operands.Pop()));
                    case SetOperation.Union:
                        return Fold(operands, (a, b) => new UnionEnum(a, b), Zero());
                    case SetOperation.Intersection:
                        return operands.Count > 1 ? Fold(operands, (a, b) => new IntersectionEnum(a, b), Infinity()) : Zero();
                    case SetOperation.SymDifference:
                        return Fold(operands, (a, b) => new SdiffEnum(a, b), Zero());
                }
                return Zero();
            }

            private IEnumerator<TimeRange> Fold(Stack<Timezone> operands, Func<IEnumerator<TimeRange>, IEnumerator<TimeRange>, IEnumerator<TimeRange>> op, IEnumerator<TimeRange> last)
            {
                if (operands.Count == 0)
                    return last;
                IEnumerator<TimeRange> first = Of(operands.Pop());
                return op(first, Fold(operands, op, last));
            }

            private static IEnumerator<TimeRange> Zero() { yield break; }

            private static IEnumerator<TimeRange> Infinity() { yield return new TimeRange(DateTime.MinValue); }
        }
    }
}
