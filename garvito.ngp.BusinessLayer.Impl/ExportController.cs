/*
 * Wraps an export Session and its parameter object behind IExportController. Quality, Codec and
 * SubtitleFormat only change the held parameters. Nothing reaches the session until Start, which
 * first turns null string fields into empty strings. State and LastFrame ask the session again on
 * each read. Session exceptions are rethrown as ExportError, except the already-started and
 * not-started cases, which get their own types. Dispose tears down the session and every source
 * endpoint, ignoring failures one object at a time.
 */
namespace garvito.ngp.BusinessLayer.Impl
{
    #region

    using global::System;
    using global::System.Collections.Generic;
    using global::garvito.ru.MMSS;
    using global::garvito.ru.MMSS.Export;
    using global::garvito.ngp.BusinessLayer;
    using global::garvito.ngp.Common;
    using Session_package = global::garvito.ru.MMSS.Export.Session_package;

    #endregion

    internal class ExportController : IExportController, IDisposable
    {
        private Session _session;
        /// <summary>
        /// Changed by the setters, sent to the session only at Start; its Sources are also
        /// destroyed by Dispose.
        /// </summary>
        private Session_package.SParams _params;

        public ExportController(Session session, Session_package.SParams ps)
        {
            _session = session;
            _params = ps;
        }

        #region IExportController Members

        public void Quality(int video, int audio)
        {
            _params.VideoCompression = video;
            _params.AudioCompression = audio;
        }

        public void Codec(string video, string audio)
        {
            _params.VideoCodec = video;
            _params.AudioCodec = audio;
        }

        public string SubtitleFormat
        {
            set { _params.SubtitleFormat = value; }
        }

        public EExportControllerState State
        {
            get
            {
                try
                {
                    return Convert(_session.State);
                }
                catch (Exception x)
                {
                    throw new ExportError(x.Message);
                }
            }
        }

        public DateTime LastFrame
        {
            get
            {
                try
                {
                    string value = _session.LastFrame;
                    // A null or empty value means no frame has been reported yet, so it becomes
                    // DateTime.MinValue instead of being parsed.
                    if (string.IsNullOrEmpty(value))
                    {
                        return DateTime.MinValue;
                    }
                    return Utils.ParsePosixTime(value);
                }
                catch (Exception x)
                {
                    throw new ExportError(x.Message);
                }
            }
        }

        public void Start(TimeSpan wait)
        {
            // These four fields are passed through Correct so the session never receives null in
            // them.
            Correct(ref _params.EndTime);
            Correct(ref _params.VideoCodec);
            Correct(ref _params.AudioCodec);
            Correct(ref _params.SubtitleFormat);

            try
            {
                // The cast truncates toward zero, so a 2.9-second wait is sent as 2 and anything
                // under one second as 0.
                _session.Start(_params, (int) wait.TotalSeconds);
            }
            catch (Session_package.XAlreadyStarted)
            {
                throw new AlreadyStarted();
            }
            catch (Exception x)
            {
                throw new ExportError(x.Message);
            }
        }

        public void Stop()
        {
            try
            {
                _session._Stop();
            }
            catch (Session_package.XNotStarted)
            {
                throw new NotStarted();
            }
            catch (Exception x)
            {
                throw new ExportError(x.Message);
            }
        }

        public void Dispose()
        {
            // Both helpers ignore their own exceptions, so a failing session teardown does not
            // stop the endpoints from being destroyed.
            Destroy(_session);
            Destroy(_params.Sources);
        }

        #endregion IExportController Members

        private static void Correct(ref string value)
        {
            if (value == null)
            {
                value = string.Empty;
            }
        }

        /// <summary>
        /// Only the three listed states are mapped; every other value, including any added later,
        /// reports NotStarted.
        /// </summary>
        private static EExportControllerState Convert(Session_package.EState value)
        {
            switch (value)
            {
                case Session_package.EState.SS_Exporting:
                    return EExportControllerState.Exporting;

                case Session_package.EState.SS_Finalizing:
                    return EExportControllerState.Finalizing;

                case Session_package.EState.SS_Stopped:
                    return EExportControllerState.Stopped;
            }
            return EExportControllerState.NotStarted;
        }

        /// <summary>
        /// A null session is skipped, and any exception from Destroy is discarded.
        /// </summary>
        private static void Destroy(Session session)
        {
            try
            {
                if (session != null)
                {
                    session.Destroy();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Each endpoint is destroyed in its own try block, so one failure does not stop the rest.
        /// </summary>
        private static void Destroy(IEnumerable<Endpoint> eps)
        {
            foreach (Endpoint ep in eps)
            {
                try
                {
                    ep.Destroy();
                }
                catch
                {
                }
            }
        }
    }
}
