/*
 * Keeps archive bindings grouped by name in a multimap, where each name maps to a hash set of
 * bindings. Add asks Exists, which goes through TryGetBindingBy, so a name counts as taken only
 * when the first binding stored under it is an IArchiveBindingImpl. A duplicate then either
 * replaces that stored binding or raises ArgumentException. Lookup and the GetAll overloads filter
 * by type with OfType.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using garvito.ngp.Common;
using garvito.ngp.BusinessLayer.Archive;
using garvito.ngp.Common.Logging;


namespace garvito.ngp.BusinessLayer.Impl.ArchiveImpl
{
	public class ArchiveBindingCollection
	{
		private readonly MultiMap<string, IArchiveBinding> _collectionProvider = new MultiMap<string, IArchiveBinding>();
		
		public void Add(IArchiveBinding binding, bool replace = false)
		{
			GuardBl.ArgumentNotNull(binding, "binding");

			Log.Debug("Try to add binding <{0}><{1}> to collection", binding.Name, binding.GetType().Name);
			if (Exists(binding))
			{
				if (replace)
				{
					IArchiveBindingImpl storedBinding;
					if (TryGetBindingBy(binding, out storedBinding))
					{
						Remove((IArchiveBinding)storedBinding);
					}
				}
				else
				{
					var interfaceName = binding.GetType().Name;
					var baseInterface = typeof(IArchiveBinding);
					var interfaces = binding.GetType().GetInterfaces();
					// Removing interfaces that another implemented interface already inherits
					// leaves the most derived ones, so the message names an interface that extends
					// IArchiveBinding rather than IArchiveBinding itself; if none qualifies, the
					// class name stays.
					var bindingInetrface = interfaces
						.Except(interfaces.SelectMany(t => t.GetInterfaces()))
						.FirstOrDefault(t => baseInterface.IsAssignableFrom(t));
					if (bindingInetrface != null)
					{
						interfaceName = bindingInetrface.Name;
					}
					throw new ArgumentException(string.Format("Binding(Name<{0}> Type<{1}>) exists in collection", 
						binding.Name, interfaceName));
				}
			}
			// Reached for a new name and after a replace; after a replace the new binding joins
			// whatever else the set under that name still holds.
			_collectionProvider.Add(binding.Name, binding);
		}

		public bool Remove(IArchiveBinding binding)
		{
			GuardBl.ArgumentNotNull(binding, "binding");

			Log.Debug("Try to remove binding <{0}><{1}>", binding.Name, binding.GetType().Name);
			return _collectionProvider.Remove(binding.Name, binding);
		}

		public bool Exists(IArchiveBinding bindingImpl)
		{
			IArchiveBindingImpl result;
			return TryGetBindingBy(bindingImpl, out result);
		}

		public IEnumerable<T> Lookup<T>(string bindingName) where T : IArchiveBinding
		{
			GuardBl.ArgumentNotNullOrEmpty(bindingName, "bindingName");

			var list = new List<T>();
			HashSet<IArchiveBinding> result;
			if (_collectionProvider.TryGetValue(bindingName, out result))
			{
				// Fills a fresh list, which stays empty when the name is absent; bindings not of
				// type T are skipped without error.
				list.AddRange(result.OfType<T>());
			}
			return list;
		}

		public IEnumerable<IArchiveBinding> GetAll()
		{
			return _collectionProvider.Values.SelectMany(hs => hs);
		}

		public IEnumerable<T> GetAll<T>() where T : IArchiveBinding
		{
			return GetAll().OfType<T>();
		}

		internal bool TryGetBindingBy(IArchiveBinding searchableBinding, out IArchiveBindingImpl resultBinding)
		{
			HashSet<IArchiveBinding> storedBindings;
			if (_collectionProvider.TryGetValue(searchableBinding.Name, out storedBindings))
			{
				// Only the first element of the set is inspected, and hash-set order is
				// unspecified, so with several bindings under one name the result depends on which
				// comes first.
				var result = storedBindings.FirstOrDefault() as IArchiveBindingImpl;
				if (result != null)
				{
					resultBinding = result;
					return true;
				}
			}
			resultBinding = null;
			return false;
		}
	}
}
