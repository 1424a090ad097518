using System;
using garvito.ngp.BusinessLayer.Archive;

namespace garvito.ngp.BusinessLayer.RuleAction
{
	/// <summary>
	/// Параметры опубликованного правила - начать запись
	/// </summary>
	public struct WriteArchive
	{
		/// <summary>
		/// Камера, отвечающая за запись
		/// </summary>
		public ICamera Camera;

		/// <summary>
		/// Архив записи
		/// </summary>
		public IArchive Archive;

		/// <summary>
		/// Длительность записи
		/// </summary>
		public TimeSpan PostRecord;
	}
}
