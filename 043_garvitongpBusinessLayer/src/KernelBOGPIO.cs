using Drarerex.Ngp.BusinessLayer.Configuration;

namespace garvito.ngp.BusinessLayer
{
	public enum FrameStartPosition
	{
		NearestKeyFrame,
		CurrentPosition,
		OneFrameBack
	}

	public enum ArchiveIteratorState
	{
		NotConnected,
		Playing,
		Paused
	}
}
