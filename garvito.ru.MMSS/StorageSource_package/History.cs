/*
 * The enums of StorageSource.GetHistory2, which no file declared: 044 MediaSourceImpl asks for the history
 * of events or of ticks and reads back whether the answer is whole.
 */
using System;
using Ch.Elca.Iiop.Idl;

namespace garvito.ru.MMSS.StorageSource_package {
 [Serializable, IdlEnum, RepositoryID("IDL:garvito.ru/MMSS/StorageSource/HistoryScanMode:1.0")]
 public enum HistoryScanMode { Events, Ticks }

 [Serializable, IdlEnum, RepositoryID("IDL:garvito.ru/MMSS/StorageSource/HistoryResult:1.0")]
 public enum HistoryResult { AaaStorageCorbaExceptionRaised, NoDataDisplayed, NotFullResultDueToTimeout }
}
