using System;

namespace garvito.ngp.BusinessLayer.RuleAction
{
	/// <summary>
	/// Параметры опубликованного правила - отправить SMS
	/// </summary>
	public struct SmsNotification
	{
		/// <summary>
		/// Конфигурация SMS уведомителя
		/// </summary>
		public INotifier Notifier;

		/// <summary>
		/// Текст sms сообщения
		/// </summary>
		public String Text;

		/// <summary>
		/// Телефонный номер получателя
		/// </summary>
		public String Recipient;
	}
}
