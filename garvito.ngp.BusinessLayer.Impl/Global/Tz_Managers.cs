using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ConfiguratorInterface;
using boris = garvito.ru.InfraServer.Global;
using galina = garvito.ngp.BusinessLayer.Global;
using garvito.ngp.Common;
using CommonNotification;

namespace garvito.ngp.BusinessLayer.Impl.Global
{
    internal class TimezonesTrans : Transaction<boris.TimezonesManager, galina.Timezone>
    {
        public TimezonesTrans(Robust<boris.TimezonesManager> mgr)
            : base(mgr) { }

        protected override void DoCommit(boris.TimezonesManager mgr, string comment)
        {
            mgr.Apply(_change.ToArray(), comment);
        }

        protected override void ProcessError(Exception e)
        {
            if (e.GetType() == typeof(boris.TimezonesManager_package.XContainsNestedZones))
            {
                boris.TimezonesManager_package.XContainsNestedZones ex =
                    (boris.TimezonesManager_package.XContainsNestedZones)e;
                throw new galina.ContainsNestedZones(ex.Zone);
            }

            if (e.GetType() == typeof(boris.TimezonesManager_package.XTooManyOperands))
            {
                boris.TimezonesManager_package.XTooManyOperands ex =
                    (boris.TimezonesManager_package.XTooManyOperands)e;
                throw new galina.TooManyOperands(ex.SetOperation);
            }
            if (e.GetType() == typeof(boris.TimezonesManager_package.XOutOfRange))
            {
                boris.TimezonesManager_package.XOutOfRange ex =
                    (boris.TimezonesManager_package.XOutOfRange)e;
                throw new galina.OutOfRange(ex.Field);
            }
        }

        protected override boris.EPackContent ContentModified
        {
            get { return boris.EPackContent.PackContentModifyTimezone; }
        }

        protected override boris.EPackContent ContentNew
        {
            get { return boris.EPackContent.PackContentCreateTimezone; }
        }

        protected override boris.EPackContent ContentRemoved
        {
            get { return boris.EPackContent.PackContentRemoveTimezone; }
        }

        protected override boris.SPacket Pack(galina.Timezone tz, boris.EPackContent content)
        {
            boris.SPacket packet = new boris.SPacket();
            packet.SetTimezone(TzHelper.Convert(tz), content);
            return packet;
        }
    } //TimezonesTrans

    internal class TimezonesSnapshot
        : Snapshot<galina.Timezone, boris.STimezone>
    {
        public TimezonesSnapshot(boris.Slice slice)
            : base(slice) { }

        protected override void Split(boris.SPacket pack, ObjectsDelegate obj)
        {
            if (boris.EPackContent.PackContentModifyTimezone == pack.Discriminator)
                obj(pack.GetTimezone());
        }

        protected override galina.Timezone Convert(boris.STimezone raw)
        {
            return TzHelper.Convert(raw);
        }
    } //TimezonesSnapshot

    //full snapshot shared between clients,
    //which is internally controlled by SnapshotMaker
    internal class SharedSnapshot : galina.ISnapshot<galina.Timezone>
    {
        galina.ISnapshot<galina.Timezone> _theObj;
        SnapshotMaker _maker;

        public SharedSnapshot(galina.ISnapshot<galina.Timezone> instance, SnapshotMaker maker)
        {
            _theObj = instance;
            _maker = maker;
            _maker.OnCreateSlice();
        }

        #region ISnapshot Members
        public IEnumerable<galina.Timezone> Get(galina.Generation gen)
        {
            return _theObj.Get(gen);
        }

        public IEnumerable<galina.Timezone> Get(galina.Generation gen, int offset, int amount)
        {
            return _theObj.Get(gen, offset, amount);
        }

        public IEnumerable<galina.Timezone> Relatives(Guid id, galina.Relation rel)
        {
            return _theObj.Relatives(id, rel);
        }

        public IEnumerable<galina.Timezone> Relatives(Guid id, galina.Relation rel
            , int offset, int amount)
        {
            return _theObj.Relatives(id, rel, offset, amount);
        }

        public galina.Timezone Lookup(Guid id)
        {
            return _theObj.Lookup(id);
        }

        public IDictionary<Guid, galina.Timezone> Incarnate(IEnumerable<Guid> ids)
        {
            return _theObj.Incarnate(ids);
        }

        public IDictionary<Guid, galina.Timezone> IncarnateExisting(IEnumerable<Guid> ids)
        {
            return _theObj.IncarnateExisting(ids);
        }

        public IEnumerable<galina.Timezone> Children(galina.Timezone obj)
        {
            return _theObj.Children(obj);
        }

        public IEnumerable<galina.Timezone> Children(galina.Timezone obj, int offset, int amount)
        {
            return _theObj.Children(obj, offset, amount);
        }

        public IEnumerable<galina.Timezone> Parents(galina.Timezone obj, int offset, int amount)
        {
            return _theObj.Parents(obj, offset, amount);
        }

        public IEnumerable<galina.Timezone> Parents(galina.Timezone obj)
        {
            return _theObj.Parents(obj);
        }

        #endregion

        #region IDisposable Members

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
        galina.ISnapshot<galina.Timezone> _snapshot;
        int _refCounter;
        readonly object _lockThis = new object();
        bool disposed = false;

        public SnapshotMaker(TzManager tzmanager)
        {
            _tzmanager = tzmanager;
            _snapshot = null;
            _refCounter = 0;
        }

        public galina.ISnapshot<galina.Timezone> MakeSnapshot()
        {
            lock (_lockThis)
            {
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
                if (false == disposed)
                    OnDisposeSlice();
                disposed = true;
            }
        }

        #endregion

    } //SnapshotMaker

    internal class TzManager : Manager<galina.Timezone, boris.TimezonesManager>
    {
        BatchLoader _batchLoader;
        public TzManager(string sponsorNode, ActiveConsumerFactory consumerFactory,
            garvito.ngp.Common.IContainer container, BatchLoader batchLoader)
            : base(sponsorNode, consumerFactory, container)
        {
            _batchLoader = batchLoader;
        }

        public override galina.ITransaction<galina.Timezone> Begin()
        {
            return new TimezonesTrans(_mgr);
        }

        protected override boris.TimezonesManager GetManager(garvito.ru.InfraServer.SharedDatabaseManager sharedDb)
        {
            return sharedDb.GetTimezonesManager();
        }

        protected override galina.ISnapshot<galina.Timezone> MakeSnapshot(boris.Slice slice)
        {
            return new TimezonesSnapshot(slice);
        }

        protected override bool IsProperObject(ObjectName name)
        {
            return name.ObjectType == "Zone" || name.ObjectType == "Relation";
        }

        #region TzManager Members

        //the full snapshot is obtained through the batch loader, so the maker of this snapshot
        //can share it with other clients of the same batch
        public override galina.ISnapshot<galina.Timezone> MakeSnapshot(bool ignoreStale = false)
        {
            var snMaker = _batchLoader == null ? null
                : _batchLoader.Get<SnapshotMaker>("TzManager.MakeSnapshot", () => new SnapshotMaker(this));
            if (null != snMaker)
                return snMaker.MakeSnapshot();
            return DoMakeSnapshot();
        }

        public galina.ISnapshot<galina.Timezone> DoMakeSnapshot()
        {
            return base.MakeSnapshot(false);
        }

        #endregion
    } //TzManager
}
