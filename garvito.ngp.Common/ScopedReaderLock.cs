/*
 * Provides IDisposable wrappers around a ReaderWriterLock for use in using blocks. They take a
 * reader lock, take a writer lock, or upgrade a held reader lock to a writer lock. Each takes its
 * lock in the constructor with a five-minute timeout and releases or downgrades it in Dispose. If
 * the wait times out, ReaderWriterLock throws ApplicationException from the constructor, so there
 * is no object to dispose and nothing to release.
 */
using System;
using System.Threading;
using garvito.ngp.Common.Logging;

namespace garvito.ngp.Common
{
	public class ScopedReaderLock : IDisposable
	{
		const int _READER_LOCK_TIMEOUT =     5*60*1000; // 5 min
		ReaderWriterLock _syncObject;

		public ScopedReaderLock(ReaderWriterLock sync)
		{
			_syncObject = sync;
			// A thread that holds the writer lock is refused outright instead of being given a
			// reader lock.
			if (_syncObject.IsWriterLockHeld)
			{
				throw new ApplicationException("Wrong sync logic") ;
			}
			_syncObject.AcquireReaderLock( _READER_LOCK_TIMEOUT );
		}

		public void Dispose()
		{
			_syncObject.ReleaseReaderLock();
		}
	}

	public class ScopedWritableLock : IDisposable
	{
		const int _WRITER_LOCK_TIMEOUT =     5*60*1000; // 5 min
		ReaderWriterLock _syncObject;

		public ScopedWritableLock(ReaderWriterLock sync)
		{
			_syncObject = sync;
			_syncObject.AcquireWriterLock( _WRITER_LOCK_TIMEOUT );
		}

		public void Dispose()
		{
			_syncObject.ReleaseWriterLock();
		}
	}

	public class ScopedUpgradeToWratable : IDisposable
	{
		const int _WRITER_LOCK_TIMEOUT =     5*60*1000; // 5 min
		ReaderWriterLock _syncObject;
		LockCookie	_lockCookie;

		public ScopedUpgradeToWratable(ReaderWriterLock sync)
		{
			_syncObject = sync;
			// The caller must already hold a reader lock. The upgrade can briefly release it, so
			// another writer may run first; the cookie lets Dispose restore the reader lock.
			_lockCookie = _syncObject.UpgradeToWriterLock( _WRITER_LOCK_TIMEOUT );
		}

		public void Dispose()
		{
			_syncObject.DowngradeFromWriterLock( ref _lockCookie );
		}
	}
}
