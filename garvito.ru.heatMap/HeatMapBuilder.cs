/*
 * Declares the CORBA interface of a remote heat map service as mapped by IIOP.NET, so clients call
 * it through an object reference. Four methods return success as a bool and hand back a heat map
 * of MaskCell values through an out parameter. Two of them also return image bytes, and two take a
 * filter query string. ExecuteQuery returns an iterator reference instead of data. All string
 * parameters travel as narrow (non-wide) IDL strings.
 */
using System.Runtime.CompilerServices;
using Ch.Elca.Iiop.Idl;
using omg.org.CORBA;
using omg.org.CosNaming;
using garvito.ru.heatMap;
using garvito.ru.vmda;

#pragma warning disable 1591

namespace garvito.ru.heatMap {
#region Interface HeatMapBuilder
	/// <summary>
	/// The repository ID links this interface to its IDL definition, and client and server must use
	/// the same ID to marshal calls.
	/// </summary>
	[RepositoryIDAttribute("IDL:garvito.ru/heatMap/HeatMapBuilder:1.0")]
	[InterfaceTypeAttribute(IdlTypeInterface.ConcreteInterface)]
	public interface HeatMapBuilder : IIdlEntity {

		/// <summary>
		/// The map comes back as an unbounded IDL sequence, so its length is not fixed by the
		/// interface.
		/// </summary>
		[FromIdlNameAttribute("BuildHeatmap")]
		bool BuildHeatmap([StringValueAttribute(), WideCharAttribute(false)] string sCameraID, [WideCharAttribute(false), StringValueAttribute()] string dtPosixStartTime, [WideCharAttribute(false), StringValueAttribute()] string dtPosixEndTime, MaskSize_t maskSize, [IdlSequenceAttribute(0L)] out MaskCell[] map);
		/// <summary>
		/// Takes a second MaskSize_t for the image, separate from the mask size, and returns the
		/// image as an unbounded octet sequence along with the map.
		/// </summary>
		[FromIdlNameAttribute("BuildHeatmapImage")]
		bool BuildHeatmapImage([WideCharAttribute(false), StringValueAttribute()] string sCameraID, [WideCharAttribute(false), StringValueAttribute()] string dtPosixStartTime, [WideCharAttribute(false), StringValueAttribute()] string dtPosixEndTime, MaskSize_t maskSize, MaskSize_t imageSize, [IdlSequenceAttribute(0L)] out MaskCell[] map, [IdlSequenceAttribute(0L)] out byte[] image);
		/// <summary>
		/// Same as BuildHeatmap, plus a filter query string that is passed through as is.
		/// </summary>
		[FromIdlNameAttribute("BuildFilteredHeatmap")]
		bool BuildFilteredHeatmap([WideCharAttribute(false), StringValueAttribute()] string sCameraID, [WideCharAttribute(false), StringValueAttribute()] string dtPosixStartTime, [StringValueAttribute(), WideCharAttribute(false)] string dtPosixEndTime, MaskSize_t maskSize, [StringValueAttribute(), WideCharAttribute(false)] string sQuery, [IdlSequenceAttribute(0L)] out MaskCell[] map);
		[FromIdlNameAttribute("BuildFilteredHeatmapImage")]
		bool BuildFilteredHeatmapImage([WideCharAttribute(false), StringValueAttribute()] string sCameraID, [WideCharAttribute(false), StringValueAttribute()] string dtPosixStartTime, [WideCharAttribute(false), StringValueAttribute()] string dtPosixEndTime, MaskSize_t maskSize, MaskSize_t imageSize, [StringValueAttribute(), WideCharAttribute(false)] string sQuery, [IdlSequenceAttribute(0L)] out MaskCell[] map, [IdlSequenceAttribute(0L)] out byte[] image);
		/// <summary>
		/// Only this method declares IDL user exceptions; the Build methods report failure only
		/// through their bool result or system exceptions.
		/// </summary>
		[ThrowsIdlExceptionAttribute(typeof(InvalidTime))]
		[FromIdlNameAttribute("ExecuteQuery")]
		[ThrowsIdlExceptionAttribute(typeof(InvalidQuery))]
		[ThrowsIdlExceptionAttribute(typeof(InvalidName))]
		[ThrowsIdlExceptionAttribute(typeof(DataBaseError))]
		HeatMapQueryResultsIterator ExecuteQuery([StringValueAttribute(), WideCharAttribute(false)] string sCameraID, [WideCharAttribute(false), StringValueAttribute()] string dtPosixStartTime, [WideCharAttribute(false), StringValueAttribute()] string dtPosixEndTime, [WideCharAttribute(false), StringValueAttribute()] string sQuery);
#endregion
	} //HeatMapBuilder
}
