using System;
using garvito.ngp.BusinessLayer.Archive;

namespace garvito.ngp.BusinessLayer.RuleAction
{
	/// <summary>
	/// Параметры опубликованного правила - поднять тревогу
	/// </summary>
	public struct RaiseAlert
	{
		public enum ERaiseMode
		{
			IfNoActiveAlert,
			Always
		}

		/// <summary>
		/// Зона поднявшая тревогу
		/// </summary>
		public IZone Zone;

		/// <summary>
		/// Архив тревоги (запускается при наличии сигнала тревоги, в бездействие при его окончании)
		/// </summary>
		public IArchive Archive;

		/// <summary>
		/// Время начала архива
		/// </summary>
		public TimeSpan Offset;

		/// <summary>
		/// Режим - все или один тревоги
		/// </summary>
		public ERaiseMode Mode;
	}
}
