/*
 * Lets the user view and edit eleven MIPI timing parameters as text rows in a list and turns them
 * back into a MipiTimings value. Setting MipiTiming stores the value and writes each field into
 * its row, converting seconds to "ns" or "µs" text, while reading MipiTiming parses every row's
 * text back into the stored value first. Picking a row copies its text into the text box, and each
 * keystroke there is written straight back into that row. Rows are matched to fields by their
 * exact first-column text, so the names added in the constructor must match the literals in
 * DisplayTimings and UpdateMipiTiming.
 */
using System;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
    public partial class MipiTimingDialog : Form
    {
        /// <summary>
        /// Holds the timings most recently assigned, loaded by the minimum button or rebuilt from
        /// the rows; the list rows are the working copy while the dialog is open.
        /// </summary>
        private MipiTimings m_MipiTimings;
        /// <summary>
        /// Row that receives text box edits; it stays set to the last picked row even after the
        /// selection becomes empty.
        /// </summary>
        private ListViewItem m_SelectedTimingListViewItem = null;

        /// <summary>
        /// Reading this returns the parsed row text, not the assigned value, so values come back
        /// rounded as displayed (for example 40.4 ns shows as "40 ns" and reads back as whatever
        /// VFValue.ParseDimValue gives for that text).
        /// </summary>
        public MipiTimings MipiTiming
        {
            get
            {
                UpdateMipiTiming();
                return m_MipiTimings;
            }
            set
            {
                m_MipiTimings = value;
                DisplayTimings();
            }
        }

        public MipiTimingDialog()
        {
            InitializeComponent();

            // Removes the single row set up by the designer so that each of the eleven parameters
            // appears once; the values given here are shown only until MipiTiming is set.
            timingListView.Items.Clear();
            ListViewItem listViewItem;

            listViewItem = new ListViewItem(new string[] { "T_HS-Prepare", "100 ns" });
            timingListView.Items.Add(listViewItem);

            listViewItem = new ListViewItem(new string[] { "T_HS-Zero", "100 ns" });
            timingListView.Items.Add(listViewItem);

            listViewItem = new ListViewItem(new string[] { "T_HS-Trail", "50 ns" });
            timingListView.Items.Add(listViewItem);

            listViewItem = new ListViewItem(new string[] { "T_HS-Exit", "50 ns" });
            timingListView.Items.Add(listViewItem);

            listViewItem = new ListViewItem(new string[] { "T_Clock-Pre", "80 ns" });
            timingListView.Items.Add(listViewItem);

            listViewItem = new ListViewItem(new string[] { "T_Clock-Prepare", "80 ns" });
            timingListView.Items.Add(listViewItem);

            listViewItem = new ListViewItem(new string[] { "T_Clock-Zero", "300 ns" });
            timingListView.Items.Add(listViewItem);

            listViewItem = new ListViewItem(new string[] { "T_Clock-Trail", "50 ns" });
            timingListView.Items.Add(listViewItem);

            listViewItem = new ListViewItem(new string[] { "T_Clock-Post", "50 ns" });
            timingListView.Items.Add(listViewItem);

            listViewItem = new ListViewItem(new string[] { "T_InitialSkewCal", "22 µs" });
            timingListView.Items.Add(listViewItem);

            listViewItem = new ListViewItem(new string[] { "T_PeriodicSkewCal", "3 µs" });
            timingListView.Items.Add(listViewItem);
        }

        private void setTimingsToMinButton_Click(object sender, EventArgs e)
        {
            // Uses the frequencies of the current timings, so MipiTiming should be set before this
            // is clicked; the result replaces every field and any edits typed into the rows are
            // overwritten by DisplayTimings.
            m_MipiTimings = MipiPatternGenerator.CalculateMinimumTimings(m_MipiTimings.HsFrequency, m_MipiTimings.LpFrequency);
            DisplayTimings();
        }

        /// <summary>
        /// Timings are stored in seconds: the nine nanosecond fields are multiplied by 1e9 and
        /// rounded to the nearest whole number by the "0" format, while the two skew calibration
        /// fields are multiplied by 1e6 and rounded up.
        /// </summary>
        private void DisplayTimings()
        {
            double dispTimeNs, dispTimeUs;
            ListView.ListViewItemCollection listViewItems = timingListView.Items;

            for (int iTiming = 0; iTiming < listViewItems.Count; iTiming++)
            {
                if (listViewItems[iTiming].Text == "T_HS-Prepare")
                {
                    dispTimeNs = m_MipiTimings.T_HsPrepare * 1e9;
                    listViewItems[iTiming].SubItems[1].Text = dispTimeNs.ToString("0") + " ns";
                }
                if (listViewItems[iTiming].Text == "T_HS-Zero")
                {
                    dispTimeNs = m_MipiTimings.T_HsZero * 1e9;
                    listViewItems[iTiming].SubItems[1].Text = dispTimeNs.ToString("0") + " ns";
                }
                if (listViewItems[iTiming].Text == "T_HS-Trail")
                {
                    dispTimeNs = m_MipiTimings.T_HsTrail * 1e9;
                    listViewItems[iTiming].SubItems[1].Text = dispTimeNs.ToString("0") + " ns";
                }
                if (listViewItems[iTiming].Text == "T_HS-Exit")
                {
                    dispTimeNs = m_MipiTimings.T_HsExit * 1e9;
                    listViewItems[iTiming].SubItems[1].Text = dispTimeNs.ToString("0") + " ns";
                }
                if (listViewItems[iTiming].Text == "T_Clock-Pre")
                {
                    dispTimeNs = m_MipiTimings.T_ClockPre * 1e9;
                    listViewItems[iTiming].SubItems[1].Text = dispTimeNs.ToString("0") + " ns";
                }
                if (listViewItems[iTiming].Text == "T_Clock-Prepare")
                {
                    dispTimeNs = m_MipiTimings.T_ClockPrepare * 1e9;
                    listViewItems[iTiming].SubItems[1].Text = dispTimeNs.ToString("0") + " ns";
                }
                if (listViewItems[iTiming].Text == "T_Clock-Zero")
                {
                    dispTimeNs = m_MipiTimings.T_ClockZero * 1e9;
                    listViewItems[iTiming].SubItems[1].Text = dispTimeNs.ToString("0") + " ns";
                }
                if (listViewItems[iTiming].Text == "T_Clock-Trail")
                {
                    dispTimeNs = m_MipiTimings.T_ClockTrail * 1e9;
                    listViewItems[iTiming].SubItems[1].Text = dispTimeNs.ToString("0") + " ns";
                }
                if (listViewItems[iTiming].Text == "T_Clock-Post")
                {
                    dispTimeNs = m_MipiTimings.T_ClockPost * 1e9;
                    listViewItems[iTiming].SubItems[1].Text = dispTimeNs.ToString("0") + " ns";
                }
                if (listViewItems[iTiming].Text == "T_InitialSkewCal")
                {
                    dispTimeUs = m_MipiTimings.T_InitialSkewCal * 1e6;
                    // Rounds up, so 2.5e-6 s shows as "3 µs" and a later read of MipiTiming
                    // returns the larger value.
                    listViewItems[iTiming].SubItems[1].Text = Math.Ceiling(dispTimeUs).ToString("0") + " µs";
                }
                if (listViewItems[iTiming].Text == "T_PeriodicSkewCal")
                {
                    dispTimeUs = m_MipiTimings.T_PeriodicSkewCal * 1e6;
                    listViewItems[iTiming].SubItems[1].Text = Math.Ceiling(dispTimeUs).ToString("0") + " µs";
                }
            }
            // Refreshes the text box with the selected row's new text; setting it raises
            // TextChanged, which writes the same text back into that row.
            timingListView_SelectedIndexChanged(this, new EventArgs());
        }

        private void UpdateMipiTiming()
        {
            // Starts from the stored timings so that fields without a row, such as the
            // frequencies, keep their values.
            MipiTimings newMipiTimings = m_MipiTimings;
            ListView.ListViewItemCollection listViewItems = timingListView.Items;

            for (int iTiming = 0; iTiming < listViewItems.Count; iTiming++)
            {
                if (listViewItems[iTiming].Text == "T_HS-Prepare")
                {
                    // Each field takes the row's text exactly as typed, unit suffix included;
                    // nothing is checked until this parse runs.
                    newMipiTimings.T_HsPrepare = VFValue.ParseDimValue(listViewItems[iTiming].SubItems[1].Text);
                }
                if (listViewItems[iTiming].Text == "T_HS-Zero")
                {
                    newMipiTimings.T_HsZero = VFValue.ParseDimValue(listViewItems[iTiming].SubItems[1].Text);
                }
                if (listViewItems[iTiming].Text == "T_HS-Trail")
                {
                    newMipiTimings.T_HsTrail = VFValue.ParseDimValue(listViewItems[iTiming].SubItems[1].Text);
                }
                if (listViewItems[iTiming].Text == "T_HS-Exit")
                {
                    newMipiTimings.T_HsExit = VFValue.ParseDimValue(listViewItems[iTiming].SubItems[1].Text);
                }
                if (listViewItems[iTiming].Text == "T_Clock-Pre")
                {
                    newMipiTimings.T_ClockPre = VFValue.ParseDimValue(listViewItems[iTiming].SubItems[1].Text);
                }
                if (listViewItems[iTiming].Text == "T_Clock-Prepare")
                {
                    newMipiTimings.T_ClockPrepare = VFValue.ParseDimValue(listViewItems[iTiming].SubItems[1].Text);
                }
                if (listViewItems[iTiming].Text == "T_Clock-Zero")
                {
                    newMipiTimings.T_ClockZero = VFValue.ParseDimValue(listViewItems[iTiming].SubItems[1].Text);
                }
                if (listViewItems[iTiming].Text == "T_Clock-Trail")
                {
                    newMipiTimings.T_ClockTrail = VFValue.ParseDimValue(listViewItems[iTiming].SubItems[1].Text);
                }
                if (listViewItems[iTiming].Text == "T_Clock-Post")
                {
                    newMipiTimings.T_ClockPost = VFValue.ParseDimValue(listViewItems[iTiming].SubItems[1].Text);
                }
                if (listViewItems[iTiming].Text == "T_InitialSkewCal")
                {
                    newMipiTimings.T_InitialSkewCal = VFValue.ParseDimValue(listViewItems[iTiming].SubItems[1].Text);
                }
                if (listViewItems[iTiming].Text == "T_PeriodicSkewCal")
                {
                    newMipiTimings.T_PeriodicSkewCal = VFValue.ParseDimValue(listViewItems[iTiming].SubItems[1].Text);
                }
            }
            m_MipiTimings = newMipiTimings;
        }

        private void timingListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // When the selection becomes empty the label, text box and remembered row are left as
            // they were.
            if (timingListView.SelectedItems.Count > 0)
            {
                m_SelectedTimingListViewItem = timingListView.SelectedItems[0];
                // Replaces the "Value:" caption with the parameter name so the user sees which row
                // the text box edits.
                timingParameterLabel.Text = timingListView.SelectedItems[0].Text;
                timingTextBox.Text = timingListView.SelectedItems[0].SubItems[1].Text;
            }
        }

        private void timingTextBox_TextChanged(object sender, EventArgs e)
        {
            if (m_SelectedTimingListViewItem != null)
            {
                // Copies the raw text without validation, so an entry that cannot be parsed is
                // only met when MipiTiming is next read.
                m_SelectedTimingListViewItem.SubItems[1].Text = timingTextBox.Text;
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // The dialog has no control box, so this button and Cancel are the ways it closes with
            // a result.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
    }
}
