// Stand-in for the vendor's multimedia storages on the node (garvito.ru.MMSS Storage and Volume, the IDL of 013):
// each MultimediaStorage object configured on the node is served at its access point (<object>/MultimediaStorage)
// while it is configured; its volumes are the files its configuration (036's MMSTORAGE_CONFIGURATOR.Configuration)
// names from the file browser's root (FileBrowser.cs), and a volume writes its dump through the native
// VideoFileSystem stand-in (stubs/VideoFileSystem), taking a backslash in the dump's path for the separator it is
// on Windows. Served as far as 037's storage monitor asks (the volumes, a volume's file name and its dump); nothing
// is recorded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using garvito.ngp.Common.Config;
using garvito.ru.InfraServer;
using garvito.ru.InfraServer._New;
using garvito.ru.MMSS;
using omg.org.CORBA;
using omg.org.CosNaming;
using StorageConfiguration = MMSTORAGE_CONFIGURATOR.Configuration;

namespace NgpServerStub
{
    /// <summary>Binds a storage servant for each MultimediaStorage object of the node's configuration, and unbinds it.</summary>
    public class StorageHost
    {
        private readonly Node _node;
        private readonly NamingContextImpl _names;

        public StorageHost(Node node, NamingContextImpl names)
        {
            _node = node;
            _names = names;
        }

        public void ConfigChanged(SItemStatus change)
        {
            if (change.ItemName.Split('/').Last().Split('.')[0] != "MultimediaStorage")
                return;
            string local = change.ItemName.Substring(("hosts/" + _node.Name + "/").Length) + "/MultimediaStorage";
            if (change.Status == EStatus.S_Removed)
            {
                try { _node.UnbindLocal(_names, local); }
                catch (omg.org.CosNaming.NamingContext_package.NotFound) { }
            }
            else if (change.Status == EStatus.S_Added)
                _node.BindLocal(_names, local, new StorageServant(_node, change.ItemName));
        }
    }

    public class StorageServant : Servant, Storage
    {
        private readonly Node _node;
        private readonly string _item;
        private readonly Dictionary<string, VolumeServant> _volumes = new Dictionary<string, VolumeServant>();

        public StorageServant(Node node, string item)
        {
            _node = node;
            _item = item;
        }

        /// <summary>The volumes the storage's current configuration names, in its order.</summary>
        public Volume[] GetVolumes()
        {
            SConfigPacket packet = _node.LocalPacket(_item);
            var config = (StorageConfiguration)BoostConfig.Deserialize(new MemoryStream(packet.Main.Data), typeof(StorageConfiguration));
            lock (_volumes)
            {
                return config.Storage.Volumes.Data.Select((v, i) =>
                {
                    VolumeServant volume;
                    if (!_volumes.TryGetValue(v.FileName, out volume))
                        _volumes[v.FileName] = volume = new VolumeServant(v.FileName, i);
                    return (Volume)volume;
                }).ToArray();
            }
        }

        public bool IsFailoverMode { get { throw Unserved(); } }
        public string TempVolumeName { get { throw Unserved(); } }
        public StorageSource[] GetSources() { throw Unserved(); }
        public BackupSource[] GetBackups() { throw Unserved(); }
        public ReplicationSource[] GetReplications() { throw Unserved(); }
        public void ResetPrerecordings(ContextPrerecording[] list) { throw Unserved(); }
        public int[] GetSupportedKeyFrameOnlyCodecs() { throw Unserved(); }
        public int PercentageOfDiscardedSamples() { throw Unserved(); }
        public RecordingInformation GetRecordingInformation(bool updateCache) { throw Unserved(); }
    }

    public class VolumeServant : Servant, Volume
    {
        [DllImport("VideoFileSystem.dll", EntryPoint = "DumpVolume", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool DumpVolume(string volumeFile, string dumpFile, StringBuilder buf, uint bufLen);

        private readonly string _fileName;
        private readonly int _handle;

        public VolumeServant(string fileName, int handle)
        {
            _fileName = fileName;
            _handle = handle;
        }

        public string FileName { get { return _fileName; } }
        public int Handle { get { return _handle; } }

        /// <summary>Writes the volume's dump to the file; a volume that cannot be read, or a dump not written, is refused with the reason.</summary>
        public void Dump(string sDumpFile)
        {
            string dump = Path.DirectorySeparatorChar == '/' ? sDumpFile.Replace('\\', '/') : sDumpFile;
            var reason = new StringBuilder(1024);
            if (!DumpVolume(FileSystemObjectServant.OnDisk(_fileName), dump, reason, (uint)reason.Capacity))
                throw new BAD_PARAM(0, CompletionStatus.Completed_No, reason.ToString());
        }

        public void Reopen() { throw Unserved(); }
        public void Mount() { throw Unserved(); }
        public void Unmount() { throw Unserved(); }
        public void Format(short nBlockSize, bool bWipe) { throw Unserved(); }
        public garvito.ru.MMSS.Volume_package.EVolumeState GetState(out garvito.ru.MMSS.Volume_package.VolumeStatistics stats) { throw Unserved(); }
    }
}
