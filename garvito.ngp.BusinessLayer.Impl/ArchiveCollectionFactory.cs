/*
 * Creates archives for an ArchiveCollection from one creation-parameter object that callers edit
 * before each build. CreateParameters exposes those parameters through a Settings wrapper. Create
 * builds an Archive from them, starts its service and adds it to the collection, with the
 * archive's name listed as being created for the whole attempt. Id and Name are plain stored
 * values with no other effect.
 */
using System;

using Drarerex.Ngp.BusinessLayer.Configuration;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;
using ConfiguratorInterface;
namespace garvito.ngp.BusinessLayer.Impl
{
    class ArchiveCollectionFactory : IConfigurableFactoryMethod<IArchive>
    {
        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        private string _name = string.Empty;

        public ArchiveCollectionFactory(ArchiveCollection archiveCollection, string hostName, IAdminClientHelper adminHelper, Host host)
        {
            _archiveCollection = archiveCollection;
            _adminHelper = adminHelper;
            // The same _params object backs both the Settings returned by CreateParameters and
            // every Archive built by Create, so edits made through the settings apply to later
            // Create calls.
            _params = new ArchiveCreationParams(hostName, host);
            _settings = new Settings(_params);
            _host = host;
        }

        public ISettings CreateParameters
        {
            get { return _settings; }
        }

        public IArchive Create()
        {
            Archive archive = new Archive(_params, _adminHelper, _host);
            // The name is read once the archive exists, so it reflects whatever name the
            // parameters held at construction.
            _archiveCollection.BeginCreate(archive.Name);
            // If starting the service or adding to the collection throws, the exception propagates
            // and the archive is not returned; the finally still clears the in-progress name.
            try
            {
                archive.CreateServiceAndRun();
                _archiveCollection.Add(archive);
            }
            finally
            {
                _archiveCollection.EndCreate(archive.Name);
            }
            return archive;
        }

        public IArchive Create(ComponentCreationParameters callback)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public UnitCreationFlags CreationFlags
        {
            // No special creation flags are reported for archives.
            get { return UnitCreationFlags.None; }
        }

        private string _id;
        private ArchiveCreationParams _params;
        private Settings _settings;
        private IAdminClientHelper _adminHelper;
        private Host _host;
        private ArchiveCollection _archiveCollection;
    }
}
