using System.Collections.Generic;

using Drarerex.Ngp.BusinessLayer.Configuration;


namespace garvito.ngp.BusinessLayer
{
#if false // a repeat of SourcesChangedDelegate; the build uses the one in BusinessLayerTypes.cs
	public delegate void SourcesChangedDelegate( IEnumerable<string> newSources );
#endif

	/// <summary>
	/// Represents a vmda database service.
	/// </summary>
	public interface IVmdaDatabase : IServiceComponent
	{
		IEnumerable<IVmdaSource> Sources { get; }

        event SourcesChangedDelegate OnSourcesAdded;

        event SourcesChangedDelegate OnSourcesRemoved;
		
		IEnumerable<VmdaSchema> Schemas { get; }

        IQueryResultsIterator Query(IVmdaSource source, string schemaId, TimeRange timeRange, string condition, string language);

        bool BuildHeatMap(IVmdaSource source, string schemaId, TimeRange timeRange, string condition, string language, out int[] heatMap);

        bool Cleanup(IVmdaSource source, string schemaId);
        bool Cleanup(string source, string schemaId);
	    void AddSource(string source);
	}
}
