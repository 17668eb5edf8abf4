using System;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Sequence;
using System.Windows.Forms;
using System.Drawing;
using TelbeRen.ValiFrame.Instruments;
using RemoteLibCompanyNameE = TelbeRen.ValiFrame.Instruments.VFDvdFramework.RemoteLibCompanyNameE;


namespace TelbeRen.ValiFrame.Stations
{
    /// <summary>
    /// Defines a class that acts as a configuration panel, which can be inserted in
    /// the VFramework GUIs tab container. This means the panel will lay within 
    /// the boundaries of whatever tab container you place it in.
    /// </summary>
    /// <remarks>
    /// This configuration panel type inherits from the abstract class "IConfigurationPanel",
    /// which again derives from the standard System.Windows.Forms.UserControl class. 
    /// You can view and edit the panel using the standard visual designer.
    /// </remarks>
    public partial class ConfigurationPanel : IConfigurationPanel
    {
        private CPhyStation m_CPhyStation;
        private String m_RootDirectory;
        public ConfigurationPanel(VFStation station)
        {
            // The station must be a CPhyStation; otherwise this is null and UpdatePanel throws.
            m_CPhyStation = station as CPhyStation;
            // Controls are created here, so this must run before UpdatePanel.
            InitializeComponent();
            m_RootDirectory = VFDirectories.GetDirectory("Root");
            UpdatePanel();

        }

        /// <summary>
        /// This function is used to update the station
        /// parameters based upon the GUI settings in the panel.
        /// </summary>
        public void UpdateStation()
        {
            // Indexes follow the designer item order (0 = M8190A, 1 = M8195A); any other index
            // leaves the configuration unchanged.
            if (SystemConfigurationComboBox.SelectedIndex == 0)
            {
                m_CPhyStation.CPhyConfiguration = CPhyConfigE.M8190A;
            }
            else if (SystemConfigurationComboBox.SelectedIndex == 1)
            {
                m_CPhyStation.CPhyConfiguration = CPhyConfigE.M8195A;
            }
            // This compares display text, so it must match the designer item exactly; any other
            // text, including none, selects AUX.
            if (trigInComboBox.Text == "Channel 4")
            {
                m_CPhyStation.ScopeTriggerSource = DsoTriggerSourceE.CHANnel4;
            }
            else
            {
                m_CPhyStation.ScopeTriggerSource = DsoTriggerSourceE.AUX;
            }
            UpdatePanel();
        }
        /// <summary>
        /// This function is used to update the panel display based on the 
        /// current properties of the station.
        /// </summary>
        public override void UpdatePanel()
        {
            // Replaces the designer's StretchImage and 231x203 settings.
            SystemPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            SystemPictureBox.Size = new Size(186, 174);

            // Detach the handler while the index is set from code; otherwise the change would call
            // UpdateStation, which calls back into UpdatePanel.
            this.SystemConfigurationComboBox.SelectedIndexChanged
                -= new System.EventHandler(this.SystemConfigurationComboBox_SelectedIndexChanged);

            // Any configuration other than M8190A is shown as index 1.
            if (m_CPhyStation.CPhyConfiguration == CPhyConfigE.M8190A)
            {
                SystemConfigurationComboBox.SelectedIndex = 0;
                SystemPictureBox.Image = GetImage("ConfigCPhyAwg.png");
                ConfigTextBox.Text = ("This configuration uses two M8190A AWG modules" + "\r\n");
            }
            else
            {
                SystemConfigurationComboBox.SelectedIndex = 1;
                SystemPictureBox.Image = GetImage("ConfigMipiM8195A.png");
                ConfigTextBox.Text = ("This configuration uses one M8195A AWG module" + "\r\n");
            }
            this.SystemConfigurationComboBox.SelectedIndexChanged
                += new System.EventHandler(this.SystemConfigurationComboBox_SelectedIndexChanged);

            // Setting Text on a DropDownList selects the matching item and raises
            // SelectedIndexChanged, so the handler is detached here for the same reason.
            this.trigInComboBox.SelectedIndexChanged
               -= new System.EventHandler(this.trigInComboBox_SelectedIndexChanged);
            
            if(m_CPhyStation.ScopeTriggerSource == DsoTriggerSourceE.CHANnel4)
            {
                trigInComboBox.Text = "Channel 4";
            }
            else
            {
                trigInComboBox.Text = "Aux Trigger In";
            }

           
                this.trigInComboBox.SelectedIndexChanged
                    += new System.EventHandler(this.trigInComboBox_SelectedIndexChanged);


            // No detach is needed here: SelectionChangeCommitted is raised only by user selection,
            // not when SelectedIndex is set from code.
            if (m_CPhyStation.MipiScopeAppCompany.Value == RemoteLibCompanyNameE.Keysight)
            {
                this.scopeAppCompanyNameComboBox.SelectedIndex = 1;
            }
            else
            {
                this.scopeAppCompanyNameComboBox.SelectedIndex = 0;
            }
        }


        /// <summary>
        /// Returns null on any failure, such as a missing file, which leaves the picture box empty.
        /// </summary>
        private Bitmap GetImage(String imageName)
        {
            try
            {
                Bitmap image = new Bitmap(System.IO.Path.Combine(m_RootDirectory, "Images", imageName));
                return image;
            }
            catch (Exception)
            {
                return null;
            }
        }
        #region Event Handling
        /// <summary>
        /// Occurs when the "SystemConfigurationComboBox" changes the selected setting.
        /// </summary>
        private void SystemConfigurationComboBox_SelectedIndexChanged(object sender,EventArgs e)
        {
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

        private void scopeAppCompanyNameComboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Index 1 is Keysight; anything else is stored as Agilent.
            if (scopeAppCompanyNameComboBox.SelectedIndex == 1)
            {
                m_CPhyStation.MipiScopeAppCompany.Value = RemoteLibCompanyNameE.Keysight;
            }
            else
            {
                m_CPhyStation.MipiScopeAppCompany.Value = RemoteLibCompanyNameE.Agilent;
            }
            m_CPhyStation.UpdateInstrumentInUseList();
        }

        #endregion
    }
}
