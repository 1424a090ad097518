/*
 * String constants used as keys for platform information, each equal to its field's name; for
 * example OsRelease holds "OsRelease". They are static readonly rather than const, so other
 * assemblies read the values at run time instead of compiling in copies.
 */
using System;

namespace garvito.ngp.BusinessLayer
{
	public class PlatformInfoKeys
	{
		public static readonly String OsSysName = "OsSysName";
		public static readonly String OsRelease = "OsRelease";
		public static readonly String OsVersion = "OsVersion";
		public static readonly String OsMachine = "OsMachine";
		public static readonly String ComputerName = "ComputerName";
		public static readonly String NgpVersion = "NgpVersion";
		public static readonly String LocalSystemIntegrityState = "LocalSystemIntegrityState";
		public static readonly String HostSystemIntegrityState = "HostSystemIntegrityState";
		public static readonly String LocalSystemIntegrityInfo = "LocalSystemIntegrityInfo";
		public static readonly String HostSystemIntegrityInfo = "HostSystemIntegrityInfo";
	}
}
