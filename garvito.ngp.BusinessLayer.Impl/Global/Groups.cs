/*
 * Maps repository group records into the business layer and tracks which objects belong to which
 * group. GroupsHelper converts between raw SObject records and Group values. GroupsTransaction
 * packs changed groups into packets and applies them to the remote groups manager on commit, and
 * GroupsSnapshot builds groups from slice packets. GroupsManager keeps a configuration consumer
 * per host; new or modified items make it read Membership trading offers and raise the change
 * event when bindings change. Bind, Unbind and Objects call the remote manager and fill or
 * invalidate a per-group object cache keyed by group id.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Text;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Linq;
using garvito.ru.InfraServer;
using garvito.ru.InfraServer.Global;
using garvito.ngp.Common;
using garvito.ngp.BusinessLayer;
using garvito.ngp.BusinessLayer.Local;
using garvito.ngp.BusinessLayer.Global;
using CommonNotification;
using garvito.ru.Notification;
using Guid = System.Guid;
using garvito.ngp.BusinessLayer.Impl.Global;
using System.Collections;
using garvito.ngp.Common.Logging;
using Dict = System.Collections.Generic.Dictionary<string, object>;
using omg.org.CosTrading;
using garvito.ngp.Component;
using ConfiguratorInterface;
using System.ComponentModel;

namespace garvito.ngp.BusinessLayer.Impl.Global
{
    class GroupsHelper
    {
        /// <summary>
        /// Builds a Group from the raw id and the brief, lengthy and description names. The reverse
        /// Convert below writes Name.Short, Name.Long and Description back into the same three
        /// slots, so a round trip keeps all three texts.
        /// </summary>
        public static Group Convert(SObject raw)
        {
            return new Group(raw.Id.Convert(), raw.Names.Brief, raw.Names.Lengthy, raw.Names.Description);
        }

        public static SObject Convert(Group g)
        {
            var names = new SNames(g.Name.Short, g.Name.Long, g.Description);
            return new SObject(g.Id.Convert(), names);
        }
    }

    class GroupsTransaction : Transaction<global::garvito.ru.InfraServer.Global.GroupsManager, Group>
    {
        public GroupsTransaction(Robust<global::garvito.ru.InfraServer.Global.GroupsManager> mgr):base(mgr)
        {
        }

        /// <summary>
        /// Sends every change gathered by the base transaction in one Apply call, together with the
        /// commit comment.
        /// </summary>
        protected override void DoCommit(global::garvito.ru.InfraServer.Global.GroupsManager mgr, string comment)
        {
            mgr.Apply(_change.ToArray(), comment);
        }

        protected override EPackContent ContentModified
        {
            get { return EPackContent.Modified; }
        }

        protected override EPackContent ContentNew
        {
            get { return EPackContent.New; }
        }

        protected override EPackContent ContentRemoved
        {
            get { return EPackContent.Removed; }
        }

        /// <summary>
        /// Wraps one group in a packet tagged with the given content kind, which the base class
        /// picks from the three properties above.
        /// </summary>
        protected override SPacket Pack(Group g, EPackContent content)
        {
            var res = new SPacket();
            res.SetGroup(GroupsHelper.Convert(g), content);
            return res;
        }
    }

    class GroupsSnapshot : Snapshot<Group, SObject>
    {
        public GroupsSnapshot(Slice slice)
            : base(slice)
        {
        }
 
        /// <summary>
        /// Only packets tagged Modified become groups here; relation packets are handled by the
        /// base Split, and any other kind is dropped.
        /// </summary>
        protected override void Split(SPacket pack, ObjectsDelegate obj)
        {
            if (pack.Discriminator == EPackContent.Modified)
                obj(pack.GetGroup());
        }
 
        protected override Group Convert(SObject raw)
        {
            return GroupsHelper.Convert(raw);
        }
    }

    class GroupsManager :
        Manager<Group, global::garvito.ru.InfraServer.Global.GroupsManager>, IGroupsManager
    {
        private ITypedContainer<IHost> _hosts;
        private ActiveConsumerFactory _consumerFactory;
        /// <summary>
        /// Membership bindings read from trading offers: the key is an access point and the value
        /// is a set of group names, stored as dictionary keys with null values.
        /// </summary>
        private Dictionary<string, Dictionary<string, object>> _bindings
            = new Dictionary<string, Dictionary<string, object>>();
        /// <summary>
        /// One notification consumer per host, keyed by host name; guarded by _lockThis.
        /// </summary>
        private Dictionary<string, ConsumerHelper> _consumers = new Dictionary<string, ConsumerHelper>();
        /// <summary>
        /// Object names bound to each group. Objects fills it, while Bind, Unbind and membership
        /// notifications clear it.
        /// </summary>
        private ConcurrentDictionary<Guid, List<string>> _cachedGroups = new ConcurrentDictionary<Guid, List<string>>();

        private object _lockThis = new object();

        public GroupsManager(garvito.ngp.Common.IContainer container, string sponsorNode, ActiveConsumerFactory consumerFactory,
            ITypedContainer<IHost> hosts) :
            base(sponsorNode, consumerFactory, container)
        {
            _hosts = hosts;
            _consumerFactory = consumerFactory;
            ConnectHandlers();
        }

        /// <summary>
        /// Subscribes to every host present now, then follows later additions and removals through
        /// OnHostsChanged; with no host container nothing is watched.
        /// </summary>
        private void ConnectHandlers()
        {
            if (_hosts == null)
                return;

            foreach (IHost host in _hosts)
            {
                ConnectTo(host);
            }
            
            _hosts.CollectionChanged += OnHostsChanged;
        }

        /// <summary>
        /// The callback captures the host name so OnConfigChanged knows which host sent the events.
        /// A second call for the same name replaces the stored helper.
        /// </summary>
        private void ConnectTo(IHost h)
        {
            lock (_lockThis)
                _consumers[h.Name] = new ConsumerHelper(_consumerFactory, h, 
                    (sender, events) => OnConfigChanged(h.Name, sender, events));
        }

        private void DisconnectHandlers()
        {
            if (_hosts == null)
                return;

            foreach (IHost host in _hosts)
                DisconnectFrom(host);
            
            _hosts.CollectionChanged -= OnHostsChanged;
        }

        /// <summary>
        /// The helper is taken out under the lock but disposed after the lock is released, so
        /// disposal never runs while _lockThis is held. An unknown host is ignored.
        /// </summary>
        private void DisconnectFrom(IHost h)
        {
            ConsumerHelper helper = null;
            lock (_lockThis)
            {
                if (!_consumers.TryGetValue(h.Name, out helper))
                    return;
                
                _consumers.Remove(h.Name);
            }

            helper.Dispose();
        }

        /// <summary>
        /// Only item-status bodies with status Modified or New lead to a membership refresh;
        /// removals and other event bodies are ignored.
        /// </summary>
        private void OnConfigChanged(string host, object sender, garvito.ru.Notification._Event[] events)
        {
            foreach (var e in events)
            {
                var body = e.Body;
                if (body is global::garvito.ru.InfraServer.SItemStatus)
                {
                    var item = (global::garvito.ru.InfraServer.SItemStatus)body;
                    if (item.Status == global::garvito.ru.InfraServer.EStatus.Modified
                        || item.Status == global::garvito.ru.InfraServer.EStatus.New)
                        ProcessEvent(host, item.ItemName);
                }
            }
        }

        /// <summary>
        /// Turns a changed item into an object name with no access point and asks the host's trader
        /// for Membership offers on it. A Service name becomes an Object name whose parent is the
        /// host. If the host is not the Impl.Host type, the method returns without doing anything.
        /// Parse errors and every other exception end in the catch below and are only logged, never
        /// passed to the caller.
        /// </summary>
        private void ProcessEvent(string hostName, string serviceName)
        {
            try
            {
                var name = ObjectName.Parse(serviceName);
                if (name.NameType == ENameType.Service)
                {
                    name.ReplaceNameType(ENameType.Object);
                    name.ReplaceObjectParent(hostName);
                }
                name.ReplaceAccessPoint(string.Empty);

                var host = _hosts.Lookup(hostName) as garvito.ngp.BusinessLayer.Impl.Host;
                if (host == null)
                    return;

                string ap = name.ToString();

                Offer[] offers = host.TradingHelper.GetApplicationOffersByAccessPoint(ThOfferType.Make("Membership"), ap);
                // Any membership offer may move objects between groups, so the whole per-group
                // cache is dropped rather than single entries.
                if (offers.Length != 0)
                    _cachedGroups.Clear();

                bool wasUpdated = false;
                foreach (var offer in offers)
                {
                    string cam;
                    Dictionary<string, object> groups;
                    Parse(offer, out cam, out groups);
                    lock (_lockThis)
                    {
                        // GroupsOf also creates and stores an empty entry for cam when none
                        // exists.
                        Dictionary<string, object> groupsOfCam = GroupsOf(cam);
                        if (groups == groupsOfCam)
                            continue;
                        
                        // An empty group list removes the binding for the access point instead of
                        // storing an empty set.
                        if (groups.Count > 0)
                            _bindings[ap] = groups;
                        else
                            _bindings.Remove(ap);

                        wasUpdated = true;
                    }
                }

                // Subscribers are notified once per event, however many offers changed, and only
                // if at least one did.
                if (wasUpdated)
                    CallHandler();
                
            }
            catch (Exception e)
            {
                Log.Error(e, "Couldn't process an event");
            }
        }

        private Dictionary<string, object> GroupsOf(string camera)
        {
            lock (_lockThis)
            {
                Dictionary<string, object> res = null;
                if (!_bindings.TryGetValue(camera, out res))
                {
                    res = new Dictionary<string, object>();
                    _bindings[camera] = res;
                }

                return res;
            }
        }

        /// <summary>
        /// Reads the access_point and groups properties of the offer. A group name that appears
        /// twice makes Add throw, and ProcessEvent catches and logs that.
        /// </summary>
        private static void Parse(Offer offer, out string ap, out Dictionary<string, object> groups)
        {
            ap = (string)Trading.GetPropertyValue(offer, "access_point", false);
            string[] groupsNames = (string[])Trading.GetPropertyValue(offer, "groups", false);
            groups = new Dictionary<string, object>();
            foreach (string group in groupsNames)
                groups.Add(group, null);
        }

        /// <summary>
        /// Only Add and Remove are handled; other actions and elements that are not hosts change
        /// nothing.
        /// </summary>
        private void OnHostsChanged(object sender, CollectionChangeEventArgs e)
        {
            IHost host = e.Element as IHost;
            if (host == null)
                return;

            switch (e.Action)
            {
                case CollectionChangeAction.Add:
                    ConnectTo(host);
                    break;

                case CollectionChangeAction.Remove:
                    DisconnectFrom(host);
                    break;
            }
        }

        public override ITransaction<Group> Begin()
        {
            return new GroupsTransaction(_mgr);
        }

        protected override global::garvito.ru.InfraServer.Global.GroupsManager GetManager(SharedDatabaseManager sharedDb)
        {
            return sharedDb.GetGroupsManager();
        }

        protected override ISnapshot<Group> MakeSnapshot(global::garvito.ru.InfraServer.Global.Slice slice)
        {
            return new GroupsSnapshot(slice);
        }

        /// <summary>
        /// Only global names of object type Group or Relation count as changes for this manager's
        /// event (see Manager.OnReceive).
        /// </summary>
        protected override bool IsProperObject(ObjectName name)
        {
            return name.ObjectType == "Group" || name.ObjectType == "Relation";
        }

        #region IGroupsManager members

        /// <summary>
        /// The remote call runs first, with Convert mapping its errors. The cached object list for
        /// this group is dropped only after that call returns.
        /// </summary>
        public void Bind(Group g, string obj)
        {
            _mgr.ExecuteMethod(mgr => mgr.Bind(g.Id.Convert(), obj), Convert);
            List<string> cached;
            _cachedGroups.TryRemove(g.Id, out cached);
        }

        public void Unbind(Group g, string obj)
        {
            _mgr.ExecuteMethod(mgr => mgr.Unbind(g.Id.Convert(), obj), Convert);
            List<string> cached;
            _cachedGroups.TryRemove(g.Id, out cached);
        }

        /// <summary>
        /// Removing an object from all its groups can affect any group, so the whole cache is
        /// cleared.
        /// </summary>
        public void Unbind(string obj)
        {
            _mgr.ExecuteMethod(mgr => mgr.UnbindGroups(obj), Convert);
            _cachedGroups.Clear();
        }

        /// <summary>
        /// When a cached list exists, that list itself is returned, so callers share one instance.
        /// Otherwise the list is filled by the remote call and stored for later calls.
        /// </summary>
        public IEnumerable<string> Objects(Group g)
        {
            List<string> res = null;
            if (_cachedGroups.TryGetValue(g.Id, out res))
                return res;

            res = new List<string>();
            _mgr.ExecuteMethod(mgr => res.AddRange(mgr.Objects(g.Id.Convert())), Convert);
            if (res != null)
                _cachedGroups[g.Id] = res;
            return res;
        }

        #endregion

        /// <summary>
        /// Maps remote exceptions to business-layer exceptions by exact type. Subclasses and any
        /// other type fall through without throwing here.
        /// </summary>
        private void Convert(Exception e)
        {
            if (e.GetType() == typeof(XInsufficientId))
                throw new InsufficientId();
            if (e.GetType() == typeof(XRepoError))
                throw new RepositoryError(e.Message);
            if (e.GetType() == typeof(XTraderError))
                throw new garvito.ngp.BusinessLayer.Global.TraderError(e.Message);
        }

        /// <summary>
        /// Host consumers are detached before the base class disposes the sponsor consumer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                DisconnectHandlers();
            
            base.Dispose(disposing);
        }

    }
}
