using System;
using System.ComponentModel ;
using System.Data ;
using System.Drawing ;
using System.Windows.Forms ;
namespace RELAY_CONFIGURATOR
{
	partial class RelayConfigurator
	{
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.relayDataTableBindingSource1 = new System.Windows.Forms.BindingSource(this.components);
			this.relayDataSetBindingSource = new System.Windows.Forms.BindingSource(this.components);
			this.relayDataSet = new RELAY_CONFIGURATOR.RelayDataSet();
			this.buttonsGrid = new System.Windows.Forms.DataGridView();
			this.checkColumnDataGridViewCheckBoxColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.uidColumnDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.captionColumnDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.tooltipColumnDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.connectorColumnDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.relayDataTableBindingSource = new System.Windows.Forms.BindingSource(this.components);
			((System.ComponentModel.ISupportInitialize)(this.relayDataTableBindingSource1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.relayDataSetBindingSource)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.relayDataSet)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.buttonsGrid)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.relayDataTableBindingSource)).BeginInit();
			this.SuspendLayout();
			// 
			// relayDataTableBindingSource1
			// 
			this.relayDataTableBindingSource1.DataMember = "relayDataTable";
			this.relayDataTableBindingSource1.DataSource = this.relayDataSetBindingSource;
			// 
			// relayDataSetBindingSource
			// 
			this.relayDataSetBindingSource.DataSource = this.relayDataSet;
			this.relayDataSetBindingSource.Position = 0;
			// 
			// relayDataSet
			// 
			this.relayDataSet.DataSetName = "RelayDataSet";
			this.relayDataSet.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;
			// 
			// buttonsGrid
			// 
			this.buttonsGrid.AllowUserToAddRows = false;
			this.buttonsGrid.AllowUserToDeleteRows = false;
			this.buttonsGrid.AllowUserToOrderColumns = true;
			this.buttonsGrid.AutoGenerateColumns = false;
			this.buttonsGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.checkColumnDataGridViewCheckBoxColumn,
            this.uidColumnDataGridViewTextBoxColumn,
            this.dataGridViewTextBoxColumn1,
            this.captionColumnDataGridViewTextBoxColumn,
            this.tooltipColumnDataGridViewTextBoxColumn,
            this.connectorColumnDataGridViewTextBoxColumn});
			// Mono's BindingSource ignores a DataMember over another BindingSource (it lists the data set's tables):
			// the grid takes the binding source that reads the table from the data set itself.
			this.buttonsGrid.DataSource = this.relayDataTableBindingSource;
			this.buttonsGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.buttonsGrid.Location = new System.Drawing.Point(0, 0);
			this.buttonsGrid.MultiSelect = false;
			this.buttonsGrid.Name = "buttonsGrid";
			this.buttonsGrid.RowHeadersVisible = false;
			this.buttonsGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
			this.buttonsGrid.Size = new System.Drawing.Size(415, 341);
			this.buttonsGrid.TabIndex = 2;
			this.buttonsGrid.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.buttonsGrid_CellValueChanged);
			this.buttonsGrid.CurrentCellDirtyStateChanged += new System.EventHandler(this.buttonsGrid_CurrentCellDirtyStateChanged);
			// 
			// checkColumnDataGridViewCheckBoxColumn
			// 
			this.checkColumnDataGridViewCheckBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
			this.checkColumnDataGridViewCheckBoxColumn.DataPropertyName = "checkColumn";
			this.checkColumnDataGridViewCheckBoxColumn.HeaderText = "";
			this.checkColumnDataGridViewCheckBoxColumn.MinimumWidth = 20;
			this.checkColumnDataGridViewCheckBoxColumn.Name = "checkColumnDataGridViewCheckBoxColumn";
			this.checkColumnDataGridViewCheckBoxColumn.Width = 20;
			// 
			// uidColumnDataGridViewTextBoxColumn
			// 
			this.uidColumnDataGridViewTextBoxColumn.DataPropertyName = "uidColumn";
			this.uidColumnDataGridViewTextBoxColumn.HeaderText = "uidColumn";
			this.uidColumnDataGridViewTextBoxColumn.Name = "uidColumnDataGridViewTextBoxColumn";
			this.uidColumnDataGridViewTextBoxColumn.ReadOnly = true;
			this.uidColumnDataGridViewTextBoxColumn.Visible = false;
			// 
			// dataGridViewTextBoxColumn1
			// 
			this.dataGridViewTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
			this.dataGridViewTextBoxColumn1.DataPropertyName = "relayColumn";
			this.dataGridViewTextBoxColumn1.HeaderText = "Relay";
			this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
			this.dataGridViewTextBoxColumn1.ReadOnly = true;
			this.dataGridViewTextBoxColumn1.Width = 59;
			// 
			// captionColumnDataGridViewTextBoxColumn
			// 
			this.captionColumnDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
			this.captionColumnDataGridViewTextBoxColumn.DataPropertyName = "captionColumn";
			this.captionColumnDataGridViewTextBoxColumn.HeaderText = "Caption";
			this.captionColumnDataGridViewTextBoxColumn.Name = "captionColumnDataGridViewTextBoxColumn";
			this.captionColumnDataGridViewTextBoxColumn.Width = 68;
			// 
			// tooltipColumnDataGridViewTextBoxColumn
			// 
			this.tooltipColumnDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.tooltipColumnDataGridViewTextBoxColumn.DataPropertyName = "tooltipColumn";
			this.tooltipColumnDataGridViewTextBoxColumn.HeaderText = "Tooltip";
			this.tooltipColumnDataGridViewTextBoxColumn.Name = "tooltipColumnDataGridViewTextBoxColumn";
			// 
			// connectorColumnDataGridViewTextBoxColumn
			// 
			this.connectorColumnDataGridViewTextBoxColumn.DataPropertyName = "connectorColumn";
			this.connectorColumnDataGridViewTextBoxColumn.HeaderText = "EventSupplier";
			this.connectorColumnDataGridViewTextBoxColumn.Name = "connectorColumnDataGridViewTextBoxColumn";
			this.connectorColumnDataGridViewTextBoxColumn.ReadOnly = true;
			this.connectorColumnDataGridViewTextBoxColumn.Visible = false;
			// 
			// relayDataTableBindingSource
			// 
			this.relayDataTableBindingSource.DataMember = "relayDataTable";
			this.relayDataTableBindingSource.DataSource = this.relayDataSet;
			// 
			// RelayConfigurator
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.buttonsGrid);
			this.Name = "RelayConfigurator";
			this.Size = new System.Drawing.Size(415, 341);
			((System.ComponentModel.ISupportInitialize)(this.relayDataTableBindingSource1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.relayDataSetBindingSource)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.relayDataSet)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.buttonsGrid)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.relayDataTableBindingSource)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
    
    #region Components

    private System.Windows.Forms.BindingSource relayDataSetBindingSource;
		private RelayDataSet relayDataSet;
    private DataGridView buttonsGrid;
    private BindingSource relayDataTableBindingSource;
    private BindingSource relayDataTableBindingSource1;
    private IContainer components;

    private DataGridViewCheckBoxColumn checkColumnDataGridViewCheckBoxColumn;
    private DataGridViewTextBoxColumn uidColumnDataGridViewTextBoxColumn;
    private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
    private DataGridViewTextBoxColumn captionColumnDataGridViewTextBoxColumn;
    private DataGridViewTextBoxColumn tooltipColumnDataGridViewTextBoxColumn;
    private DataGridViewTextBoxColumn connectorColumnDataGridViewTextBoxColumn;



    #endregion
  }
}
