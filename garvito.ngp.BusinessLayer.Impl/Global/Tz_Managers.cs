/*
 * Adapts the raw infra-server timezones manager to the business-layer manager for Timezone
 * objects. A transaction packs each changed Timezone into a raw packet tagged as create, modify or
 * remove, applies the whole change list with a comment, and turns three raw exception types into
 * business-layer exceptions. Snapshots read raw packets and convert the timezones they carry. When
 * TzManager has a batch loader, MakeSnapshot gets a SnapshotMaker from it and hands out
 * SharedSnapshot wrappers over one underlying snapshot, which is disposed when its reference count
 * reaches zero. Without a batch loader, each call builds its own snapshot.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ConfiguratorInterface;
using Raw = garvito.ru.InfraServer.Global;
using BLGlobal = garvito.ngp.BusinessLayer.Global;
using garvito.ngp.Common;
using CommonNotification;

namespace garvito.ngp.BusinessLayer.Impl.Global
{
    internal class TimezonesTrans : Transaction<Raw.TimezonesManager, BLGlobal.Timezone>
    {
        public TimezonesTrans(Robust<Raw.TimezonesManager> mgr)
            : base(mgr) { }

        protected override void DoCommit(Raw.TimezonesManager mgr, string comment)
        {
            // All pending changes go to the raw manager in a single Apply call together with the
            // commit comment.
            mgr.Apply(_change.ToArray(), comment);
        }

        protected override void ProcessError(Exception e)
        {
            // The checks use exact type equality, so a subclass of these raw exceptions is not
            // translated; any other exception returns from this method without a throw here.
            if (e.GetType() == typeof(Raw.TimezonesManager_package.XContainsNestedZones))
            {
                Raw.TimezonesManager_package.XContainsNestedZones ex =
                    (Raw.TimezonesManager_package.XContainsNestedZones)e;
                throw new BLGlobal.ContainsNestedZones(ex.Zone);
            }

            if (e.GetType() == typeof(Raw.TimezonesManager_package.XTooManyOperands))
            {
                Raw.TimezonesManager_package.XTooManyOperands ex =
                    (Raw.TimezonesManager_package.XTooManyOperands)e;
                throw new BLGlobal.TooManyOperands(ex.SetOperation);
            }
            if (e.GetType() == typeof(Raw.TimezonesManager_package.XOutOfRange))
            {
                Raw.TimezonesManager_package.XOutOfRange ex =
                    (Raw.TimezonesManager_package.XOutOfRange)e;
                throw new BLGlobal.OutOfRange(ex.Field);
            }
        }

        protected override Raw.EPackContent ContentModified
        {
            get { return Raw.EPackContent.PackContentModifyTimezone; }
        }

        protected override Raw.EPackContent ContentNew
        {
            get { return Raw.EPackContent.PackContentCreateTimezone; }
        }

        protected override Raw.EPackContent ContentRemoved
        {
            get { return Raw.EPackContent.PackContentRemoveTimezone; }
        }

        protected override Raw.SPacket Pack(BLGlobal.Timezone tz, Raw.EPackContent content)
        {
            Raw.SPacket packet = new Raw.SPacket();
            // TzHelper.Convert turns the business timezone into its raw form, which is stored in
            // the packet under the given content tag.
            packet.SetTimezone(TzHelper.Convert(tz), content);
            return packet;
        }
    } //TimezonesTrans

    internal class TimezonesSnapshot
        : Snapshot<BLGlobal.Timezone, Raw.STimezone>
    {
        public TimezonesSnapshot(Raw.Slice slice)
            : base(slice) { }

        /// <summary>
        /// Only packets tagged PackContentModifyTimezone yield an object; packets with any other
        /// discriminator are skipped.
        /// </summary>
        protected override void Split(Raw.SPacket pack, ObjectsDelegate obj)
        {
            if (Raw.EPackContent.PackContentModifyTimezone == pack.Discriminator)
                obj(pack.GetTimezone());
        }

        protected override BLGlobal.Timezone Convert(Raw.STimezone raw)
        {
            return TzHelper.Convert(raw);
        }
    } //TimezonesSnapshot

    //full snapshot shared between clients,
    //which is internally controlled by SnapshotMaker
    internal class SharedSnapshot : BLGlobal.ISnapshot<BLGlobal.Timezone>
    {
        BLGlobal.ISnapshot<BLGlobal.Timezone> _theObj;
        SnapshotMaker _maker;

        /// <summary>
        /// Each wrapper takes one reference on the maker's count when it is built, and gives it
        /// back when it is disposed.
        /// </summary>
        public SharedSnapshot(BLGlobal.ISnapshot<BLGlobal.Timezone> instance, SnapshotMaker maker)
        {
            _theObj = instance;
            _maker = maker;
            _maker.OnCreateSlice();
        }

        #region ISnapshot Members
        public IEnumerable<BLGlobal.Timezone> Get(BLGlobal.Generation gen)
        {
            return _theObj.Get(gen);
        }

        public IEnumerable<BLGlobal.Timezone> Get(BLGlobal.Generation gen, int offset, int amount)
        {
            return _theObj.Get(gen, offset, amount);
        }

        public IEnumerable<BLGlobal.Timezone> Relatives(Guid id, BLGlobal.Relation rel)
        {
            return _theObj.Relatives(id, rel);
        }

        public IEnumerable<BLGlobal.Timezone> Relatives(Guid id, BLGlobal.Relation rel
            , int offset, int amount)
        {
            return _theObj.Relatives(id, rel, offset, amount);
        }

        public BLGlobal.Timezone Lookup(Guid id)
        {
            return _theObj.Lookup(id);
        }

        public IDictionary<Guid, BLGlobal.Timezone> Incarnate(IEnumerable<Guid> ids)
        {
            return _theObj.Incarnate(ids);
        }

        public IDictionary<Guid, BLGlobal.Timezone> IncarnateExisting(IEnumerable<Guid> ids)
        {
            return _theObj.IncarnateExisting(ids);
        }

        public IEnumerable<BLGlobal.Timezone> Children(BLGlobal.Timezone obj)
        {
            return _theObj.Children(obj);
        }

        public IEnumerable<BLGlobal.Timezone> Children(BLGlobal.Timezone obj, int offset, int amount)
        {
            return _theObj.Children(obj, offset, amount);
        }

        public IEnumerable<BLGlobal.Timezone> Parents(BLGlobal.Timezone obj, int offset, int amount)
        {
            return _theObj.Parents(obj, offset, amount);
        }

        public IEnumerable<BLGlobal.Timezone> Parents(BLGlobal.Timezone obj)
        {
            return _theObj.Parents(obj);
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Nulling _theObj after the first call means a second Dispose does not lower the count
        /// again.
        /// </summary>
        public void Dispose()
        {
            if (null != _theObj)
                _maker.OnDisposeSlice();
            _theObj = null;
        }

        #endregion

    } //SharedSnapshot

    //SnapshotMaker this class ensures snapshot would be shared
    //and controlled by the reference count of slices behind it
    internal class SnapshotMaker : IDisposable
    {
        TzManager _tzmanager;
        /// <summary>
        /// The single snapshot shared by all wrappers; it is null until the first request and again
        /// after the count drops to zero.
        /// </summary>
        BLGlobal.ISnapshot<BLGlobal.Timezone> _snapshot;
        /// <summary>
        /// One reference belongs to the maker itself and one to each live SharedSnapshot.
        /// </summary>
        int _refCounter;
        readonly object _lockThis = new object();
        bool disposed = false;

        public SnapshotMaker(TzManager tzmanager)
        {
            _tzmanager = tzmanager;
            _snapshot = null;
            _refCounter = 0;
        }

        public BLGlobal.ISnapshot<BLGlobal.Timezone> MakeSnapshot()
        {
            lock (_lockThis)
            {
                // Example: on the first request the count is set to 1 for the maker, and the new
                // wrapper's constructor raises it to 2. A second request reuses the snapshot, and
                // the count becomes 3.
                if (_snapshot == null)
                {
                    _refCounter = 1;
                    _snapshot = _tzmanager.DoMakeSnapshot();
                }
                return new SharedSnapshot(_snapshot, this);
            }
        }

        public void OnCreateSlice()
        {
            lock (_lockThis) { _refCounter++; }
        }

        public void OnDisposeSlice()
        {
            lock (_lockThis)
            {
                // Example: with the maker and one wrapper alive, the count is 2. Disposing the
                // wrapper leaves 1, and disposing the maker brings it to 0, which disposes the
                // underlying snapshot. The order of the two disposals does not matter.
                if (--_refCounter == 0)
                {
                    _snapshot.Dispose();
                    _snapshot = null;
                }
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            lock (_lockThis)
            {
                // The flag makes sure the maker gives back its own reference only once, however
                // often Dispose is called.
                if (false == disposed)
                    OnDisposeSlice();
                disposed = true;
            }
        }

        #endregion

    } //SnapshotMaker

    internal class TzManager : Manager<BLGlobal.Timezone, Raw.TimezonesManager>
    {
        BatchLoader _batchLoader;
        public TzManager(string sponsorNode, ActiveConsumerFactory consumerFactory,
            garvito.ngp.Common.IContainer container, BatchLoader batchLoader)
            : base(sponsorNode, consumerFactory, container)
        {
            _batchLoader = batchLoader;
        }

        public override BLGlobal.ITransaction<BLGlobal.Timezone> Begin()
        {
            // Each transaction works on the robust raw manager held by the base class.
            return new TimezonesTrans(_mgr);
        }

        protected override Raw.TimezonesManager GetManager(garvito.ru.InfraServer.SharedDatabaseManager sharedDb)
        {
            return sharedDb.GetTimezonesManager();
        }

        protected override BLGlobal.ISnapshot<BLGlobal.Timezone> MakeSnapshot(Raw.Slice slice)
        {
            return new TimezonesSnapshot(slice);
        }

        /// <summary>
        /// Returns true only for object names whose type is "Zone" or "Relation".
        /// </summary>
        protected override bool IsProperObject(ObjectName name)
        {
            return name.ObjectType == "Zone" || name.ObjectType == "Relation";
        }

        #region TzManager Members

        //the full snapshot is obtained through the batch loader, so the maker of this snapshot
        //can share it with other clients of the same batch
        public override BLGlobal.ISnapshot<BLGlobal.Timezone> MakeSnapshot(bool ignoreStale = false)
        {
            // The batch loader receives a key and a factory that builds a SnapshotMaker bound to
            // this manager. If there is no loader, or it returns null, the call falls back to an
            // unshared snapshot.
            var snMaker = _batchLoader == null ? null
                : _batchLoader.Get<SnapshotMaker>("TzManager.MakeSnapshot", () => new SnapshotMaker(this));
            if (null != snMaker)
                return snMaker.MakeSnapshot();
            return DoMakeSnapshot();
        }

        /// <summary>
        /// Builds a plain snapshot through the base manager. SnapshotMaker calls this to create the
        /// one instance it shares.
        /// </summary>
        public BLGlobal.ISnapshot<BLGlobal.Timezone> DoMakeSnapshot()
        {
            return base.MakeSnapshot(false);
        }

        #endregion
    } //TzManager
}
