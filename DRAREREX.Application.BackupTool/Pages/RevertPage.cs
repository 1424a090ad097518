/*
 * Shows a list of revisions and reports which one was picked. LoadRevisions keeps the pairs in
 * _revisions and puts each pair's Second into the list box, so a list index maps to the same pair.
 * Revision returns that pair's First, and each selection change raises PageUpdated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DRAREREX.Framework.BaseUtils.WindowsRegistry;
using DRAREREX.Framework.UI.LocalizableResources;
using DRAREREX.Framework.Utility;
using DRAREREX.Framework.Utility.DependencyInjector;
using DRAREREX.Framework.UI.WinFormControls;
using DRAREREX.Framework.UI.WinFormControls.BackupTool.Pages;
using DRAREREX.BusinessLayer.Utility;
using DRAREREX.Framework.UI.Utility;


namespace DRAREREX.Application.BackupTool.Pages
{
	public partial class RevertPage : BasePage
	{
		private IList<Pair<string, string>> _revisions;

		public RevertPage()
		{
			InitializeComponent();
			Header = StringResources.BackupTool_Revert_PageDescription;
			_labelRevisions.Text = StringResources.BackupTool_Revert_ChooseRevision;
			_listRevisions.SelectedIndexChanged += listRevisions_SelectedIndexChanged;
		}

		public void LoadRevisions(IList<Pair<string, string>> revisions)
		{
			// ToList copies the pairs, so later changes to the caller's list cannot shift the
			// index mapping.
			_revisions = revisions.ToList();
			_revisions.ForEach(o => _listRevisions.Items.Add(o.Second));
		}

		public string Revision
		{
			get
			{
				// With no selection the result is an empty string, not an out-of-range index.
				if (_listRevisions.SelectedIndex < 0)
					return string.Empty;
				return _revisions[_listRevisions.SelectedIndex].First;
			}
		}

		public event EventHandler PageUpdated;

		private void listRevisions_SelectedIndexChanged(object sender, EventArgs e)
		{
			CallHelper.Call(PageUpdated, this);
		}
	}
}
