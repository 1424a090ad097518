/*
 * Shows a drop-down of services bound to a ServiceTable so the user picks exactly one. The
 * Services setter rebuilds the table and then reselects the previously chosen service by its id.
 * Ids are passed through an optional RelativeNamesConverter: Unqualify when read and Qualify when
 * written, so InitNameConverter must be called before ids are used for the relative form to apply.
 * With AllowEmpty, row 0 is read as "no service" and maps to DefaultUID. AllowEmpty and ExceptUID
 * reach the table only when Services is assigned, so they must be set before it.
 */
using System;
using System.Windows.Forms;
using garvito.ngp.Common;

namespace ConfiguratorInterface
{
	/// <summary>
	/// Combobox for single selection from set of given services.
	/// </summary>
	public class ServiceSelectBox : ComboBox
	{
		ServiceTable table = new ServiceTable();

		bool allowEmpty = false;
		/// <summary>
		/// Determines whether or not to allow selection of no services
		/// </summary>
		[System.ComponentModel.DefaultValue(false)]
		public bool AllowEmpty
		{
			get { return allowEmpty; }
			set	{ allowEmpty = value; }
		}

		string exceptUID = "";
		/// <summary>
		/// Allows to exclude from selection services with object id
		/// starting with this string.
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		public string ExceptUID
		{
			get { return exceptUID; }
			set { exceptUID = value; }
		}

		string defaultUID = "";
		/// <summary>
		/// Allows to set default service id, 
		/// e.g. id of NoneService for the service type being selected.
		/// Has sense only when AllowEmpty is true.
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		public string DefaultUID
		{
			get { return defaultUID; }
			set { defaultUID = value; }
		}

		/// <summary>
		/// Service list for this control.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public IObjectInfo[] Services
		{
			set
			{
				// The current id is read before the table is rebuilt so the same service can be
				// selected again; if it is gone, the SelectedServiceId setter finds nothing and
				// leaves the selection as binding left it.
				string selectedServiceId = SelectedServiceId;
				table.SetServices(value, allowEmpty, exceptUID);
				// The table is the same object on every call, so it is unbound first; assigning it
				// again is then a real change of DataSource and the items are rebuilt from the new
				// rows.
				DataSource = null;
				this.DisplayMember = "Name";
				this.ValueMember = "Object";
				DataSource = table;
				SelectedServiceId = selectedServiceId;
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public ServiceSelectBox()
		{
			// DropDownList forbids typed text, so the shown text always belongs to an item.
			DropDownStyle = ComboBoxStyle.DropDownList;
			this.DisplayMember = "Name";
			this.ValueMember = "Object";

		}

		RelativeNamesConverter cvt = null;

		/// <summary>
		/// Provides relative names converter instance for fully qualified object ids.
		/// </summary>
		/// <remarks>This method shall be called for every Configurator or Control used in case
		/// if this control is used to represent relation to another service
		/// </remarks>
		/// <param name="cvt">Converter instance to use in this control</param>
		public void InitNameConverter(RelativeNamesConverter cvt)
		{
			this.cvt = cvt;
		}

		/// <summary>
		/// Provides relative names converter instance for object uid.
		/// </summary>
		/// <remarks>This method shall be called for every Configurator or UiObject implemented
		/// in case if this control is used to represent relation to another service
		/// </remarks>
		/// <param name="localObjectUid">Uid of object being configured</param>
		public void InitNameConverter(string localObjectUid)
		{
			cvt = new RelativeNamesConverter(localObjectUid);
		}

		/// <summary>
		/// Single selection UID property.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.ReadOnly(true)]
		public string SelectedServiceId
		{
			get
			{
				// Row 0 counts as empty only when AllowEmpty is on and there are items; a null
				// SelectedValue, as with nothing selected, also yields DefaultUID. Example:
				// AllowEmpty true, DefaultUID "none", row 0 selected gives "none".
				if ((allowEmpty && SelectedIndex == 0 && Items.Count > 0)
					|| SelectedValue == null)
				{
					return defaultUID;
				}
				string s = ((IObjectInfo)SelectedValue).uid;
				// With a converter, the stored qualified uid is returned relative to the
				// configured object.
				return cvt == null ? s : cvt.Unqualify(s);
			}
			set
			{
				// With AllowEmpty, writing DefaultUID selects the empty row instead of searching
				// the table.
				if (allowEmpty && value == defaultUID)
				{
					SelectedIndex = 0;
					return;
				}
				
				// A relative id is qualified before the lookup so it can match the table's uids;
				// an id that is not found leaves the selection unchanged.
				IObjectInfo svc = table.FindService(cvt == null ? value : cvt.Qualify(value));
				
				if (svc != null)
					SelectedValue = svc;
			}
		}

		/// <summary>
		/// Single selection property.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public IObjectInfo SelectedService
		{
			get {
				// The empty row gives null rather than its bound item.
				if (allowEmpty && SelectedIndex == 0 && Items.Count > 0)
					return null;
				if (SelectedValue != null)
					return (IObjectInfo)SelectedValue;
				return null; 
			}
		}

	}
}
