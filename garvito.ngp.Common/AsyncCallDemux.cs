using System;
using System.Threading;

namespace garvito.ngp.Common
{
	/// <summary>
	///		This class allows an object to be returned from a method that performs
	///		the action on an async thread.  This class ensures that any call to Result
	///		return the same instance.  When one call to it initiates an async call,
	///		all other calls to Result using the same instance will return the pre-asynced
	///		value until the async thread gets its native data updated.
	/// </summary>
	/// <typeparam name="T">Type of object returned by Result</typeparam>
	public class AsyncCallDemux<T>
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="init">Value to return before the first update</param>
		/// <param name="updateDelegate">Callback to use for Async update</param>
		public AsyncCallDemux( T init, PerformUpdateDelegate updateDelegate )
		{
			_result = init;
			_state = State.Ready;
			_updateDelegate = updateDelegate;
		}

		/// <summary>
		/// Delegate to perform actual update
		/// </summary>
		/// <returns>Value to return in the value</returns>
		public delegate T PerformUpdateDelegate();


		/// <summary>
		/// Run the AsyncPerformUpdate delegate.  If it is already running, do not add
		/// it to the threadpool
		/// </summary>
		private void RunUpdate()
		{
			lock( _lock )
			{
				if( _state == State.Updating )
				{
					// Already running, just return
					return;
				}

				_state = State.Updating;
				
				ThreadPool.QueueUserWorkItem( AsyncPerformUpdate );
			}
		}

		/// <summary>
		/// Call the _updateDelegate delegate and put the returned value in _result
		/// </summary>
		/// <param name="o">Unused work item state</param>
		private void AsyncPerformUpdate( object o )
		{
			try
			{
				T result = _updateDelegate();
				lock( _lock )
				{
					_result = result;
					_state = State.Ready;
				}
			}
			catch
			{
				lock( _lock )
				{
					_state = State.Ready;
				}
			}
		}

		/// <summary>
		/// Returns the last value and issues an update
		/// </summary>
		public T Result
		{
			get
			{
				RunUpdate();
				T tmpResult;
				lock( _lock )
				{
					tmpResult = _result;
				}
				return tmpResult;
			}
		}

		private T _result;
		private State _state;
		private PerformUpdateDelegate _updateDelegate;
		private object _lock = new object();

		enum State
		{
			Ready,
			Updating,
		}
	}

}
