using System;

namespace garvito.ngp.BusinessLayer.RuleAction
{
	/// <summary>
	/// Параметры опубликованного правила - управление реле
	/// </summary>
	public struct SwitchRelay
	{
		/// <summary>
		/// Реле, которым управляем
		/// </summary>
		public IRelay Relay;

		/// <summary>
		/// Длительность замыкания/размыкания контактов реле
		/// </summary>
		public TimeSpan Duration;
	}
}
