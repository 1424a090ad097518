using System;
using System.Collections.Generic;

namespace garvito.ngp.BusinessLayer
{
	////////////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// Represents an interator through the search results.
	/// Iterator scans multiple continuous time ranges. To be
	/// more accurate iterator tries to scan non overlapped
	/// ranges, thus it may call MoveNext several times to read
	/// the same range.
	/// </summary>
	public interface IQueryResultsIterator : IEnumerator<TimeRange>
	{
		/// <summary>
		/// Get overall search interval.
		/// </summary>
		TimeRange Limits { get; }

		/// <summary>
		/// Get iteration progress.
		/// </summary>
		/// <remarks>
		/// Indicates the time of last scanned frame.
		/// </remarks>
		DateTime Progress { get; }

		/// <summary>
		/// Get scanned objects.
		/// </summary>
        /// <remarks>
        /// Update after each MoveNext (when result true) call.
        /// </remarks>
		ObjectInfo[] CurrentObjects { get; }

        /// <remarks>
        /// Update after each MoveNext (when result true) call.
        /// </remarks>
	    int[] CurrentHeatmap { get; }
	};

    ////////////////////////////////////////////////////////////////////////////////
}
