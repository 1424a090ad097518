using garvito.ngp.Common;
using garvito.ru.InfraServer;

namespace garvito.ngp.BusinessLayer.Impl
{
    /// <summary>
    /// Файл на сетевом ресурсе, открытом с логином и паролем
    /// </summary>
    public class SharedFileImpl : RemoteFileImpl, WNetObject
    {
        private readonly string _username;
        private readonly string _password;

        public SharedFileImpl(Robust<Folder> root, File file, string path, string username, string password)
            : base(root, file, path)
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
            // соединение с ресурсом держит сервер; у файла клиент ничего не кэширует
        }

        public override bool IsShared()
        {
            return true;
        }

        protected override RemoteFolderImpl CreateRemoteFolderImpl(Folder f)
        {
            return new SharedFolderImpl(_root, f, f.getPath(), _username, _password);
        }
    }
}
