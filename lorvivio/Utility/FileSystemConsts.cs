/*
 * Archive file extension without a dot, and the default archive file name.
 */
namespace lorvivio.Utility
{
	public class FileSystemConsts
	{
		public const string ARCHIVE_FILE_EXTENSION = "afs";

		public const string DEFAULT_ARCHIVE_FILE_NAME = "archive.afs";
	}
}
