/*
 * The rows the relay configurator's grid edits, one per relay state control, found by the relay's
 * uid: whether its button is shown, its text in the list, the button's caption and tooltip, and the
 * event supplier and default state its offer gives.
 */
using System.Data;


namespace RELAY_CONFIGURATOR
{
  /// <summary>
  /// Data set of the relay configurator: the one table <c>relayDataTable</c>.
  /// </summary>
  public class RelayDataSet : DataSet
  {
    public RelayDataSet()
    {
      relayDataTable = new RelayDataTable();
      Tables.Add(relayDataTable);
    }

    public RelayDataTable relayDataTable { get; private set; }

    /// <summary>
    /// Relays by uid (the primary key), in the column names the grid binds.
    /// </summary>
    public class RelayDataTable : DataTable
    {
      public RelayDataTable() : base("relayDataTable")
      {
        Columns.Add("checkColumn", typeof(bool));
        DataColumn uid = Columns.Add("uidColumn", typeof(string));
        Columns.Add("relayColumn", typeof(string));
        Columns.Add("captionColumn", typeof(string));
        Columns.Add("tooltipColumn", typeof(string));
        Columns.Add("connectorColumn", typeof(string));
        Columns.Add("defaultStateColumn", typeof(bool));
        PrimaryKey = new[] { uid };
      }

      public DataRow AddrelayDataTableRow(bool checkColumn, string uidColumn, string relayColumn, string captionColumn,
        string tooltipColumn, string connectorColumn, bool defaultStateColumn)
      {
        return Rows.Add(checkColumn, uidColumn, relayColumn, captionColumn, tooltipColumn, connectorColumn, defaultStateColumn);
      }
    }
  }
}
