using System;
using Ch.Elca.Iiop;
using Ch.Elca.Iiop.Idl;
using omg.org.CosNaming;
using omg.org.CORBA;
namespace garvito.ru.MMSS{
	[Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/EVolumeHealth:1.0")]	[Ch.Elca.Iiop.Idl.IdlEnum()]	[System.Serializable()]	public enum EVolumeHealth{VH_Corrupted, VH_Restored, VH_InMaintenance, VH_Unknown,
		// Names 044 EventTypes maps: a sound volume (restored), one in maintenance (obsolete), a corrupted one.
		EVH_GOOD = VH_Restored, EVH_OBSOLETE = VH_InMaintenance, EVH_CRITICAL = VH_Corrupted }
}
