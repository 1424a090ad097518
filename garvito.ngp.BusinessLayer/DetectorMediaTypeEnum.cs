/*
 * Names the kind of media a detector works on, as IDetector2.MediaType reports it.
 */
using Drarerex.Ngp.BusinessLayer.Configuration;

namespace garvito.ngp.BusinessLayer
{
	public enum DetectorMediaTypeEnum
	{
		Video,
		Audio,
		VideoSource
	}
}
