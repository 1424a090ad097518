/*
 * Depth-mask event configuration: a Detector2BaseEvent exposed as IDepthMask that adds no members
 * and passes its name to the base.
 */
using System;
using System.Xml.Serialization;
using Drarerex.Ngp.BusinessLayer.Configuration;
using garvito.ngp.Common.Config;
using Drarerex.Ngp.BusinessLayer.Configuration.ConfigurationElements;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class DepthMask : Detector2BaseEvent, IDepthMask
    {
        public DepthMask(String name)
            : base(name)
	    {
	    }
    };
}
