/*
 * Supplies lazy providers that, once a value is held, merge each newly acquired provider into the
 * held instance instead of replacing it, so references already handed out see the change.
 * LazySoftUpdate adds an Update call that hands the held provider to its delegate.
 */
using System.Collections.Generic;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;

namespace garvito.ngp.BusinessLayer.Impl
{
	class LazySoftReset<R, T> : Lazy<R> where R : TypedServiceProvider<T> where T : class, INamedComponent
	{
		public LazySoftReset(Lazy<R>.AcquireDelegate d) : base(d)
		{
		}

		protected override void assignAcquired(R t)
		{
			// The first acquisition simply stores the provider.
			if (_t == null)
			{
				base.assignAcquired(t);
				return;
			}

			// Names are collected first and removed afterwards, because removing them while
			// enumerating _t would modify the collection being iterated.
			var removed = new List<string>();

			foreach (var component in _t)
			{
				if (!t.Exists(component.Name))
				{
					removed.Add(component.Name);
				}
			}

			removed.ForEach(itemName => 
			{
                                                _t.Remove(itemName); });

			// A name already present is replaced with the new component, and a new name is added;
			// failures are only logged.
			foreach (var component in t)
			{
				if (_t.Exists(component.Name))
				{
					if (!_t.Replace(component))
					{
						Log.Error("Can't replace item {0} in collection", component.Name);
					}
				}
				else
				{
					if (!_t.TryAdd(component))
					{
						Log.Error("Can't add item {0} in collection", component.Name);
					}
				}
			}
		}
	}

	class LazySoftUpdate<T> : LazySoftReset<TypedServiceProvider<T>, T> where T : class, INamedComponent
	{
		public delegate TypedServiceProvider<T> UpdateDelegate(TypedServiceProvider<T> r);

		UpdateDelegate _ud;

		public LazySoftUpdate(UpdateDelegate d) :
			base(() => { return d(null); })
		{
			_ud = d;
		}

		internal void Update()
		{
			// The delegate receives the held provider, or null before any acquisition, just as in
			// the constructor. Its return value is discarded, so an update takes effect only
			// through changes made to the provider passed in.
			_ud(_t);
		}
	}
}
