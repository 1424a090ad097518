/*
 * Event data for a file error, holding time, archive and volume as plain strings set once at
 * construction, with no parsing or validation.
 */
using System;

namespace garvito.ngp.BusinessLayer
{
	public class FileErrorArgs : EventArgs
	{
		private string _time;
		private string _archive;
		private string _volume;

		public FileErrorArgs(string time, string archive, string volume)
		{
			_time = time;
			_archive = archive;
			_volume = volume;
		}

		public string Time { get { return _time; } }
		public string Archive { get { return _archive; } }
		public string Volume { get { return _volume; } }
	}
}
