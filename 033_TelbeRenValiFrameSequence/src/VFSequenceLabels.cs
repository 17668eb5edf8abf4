/*
 * Keeps an ordered list of named string labels, seeded with four defaults, and a hashtable that
 * maps each label name to its VFString so labels can be looked up by name. AddLabel appends to the
 * list and replaces any table entry with that name. After a successful load from a DataTable, the
 * table is rebuilt from the list.
 */
using System.Collections;
using System.Data;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Sequence
{
    public class VFSequenceLabels : VFObjectList
    {
        public VFSequenceLabels() : base("Sequence Labels")
        {
            AllowedObjectTypes.Add(typeof(VFString));

            AddLabel("User Name", "");
            AddLabel("Temperature", "RT");
            AddLabel("Humidity", "Normal");
            AddLabel("User Label", "");
        }

        public void AddLabel(string labelName, string labelValue)
        {
            VFString label = new VFString(labelName, labelValue);
            Add(label);
            // Hashtable.Add throws on an existing key, so any old entry is removed first. The list
            // still keeps the earlier label, but the table points to the newest one.
            LabelHashTable.Remove(labelName);
            LabelHashTable.Add(labelName, label);
        }

        private Hashtable m_labelHashTable = new Hashtable();
        public Hashtable LabelHashTable { get { return m_labelHashTable; } }

        public override bool FromDataTable(DataTable dataTable, ref int index)
        {
            if (!base.FromDataTable(dataTable, ref index)) return false;
            // The base load replaces the list contents, so the lookup table is rebuilt to match.
            // It is left untouched when the load fails.
            UpdateLabelHashTable();
            return true;
        }

        private void UpdateLabelHashTable()
        {
            LabelHashTable.Clear();
            foreach (VFString label in this)
            {
                // Removing first means that, when names repeat, the last label with a given name
                // in the list is the one that stays in the table.
                LabelHashTable.Remove(label.Name);
                // This stores the VFString itself, as AddLabel does, so the entry type is the
                // same whichever path filled the table.
                LabelHashTable.Add(label.Name, label);
            }
        }
    }
}
