using System;
using System.Collections.Generic;
using Drarerex.Ngp.BusinessLayer.Generic;

namespace garvito.ngp.BusinessLayer
{
	public interface IMediaEventSource
	{
		/// <summary>Событие детектирования</summary>
		event EventHandler<DetectorEventArgs> DetectorEvent;

		/// <summary>Запрос списка событий детектирования</summary>
		IEnumerable<DetectorEventArgs> QueryDetectorEvents(
			TimeRange range, int detectorTypeMask, bool timeAscending, bool wantDetails, out int count);

		/// <summary>
		/// Запрос деталей события
		/// </summary>
		/// <param name="id">Идентификатор события</param>
		IEnumerable<DetectorEventDetails.Detail> QueryDetectorEventDetails(Guid id);
	}
}
