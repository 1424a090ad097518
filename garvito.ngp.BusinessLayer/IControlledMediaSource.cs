/*
 * Exposes the media endpoint, state control and media file names of a source.
 */
namespace garvito.ngp.BusinessLayer
{
	public interface IControlledMediaSource
	{
		string MediaEndpoint { get; }
		string StateControl { get; }
		string MediaFile { get; }
	}
}
