/*
 * Declares the remote iterator returned by ExecuteQuery, adding one heat map call to a base
 * iterator interface.
 */
using System.Runtime.CompilerServices;
using Ch.Elca.Iiop.Idl;
using omg.org.CORBA;
using omg.org.CosNaming;
using garvito.ru.heatMap;
using garvito.ru.vmda;

#pragma warning disable 1591

namespace garvito.ru.heatMap {
#region Interface HeatMapQueryResultsIterator
	[InterfaceTypeAttribute(IdlTypeInterface.ConcreteInterface)]
	[RepositoryIDAttribute("IDL:garvito.ru/heatMap/HeatMapQueryResultsIterator:1.0")]
	public interface HeatMapQueryResultsIterator : QueryResultsIterator, IIdlEntity {

		/// <summary>
		/// Returns the map as an unbounded sequence through an out parameter, with success as the
		/// bool result.
		/// </summary>
		[FromIdlNameAttribute("GetHeatMap")]
		bool GetHeatMap([IdlSequenceAttribute(0L)] out MaskCell[] map);
#endregion
	} //HeatMapQueryResultsIterator
}
