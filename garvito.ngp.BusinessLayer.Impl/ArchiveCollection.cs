/*
 * Keeps the archives of one host as a typed provider of IArchive and hands out a factory that
 * builds new ones into it. When the collection reports a removal, the handler wired in the
 * constructor unlinks the archive from each of its cameras without the permanent step. Delete does
 * the permanent unlinking, deletes the archive's service and only then takes it out of the
 * collection. A locked list of names marks archives whose creation is still under way, so other
 * code can ask whether a name is being created.
 */
using System.Collections.Generic;

using Drarerex.Ngp.BusinessLayer.Configuration;

using ConfiguratorInterface;
using omg.org.CosTrading;
using garvito.ngp.Component;
using garvito.ngp.Common;
using CS = System.ComponentModel.CollectionChangeAction;

namespace garvito.ngp.BusinessLayer.Impl
{
    class ArchiveCollection : TypedServiceProvider<IArchive>
    {
        public ArchiveCollection(string hostName, IAdminClientHelper adminHelper, Host host)
        {
            _hostName = hostName;
            _adminHelper = adminHelper;
            _host = host;
            // Subscribing here means every removal reported through CollectionChanged, whatever
            // its cause, also detaches the archive from its cameras.
            CollectionChanged += ArchiveCollection_CollectionChanged;
        }

        /// <summary>
        /// Only Remove actions are handled; other actions leave cameras untouched. The false
        /// argument is passed through to Camera.RemoveArchive unchanged.
        /// </summary>
        private void ArchiveCollection_CollectionChanged(object sender, System.ComponentModel.CollectionChangeEventArgs e)
        {
            if (e.Action == CS.Remove)
            {
                IArchive archive = (IArchive)e.Element;
                foreach (Camera camera in archive.Cameras)
                {
                    camera.RemoveArchive(archive, false);
                }
            }
        }

        public override IConfigurableFactoryMethod<IArchive> CreateFactoryMethod()
        {
            // Each call returns a new factory bound to this collection, so archives it creates are
            // added here and registered in the in-progress name list.
            return new ArchiveCollectionFactory(this, _hostName, _adminHelper,_host);
        }

        public override void Delete(IArchive t)
        {
            // The cast requires the concrete Archive type; any other IArchive implementation
            // throws InvalidCastException before any camera is touched.
            Archive archive = (Archive)t;
            foreach (Camera camera in archive.Cameras)
            {
                camera.PermanentRemoveArchive(archive);
            }
            archive.DeleteService();
            Remove(t);
        }

        /// <summary>
        /// Names of archives being created; a List allows the same name twice, and EndCreate
        /// removes only one occurrence.
        /// </summary>
        private List<string> _createList = new List<string>();

        private string _hostName;

        private IAdminClientHelper _adminHelper;
        private Host _host;
        /// <summary>
        /// All three methods lock the list, so the check, add and remove can be called from
        /// different threads.
        /// </summary>
        internal bool IsCreating(string name)
        {
            lock (_createList)
                return _createList.Contains(name);
        }

        internal void BeginCreate(string name)
        {
            lock (_createList)
                _createList.Add(name);
        }

        internal void EndCreate(string name)
        {
            lock (_createList)
                _createList.Remove(name);
        }
    }
}
