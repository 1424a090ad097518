/*
 * The heat-map builder's unit (written from 044's HeatMapBuilderService and VmdaDatabase): the node's one
 * HeatMapBuilder object keeps the VMDA sources it builds heat maps of, one name a line in the value "Sources".
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel
{
    using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;

    public class HeatMapBuilderUnit : ServiceUnit
    {
        public HeatMapBuilderUnit(string id, ConfiguratorInterface.IAdminHelper adminHelper, bool isNew) : base(id, adminHelper, isNew) { }

        public IList<string> Sources
        {
            get { return GetValue("Sources", string.Empty).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).ToList(); }
            set { SetValue("Sources", string.Join("\n", value)); }
        }
    }
}
