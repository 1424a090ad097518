/*
 * The contract a monitor container offers its hosts: render and read per-viewport results, query
 * and forget last-rendered times, and reach the monitor controller. It also covers starting
 * export, time-compression, merge and track-history work, either by object reference strings or by
 * access points. It extends IDisposable because implementations hold native resources.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using garvito.ru.MMSS;

namespace garvito.ngp.mmss.Monitor
{
    public interface IMonitorContainer : IDisposable
    {
        void Render();

        RenderingResults<SVideoRenderingResults> ResultsVideo { get; }
        RenderingResults<SAppDataRenderingResults> ResultsAppData { get; }
        RenderingResults<STextRenderingResults> ResultsTextData { get; }

        garvito.ru.MMSS.MonitorR.Monitor Controller { get; }

        KeyValuePair<ulong, DateTime> LastRenderedSampleTime(int portIndex);
        ulong AnyLastRenderedSampleTime();
        void FreeLastRenderedSampleTime(int portIndex);
        garvito.ru.MMSS.Export.Session CreateExportSession();

        /// <summary>
        /// Each endpoint returned by a Compress method should be handed back through
        /// ReleaseTimeCompressor.
        /// </summary>
        Endpoint CompressByIOR(StorageSource vmdaStorageSource, string archiveSourceIOR, uint maxObjects, DateTime startTime, DateTime stopTime, TrackData[] trackIds);
        Endpoint CompressByAccessPoint(string vmdaStorageSourceAP, string archiveSourceAP, uint maxObjects, DateTime startTime, DateTime stopTime, TrackData[] trackIds);
        void ReleaseTimeCompressor(Endpoint tc);

        StorageEndpoint Merge(IEnumerable<StorageSource> sources, DateTime beginTime, EStartPosition position, bool isReverse);
        garvito.ru.MMSS.MonitorR.EndpointRef Merge(IEnumerable<String> storageSourceAPs, DateTime beginTime, EStartPosition position, bool isReverse);

        void EnableHWDecoding(bool enable);
        void GetTrackHistoryByIOR(string[] vmdaSourcesIOR, int sourcesCount, uint trackId, DateTime startTime, ref TrackFrame[] frames);

        void GetTrackHistoryByAccessPoints(string[] vmdaSourcesAccessPoints, int sourcesCount, uint trackId, DateTime startTime, ref TrackFrame[] frames);
    }
}
