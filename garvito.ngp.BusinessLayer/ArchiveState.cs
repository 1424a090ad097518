using System;

namespace garvito.ngp.BusinessLayer
{
#if false // an older ArchiveStateEventArgs; the build uses the one in KernelBOArchiveIntf.cs (garvito.ngp.BusinessLayer.Archive)
	[Serializable]
	public class ArchiveStateEventArgs : EventArgs
	{
		public ArchiveState state;

		public ArchiveStateEventArgs(ArchiveState state)
		{
			this.state = state;
		}
	}
#endif

	/// <summary>
	/// Состояние архива
	/// </summary>
	public enum ArchiveState
	{
		/// <summary>
		/// Архив онлайн, вовсю ведется запись
		/// </summary>
		write,

		/// <summary>
		/// Архив онлайн, ожидаем нужный момент для начала записи
		/// </summary>
		wait,

		/// <summary>
		/// Архив офлайн
		/// </summary>
		offline,
		Unknown,
		None,
		Ok,
		Online,
		OffLine,
		Recording,
		Stopped,
		Halted,
		Write,
		Offline
	}
}
