// Stand-in for the vendor server's file browser ("FileBrowser.0/Root": garvito.ru.InfraServer Folder and File),
// through which a client picks and makes the files of an archive's volumes: this machine's file system from
// "/", each object known by its path relative to it ("tmp/a.afs"; the root's path is ""). No raw partitions.
using System;
using System.IO;
using System.Linq;
using garvito.ru.InfraServer;
using IoFile = System.IO.File;

namespace NgpServerStub
{
    public abstract class FileSystemObjectServant : Servant, FileSystemObject
    {
        protected readonly string _path;

        protected FileSystemObjectServant(string path) { _path = path.Trim('/'); }

        protected string Full { get { return OnDisk(_path); } }

        /// <summary>The file on this machine of a path of the browser's (relative to its root "/"), as a volume's name is.</summary>
        public static string OnDisk(string path) { return "/" + path.Trim('/'); }

        protected string Child(string relative)
        {
            var path = (_path + "/" + relative.Replace('\\', '/')).Trim('/');
            if (path.Split('/').Contains(".."))
                throw new BadName();
            return path;
        }

        public string getName() { return _path.Length == 0 ? "" : Path.GetFileName(_path); }
        public string getPath() { return _path; }
        public Folder getParent() { return _path.Length == 0 ? null : new FolderServant(Path.GetDirectoryName(Full)); }
        public FSPermissions getPermissions() { return FSPermissions.FSP_Both; }
        public bool isSameLocation(string path) { return true; }

        public FileSystemObject setName(string name)
        {
            var target = Path.Combine(Path.GetDirectoryName(Full), name);
            if (IoFile.Exists(target) || Directory.Exists(target))
                throw new AlreadyExists();
            if (this is Folder)
            {
                Directory.Move(Full, target);
                return new FolderServant(target);
            }
            IoFile.Move(Full, target);
            return new FileServant(target);
        }

        public abstract void Remove();
    }

    public class FolderServant : FileSystemObjectServant, Folder
    {
        public FolderServant(string path) : base(path) { }

        public Folder[] getSubfolders()
        {
            return Directory.GetDirectories(Full).OrderBy(d => d).Select(d => (Folder)new FolderServant(d)).ToArray();
        }

        public garvito.ru.InfraServer.File[] getFiles()
        {
            return Directory.GetFiles(Full).OrderBy(f => f).Select(f => (garvito.ru.InfraServer.File)new FileServant(f)).ToArray();
        }

        public Folder createFolder(string name)
        {
            var path = Child(name);
            if (Directory.Exists("/" + path) || IoFile.Exists("/" + path))
                throw new AlreadyExists();
            Directory.CreateDirectory("/" + path);
            return new FolderServant(path);
        }

        public garvito.ru.InfraServer.File createFile(string name)
        {
            var path = Child(name);
            if (Directory.Exists("/" + path) || IoFile.Exists("/" + path))
                throw new AlreadyExists();
            IoFile.Create("/" + path).Dispose();
            return new FileServant(path);
        }

        public Folder getFolder(string relativePath)
        {
            var path = Child(relativePath);
            if (!Directory.Exists("/" + path))
                throw new BadName();
            return new FolderServant(path);
        }

        public garvito.ru.InfraServer.File getFile(string relativePath)
        {
            var path = Child(relativePath);
            if (!IoFile.Exists("/" + path))
                throw new BadName();
            return new FileServant(path);
        }

        public long getFreeSpace() { return new DriveInfo(Full).AvailableFreeSpace; }
        public long getTotalSpace() { return new DriveInfo(Full).TotalSize; }
        public bool isMountPoint() { return _path.Length == 0; }
        public bool hasRawContent() { return false; }
        public garvito.ru.InfraServer.File getRawContent() { throw Unserved(); }

        public override void Remove() { Directory.Delete(Full); }
    }

    public class FileServant : FileSystemObjectServant, garvito.ru.InfraServer.File
    {
        public FileServant(string path) : base(path) { }

        public long getSize() { return new FileInfo(Full).Length; }
        public bool isRawPartition() { return false; }

        /// <summary>A volume file takes its size at once (sparse where the file system allows).</summary>
        public void Resize(long size)
        {
            using (var stream = new FileStream(Full, FileMode.Open, FileAccess.Write))
                stream.SetLength(size);
        }

        public void EraseHeadFirstBlock() { throw Unserved(); }
        public BlobIterator readData() { throw Unserved(); }

        public override void Remove() { IoFile.Delete(Full); }
    }
}
