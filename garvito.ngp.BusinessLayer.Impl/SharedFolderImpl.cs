using garvito.ngp.Common;
using garvito.ru.InfraServer;

namespace garvito.ngp.BusinessLayer.Impl
{
    /// <summary>
    /// Папка на сетевом ресурсе, открытом с логином и паролем; вложенные папки и файлы несут те же учетные данные
    /// </summary>
    public class SharedFolderImpl : RemoteFolderImpl, WNetObject
    {
        private readonly string _username;
        private readonly string _password;

        public SharedFolderImpl(Robust<Folder> root, Folder folder, string path, string username, string password)
            : base(root, folder, path)
        {
            _username = username;
            _password = password;
        }

        public string Username
        {
            get { return _username; }
        }

        public string Password
        {
            get { return _password; }
        }

        public void Disconnect()
        {
            // соединение с ресурсом держит сервер; клиенту нечего закрывать, кроме своих кэшей
            _files = null;
            _subfolders = null;
        }

        public override bool IsShared()
        {
            return true;
        }

        protected override RemoteFolderImpl CreateRemoteFolderImpl(Folder f)
        {
            return new SharedFolderImpl(_root, f, f.getPath(), _username, _password);
        }

        protected override RemoteFileImpl CreateRemoteFileImpl(File f)
        {
            return new SharedFileImpl(_root, f, f.getPath(), _username, _password);
        }
    }
}
