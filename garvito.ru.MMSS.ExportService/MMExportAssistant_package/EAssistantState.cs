namespace garvito.ru.MMSS.ExportService.MMExportAssistant_package {

  	using System;
  	
  	using Ch.Elca.Iiop.Idl;
  	
	#pragma warning disable 1591
	
	
	[IdlEnumAttribute()]
	[Serializable]
	[RepositoryIDAttribute("IDL:garvito.ru/MMSS/ExportService/MMExportAssistant/EAssistantState:1.0")]
	public enum EAssistantState : System.Int32 {
		AS_FRESH = 0, 
		AS_RUNNING = 1, 
		AS_YIELDED = 2, 
		AS_DISPOSED = 3, 
		// Names 044 MMExportAssistantController uses: the assistant works, it completed, it broke off
		// (disposed).
		WORKING = AS_RUNNING,
		COMPLETED = AS_YIELDED,
		BREAKED = AS_DISPOSED,
	}
}
