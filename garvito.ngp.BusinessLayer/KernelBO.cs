using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using Drarerex.Ngp.BusinessLayer.Configuration;
using garvito.ru.Audit;
using garvito.ngp.BusinessLayer.Archive;
using garvito.ngp.Common;

namespace garvito.ngp.BusinessLayer
{
    public interface IACFADevice
    {
        void LoadConfig(string guid);
        void ApplySettings(String jsonString);
        List<IDeviceNodeOperation> GetOperations(string id);
        IEnumerable<StateInfo> GetStates(string id);
        IEnumerable<ACFAEventDetail> GetEventsDetails(string id);
    }

    public interface ICamera : IVideoComponent, IDeviceComponent, IFriendlyNamedComponent, INamedComponent, IComponent, IActivatedComponent, Drarerex.Ngp.BusinessLayer.Configuration.IConfigurable, IEquipmentEventComponent, IEquipmentEvent, IPermissionsHolder
    {
        /// <summary>
        /// Ссылка на ip-устройство.
        /// </summary>
        IIpDevice IpDevice { get; }

        
        /// <summary>
        /// Телеметрия.
        /// </summary>
        [Obsolete]
        ITelemetry Telemetry { get; }

        /// <summary>
        /// Вызывается при изменении состояния канала.
        /// </summary>
        event EventHandler<VideoChannelEventArgs> LowQualityVideoChannelChanged;

        /// <summary>
        /// Вызывается, когда срабатывает детектор.
        /// </summary>
        event EventHandler<DetectorEventArgs> DetectorEvent;

        ISettings RegistrationStreamingSettings { get; }
        ISettings RepresentaionStreamingSettings { get; }
        ISettings HighQualityAuxillaryRawStreamingSettings { get; }
        ISettings LowQualityAuxillaryRawStreamingSettings { get; }

        IDictionary<string, Size> GetArchiveStreamResolutions();
        IDictionary<string, Size> GetLiveStreamingResolutions();

        ObservableList<ITextSource> LinkedTextSources { get; }
    }

    /// <summary>
    /// Telemetry element with position
    /// </summary>
    /// <remarks>
    /// Геометрия кординат ([xmin, xmax], [ymin, ymax]),
    /// где [0,1] визуальная часть, а остальное невидимая часть мира.
    /// </remarks>
    public interface ISceneElement
    {
        System.Drawing.RectangleF Place { get; }
    }

    /// <summary>
    /// Библиотека регистрации графики GDI+
    /// </summary>
    public interface IGDILibrary
    {
        /// <summary>
        /// Изображение.
        /// </summary>
        System.Drawing.Image Image { get; set; }
        /// <summary>
        /// Шрифт.
        /// </summary>
        System.Drawing.Font Font { get; set; }
    }

    /// <summary>
    /// Масштаб отрисовки.
    /// </summary>
    public enum ScaleMode
    {
        Stretch,
        Preserve
    }

    public interface IExpressionHolder
    {
        event System.EventHandler ExpressionTriggered;
    }

    /// <summary>
    /// Контейнер именованных компонентов.
    /// </summary>
    public interface IComponentContainer
    {
        bool Replace(INamedComponent item);
        int Count { get; }
        bool Exists(string name);
        void Add(IComponent component, string name);
        bool TryAdd(IComponent component, string name);
        void Add(INamedComponent component);
        bool TryAdd(INamedComponent component);
        void Remove(INamedComponent component);
        bool TryRemove(INamedComponent component);
        void Remove(string name);
        bool TryRemove(string name);
        void Clear();
        void SendRequestToUpdate();
        event EventHandler UpdateRequest;
        event CollectionChangeEventHandler CollectionChanged;
    }

    /// <summary>
    /// Отвечает за материализацию и жизненный цикл компонента.
    /// </summary>
    public interface IConfigurableFactoryMethod
    {
        string Id { get; set; }
        string Name { get; set; }
        string ServerId { get; set; }

        /// <summary>
        /// Параметры для создания компонента.
        /// </summary>
        ISettings CreateParameters { get; }

        /// <summary>
        /// Запустить создание.
        /// </summary>
        void Create();
        void Create( ComponentCreationParameters callback ); // async creation

        UnitCreationFlags CreationFlags { get; }
    }

    public delegate void ComponentCreationParameters( IComponentCreationParameters p );
    public interface IComponentCreationParameters
    {
        System.Type Type { get; }
        string Uid { get; }
        string DisplayName { get; set; }
        bool Enabled { get; set; }
    }

    #region Архив

    /// <summary>
    /// Итератор архива
    /// </summary>
    public interface IArchiveIterator : IDisposable
    {
        TimeRange Range { get; set; }

        ArchiveIteratorState State { get; }

        bool IsDisposed { get; }

        void SetCookie( int cookie );

        TimeRange Position { get; }

        void Play( int velocityMul, uint velocityDiv );

        void Pause();

        void AdvanceFrame( FrameStartPosition frameStartPosition );

        void Seek( SeekPosition seekPosition, TimeSpan timeSpan );
        void Seek( SeekPosition seekPosition, TimeSpan timeSpan, FrameStartPosition frameStartPosition );
        void AdvanceOne();
    }

    public interface ICorruptedRemoteFile : RemoteFile, RemoteFileSystemObject
    {
        string ErrorMessage { get; }
    }

    public interface IActivatedComponent : IComponent
    {
        bool Enabled { get; }
        bool IsActivated { get; }
        event EventHandler IsActivatedChanged;
    }

    #endregion

    #region Макросы

    public interface IArmStateCheck
    {
        string Camera { get; set; }
    }

    public interface IArmStateCondition
    {
        string Zone { get; set; }
        EZoneState State { get; set; }
    }

    public interface IAuditMacroCondition
    {
        AuditEventType Event { get; set; }
        IDictionary<string, string> Data { get; set; }
    }

    public interface IAutomaticRulesTrigger
    {
        IMacro GetAutomaticRules();
        void SetAutomaticRules(IMacro macro);
    }

    public interface IAutoruleMacroMode : IMacroMode
    {
        string Zone { get; set; }
        bool OnlyIfArmed { get; set; }
        Guid Timezone { get; set; }
    }

    public interface IContinuousMacroMode : IMacroMode
    {
        string Server { get; set; }
        Guid Timezone { get; set; }
        TimeSpan Heartbeat { get; set; }
        bool Random { get; set; }
    }

    #endregion

    #region IP-девайсы

    public interface IAudioCardInfo
    {
        int DeviceId { get; }
        bool IsDefaultInput { get; }
        string Name { get; }
    }

    /// <summary>
    /// Автоопределение устройств
    /// </summary>
    public interface IAutodetect
    {
        bool StartAutodetect(AutodetectInfo info);
        void StopAutodetect(AutodetectInfo info);
        event EventHandler<AutodetectFinishedEventArgs> AutodetectFinished;
    }

    public interface IDetector2 : IDeviceComponent, IFriendlyNamedComponent, INamedComponent, IComponent, IActivatedComponent, Drarerex.Ngp.BusinessLayer.Configuration.IConfigurable
    {
        string TypeName { get; }
        IEnumerable<IDetector2Event> Events { get; }
        IEnumerable<ISceneDescription> SceneDescriptions { get; }
        IEnumerable<IHumanBone> HumanBones { get; }
        IEnumerable<ITemperatureMatrix> TemperatureMatrices { get; }
        IEnumerable<IDepthMask> DepthMasks { get; }
        bool IsMasked { get; }
        bool EnableMaskEvents(bool value);
        ITypedServiceProvider<IDetector2> Detectors { get; }
        DetectorMediaTypeEnum MediaType { get; }
        string MediaSource { get; }
        IVideoComponent Camera { get; }
        bool IsEmbedded { get; }
        event EventHandler<MaskedEventArgs> MaskedEvent;
    }

    public interface ICounterGroupExtension
    {
        IList<string[]> Tags { get; set; }
    }

    public interface ICounterMacroExtension
    {
        IDictionary<ulong, Guid> Incs { get; set; }
        IDictionary<ulong, Guid> Decs { get; set; }
        IDictionary<ulong, Guid> Difs { get; set; }
    }

    /// <summary>
    /// Расписания вычисления счетчиков
    /// </summary>
    public interface ICounter
    {
        Guid Id { get; set; }
        string Name { get; set; }
        string Host { get; set; }

        bool Autostart { get; set; }

        Guid Timezone { get; set; }
        TimeSpan Period { get; set; }

        IList<object> Increments { get; set; }
        IList<object> Decrements { get; set; }
        IList<object> Extensions { get; set; }
    }

    public delegate void CounterStateChangedDelegate( CounterEventArgs state );

    /// <summary>
    /// Процесс обработки счетчиков
    /// </summary>
    public interface ICounterAgent
    {
        Guid Id { get; }
        string Name { get; }
        ICounter Config { get; }
        bool IsActive { get; }
        void Start(bool clear = false);
        void Stop(bool clear = false);
        void Cleanup();
        UInt64 GetIncreaseCount();
        UInt64 GetDecreaseCount();
        IList<Tuple<string[], UInt64>> GetIncreaseGroups(string[] tags);
        IList<Tuple<string[], UInt64>> GetDecreaseGroups(string[] tags);
        event CounterStateChangedDelegate OnStateChanged;
    }


    public interface ICloudClient
    {
        EBindDomainResult Bind(string token);								// Привязка домена к облаку
        EBindDomainResult Unbind();											// Отвязка домена от облака
        EDomainStatus GetDomainStatus();									// Состояние привязки
        ProxySettings GetProxySettings();									// Получение настроек прокси-сервера
        void UpdateProxySettings( ProxySettings settings );					// Обновление настроек прокси-сервера
        bool UpdateCloudUrl(string cloudUrl);
    }

#if false // a repeat of ProxySettings; the build uses the one in ProxySettings.cs
    /// <summary>
    /// Настройки прокси сервера
    /// </summary>
    public class ProxySettings
    {
        public string Url;					// Адрес сервера
        public int Port;					// Порт
        public string UserName;				// Имя пользователя
        public string Password;				// Пароль
        public ECloudProxyType Type;		// Тип сервера
    }
#endif

    /// <summary>
    /// Объект, содержащий информацию об устройстве.
    /// </summary>
    public interface IDevice
    {
        /// <summary>
        /// Производитель камеры
        /// </summary>
        string DeviceProducerName { get; }

        /// <summary>
        /// Модель камеры
        /// </summary>
        string DeviceProductName { get; }

        /// <summary>
        /// Серийный номер камеры
        /// </summary>
        string DeviceSerialNumber { get; }
    }

    #endregion
}
