using System;
using garvito.ngp.BusinessLayer;
using garvito.ngp.BusinessLayer.Impl;
using omg.org.CosNaming;
using garvito.ru.MMSS;
using System.Collections.Generic;
using garvito.ngp.mmss.Monitor;
using garvito.ru.MMSS.MonitorR;
using System.Collections;
using Ch.Elca.Iiop.Idl;

/// <summary>
/// IsReverse answers false and AddBreakpoint answers 0 whatever was passed, and the handler given
/// to AddBreakpoint is never called.
/// </summary>
internal class FakeArchiveGroup : ArchiveGroup
{
    #region ArchiveGroup Members

    public void AddByObjref(ConnectByObjref[] cs)
    {
           
    }

    #endregion

    #region TransientGroup Members

    public void Advance()
    {
    }

    public void Destroy()
    {
    }

    public bool IsReverse()
    {
        return false;
    }

    public void RemoveBreakpoint(int id)
    {
    }

    public int AddBreakpoint(string timestamp, GroupEventHandler handlerBreakpoint)
    {
        return 0;
    }

    public void SetPlaybackSpeed(short speedMul, short speedDiv)
    {
    }

    #endregion

    #region Group Members

    public Monitor Parent
    {
        get { return null; }
    }

    #endregion
}

internal class FakeMonitor : Monitor

{
    #region Monitor Members

    /// <summary>
    /// Disconnected, Live and CreateJitterGroup all return null, so code that reaches them through
    /// this monitor gets no group object.
    /// </summary>
    public Group Disconnected
    {
        get { return null; }
    }

    public LiveGroup Live
    {
        get { return null; }
    }

    public short PortsCount
    {
        get { return 0; }
    }

    public JitterGroup CreateJitterGroup(int msLowerBound, int msUpperBound)
    {
        return null;
    }

    /// <summary>
    /// The reverse flag is ignored; the returned group still reports IsReverse as false.
    /// </summary>
    public ArchiveGroup CreateArchiveGroup(bool reverse)
    {
        return new FakeArchiveGroup();
    }

    public float GetFramerate(short portIndex)
    {
        return 0;
    }

    public PortParams.Params GetPortParams(short portIndex)
    {
        return new PortParams.Params();
    }

    public void SetPortParams(short portIndex, PortParams.Params ps)
    {
    }

    #endregion
}

internal class FakeMonitorContainer : IMonitorContainer
{
    /// <summary>
    /// Assigned once per container, so Controller returns the same FakeMonitor on every read.
    /// </summary>
    Monitor _monitor;
    public FakeMonitorContainer()
    {
        _monitor = new FakeMonitor();
    }

    #region IMonitorContainer Members

    public void Render()
    {
    }

    public RenderingResults<SVideoRenderingResults> ResultsVideo
    {
        get { return null; }
    }

    public RenderingResults<SAppDataRenderingResults> ResultsAppData
    {
        get { return null; }
    }

    public Monitor Controller
    {
        get { return _monitor; }
    }

    public byte[] RenderQueryRenewed()
    {
        return null;
    }

    public void SetViewRenderingParams(short view, short width, short height, int texture)
    {
    }

    public ulong LastRenderedSampleTime(int portIndex)
    {
        return 0;
    }

    public garvito.ru.MMSS.Export.Session CreateExportSession()
    {
        return null;
    }

    public Endpoint Compress(Endpoint vmda, uint maxObjects)
    {
        return null;
    }

    public Endpoint Merge(IEnumerable<StorageSource> sources, DateTime beginTime, bool isReverse)
    {
        return null;
    }

    #endregion

    #region IDisposable Members

    public void Dispose()
    {
    }

    #endregion
}

internal class FakeSourceToMonitorBinding : SourceToMonitorBinding
{
    /// <summary>
    /// Each binding gets its own fresh container; viewport and liveAddress go to the base
    /// constructor unchanged.
    /// </summary>
    public FakeSourceToMonitorBinding(int viewport, string liveAddress)
        : base(new FakeMonitorContainer(), viewport, liveAddress)
    { }

    /// <summary>
    /// Returns null, so anything that asks this binding for a playback controller receives no
    /// object.
    /// </summary>
    public override IPlaybackController PlaybackController
    {
        get 
        { 
            return null; 
        }
    }
}
