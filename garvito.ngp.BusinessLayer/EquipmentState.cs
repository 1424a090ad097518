using System;

namespace garvito.ngp.BusinessLayer
{
	/// <summary>
	/// Состояние оборудования
	/// Пока только для устройств IP-IN
	/// </summary>
	public enum EEquipmentState
	{
		// Состояние неизвестно
		Unknown,

		// IP-IN на связи
		Connected,

		// IP-IN потерян
		Disconnected,

		// Сигнал восстановлен
		SignalRestored,

		// Сигнал не поступает (потеря видео-сигнала)
		SignalLost,

		// Ошибка авторизации (не верный пароль)
		AuthorizationFailed,

		// Не удалось установить заданные параметры
		AcceptSettingsFailure,

		// Перезагружалось (соединение восстановлено)
		Rebooted,

		// Отказ сетевого уровня
		NetworkFailure,

		// Произошла внутренняя ошибка устройства
		IpintInternalFailure,
	}

	/// <summary>
	/// Аргументы события изменения состояния оборудования
	/// </summary>
	public class EquipmentStateChangeEventArgs : EventArgs
	{
		private EEquipmentState _state;

		public EEquipmentState State
		{
			get { return _state; }
		}

		public EquipmentStateChangeEventArgs(EEquipmentState state)
		{
			_state = state;
		}
	}
}
