/*
 * A disposable controller for playback built by IVideoComponent.CreateTimeCompressor. It exposes
 * the camera, archive, VMDA source and the two ports, and has Resume, Pause and AdvanceFrame
 * controls.
 */
using System;
using garvito.ngp.BusinessLayer.Archive;
using garvito.ngp.mmss.Monitor;

namespace garvito.ngp.BusinessLayer
{
	////////////////////////////////////////////////////////////////////////////////

    public interface ITimeCompressorController : IDisposable
	{
        IVideoComponent Camera { get; }
        IArchiveDataSource Archive { get; }
        IVmdaSource VmdaSource { get; }

        int VideoPort { get; }
        int VmdaPort { get; }

	    void Resume();
		void Pause();
		void AdvanceFrame();

        void SetRenderingParams(int width, int height, int texture);
        /// <summary>
        /// This overload also takes the video and VMDA ports, the values that VideoPort and
        /// VmdaPort expose.
        /// </summary>
        void SetRenderingParams(int width, int height, int texture, int videoPort, int vmdaPort);
	}

	////////////////////////////////////////////////////////////////////////////////
}
