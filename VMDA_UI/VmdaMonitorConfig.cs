/*
 * XML-serialized settings under a configuration root; elements missing from the XML keep these
 * initializer values.
 */
using System.Xml.Serialization;

namespace VMDA_UI
{
	[XmlRoot("configuration")]
	public class VmdaMonitorConfig
	{
		public bool enableConsole = false;
		public string database = "";
		public string monitor = "";
		public int timeStep = 24;
		public int timeStepCovering = 15;
		
		public VmdaMonitorConfig()
		{
		}
	}
}
