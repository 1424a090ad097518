/*
 * Keeps an archive's volumes as a list of RemoteFile objects plus a dictionary of their
 * VolumeSettings keyed by those same objects, and keeps the two in step. Membership is decided by
 * comparing Path strings, not object identity. Add, Remove, Rebuild and Clear change the
 * structures only when something actually changes. When they do, they raise CollectionChanged and
 * then call Archive.Save so the new set is persisted. A second path is driven by the archive's
 * VolumeHealthChanged event: it swaps a volume, or the archive's temp volume, between a real file
 * object and a CorruptedRemoteFile wrapper, raising CollectionChanged without saving.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MMSTORAGE_CONFIGURATOR;
using garvito.ngp.BusinessLayer.Archive;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using Castle.Core.Internal;

namespace garvito.ngp.BusinessLayer.Impl.ArchiveImpl
{
    /// <summary>
    /// Коллекция томов, привязанная к архиву
    /// </summary>
    internal class VolumesCollection : IVolumeCollection
    {
        #region Private Fields

        /// <summary>
        /// Список настроек томов
        /// </summary>
        private readonly Dictionary<RemoteFile, VolumeSettings> _settings;

        /// <summary>
        /// Список томов
        /// </summary>
        private readonly List<RemoteFile> _volumes;

        /// <summary>
        /// Архив
        /// </summary>
        private readonly Archive _archive;

        #endregion

        #region Properties

        /// <summary>
        /// Настройки томов
        /// </summary>
        public IEnumerable<VolumeSettings> Settings { get { return _settings.Values; } }

        #endregion

        #region Private Constructors

        /// <summary>
        /// Конструктор по умолчанию недоступен
        /// </summary>
        private VolumesCollection(Archive archive)
        {
            // Every public constructor chains through here, so each instance subscribes to the
            // archive's volume health notifications exactly once.
            _settings = new Dictionary<RemoteFile, VolumeSettings>();
            _volumes = new List<RemoteFile>();
            _archive = archive;
            _archive.VolumeHealthChanged += onVolumeHealthChahged;
        }

        #endregion

        #region Public Constructors

        /// <summary>
        /// Конструктор коллекции томов, привязанной к архиву
        /// </summary>
        /// <param name="volumes">перечень томов</param>
        /// <param name="archive">архив</param>
        public VolumesCollection(IEnumerable<RemoteFile> volumes, Archive archive) : this(archive)
        {
            // Settings are derived from each file object; a file whose settings cannot be read
            // stays in the list but has no dictionary entry.
            _volumes.AddRange(volumes);
            initSettings();
        }

        /// <summary>
        /// Конструктор коллекции томов, привязанной к архиву
        /// </summary>
        /// <param name="volumes">перечень томов</param>
        /// <param name="archive">архив</param>
        public VolumesCollection(IDictionary<RemoteFile, VolumeSettings> volumes, Archive archive) : this(archive)
        {
            _volumes.AddRange(volumes.Keys);
            // Settings are taken as given, without reading anything from the file objects.
            volumes.ForEach(pair => _settings.Add(pair.Key, pair.Value));
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Перестроить том
        /// </summary>
        /// <param name="item">элемент, который требуется перестроить</param>
        public void Rebuild(RemoteFile item)
        {
            // Lookup is by path, so the item passed in may be a different object than the one
            // stored.
            if (!Contains(item))
            {
                // ticket 30861 [2017-12-06]
                // NOTE (VideoArchiveBll.IVolumeCollection) исключение ApplicationException перехватывается и 
                // выполняется отказоутойчивость - что недопустимо, например для CorruptedVolume.
                throw new ApplicationException(String.Format("Volume <{0}> not found in archive <{1}>", item.Path, _archive.Name));
            }

            // The stored object is used as the dictionary key because only it is guaranteed to be
            // a key; it can be, for example, a CorruptedRemoteFile wrapper for the same path.
            var storedItem = _volumes.First(rf => rf.Path == item.Path);
            VolumeSettings oldVolumeSettings;
            // oldVolumeSettings stays null when the stored volume has no settings entry, which
            // forces the update below.
            _settings.TryGetValue(storedItem, out oldVolumeSettings);

            // New settings are built from the caller's object, not the stored one, so its
            // credentials and use mode are what gets persisted.
            var newVolumeSettings = CreateVolumeSettings(item, _archive.Name);

            if (newVolumeSettings == null)
                throw new ApplicationException(
                    String.Format("Can't update volume <{0}> for archive <{1}>", item.Path, _archive.Name));

            // FileName is not compared, since both objects share the path. Example: old ReadOnly 0
            // and an item now in read-only use mode gives ReadOnly 1, so the entry is replaced,
            // listeners are notified and the archive is saved.
            if (oldVolumeSettings == null ||
                oldVolumeSettings.UserName != newVolumeSettings.UserName ||
                oldVolumeSettings.Password != newVolumeSettings.Password ||
                oldVolumeSettings.ReadOnly != newVolumeSettings.ReadOnly ||
                oldVolumeSettings.AutoMount != newVolumeSettings.AutoMount)
            {
                _settings[storedItem] = newVolumeSettings;
                EventCallHelper.Call(CollectionChanged, this);
                _archive.Save();
            }
        }

        #endregion

        #region IVolumeCollection

        /// <summary>
        /// Изменение состава томов
        /// </summary>
        public event EventHandler CollectionChanged;

        /// <summary>
        /// Добавить элемент в коллекцию
        /// </summary>
        /// <param name="item">добавляемый элемент</param>
        public void Add(RemoteFile item)
        {
            // Paths not starting with two backslashes count as local. Example: while the archive
            // is in failover mode, "D:\vol" is rejected, but "\\srv\share\vol" passes.
            if (!item.Path.StartsWith(@"\\") && _archive.IsFailoverMode)
            {
                // Fix ticket #32777, только если архив в FM - сетевой storage не позволительно добавлять.
                // Например если пользователь подменил сетевой том на локальный.
                throw new ApplicationException(String.Format("Adding a local volume in failover mode is not allowed: volume=<{0}> archive=<{1}>", item.Path, _archive.Name));
            }

            RemoteFile tempVolume = null;
            try
            {
                // Reading TempVolume may throw LazyNullException; that is treated as having no
                // temp volume.
                tempVolume = _archive.TempVolume; // lazy try get
            }
            catch (LazyNullException)
            {
            }

            // Duplicates by path and the temp volume's own path are ignored silently, so the temp
            // volume never enters the list or the saved settings.
            if (!Contains(item) 
                && (tempVolume == null || item.Path != tempVolume.Path))
            {
                // если volume является временным, то не прописываем в конфиг
                VolumeSettings volumeSettings = CreateVolumeSettings(item, _archive.Name);
                if (volumeSettings == null)
                {
                    // When settings cannot be built, the volume is not added at all, keeping list
                    // and dictionary consistent.
                    Log.Warn("Can't add volume for archive <{0}>", _archive.Name);
                    return;
                }

                _volumes.Add(item);

                _settings.Add(item, volumeSettings);
                EventCallHelper.Call(CollectionChanged, this);
                _archive.Save();
            }
        }
        // ticket 24953: обработка проблемных томов путем подмены их объектов на CorruptedRemoteFile
        private void onVolumeHealthChahged(object sender, VolumeHealthEventArgs args)
        {
            // A health notification carries only a path; paths that match neither a listed volume
            // nor the temp volume are ignored.
            RemoteFile volume = _volumes.FirstOrDefault(f => f.Path == args.Volume);
            if (volume != null)
            {
                // Existing settings are found by FileName; only when none exist are they rebuilt
                // from the file object. Null from both leaves nothing to build a replacement from.
                VolumeSettings set =
                    _settings.Values.FirstOrDefault(s => s.FileName == args.Volume)
                    ?? CreateVolumeSettings(volume, _archive.Name);
                if (set == null)
                {
                    Log.Warn("Can't get settings of volume <{0}> for archive <{1}>", args.Volume, _archive.Name);
                    return;
                }

                RemoteFile realVolume = null;
                CorruptedRemoteFile corruptedVolume = volume as CorruptedRemoteFile;
                // For AVAILABLE_OR_LOCAL and READ_ONLY the aim is a working file object: a wrapper
                // is unwrapped to its FileImpl, and a plain volume is kept as is.
                if (args.Health == VolumeInformation.VolumeHealthCase.AVAILABLE_OR_LOCAL
                    || args.Health == VolumeInformation.VolumeHealthCase.READ_ONLY)
                {
                    if (corruptedVolume != null)
                    {
                        realVolume = corruptedVolume.FileImpl;
                    }
                    else
                    {
                        realVolume = volume;
                    }
                    string error = String.Empty;
                    // A wrapper with no inner file is recreated from the stored credentials, and
                    // its use mode follows the stored ReadOnly flag (1 means FSP_READ_ONLY).
                    if (realVolume == null)
                    {
                        try
                        {
                            var host = _archive.Host as Host;
                            realVolume = host.MakeRemoteFile(set.FileName, set.UserName, set.Password);
                            realVolume.UseMode = set.ReadOnly == 1
                                ? FSPermissions.FSP_READ_ONLY
                                : FSPermissions.FSP_NORMAL;
                        }
                        catch (ConnectionFailedException ex)
                        {
                            error = ex.Message;
                            Log.Error(ex, "MakeRemoteFile: fileName<{0}>", set.FileName);
                        }
                        catch (Exception ex)
                        {
                            error = ex.Message;
                            Log.Error(ex, "Error while create RemoteFile entity for <{0}>", set.FileName);
                        }
                    }
                    if (realVolume == null)
                    {
                        // If recreation failed, the volume stays wrapped, now carrying the
                        // captured error message, which may be empty.
                        realVolume = new CorruptedRemoteFile(volume, set.FileName, set.UserName, set.Password, error);
                    }
                    
                }
                else
                {
                    // For every other health value a working volume is wrapped as corrupted with a
                    // fixed message, while an already wrapped one is kept.
                    if (corruptedVolume == null)
                    {
                        realVolume = new CorruptedRemoteFile(volume, set.FileName, set.UserName, set.Password,
                            "Server: file is unavailable or corrupt");
                    }
                    else
                    {
                        realVolume = volume;
                    }
                }

                // On replacement the volume moves to the end of the list and is re-keyed under the
                // new object with the same settings; Save is not called, because the persisted
                // settings do not change.
                if (realVolume != volume)
                {
                    Log.Info("Replace file implementation <{0}> to <{1}>", realVolume.Path, realVolume.GetType());
                    _volumes.Remove(volume);
                    _settings.Remove(volume);
                    _volumes.Add(realVolume);
                    _settings.Add(realVolume, set);
                    EventCallHelper.Call(CollectionChanged, this);
                }
            } else if (_archive.TempVolume != null && _archive.TempVolume.Path == args.Volume)
            {
                RemoteFile realVolume = _archive.TempVolume;
                CorruptedRemoteFile corruptedVolume = realVolume as CorruptedRemoteFile;
                string error = null;
                // A wrapped temp volume is recreated with empty credentials whenever its health is
                // anything but NOT_EXIST; a recreation error wraps it again with that message.
                if (corruptedVolume != null && args.Health != VolumeInformation.VolumeHealthCase.NOT_EXIST)
                {
                    try
                    {
                        var host = _archive.Host as Host;
                        realVolume = host.MakeRemoteFile(_archive.TempVolume.Path, "", "");
                        realVolume.UseMode = FSPermissions.FSP_NORMAL;
                    }
                    catch (ConnectionFailedException ex)
                    {
                        error = ex.Message;
                        Log.Error(ex, "MakeRemoteFile: fileName<{0}>", _archive.TempVolume.Path);
                    }
                    catch (Exception ex)
                    {
                        error = ex.Message;
                        Log.Error(ex, "Error while create RemoteFile entity for <{0}>", _archive.TempVolume.Path);
                    }
                    if (error != null)
                    {
                        realVolume = new CorruptedRemoteFile(_archive.TempVolume.Path, "", "", error);
                    }
                }
                else if (corruptedVolume == null && args.Health == VolumeInformation.VolumeHealthCase.NOT_EXIST)
                {
                    realVolume = new CorruptedRemoteFile(_archive.TempVolume.Path, "", "", "Server: file is unavailable or corrupt");
                }

                if (_archive.TempVolume != realVolume)
                {
                    Log.Info("Replace implementation of temp volume's file <{0}> to <{1}>", realVolume.Path, realVolume.GetType());
                    _archive.TempVolume = realVolume;
                    EventCallHelper.Call(CollectionChanged, this);
                }
            }
        }
        /// <summary>
        /// Очистить коллекцию
        /// </summary>
        public void Clear()
        {
            // Clearing an empty collection raises no event and does not save.
            if (_volumes.Count > 0)
            {
                _volumes.Clear();
                _settings.Clear();
                EventCallHelper.Call(CollectionChanged, this);
                _archive.Save();
            }
        }

        /// <summary>
        /// Определить принадлежность элемента коллекции
        /// </summary>
        /// <param name="item">элемент для проверки</param>
        public bool Contains(RemoteFile item)
        {
            string file = item.Path;
            // Plain string equality, so the match is case-sensitive: "\\SRV\a" and "\\srv\a" count
            // as different volumes.
            return _volumes.Any(rf => rf.Path == file);
        }

        /// <summary>
        /// Скопировать элементы в массив
        /// </summary>
        /// <param name="array">массив-приёмник</param>
        /// <param name="arrayIndex">индекс, начиная с которого будут скопированы элементы</param>
        public void CopyTo(RemoteFile[] array, int arrayIndex)
        {
            // Follows List<T>.CopyTo, including its exceptions when the target array is too small.
            _volumes.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Количество элементов
        /// </summary>
        public int Count
        {
            get { return _volumes.Count; }
        }

        /// <summary>
        /// Коллекция является разрешающейся к изменениям
        /// </summary>
        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Удалить элемент коллекции
        /// </summary>
        /// <param name="item">элемент для удаления</param>
        public bool Remove(RemoteFile item)
        {
            // Presence is checked by path, but the removal itself is done with the passed object
            // against both the list and the dictionary.
            if (Contains(item))
            {
                _volumes.Remove(item);
                _settings.Remove(item);
                EventCallHelper.Call(CollectionChanged, this);
                _archive.Save();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Перечислитель по элементам коллекции
        /// </summary>
        public IEnumerator<RemoteFile> GetEnumerator()
        {
            return _volumes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable) _volumes).GetEnumerator();
        }

        #endregion

        /// <summary>
        /// Создание объекта настроек НИ по указанным параметрам
        /// НИ - накопитель информации :)
        /// </summary>
        /// <param name="path">путь</param>
        /// <param name="user">имя пользователя</param>
        /// <param name="password">пароль</param>
        /// <param name="autoMount">автомонтирование</param>
        /// <param name="readOnly">только чтение</param>
        public static VolumeSettings CreateVolumeSettings(string path, string user, string password, bool autoMount,
                                                          bool readOnly)
        {
            // Booleans are stored as 1 or 0 in the AutoMount and ReadOnly fields.
            return new VolumeSettings()
            {
                AutoMount = autoMount ? 1 : 0,
                ReadOnly = readOnly ? 1 : 0,
                FileName = path,
                UserName = user,
                Password = password
            };
        }

        /// <summary>
        /// Создание объекта настроек НИ на основе существующего объекта-соединения
        /// </summary>
        /// <param name="remoteFile">объект-соединение</param>
        /// <param name="archiveName">имя архива</param>
        public static VolumeSettings CreateVolumeSettings(RemoteFile remoteFile, string archiveName)
        {
            string path = string.Empty;
            try
            {
                path = remoteFile.Path;
                string username = string.Empty;
                string password = string.Empty;
                // ticket 24953 пришлось вставить интерфейс WNetObject, нужный для получениея данных, так как 
                // CorruptedRemoteFile не является подклассом WNetObject
                WNetObject wnetFile = remoteFile as WNetObject;
                // Credentials come from either a WNetObject or a CorruptedRemoteFile; any other
                // file type yields empty user name and password.
                CorruptedRemoteFile corruptedRemoteFile = remoteFile as CorruptedRemoteFile;
                if (wnetFile != null)
                {
                    username = wnetFile.Username;
                    password = wnetFile.Password;
                }
                else if (corruptedRemoteFile != null)
                {  
                    username = corruptedRemoteFile.Username;
                    password = corruptedRemoteFile.Password;
                }
                // AutoMount is always set; any UseMode value at or below FSP_READ_ONLY is recorded
                // as read-only.
                return
                    CreateVolumeSettings(path, username, password, true,
                                         remoteFile.UseMode <= FSPermissions.FSP_READ_ONLY);
            }
            catch (Exception ex)
            {
                Log.Error(ex,
                          "Error to get params from remote file for some volume <{0}> in archive <{1}>. Volume will be not created.",
                          path, archiveName);
                // Any exception, including one from reading Path, becomes null; every caller in
                // this class treats null as failure to build settings.
                return null;
            }
        }

        #region Private Methods

        private void initSettings()
        {
            // Rebuilds the dictionary from scratch and skips volumes whose settings fail.
            _settings.Clear();
            _volumes.ForEach(rf =>
            {
                VolumeSettings settings = CreateVolumeSettings(rf, _archive.Name);
                if (settings != null)
                {
                    _settings.Add(rf, settings);
                }
            });
        }

        #endregion
    }
}
