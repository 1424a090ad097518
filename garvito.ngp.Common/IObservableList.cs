/*
 * List contract that raises collection-change notifications and adds predicate helpers. AddUnique,
 * Replace and FindAll sit beside the usual members, and FindAll returns another observable list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace garvito.ngp.Common
{
    public interface IObservableList<T> : INotifyCollectionChanged, IEnumerable<T>
    {
        int Count { get; }
        T this[int index] { get; set; }
        void Add(T item);
        void AddRange(IEnumerable<T> collection);
        void AddUnique(T item);
        bool Remove(T item);
        int RemoveAll(Predicate<T> match);
        bool Replace(T item, Predicate<T> match);
        void Clear();
        bool Exists(Predicate<T> match);
        T Find(Predicate<T> match);
        IObservableList<T> FindAll(Predicate<T> match);
        void ForEach(Action<T> action);
	}

}
