/*
 * XML-serializable root holding event sink, source and database names and rule groups, each
 * defaulting to empty rather than null.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace garvito.ngp.BusinessLayer.Impl.ServerSide
{
	[XmlRoot]
	public class NvrLogicConfiguration
	{
		public string EventSink = String.Empty;
		public string EventSource = String.Empty;
		public string EventDatabase = String.Empty;
		public List<RulesGroup> Groups = new List<RulesGroup>();
    }
}
