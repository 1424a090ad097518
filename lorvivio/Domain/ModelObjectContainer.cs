/*
 * Keeps model objects keyed by string id in a single dictionary, and is exported through MEF as a
 * shared part, so importers of IModelObjectContainer from the same container share one instance.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using lorvivio.Interfaces;

namespace lorvivio.Domain
{
	[Export(typeof(IModelObjectContainer))]
	[PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.Shared)]
	public class ModelObjectContainer : IModelObjectContainer
	{
		private readonly Dictionary<string, IModelObject> _modelObjectHolder = new Dictionary<string, IModelObject>();

		public bool Add(string id, IModelObject model)
		{
			// A duplicate id is rejected and the object already stored under it is left in place.
			if (_modelObjectHolder.ContainsKey(id))
				return false;

			_modelObjectHolder[id] = model;		
			return true;
		}

		public bool Remove(string id)
		{
			// A null or empty id means remove everything, so the whole dictionary is emptied and
			// success is reported.
			if (string.IsNullOrEmpty(id))
			{
				_modelObjectHolder.Clear();
				return true;
			}

			return _modelObjectHolder.Remove(id);
		}

		public IModelObject Pop(string id)
		{
			IModelObject model;
			// When the id is absent, model stays null and null is returned.
			if (_modelObjectHolder.TryGetValue(id, out model))
				_modelObjectHolder.Remove(id);

			return model;
		}

		#region IModelObjectContainer Members

		/// <summary>
		/// Returns a copied list, so callers can enumerate it while the container is changed.
		/// </summary>
		public IEnumerable<KeyValuePair<string, IModelObject>> Objects => _modelObjectHolder.ToList();

		#endregion
	}
}
