/*
 * Holds one file's path, version, size and creation time. The public read-write properties are
 * what XmlSerializer writes and reads, and comparison covers all four fields.
 */
using System;

namespace DRAREREX.LanriNix.Support.FileInformationChecker
{
	public class FileInformation : IComparable<FileInformation>
	{
		private const string FILE_PROPERTIES_FORMAT = "CreationTimeUtc={0}; Version='{1}'; Size={2}";

		private string _fullPath;
		private string _version;
		private long _size;
		private DateTime _creationTimeUtc;

		internal FileInformation()
		{

		}

		public FileInformation(string fullPath, string version, long size, DateTime creationTimeUtc)
		{
			_fullPath = fullPath;
			_version = version;
			_size = size;
			_creationTimeUtc = creationTimeUtc;
		}

		public string FullPath
		{
			get { return _fullPath; }
			set { _fullPath = value; }
		}

		public string Version
		{
			get { return _version; }
			set { _version = value; }
		}

		public long Size
		{
			get { return _size; }
			set { _size = value; }
		}

		public DateTime CreationTimeUtc
		{
			get { return _creationTimeUtc; }
			set { _creationTimeUtc = value; }
		}

		/// <summary>
		/// For example, version 1.0 and size 10 give CreationTimeUtc=&lt;time&gt;; Version='1.0';
		/// Size=10, with the time in the current culture's format.
		/// </summary>
		public string GetFormattedProperties()
		{
			return string.Format(FILE_PROPERTIES_FORMAT, CreationTimeUtc, Version, Size);
		}

		public bool Equals(FileInformation other)
		{
			return CompareTo(other) == 0;
		}

		/// <summary>
		/// Orders by path, then version, then size, then creation time, returning the first nonzero
		/// result. Strings compare with culture rules. A null other sorts before this one, and this
		/// FullPath and Version must not be null.
		/// </summary>
		public int CompareTo(FileInformation other)
		{
			if (other == null)
			{
				return 1;
			}

			int ret = FullPath.CompareTo(other.FullPath);
			if (ret != 0)
			{
				return ret;
			}

			ret = Version.CompareTo(other.Version);
			if (ret != 0)
			{
				return ret;
			}

			ret = Size.CompareTo(other.Size);
			if (ret != 0)
			{
				return ret;
			}

			ret = CreationTimeUtc.CompareTo(other.CreationTimeUtc);
			if (ret != 0)
			{
				return ret;
			}

			return 0;
		}
	}
}
