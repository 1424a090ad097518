using Drarerex.Ngp.BusinessLayer.Configuration.Domain;
using Drarerex.Ngp.BusinessLayer.Configuration;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;
using Drarerex.Ngp.BusinessLayer;

namespace garvito.ngp.BusinessLayer
{
	#region Entity: Detector and DetectorEngine related Entities

	public interface IDetector : IFriendlyNamedComponent, IConfigurable, IAutomaticRulesTrigger
	{
		/// <summary>
		/// Идентификатор детектора
		/// </summary>
		short Id { get; }

        /// <summary>
        /// Видим ли детектор
        /// </summary>
        bool IsVisible { get; }

        /// <summary>
        /// Во какой модуль подключен детектор
        /// </summary>
        IDetectorUnit Unit { get; }
        
        /// <summary>
        /// Получение камеры которая выполняет данный детектор
        /// </summary>
        ICamera GetCamera();
	}

	public interface IDetectorEngineServiceProvider : ITypedServiceProvider<IDetectorEngine>
	{
		/// <summary>
		/// Получение управляющего интерфейса создания детекторов
		/// </summary>
		IConfigurableFactoryMethod<IDetector> CreateFactoryMethodForDetector();
	}

	public interface IDetectorEngine : IFriendlyNamedComponent, IConfigurable
	{
		/// <summary>
		/// Код детектора
		/// </summary>
		string TypeName { get; }

		/// <summary>
		/// Название для отображения
		/// </summary>
		string TypeDisplayName { get; }
		
		/// <summary>
		/// GNGP-3434
		/// Дестектор хоткеев может работать с большим числом детекторов, чем остальные типы
		/// </summary>
		uint MaxDetectorCount { get; }

		ITypedServiceProvider<IDetector> Detectors { get; }

		IDetectorHostUnit Unit { get; }

		CameraStreamEnum CameraStream { get; }

        /// <summary>
        /// Получение камеры которая выполняет данный детектор
        /// </summary>
        ICamera GetCamera();
	}

	#endregion
}
