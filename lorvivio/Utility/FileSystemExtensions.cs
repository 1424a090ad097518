/*
 * Looks up a file in a remote folder, returning null when the lookup throws or finds nothing.
 */
using garvito.ngp.BusinessLayer;

namespace lorvivio.Utility
{
	public static class FileSystemExtensions
	{
		public static RemoteFile GetFileByName(this RemoteFolder folder, string fileName)
		{
			try
			{
				var file = folder.GetFile(fileName);
				if(file != null)
					return file;
			}
			catch { }

			return null;
		}
	}
}
