/*
 * Wraps a List<T> so every read and write happens under _lock, and enumeration walks a copy taken
 * under that lock. Each mutator changes the list under the lock and then passes event args to
 * onCollectionChanged. That method queues the handler call in _pending and schedules at most one
 * thread-pool drain. CollectionChanged therefore fires asynchronously on a pool thread, one
 * notification at a time, in queue order. The indexer setter and ForEach raise no event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;

namespace garvito.ngp.Common
{
	public class ObservableList<T> : IObservableList<T>, INotifyCollectionChanged
	{
		List<T>	_baseList;
		object	_lock	= new object();
		/// <summary>
		/// _pending and _notifying are guarded by locking _pending, not _lock.
		/// </summary>
		Queue<Action>	_pending	= new Queue<Action>();
		/// <summary>
		/// True while a drain work item is scheduled or running, so only one drainer delivers
		/// notifications at a time.
		/// </summary>
		bool	_notifying;

		//-----
		public ObservableList()						{ _baseList = new List<T>();					}
		public ObservableList(IEnumerable<T> collection){ _baseList = new List<T>( collection );			}
		public ObservableList(int  capacity)				{ _baseList = new List<T>( capacity );				}

		//-----
		public event NotifyCollectionChangedEventHandler CollectionChanged;

		//-----
		public IEnumerator<T> GetEnumerator()			{ lock (_lock) return new List<T>( _baseList ).GetEnumerator();	}
		/// <summary>
		/// Shares the generic enumerator, so it also walks a snapshot.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator()			{ return GetEnumerator();				}

		//-----
		public int Count
		{
			get
			{
				lock (_lock)
					return _baseList.Count;
			}
		}

		public T this[int index]
		{
			get
			{
				lock(_lock)
					return _baseList[index];
			}
			// Replacing an element through the indexer raises no CollectionChanged.
			set
			{
				lock (_lock)
					_baseList[index] = value;
			}
		}

		//-----
		public void Add(T item)
		{
			lock(_lock)
				_baseList.Add( item );

			onCollectionChanged( new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add,item) );
		}
		
		public void AddRange(IEnumerable<T> collection)
		{
			// Copied first, so the source is enumerated only once and outside the lock, and the
			// event reports exactly the items added; the IList cast selects the multi-item
			// constructor.
			var items = new List<T>( collection );
			lock(_lock)
				_baseList.AddRange( items );

			onCollectionChanged( new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add,(IList)items) );
		}

		public void AddUnique(T item)
		{
			lock (_lock)
			{
				if(false ==_baseList.Contains( item ))
				{
					_baseList.Add( item );
					// Raised inside _lock, which is harmless because onCollectionChanged only
					// queues the call.
					onCollectionChanged( new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add,item) );
				}
			}
		}

		public bool Remove(T item)
		{
			var b = false;

			lock(_lock)
				b  = _baseList.Remove( item );

			if (b)
				onCollectionChanged( new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove,item) );

			return b;
		}

		/// <summary>
		/// Each entry removes at most one occurrence. For a list [a, a, b] and items [a, c], one a
		/// is removed and the method returns 1.
		/// </summary>
		public int RemoveAll(IEnumerable<T> items)
		{
			var removed = new List<T>();

			lock(_lock)
			{
				foreach (var i in items)
				{
					if(_baseList.Remove( i ))
						removed.Add( i );				
				}
			}

			if (0 < removed.Count)
				onCollectionChanged( new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove,removed) );

			return removed.Count;
		}

		public int RemoveAll(Predicate<T> match)
		{
			List<T> l;
			lock(_lock)
			{
				// FindAll and RemoveAll run under the same lock, so the reported items are exactly
				// the ones removed.
				l = _baseList.FindAll( match );
				_baseList.RemoveAll  ( match );
			}
			if (l.Count > 0)
				onCollectionChanged( new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove,l ) );
			return l.Count;
		}

		public bool Replace(T item, Predicate<T> match)
		{
			var result = true;
			var old = default(T);
			lock(_lock)
			{
				// Only the first match is replaced.
				var index = _baseList.FindIndex( match );
				if (index < 0)
				{
					result = false;
				}
				else
				{
					old = _baseList[index];
					_baseList[index] = item;
				}
			}

			if (result)
				onCollectionChanged( new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace,item,old) );

			return result;
		}

		public void Clear()
		{
			List<T> l;
			lock (_lock)
			{
				// The copy lets the event report what was cleared, as a Remove of all items;
				// clearing an empty list raises nothing.
				l = new List<T>( _baseList );
				_baseList.Clear();
			}

			if (0 < l.Count)
				onCollectionChanged( new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove,l) );
		}

		//-----
		public bool Exists(Predicate<T> match)				
		{ 
			lock (_lock)
				return _baseList.Exists( match );				
		}

		public T Find(Predicate<T> match)					
		{ 
			lock (_lock)
				return _baseList.Find  ( match );					
		}
		
		public IObservableList<T> FindAll(Predicate<T> match)	
		{
			lock (_lock)
				return new ObservableList<T>( _baseList.FindAll  ( match ) );
		}

		public void ForEach(Action<T> action)
		{
			// The action runs while _lock is held, so other threads' calls block until it
			// finishes.
			lock (_lock)
				_baseList.ForEach( action );
		}

		//-----
		public bool Contains(T item)						
		{ 
			lock (_lock)
				return _baseList.Contains(item);							
		}

		public bool ContainsAll(IEnumerable<T> items)
		{
			lock (_lock)
			{
				foreach (var t in items)
				{
					if(!_baseList.Contains(t))
						return false;
				}
			}

			return true;
		}

		//-----
		void onCollectionChanged(NotifyCollectionChangedEventArgs args)
		{
			// Handlers are captured at the moment of the change, so one subscribed later misses
			// already-queued events.
			var handlers = CollectionChanged ;
			
			if (handlers != null)
			{
				lock (_pending)
				{
					_pending.Enqueue( () => { handlers(this,args); } );
					// A drain is already running or scheduled and will pick this entry up.
					if (_notifying)
						return;
					_notifying = true;
				}
				ThreadPool.QueueUserWorkItem( (obj) => { drainNotifications(); } );
			}
		}

		void drainNotifications()
		{
			while (true)
			{
				Action next;
				lock (_pending)
				{
					// The empty check and clearing _notifying share one lock. An enqueue racing
					// with this either lands before the check and is drained, or sees _notifying
					// false and schedules a new drain.
					if (_pending.Count == 0)
					{
						_notifying = false;
						return;
					}
					next = _pending.Dequeue();
				}
				// Handlers run outside the lock, so they can enqueue further changes without
				// deadlock.
				next();
			}
		}
	}
}
