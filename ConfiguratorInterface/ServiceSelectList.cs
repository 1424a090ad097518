/*
 * Shows services as a checked list so that several can be chosen. Item i displays svcs[i].name and
 * svcs[i] holds that service, so Items and svcs must stay index-aligned. The Services setter drops
 * services whose uid starts with ExceptUID, rebuilds both lists together, and re-checks the ids
 * that were checked before. Ids leave through the converter's Unqualify and enter through Qualify,
 * so InitNameConverter belongs before ids are read or written.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using garvito.ngp.Common;

namespace ConfiguratorInterface
{
	/// <summary>
	/// List box for multiple selection from set of given services.
	/// </summary>
	public class ServiceSelectList : CheckedListBox
	{
		private RelativeNamesConverter cvt = null;
		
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
		/// Multiple selection property.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public IEnumerable<IObjectInfo> SelectedServices
		{
			get
			{
				// Checked indices index svcs directly because items were added in the same order
				// as svcs.
				foreach (int ndx in CheckedIndices)
					yield return svcs[ndx];
			}
		}
		
		/// <summary>
		/// Multiple selection property. UIDs are unqualified in this enumeration.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public IEnumerable<string> SelectedServiceIds
		{
			get
			{
				foreach (int ndx in CheckedIndices)
					yield return cvt != null ? cvt.Unqualify(svcs[ndx].uid) : svcs[ndx].uid;
			}
			set
			{
				// A null sequence is treated as empty, which unchecks every item.
				if (value == null)
				{
					value = new string[0];
				}
					
				List<string> uids = new List<string>();
				if (cvt == null)
				{
					// Without a converter, a List<string> argument is used as it is; any other
					// sequence is copied so Contains can be called on it.
					uids = value as List<string>;
					if (uids == null)
						uids = new List<string>(value);
				}
				else
				{
					// Each relative id is qualified so it can be compared with the uids held in
					// svcs.
					foreach (string uid in value)
					{
						uids.Add(cvt.Qualify(uid));
					}
				}

				// Every item is set, so items whose uid is not in the argument become unchecked,
				// and ids with no matching item are ignored.
				for (int ndx = 0; ndx < Items.Count; ++ndx)
					SetItemChecked(ndx, uids.Contains(svcs[ndx].uid));
			}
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

		IObjectInfo[] svcs = null;

		/// <summary>
		/// Service list for this control.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public IObjectInfo[] Services
		{
			set
			{
				// The checked ids are taken before Items.Clear so they can be reapplied
				// afterwards. On the first call svcs is still null, but nothing is checked yet, so
				// it is never indexed.
				List<string> selUids = new List<string>(SelectedServiceIds);
				List<IObjectInfo> svcInfos = new List<IObjectInfo>();
				Items.Clear();
				foreach (IObjectInfo svc in value)
				{
					// An empty ExceptUID keeps every service; otherwise uids starting with the
					// prefix are dropped, e.g. "a/b1" when ExceptUID is "a/".
					if (exceptUID == "" || !svc.uid.StartsWith(exceptUID))
					{
						Items.Add(svc.name);
						svcInfos.Add(svc);
					}
				}
				svcs = svcInfos.ToArray();
				SelectedServiceIds = selUids;
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public ServiceSelectList()
		{
			// With CheckOnClick, one click toggles the check mark instead of first selecting the
			// row.
			SelectionMode = SelectionMode.One;
			CheckOnClick = true;
		}
	}
}
