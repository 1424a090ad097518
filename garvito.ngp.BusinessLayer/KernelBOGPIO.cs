/*
 * Lists where a frame step starts in the archive, and the states an archive iterator reports,
 * numbered from 0.
 */
using Drarerex.Ngp.BusinessLayer.Configuration;

namespace garvito.ngp.BusinessLayer
{
	public enum FrameStartPosition
	{
		NearestKeyFrame,
		CurrentPosition,
		OneFrameBack,
		Auto,
		Frame,
		Key,
		seekToClosestRandomAccessPoint,
		seekToPreviousRandomAccessPoint
	}

	public enum ArchiveIteratorState
	{
		NotConnected,
		Playing,
		Paused,
		NotViewed,
		Viewed
	}
}
