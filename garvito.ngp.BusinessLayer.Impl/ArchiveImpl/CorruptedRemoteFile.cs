using System;

namespace garvito.ngp.BusinessLayer.Impl.ArchiveImpl
{
    /// <summary>
    /// Том архива, файл которого недоступен или поврежден (ticket 24953): хранит путь, учетные данные и причину,
    /// а когда файл был - и его самого, чтобы вернуть его, когда том снова станет доступен
    /// </summary>
    internal class CorruptedRemoteFile : ICorruptedRemoteFile
    {
        private readonly string _path;

        public CorruptedRemoteFile(RemoteFile fileImpl, string path, string username, string password, string errorMessage)
            : this(path, username, password, errorMessage)
        {
            CorruptedRemoteFile corrupted = fileImpl as CorruptedRemoteFile;
            FileImpl = corrupted != null ? corrupted.FileImpl : fileImpl;
        }

        public CorruptedRemoteFile(string path, string username, string password, string errorMessage)
        {
            _path = path;
            Username = username;
            Password = password;
            ErrorMessage = errorMessage;
            UseMode = FSPermissions.FSP_NORMAL;
        }

        /// <summary>
        /// Прежний файл тома (null, если его получить не удалось)
        /// </summary>
        public RemoteFile FileImpl { get; private set; }

        public string Username { get; private set; }

        public string Password { get; private set; }

        public string ErrorMessage { get; private set; }

        public string Name
        {
            get { return System.IO.Path.GetFileName(_path); }
            set { throw new InvalidOperationException(string.Format("Volume <{0}> is not available: {1}", _path, ErrorMessage)); }
        }

        public string Path
        {
            get { return _path; }
        }

        public RemoteFolder Parent
        {
            get { return FileImpl != null ? FileImpl.Parent : null; }
        }

        public FSPermissions Permissions
        {
            get { return FSPermissions.None; }
        }

        public long Size
        {
            get { return FileImpl != null ? FileImpl.Size : 0; }
            set { throw new InvalidOperationException(string.Format("Volume <{0}> is not available: {1}", _path, ErrorMessage)); }
        }

        public FSPermissions UseMode { get; set; }

        public bool IsSameLocation(RemoteFileSystemObject other)
        {
            return other != null && string.Equals(other.Path, _path, StringComparison.OrdinalIgnoreCase);
        }
    }
}
