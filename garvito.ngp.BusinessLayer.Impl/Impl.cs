/*
 * Wraps remote file-system objects reached through an ORB as local file and folder objects. Every
 * remote call goes through ExecuteMethod, which serializes calls per object under _theLock, runs
 * them through a Robust wrapper that can re-resolve the object from the root folder by its path,
 * and turns remote failures into .NET exceptions. RemoteFileImpl adds cached size and resizing.
 * RemoteFolderImpl serves as both the file and the subfolder collection of a folder, caching
 * name-keyed dictionaries of children that are rebuilt on demand and after Update. Derived classes
 * choose how child wrappers are built through the virtual Create methods.
 */
using System;
using System.Runtime.Remoting;
using omg.org.CORBA;
using garvito.ngp.Common;
using garvito.ru.InfraServer;
using System.Collections.Generic;
using garvito.ngp.Common.Logging;
using System.Collections;

namespace garvito.ngp.BusinessLayer.Impl
{
    public class RemoteFileSystemObjectImpl<T> : RemoteFileSystemObject
        where T: class, FileSystemObject
    {
        /// <summary>
        /// Robust root folder shared with every wrapper created from this one, so children can
        /// re-resolve themselves from the same root.
        /// </summary>
        protected readonly Robust<Folder> _root;
        /// <summary>
        /// Path relative to the root; an empty string marks the root itself, which has no parent.
        /// </summary>
        protected readonly string _path;
        protected Robust<T> _fso;
        private string _name;
        private RemoteFolderImpl _parent;

        /// <summary>
        /// Runs executeMethod against the remote object and returns its value through the captured
        /// result; if the callback never runs, default(P) is returned. The second lambda is the
        /// handler Robust passes the failure to. It maps PermissionError to
        /// UnauthorizedAccessException, BadName to ArgumentException, OBJECT_NOT_EXIST to
        /// ObjectDisposedException and network problems to NetworkConnectionException. Anything
        /// else becomes RemotingException, whose InnerException callers inspect for AlreadyExists
        /// or OutOfSpace.
        /// </summary>
        internal P ExecuteMethod<P>(Method<P> executeMethod)
        {
            P result = default(P);

            lock (_theLock)
            {
                _fso.ExecuteMethod(fso =>
                    {
                        result = executeMethod(fso);
                    },
                    lastEx =>
                    {
                        if (lastEx is PermissionError)
                        {
                            throw new UnauthorizedAccessException("Access denied", lastEx);
                        }
                        else if(lastEx is BadName)
                        {
                            throw new ArgumentException("Bad name", lastEx);
                        }
                        else if(lastEx is OBJECT_NOT_EXIST)
                        {
                            throw new ObjectDisposedException(string.Format("File system Object '{0}' not found.", _path), lastEx);
                        }
                        else if (NetworkConnectionException.IsNetworkConnectionProblem(lastEx))
                        {
                            throw new NetworkConnectionException(string.Format("Network prolem with call method for RemoteFileSystemObjectImpl<{0}>", typeof(T).Name), lastEx);
                        }
                        else
                        {
                            throw new RemotingException("FileBrowser call error", lastEx);
                        }
                    }
                );
            }

            return result;
        }

        protected readonly object _theLock = new object();

        /// <summary>
        /// The Robust factory lambda re-resolves the object from the root by _path. An empty path
        /// gives the root folder itself, Folder types use getFolder, and every other type uses
        /// getFile before the result is cast to T.
        /// </summary>
        public RemoteFileSystemObjectImpl(Robust<Folder> root, T fso, string path)
        {
            _root = root;
            _fso = new Robust<T>(
                () =>
                    {
                        T result = null;
                        _root.ExecuteMethod(rootFolder =>
                            {
                                FileSystemObject r;

                                if (_path.Length > 0)
                                {
                                    if (typeof(T) != typeof(Folder))
                                    {
                                        r = rootFolder.getFile(_path);
                                    }
                                    else
                                    {
                                        r = rootFolder.getFolder(_path);
                                    }
                                }
                                else
                                {
                                    r = rootFolder;
                                }

                                result = (T)r;
                            });

                        return result;
                    },
                fso);

            _path = path;
        }

        public string Name
        {
            get
            {
                lock (_theLock)
                {
                    // Only a non-empty name is cached; on failure the getter logs and returns an
                    // empty string without caching, so the next read tries the remote call again.
                    if (string.IsNullOrEmpty(_name))
                    {
                        try
                        {
                            _name = ExecuteMethod(
                                fso =>
                                {
                                    return fso.getName();
                                });
                        }
                        catch (Exception ex)
                        {
                            Log.Error(ex, @"Can't get fso name. Returns empty string");
                            return string.Empty;
                        }
                    }

                    return _name;
                }
            }

            // The new name is cached only after setName succeeds inside the callback. A
            // RemotingException whose inner error is AlreadyExists becomes ArgumentException; any
            // other RemotingException is logged and rethrown.
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException();
                }

                try
                {
                    lock (_theLock)
                    {
                        ExecuteMethod<object>(
                            fso =>
                                {
                                    fso.setName(value);
                                    _name = value;
                                    return null;
                                });
                    }
                }
                catch (RemotingException rex)
                {
                    Exception ex = rex.InnerException;
                    if (ex is AlreadyExists)
                    {
                        throw new ArgumentException("Can't rename item", ex);
                    }
                    Log.Error(rex, "Can't set fso name");
                    throw;
                }
            }
        }

        public string Path
        {
            get { return _path; }
        }

        public RemoteFolder Parent
        {
            get
            {
                // The root has an empty path and therefore no parent.
                if (string.IsNullOrEmpty(_path))
                {
                    throw new InvalidOperationException("Root element has no parent");
                }

                // ExecuteMethod locks _theLock again inside this lock; the lock is reentrant, so
                // the nested call doesn't deadlock.
                lock (_theLock)
                {
                    if (_parent == null)
                    {
                        Folder parent = null;

                        // One remote call both fetches the parent folder and reads its path, which
                        // becomes the parent wrapper's path.
                        string p = ExecuteMethod(
                            fso =>
                                {
                                    parent = fso.getParent();
                                    return parent.getPath();
                                }
                            );

                        // Shared files and folders pass their Username and Password to the parent
                        // wrapper; any other object goes through the overridable
                        // CreateRemoteFolderImpl.
                        SharedFolderImpl sfi = this as SharedFolderImpl;
                        SharedFileImpl sfIml = this as SharedFileImpl;

                        if (sfi != null)
                        {
                            _parent = new SharedFolderImpl(_root, parent, p, sfi.Username, sfi.Password);
                        }
                        else if(sfIml != null)
                        {
                            _parent = new SharedFolderImpl(_root, parent, p, sfIml.Username, sfIml.Password);
                        }
                        else
                        {
                            _parent = CreateRemoteFolderImpl(parent);
                        }
                    }
                }

                return _parent;
            }
        }

        /// <summary>
        /// Maps each server permission value to the local value of the same name; an unlisted value
        /// or any failure, including a failed remote call, yields fsPermissions_None.
        /// </summary>
        public FSPermissions Permissions
        {
            get
            {
                try
                {
                    garvito.ru.InfraServer.FSPermissions result = ExecuteMethod(fso =>
                    {
                        return fso.getPermissions();
                    });
                    switch (result)
                    {
                        case garvito.ru.InfraServer.FSPermissions.fsPermissions_None:
                            return FSPermissions.fsPermissions_None;
                        case garvito.ru.InfraServer.FSPermissions.fsPermissions_R:
                            return FSPermissions.fsPermissions_R;
                        case garvito.ru.InfraServer.FSPermissions.fsPermissions_W:
                            return FSPermissions.fsPermissions_W;
                        case garvito.ru.InfraServer.FSPermissions.fsPermissions_RW:
                            return FSPermissions.fsPermissions_RW;
                    }

                    return FSPermissions.fsPermissions_None;
                }
                catch
                {
                    return FSPermissions.fsPermissions_None;
                }
            }
        }

        /// <summary>
        /// Asks the ORB, through ExecuteMethod, whether the remote object supports type t.
        /// </summary>
        private bool CheckType(Type t)
        {
            return ExecuteMethod(fso =>
                {
                    return _orb.is_a(fso, t);
                });
        }

        private static OrbServices _orb = OrbServices.GetSingleton();

        /// <summary>
        /// Checks run from cheapest to costliest: same reference, then matching wrapper type, then
        /// equal path, then the same root reference. After that it compares whether each side is a
        /// Folder and a File, and finally compares the stringified remote references. Any exception
        /// along the way is logged and the result is false.
        /// </summary>
        public override bool Equals(object obj)
        {
            try
            {
                if (ReferenceEquals(this, obj))
                {
                    return true;
                }

                RemoteFileSystemObjectImpl<T> rf = obj as RemoteFileSystemObjectImpl<T>;
                if (rf == null)
                {
                    return false;
                }

                if (_path != rf._path)
                {
                    return false;
                }

                if (ReferenceEquals(_root, rf._root))
                {
                    return true;
                }

                if (CheckType(typeof (garvito.ru.InfraServer.Folder)) != rf.CheckType(typeof (garvito.ru.InfraServer.Folder)) ||
                    CheckType(typeof (garvito.ru.InfraServer.File)) != rf.CheckType(typeof (garvito.ru.InfraServer.File)))
                {
                    return false;
                }

                var thisReference = ExecuteMethod(fso => { return _orb.object_to_string(fso); });
                var otherReference = rf.ExecuteMethod(fso => { return _orb.object_to_string(fso); });

                return thisReference == otherReference;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// The hash rests on the path, bit-inverted for non-files. A path hash of 5 gives 5 for a
        /// File and ~5 = -6 otherwise, so a file and a folder with equal paths usually land in
        /// different buckets. On failure it logs and returns 0.
        /// </summary>
        public override int GetHashCode()
        {
            try
            {
                var pathHash = Path.GetHashCode();
                if (CheckType(typeof(garvito.ru.InfraServer.File)))
                {
                    return pathHash;
                }
                else
                {
                    return ~pathHash;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return 0;
            }
        }

        /// <summary>
        /// Only logs, and never throws: a path starting with two backslashes is a network path that
        /// will be opened without credentials.
        /// </summary>
        public static void CheckIsNetworkPath(string path)
        {
            bool ex = path.StartsWith(@"\\");
            if (ex)
            {
                Log.Warn("Try to get network folder<{0}>. But will be used empty login and password", path);
                Log.Debug("Try get network resource without login and password from:{0}{1}", Environment.NewLine, Environment.StackTrace);
            }
        }

        /// <summary>
        /// Callback that receives the resolved remote object and returns a value of type P.
        /// </summary>
        public delegate P Method<P>(T t);

        protected virtual RemoteFolderImpl CreateRemoteFolderImpl(Folder f)
        {
            return new RemoteFolderImpl(_root, f, f.getPath());
        }

        protected virtual RemoteFileImpl CreateRemoteFileImpl(File f)
        {
            return new RemoteFileImpl(_root, f, f.getPath());
        }

        /// <summary>
        /// When both sides are WNetObject, a path that contains the other counts as the same
        /// location; for example, a share path and a subfolder path under it match in either order.
        /// When only one side is WNetObject the answer is false. Otherwise the server decides by
        /// calling isSameLocation.
        /// </summary>
        public bool IsSameLocation(RemoteFileSystemObject other)
        {
            if (other is WNetObject && this is WNetObject)
            {
                return other.Path.Contains(Path) || Path.Contains(other.Path);
            }

            if (other is WNetObject || this is WNetObject)
            {
                return false;
            }

            return ExecuteMethod(fso => fso.isSameLocation(other.Path));
        }

        /// <summary>
        /// A raw-partition file is its own owner. For any other file, the walk starts at its parent
        /// folder and climbs until it reaches a mount point or the root, whose path is empty. The
        /// folder reached is wrapped by the overridable CreateRemoteFolderImpl.
        /// </summary>
        public RemoteFileSystemObject GetOwner()
        {
            var thisTSO = ExecuteMethod(fso => fso);

            var thisFolder = thisTSO as Folder;
            if (thisFolder == null)
            {
                var thisFile = thisTSO as File;
                if (thisFile != null && thisFile.isRawPartition())
                {
                    return this;
                }
                thisFolder = ExecuteMethod(fso => fso.getParent());
            }

            while (thisFolder.isMountPoint() == false && thisFolder.getPath() != string.Empty)
            {
                Folder current = thisFolder;
                // The lambda ignores fso and climbs from current; it runs through ExecuteMethod so
                // that a failure gets the same exception mapping as the other calls.
                thisFolder = ExecuteMethod(fso => current.getParent());
            }

            return CreateRemoteFolderImpl(thisFolder);
        }
    }

    public class RemoteFileImpl : RemoteFileSystemObjectImpl<File>, RemoteFile
    {
        /// <summary>
        /// Cached size; null until the first successful read or set.
        /// </summary>
        private long? _size;

        private object _lock = new object();

        public RemoteFileImpl(Robust<Folder> root, File file, string path)
            : base(root, file, path)
        {
            // Reads Permissions remotely during construction; any failure there leaves UseMode at
            // fsPermissions_None.
            UseMode = Permissions;
        }

        public void EraseHeadFirstBlock()
        {
            ExecuteMethod<object>(fso =>
            {
                fso.EraseHeadFirstBlock();
                return null;
            });
        }

        public long Size
        {
            get
            {
                lock (_lock)
                {
                    try
                    {
                        // The first successful getSize is cached, so later reads make no remote
                        // call.
                        if (_size == null)
                        {
                            _size = ExecuteMethod(fso => { return fso.getSize(); });
                        }
                    }
                    catch (Exception ex)
                    {
                        // When the size can't be read, a name ending in a colon, such as a drive
                        // name "C:", caches 0. Any other name logs the error and returns 0 without
                        // caching, so a later read retries.
                        if (Name.EndsWith(":"))
                        {
                            _size = 0;
                        }
                        else
                        {
                            Log.Error(ex, @"Can't get real remote file size. Returns 0");
                            return 0;
                        }
                    }
                    return _size.Value;
                }
            }

            // Negative sizes are rejected before any remote call. The cache is updated only after
            // Resize succeeds, and an OutOfSpace failure wrapped in a RemotingException becomes
            // ArgumentException.
            set
            {
                if (value < 0)
                {
                    throw new ArgumentException("value<0");
                }

                try
                {
                    lock (_lock)
                    {
                        ExecuteMethod<object>(fso =>
                        {
                            fso.Resize(value);
                            return null;
                        });

                        _size = value;
                    }
                }
                catch (RemotingException rex)
                {
                    if (rex.InnerException is OutOfSpace)
                    {
                        throw new ArgumentException("Out of space", rex.InnerException);
                    }

                    throw;
                }
            }
        }

        public FSPermissions UseMode { get; set; }

        public virtual bool IsShared()
        {
            return false;
        }
    }

    /// <summary>
    /// One instance serves as its own file collection and its own subfolder collection through
    /// explicit interface implementations; Files and Folders return this, seen through the matching
    /// interface.
    /// </summary>
    public class RemoteFolderImpl :
        RemoteFileSystemObjectImpl<Folder>,
        RemoteFolder,
        RemoteFileSystemObjectCollection<RemoteFile>,
        RemoteFileSystemObjectCollection<RemoteFolder>
    {
        public RemoteFolderImpl(Robust<Folder> root, Folder folder, string path)
            : base(root, folder, path)
        {
        }

        public RemoteFileSystemObjectCollection<RemoteFolder> Folders
        {
            get { return this; }
        }

        public RemoteFileSystemObjectCollection<RemoteFile> Files
        {
            get { return this; }
        }

        /// <summary>
        /// Both space queries return 0 on any failure instead of throwing.
        /// </summary>
        public long FreeSpace
        {
            get
            {
                try
                {
                    return ExecuteMethod(fso => fso.getFreeSpace());
                }
                catch
                {
                    return 0;
                }
            }
        }
        public long TotalSpace
        {
            get
            {
                try
                {
                    return ExecuteMethod(fso => fso.getTotalSpace());
                }
                catch
                {
                    return 0;
                }
            }
        }

        public RemoteFile RawContent
        {
            get { return null; }
        }

        public FSPermissions DirectAccessPermissions
        {
            get { return FSPermissions.fsPermissions_None; }
        }

        /// <summary>
        /// Below the root, a subfolder that is a mount point is refused: a warning is logged and
        /// null is returned. At the root, with an empty _path, mount points are returned normally.
        /// </summary>
        public virtual RemoteFolder GetFolder(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException();
            }

            CheckIsNetworkPath(name);

            return ExecuteMethod(
                fso =>
                    {
                        Folder f = fso.getFolder(name);
                        if (!string.IsNullOrEmpty(_path) && f.isMountPoint())
                        {
                            Log.Warn("Mount point is not supported for this method. Name: {0}", name);
                            return null;
                        }

                        return CreateRemoteFolderImpl(f);
                    });
        }

        /// <summary>
        /// Credentials are appended to the path with pipe separators. For example, path P, user u
        /// and password p gives "P|u|p", and P with u only gives "P|u". A password without a
        /// username is dropped, leaving the plain path. The result is always a SharedFolderImpl
        /// that keeps both credentials.
        /// </summary>
        public virtual RemoteFolder GetFolder(string path, string username, string password)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException();
            }

            return ExecuteMethod(
            fso =>
            {
                string thisPath = path;
                if (string.IsNullOrEmpty(username) == false && string.IsNullOrEmpty(password) == false)
                {
                    thisPath = string.Format("{0}|{1}|{2}", path, username, password);
                }
                else if (string.IsNullOrEmpty(username) == false)
                {
                    thisPath = string.Format("{0}|{1}", path, username);
                }

                Folder f = fso.getFolder(thisPath);

                return new SharedFolderImpl(_root, f, f.getPath(), username, password);
            });
        }

        public RemoteFile GetFile(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException();
            }

            CheckIsNetworkPath(name);

            // BadName is rethrown and reaches the ExecuteMethod handler, which turns it into
            // ArgumentException. Any other failure is logged, and null is returned.
            return ExecuteMethod(
                fso =>
                    {
                        RemoteFile result = null;

                        try
                        {
                            File f = fso.getFile(name);
                            result = CreateRemoteFileImpl(f);
                        }
                        catch (Exception ex)
                        {
                            if (ex is BadName)
                            {
                                throw ex;
                            }

                            Log.Error(ex, "Can't get remote file. Name: {0}", name);
                        }
                        return result;
                    });
        }

        public virtual bool IsShared()
        {
            return false;
        }

        /// <summary>
        /// Name-keyed caches of child wrappers. _lastFso1 and _lastFso2 record the remote folder
        /// each dictionary was built from, and each cache has its own lock object.
        /// </summary>
        protected Dictionary<string, RemoteFileImpl> _files;
        protected Folder _lastFso1;
        protected Dictionary<string, RemoteFolderImpl> _subfolders;
        protected Folder _lastFso2;
        protected object _filesLock = new object();
        protected object _folderLock = new object();

        private void UpdateFiles()
        {
            lock (_theLock)
            {
                if (_lastFso1 != _fso)
                {
                    _files = null;
                }
            }

            // When a cached dictionary survives the check above, no remote call is made.
            if (_files != null)
            {
                return;
            }

            _files = ExecuteMethod(fso =>
                                       {
                                           Dictionary<string, RemoteFileImpl> dict =
                                               new Dictionary<string, RemoteFileImpl>();

                                           try
                                           {
                                               // Entries that fail are skipped: PermissionError and
                                               // OBJECT_NOT_EXIST silently, anything else with a
                                               // log entry. A duplicate name makes dict.Add throw,
                                               // which is logged, so the first file with a given
                                               // name is kept. A failure listing the whole folder
                                               // leaves an empty or partial dictionary instead of
                                               // throwing.
                                               foreach (File f in fso.getFiles())
                                               {
                                                   try
                                                   {
                                                       dict.Add(f.getName(), CreateRemoteFileImpl(f));
                                                   }
                                                   catch (PermissionError)
                                                   {
                                                   }
                                                   catch (OBJECT_NOT_EXIST)
                                                   {
                                                   }
                                                   catch (Exception ex)
                                                   {
                                                       Log.Error(ex, "Can't create remove file");
                                                   }
                                               }
                                           }
                                           catch (PermissionError)
                                           {
                                           }
                                           catch (Exception ex)
                                           {
                                               Log.Error(ex);
                                           }

                                           _lastFso1 = fso;
                                           return dict;
                                       });
        }

        #region RemoteFileSystemObjectCollection<RemoteFile> Members

        /// <summary>
        /// The Dictionary indexer throws KeyNotFoundException for a name that isn't in the freshly
        /// updated cache.
        /// </summary>
        RemoteFile RemoteFileSystemObjectCollection<RemoteFile>.this[string name]
        {
            get
            {
                if (name == null)
                {
                    throw new ArgumentNullException();
                }

                lock (_filesLock)
                {
                    UpdateFiles();
                    return _files[name];
                }
            }
        }

        /// <summary>
        /// Returns the cached wrapper when the name already exists. Otherwise it creates the file
        /// remotely and adds the wrapper to the cache. If the server reports AlreadyExists, the
        /// result falls back to a lookup through the indexer.
        /// </summary>
        RemoteFile RemoteFileSystemObjectCollection<RemoteFile>.Create(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException();
            }

            lock (_filesLock)
            {
                UpdateFiles();

                if (_files.ContainsKey(name))
                {
                    return _files[name];
                }

                try
                {
                    return ExecuteMethod(fso =>
                                             {
                                                 File f = fso.createFile(name);
                                                 RemoteFileImpl rfs = CreateRemoteFileImpl(f);
                                                 _files.Add(name, rfs);
                                                 return rfs;
                                             });
                }
                catch (RemotingException rex)
                {
                    if (rex.InnerException is AlreadyExists)
                    {
                        return ((RemoteFileSystemObjectCollection<RemoteFile>)this)[name];
                    }

                    throw;
                }
            }
        }

        /// <summary>
        /// Removes the file remotely and then drops it from the cache. Any failure is logged and
        /// reported as false instead of being thrown.
        /// </summary>
        bool RemoteFileSystemObjectCollection<RemoteFile>.Remove(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException();
            }

            lock (_filesLock)
            {
                UpdateFiles();

                try
                {
                    ExecuteMethod<object>(fso =>
                                      {
                                          File file = fso.getFile(name);

                                          file.Remove();

                                          if (_files.ContainsKey(name))
                                          {
                                              _files.Remove(name);
                                          }

                                          return null;
                                      });
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Can't remove fso");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A shared file removed from the root, where _path is empty, is deleted through its own
        /// wrapper. Every other item is removed by its Name through the name-based overload.
        /// </summary>
        bool RemoteFileSystemObjectCollection<RemoteFile>.Remove(RemoteFile item)
        {
            SharedFileImpl sharedFile = item as SharedFileImpl;
            if (sharedFile != null && string.IsNullOrEmpty(_path))
            {
                try
                {
                    return sharedFile.ExecuteMethod(fso =>
                    {
                        fso.Remove();
                        return true;
                    });
                }
                catch (Exception e)
                {
                    Log.Error(e, "Can't remove shared file");
                    return false;
                }
            }
            else
            {
                return ((RemoteFileSystemObjectCollection<RemoteFile>)this).Remove(item.Name);
            }
        }

        /// <summary>
        /// Drops the cache so that the next access reloads the file list from the server.
        /// </summary>
        void RemoteFileSystemObjectCollection<RemoteFile>.Update()
        {
            lock (_filesLock)
            {
                _files = null;
            }
        }

        IEnumerator<RemoteFile> IEnumerable<RemoteFile>.GetEnumerator()
        {
            lock (_filesLock)
            {
                UpdateFiles();

                foreach (RemoteFile file in _files.Values)
                {
                    yield return file;
                }
            }

        }

        /// <summary>
        /// The non-generic enumerator yields every file first and then every subfolder, refreshing
        /// each cache under its own lock.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            lock (_filesLock)
            {
                UpdateFiles();

                foreach (RemoteFile file in _files.Values)
                {
                    yield return file;
                }
            }


            lock (_folderLock)
            {
                UpdateSubfolders();

                foreach (RemoteFolder folder in _subfolders.Values)
                {
                    yield return folder;
                }
            }
        }

        #endregion

        #region RemoteFileSystemObjectCollection<RemoteFolder> Members

        private void UpdateSubfolders()
        {
            lock (_theLock)
            {
                if (_lastFso2 != _fso)
                {
                    _subfolders = null;
                }
            }

            if (_subfolders != null)
            {
                return;
            }

            // Built the same way as the file cache: entries that fail are skipped or logged, and
            // the first folder with a given name wins.
            _subfolders = ExecuteMethod(fso =>
            {
                Dictionary<string, RemoteFolderImpl> dict =
                    new Dictionary<string, RemoteFolderImpl>();

                try
                {
                    foreach (Folder f in fso.getSubfolders())
                    {
                        try
                        {
                            dict.Add(f.getName(), CreateRemoteFolderImpl(f));
                        }
                        catch (PermissionError)
                        {
                        }
                        catch (OBJECT_NOT_EXIST)
                        {
                        }
                        catch (Exception ex)
                        {
                            Log.Error(ex, "Can't create remove folder");
                        }
                    }
                }
                catch (PermissionError)
                {
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }

                _lastFso2 = fso;
                return dict;
            });
        }

        RemoteFolder RemoteFileSystemObjectCollection<RemoteFolder>.this[string name]
        {
            get
            {
                lock (_folderLock)
                {
                    UpdateSubfolders();
                    return _subfolders[name];
                }
            }
        }
        RemoteFolder RemoteFileSystemObjectCollection<RemoteFolder>.Create(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException();
            }

            lock (_folderLock)
            {
                UpdateSubfolders();

                if (_subfolders.ContainsKey(name))
                {
                    return _subfolders[name];
                }

                try
                {
                    return ExecuteMethod(fso =>
                    {
                        Folder f = fso.createFolder(name);
                        RemoteFolderImpl rfs = CreateRemoteFolderImpl(f);
                        _subfolders.Add(name, rfs);
                        return rfs;
                    });
                }
                catch (RemotingException rex)
                {
                    if (rex.InnerException is AlreadyExists)
                    {
                        return ((RemoteFileSystemObjectCollection<RemoteFolder>)this)[name];
                    }

                    throw;
                }
            }
        }

        /// <summary>
        /// Unlike the file overload, failures aren't caught here: the mapped exceptions from
        /// ExecuteMethod reach the caller, and true is returned only when the removal succeeds.
        /// </summary>
        bool RemoteFileSystemObjectCollection<RemoteFolder>.Remove(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException();
            }

            lock (_folderLock)
            {
                UpdateSubfolders();

                ExecuteMethod<object>(fso =>
                {
                    Folder folder = fso.getFolder(name);

                    folder.Remove();

                    if (_subfolders.ContainsKey(name))
                    {
                        _subfolders.Remove(name);
                    }

                    return null;
                });
            }

            return true;
        }

        /// <summary>
        /// A shared folder removed from the root is deleted through its own wrapper, and failures
        /// give false. Any other folder is removed by name, where failures propagate.
        /// </summary>
        bool RemoteFileSystemObjectCollection<RemoteFolder>.Remove(RemoteFolder item)
        {
            SharedFolderImpl sharedFolder = item as SharedFolderImpl;
            if (sharedFolder != null && string.IsNullOrEmpty(_path))
            {
                try
                {
                    return sharedFolder.ExecuteMethod(fso =>
                    {
                        fso.Remove();
                        return true;
                    });
                }
                catch (Exception e)
                {
                    Log.Error(e, "Can't remove shared folder");
                    return false;
                }
            }
            else
            {
                return ((RemoteFileSystemObjectCollection<RemoteFolder>)this).Remove(item.Name);
            }
        }

        void RemoteFileSystemObjectCollection<RemoteFolder>.Update()
        {
            lock (_folderLock)
            {
                _subfolders = null;
            }
        }

        IEnumerator<RemoteFolder> IEnumerable<RemoteFolder>.GetEnumerator()
        {
            lock (_folderLock)
            {
                UpdateSubfolders();

                foreach (RemoteFolder folder in _subfolders.Values)
                {
                    yield return folder;
                }
            }
        }
        #endregion
    }
}
