/*
 * Switches a player between live video, an archive iterator and the disconnected state.
 */
using Drarerex.Ngp.BusinessLayer;

namespace garvito.ngp.BusinessLayer
{
	public interface IPlaybackController
	{
		void ConnectLive();
		void ConnectArchive(IArchiveIterator archiveIterator);
		void Disconnect();
	}
}
