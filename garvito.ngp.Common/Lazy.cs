/*
 * Computes a value once, on demand, by calling a delegate, and coordinates threads with Monitor
 * calls on _lock. Value loops over acquire() until the state is Acquired or Failed. Only the
 * thread that finds the state Uninitialized or NeedsReinitialize runs the delegate, while other
 * threads wait until it pulses. A null result or an exception leaves the state Failed, and every
 * later read throws LazyNullException wrapping the cause until Reset moves the state back, after
 * which the next read runs the delegate again.
 */
using System;
using garvito.ngp.Common.Logging;

namespace garvito.ngp.Common
{
	public class Lazy<T>
	{
		public delegate T AcquireDelegate();

		readonly AcquireDelegate _ad;

		protected T _t;

		object _lock = new object();

		Exception _e;
		protected State _state;

		public event EventHandler Acquired;

		public Lazy(AcquireDelegate d)
		{
			_state	= State.Uninitialized;
			_ad	= d;
		}

		protected virtual void assignAcquired(T t) { _t = t; }
		void acquire()
		{
			var fireAcquired = false;
			System.Threading.Monitor.Enter(_lock);

			while (State.Acquiring == _state )
				System.Threading.Monitor.Wait(_lock);

			if (State.Uninitialized == _state || State.NeedsReinitialize == _state)
			{
				fireAcquired = true;

				_state = State.Acquiring;
				// The lock is released while the delegate runs, so IsAcquired and Reset are not
				// blocked by a slow delegate, and other acquire callers sleep in Monitor.Wait
				// until the PulseAll below.
				System.Threading.Monitor.Exit( _lock );

				try
				{
					var t = _ad();

					if (null == t)
						throw new LazyNullException();

					System.Threading.Monitor.Enter(_lock);

					_state = State.Acquired;

					assignAcquired(t);
					
					Log.Debug("Lazy acquired");
				}
				catch (Exception exception)
				{
					// Both the success and failure paths re-enter the lock, so PulseAll and the
					// Exit after it always run while it is held.
					System.Threading.Monitor.Enter(_lock);
						
					_state = State.Failed;
					_e = exception;
					fireAcquired = false;
				}
				System.Threading.Monitor.PulseAll( _lock );
			}

			System.Threading.Monitor.Exit( _lock );

			// Raised after the lock is released, and only on the thread whose delegate call
			// succeeded.
			if (fireAcquired)
				onAcquired();
		}

		public T Value
		{
			get
			{
				for (;;)
				{
					acquire();
					lock (_lock)
					{
						if (State.Failed == _state)
							throw new LazyNullException( _e );
						if (State.Acquired == _state)
							return _t;
						// A Reset or another thread's acquisition can land between acquire() and
						// this check, so the loop simply runs acquire() again.
						if (State.Uninitialized == _state || State.Acquiring == _state || State.NeedsReinitialize == _state)
							continue;
						throw new Exception( "logic error" );
					}
				}
			}
		}

		public bool IsAcquired
		{
			get
			{
				lock (_lock)
					return State.Acquired == _state;
			}
		}

		/// <summary>
		/// Called from Reset while _lock is held; like assignAcquired, it is virtual so a derived
		/// class can pick another state.
		/// </summary>
		protected virtual void setResetState(){ _state = State.Uninitialized; }

		public void Reset()
		{
			lock (_lock)
				setResetState();
		}

		void onAcquired()
		{
			var handler = Acquired;
			if (null != handler)
				handler(this, EventArgs.Empty);
		}

		/// <summary>
		/// The value still passes through the delegate on the first read, so a null t ends in the
		/// Failed state.
		/// </summary>
		public static Lazy<T> Return(T t)
		{
			return new Lazy<T>( () => { return t; } );
		}

		protected enum State
		{
			Uninitialized,
			Acquiring,
			Acquired,
			Failed,
			NeedsReinitialize
		}
	}
}
