/*
 * Keeps a DPhyStation's settings and a WinForms panel in step in both directions. Control events
 * call UpdateStation, which copies every control into the station and then calls UpdatePanel,
 * which redraws the controls from the station and may override values, such as forcing the trigger
 * source to AUX. UpdatePanel detaches each change handler while it sets that control, so its own
 * assignments do not trigger UpdateStation again. The scope app provider is handled separately and
 * refreshes the station's instrument list.
 */
using System;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.Instruments;
using System.Drawing;


namespace TelbeRen.ValiFrame.Stations
{
    public partial class ConfigurationPanel : IConfigurationPanel
    {
        /// <summary>
        /// The constructor requires a DPhyStation. The as-cast yields null for any other station,
        /// and UpdatePanel dereferences this field straight away.
        /// </summary>
        private DPhyStation m_MipiStation;
        /// <summary>
        /// Root directory that GetImage combines with "Images" and the file name to locate the
        /// configuration pictures.
        /// </summary>
        private string m_RootDirectory;

        public ConfigurationPanel(VFStation station)
        {
            m_MipiStation = station as DPhyStation;

            // Must come before UpdatePanel, which sets properties on the controls created here.
            InitializeComponent();

            // Set Directories
            m_RootDirectory = VFDirectories.GetDirectory("Root");

            // Initialise panel with station setting
            UpdatePanel();
        }

        // Modifies the station to match the panel's configuration.
        public void UpdateStation()
        {
            // Only indexes 0 and 1 are mapped. With no selection (-1), MipiConfiguration keeps its
            // previous value.
            if(SystemConfigurationComboBox.SelectedIndex == 0)
            {
                m_MipiStation.MipiConfiguration = MipiParBERTConfigE.M8190A;
            }
            else if (SystemConfigurationComboBox.SelectedIndex == 1)
            {
                m_MipiStation.MipiConfiguration = MipiParBERTConfigE.M8195A;
            }
            // The text comes from items such as "6 dB". UpdatePanel writes the value back as a
            // whole number plus " dB" (3 gives "3 dB"), the same form as the designer items.
            m_MipiStation.HsAttenuation = VFValue.ParseDimValue(HsAttenuationComboBox.Text);
            
            // The text must match the designer item exactly; any other text selects AUX.
            if(trigInComboBox.Text == "Channel 4")
            {
                m_MipiStation.ScopeTriggerSource = DsoTriggerSourceE.CHANnel4;
            }
            else
            {
                m_MipiStation.ScopeTriggerSource = DsoTriggerSourceE.AUX;
            }

            
            m_MipiStation.SwitchAvailable = hfSwitchCheckBox.Checked;
            m_MipiStation.UseVariableIsiChannel = variableISICheckBox.Checked;

            // Update panel with filtered station setting
            UpdatePanel();
        }

        // Modyfies the panel to match the current station configuration.
        public override void UpdatePanel()
        {
            // Without this, setting SelectedIndex below would raise UpdateStation, which calls
            // UpdatePanel again and re-enters this method.
            SystemConfigurationComboBox.SelectedIndexChanged -= new System.EventHandler(this.SystemConfigurationComboBox_SelectedIndexChanged);
            // Compare station configuration to know which to make visible/invisible
            // Set instruments according to configuration
            if (m_MipiStation.MipiConfiguration == MipiParBERTConfigE.M8190A)
            {
                SystemConfigurationComboBox.SelectedIndex = 0;
                SystemPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
                SystemPictureBox.Size = new Size(186, 174);
                SystemPictureBox.Image = GetImage("ConfigCPhyAwg.png");
                ConfigTextBox.Text = "This configuration uses two M8190A AWG modules\r\n";
                // The same controls are hidden or disabled in both branches. As a result, only the
                // system configuration and the scope app provider can be changed by the user.
                HsAttenuationComboBox.Visible = false;
                HsAttenuationLabel.Visible = false;
                variableISICheckBox.Visible = false;
                hfSwitchCheckBox.Visible = false;
                trigInComboBox.Enabled = false;
                // Both configurations force the trigger source to AUX, so a Channel 4 choice
                // made in UpdateStation is replaced here and the combo box always shows "Aux
                // Trigger In".
                m_MipiStation.ScopeTriggerSource = DsoTriggerSourceE.AUX;
            }
            else
            {
                SystemConfigurationComboBox.SelectedIndex = 1;
                SystemPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
                SystemPictureBox.Size = new Size(186, 174);
                SystemPictureBox.Image = GetImage("ConfigMipiM8195A.png");
                ConfigTextBox.Text = "This configuration uses M8195A AWG modules\r\n";
                HsAttenuationComboBox.Visible = false;
                HsAttenuationLabel.Visible = false;
                variableISICheckBox.Visible = false;
                hfSwitchCheckBox.Visible = false;
                trigInComboBox.Enabled = false;
                m_MipiStation.ScopeTriggerSource = DsoTriggerSourceE.AUX;
            }
            SystemConfigurationComboBox.SelectedIndexChanged += new System.EventHandler(this.SystemConfigurationComboBox_SelectedIndexChanged);

            HsAttenuationComboBox.SelectedIndexChanged -= new System.EventHandler(this.HsAttenuationComboBox_SelectedIndexChanged);
            // A stored value of 10 becomes "10 dB", which matches a designer item. The handler is
            // detached so this assignment does not write back to the station.
            HsAttenuationComboBox.Text = m_MipiStation.HsAttenuation.ToString("0") + " dB";
            HsAttenuationComboBox.SelectedIndexChanged += new System.EventHandler(this.HsAttenuationComboBox_SelectedIndexChanged);

            trigInComboBox.SelectedIndexChanged -= new System.EventHandler(this.trigInComboBox_SelectedIndexChanged);
            if(m_MipiStation.ScopeTriggerSource == DsoTriggerSourceE.CHANnel4)
            {
                trigInComboBox.Text = "Channel 4";
            }
            else
            {
                trigInComboBox.Text = "Aux Trigger In";
            }

            hfSwitchCheckBox.CheckedChanged -= new System.EventHandler(this.checkBox_CheckedChanged);
            hfSwitchCheckBox.Checked = m_MipiStation.SwitchAvailable;
            trigInComboBox.SelectedIndexChanged += new System.EventHandler(this.trigInComboBox_SelectedIndexChanged);
            hfSwitchCheckBox.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);

            variableISICheckBox.CheckedChanged -= new System.EventHandler(this.checkBox_CheckedChanged);
            variableISICheckBox.Checked = m_MipiStation.UseVariableIsiChannel;
            variableISICheckBox.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);

            // Any value other than Keysight shows index 0, "Agilent".
            if(m_MipiStation.MipiScopeAppCompany.Value == VFDvdFramework.RemoteLibCompanyNameE.Keysight)
            {
                scopeAppCompanyNameComboBox.SelectedIndex = 1;
            }
            else
            {
                scopeAppCompanyNameComboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Returns null on any exception, such as a missing or unreadable file. Assigning null to a
        /// PictureBox image leaves the box empty instead of failing.
        /// </summary>
        private Bitmap GetImage(string imageName)
        {
            try
            {
                Bitmap imageFile = new Bitmap(System.IO.Path.Combine(m_RootDirectory, "Images", imageName));
                return imageFile;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private void SystemConfigurationComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Each handler calls UpdateStation, which reads all controls rather than only the one
            // that changed.
            UpdateStation();
        }

        private void HsAttenuationComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateStation();
        }

        private void trigInComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateStation();
        }

        private void checkBox_CheckedChanged(object sender, EventArgs e)
        {
            // Both check boxes share this handler. UpdateStation then sets UseVariableIsiChannel
            // again, together with SwitchAvailable.
            m_MipiStation.UseVariableIsiChannel = variableISICheckBox.Checked;
            UpdateStation();
        }

        /// <summary>
        /// SelectionChangeCommitted is raised only by a user's choice, not by the SelectedIndex
        /// assignments in UpdatePanel. This handler therefore needs no detaching and does not go
        /// through UpdateStation.
        /// </summary>
        private void scopeAppCompanyNameComboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if(scopeAppCompanyNameComboBox.SelectedIndex == 1)
            {
                m_MipiStation.MipiScopeAppCompany.Value = VFDvdFramework.RemoteLibCompanyNameE.Keysight;
            }
            else
            {
                m_MipiStation.MipiScopeAppCompany.Value = VFDvdFramework.RemoteLibCompanyNameE.Agilent;
            }

            //Need to update as different company will require different scope driver
            m_MipiStation.UpdateInstrumentInUseList();
        }
    }
}
