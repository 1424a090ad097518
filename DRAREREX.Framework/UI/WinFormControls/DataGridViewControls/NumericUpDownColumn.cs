using System;
using System.Windows.Forms;

namespace DRAREREX.Framework.UI.WinFormControls.DataGridViewControls
{
    /// <summary>A grid column of whole numbers edited with a spin box.</summary>
    public class NumericUpDownColumn : DataGridViewColumn
    {
        public NumericUpDownColumn()
            : base(new NumericUpDownCell())
        {
        }

        public override DataGridViewCell CellTemplate
        {
            get { return base.CellTemplate; }
            set
            {
                if (value != null && !(value is NumericUpDownCell))
                    throw new InvalidCastException("The cell template must be a NumericUpDownCell.");
                base.CellTemplate = value;
            }
        }
    }

    /// <summary>A grid cell of a whole number between its minimum and maximum, edited with a spin box.</summary>
    public class NumericUpDownCell : DataGridViewTextBoxCell
    {
        public int MinimumAllowedValue { get; set; }

        public int MaximumAllowedValue { get; set; } = int.MaxValue;

        public override Type EditType => typeof(NumericUpDownEditingControl);

        public override Type ValueType => typeof(int);

        public override object DefaultNewRowValue => 0;

        public override object Clone()
        {
            var cell = (NumericUpDownCell)base.Clone();
            cell.MinimumAllowedValue = MinimumAllowedValue;
            cell.MaximumAllowedValue = MaximumAllowedValue;
            return cell;
        }
    }

    /// <summary>The spin box that edits a NumericUpDownCell.</summary>
    public class NumericUpDownEditingControl : NumericUpDown, IDataGridViewEditingControl
    {
        public NumericUpDownEditingControl()
        {
            DecimalPlaces = 0;
        }

        public DataGridView EditingControlDataGridView { get; set; }

        public int EditingControlRowIndex { get; set; }

        public bool EditingControlValueChanged { get; set; }

        public object EditingControlFormattedValue
        {
            get { return ((int)Value).ToString(); }
            set
            {
                decimal number;
                if (decimal.TryParse(Convert.ToString(value), out number))
                    Value = Math.Max(Minimum, Math.Min(Maximum, number));
            }
        }

        public Cursor EditingPanelCursor => Cursor;

        public bool RepositionEditingControlOnValueChange => false;

        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return EditingControlFormattedValue;
        }

        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            Font = dataGridViewCellStyle.Font;
            ForeColor = dataGridViewCellStyle.ForeColor;
            BackColor = dataGridViewCellStyle.BackColor;
        }

        public bool EditingControlWantsInputKey(Keys key, bool dataGridViewWantsInputKey)
        {
            switch (key & Keys.KeyCode)
            {
                case Keys.Up:
                case Keys.Down:
                case Keys.Left:
                case Keys.Right:
                case Keys.Home:
                case Keys.End:
                    return true;
                default:
                    return !dataGridViewWantsInputKey;
            }
        }

        /// <summary>Takes the current cell's range and value (the grid has set itself and the row by now).</summary>
        public void PrepareEditingControlForEdit(bool selectAll)
        {
            var cell = EditingControlDataGridView == null ? null : EditingControlDataGridView.CurrentCell as NumericUpDownCell;
            if (cell != null)
            {
                Minimum = cell.MinimumAllowedValue;
                Maximum = cell.MaximumAllowedValue;
                int value;
                if (!int.TryParse(Convert.ToString(cell.Value ?? cell.DefaultNewRowValue), out value))
                    value = cell.MinimumAllowedValue;
                Value = Math.Max(cell.MinimumAllowedValue, Math.Min(cell.MaximumAllowedValue, value));
            }
            if (selectAll)
                Select(0, Text.Length);
        }

        protected override void OnValueChanged(EventArgs e)
        {
            base.OnValueChanged(e);
            EditingControlValueChanged = true;
            EditingControlDataGridView?.NotifyCurrentCellDirty(true);
        }
    }
}
