/*
 * Reads one event type's stored records from one database in pages and turns them into system
 * messages. The constructor fixes the time window from the filter, and each call to GetNextPortion
 * lazily pulls rows through the query delegate, keeps only records of the converter's exact event
 * type, and yields the converted messages. The row offset lives in a field, so consecutive calls
 * continue where the previous page stopped rather than starting again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using garvito.ru.ORM;
using CommonNotification;
using garvito.ngp.Common;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class DatabaseEnumerator : ISystemMessageEnumerator, IDisposable
    {
        /// <summary>
        /// Query delegate chosen for this enumerator's event type; it receives the database, time
        /// window, row count and starting offset.
        /// </summary>
        private QueryDataDelegate _eventsGetter;
        private int _maxPortionSize;
        /// <summary>
        /// Rows already requested from the database, not messages produced; it grows by the
        /// requested count even when fewer rows come back.
        /// </summary>
        private int _offset;
        private TimeRange _range;
        private IMessageConverter _converter;
        private ConfiguratorInterface.IAdminClientHelper _helper;
		private garvito.ru.ORM.AsipDatabase _orm;
        

        public DatabaseEnumerator(ConfiguratorInterface.IAdminClientHelper helper,
            garvito.ru.ORM.AsipDatabase orm,
            IMessageConverter conveter,
            SystemMessageFilter filter, 
            int maxPortionSize,
            QueryDataDelegate getter)
        {
            _maxPortionSize = maxPortionSize;
            _offset = 0;
            _converter = conveter;
            _helper = helper;
            _orm = orm;
            _eventsGetter = getter;
            _range = new TimeRange();
            // A filter date with no value leaves that end of the range at the new TimeRange's
            // default.
            if (filter.BeginDate.HasValue)
            {
                _range.Begin = DTConverter.Undescribe(filter.BeginDate.Value);
            }
            if (filter.EndDate.HasValue)
            {
                _range._End = DTConverter.Undescribe(filter.EndDate.Value);
            }
        }

        /// <summary>
        /// Runs lazily as an iterator, so no query happens until the caller enumerates the result.
        /// </summary>
        public IEnumerable<ISystemMessage> GetNextPortion()
        {
            int messagesCount = 0;
            System.Array events;
            do
            {
                events = null;
                try
                {
                    // Only the shortfall is requested on later rounds: with a limit of 100, a
                    // first page of 100 rows that gives 60 messages leads to a second query for 40
                    // rows at offset 100.
                    int portionSize = _maxPortionSize - messagesCount;
                    events = _eventsGetter(_orm, _range, portionSize, _offset);
                    // The offset advances before any message is yielded, so rows in this page that
                    // a caller never reaches are not revisited on the next call.
                    _offset += portionSize;
                }
                catch (Exception ex)
                {
                    Utils.Log("An error occurred in SystemMessages GetNextPortion: {0}", ex);
                    throw;
                }
                // An empty or null page means the range is exhausted and ends the portion early,
                // even below the limit.
                if (events == null || events.Length == 0)
                {
                    break;
                }
                foreach (object obj in events)
                {
                    // The runtime type must equal EventType exactly; subclasses are skipped as
                    // well.
                    if (!obj.GetType().Equals(_converter.EventType)) continue;
                    IEnumerable<ISystemMessage> converted = null;
                    try
                    {
                        converted = _converter.Convert(obj, _helper);
                    }
                    catch (MessageConvertError ex)
                    {
                        Utils.Log("An error occured while converting system message: {0}", ex.Message);
                        continue;
                    }
                    // One record can convert into several messages, and the limit is checked only
                    // after the whole page, so a portion can exceed the limit.
                    foreach (ISystemMessage dbMessage in converted)
                    {
                        if (dbMessage == null)
                            continue;
                        messagesCount++;
                        yield return dbMessage;
                    }
                }
            }
            while (messagesCount < _maxPortionSize);
        }

        public void Dispose()
        {

        }
    }
}
