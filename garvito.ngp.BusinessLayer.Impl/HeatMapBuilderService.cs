using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using ConfiguratorInterface;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ru.heatMap;

namespace garvito.ngp.BusinessLayer.Impl
{
    /// <summary>
    /// The node's heat map builder: keeps in its unit the VMDA sources the VMDA databases hold
    /// and builds heat maps through the HeatMapBuilder servant.
    /// </summary>
    internal class HeatMapBuilderService : ServiceComponent<HeatMapBuilderUnit>, IHeatMapBuilder
    {
        private readonly Robust<HeatMapBuilder> _builder;
        private readonly RelativeNamesConverter _cvt;

        public HeatMapBuilderService(Host host, string accessPoint)
            : base(host, accessPoint, new garvito.ngp.Common.Lazy<HeatMapBuilderUnit>(() => new HeatMapBuilderUnit(accessPoint, host.AdminHelper, false)))
        {
            _cvt = new RelativeNamesConverter(Name);
            _builder = new Robust<HeatMapBuilder>(() => HostImpl.AdminHelper.ResolveObject(Name) as HeatMapBuilder);
        }

        public Robust<HeatMapBuilder> Builder { get { return _builder; } }

        /// <summary>Follows the sources of a VMDA database's unit.</summary>
        internal void vmdaSourcesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (string s in e.OldItems)
                    RemoveSource(s);
            if (e.NewItems != null)
                foreach (string s in e.NewItems)
                    AddSource(s);
        }

        public void AddSource(string source)
        {
            var sources = Unit.Value.Sources;
            if (sources.Contains(source))
                return;
            sources.Add(source);
            Unit.Value.Sources = sources;
        }

        public void AddSource(string source, int width, int height)
        {
            AddSource(source);
        }

        public void RemoveSource(string source)
        {
            var sources = Unit.Value.Sources;
            if (sources.Remove(source))
                Unit.Value.Sources = sources;
        }

        public bool BuildHeatMap(string source, TimeRange timeRange, out int[] heatMap)
        {
            bool result = false;
            MaskCell[] mask = null;
            string sourceName = _cvt.Unqualify(source),
                timeBegin = timeRange.Begin.ToPosixString(),
                timeEnd = timeRange.End.ToPosixString();

            _builder.ExecuteMethod(builder =>
            {
                result = builder.BuildHeatmap(sourceName, timeBegin ?? string.Empty, timeEnd ?? string.Empty, new MaskSize_t(), out mask);
            },
            e => Log.Error(e, "Can't build heatmap for '{0}' on heatmap builder {1}", sourceName, Name));

            heatMap = mask != null ? mask.Select(p => p.count).ToArray() : new int[0];
            return result;
        }

        /// <summary>The servant builds heat maps of one source only.</summary>
        public bool BuildEventsHeatMap(TimeRange timeRange, IEnumerable<SearchFilter> filters, out int[] heatMap)
        {
            throw new NotSupportedException("The heatmap builder builds heat maps of one source");
        }

        protected override void OnConfigurationRemoved()
        {
            Log.Warn("Should never be removed!");
        }
    }
}
