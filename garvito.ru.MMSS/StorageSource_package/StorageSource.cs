/*
 * Defines the per-source contract and its Interval type, a pair of long begin and end times that
 * MakeBackup takes and the history queries return. A StorageSource also inherits StateControl and
 * exposes its name, a 16-byte ID, its access point, its prerecording and its frame rate. It also
 * hands out reader endpoints, answers history, calendar, size and relevance queries, and clears
 * intervals. Times are passed as strings in most operations but as long values in GetCalendar and
 * inside Interval, so callers must use the form each signature names.
 */
using System;
using Ch.Elca.Iiop;
using Ch.Elca.Iiop.Idl;
using omg.org.CosNaming;
using omg.org.CORBA;
namespace garvito.ru.MMSS.StorageSource_package{
 [System.Serializable()][System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
 [Ch.Elca.Iiop.Idl.IdlStruct()]
 [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
 [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/StorageSource/Interval:1.0")]
 public struct Interval : Ch.Elca.Iiop.Idl.IIdlEntity {
  /// <summary>
  /// beginTime marshals before endTime; nothing in the struct checks that the begin time comes
  /// before the end time.
  /// </summary>
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]public long beginTime;
  [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]public long endTime;
  public Interval(long beginTime, long endTime) {
  this.beginTime = beginTime;
  this.endTime = endTime;
  }
 }
}
namespace garvito.ru.MMSS{
 [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/StorageSource:1.0")]
 [Ch.Elca.Iiop.Idl.InterfaceType(Ch.Elca.Iiop.Idl.IdlTypeInterface.AbstractInterface)]public interface StorageSource : Ch.Elca.Iiop.Idl.IIdlEntity, garvito.ru.Notification.StateControl {
		[Ch.Elca.Iiop.Idl.FromIdlName("Name")]
		[return: Ch.Elca.Iiop.Idl.StringValue()]
		[return: Ch.Elca.Iiop.Idl.WideChar(false)]
		[Ch.Elca.Iiop.Idl.StringValue()]
		[Ch.Elca.Iiop.Idl.WideChar(false)]
		string Name {[Ch.Elca.Iiop.Idl.FromIdlName("_get_Name")][return: Ch.Elca.Iiop.Idl.StringValue()][return: Ch.Elca.Iiop.Idl.WideChar(false)]get;}
		/// <summary>
		/// IdlArray(0L, 16) makes this a fixed array of exactly 16 bytes on the wire rather than a
		/// sequence, so no length is sent.
		/// </summary>
		[Ch.Elca.Iiop.Idl.FromIdlName("ID")]
		[Ch.Elca.Iiop.Idl.IdlArray(0L, 16)]
		byte[] ID {[Ch.Elca.Iiop.Idl.FromIdlName("_get_ID")][return: Ch.Elca.Iiop.Idl.IdlArray(0L, 16)]get;}
		[Ch.Elca.Iiop.Idl.FromIdlName("AccessPoint")]
		[return: Ch.Elca.Iiop.Idl.StringValue()]
		[return: Ch.Elca.Iiop.Idl.WideChar(false)]
		[Ch.Elca.Iiop.Idl.StringValue()]
		[Ch.Elca.Iiop.Idl.WideChar(false)]
		string AccessPoint {[Ch.Elca.Iiop.Idl.FromIdlName("_get_AccessPoint")][return: Ch.Elca.Iiop.Idl.StringValue()][return: Ch.Elca.Iiop.Idl.WideChar(false)]get;}
		/// <summary>
		/// This is the only attribute in these contracts with a setter; assigning it calls
		/// _set_Prerecording on the remote object.
		/// </summary>
		[Ch.Elca.Iiop.Idl.FromIdlName("Prerecording")]
		int Prerecording {[Ch.Elca.Iiop.Idl.FromIdlName("_get_Prerecording")]get;[Ch.Elca.Iiop.Idl.FromIdlName("_set_Prerecording")]set;}
		[Ch.Elca.Iiop.Idl.FromIdlName("Fps")]
		float Fps {[Ch.Elca.Iiop.Idl.FromIdlName("_get_Fps")]get;}
		/// <summary>
		/// Fps is read-only, so a rate is passed in through SetFps, keyed by a narrow client string
		/// that DropFps also takes.
		/// </summary>
		[Ch.Elca.Iiop.Idl.FromIdlName("SetFps")]
		void SetFps([Ch.Elca.Iiop.Idl.StringValue()][Ch.Elca.Iiop.Idl.WideChar(false)]string client, float fps);
		[Ch.Elca.Iiop.Idl.FromIdlName("DropFps")]
		void DropFps([Ch.Elca.Iiop.Idl.StringValue()][Ch.Elca.Iiop.Idl.WideChar(false)]string client);
		[Ch.Elca.Iiop.Idl.FromIdlName("UpdateSettings")]
		void UpdateSettings(int ms, float fps);
		/// <summary>
		/// Returns a StorageEndpoint, the type that adds Seek, while GetBlockReaderEndpoint below
		/// returns a plain Endpoint; both take the begin time as a narrow string.
		/// </summary>
		[Ch.Elca.Iiop.Idl.FromIdlName("GetSourceReaderEndpoint")]
		garvito.ru.MMSS.StorageEndpoint GetSourceReaderEndpoint([Ch.Elca.Iiop.Idl.StringValue()][Ch.Elca.Iiop.Idl.WideChar(false)]string ptBeginTime, garvito.ru.MMSS.EStartPosition startPos, bool bIsRealtime, int mode, garvito.ru.MMSS.EEndpointReaderPriority priority);
		[Ch.Elca.Iiop.Idl.FromIdlName("GetBlockReaderEndpoint")]
		garvito.ru.MMSS.Endpoint GetBlockReaderEndpoint([Ch.Elca.Iiop.Idl.StringValue()][Ch.Elca.Iiop.Idl.WideChar(false)]string ptBeginTime);
		/// <summary>
		/// The intervals come back through an out parameter as an unbounded sequence; maxCount and
		/// minGap are ints here, while GetHistory2 takes minGap as a long.
		/// </summary>
		[Ch.Elca.Iiop.Idl.FromIdlName("GetHistory")]
		void GetHistory([Ch.Elca.Iiop.Idl.StringValue()][Ch.Elca.Iiop.Idl.WideChar(false)]string beginTime, [Ch.Elca.Iiop.Idl.StringValue()][Ch.Elca.Iiop.Idl.WideChar(false)]string endTime, int maxCount, int minGap, [Ch.Elca.Iiop.Idl.IdlSequence(0L)]out garvito.ru.MMSS.StorageSource_package.Interval[] intervals);
		// 044 MediaSourceImpl: the history by scan mode, with a limit and a minimal gap (ms), and the days
		// (ms since 1900-01-01) that hold records.
		[Ch.Elca.Iiop.Idl.FromIdlName("GetHistory2")]
		garvito.ru.MMSS.StorageSource_package.HistoryResult GetHistory2(garvito.ru.MMSS.StorageSource_package.HistoryScanMode mode, [Ch.Elca.Iiop.Idl.StringValue()][Ch.Elca.Iiop.Idl.WideChar(false)]string beginTime, [Ch.Elca.Iiop.Idl.StringValue()][Ch.Elca.Iiop.Idl.WideChar(false)]string endTime, int maxCount, long minGap, [Ch.Elca.Iiop.Idl.IdlSequence(0L)]out garvito.ru.MMSS.StorageSource_package.Interval[] intervals);
		/// <summary>
		/// Unlike the string-based queries, this one takes begin and end as long values and fills
		/// days with long values.
		/// </summary>
		[Ch.Elca.Iiop.Idl.FromIdlName("GetCalendar")]
		void GetCalendar(long beginTime, long endTime, [Ch.Elca.Iiop.Idl.IdlSequence(0L)]out long[] days);
		[Ch.Elca.Iiop.Idl.FromIdlName("GetSize")]
		void GetSize([Ch.Elca.Iiop.Idl.StringValue()][Ch.Elca.Iiop.Idl.WideChar(false)]string beginTime, [Ch.Elca.Iiop.Idl.StringValue()][Ch.Elca.Iiop.Idl.WideChar(false)]string endTime, out long size, out long duration);
		/// <summary>
		/// The bool result and the out range come back together in the reply; relevanceThreshold is
		/// the Days wrapper around an int.
		/// </summary>
		[Ch.Elca.Iiop.Idl.FromIdlName("GetRelevantHistoryRange")]
		bool GetRelevantHistoryRange(garvito.ru.MMSS.Days relevanceThreshold, out garvito.ru.MMSS.StorageSource_package.Interval range);
		[Ch.Elca.Iiop.Idl.FromIdlName("GetLocationInfo")]
		garvito.ru.MMSS.StorageLocation GetLocationInfo();
		[Ch.Elca.Iiop.Idl.FromIdlName("ClearInterval")]
		void ClearInterval([Ch.Elca.Iiop.Idl.StringValue()][Ch.Elca.Iiop.Idl.WideChar(false)]string beginTime, [Ch.Elca.Iiop.Idl.StringValue()][Ch.Elca.Iiop.Idl.WideChar(false)]string endTime);
		[Ch.Elca.Iiop.Idl.FromIdlName("GetRewriteBoundary")]
		long GetRewriteBoundary();
 }
}
