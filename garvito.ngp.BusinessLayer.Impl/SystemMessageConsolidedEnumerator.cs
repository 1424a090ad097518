/*
 * Merges several system message enumerators into one sequence ordered from newest to oldest date,
 * handed out in portions of at most maxPortionSize. Each source keeps a cache of its latest
 * fetched portion in a SingleEnumerator. The constructor fills every cache once and disposes
 * sources that return nothing. GetNextPortion repeatedly takes the newest cached message, refills
 * a cache from its source when it runs empty, and drops and disposes the source when the refill is
 * empty.
 */
using System;
using System.Collections.Generic;

namespace garvito.ngp.BusinessLayer.Impl
{
    class SystemMessageConsolidedEnumerator : ISystemMessageEnumerator
    {
        public SystemMessageConsolidedEnumerator(IEnumerable<ISystemMessageEnumerator> enumerators, int maxPortionSize)
        {
            _maxPortionSize = maxPortionSize;

            foreach (ISystemMessageEnumerator enumerator in enumerators)
            {
                List<ISystemMessage> cache = new List<ISystemMessage>(enumerator.GetNextPortion());

                if (cache.Count > 0)
                {
                    SingleEnumerator singleEnumerator = new SingleEnumerator();

                    singleEnumerator._cache = cache;
                    singleEnumerator._enumerator = enumerator;

                    _enumerators.Add(singleEnumerator);
                }
                else
                {
                    enumerator.Dispose();
                }
            }
        }

        public IEnumerable<ISystemMessage> GetNextPortion()
        {
            List<Message> messages = new List<Message>();

            foreach (SingleEnumerator enumerator in _enumerators)
            {
                foreach (ISystemMessage message in enumerator._cache)
                {
                    messages.Add(new Message(message, enumerator));
                }
            }

            // Sort puts the newest first because Message.CompareTo negates the date comparison;
            // the order among equal dates is not fixed. Removing index 0 of the owner's cache
            // assumes each source's portion is already newest first. For example, with max 3,
            // cache A dated 10 and 8, and cache B dated 9, the portion is 10, 9, 8, and each cache
            // is refilled once it empties.
            messages.Sort();

            List<ISystemMessage> portion = new List<ISystemMessage>();

            while (portion.Count < _maxPortionSize && messages.Count > 0)
            {
                SingleEnumerator enumerator = messages[0]._enumerator;

                portion.Add(messages[0]._message);

                messages.RemoveAt(0);
                enumerator._cache.RemoveAt(0);

                if (enumerator._cache.Count == 0)
                {
                    enumerator._cache = new List<ISystemMessage>(enumerator._enumerator.GetNextPortion());

                    if (enumerator._cache.Count == 0)
                    {
                        _enumerators.Remove(enumerator);
                        enumerator._enumerator.Dispose();
                    }
                    else
                    {
                        foreach (ISystemMessage message in enumerator._cache)
                        {
                            messages.Add(new Message(message, enumerator));
                        }

                        messages.Sort();
                    }
                }
            }

            // Messages not taken stay in their caches and are merged again on the next call.
            return portion;
        }

        /// <summary>
        /// Disposes only the sources still held; those that were dropped were disposed at that
        /// time.
        /// </summary>
        public void Dispose()
        {
            foreach (SingleEnumerator enumerator in _enumerators)
            {
                enumerator._enumerator.Dispose();
            }

            _enumerators.Clear();
        }

        class SingleEnumerator
        {
            public ISystemMessageEnumerator _enumerator;
            public List<ISystemMessage> _cache;
        }

        class Message : IComparable<Message>
        {
            public Message(ISystemMessage message, SingleEnumerator enumerator)
            {
                _message = message;
                _enumerator = enumerator;
            }

            public int CompareTo(Message other)
            {
                return -_message.Date.CompareTo(other._message.Date);
            }
        	
            public ISystemMessage _message;
            public SingleEnumerator _enumerator;
        }

        int _maxPortionSize;
        List<SingleEnumerator> _enumerators = new List<SingleEnumerator>();
    }
}
