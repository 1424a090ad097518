/*
 * Holds one relay's saved settings. The string fields default to empty, so a new contact never
 * carries null text.
 */
using System.Windows.Forms;
using System.Xml.Serialization;


namespace RELAY_CONFIGURATOR
{
  /// <summary>
  /// Contains configuration of a single button
  /// </summary>
  public class ContactConfig
  {
    public bool enabled ;
    public bool defaultState;
    public string uid = "" ;
    public string connector = "" ;
    public string caption = "";
    public string tooltip = "";
  }
}
