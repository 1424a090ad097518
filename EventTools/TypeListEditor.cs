/*
 * Keeps a list of CORBA type codes as rows of a checked list, one row per distinct repository id,
 * with a box above it that reflects how many rows are ticked. The TypeCodeContainer property reads
 * the ticked rows back as type codes, and when set it adds any unknown codes and ticks exactly
 * those whose ids match. Loading merges codes from an XML file into the list without ticking them,
 * and saving writes the ticked set with the same serializer.
 */
using omg.org.CORBA;
using garvito.ngp.Common.Serialization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using TypeCode = omg.org.CORBA.TypeCode;

namespace EventTools
{
    public partial class TypeListEditor : UserControl
    {
        /// <summary>
        /// Load and save share this serializer, so both use the root element "types" and a saved
        /// file can be loaded again.
        /// </summary>
        static XmlSerializer tc_serializer = new XmlSerializer(typeof(TypeCodeContainer), new XmlRootAttribute("types"));

        /// <summary>
        /// Row i of checkedListBox1 shows types[i], because AddTypes appends to both together and
        /// nothing removes from either.
        /// </summary>
        List<TypeCode> types = new List<TypeCode>();

        public TypeListEditor()
        {
            InitializeComponent();
        }

        public event ChangedDelegate Changed;    

        [Browsable(false)]
        public TypeCodeContainer TypeCodeContainer
        {
            get
            {
                List<TypeCode> selected = new List<TypeCode>();
                // Each ticked row index maps straight to its code through the row order kept by
                // types.
                foreach (int i in checkedListBox1.CheckedIndices)
                {
                    selected.Add(types[i]);
                }
                return new TypeCodeContainer(selected.ToArray());
            }
            set
            {
                // Null clears every tick but keeps all rows in the list.
                if (value == null)
                {
                    if (checkedListBox1.CheckedIndices.Count == 0)
                        return;

                    // The indices are copied first because unticking a row changes CheckedIndices
                    // while it is being looped over.
                    foreach (int i in new System.Collections.ArrayList(checkedListBox1.CheckedIndices))
                    {
                        checkedListBox1.SetItemChecked(i, false);
                    }
                    return;
                }
                TypeCode[] codes = value.TypeCodes;
                // Codes must have rows before they can be ticked. Matching is by id: with rows A,
                // B and C and a value of {B, D}, D is appended, B and D are ticked, and A and C
                // are cleared.
                AddTypes(codes);
                List<string> ids = new List<string>();
                foreach (TypeCode tc in codes)
                {
                    ids.Add(tc.id());
                }
                for (int i = 0; i < types.Count; i++)
                {
                    checkedListBox1.SetItemChecked(i, ids.Contains(types[i].id()));
                }
            }
        }

        /// <summary>
        /// Skips any code whose id is already a row or already appeared earlier in ts, so adding
        /// the same code twice gives one row. New rows are left unticked.
        /// </summary>
        void AddTypes(IEnumerable<TypeCode> ts)
        {
            List<string> ids = new List<string>();
            foreach (TypeCode tc in this.types)
            {
                ids.Add(tc.id());
            }
            foreach (TypeCode tc in ts)
            {
                if (!ids.Contains(tc.id()))
                {
                    types.Add(tc);
                    ids.Add(tc.id());
                    checkedListBox1.Items.Add(omg.org.CORBA.OrbServices.GetSingleton().get_type_for_tc(tc).FullName, false);
                }
            }
        }

        private void loadInput_Click(object sender, EventArgs e)
        {
            if (openTypeDialog.ShowDialog(this) != DialogResult.OK)
                return;
            try
            {
                using (Stream input = openTypeDialog.OpenFile())
                {
                    XmlReaderSettings settings = new XmlReaderSettings();
                    // DTDs are rejected and no external resources are resolved while the file is
                    // read.
                    settings.DtdProcessing = DtdProcessing.Prohibit;
                    settings.XmlResolver = null;
                    using (XmlReader reader = XmlReader.Create(input, settings))
                    {
                        // Loaded codes are only added as rows, not ticked, and any failure is
                        // shown in a message box.
                        TypeCodeContainer types = (TypeCodeContainer)tc_serializer.Deserialize(reader);
                        this.AddTypes(types.TypeCodes);
                    }
                }
            }
            catch (Exception e2)
            {
                MessageBox.Show(this, e2.Message, "Type load error", 
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void saveInput_Click(object sender, EventArgs e)
        {
            if (saveTypeDialog.ShowDialog(this) != DialogResult.OK)
                return;

            using (Stream output = saveTypeDialog.OpenFile())
            {
                // Only ticked codes are written, so loading the file later adds them as unticked
                // rows.
                tc_serializer.Serialize(output, this.TypeCodeContainer);
            }
        }

        private void checkedListBox1_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            checkBox1.CheckedChanged -= checkBox1_CheckedChanged;
            // ItemCheck fires before the new state is applied, so the count is adjusted by hand.
            // With 3 rows and 2 ticked, ticking the third gives 3, which equals Items.Count, so
            // the box becomes Checked.
            int checkCount = checkedListBox1.CheckedIndices.Count;
            if (e.NewValue == CheckState.Checked)
                checkCount++;
            else
                checkCount--;
            if (checkCount == 0)
            {
                if (checkBox1.CheckState != CheckState.Unchecked)
                    checkBox1.CheckState = CheckState.Unchecked;
            }
            else if (checkCount == checkedListBox1.Items.Count)
            {
                if (checkBox1.CheckState != CheckState.Checked)
                    checkBox1.CheckState = CheckState.Checked;
            }
            else
            {
                if (checkBox1.CheckState != CheckState.Indeterminate)
                    checkBox1.CheckState = CheckState.Indeterminate;
            }
            checkBox1.CheckedChanged += checkBox1_CheckedChanged;
            // Raised once for every row change, including each row the property setter changes.
            if (Changed != null)
            {
                Changed(this);
            }
        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            // Only the item handler sets Indeterminate, so reaching a mixed state changes no rows.
            if (checkBox1.CheckState == CheckState.Indeterminate)
                return;

            if (checkBox1.CheckState == CheckState.Unchecked)
            {
                if (checkedListBox1.CheckedIndices.Count == 0)
                    return;

                // With ItemCheck detached, setting each row does not recompute the box or raise
                // Changed. Changed is raised once after the handler is attached again.
                checkedListBox1.ItemCheck -= checkedListBox1_ItemCheck;
                foreach (int i in new System.Collections.ArrayList(checkedListBox1.CheckedIndices))
                {
                    checkedListBox1.SetItemChecked(i, false);
                }
            }
            else
            {
                if (checkedListBox1.CheckedIndices.Count == checkedListBox1.Items.Count)
                    return;

                checkedListBox1.ItemCheck -= checkedListBox1_ItemCheck;
                for (int i = 0; i < checkedListBox1.Items.Count; i++)
                {
                    checkedListBox1.SetItemChecked(i, true);
                }
            }
            checkedListBox1.ItemCheck += checkedListBox1_ItemCheck;
            if (Changed != null)
            {
                Changed(this);
            }
        }
    }

    /// <summary>
    /// Carries only the sender, so the new selection has to be read from TypeCodeContainer.
    /// </summary>
    public delegate void ChangedDelegate(object sender);
}
