/*
 * Business-layer API types that 043's interfaces and 044's implementations name and no file declared,
 * written from those implementations and their callers.
 */
using System;
using System.Collections.Generic;

namespace garvito.ngp.BusinessLayer
{
    public interface IMacroAbortRule { }

    /// <summary>The base of the time compressor's errors.</summary>
    public class TimeCompressorError : Exception
    {
        public TimeCompressorError() { }
        public TimeCompressorError(string message) : base(message) { }
        public TimeCompressorError(string message, Exception inner) : base(message, inner) { }
    }

    public interface ISceneDescription : INamedComponent { }
    public interface IHumanBone : INamedComponent { }
    public interface IDepthMask : INamedComponent { }
    public interface ITemperatureMatrix : INamedComponent { }

    /// <summary>A service that searches live video for faces or plates from lists.</summary>
    public interface IOnlineSearcher { }

    public interface INTPSynchronizer : IServiceComponent { }
    public interface IWebServer : IServiceComponent { }
}

namespace garvito.ngp.BusinessLayer.SharedKeyValue
{
    public enum EChange { add, Commit = add, delete, modify, Changed = modify }

    public class RecordChangedEventArgs : EventArgs
    {
        public RecordChangedEventArgs(string key, EChange change, string revision)
        {
            Key = key;
            Change = change;
            Revision = revision;
        }

        public string Key { get; private set; }
        public EChange Change { get; private set; }
        public string Revision { get; private set; }
    }

    /// <summary>Records kept by key in the domain's shared database, each with its revision.</summary>
    public interface IStorage
    {
        IEnumerable<Record> Get(IEnumerable<string> keys);
        IEnumerable<Record> GetIfChanged(IEnumerable<RecordInfo> recInfo);
        IEnumerable<Record> Get();
        IEnumerable<RecordInfo> GetRevisions(IEnumerable<string> keys);
        IEnumerable<RecordInfo> Commit(IEnumerable<Record> set, IEnumerable<RecordInfo> remove);
        IEnumerable<string> GetNames(bool stopOnSeparator);
        bool IsEmpty();
        event EventHandler<RecordChangedEventArgs> RecordChanged;
    }
}

namespace garvito.ngp.BusinessLayer.ClusterDiscovery
{
    /// <summary>None of the cluster's discovery services could be asked for its nodes.</summary>
    public class DiscoveryFailedException : Exception
    {
        public DiscoveryFailedException(string message, Exception inner) : base(message, inner) { }
    }
}
