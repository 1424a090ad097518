using System.Windows.Forms;
using System.Xml.Serialization;


namespace RELAY_CONFIGURATOR
{
  /// <summary>
  /// Contains configuration of softswitch module of 'RelayControl' type.
  /// </summary>
  public class RelayControlConfig
  {
    /// <summary>
    /// configuration of every button
    /// </summary>
    [XmlArray("relay"), XmlArrayItem("contact")]
    public ContactConfig[] contacts = new ContactConfig[0];
  }
}
