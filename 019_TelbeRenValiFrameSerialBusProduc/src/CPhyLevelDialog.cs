/*
 * Shows a set of C-PHY levels (A, B and C high/mid/low voltages, LP high and low voltages, and two
 * termination resistances) as editable text rows in a list, and turns the edited text back into a
 * CPhyLevels value. Assigning the CPhyLevels property stores the value and writes each field into
 * the value column of the row whose first-column text matches. Reading the property parses every
 * value column back into the stored object before returning it. Selecting a row copies its name
 * and value into the label and text box, and typing in the box writes straight back into that row,
 * so the list text is the only working copy while the dialog is open.
 */
using System;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.SerialBusProducts.CPhy
{
    public partial class CPhyLevelDialog : Form
    {
        /// <summary>
        /// Levels last assigned or last rebuilt from the list; it must be set through the property
        /// before the getter is read, since both display and update dereference it.
        /// </summary>
        private CPhyLevels m_Levels;
        /// <summary>
        /// Row whose value column the text box edits; stays null until a row is first selected, so
        /// typing before then changes nothing.
        /// </summary>
        private ListViewItem m_SelectedLevelListViewItem;

        public CPhyLevelDialog()
        {
            InitializeComponent();

            // Removes the single placeholder row the designer adds, so the list holds only the 17
            // rows below.
            levelsListView.Items.Clear();

            // The first-column text of each row is the key that DisplayLevels and UpdateCPhyLevels
            // match exactly, so renaming a row here means changing both methods or that row is
            // skipped silently.
            ListViewItem item =new ListViewItem(new string[]{"HS High Level A", "300 mV"},-1);
            levelsListView.Items.Add(item);

            item = new ListViewItem(new string[] { "HS Mid Level A", "200 mV" }, -1);
            levelsListView.Items.Add(item);

            item = new ListViewItem(new string[] { "HS Low Level A", "100 mV" }, -1);
            levelsListView.Items.Add(item);

            item = new ListViewItem(new string[] { "HS High Level B", "300 mV" }, -1);
            levelsListView.Items.Add(item);

            item = new ListViewItem(new string[] { "HS Mid Level B", "200 mV" }, -1);
            levelsListView.Items.Add(item);

            item = new ListViewItem(new string[] { "HS Low Level B", "100 mV" }, -1);
            levelsListView.Items.Add(item);

            item = new ListViewItem(new string[] { "HS High Level C", "300 mV" }, -1);
            levelsListView.Items.Add(item);

            item = new ListViewItem(new string[] { "HS Mid Level C", "200 mV" }, -1);
            levelsListView.Items.Add(item);

            item = new ListViewItem(new string[] { "HS Low Level C", "100 mV" }, -1);
            levelsListView.Items.Add(item);

            item = new ListViewItem(new string[] { "LP High Level A", "800 mV" }, -1);
            levelsListView.Items.Add(item);

            item = new ListViewItem(new string[] { "LP High Level B", "800 mV" }, -1);
            levelsListView.Items.Add(item);

            item = new ListViewItem(new string[] { "LP High Level C", "800 mV" }, -1);
            levelsListView.Items.Add(item);

            item = new ListViewItem(new string[] { "LP Low Level A", "0 mV" }, -1);
            levelsListView.Items.Add(item);

            item = new ListViewItem(new string[] { "LP Low Level B", "0 mV" }, -1);
            levelsListView.Items.Add(item);

            item = new ListViewItem(new string[] { "LP Low Level C", "0 mV" }, -1);
            levelsListView.Items.Add(item);

            item = new ListViewItem(new string[] { "HS Term. Res.", "50 Ohm" }, -1);
            levelsListView.Items.Add(item);

            item = new ListViewItem(new string[] { "LP Term. Res.", "1 MOhm" }, -1);
            levelsListView.Items.Add(item);

        }

        public CPhyLevels CPhyLevels
        {
            get
            {
                // Parses the current list text into m_Levels before handing it out, so edits made
                // in the text box are returned even if the dialog was cancelled.
                this.UpdateCPhyLevels();
                return m_Levels;
            }
            set
            {
                // Setting the field before DisplayLevels matters because DisplayLevels reads every
                // value from m_Levels.
                m_Levels = value;
                this.DisplayLevels();
            }
        }


        private void setLevelsToDefaultButton_Click(object sender, EventArgs e)
        {
        }

        private void DisplayLevels()
        {
            // Voltages are stored in volts and shown in whole millivolts: 0.3 V times 1000 gives
            // 300, formatted as "300 mV"; the "0" format rounds away any fraction, so 0.2504 V
            // shows as "250 mV".
            double levelValue;
            ListView.ListViewItemCollection levels = levelsListView.Items;
            for (int i = 0; i < levels.Count; i++)
            {
                // Each row is tested against every name and the tests are independent, so a row
                // whose text matches none of them keeps its previous value text.
                if (levels[i].Text == "HS High Level A")
                {
                    levelValue = m_Levels.V_AHigh * 1000;
                    levels[i].SubItems[1].Text = levelValue.ToString("0") + " mV";
                }
                if (levels[i].Text == "HS Mid Level A")
                {
                    levelValue = m_Levels.V_AMid * 1000;
                    levels[i].SubItems[1].Text = levelValue.ToString("0") + " mV";
                }
                if (levels[i].Text == "HS Low Level A")
                {
                    levelValue = m_Levels.V_ALow * 1000;
                    levels[i].SubItems[1].Text = levelValue.ToString("0") + " mV";
                }

                if (levels[i].Text == "HS High Level B")
                {
                    levelValue = m_Levels.V_BHigh * 1000;
                    levels[i].SubItems[1].Text = levelValue.ToString("0") + " mV";
                }
                if (levels[i].Text == "HS Mid Level B")
                {
                    levelValue = m_Levels.V_BMid * 1000;
                    levels[i].SubItems[1].Text = levelValue.ToString("0") + " mV";
                }
                if (levels[i].Text == "HS Low Level B")
                {
                    levelValue = m_Levels.V_BLow * 1000;
                    levels[i].SubItems[1].Text = levelValue.ToString("0") + " mV";
                }

                if (levels[i].Text == "HS High Level C")
                {
                    levelValue = m_Levels.V_CHigh * 1000;
                    levels[i].SubItems[1].Text = levelValue.ToString("0") + " mV";
                }
                if (levels[i].Text == "HS Mid Level C")
                {
                    levelValue = m_Levels.V_CMid * 1000;
                    levels[i].SubItems[1].Text = levelValue.ToString("0") + " mV";
                }
                if (levels[i].Text == "HS Low Level C")
                {
                    levelValue = m_Levels.V_CLow * 1000;
                    levels[i].SubItems[1].Text = levelValue.ToString("0") + " mV";
                }

                if (levels[i].Text == "LP High Level A")
                {
                    levelValue = m_Levels.V_LPHighA * 1000;
                    levels[i].SubItems[1].Text = levelValue.ToString("0") + " mV";
                }
                if (levels[i].Text == "LP High Level B")
                {
                    levelValue = m_Levels.V_LPHighB * 1000;
                    levels[i].SubItems[1].Text = levelValue.ToString("0") + " mV";
                }
                if (levels[i].Text == "LP High Level C")
                {
                    levelValue = m_Levels.V_LPHighC * 1000;
                    levels[i].SubItems[1].Text = levelValue.ToString("0") + " mV";
                }

                if (levels[i].Text == "LP Low Level A")
                {
                    levelValue = m_Levels.V_LPLowA * 1000;
                    levels[i].SubItems[1].Text = levelValue.ToString("0") + " mV";
                }
                if (levels[i].Text == "LP Low Level B")
                {
                    levelValue = m_Levels.V_LPLowB * 1000;
                    levels[i].SubItems[1].Text = levelValue.ToString("0") + " mV";
                }
                if (levels[i].Text == "LP Low Level C")
                {
                    levelValue = m_Levels.V_LPLowC * 1000;
                    levels[i].SubItems[1].Text = levelValue.ToString("0") + " mV";
                }

                if (levels[i].Text == "HS Term. Res.")
                {
                    // The HS resistance is written in ohms with only rounding, so a stored 50
                    // shows as "50 O".
                    levels[i].SubItems[1].Text = m_Levels.HSTermResistor.ToString("0") + " O";
                }
                if (levels[i].Text == "LP Term. Res.")
                {
                    // The LP resistance is scaled to megohms: a stored 1e6 becomes 1, shown as "1
                    // MO".
                    levelValue = m_Levels.LPTermResistor/1e6;
                    levels[i].SubItems[1].Text = levelValue.ToString("0") + " MO";
                }

            }

            // Refreshes the label and text box from the selected row so they show the newly
            // written value; with no row selected the handler does nothing.
            this.levelsListView_SelectedIndexChanged(this, new EventArgs());

        }

        private void UpdateCPhyLevels()
        {
            // Every field is assigned into this local and then stored back into m_Levels at the
            // end, so the result ends up in the field whatever kind of type CPhyLevels is.
            CPhyLevels levels = m_Levels;
            ListView.ListViewItemCollection items = levelsListView.Items;
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].Text == "HS High Level A")
                {
                    // The text parsed here is whatever the text box last put into the row,
                    // including the unit suffix written by DisplayLevels such as "300 mV"; the
                    // result depends entirely on VFValue.ParseDimValue.
                    levels.V_AHigh = VFValue.ParseDimValue(items[i].SubItems[1].Text);
                }
                if (items[i].Text == "HS Mid Level A")
                {
                    levels.V_AMid = VFValue.ParseDimValue(items[i].SubItems[1].Text);
                }
                if (items[i].Text == "HS Low Level A")
                {
                    levels.V_ALow = VFValue.ParseDimValue(items[i].SubItems[1].Text);
                }


                if (items[i].Text == "HS High Level B")
                {
                    levels.V_BHigh = VFValue.ParseDimValue(items[i].SubItems[1].Text);
                }
                if (items[i].Text == "HS Mid Level B")
                {
                    levels.V_BMid = VFValue.ParseDimValue(items[i].SubItems[1].Text);
                }
                if (items[i].Text == "HS Low Level B")
                {
                    levels.V_BLow = VFValue.ParseDimValue(items[i].SubItems[1].Text);
                }


                if (items[i].Text == "HS High Level C")
                {
                    levels.V_CHigh = VFValue.ParseDimValue(items[i].SubItems[1].Text);
                }
                if (items[i].Text == "HS Mid Level C")
                {
                    levels.V_CMid = VFValue.ParseDimValue(items[i].SubItems[1].Text);
                }
                if (items[i].Text == "HS Low Level C")
                {
                    levels.V_CLow = VFValue.ParseDimValue(items[i].SubItems[1].Text);
                }


                if (items[i].Text == "LP High Level A")
                {
                    levels.V_LPHighA = VFValue.ParseDimValue(items[i].SubItems[1].Text);
                }
                if (items[i].Text == "LP High Level B")
                {
                    levels.V_LPHighB = VFValue.ParseDimValue(items[i].SubItems[1].Text);
                }
                if (items[i].Text == "LP High Level C")
                {
                    levels.V_LPHighC = VFValue.ParseDimValue(items[i].SubItems[1].Text);
                }


                if (items[i].Text == "LP Low Level A")
                {
                    levels.V_LPLowA = VFValue.ParseDimValue(items[i].SubItems[1].Text);
                }
                if (items[i].Text == "LP Low Level B")
                {
                    levels.V_LPLowB = VFValue.ParseDimValue(items[i].SubItems[1].Text);
                }
                if (items[i].Text == "LP Low Level C")
                {
                    levels.V_LPLowC = VFValue.ParseDimValue(items[i].SubItems[1].Text);
                }


                if (items[i].Text == "HS Term. Res.")
                {
                    // The HS and LP resistances are parsed from the same display strings, "50 O"
                    // and "1 MO", that DisplayLevels produced.
                    levels.HSTermResistor = VFValue.ParseDimValue(items[i].SubItems[1].Text);
                }
                if (items[i].Text == "LP Term. Res.")
                {
                    levels.LPTermResistor = VFValue.ParseDimValue(items[i].SubItems[1].Text);
                }


            }

            // Stores the rebuilt levels so later reads and displays use the parsed values.
            m_Levels = levels;


        }

        private void levelsListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // When the selection is cleared the count is zero, so the previous row, label and text
            // box stay as they were and typing still edits that earlier row.
            if (this.levelsListView.SelectedItems.Count>0)
            {
                // The row is remembered before the text box is set because setting the text fires
                // levelTextBox_TextChanged, which writes into m_SelectedLevelListViewItem; that
                // writes the value just copied back to its own row and changes nothing.
                m_SelectedLevelListViewItem = this.levelsListView.SelectedItems[0];
                this.levelParameterLabel.Text = this.levelsListView.SelectedItems[0].Text;
                this.levelTextBox.Text = this.levelsListView.SelectedItems[0].SubItems[1].Text;
            }
        }

        private void levelTextBox_TextChanged(object sender, EventArgs e)
        {
            if (m_SelectedLevelListViewItem != null)
            {
                // Raw text goes into the row without checking; it is parsed only when the
                // CPhyLevels getter runs.
                m_SelectedLevelListViewItem.SubItems[1].Text = levelTextBox.Text;
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {

            // Only the result is set here; the caller reads the CPhyLevels property afterwards to
            // get the parsed values.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // The list text is not reverted, so DialogResult is the only sign that the edits
            // should be dropped.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }


    }
}
