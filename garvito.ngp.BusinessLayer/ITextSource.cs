/*
 * A media source that adds a consumer string and its parent device component. Archive and binding
 * members come from IMediaSource.
 */
using garvito.ngp.Common;

namespace garvito.ngp.BusinessLayer
{
	////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Represents a media source.
    /// </summary>
	public interface ITextSource : IMediaSource
    {
		string Consumer { get; }
        IDeviceComponent ParentComponent { get; }
	}
}
