/*
 * A log4net rolling file appender whose File setting is taken relative to
 * Locations.SupportLogsFolder. A configured support.log becomes <SupportLogsFolder>\support.log,
 * while Path.Combine keeps a rooted value unchanged.
 */
using System.IO;
using DRAREREX.LanriNix.Support.Const;
using log4net.Appender;

namespace DRAREREX.LanriNix.Support.LogAppender
{
	public class SupportToolAppender : RollingFileAppender
	{
		public override string File
		{
			get { return base.File; }
			set { base.File = Path.Combine(Locations.SupportLogsFolder, value); }
		}
	}
}
