/*
 * Remote IDL interface for one export job. A client passes an ExportDescriptor to StartExport, can
 * poll State, can stop the job with BreakExport, reads an ExportDescriptor back from GetResult,
 * and can call Free. StartExport, BreakExport and GetResult may raise XWrongOperation. State, Free
 * and LastFrameTimestamp declare no user exception. Each FromIdlName attribute pins the IDL
 * operation name, so a C# member can be renamed only if its attribute is kept.
 */
namespace garvito.ru.MMSS.ExportService {

  	using System;
  	
  	using Ch.Elca.Iiop.Idl;
  	
  	using garvito.ru.MMSS.ExportService.MMExportAssistant_package;

	#pragma warning disable 1591

	[RepositoryIDAttribute("IDL:garvito.ru/MMSS/ExportService/MMExportAssistant:1.0")]
	[InterfaceTypeAttribute(IdlTypeInterface.ConcreteInterface)]
	public interface MMExportAssistant : Ch.Elca.Iiop.Idl.IIdlEntity {
		[ThrowsIdlExceptionAttribute(typeof(garvito.ru.MMSS.ExportService.MMExportAssistant_package.XWrongOperation))]
		[FromIdlNameAttribute("StartExport")]
		void StartExport(garvito.ru.MMSS.ExportService.ExportDescriptor origins);
		
		[ThrowsIdlExceptionAttribute(typeof(garvito.ru.MMSS.ExportService.MMExportAssistant_package.XWrongOperation))]
		[FromIdlNameAttribute("BreakExport")]
		void BreakExport();
		
		[FromIdlNameAttribute("State")]
		garvito.ru.MMSS.ExportService.MMExportAssistant_package.EAssistantState State();
		
		[FromIdlNameAttribute("GetResult")]
		[ThrowsIdlExceptionAttribute(typeof(garvito.ru.MMSS.ExportService.MMExportAssistant_package.XWrongOperation))]
		garvito.ru.MMSS.ExportService.ExportDescriptor GetResult();
		
		[FromIdlNameAttribute("Free")]
		void Free();
		
		/// <summary>
		/// Read-only IDL attribute, mapped to the _get_LastFrameTimestamp operation and sent as a
		/// narrow string.
		/// </summary>
		[WideCharAttribute(false)]
		[FromIdlNameAttribute("LastFrameTimestamp")]
		[StringValueAttribute()]
		String LastFrameTimestamp {
			[return: WideCharAttribute(false)]
			[return: StringValueAttribute()]
			[FromIdlNameAttribute("_get_LastFrameTimestamp")]
			get;
		}

	}
}
