using System.ComponentModel;
using System;
using System.Collections.Generic;

namespace garvito.ngp.BusinessLayer
{
	/// <summary>
	/// Структура состояния процесса катирования
	/// </summary>
	public enum SearchProgressState
	{
		/// <summary>
		/// Неопределенное состояние
		/// </summary>
		Unknown,
		/// <summary>
		/// Каталогизация не запускалась
		/// </summary>
		NeverStarted,
		/// <summary>
		/// Идет катталогизация
		/// </summary>
		Running,
		/// <summary>
		/// Каталогизация завершена
		/// </summary>
		Completed,
		/// <summary>
		/// Каталогизация остановлена до завершения
		/// </summary>
		Interrupted
	}

	/// <summary>
	/// Структура прогресса катталогизации
	/// </summary>
	public struct SearchProgress
	{
		/// <summary>
		/// Состояние катталогизации
		/// </summary>
		public SearchProgressState Progress;
		public long ProgressPromille;
		public long WhenCompleted;
		public long WhenInterrupted;
	}

	/// <summary>
	/// Интерфейс для работы с автообнаружением
	/// </summary>
	/// <typeparam name="T">Тип создаваемого объекта. Должен имплементировать IComponent</typeparam>
	public interface IDiscoveryProvider<T> where T: IComponent
	{
		/// <summary>
		/// События возникающее при изменении набора фабричных методов
		/// </summary>
		event EventHandler FactoryMethodsChanged;
		/// <summary>
		/// События возникающее при окончании принудительного сканирования
		/// </summary>
		event EventHandler ForceSearchFinished;

		/// <summary>
		/// Возвращает результат сканирования
		/// </summary>
		IEnumerable<IConfigurableFactoryMethod<T>> FactoryMethods { get; }

		/// <summary>
		/// запуск сканирования
		/// </summary>
		void StartForceSearch();

		/// <summary>
		/// Возвращает текущий статус сканирования
		/// </summary>
		SearchProgress SearchProgress { get; }

		/// <summary>
		/// Устанавливает таймаут в секундах
		/// отвечает за время сканирования после окончания последнего найденого объекта и момента непостредственной остановки
		/// </summary>
		int Timeout { get; set; }
	}
}
