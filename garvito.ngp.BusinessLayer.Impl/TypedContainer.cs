/*
 * Keeps components of type T in a dictionary keyed by name, with one lock around every read and
 * write. Add, TryAdd and TryRemove change the dictionary under the lock, then raise
 * CollectionChanged after the lock is released. A handler that adds or removes items therefore
 * cannot deadlock the container. Enumeration works on a copy taken under the lock. Dispose empties
 * the container and disposes every stored component that implements IDisposable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using garvito.ngp.BusinessLayer;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class TypedContainer<T> : ITypedContainer<T>, IDisposable
        where T : class, IComponent
    {
        #region Members

		/// <summary>
		/// Guards _storage and nothing else. Events are never raised while it is held.
		/// </summary>
		readonly object _lock = new object();
		readonly Dictionary<string, T> _storage = new Dictionary<string, T>();
        bool _disposed;

        #endregion

        #region Events

        public event CollectionChangeEventHandler CollectionChanged;

        /// <summary>
        /// Copies the delegate to a local so an unsubscribe on another thread between the null
        /// check and the call cannot leave it null. Exceptions from subscribers are logged and
        /// swallowed, so a failing handler never makes Add or Remove fail after storage has already
        /// changed. Only items that implement IHost get the extra info log line.
        /// </summary>
        void onCollectionChanged(CollectionChangeAction act, object item)
        {
            CollectionChangeEventHandler handler = CollectionChanged;
            if (handler != null)
            {
                var host = item as IHost;
                if (host != null)
                {
                    Log.Info("Sending event host: {0}, action: {1}", host.Name, act.ToString());
                }
                try
                {
					handler(this, new CollectionChangeEventArgs(act, item));
                }
                catch(Exception e)
                {
                    Log.Error(e);
                }
            }
        }

        /// <summary>
        /// Raises Refresh for an item without touching storage, so internal callers can tell
        /// subscribers an existing item changed.
        /// </summary>
        internal void SendRefreshEvent(object item)
        {
	      	onCollectionChanged(CollectionChangeAction.Refresh, item);
        }

        #endregion

        #region Public methods

        public bool Exists(string name)
        {
			lock(_lock)
			{
	            return _storage.ContainsKey(name);
			}
        }
		
		public T Lookup(string name)
		{
			lock(_lock)
			{
				T item = null;
				_storage.TryGetValue(name, out item);
				return item;
			}
		}
		
		#endregion

        #region IContainer<T> Members

        /// <summary>
        /// Turns TryAdd's false for a duplicate name into an ArgumentException. A type mismatch
        /// still throws from TryAdd itself.
        /// </summary>
        public virtual void Add(IComponent component, string name)
        {
			if(!TryAdd(component, name))
			{
				throw new ArgumentException("An element with the same key already exists!");
			}
		}

		/// <summary>
		/// The type check happens before locking, and a component that is not a T throws rather
		/// than returning false. A duplicate name returns false, leaves the stored item untouched
		/// and raises no event.
		/// </summary>
		public virtual bool TryAdd(IComponent component, string name)
		{
			Log.Debug("TryAdd to TypedContainer<{0}>: {1}", typeof(T).Name, name);
            if (component is T)
            {
				lock(_lock)
				{
                    if (_storage.ContainsKey(name))
                    {
                        return false;
                    }
                	_storage.Add(name, (component as T));
					Log.Debug("Element: {0} added", name);
				}
				onCollectionChanged(CollectionChangeAction.Add, component);
                return true;
            }
            else
            {
				throw new Exception("Type mismatch");
            }
		}

        public bool TryAdd(INamedComponent component)
        {
            return TryAdd((IComponent)component, component.Name);
        }

		public void Add(INamedComponent component)
		{
			Add((IComponent)component, component.Name);
		}
	
		/// <summary>
		/// Copies the dictionary under the lock and enumerates the copy. Items added or removed
		/// during a loop do not disturb it, at the cost of one copy per enumeration.
		/// </summary>
		public IEnumerator<T> GetEnumerator()
		{
			Dictionary<string, T> d;
			lock(_lock)
			{
				d = new Dictionary<string, T>(_storage);
			}
			return d.Values.GetEnumerator();
		}
		
		System.Collections.IEnumerator IEnumerable.GetEnumerator()
		{
			Dictionary<string, T> d;
			lock(_lock)
			{
				d = new Dictionary<string, T>(_storage);
			}
			return d.Values.GetEnumerator();
		}

		public int Count
		{
			get
			{
				lock(_lock)
				{
					return _storage.Count;
				}
			}
		}
	
        /// <summary>
        /// Swaps in a new instance only when the name already exists and returns false otherwise.
        /// Unlike Add and Remove it raises no CollectionChanged event.
        /// </summary>
        public bool Replace(INamedComponent component)
		{
			Log.Debug("Replace in TypedContainer<{0}>: {1}", typeof(T).Name, component.Name);
			if (component is T)
			{
				lock(_lock)
				{
					T dummy;					
					if (!_storage.TryGetValue(component.Name, out dummy))
					{
						return false;
					}
                	
                	_storage[component.Name] = (component as T);
					Log.Debug("Element: {0} added", component.Name);
				}
				return true;
			}
			else
			{
				throw new Exception("Type mismatch");
			}
		}  
		
        public void Remove(INamedComponent component)
        {
            Remove(component.Name);
        }

        public bool TryRemove(INamedComponent component)
        {
            return TryRemove(component.Name);
        }

		/// <summary>
		/// Discards TryRemove's result, so removing an unknown name is silently ignored.
		/// </summary>
		public virtual void Remove(string name)
		{
			TryRemove(name);
		}

		public virtual bool TryRemove(string name)
		{
			Log.Debug("TryRemove from TypedContainer<{0}>: {1}", typeof(T).Name, name);
			T item = null;
			bool removed = false;
			lock(_lock)
			{
				// Fetches the item before removing it so the Remove event can carry the instance
				// that was taken out.
				_storage.TryGetValue(name, out item);					
				removed = _storage.Remove(name);
				Log.Debug("Element: {0} is removed: {1}", name, removed);
			}
			if (removed)
			{
				onCollectionChanged(System.ComponentModel.CollectionChangeAction.Remove, item);
			}			
			return removed;
		}

		/// <summary>
		/// Sends a single Refresh with a null item instead of one Remove per entry. Cleared
		/// components are not disposed.
		/// </summary>
		public virtual void Clear()
		{
            lock(_lock)
			{
               _storage.Clear();
			}
			onCollectionChanged(System.ComponentModel.CollectionChangeAction.Refresh, null);
		}

        public void SendRequestToUpdate()
        {
            EventCallHelper.Call(UpdateRequest, this);
        }

        public event EventHandler UpdateRequest;
        #endregion

        #region Implement IDisposable
        public virtual void Dispose()
        {
			Dispose(true);
			GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!this._disposed)
			{
				if(disposing)
				{
					// Copies and clears under the lock, then disposes outside it, so a slow
					// component Dispose never blocks other container calls.
					Dictionary<string, T> dummy;
					// Dispose
					lock(this._lock)
					{
						// will make a copy of the buffers dictionary while in mutex
						// to avoid locking on all dispose
						dummy = new Dictionary<string, T>(this._storage);
						this._storage.Clear();
					}
					
					// loop on all components to dispose them
					foreach (T component in dummy.Values)
					{
	                    IDisposable disposable = component as IDisposable;
	                    if (disposable != null)
	                    {
	                    	disposable.Dispose();
	                    }
					}
				}              
				
                // Indicate that the instance has been disposed.
                _disposed = true;
			}
        }

        /// <summary>
        /// On the finalizer path disposing is false, so stored components are left alone and only
        /// the flag is set.
        /// </summary>
        ~TypedContainer()
        {
            Dispose(false);
        }
        #endregion
    }
}
