/*
 * Provides shared machinery for reading repository data through a slice and for watching it
 * change. Snapshot wraps one remote slice: every read splits the returned packets into objects and
 * relation packets. A subclass converts the objects, which are cached by id, and the relations are
 * recorded as parent and child links; Lookup, Children and Parents answer from these caches first.
 * Manager obtains the shared database manager and the typed remote manager through Robust
 * wrappers, creates snapshots from new slices and listens on a sponsor node consumer.
 * Notifications about matching global objects that are newer than the last seen timestamp raise
 * ChangedHandler on the thread pool, and a repeat of the previous changeset is suppressed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using garvito.ru.InfraServer;
using garvito.ru.InfraServer.Global;
using garvito.ru.Notification;
using garvito.ngp.Common;
using garvito.ngp.BusinessLayer.Global;
using Raw = garvito.ru.InfraServer.Global;
using Local = garvito.ngp.BusinessLayer.Local;
using garvito.ngp.BusinessLayer.Impl.Global;
using Guid = System.Guid;
using DateTime = System.DateTime;

namespace garvito.ngp.BusinessLayer.Impl.Global
{
    using Global = global::garvito.ngp.BusinessLayer.Global;

    /// <summary>
    /// Raw is the struct record type that subclasses turn into T. All caches below are guarded by
    /// _lockSelf, which every read takes.
    /// </summary>
    abstract class Snapshot<T, Raw> : Global.ISnapshot<T> where T : Global.IUnique where Raw : struct
    {
        protected delegate void ObjectsDelegate(Raw obj);
        private delegate void RelationsDelegate(SRelation r);


        private object _lockSelf = new object();
        private Slice _slice;
        /// <summary>
        /// Objects already converted from this slice, keyed by id; an id found here is never
        /// requested from the slice again.
        /// </summary>
        private Dictionary<Guid, T> _objects = new Dictionary<Guid, T>();
        /// <summary>
        /// Links learned from relation packets: this map goes from parent id to child ids, and the
        /// one below goes from child to parents. Each list holds an id at most once.
        /// </summary>
        private Dictionary<Guid, List<Guid>> _children = new Dictionary<Guid, List<Guid>>();
        private Dictionary<Guid, List<Guid>> _parents = new Dictionary<Guid, List<Guid>>();


        public Snapshot(Slice slice)
        {
            _slice = slice;
        }


        public IEnumerable<T> Get(Global.Generation gen)
        {
            return Get(gen, 0, 0);
        }

        /// <summary>
        /// A remote XStale becomes StaleSnapshot, and every other failure becomes RepositoryError
        /// carrying its message. Offset and amount are passed to the slice unchanged.
        /// </summary>
        public IEnumerable<T> Get(Global.Generation gen, int offset, int amount)
        {
            try
            {
                return TryToGet(gen, offset, amount);
            }
            catch (Slice_package.XStale)
            {
                throw new StaleSnapshot();
            }
            catch (Exception e)
            {
                throw new RepositoryError(e.Message);
            }
        }

        public IEnumerable<T> Relatives(Guid id, Global.Relation rel)
        {
            return Relatives(id, rel, 0, 0);
        }

        /// <summary>
        /// Returned objects are both collected and added to the object cache, and any relation
        /// packets in the answer extend the parent and child maps. Unlike Get, a missing id is
        /// reported as DoesNotExist.
        /// </summary>
        public IEnumerable<T> Relatives(Guid id, Global.Relation rel, int offset, int amount)
        {
            List<T> res = new List<T>();

            lock (_lockSelf)
            {
                try
                {
                    Split(_slice.Relatives(id.Convert(), ToRaw(rel), offset, amount),
                        raw => { T o = Convert(raw); res.Add(o); _objects[o.Id] = o; },
                        Cache);
                }
                catch (Slice_package.XStale)
                {
                    throw new StaleSnapshot();
                }
                catch (XDoesNotExist e)
                {
                    throw new Global.DoesNotExist(e.Id);
                }
                catch (Exception e)
                {
                    throw new RepositoryError(e.Message);
                }
            }
            return res;
        }

        /// <summary>
        /// Goes through the ignore-absent path, so an id missing from the slice's answer yields
        /// default(T) instead of an exception.
        /// </summary>
        public T Lookup(Guid id)
        {
            var objs = IncarnateExisting(new Guid[] { id });
            if (objs.ContainsKey(id))
                return objs[id];
            return default(T);
        }

        /// <summary>
        /// Asks the slice not to ignore absent ids, so a missing one surfaces as DoesNotExist.
        /// IncarnateExisting below has no such mapping.
        /// </summary>
        public IDictionary<Guid, T> Incarnate(IEnumerable<Guid> ids)
        {
            try
            {
                return TryToIncarnate(ids, false);
            }
            catch (Slice_package.XStale)
            {
                throw new StaleSnapshot();
            }
            catch (XDoesNotExist e)
            {
                throw new Global.DoesNotExist(e.Id);
            }
            catch (Exception e)
            {
                throw new RepositoryError(e.Message);
            }
        }

        public IDictionary<Guid, T> IncarnateExisting(IEnumerable<Guid> ids)
        {
            try
            {
                return TryToIncarnate(ids, true);
            }
            catch (Slice_package.XStale)
            {
                throw new StaleSnapshot();
            }
            catch (Exception e)
            {
                throw new RepositoryError(e.Message);
            }
        }

        public IEnumerable<T> Children(T obj)
        {
            return Children(obj, 0, 0);
        }

        /// <summary>
        /// As an iterator, this does nothing until it is enumerated. The existence check and the
        /// DoesNotExist throw happen on the first MoveNext. The lock stays held until enumeration
        /// ends or the enumerator is disposed. Only links cached by earlier reads are seen, so with
        /// none the result is empty. Paging is applied locally to the cached id list. The nested
        /// Lookup and Incarnate calls take the same lock again, which Monitor allows on one thread.
        /// </summary>
        public IEnumerable<T> Children(T obj, int offset, int amount)
        {
            lock (_lockSelf)
            {
                T res = Lookup(obj.Id);
                if (res == null)
                    throw new Global.DoesNotExist(obj.Id.ToString());

                List<Guid> children = null;
                if (_children.TryGetValue(res.Id, out children))
                    foreach (KeyValuePair<Guid, T> child in Incarnate(GetRange(children, offset, amount)))
                        yield return child.Value;
            }
        }

        public IEnumerable<T> Parents(T obj)
        {
            return Parents(obj, 0, 0);
        }
        
        /// <summary>
        /// Mirrors Children over the child-to-parent map, with the same deferred check, held lock
        /// and local paging.
        /// </summary>
        public IEnumerable<T> Parents(T obj, int offset, int amount)
        {
            lock (_lockSelf)
            {
                T res = Lookup(obj.Id);
                if (res == null)
                    throw new Global.DoesNotExist(obj.Id.ToString());

                List<Guid> parents = null;
                if (_parents.TryGetValue(res.Id, out parents))
                    foreach (KeyValuePair<Guid, T> parent in Incarnate(GetRange(parents, offset, amount)))
                        yield return parent.Value;
            }
        }


        protected abstract T Convert(Raw raw);

        /// <summary>
        /// Skips offset items, then yields at most amount items; a zero or negative amount means no
        /// limit. Example: offset 1 and amount 2 over a, b, c, d yield b and c.
        /// </summary>
        private IEnumerable<TItem> GetRange<TItem>(IEnumerable<TItem> src, int offset, int amount)
        {
            if (amount <= 0)
                amount = Int32.MaxValue;

            foreach (TItem item in src)
            {
                if (offset > 0)
                {
                    offset--;
                    continue;
                }

                yield return item;
                if (--amount <= 0)
                    break;
            }
        }

        /// <summary>
        /// Ids already in the cache are answered locally, and only the rest are sent to the slice
        /// in one request. When everything is cached, the slice is not called. Returned objects go
        /// into both the result and the cache.
        /// </summary>
        private IDictionary<Guid, T> TryToIncarnate(IEnumerable<Guid> ids, bool ignoreAbsent)
        {
            Dictionary<Guid, T> res = new Dictionary<Guid, T>();
            
            lock (_lockSelf)
            {
            	List<Guid> toRequest = new List<Guid>();

                foreach (Guid id in ids)
                    if (_objects.ContainsKey(id))
                        res[id] = _objects[id];
                    else
                        toRequest.Add(id);

                if (toRequest.Count != 0) {
                	Split(_slice.Incarnate(toRequest.Convert(), ignoreAbsent), raw => { T o = Convert(raw); res[o.Id] = o; _objects[o.Id] = o; }, Cache);
            	}
            }

            return res;
        }

        /// <summary>
        /// Each returned object replaces any cached one with the same id, so later lookups see the
        /// version from this Get.
        /// </summary>
        private IEnumerable<T> TryToGet(Global.Generation gen, int offset, int amount)
        {
            lock(_lockSelf)
            {
                List<T> res = new List<T>();

                Split(_slice._Get(ToRaw(gen), offset, amount),
                    raw => { T o = Convert(raw); _objects[o.Id] = o; res.Add(o); },
                    Cache);

                return res;
            }
        }

        /// <summary>
        /// Relation packets go to the relation callback (Cache in every caller here). All other
        /// packets are left to the subclass to turn into objects.
        /// </summary>
        private void Split(SPacket[] packs, ObjectsDelegate obj, RelationsDelegate r)
        {
            foreach (SPacket p in packs)
                if (p.Discriminator == EPackContent.Relation)
                    r(p.GetRelation());
                else
                    Split(p, obj);
        }

        protected abstract void Split(SPacket pack, ObjectsDelegate obj);

        /// <summary>
        /// Records the link in both directions and skips duplicates, so reading the same relation
        /// again leaves each list unchanged.
        /// </summary>
        private void Cache(SRelation r)
        {
            lock (_lockSelf)
            {
                Guid p = r.Parent.Convert();
                Guid c = r.Child.Convert();

                if (!_children.ContainsKey(p))
                    _children[p] = new List<Guid>();
                if (!_children[p].Contains(c))
                    _children[p].Add(c);

                if (!_parents.ContainsKey(c))
                    _parents[c] = new List<Guid>();
                if (!_parents[c].Contains(p))
                    _parents[c].Add(p);
            }
        }

        /// <summary>
        /// Any generation other than Dead or Actual maps to All.
        /// </summary>
        private EGeneration ToRaw(Global.Generation gen)
        {
            switch (gen)
            {
                case Global.Generation.Dead:
                    return EGeneration.Dead;

                case Global.Generation.Actual:
                    return EGeneration.Actual;

                default:
                    return EGeneration.All;
            }
        }

        /// <summary>
        /// Any relation other than Predecessors or Successors maps to Edges.
        /// </summary>
        private ERelation ToRaw(Global.Relation rel)
        {
            switch (rel)
            {
                case Global.Relation.Predecessors:
                    return ERelation.Predecessors;
                
                case Global.Relation.Successors:
                    return ERelation.Successors;
                
                default:
                    return ERelation.Edges;
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool _disposed = false;
        /// <summary>
        /// Destroys the remote slice once; errors from Destroy are swallowed, so disposal does not
        /// throw.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    try
                    {
                        _slice.Destroy();
                    }
                    catch
                    {
                    }
                }
                _disposed = true;
            }
        }

        #endregion
    }
    
    /// <summary>
    /// M is the remote reader type. Subclasses choose it through GetManager and decide which names
    /// count as changes through IsProperObject.
    /// </summary>
    abstract class Manager<T, M> : Global.IManager<T> 
        where T : Global.IUnique 
        where M : class, Reader
    {
    	protected Robust<SharedDatabaseManager> _shared;
        protected Robust<M> _mgr;

        /// <summary>
        /// Both Robust wrappers only receive factories. The shared database manager is looked up in
        /// the container by name, and the typed manager is taken from it through GetManager. The
        /// sponsor consumer is created right away and feeds OnReceive.
        /// </summary>
        public Manager(string sponsorNode, CommonNotification.ActiveConsumerFactory consumerFactory, IContainer container)
        {
            _shared = new Robust<SharedDatabaseManager>(
                () => (SharedDatabaseManager)container.FindExternalObject("SharedDatabaseManagement/Manager")
                );

            _mgr = new Robust<M>(delegate
            {
                M res = default(M);
                _shared.ExecuteMethod(shared => res = GetManager(shared));
                return res;
            });

            _consumer = new ConsumerHelper(consumerFactory, sponsorNode, OnReceive);
        }

        public abstract Global.ITransaction<T> Begin();
        
        /// <summary>
        /// Errors from creating the slice are rethrown as RepositoryError; the subclass then wraps
        /// the slice in its own snapshot type.
        /// </summary>
        public virtual ISnapshot<T> MakeSnapshot(bool ignoreStale = false)
        {
            Slice slice = null;

            _mgr.ExecuteMethod(
                mgr => slice = mgr.MakeSlice(ignoreStale),
                e => { throw new RepositoryError(e.Message); }
            );
            return MakeSnapshot(slice);
        }


        #region Notifications

        /// <summary>
        /// Holds the last accepted timestamp for each object name and the changeset of the last
        /// fired event; both are guarded by _lockThis.
        /// </summary>
        private Dictionary<string, DateTime> _events = new Dictionary<string, DateTime>();
        private string _changeset = string.Empty;
        private object _lockThis = new object();

        public event EventHandler ChangedHandler;

        /// <summary>
        /// The changeset kept is the one from the last item-status event in the batch. Events whose
        /// time or name cannot be parsed are skipped silently. One accepted event is enough to fire
        /// the handler once for the whole batch.
        /// </summary>
        private void OnReceive(object sender, _Event[] events)
        {
            bool fireChanged = false;
            string changeset = string.Empty;
            foreach (var e in events)
            {
                object body = e.Body;
                if (body is SItemStatus)
                {
                    var item = (SItemStatus)body;
                    changeset = item.Changeset;
                    try
                    {
                        DateTime time = Utils.ParsePosixTime(item.Timestamp);
                        var name = ObjectName.Parse(item.ItemName);
                        if (ENameType.GlobalObject == name.NameType)
                        {
                            if (IsProperObject(name))
                                fireChanged |= IsProperEvent(name, time);
                        }
                    }
                    catch { }
                }
            }

            if (fireChanged)
                CallHandler(changeset);
        }

        /// <summary>
        /// A changeset equal to the one fired last is ignored, so repeated deliveries of one commit
        /// do not raise the event twice.
        /// </summary>
        private void CallHandler(string changeset)
        {
            lock (_lockThis)
            {
                if (changeset == _changeset)
                    return;
                _changeset = changeset;
            }

            CallHandler();
        }

        /// <summary>
        /// The handler is copied before the null check and invoked on a thread-pool thread, so
        /// subscribers run asynchronously and outside the notifying call.
        /// </summary>
        protected void CallHandler()
        {
            EventHandler handler = ChangedHandler;
            if (handler != null)
                System.Threading.ThreadPool.QueueUserWorkItem(OnChanged, handler);
        }

        private void OnChanged(object state)
        {
            EventHandler h = state as EventHandler;
            if (h != null)
                h(this, new EventArgs());
        }

        /// <summary>
        /// Accepts an event only when it is strictly newer than the last one stored for that name.
        /// Example: after time t is stored, another event at t is rejected, while t+1 is accepted
        /// and stored.
        /// </summary>
        private bool IsProperEvent(ObjectName obj, DateTime timestamp)
        {
            lock (_lockThis)
            {
                string s = obj.ToString();
                if (_events.ContainsKey(s) && timestamp <= _events[s])
                    return false;

                _events[s] = timestamp;
                return true;
            }
        }

        #region Consumer

        private ConsumerHelper _consumer;

        #endregion
		
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected abstract bool IsProperObject(ObjectName name);
        protected abstract M GetManager(SharedDatabaseManager sharedDb);
        protected abstract ISnapshot<T> MakeSnapshot(Slice slice);

        private bool _disposed = false;
        /// <summary>
        /// Disposes the sponsor consumer once. Derived managers override this to release their own
        /// consumers and then call base.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                    _consumer.Dispose();

                _disposed = true;
            }
        }

        #endregion
    }
}
