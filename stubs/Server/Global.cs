// Stand-in for the vendor server's Global managers (garvito.ru.InfraServer.Global TimezonesManager and
// GroupsManager, which SharedDatabaseManager hands out): timezones or groups, the parent/child relations
// among them and (groups) the objects bound to a group, held in memory, with the rules of the top comment
// of 026's Global.cs. Each applied change raises an item status event on the node's infrastructure channel,
// named "<Owner>/<Type>.<id>" ("Timezones/Zone.<id>", "Groups/Group.<id>", "<Owner>/Relation.<child>").
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting;
using garvito.ru.InfraServer;
using garvito.ru.InfraServer.Global;
using NGuid = garvito.ru.Notification.Guid;

namespace NgpServerStub
{
    public class GlobalServant : Servant, TimezonesManager, GroupsManager
    {
        private readonly Node _node;
        private readonly bool _timezones;
        private readonly string _owner, _type;
        private Dictionary<Guid, SPacket> _objects = new Dictionary<Guid, SPacket>();
        private List<SRelation> _relations = new List<SRelation>();
        private readonly Dictionary<Guid, List<string>> _bound = new Dictionary<Guid, List<string>>();
        private int _revision;

        public GlobalServant(Node node, bool timezones)
        {
            _node = node;
            _timezones = timezones;
            _owner = timezones ? "Timezones" : "Groups";
            _type = timezones ? "Zone" : "Group";
        }

        public static Guid Id(NGuid id) { return new Guid(id.value); }

        public static Guid Id(SPacket p)
        {
            if (p.Discriminator == EPackContent.New || p.Discriminator == EPackContent.Modified || p.Discriminator == EPackContent.Removed)
                return Id(p.GetGroup().Id);
            STimezone tz = p.GetTimezone();
            return Id(tz.Discriminator == ESetOperation.SetNone ? tz.GetBasic().Id : tz.GetComposite().Id);
        }

        /// <summary>Applies the packets in order, all or none.</summary>
        public void Apply(SPacket[] packets, string comment)
        {
            if (packets == null || packets.Length == 0)
                throw new XNothingToCommit();
            var changed = new List<string>();
            lock (this)
            {
                var objects = new Dictionary<Guid, SPacket>(_objects);
                var relations = new List<SRelation>(_relations);
                foreach (SPacket p in packets)
                {
                    switch (p.Discriminator)
                    {
                        case EPackContent.RelationAdd:
                        case EPackContent.RelationRemove:
                            SRelation r = p.GetRelation();
                            Guid parent = Id(r.Parent), child = Id(r.Child);
                            Exist(objects, parent);
                            Exist(objects, child);
                            relations.RemoveAll(x => Id(x.Parent) == parent && Id(x.Child) == child);
                            if (p.Discriminator == EPackContent.RelationAdd)
                            {
                                if (parent == child || Reach(relations, child, false).Contains(parent))
                                    throw new XRecursion();
                                STimezone tz = objects[parent].GetTimezone();
                                if (_timezones && tz.Discriminator == ESetOperation.SetComplement && relations.Any(x => Id(x.Parent) == parent))
                                    throw new TimezonesManager_package.XTooManyOperands(tz.Discriminator.ToString());
                                relations.Add(r);
                            }
                            changed.Add("Relation." + child);
                            break;
                        case EPackContent.New:
                        case EPackContent.PackContentCreateTimezone:
                            if (objects.ContainsKey(Id(p)))
                                throw new XTheIdIsNotUnique();
                            Check(p, relations);
                            objects[Id(p)] = Stored(p);
                            changed.Add(_type + "." + Id(p));
                            break;
                        case EPackContent.Modified:
                        case EPackContent.PackContentModifyTimezone:
                            Exist(objects, Id(p));
                            Check(p, relations);
                            objects[Id(p)] = Stored(p);
                            changed.Add(_type + "." + Id(p));
                            break;
                        case EPackContent.Removed:
                        case EPackContent.PackContentRemoveTimezone:
                            Guid id = Id(p);
                            Exist(objects, id);
                            objects.Remove(id);
                            relations.RemoveAll(x => Id(x.Parent) == id || Id(x.Child) == id);
                            changed.Add(_type + "." + id);
                            break;
                        default:
                            throw new omg.org.CORBA.BAD_PARAM(0, omg.org.CORBA.CompletionStatus.Completed_No);
                    }
                }
                _objects = objects;
                _relations = relations;
                _revision++;
            }
            string timestamp = Idl.Now(), changeset = Guid.NewGuid().ToString();
            _node.InfraEvents.Push(changed.Distinct().Select(name => Idl.Event(garvito.ru.Notification.EEventScope.SCOPE_DOMAIN, _owner + "/" + name,
                new SItemStatus(_owner + "/" + name, EStatus.S_Changed, timestamp, changeset))).ToArray());
        }

        private SPacket Stored(SPacket p)
        {
            var stored = new SPacket();
            if (_timezones)
                stored.SetTimezone(p.GetTimezone(), EPackContent.PackContentModifyTimezone);
            else
                stored.SetGroup(p.GetGroup(), EPackContent.Modified);
            return stored;
        }

        /// <summary>A basic timezone: each start field free (-1) or in its calendar range (DayOfWeek Monday 1 to
        /// Sunday 7, as 044's TzIterator reads it), and no zone under it.</summary>
        private void Check(SPacket p, List<SRelation> relations)
        {
            if (!_timezones || p.GetTimezone().Discriminator != ESetOperation.SetNone)
                return;
            SStart s = p.GetTimezone().GetBasic().Start;
            short[] value = { s.Year, s.Month, s.DayOfMonth, s.DayOfWeek, s.Hour, s.Minute, s.Second, s.Millisecond };
            int[] low = { 1, 1, 1, 1, 0, 0, 0, 0 }, high = { 9999, 12, 31, 7, 23, 59, 59, 999 };
            string[] field = { "Year", "Month", "DayOfMonth", "DayOfWeek", "Hour", "Minute", "Second", "Millisecond" };
            for (int i = 0; i < value.Length; i++)
                if (value[i] != -1 && (value[i] < low[i] || value[i] > high[i]))
                    throw new TimezonesManager_package.XOutOfRange(field[i]);
            if (relations.Any(r => Id(r.Parent) == Id(p)))
                throw new TimezonesManager_package.XContainsNestedZones(Id(p).ToString());
        }

        private static void Exist(Dictionary<Guid, SPacket> objects, Guid id)
        {
            if (!objects.ContainsKey(id))
                throw new XDoesNotExist(id.ToString());
        }

        /// <summary>The object and its descendants (or ancestors).</summary>
        private static List<Guid> Reach(List<SRelation> relations, Guid id, bool up)
        {
            var found = new List<Guid> { id };
            for (int i = 0; i < found.Count; i++)
            {
                foreach (SRelation r in relations)
                {
                    Guid from = Id(up ? r.Child : r.Parent), to = Id(up ? r.Parent : r.Child);
                    if (from == found[i] && !found.Contains(to))
                        found.Add(to);
                }
            }
            return found;
        }

        public Slice MakeSlice(bool ignoreStale)
        {
            lock (this)
                return new SliceServant(this, _objects, _relations, _revision, ignoreStale);
        }

        public void Bind(NGuid group, string obj)
        {
            lock (this)
            {
                Exist(_objects, Id(group));
                List<string> objs;
                if (!_bound.TryGetValue(Id(group), out objs))
                    _bound[Id(group)] = objs = new List<string>();
                if (!objs.Contains(obj))
                    objs.Add(obj);
            }
        }

        public void Unbind(NGuid group, string obj)
        {
            List<string> objs;
            lock (this)
                if (_bound.TryGetValue(Id(group), out objs))
                    objs.Remove(obj);
        }

        public void UnbindGroups(string obj)
        {
            lock (this)
                foreach (List<string> objs in _bound.Values)
                    objs.Remove(obj);
        }

        public string[] Objects(NGuid group)
        {
            List<string> objs;
            lock (this)
                return _bound.TryGetValue(Id(group), out objs) ? objs.ToArray() : new string[0];
        }

        /// <summary>A read view of the state when it was made; stale once the manager has changed.</summary>
        private class SliceServant : Servant, Slice
        {
            private readonly GlobalServant _manager;
            private readonly Dictionary<Guid, SPacket> _objects;
            private readonly List<SRelation> _relations;
            private readonly int _revision;
            private readonly bool _ignoreStale;

            public SliceServant(GlobalServant manager, Dictionary<Guid, SPacket> objects, List<SRelation> relations, int revision, bool ignoreStale)
            {
                _manager = manager;
                _objects = objects;
                _relations = relations;
                _revision = revision;
                _ignoreStale = ignoreStale;
            }

            public SPacket[] _Get(EGeneration gen, int offset, int amount)
            {
                return Answer(_objects.Keys.Where(id => gen == EGeneration.All
                    || (gen == EGeneration.Actual && !_relations.Any(r => Id(r.Child) == id))
                    || (gen == EGeneration.Dead && !_relations.Any(r => Id(r.Parent) == id))), offset, amount);
            }

            public SPacket[] Relatives(NGuid id, ERelation rel, int offset, int amount)
            {
                Stale();
                Exist(_objects, Id(id));
                return Answer(rel == ERelation.Edges ? _objects.Keys.ToList() : Reach(_relations, Id(id), rel == ERelation.Predecessors), offset, amount);
            }

            public SPacket[] Incarnate(NGuid[] ids, bool ignoreAbsent)
            {
                Stale();
                if (!ignoreAbsent)
                    foreach (NGuid id in ids)
                        Exist(_objects, Id(id));
                return Answer(ids.Select(Id).Where(_objects.ContainsKey), 0, 0);
            }

            public void Destroy()
            {
                RemotingServices.Disconnect(this);
            }

            private void Stale()
            {
                if (!_ignoreStale && _manager._revision != _revision)
                    throw new Slice_package.XStale();
            }

            /// <summary>The objects (a page of them; amount 0: all), then every relation of them (as parent or child).</summary>
            private SPacket[] Answer(IEnumerable<Guid> ids, int offset, int amount)
            {
                Stale();
                var page = ids.Skip(offset).Take(amount > 0 ? amount : int.MaxValue).ToList();
                return page.Select(id => _objects[id]).Concat(_relations
                    .Where(r => page.Contains(Id(r.Parent)) || page.Contains(Id(r.Child)))
                    .Select(r => { var p = new SPacket(); p.SetRelation(r, EPackContent.Relation); return p; })).ToArray();
            }
        }
    }
}
