/*
 * Collections of child units (a device's video channels, a channel's detectors, a node's child nodes ...):
 * the children live inside their owner's values and are saved and loaded with it. Written from 044's and
 * 049's callers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Drarerex.Ngp.BusinessLayer.Configuration
{
    /// <summary>Makes a new child unit of one type for a collection.</summary>
    public interface IUnitCollectionItemFactory
    {
        string TypeName { get; }
        /// <summary>The class of the units it makes, and how many of them one collection may hold (049).</summary>
        Type DotNetType { get; }
        int MaximumCount { get; }
        IpintImpl.BaseUnit CreateInstance();
    }

    public interface IUnitCollection<T> : IEnumerable<T> where T : IUnit
    {
        int Count { get; }
        /// <summary>The kinds of unit that may be added.</summary>
        IEnumerable<IUnitCollectionItemFactory> SupportedTypes { get; }
        void Add(string key, T unit);
        bool Remove(string key);
        T Find(string key);
        bool Contains(string key);
    }

}

namespace Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl
{
    internal interface IUnitCollectionStore
    {
        string Name { get; }
        IEnumerable<KeyValuePair<string, BaseUnit>> Items { get; }
        void Clear();
        BaseUnit Load(string key);
        void Put(string key, BaseUnit unit);
    }

    public class UnitCollectionItemFactory : IUnitCollectionItemFactory
    {
        private readonly Func<BaseUnit> _create;
        public UnitCollectionItemFactory(string typeName, Func<BaseUnit> create, Type dotNetType = null, int maximumCount = int.MaxValue)
        {
            TypeName = typeName;
            _create = create;
            DotNetType = dotNetType ?? typeof(BaseUnit);
            MaximumCount = maximumCount;
        }
        public string TypeName { get; private set; }
        public Type DotNetType { get; private set; }
        public int MaximumCount { get; private set; }
        public BaseUnit CreateInstance() { return _create(); }
    }

    /// <summary>A named collection of an owner unit; a change makes the owner dirty.</summary>
    public class UnitCollection<T> : IUnitCollection<T>, IUnitCollectionStore where T : BaseUnit
    {
        private readonly BaseUnit _owner;
        private readonly Func<string, T> _create;
        private readonly List<KeyValuePair<string, T>> _items = new List<KeyValuePair<string, T>>();

        /// <param name="create">makes the child of a key when the owner is loaded</param>
        public UnitCollection(BaseUnit owner, string name, Func<string, T> create, IEnumerable<IUnitCollectionItemFactory> supportedTypes = null)
        {
            _owner = owner;
            Name = name;
            _create = create;
            SupportedTypes = supportedTypes ?? Enumerable.Empty<IUnitCollectionItemFactory>();
            owner.AddCollection(this);
        }

        public string Name { get; private set; }
        public int Count { get { return _items.Count; } }
        public IEnumerable<IUnitCollectionItemFactory> SupportedTypes { get; private set; }

        public void Add(string key, T unit)
        {
            if (Contains(key))
                throw new ArgumentException(string.Format("'{0}' is already in {1}", key, Name));
            _items.Add(new KeyValuePair<string, T>(key, unit));
            unit.Parent = _owner;
            _owner.SetDirty();
        }

        public bool Remove(string key)
        {
            if (_items.RemoveAll(i => i.Key == key) == 0)
                return false;
            _owner.SetDirty();
            return true;
        }

        public T Find(string key) { return _items.Where(i => i.Key == key).Select(i => i.Value).FirstOrDefault(); }
        public bool Contains(string key) { return _items.Any(i => i.Key == key); }

        public IEnumerator<T> GetEnumerator() { return _items.Select(i => i.Value).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        IEnumerable<KeyValuePair<string, BaseUnit>> IUnitCollectionStore.Items
        {
            get { return _items.Select(i => new KeyValuePair<string, BaseUnit>(i.Key, i.Value)); }
        }

        void IUnitCollectionStore.Clear() { _items.Clear(); }

        void IUnitCollectionStore.Put(string key, BaseUnit unit) { _items.Add(new KeyValuePair<string, T>(key, (T)unit)); }

        BaseUnit IUnitCollectionStore.Load(string key)
        {
            var unit = _create(key);
            unit.Parent = _owner;
            _items.Add(new KeyValuePair<string, T>(key, unit));
            return unit;
        }
    }
}
