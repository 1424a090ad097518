using System.IO;

namespace garvito.ngp.BusinessLayer
{
	#region File System

	/// <summary>
	/// Файл.
	/// </summary>
	public interface IFile
	{
		/// <summary>
		/// Путь к файлу.
		/// </summary>
		string Path { get; }

		/// <summary>
		/// Открыть файл согласно флагам доступа.
		/// </summary>
		/// <param name="flags">Флаги доступа.</param>
		/// <returns>Поток файла.</returns>
		Stream Open(FSPermissions flags);
	}

	#endregion

	#region Archives

	public enum EQueryArhiveResult
	{
		Full,
		Partial,
		TryLater,
		AaaStorageCorbaExceptionRaised,
		NoDataDisplayed,
		NotFullResultDueToTimeout
	}

	public enum EArchiveScanMode
	{
		Exact,
		Approximate,
		Events,
		Ticks
	}

	#endregion
}
