/*
 * Remote IDL interface whose single operation, ProvideExportAssistant, hands back an
 * MMExportAssistant object reference through which an export is driven.
 */
namespace garvito.ru.MMSS.ExportService {
  	using Ch.Elca.Iiop.Idl;
  	
  	using garvito.ru.MMSS.ExportService.MMExportAssistant_package;

	#pragma warning disable 1591

	[RepositoryIDAttribute("IDL:garvito.ru/MMSS/ExportService/MMExportAgent:1.0")]
	[InterfaceTypeAttribute(IdlTypeInterface.ConcreteInterface)]
	public interface MMExportAgent : Ch.Elca.Iiop.Idl.IIdlEntity {
		[FromIdlNameAttribute("ProvideExportAssistant")]
		garvito.ru.MMSS.ExportService.MMExportAssistant ProvideExportAssistant();
	}
}
