using System;
using Drarerex.Ngp.BusinessLayer;

namespace garvito.ngp.BusinessLayer
{
	/// <summary>
	/// Абстрактное представление связи ГЗ и архива
	/// </summary>
	public interface IArchiveBinding : IDisposable
	{
		/// <summary>
		/// Состояние архива
		/// </summary>
		event EventHandler<ArchiveStateEventArgs> StateChanged;

		/// <summary>
		/// Обновление связи ГЗ и архива
		/// </summary>
		event EventHandler<EventArgs> BindingUpdated;

		/// <summary>
		/// Дискретность записи
		/// </summary>
		uint MaximumFramerate { get; set; }

		/// <summary>
		/// Состояние архива 
		/// </summary>
		ArchiveState CurrentState { get; }

		/// <summary>
		/// Принудительное включение записи
		/// </summary>
		bool PermanentWrite { get; set; }

		/// <summary>
		/// Скользящий буфер
		/// </summary>
		uint BufferingTime { get; set; }

		// API to control Live plugins
		IGrabberChannel GrabberChannel { get; }

		// изменить состояние архива
		void ForceWrite(bool isOn);

		/// <summary>
		/// Подключен сервер архива
		/// </summary>
		bool IsOnline { get; }
	}

}
