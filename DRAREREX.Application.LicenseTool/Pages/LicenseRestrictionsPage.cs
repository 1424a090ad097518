/*
 * Shows a grid of per-server licence limits and lets the user choose the product edition. The
 * edition lives in the shared static ChooseLicenseUtilityModeState.SystemType: the radio buttons
 * write it, and updateColumnsAvailability reads it to show or hide columns. Assigning Restrictions
 * rebinds the grid through a BindingSource. The grid then raises RowsAdded, and its handler sets
 * each row's spinner limits and check box behaviour from the row's HostRestrictionState. On Unix,
 * DataBindingComplete runs the same row setup again for every row. The constructor must call
 * InitializeComponent before setting ChooseSystemType, because the setter reads and writes the
 * radio buttons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DRAREREX.Application.LicenseTool.Contracts;
using DRAREREX.Application.LicenseTool.States;
using DRAREREX.BusinessLayer.Contracts;
using DRAREREX.Framework.UI.LocalizableResources;
using DRAREREX.Framework.UI.WinFormControls.DataGridViewControls;
using DRAREREX.Framework.UI.WinFormControls.LicenseTool;
using DRAREREX.Framework.Utility.Portability;

namespace DRAREREX.Application.LicenseTool.Pages
{
	public class LicenseRestrictionsPage : BasePage
	{
		/// <summary>
		/// Starts false, so a constructor argument of true makes the ChooseSystemType setter run
		/// its showing branch, while false leaves the setter doing nothing.
		/// </summary>
		bool _chooseSystemType = false;

		#region Windows Form Designer generated code

		/// <summary>
		/// The order of columns in AddRange fixes their indexes: the check box is 0, the host name
		/// is 1, and every numeric column is 2 or higher, which restrictionsDataGridView_CellEnter
		/// relies on. The constructor replaces the check box column's placeholder string values.
		/// </summary>
		protected void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this._restrictionsDataGridView = new System.Windows.Forms.DataGridView();
			this._checkBoxColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this._serverNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this._maxAllowedCamerasColumn = new DRAREREX.Framework.UI.WinFormControls.DataGridViewControls.NumericUpDownColumn();
			this._maxAllowedTextColumn = new DRAREREX.Framework.UI.WinFormControls.DataGridViewControls.NumericUpDownColumn();
			this._maxAllowedMomentQuestColumn = new DRAREREX.Framework.UI.WinFormControls.DataGridViewControls.NumericUpDownColumn();
			this._maxAllowedOfflineAnalyticsColumn = new DRAREREX.Framework.UI.WinFormControls.DataGridViewControls.NumericUpDownColumn();
			this._maxAllowedFaceRealtimeColumn = new DRAREREX.Framework.UI.WinFormControls.DataGridViewControls.NumericUpDownColumn();
			this._maxAllowedLPRRealtimeColumn = new DRAREREX.Framework.UI.WinFormControls.DataGridViewControls.NumericUpDownColumn();
			this._maxAllowedNVRColumn = new DRAREREX.Framework.UI.WinFormControls.DataGridViewControls.NumericUpDownColumn();
			this._maxAllowedNeuroCounterColumn = new DRAREREX.Framework.UI.WinFormControls.DataGridViewControls.NumericUpDownColumn();
			this._maxAllowedNeuroTrackerColumn = new DRAREREX.Framework.UI.WinFormControls.DataGridViewControls.NumericUpDownColumn();
			this._hostRestrictionBindingSource = new System.Windows.Forms.BindingSource(this.components);
			this._radioStart = new System.Windows.Forms.RadioButton();
			this._radioPro = new System.Windows.Forms.RadioButton();
			this._radioEnterprise = new System.Windows.Forms.RadioButton();
			((System.ComponentModel.ISupportInitialize)(this._restrictionsDataGridView)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._hostRestrictionBindingSource)).BeginInit();
			this.SuspendLayout();
			// 
			// _restrictionsDataGridView
			// 
			this._restrictionsDataGridView.AutoGenerateColumns = false;
			this._restrictionsDataGridView.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this._restrictionsDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this._restrictionsDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this._checkBoxColumn,
			this._serverNameColumn,
			this._maxAllowedCamerasColumn,
			this._maxAllowedNVRColumn,
            this._maxAllowedTextColumn,
			this._maxAllowedMomentQuestColumn,
			this._maxAllowedOfflineAnalyticsColumn,
			this._maxAllowedFaceRealtimeColumn,
			this._maxAllowedLPRRealtimeColumn,
			this._maxAllowedNeuroCounterColumn,
			this._maxAllowedNeuroTrackerColumn});
			this._restrictionsDataGridView.Dock = DockStyle.Fill;
			this._restrictionsDataGridView.Location = new Point(0, 20);
			this._restrictionsDataGridView.Margin = new System.Windows.Forms.Padding(0);
			this._restrictionsDataGridView.Name = "_restrictionsDataGridView";
			this._restrictionsDataGridView.Size = new System.Drawing.Size(1024, 173);
			this._restrictionsDataGridView.AutoSize = false;
			this._restrictionsDataGridView.TabIndex = 0;
			// 
			// _checkBoxColumn
			// 
			this._checkBoxColumn.DataPropertyName = "State";
			this._checkBoxColumn.FalseValue = "(Will be set at runtime)";
			this._checkBoxColumn.HeaderText = "_checkBoxColumn";
			this._checkBoxColumn.IndeterminateValue = "(Will be set at runtime)";
			this._checkBoxColumn.Name = "_checkBoxColumn";
			this._checkBoxColumn.ThreeState = true;
			this._checkBoxColumn.TrueValue = "(Will be set at runtime)";
			this._checkBoxColumn.Width = 50;
			// 
			// _serverNameColumn
			// 
			this._serverNameColumn.DataPropertyName = "HostName";
			this._serverNameColumn.HeaderText = "_serverNameColumn";
			this._serverNameColumn.Name = "_serverNameColumn";
			this._serverNameColumn.ReadOnly = true;
			this._serverNameColumn.Width = 140;
			// 
			// _maxAllowedCamerasColumn
			// 
			this._maxAllowedCamerasColumn.DataPropertyName = "CameraCount";
			this._maxAllowedCamerasColumn.HeaderText = "_maxAllowedCamerasColumn";
			this._maxAllowedCamerasColumn.Name = "_maxAllowedCamerasColumn";
			this._maxAllowedCamerasColumn.Width = 120;
			// 
			// _maxAllowedTextColumn
			// 
			this._maxAllowedTextColumn.DataPropertyName = "TextCount";
			this._maxAllowedTextColumn.HeaderText = "_maxAllowedTextColumn";
			this._maxAllowedTextColumn.Name = "_maxAllowedTextColumn";
			this._maxAllowedTextColumn.Width = 120;
			// 
			// _maxAllowedMomentQuestColumn
			// 
			this._maxAllowedMomentQuestColumn.DataPropertyName = "MomentQuestCount";
			this._maxAllowedMomentQuestColumn.HeaderText = "_maxAllowedMomentQuestColumn";
			this._maxAllowedMomentQuestColumn.Name = "_maxAllowedMomentQuestColumn";
			this._maxAllowedMomentQuestColumn.Width = 120;
			// 
			// _maxAllowedOfflineAnalyticsColumn
			// 
			this._maxAllowedOfflineAnalyticsColumn.DataPropertyName = "OfflineAnalyticsCount";
			this._maxAllowedOfflineAnalyticsColumn.HeaderText = "_maxAllowedOfflineAnalyticsColumn";
			this._maxAllowedOfflineAnalyticsColumn.Name = "_maxAllowedOfflineAnalyticsColumn";
			this._maxAllowedOfflineAnalyticsColumn.Width = 120;
			// 
			// _maxAllowedFaceRealtimeColumn
			// 
			this._maxAllowedFaceRealtimeColumn.DataPropertyName = "FaceRealtimeCount";
			this._maxAllowedFaceRealtimeColumn.HeaderText = "_maxAllowedFaceRealtimeColumn";
			this._maxAllowedFaceRealtimeColumn.Name = "_maxAllowedFaceRealtimeColumn";
			this._maxAllowedFaceRealtimeColumn.Width = 120;
			// 
			// _maxAllowedLPRRealtimeColumn
			// 
			this._maxAllowedLPRRealtimeColumn.DataPropertyName = "LPRRealtimeCount";
			this._maxAllowedLPRRealtimeColumn.HeaderText = "_maxAllowedLPRRealtimeColumn";
			this._maxAllowedLPRRealtimeColumn.Name = "_maxAllowedLPRRealtimeColumn";
			this._maxAllowedLPRRealtimeColumn.Width = 120;
			// 
			// _maxAllowedNVRColumn
			// 
			this._maxAllowedNVRColumn.DataPropertyName = "DeviceNVR16Count";
			this._maxAllowedNVRColumn.HeaderText = "_maxAllowedNVRColumn";
			this._maxAllowedNVRColumn.Name = "_maxAllowedNVRColumn";
			this._maxAllowedNVRColumn.Width = 120;
			// 
			// _maxAllowedNeuroCounterColumn
			// 
			this._maxAllowedNeuroCounterColumn.DataPropertyName = "NeuroCounterCount";
			this._maxAllowedNeuroCounterColumn.HeaderText = "_maxAllowedNeuroCounterColumn";
			this._maxAllowedNeuroCounterColumn.Name = "_maxAllowedNeuroCounterColumn";
			this._maxAllowedNeuroCounterColumn.Width = 120;
			// 
			// _maxAllowedNeuroTrackerColumn
			// 
			this._maxAllowedNeuroTrackerColumn.DataPropertyName = "NeuroTrackerCount";
			this._maxAllowedNeuroTrackerColumn.HeaderText = "_maxAllowedNeuroTrackerColumn";
			this._maxAllowedNeuroTrackerColumn.Name = "_maxAllowedNeuroTrackerColumn";
			this._maxAllowedNeuroTrackerColumn.Width = 120;
			// 
			// _hostRestrictionBindingSource
			// 
			this._hostRestrictionBindingSource.DataSource = typeof(IHostRestriction);
			// 
			// _radioStart
			// 
			this._radioStart.AutoSize = true;
			this._radioStart.Dock = DockStyle.Top;
			this._radioStart.Name = "_radioStart";
			this._radioStart.Size = new System.Drawing.Size(95, 17);
			this._radioStart.TabIndex = 1;
			this._radioStart.TabStop = true;
			this._radioStart.Text = "Arkiv Standard";
			this._radioStart.UseVisualStyleBackColor = true;
			this._radioStart.Padding = new System.Windows.Forms.Padding(3, 3, 0, 0);
			// 
			// _radioPro
			//
			this._radioPro.AutoSize = true;
			this._radioPro.Dock = DockStyle.Top;
			this._radioPro.Name = "_radioPro";
			this._radioPro.Size = new System.Drawing.Size(95, 17);
			this._radioPro.TabIndex = 2;
			this._radioPro.TabStop = true;
			this._radioPro.Text = "Arkiv Professional";
			this._radioPro.UseVisualStyleBackColor = true;
			this._radioPro.Padding = new System.Windows.Forms.Padding(3, 3, 0, 0);
			// 
			// _radioEnterprise
			//
			this._radioEnterprise.AutoSize = true;
			this._radioEnterprise.Dock = DockStyle.Top;
			this._radioEnterprise.Name = "_radioEnterprise";
			this._radioEnterprise.Size = new System.Drawing.Size(126, 17);
			this._radioEnterprise.TabIndex = 3;
			this._radioEnterprise.TabStop = true;
			this._radioEnterprise.Text = "Arkiv Enterprise";
			this._radioEnterprise.UseVisualStyleBackColor = true;
			this._radioEnterprise.Padding = new System.Windows.Forms.Padding(3, 3, 0, 10);
			// 
			// LicenseRestrictionsPage
			// 
			this.Controls.Add(this._restrictionsDataGridView);
			this.Controls.Add(this._radioEnterprise);
			this.Controls.Add(this._radioPro);
			this.Controls.Add(this._radioStart);
			this.Name = "LicenseRestrictionsPage";
			this.Size = new System.Drawing.Size(550, 220);
			this.Padding = new Padding(10, 5, 10, 0);
			((System.ComponentModel.ISupportInitialize)(this._restrictionsDataGridView)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._hostRestrictionBindingSource)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
		System.ComponentModel.IContainer components;
		System.Windows.Forms.DataGridView _restrictionsDataGridView;
		System.Windows.Forms.BindingSource _hostRestrictionBindingSource;
        System.Windows.Forms.DataGridViewCheckBoxColumn _checkBoxColumn;
		System.Windows.Forms.DataGridViewTextBoxColumn _serverNameColumn;
        /// <summary>
        /// The Name of each numeric column is also the key restrictionsDataGridView_RowsAdded uses
        /// to find that column's cell in a row.
        /// </summary>
        NumericUpDownColumn _maxAllowedCamerasColumn;
        NumericUpDownColumn _maxAllowedTextColumn;
        NumericUpDownColumn _maxAllowedMomentQuestColumn;
        NumericUpDownColumn _maxAllowedOfflineAnalyticsColumn;
        NumericUpDownColumn _maxAllowedFaceRealtimeColumn;
        NumericUpDownColumn _maxAllowedLPRRealtimeColumn;
        NumericUpDownColumn _maxAllowedNVRColumn;
        NumericUpDownColumn _maxAllowedNeuroCounterColumn;
        NumericUpDownColumn _maxAllowedNeuroTrackerColumn;
		RadioButton _radioStart;
		RadioButton _radioPro;
		RadioButton _radioEnterprise;

		public LicenseRestrictionsPage(bool chooseSystemType)
		{
			InitializeComponent();
			
			Header = StringResources.LicenseTool_LicenseRestrictionsPageHeader;
			HeaderDescription = StringResources.LicenseTool_LicenseRestrictionsPageDescription  + "\n\n" +
                                StringResources.LicenseTool_ChooseUtilityModeWarningDescription;

			// The edition choice stays hidden unless ChooseSystemType is later set to true, which
			// is the only place the radio buttons are made visible.
			this._radioStart.Visible = this._radioPro.Visible = this._radioEnterprise.Visible = false;
			this._radioStart.Text = ProductType.ArchivRestricted.ToLocalizedString();
			this._radioPro.Text = ProductType.ArchivPro.ToLocalizedString();
			this._radioEnterprise.Text = ProductType.ArchivEnterprise.ToLocalizedString();
			ChooseSystemType = chooseSystemType;

			// The placeholder strings are replaced with enum values so the bound State property
			// maps both ways: checked is Enabled, unchecked is Disabled and indeterminate is
			// UpgradeOnly.
			_checkBoxColumn.ThreeState = true;
			_checkBoxColumn.FalseValue = HostRestrictionState.Disabled;
			_checkBoxColumn.IndeterminateValue = HostRestrictionState.UpgradeOnly;
			_checkBoxColumn.TrueValue = HostRestrictionState.Enabled;

			_checkBoxColumn.HeaderText = string.Empty;
			_serverNameColumn.HeaderText = StringResources.LicenseTool_RestrictionsConfiguration_ServerNameColumnHeaderText;
            _maxAllowedCamerasColumn.HeaderText = StringResources.LicenseTool_RestrictionsConfiguration_MaxAllowedCamerasColumnHeaderText;
            _maxAllowedTextColumn.HeaderText = StringResources.LicenseTool_RestrictionsConfiguration_MaxAllowedTextColumnHeaderText;
            _maxAllowedMomentQuestColumn.HeaderText = StringResources.LicenseTool_RestrictionsConfiguration_MomentQuestAvailabilityColumnHeaderText;
            _maxAllowedOfflineAnalyticsColumn.HeaderText = StringResources.LicenseTool_RestrictionsConfiguration_MaxAllowedOfflineAnaliticsColumnHeaderText;
            _maxAllowedFaceRealtimeColumn.HeaderText = StringResources.LicenseTool_RestrictionsConfiguration_MaxAllowedFaceRealtimeColumnHeaderText;
            _maxAllowedLPRRealtimeColumn.HeaderText = StringResources.LicenseTool_RestrictionsConfiguration_MaxAllowedLPRRealtimeColumnHeaderText;
            _maxAllowedNVRColumn.HeaderText = StringResources.LicenseTool_RestrictionsConfiguration_MaxAllowedNVRColumnHeaderText;
            _maxAllowedNeuroCounterColumn.HeaderText = StringResources.LicenseTool_RestrictionsConfiguration_NeuroCounter;
            _maxAllowedNeuroTrackerColumn.HeaderText = StringResources.LicenseTool_RestrictionsConfiguration_NeuroTracker;

			// Subscribed before any data is bound, so the first Restrictions assignment already
			// gets per-row limits.
			_restrictionsDataGridView.RowsAdded += restrictionsDataGridView_RowsAdded;
            _restrictionsDataGridView.CellEnter += restrictionsDataGridView_CellEnter;

			// Runs even when the radio buttons stay hidden, so columns follow whatever SystemType
			// the shared state already holds.
			updateColumnsAvailability();

			_restrictionsDataGridView.AllowUserToAddRows = false;

		    // On Unix the grid also reruns the row setup after each binding completes, and
		    // selected cells keep the normal text colour.
		    if (PortabilityUtils.IsRunUnderUnix)
		    {
                _restrictionsDataGridView.DataBindingComplete
		            += _restrictionsDataGridView_DataBindingComplete;

		        foreach (DataGridViewColumn column in _restrictionsDataGridView.Columns)
		        {
		            column.DefaultCellStyle.ForeColor = column.DefaultCellStyle.SelectionForeColor = SystemColors.WindowText;
		        }
		    }
		}

		public bool ChooseSystemType
		{
			get { return _chooseSystemType; }
			set
			{
				// Assigning the current value does nothing, so the CheckedChanged handlers are
				// never subscribed twice.
				if (_chooseSystemType != value)
				{
					_chooseSystemType = value;
					if (_chooseSystemType)
					{
					    // Only Pro and Enterprise are kept; any other edition in the shared state
					    // is replaced with Pro before a radio button is checked.
					    if ((ProductType)ChooseLicenseUtilityModeState.SystemType != ProductType.ArchivPro
					        && (ProductType)ChooseLicenseUtilityModeState.SystemType != ProductType.ArchivEnterprise)
					    {
					        ChooseLicenseUtilityModeState.SystemType = (int)ProductType.ArchivPro;
					    }

					    switch ((ProductType)ChooseLicenseUtilityModeState.SystemType)
					    {
                            case ProductType.ArchivPro:
                                _radioPro.Checked = true;
					            break;
                            case ProductType.ArchivRestricted:
                                _radioStart.Checked = true;
					            break;
                            case ProductType.ArchivEnterprise:
                                _radioEnterprise.Checked = true;
					            break;
					    }

						// Subscribed only after the initial Checked assignment, so showing the
						// choice does not write SystemType back through
						// radioButton_CheckedChanged.
						_radioStart.CheckedChanged += radioButton_CheckedChanged;
						_radioPro.CheckedChanged += radioButton_CheckedChanged;
						_radioEnterprise.CheckedChanged += radioButton_CheckedChanged;

						this._radioStart.Visible = this._radioPro.Visible = this._radioEnterprise.Visible = true;
						// Needed because SystemType may have just been changed to Pro above.
						this.updateColumnsAvailability();
					}
					else
					{
						// Hiding the choice detaches the handlers but leaves SystemType and the
						// column visibility as they are.
						_radioStart.CheckedChanged -= radioButton_CheckedChanged;
						_radioPro.CheckedChanged -= radioButton_CheckedChanged;
						_radioEnterprise.CheckedChanged -= radioButton_CheckedChanged;

						this._radioStart.Visible = this._radioPro.Visible = this._radioEnterprise.Visible = false;
					}
				}
			}
		}

        /// <summary>
        /// Columns 0 and 1 hold the check box and the read-only host name, so only the numeric
        /// columns open their spin editor as soon as the cell is entered. The editor text is then
        /// selected so typing replaces it.
        /// </summary>
        void restrictionsDataGridView_CellEnter(object sender, DataGridViewCellEventArgs e)
        {
            //if cell doesn't contain current value - hostname
            if (_restrictionsDataGridView.CurrentCell.ColumnIndex >= 2)
            {
                _restrictionsDataGridView.BeginEdit(true); //show spin-editor immediately
                NumericUpDownEditingControl editingControl = _restrictionsDataGridView.EditingControl as NumericUpDownEditingControl;
                if (editingControl != null)
                    editingControl.Select(0, editingControl.ToString().Length);
            }
        }

        public IEnumerable<IHostRestriction> Restrictions
        {
            // Returns a new list of the bound items, so later changes to the returned list do not
            // reach the grid.
            get { return _hostRestrictionBindingSource.List.Cast<IHostRestriction>().ToList(); }
            set
            {
                // The grid is detached while the list is refilled, then reattached. Reattaching
                // makes the grid build its rows, and that triggers
                // restrictionsDataGridView_RowsAdded. A null value fails in the foreach after the
                // old rows are already cleared.
                _restrictionsDataGridView.DataSource = null;
                _hostRestrictionBindingSource.Clear();
                foreach (var hostRestriction in value)
                {
                    _hostRestrictionBindingSource.Add(hostRestriction);
                }
                _restrictionsDataGridView.DataSource = _hostRestrictionBindingSource;
            }
        }

		private void radioButton_CheckedChanged(object o, EventArgs e)
		{
            // Enterprise wins if checked, then Standard; otherwise Pro. Switching editions raises
            // CheckedChanged on both the old and the new button, so this runs twice and ends with
            // the same result.
            ChooseLicenseUtilityModeState.SystemType = (int)(_radioEnterprise.Checked
				? ProductType.ArchivEnterprise
				: _radioStart.Checked
					? ProductType.ArchivRestricted
					: ProductType.ArchivPro);
			updateColumnsAvailability();
		}

		/// <summary>
		/// Cameras are always visible. Standard also shows text and NVR. Pro adds MomentQuest,
		/// face, LPR, NeuroCounter and NeuroTracker. Enterprise shows the same as Pro but swaps
		/// MomentQuest for offline analytics. Any other edition leaves only the check box, server
		/// name and cameras.
		/// </summary>
		private void updateColumnsAvailability()
		{
			_maxAllowedNeuroTrackerColumn.Visible = _maxAllowedNeuroCounterColumn.Visible 
                = (ProductType)ChooseLicenseUtilityModeState.SystemType == ProductType.ArchivPro
                    || (ProductType)ChooseLicenseUtilityModeState.SystemType == ProductType.ArchivEnterprise;
			_maxAllowedTextColumn.Visible = _maxAllowedNVRColumn.Visible 
                = (ProductType)ChooseLicenseUtilityModeState.SystemType == ProductType.ArchivRestricted
                    || (ProductType)ChooseLicenseUtilityModeState.SystemType == ProductType.ArchivPro
                    || (ProductType)ChooseLicenseUtilityModeState.SystemType == ProductType.ArchivEnterprise;
			_maxAllowedMomentQuestColumn.Visible = (ProductType)ChooseLicenseUtilityModeState.SystemType == ProductType.ArchivPro; // hidden for enterprise
			_maxAllowedOfflineAnalyticsColumn.Visible 
                = (ProductType)ChooseLicenseUtilityModeState.SystemType == ProductType.ArchivEnterprise;
			_maxAllowedFaceRealtimeColumn.Visible = _maxAllowedLPRRealtimeColumn.Visible
                = (ProductType)ChooseLicenseUtilityModeState.SystemType == ProductType.ArchivEnterprise
				|| (ProductType)ChooseLicenseUtilityModeState.SystemType == ProductType.ArchivPro;
		}

        /// <summary>
        /// Treats every bound item as newly added, starting at row 0, so all rows get their limits
        /// and check box setup again.
        /// </summary>
        private void _restrictionsDataGridView_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            restrictionsDataGridView_RowsAdded(this, new DataGridViewRowsAddedEventArgs(0, _hostRestrictionBindingSource.Count));
        }

		/// <summary>
		/// Each numeric cell gets a maximum of int.MaxValue and a minimum of 0, or of its current
		/// count when the row is UpgradeOnly. For example, an UpgradeOnly row with CameraCount 8
		/// cannot spin below 8, while an Enabled row with 8 can go down to 0. Rows whose bound item
		/// is not an IHostRestriction are left unchanged.
		/// </summary>
		void restrictionsDataGridView_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
		{
			int rowIndex = e.RowIndex;
			for (int i = 0; i < e.RowCount; ++i)
			{
				var row = _restrictionsDataGridView.Rows[rowIndex];
				var hostRestriction = row.DataBoundItem as IHostRestriction;

				var cameraCell = row.Cells[_maxAllowedCamerasColumn.Name] as NumericUpDownCell;
				if (hostRestriction != null && cameraCell != null)
				{
					cameraCell.MaximumAllowedValue = int.MaxValue;
                    cameraCell.MinimumAllowedValue = hostRestriction.State == HostRestrictionState.UpgradeOnly
                        ? hostRestriction.CameraCount
                        : 0;
				}
                var textCell = row.Cells[_maxAllowedTextColumn.Name] as NumericUpDownCell;
                if (hostRestriction != null && textCell != null)
                {
                    textCell.MaximumAllowedValue = int.MaxValue;
                    textCell.MinimumAllowedValue = hostRestriction.State == HostRestrictionState.UpgradeOnly
                        ? hostRestriction.TextCount
                        : 0;
                }
			
				// An UpgradeOnly row gets a read-only three-state box that shows the indeterminate
				// mark. Other rows get a two-state box, so the user can only switch between
				// Enabled and Disabled. On Unix the per-cell ThreeState is left as set on the
				// column, and only ReadOnly is applied.
				var checkBoxCell = row.Cells[_checkBoxColumn.Name] as DataGridViewCheckBoxCell;
				if (hostRestriction != null && checkBoxCell != null)
				{
					bool enabled = hostRestriction.State == HostRestrictionState.UpgradeOnly;
				    if (!PortabilityUtils.IsRunUnderUnix)
				    {
				        checkBoxCell.ThreeState = enabled;
				    }
				    checkBoxCell.ReadOnly = enabled;
				}
			
				var momentQuestCell = row.Cells[_maxAllowedMomentQuestColumn.Name] as NumericUpDownCell;
				if (hostRestriction != null && momentQuestCell != null)
				{
					momentQuestCell.MaximumAllowedValue = int.MaxValue;
                    momentQuestCell.MinimumAllowedValue = hostRestriction.State == HostRestrictionState.UpgradeOnly
                        ? hostRestriction.MomentQuestCount
                        : 0;
				}

				var offlineAnalyticsCell = row.Cells[_maxAllowedOfflineAnalyticsColumn.Name] as NumericUpDownCell;
				if (hostRestriction != null && offlineAnalyticsCell != null)
				{
					offlineAnalyticsCell.MaximumAllowedValue = int.MaxValue;
                    offlineAnalyticsCell.MinimumAllowedValue = hostRestriction.State == HostRestrictionState.UpgradeOnly
                        ? hostRestriction.OfflineAnalyticsCount
                        : 0;
				}
			
			
				var faceRealtimeCell = row.Cells[_maxAllowedFaceRealtimeColumn.Name] as NumericUpDownCell;
				if (hostRestriction != null && faceRealtimeCell != null)
				{
					faceRealtimeCell.MaximumAllowedValue = int.MaxValue;
                    faceRealtimeCell.MinimumAllowedValue = hostRestriction.State == HostRestrictionState.UpgradeOnly
						? hostRestriction.FaceRealtimeCount
						: 0;
				}
			
				var lprRealtimeCell = row.Cells[_maxAllowedLPRRealtimeColumn.Name] as NumericUpDownCell;
				if (hostRestriction != null && lprRealtimeCell != null)
				{
					lprRealtimeCell.MaximumAllowedValue = int.MaxValue;
                    lprRealtimeCell.MinimumAllowedValue = hostRestriction.State == HostRestrictionState.UpgradeOnly
						? hostRestriction.LPRRealtimeCount
						: 0;
				}
			
				var nvrCell = row.Cells[_maxAllowedNVRColumn.Name] as NumericUpDownCell;
				if (hostRestriction != null && nvrCell != null)
				{
					nvrCell.MaximumAllowedValue = int.MaxValue;
                    nvrCell.MinimumAllowedValue = hostRestriction.State == HostRestrictionState.UpgradeOnly
                        ? hostRestriction.DeviceNVR16Count
                        : 0;
				}

                var neuroCounterCell = row.Cells[_maxAllowedNeuroCounterColumn.Name] as NumericUpDownCell;
                if (hostRestriction != null && neuroCounterCell != null)
                {
                    neuroCounterCell.MaximumAllowedValue = int.MaxValue;
                    neuroCounterCell.MinimumAllowedValue = hostRestriction.State == HostRestrictionState.UpgradeOnly
                        ? hostRestriction.NeuroCounterCount
                        : 0;
                }

                var neuroTrackerCell = row.Cells[_maxAllowedNeuroTrackerColumn.Name] as NumericUpDownCell;
                if (hostRestriction != null && neuroTrackerCell != null)
                {
                    neuroTrackerCell.MaximumAllowedValue = int.MaxValue;
                    neuroTrackerCell.MinimumAllowedValue = hostRestriction.State == HostRestrictionState.UpgradeOnly
                        ? hostRestriction.NeuroTrackerCount
                        : 0;
                }
			
				// Rows added in one event are contiguous from e.RowIndex, so the index simply
				// advances with the loop.
				++rowIndex;
			}
		}

		private void _okButton_Click(object sender, EventArgs e)
		{
			ToNextPage();
		}

		/// <summary>
		/// Disposing the designer container also disposes the BindingSource registered with it,
		/// before the base class disposes the page.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
