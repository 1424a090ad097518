/*
 * Lists every relay state control the manager knows about as a row of a data table bound to a
 * grid, and converts between those rows and a RelayControlConfig. The constructor builds the rows,
 * ConfigToWindow overlays saved settings onto them by uid, and WindowToConfig reads all rows back
 * out, so the rows must exist before a configuration is shown. The grid edits the rows through its
 * binding source, and cell edits call RaiseConfigChanged to mark the configuration as unsaved.
 */
using System ; 
using System.Data ; 
using System.Collections ;
using System.Collections.Generic ;
using System.Windows.Forms ; 
using ConfiguratorInterface ; 


namespace RELAY_CONFIGURATOR
{
  /// <summary>
  /// Configurator of RelayControl class modules. This configurator lists the available relay state controls
  /// and allows enabling every control and setting its caption and tooltip.
  /// </summary>
 	public partial class RelayConfigurator : BasicXmlConfigurator<RelayControlConfig>
	{
    private string UID;

    /// <summary>
    /// Creates new instance of this object.
    /// </summary>
    /// <param name="manager">Provider of the objects and services</param>
    /// <param name="UID">UID of the controlled object</param>
    public RelayConfigurator(IManager manager, string UID)
    {
      this.UID = UID;
      // Must run before the loop, because it creates relayDataSet, which the rows below are added
      // to.
      InitializeComponent();
      foreach(IObjectInfo info in manager.FindObjects("RelayStateControl", ""))
      {
        Offers.StateControl offer = info.offer<Offers.StateControl>();
        // Each row starts disabled with an empty caption and tooltip. The relay text joins the
        // object name and the offer id, so an object named Board offering id 3 shows as "Board 3".
        // Connector and default state come from the offer, and the user cannot edit them.
        relayDataSet.relayDataTable.AddrelayDataTableRow(false, info.uid, info.name + " " + offer.id, "", "", offer.connector, offer.defaultState);
      }
    }

    /// <summary>
    /// Displays configuration in the main window. This function is called immediately after loading new object configuration
    /// and also when is object restored from the server after exception occurred during submitting the object configuration.
    /// It's not called after submitting one's configuration, so this function doesn't discard other objects' changes 
    /// made in configuration window.
    /// </summary>
    /// <param name="config">Object containing control configuration for buttons</param>
    protected override void ConfigToWindow(RelayControlConfig config)
    {
      for(int i = 0; i < config.contacts.Length; ++i)
      {
        // Rows.Find searches the table's primary key. A saved contact whose uid matches no
        // discovered relay is ignored, and a relay missing from the config keeps its constructor
        // defaults.
        DataRow dr = relayDataSet.relayDataTable.Rows.Find(config.contacts[i].uid);
        if(dr != null)
        {
          dr["checkColumn"] = config.contacts[i].enabled;
          dr["captionColumn"] = config.contacts[i].caption;
          dr["tooltipColumn"] = config.contacts[i].tooltip;
        }
      }
    }

    /// <summary>
    /// Creates configuration object from state of the form.
    /// collected from the user. <code>Validate</code> is not necessary to call.
    /// </summary>
    /// <param name="dependencies">(Out) List of other objects which must exist on devices in order to allow successful configuration of this object</param>
    /// <param name="offers">(Out) Services offered by this object for other objects</param>
    /// <param name="licensedFeatures">(Out) Features provided by this object</param>
    /// <returns></returns>
    protected override RelayControlConfig WindowToConfig(IList<string> dependencies, 
        IList<ServiceOffer> offers, 
        Dictionary<string, int> licensedFeatures)
    {
      RelayControlConfig res = new RelayControlConfig() ;
      // Holds one contact per row, disabled rows included, so the saved array lists every
      // discovered relay in table order.
      res.contacts = new ContactConfig[relayDataSet.relayDataTable.Rows.Count] ;
      int i = 0 ;
      foreach(DataRow dr in relayDataSet.relayDataTable.Rows)
      {
        res.contacts[i] = new ContactConfig() ;
        res.contacts[i].enabled = (bool)dr["checkColumn"] ;
        res.contacts[i].uid = (string)dr["uidColumn"] ;
        res.contacts[i].caption = (string)dr["captionColumn"] ;
        res.contacts[i].tooltip = (string)dr["tooltipColumn"] ;
        res.contacts[i].connector = (string)dr["connectorColumn"] ;
        res.contacts[i].defaultState = (bool)dr["defaultStateColumn"] ;
        i++ ;
      }
      return res ;
    }

    /// <summary>
    /// Notifies the owner of this configurator that it contains unsaved data.
    /// </summary>
    /// <param name="sender">Object calling this function</param>
    /// <param name="e">Event arguments</param>
    private void OnChanged(object sender, EventArgs e)
    {
      RaiseConfigChanged(true);
    }

    /// <summary>
    /// Notifies the owner of this configurator that it contains unsaved data.
    /// </summary>
    /// <param name="sender">Object calling this function</param>
    /// <param name="e">Event arguments</param>
    private void buttonsGrid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
    {
      // A negative index points at a header cell rather than data, so no change is reported.
      if(e.ColumnIndex < 0 || e.RowIndex < 0) return ;
      RaiseConfigChanged(true) ;
    }

    /// <summary>
    /// Handles the committing of a button change.
    /// </summary>
    /// <param name="sender">Object calling this function</param>
    /// <param name="e">Event arguments</param>
    private void buttonsGrid_CurrentCellDirtyStateChanged(object sender, EventArgs e)
    {
      // A check box edit stays pending until the cell loses focus. Committing as soon as the cell
      // turns dirty raises CellValueChanged at once, so the row and the unsaved flag update on the
      // click itself. The indexes refer to the grid's column collection, where 0 is the check box
      // and 2 is the relay text.
      if (buttonsGrid.CurrentCell.ColumnIndex == 0 || buttonsGrid.CurrentCell.ColumnIndex == 2) // checkbox / relay
      {  // commit edits for checkboxes
        if (buttonsGrid.IsCurrentCellDirty)
        {
          buttonsGrid.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }
      }
    }
  }

}
