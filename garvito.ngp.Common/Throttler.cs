using System;
using System.Threading;

namespace garvito.ngp.Common
{

	public class Throttler<T>
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="initial">Value to initialize with</param>
		/// <param name="minInterval">Minimum interval between acquires</param>
		/// <param name="acquire">Callback that acquires the value</param>
		public Throttler( T initial, TimeSpan minInterval, AcquireDelegate acquire )
		{
			_value = initial;
			_minInterval = minInterval;
			_acquire = acquire;
		}

		public delegate T AcquireDelegate();


		public void Invalidate()
		{
			lock( _lock )
			{
				if(!_isAcquiring)
					_lastAcquired = null;
			}
		}

		private T getValue( bool canThrow )
		{
			Monitor.Enter(_lock);
			if( _lastAcquired == null || ( timeoutReached() && !_isAcquiring ) )
			{
				try
				{
					acquire();
				}
				catch
				{
					if( canThrow )
					{
						Monitor.Exit(_lock);
						throw;
					}
				}
			}

			T val = _value;
			Monitor.Exit(_lock);
			return val;
		}

		private void acquire()
		{
			if( _isAcquiring )
			{
				while( _isAcquiring )
					Monitor.Wait( _lock );
				if(_exception != null)
					throw _exception;
				return;
			}
			else
				_isAcquiring = true;
			Monitor.Exit(_lock);

			try
			{
				T val = _acquire();
				Monitor.Enter(_lock);
				_value = val;
				_lastAcquired = DateTime.UtcNow;
				_isAcquiring = false;
				_exception = null;
				Monitor.PulseAll(_lock);
			}
			catch( Exception e )
			{
				Monitor.Enter(_lock);
				_isAcquiring = false;
				_exception = e;
				Monitor.PulseAll(_lock);
				throw;
			}
		}

		private bool timeoutReached()
		{
			if( _lastAcquired == null )
			{
				return true;
			}

			DateTime now = DateTime.UtcNow;
			TimeSpan delta = now - (DateTime)_lastAcquired;
			if( delta > _minInterval )
				return true;
			
			return false;
		}

		public T Value
		{
			get
			{
				return getValue( true );
			}
		}

		public T LastSuccessValue
		{
			get
			{
				return getValue( false );
			}
		}

		private readonly AcquireDelegate _acquire;

		/// <summary>
		/// Cached time of last acquire
		/// </summary>
		private DateTime? _lastAcquired = null;


		/// <summary>
		/// Minimum interval between acquires
		/// </summary>
		private readonly TimeSpan _minInterval;

		/// <summary>
		/// Cached value
		/// </summary>
		private T _value;

		/// <summary>
		/// Lock to protect the foreground thread and the acquire thread
		/// </summary>
		private object _lock = new object();

		/// <summary>
		/// True if Acquire is currently running
		/// </summary>
		private bool _isAcquiring;

		/// <summary>
		/// Exception from the background thread if any
		/// </summary>
		private Exception _exception;
	}
}
