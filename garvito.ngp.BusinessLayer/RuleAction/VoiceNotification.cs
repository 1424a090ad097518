using System;

namespace garvito.ngp.BusinessLayer.RuleAction
{
	/// <summary>
	/// Параметры опубликованного правила - войсовое оповещение
	/// </summary>
	public struct VoiceNotification
	{
		/// <summary>
		/// Конфигурация оповещателя
		/// </summary>
		public INotifier Notifier;

		/// <summary>
		/// Продолжительность
		/// </summary>
		public TimeSpan Duration;
	}
}
