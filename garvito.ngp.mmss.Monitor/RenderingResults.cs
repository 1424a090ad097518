/*
 * Keeps a growable array of T with a logical count, Length. Every slot gets the initializer when
 * its array is allocated, and Dispose runs the deinitializer over every allocated slot.
 * Enumeration and ForEach cover only the first Length items, while FirstOrDefault checks every
 * slot.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace garvito.ngp.mmss.Monitor
{
    public class RenderingResults<T> : IEnumerable<T>, IDisposable
    {
        /// <summary>
        /// Items are passed by ref, so callbacks can change value-type elements in place.
        /// </summary>
        public delegate bool PredicateFunc(ref T item);
        public delegate void RefFunc(ref T item);

        private int _length;

        private RenderingResults<T>.RefFunc _initializer;
        private RenderingResults<T>.RefFunc _deinitializer;

        public int Length
        {
            get
            {
                return this._length;
            }
            internal set
            {
                // The value is clamped to capacity, and reaching capacity doubles it. For example,
                // with 16 slots, setting 20 gives Length 16 and a resize to 32, so capacity stays
                // above Length.
                this._length = Math.Min(this._results.Length, value);
                if (this._length == this._results.Length)
                    this.resize(this._length * 2);
            }
        }

        public void ForEach(RefFunc f)
        {
            for (int i = 0; i < this._length; ++i)
                f(ref this._results[i]);
        }

        public T FirstOrDefault(PredicateFunc f)
        {
            // Checks every allocated slot, including those past Length, and skips any slot whose
            // boxed value is null.
            for (int i = 0; i < this._results.Length; ++i)
                if ((object)this._results[i] != null && f(ref this._results[i]))
                    return this._results[i];
            return default(T);
        }

        public IEnumerator<T> GetEnumerator()
        {
            int index = 0;
            while (index < this._length)
            {
                yield return this._results[index];
                index = index + 1;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            int index = 0;
            while (index < this._length)
            {
                yield return (object)this._results[index];
                index = index + 1;
            }
        }

        internal T[] _results = new T[0];

        /// <summary>
        /// Starts with Length 0 and 16 slots, and every slot is passed through the initializer.
        /// </summary>
        internal RenderingResults(RefFunc initializer, RefFunc deinitializer)
        {
            this._initializer = initializer;
            this._deinitializer = deinitializer;
            this.resize(16);
        }

        private void resize(int newLength)
        {
            T[] tArray = this._results;
            this._results = new T[newLength];
            // Only the first _length items are copied. Old slots beyond them are dropped, and from
            // _length onward every slot is initialized afresh.
            Array.Copy((Array)tArray, (Array)this._results, this._length);
            if (this._initializer == null)
                return;
            for (int i = this._length; i < this._results.Length; ++i)
                this._initializer(ref this._results[i]);
        }

        public void Dispose()
        {
            if (this._deinitializer == null)
                return;
            // Runs over the whole capacity, not just Length, so every slot the initializer touched
            // is deinitialized.
            for (int i = 0; i < this._results.Length; ++i)
                this._deinitializer(ref this._results[i]);
        }
    }
}
