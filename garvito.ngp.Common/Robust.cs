/*
 * Caches an object obtained from the acquire delegate and runs calls against it. On a CORBA
 * TRANSIENT or OBJECT_NOT_EXIST, the cache is dropped and the call retried once. AcquirableObject
 * returns the cached instance or acquires one under _lockThis, logging failures and returning
 * null. Every ExecuteMethod overload funnels into InnerExecuteMethodSafe, which returns an
 * exception instead of throwing, then calls either the success or the failure delegate. The async
 * overloads do the same on a thread-pool thread, and one of them marshals both completions to a
 * Windows Forms control through Invoke.
 */
using System;
using garvito.ngp.Common.Logging;
using omg.org.CORBA;

namespace garvito.ngp.Common
{
	public class Robust<T> where T : class
	{
		public delegate T AcquireObjectDelegate();
		public delegate void ExecuteMethodDelegate    (T t);
		public delegate P    ExecuteMethodDelegate<P> (T t);
		public delegate void SuccessCompletionDelegate<P>(P p);
		public delegate void FailCompletionDelegate(Exception e);

		/// <summary>
		/// This counts total attempts, so a failing call runs once and is retried once.
		/// </summary>
		private const ushort DEFAULT_EXECUTE_METHOD_ATTEMPTS = 2;

		private readonly AcquireObjectDelegate _acquire;

		private T _objectInstance; // real proxy is cached here and invalidated on TRANSIENT exception
		private readonly object _lockThis = new object();

		/// <summary>
		/// To survive after restart Shave
		/// </summary>
		protected T AcquirableObject
		{
			[ReplaceInSearchCallMethodNameLog("Robust", "Acquire")]
			get
			{
				T res = default(T);
				lock (_lockThis)
				{
					res = _objectInstance;  // Read ref with lock
				}

				if (null == res)
				{
					try
					{
						// The second check under the lock stops two threads that both saw null
						// from acquiring twice; the delegate runs inside the lock, so concurrent
						// callers wait for it.
						lock (_lockThis)
						{
							if (_objectInstance == null)
							{
								res = _acquire();

								// A null result is not cached, so the next read calls the delegate
								// again.
								if (null == res)
									Log.Error(string.Format("Robust<{0}>", typeof(T).Name), "Acquired but null");
								else
									_objectInstance = res;
							}
							else
							{
								res = _objectInstance; // Read ref with lock
							}
						}
					}
					catch (Exception ex)
					{
						// If the delegate throws, the exception is only logged and the getter
						// returns null.
						Log.ErrorFrom(
							string.Format("Robust<{0}>", typeof(T).Name), "Acquire",
							ex, "Exception when acquire object" );
					}
				}
				return res;
			}
		}

		/// <summary>
		/// The object itself, acquired on first use (null when it can't be acquired)
		/// </summary>
		public T Ref
		{
			get { return AcquirableObject; }
		}

		/// <summary>
		/// default(T) is null for a class, so the first use acquires.
		/// </summary>
		public Robust(AcquireObjectDelegate acquire) : this(acquire, default(T))
		{
		}
		


		
		public Robust(AcquireObjectDelegate acquire, T objectInstance)
		{
			_acquire = acquire;
			_objectInstance = objectInstance;
		}

		[SkipInSearchCallMethodNameLog]
		public void ExecuteMethodAsync<P>(ExecuteMethodDelegate<P> executeDelegate, SuccessCompletionDelegate<P> successDelegate, FailCompletionDelegate failureDelegate)
		{
			System.Threading.ThreadPool.QueueUserWorkItem((o) =>
			{
				ExecuteMethod(executeDelegate, successDelegate, failureDelegate);
			});
		}

		[SkipInSearchCallMethodNameLog]
		public void ExecuteMethodAsync<P>(System.Windows.Forms.Control control, ExecuteMethodDelegate<P> executeDelegate, SuccessCompletionDelegate<P> successDelegate, FailCompletionDelegate failureDelegate)
		{
			System.Threading.ThreadPool.QueueUserWorkItem(delegate(object o)
			{
				ExecuteMethod(executeDelegate, delegate(P p)
				{
					// Invoke blocks the pool thread until the control's UI thread has run the
					// completion.
					control.Invoke(successDelegate, p);
				}, delegate(Exception e)
				{
					control.Invoke(failureDelegate, e);
				});
			});
		}

		[SkipInSearchCallMethodNameLog]
		public void ExecuteMethod(ExecuteMethodDelegate executeDelegate)
		{
			// Failures are only logged.
			ExecuteMethod<object>((t) => { executeDelegate(t); return null; }, (o) => { }, (e) => { Log.Error(e, "Error occurs when call ExcecuteMethod"); });
		}

		[SkipInSearchCallMethodNameLog]
		public void ExecuteMethod(ExecuteMethodDelegate executeDelegate, FailCompletionDelegate failureDelegate)
		{
			ExecuteMethod<object>((t) => { executeDelegate(t); return null; }, (o) => { }, failureDelegate);
		}

		[SkipInSearchCallMethodNameLog]
		public void ExecuteMethod<P>(ExecuteMethodDelegate<P> executeDelegate)
		{
			ExecuteMethod(executeDelegate, (p) => { }, (e) => { Log.Error(e, "Error occurs when call ExcecuteMethod<{0}>", typeof(P).Name); });
		}

		[SkipInSearchCallMethodNameLog]
		public void ExecuteMethod<P>(ExecuteMethodDelegate<P> executeDelegate, SuccessCompletionDelegate<P> successDelegate, FailCompletionDelegate failureDelegate)
		{
			var p = default(P);
			// On failure p stays default(P) and is not passed on.
			var e = InnerExecuteMethodSafe(executeDelegate, ref p);
			if (null == e)
				successDelegate(p);
			else
				failureDelegate(e);
		}

		[SkipInSearchCallMethodNameLog]
		protected virtual Exception InnerExecuteMethodSafe<P>(ExecuteMethodDelegate<P> executeDelegate, ref P p)
		{
			ushort attempts = 0;
			Exception e = null;
			do
			{
				e = null;
				++attempts;
				try
				{
					// If nothing can be acquired, this returns at once with a
					// NullReferenceException and makes no retry.
					if (AcquirableObject == null)
						return new NullReferenceException();

					p = executeDelegate(AcquirableObject);
				}
				catch (TRANSIENT transient)
				{
					// Example: attempt 1 throws TRANSIENT, the cache is cleared and 1 < 2 loops;
					// if attempt 2 fails the same way, the loop exits and returns that exception.
					e = transient;
					Invalidate();
				}
				catch (OBJECT_NOT_EXIST ex)
				{
					e = ex;
					Invalidate();
				}
				catch (System.Exception ex)
				{
					// Any other exception is returned at once, with no retry and the cache kept.
					return ex;
				}
			} while (e != null && attempts < DEFAULT_EXECUTE_METHOD_ATTEMPTS);

			return e;
		}

		protected void Invalidate()
		{
			lock (_lockThis)
			{
				// The next AcquirableObject read calls the acquire delegate again.
				_objectInstance = default(T);
			}
		}
	}
}
