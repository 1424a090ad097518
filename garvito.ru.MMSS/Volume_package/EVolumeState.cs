using System;

namespace garvito.ru.MMSS.Volume_package
{
	#region enum EVolumeState
	/// <summary>
	/// Enumeration mapped to IDL enumeration garvito.ru.MMSS.Volume.EVolumeState
	/// </summary>
	[System.Serializable(), Ch.Elca.Iiop.Idl.IdlEnumAttribute(), Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/Volume/EVolumeState:1.0")]
	public enum EVolumeState {
		
		EVolOpening,
		
		EVolFormatting,
		
		EVolUnmounted,
		
		EVolMounted,
		
		EVolError,
		
		EVolFileError,
		
		EVolInMaintenance,

		// The names 044's ArchiveImpl reads, by nearest meaning (a volume kept in maintenance records permanently)
		INITIALIZATION = EVolOpening, FORMATTING = EVolFormatting, INACTIVE = EVolUnmounted, CYCLIC = EVolMounted,
		UNKNOWN = EVolError, FORMATTING_INTERRUPTED = EVolFileError, PERMANENT = EVolInMaintenance
	}
	#endregion
}
