/*
 * Extends INotifier with a busy flag, a sink endpoint and the audio sources. It can also grab
 * microphone audio.
 */
using System;
using Drarerex.Ngp.BusinessLayer.Configuration;

namespace garvito.ngp.BusinessLayer
{
    ////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Represents a device speaker.
    /// </summary>
    public interface ISpeaker : INotifier
    {
        bool IsBusy { get; }
        /// <summary>
        /// Returns an IDisposable handle for the grab, identified by a device id and a sensitivity
        /// value.
        /// </summary>
        IDisposable GrabAudioFromMicrophone(int deviceId, int sensitivity);
        string SinkEndpoint { get; }
        IControlledMediaSource[] AudioSources { get; }
    }
}
