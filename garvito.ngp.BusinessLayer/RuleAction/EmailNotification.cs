using System.Collections.Generic;

namespace garvito.ngp.BusinessLayer.RuleAction
{
	/// <summary>
	/// Параметры опубликованного правила - отправить Email
	/// </summary>
	public struct EmailNotification
	{
		/// <summary>
		/// Конфигурация Email уведомителя
		/// </summary>
		public INotifier Notifier;

		/// <summary>
		/// Тема письма
		/// </summary>
		public string Subject;

		/// <summary>
		/// Текст письма
		/// </summary>
		public string Text;

		/// <summary>
		/// Список получателей
		/// </summary>
		public IEnumerable<string> Recipients;
	}
}
