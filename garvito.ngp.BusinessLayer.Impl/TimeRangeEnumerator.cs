/*
 * Turns a remote motion-metadata or heat-map query iterator into an IEnumerator of time ranges.
 * MoveNext serves intervals from the current batch and fetches the next batch of up to
 * MAX_INTERVALS when the batch is used up. Current and CurrentObjects read the interval at _idx,
 * and CurrentHeatmap fetches the heat map once per batch. Progress reports how far the remote
 * query has got, within Limits. Reset is not supported, and Dispose destroys the remote iterator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal sealed class TimeRangeEnumerator : IEnumerator<TimeRange>, IQueryResultsIterator
    {
        #region Constants
        /// <summary>
        /// Upper bound on intervals requested per NextEvents call.
        /// </summary>
        const Int32 MAX_INTERVALS = 20;
        /// <summary>
        /// Evaluates to 600,000 and is passed as the timeout argument to NextEvents.
        /// </summary>
        const Int32 GET_QUERY_RESULTS_TIMEOUT = 10 * 60 * 1000;
        #endregion

        #region Member Data
        /// <summary>
        /// -1 until the first batch arrives, then the index into _intervals.
        /// </summary>
        int _idx = -1;
        bool _more = true;
        garvito.ru.vmda.QueryResultsIterator _iter;
        int[] _heatMap;
        /// <summary>
        /// Set when a new batch is fetched, so CurrentHeatmap asks the server again only once per
        /// batch.
        /// </summary>
        bool _intervalChanged;
        garvito.ru.vmda.QueryResultsIterator_package.Interval[] _intervals;
        object _lock = new object();
        bool _isDisposed;
        TimeRange _limits;
        #endregion

        #region Constructors
        public TimeRangeEnumerator(garvito.ru.vmda.QueryResultsIterator iter, TimeRange limits)
        {
            _iter = iter;
            _limits = limits;
        }
        public TimeRangeEnumerator(garvito.ru.heatMap.HeatMapQueryResultsIterator iter, TimeRange limits)
        {
            // The heat-map iterator is stored in the same field, which compiles only because it is
            // a QueryResultsIterator.
            _iter = iter;
            _limits = limits;
        }
        #endregion

        #region Implement IEnumerator<TimeRange>
        public TimeRange Current
        {
            get
            {
                if (_intervals != null && _idx < _intervals.Length)
                {
                    // Converts the interval's POSIX begin and end values into DateTimes.
                    return new TimeRange(Utils.ParsePosixTime(_intervals[_idx].BeginTime),
                        Utils.ParsePosixTime(_intervals[_idx].EndTime));
                }
                else
                    throw new Exception();
            }
        }

        public ObjectInfo[] CurrentObjects
        {
            get
            {
                if (_intervals != null && _idx < _intervals.Length)
                {
                    // Copies id and bounding box of each object in the current interval.
                    var resultItems = new ObjectInfo[_intervals[_idx].Objects.Length];
                    for (int i = 0; i < _intervals[_idx].Objects.Length; i++)
                    {
                        resultItems[i].id = _intervals[_idx].Objects[i].Id;
                        resultItems[i].left = _intervals[_idx].Objects[i].Left;
                        resultItems[i].top = _intervals[_idx].Objects[i].Top;
                        resultItems[i].right = _intervals[_idx].Objects[i].Right;
                        resultItems[i].bottom = _intervals[_idx].Objects[i].Bottom;
                    }
                    return resultItems;
                }
                else
                    throw new Exception();
            }
        }

        object IEnumerator.Current
        {
            get { return this.Current; }
        }

        public int[] CurrentHeatmap
        {
            get
            {
                // Gives a result only for a heat-map query. A motion query, or a failing
                // GetHeatMap call, yields an empty array.
                var iter = _iter as garvito.ru.heatMap.HeatMapQueryResultsIterator;
                if (iter != null)
                {
                    try
                    {
                        if (_intervalChanged)
                        {
                            garvito.ru.heatMap.MaskCell[] maskCells;
                            iter.GetHeatMap(out maskCells);
                            _heatMap = maskCells.Select(p => p.count).ToArray();
                            _intervalChanged = false;
                        }
                            return _heatMap;
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, "HeatMapBuilder iterator GetHeatMap raised exception");
                    }
                }
                return new int[0];
            }
        }

        public bool MoveNext()
        {
            // An enumerator built with a null iterator is always empty.
            if (_iter == null)
            {
                return false;
            }
            // Serves the next interval of the loaded batch without a remote call. For example,
            // with 20 intervals and _idx 19 it falls through to a fetch.
            if (_intervals != null && _idx + 1 < _intervals.Length)
            {
                _idx++;
                return true;
            }
            else if (_more == false)
            {
                return false;
            }
            try
            {
                // Keeps asking while the server returns no batch and still reports more.
                while (!_iter.NextEvents(MAX_INTERVALS, GET_QUERY_RESULTS_TIMEOUT, out _intervals, out _more))
                {
                    if (_more == false)
                        return false;
                }
                _intervalChanged = true;
                _idx = 0;
            }
            catch (Exception e)
            {
                Log.Error(e, "VmdaDatabase iterator NextEvents raised exception");
                _iter.Destroy();
                _intervals = null;
                _more = false;
                return false;
            }
            // On the final batch, true is returned only if that batch is not empty.
            if (_more == false)
            {
                return _intervals != null && _intervals.Length > 0;
            }
            return true;
        }

        public void Reset()
        {
            throw new NotSupportedException();
        }
        #endregion

        #region Implement IDisposable
        public void Dispose()
        {
            // Guarded so the remote iterator is destroyed at most once. Errors from Destroy are
            // ignored.
            lock (_lock)
            {
                if (_isDisposed)
                {
                    return;
                }
                _isDisposed = true;
            }
            if (_iter != null)
            {
                try
                {
                    _iter.Destroy();
                }
                catch
                {
                }
            }
        }
        #endregion

        #region Implementation of IQueryResultsIterator
        public TimeRange Limits { get { return _limits; } }
        public DateTime Progress
        {
            get
            {
                // Falls back to the start of Limits when there is no iterator or the progress call
                // fails.
                DateTime ret = _limits.Begin;
                try
                {
                    if (_iter != null)
                    {
                        ret = Utils.ParsePosixTime(_iter.Progress);
                    }
                }
                catch
                {
                }
                return ret;
            }
        }
        #endregion
    }
}
