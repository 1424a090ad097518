/*
 * Pairs a program name with a version string and joins them with a separator the caller picks.
 */
using System;

namespace DRAREREX.LanriNix.Support
{
	/// <summary>
	/// Информация о программе
	/// </summary>
	class ProgramInfo
	{
		public string Name; // Название
		public string Version; // Версия
		
		public ProgramInfo(string name, string version)
		{
		    Name = name; Version = version;
		}

		/// <summary>
		/// Puts the delimiter between name and version, so ("X", "1.2", " ") gives "X 1.2".
		/// </summary>
		public string ToFormatedString(string delimeter)
		{
			return string.Format("{0}{2}{1}", Name, Version, delimeter);
		}
	}
}
