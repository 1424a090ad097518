/*
 * Shows the progress of diagnostic collection as one list row per step. A caller adds a step with
 * AddNewStep, which lays a marquee progress bar over that row's status cell. It later calls
 * CompleteStep, which swaps the bar for a time or failure text and sets the row icon. The status
 * subitem finds its bar through its Tag, and Clear empties the list between runs.
 */
using System.Windows.Forms;
using DRAREREX.Framework.UI.WinFormControls;
using DRAREREX.Framework.UI.Utility.Theme;
using DRAREREX.Framework.UI.GraphicControls;
namespace DRAREREX.LanriNix.Support.Wizard.Page
{
	public partial class CollectingLogsPage : DRAREREX.Framework.UI.Utility.Wizard.AbstractPage
	{
		/// <summary>
		/// These values index the list's small image list, whose images 0, 1 and 2 are keyed Start,
		/// Complete and Warning.
		/// </summary>
		static class ImageState
		{
			public const int STARTING = 0;
			public const int COMPELTE = 1;
			public const int WARNING = 2;
		}

		public CollectingLogsPage()
		{
			InitializeComponent();
			
			_headerLabel.Text = DRAREREX.LanriNix.SupportTool.Resources.StringResources.CollectingLogsPage_Header;

			_stepHeader.Text = DRAREREX.LanriNix.SupportTool.Resources.StringResources.CollectingLogsPage_ProgressTable_StepHeader;
			_statusHeader.Text = DRAREREX.LanriNix.SupportTool.Resources.StringResources.CollectingLogsPage_ProgressTable_StatusHeader;

			// Keeps the progress bars lined up with the status cells when the user resizes a
			// column.
			_progressStepTable.ColumnWidthChanged += (s, args) => progressBar_UpdateBounds(s, null);
		}

		public ListView ProgressStepTable
		{
			get
			{
				return _progressStepTable;
			}
		}

		public void Clear()
		{
			_progressStepTable.Items.Clear();
		}

		/// <summary>
		/// Rows are numbered from one, so with two rows present a new step "Zip" shows as "3. Zip".
		/// The bar sits 2 pixels inside each edge of the status cell.
		/// </summary>
		public void AddNewStep( string stepName )
		{
			var parentItem = _progressStepTable.Items.Add(string.Format("{0}. {1}", _progressStepTable.Items.Count + 1, stepName));
			parentItem.ImageIndex = ImageState.STARTING;

			var subItem = parentItem.SubItems.Add(DRAREREX.LanriNix.SupportTool.Resources.StringResources.CollectingLogsPage_ProgressTable_Starting);

			var progressBar = new ProgressBar();
			progressBar.Parent = _progressStepTable;
			progressBar.Style = ProgressBarStyle.Marquee;
			var bounds = subItem.Bounds;
			bounds.Inflate(-2, -2);
			progressBar.Bounds = bounds;

			subItem.Tag = progressBar;
			progressBar.Tag = parentItem;
		}

		private void progressBar_UpdateBounds(object sender, ColumnWidthChangingEventArgs e)
		{
			foreach(ListViewItem item in _progressStepTable.Items)
			{
				if(item.SubItems[1] != null)
				{
					var progressBar = item.SubItems[1].Tag as ProgressBar;
					if(progressBar != null)
					{
						var bounds = item.SubItems[1].Bounds;
						bounds.Inflate(-2, -2);
						progressBar.Bounds = bounds;
					}
				}
			}
		}

		/// <summary>
		/// Acts only on the last added row, so steps must complete in the order they were added,
		/// and calling it on an empty list throws. Disposing the bar removes it from the list view,
		/// and clearing the Tag keeps later resizes from touching it.
		/// </summary>
		public void CompleteStep( bool withWarning, int operationTimeInSec)
		{
			var item = _progressStepTable.Items[ _progressStepTable.Items.Count - 1 ];
			item.ImageIndex = withWarning ? ImageState.WARNING : ImageState.COMPELTE;

			if( item.SubItems[1] != null )
			{
				item.SubItems[ 1 ].Text = withWarning
					? DRAREREX.LanriNix.SupportTool.Resources.StringResources.CollectingLogsPage_ProgressTable_Failed
					: DRAREREX.LanriNix.SupportTool.Resources.StringResources.CollectingLogsPage_ProgressTable_CompleteFormat(operationTimeInSec);

				var progressBar = item.SubItems[1].Tag as ProgressBar;
				if(progressBar != null)
				{
					progressBar.Dispose();
					item.SubItems[1].Tag = null;
				}
			}
		}
	}
}
