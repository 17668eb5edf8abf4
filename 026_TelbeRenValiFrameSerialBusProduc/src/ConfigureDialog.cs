/*
 * Lets the user register a device under test and edit its MIPI receiver or transmitter test setup
 * before a run. The constructor and UpdateDialog copy values from the MipiProduct, its ProductInfo
 * property bag and the station into the controls. Ok_Button_Click validates the channel mapping,
 * writes everything back through StoreBackProductInfo and DistributeProductInfo, saves database
 * properties and reloads the spec. Product and serial numbers come from the station database, or
 * from history files under the root directory when it is offline, and the three methods that fill
 * or act on those lists share the m_Processed flag so one cannot start while another has it
 * cleared. Event handlers keep exclusive transmitter options, visible group boxes and derived
 * values such as default timing in step as the user edits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.DataBase;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.Stations;
using TelbeRen.ValiFrame.UserInterface;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
    /// <summary>
    /// Holds the dialog state between showings: the m_ fields mirror product values while the user
    /// edits, and the control fields are created in InitializeComponent.
    /// </summary>
    public class ConfigureDialog : Form
    {
        /// <summary>
        /// History file read and appended offline for known product numbers;
        /// ProductNumberTextBox_Leave builds the same path from its own literal, so renaming the
        /// file means changing both places.
        /// </summary>
        private const string m_ProductNumberHistoryFileName = "ProductNumberHist.vhist";
        /// <summary>
        /// Suffix appended directly after the product number, with no separator, to name the
        /// per-product serial history file; for product number X1 the file is
        /// History\X1SerialNumberHist.vhist under the root directory.
        /// </summary>
        private const string m_SerialNumberHistoryFileName = "SerialNumberHist.vhist";
        /// <summary>
        /// True until the first OK; while true the user name stays editable and UpdateDialog offers
        /// the Register button for unregistered products on an online station.
        /// </summary>
        private bool m_firstTime = true;
        /// <summary>
        /// Working copy of the HS frequency list; UpdateDialog fills it from the product, and
        /// UpdateFrequencies is the method that copies it back, so text in the HS box reaches the
        /// product only through that method.
        /// </summary>
        private VFValueArray1D m_HsFrequencies = new VFValueArray1D("HS Frequencies", UnitType.Frequency);
        /// <summary>
        /// The product constructor replaces this with the station's DataBaseOffline value; most
        /// history-file versus database branches below read it.
        /// </summary>
        private bool m_DatbaseOffline = true;
        /// <summary>
        /// Reentrancy flag shared by QueryProductNumbers, AddAutoCompleteSerialNumbers and
        /// ProcessProductInfo: each returns at once while it is false, clears it while working and
        /// must set it back to true on every exit path, or all three stop doing anything.
        /// </summary>
        private bool m_Processed = true;
        private MipiProduct m_Product;
        /// <summary>
        /// Taken from Product.LpFrequency in UpdateDialog; UpdateFrequencies parses the LP text box
        /// into it and copies it to the product.
        /// </summary>
        private VFValue m_LpFrequency;
        /// <summary>
        /// Bound to TxHsDataRateTextBox by the constructor; for transmitters its value becomes
        /// entry 0 of Product.HsFrequencies.
        /// </summary>
        private VFValue m_TxHsDataRate = new VFValue("HS DataRate", 800.0E+6, UnitType.Frequency);
        /// <summary>
        /// Timings last applied to the product; each replacement after UpdateDialog (timing dialog,
        /// spec change, frequency change) is also written to Product.DefaultTiming.
        /// </summary>
        private MipiTimings m_DefaultTimings;
        private MipiLevels m_DefaultLevels;
        /// <summary>
        /// Mirrors triggeredStartCheckBox through its CheckedChanged handler; StoreBackProductInfo
        /// reads the check box itself, not this field.
        /// </summary>
        private VFBoolean m_TriggeredStart = new VFBoolean("Triggered Start", false,
                "LP11 is sent until after ResetDUT call, test pattern afterwards");

        /// <summary>
        /// Set from the "Pattern Mode" property in UpdateDialog; SequenceRadioButton_CheckedChanged
        /// changes its value and StoreBackProductInfo writes it back under the same key.
        /// </summary>
        private VFEnum<MipiModeE> m_PatternMode;
        /// <summary>
        /// Pattern file names shown in the HS, LP, ULP and behavioral boxes: compliance mode shows
        /// the two compliance files, with the LP file also in the ULP box, and the frame modes show
        /// the four sequence files.
        /// </summary>
        private VFString m_HsCompliancePatternFile;
        private VFString m_LpCompliancePatternFile;
        private VFString m_HsSequenceFile;
        private VFString m_LpSequenceFile;
        private VFString m_UlpSequenceFile;
        private VFString m_BehavioralSequenceFile;
        /// <summary>
        /// Number of channels as a 1-based count; the channel combo box uses a 0-based index, so
        /// count = SelectedIndex + 1.
        /// </summary>
        private VFInteger m_NumberOfChannels;

        private IVFDataBase m_Database;

        /// <summary>
        /// Product IDs parallel to m_SerialNumberCollection when online: entry i belongs to serial
        /// number i, which ProcessProductInfo relies on when it looks a serial up by index.
        /// </summary>
        private int[] m_ProductIDs;
        /// <summary>
        /// Rebuilt from scratch by QueryProductNumbers on each call; also used offline to decide
        /// whether a product number is already in the history file.
        /// </summary>
        private AutoCompleteStringCollection m_ProductNumbersCollection;
        private AutoCompleteStringCollection m_SerialNumberCollection;

        private IContainer components;
        private Button RegisterButton;
        private Button Ok_Button;
        private Label label1;
        private GroupBox receiverConfigGroupBox;
        private Label label4;
        private Label label5;
        private TextBox ProductionIDTextBox;
        private Label label6;
        private Label label7;
        private Label label8;
        private TextBox DescriptionTextBox;
        private TextBox InitialStartDateTextBox;
        private TextBox LastTestDateTextBox;
        private Label label9;
        private TextBox UserNameTextBox;
        private GroupBox ProductGroupBox;
        private CheckBox ClearSerialNumberCheckBox;
        private GroupBox TestGroupBox;
        private TextBox CommentTextBox;
        private Label label10;
        private Label label11;
        private RadioButton ComplianceRadioButton;
        private ComboBox ProductTypeCombobox;
        private RadioButton ExpertModeRadioButton;
        private Panel DataBasePanel;
        private ComboBox serialNumberComboBox;
        private ComboBox productNumberComboBox;
        private GroupBox SourceConfigGroupBox;
        private Label specLabel;
        private ComboBox specComboBox;
        private TextBox hsFrequencyTextBox;
        private Label hsFrequencyLabel;
        private TextBox lpFrequencyTextBox;
        private Label lpFrequencyLabel;
        private TextBox syncWordTextBox;
        private Label syncWordLabel;
        private CheckBox lsbCheckBox;
        private TextBox laSettingPathTextBox;
        private Label label2;
        private CheckBox TxDataLpEscapeModeCheckBox;
        private Label label3;
        private VFValueTextBox TxHsDataRateTextBox;
        private Label channelsLabel;
        private Label label20;
        private ComboBox BerReaderComboBox;
        private TextBox BerReaderAddressTextBox;
        private Label label19;
        private TextBox ulpPatternTextBox;
        private TextBox lpPatternTextBox;
        private Button selectSequencButton;
        private TextBox hsPatternTextBox;
        private Label label24;
        private Label label23;
        private Label label22;
        private RadioButton FrameRadioButton;
        private RadioButton compliancePatternRadioButton;
        private RadioButton frameContClkRadioButtton;
        private Button defaultTimingButton;
        private Button defaultLevelsButton;
        private VFValueTextBox manualAlignmentTextBox;
        private CheckBox manualAlignmentCheckBox;
        private RadioButton AutoLoadSwitchingRadioButton;
        private RadioButton ManualLoadSwitchingRadioButton;
        private TextBox ScopeSettingsFileTextBox;
        private Label label15;
        private Label label25;
        private Label label17;
        private Label label16;
        private Label label14;
        private Label label13;
        private Label label12;
        private ComboBox ClknComboBox;
        private ComboBox DiffClkComboBox;
        private ComboBox DpComboBox;
        private ComboBox ClkpComboBox;
        private ComboBox DnComboBox;
        private CheckBox ContinuousClockModeCheckBox;
        private CheckBox singleLaneCheckBox;
        private ComboBox txSpecVersionComboBox;
        private Label txSpecVersionLabel;
        private TextBox behavioralPatternTextBox;
        private Label label21;
        private CheckBox testAllLanesSimultaneouslyCheckBox;
        private Label label26;
        private ComboBox BerLimitComboBox;
        private CheckBox multiBusButton;
        private CheckBox TxClkULPSModeCheckBox;
        private CheckBox TxInformativeTestCheckBox;
        private CheckBox ContinuousDataModeCheckBox;
        private CheckBox TxClockLpEscapeModeCheckBox;
        private ComboBox ConnectionTypeComboBox;
        private Label ConnectionTypeLabel;
        private Label layoutLabel;
        private TextBox layoutTextBox;
        private ComboBox ChannelCountComboBox;
        private CheckBox separateClockCheckBox;
        private CheckBox triggeredStartCheckBox;

        /**************************************************************************/
        /* Constructor                                                            */
        /**************************************************************************/
        public ConfigureDialog( MipiProduct product )
        {
            // Controls must exist before anything below touches them; both value text boxes start
            // with a null Value and get their bound VFValue objects here.
            InitializeComponent();
            TxHsDataRateTextBox.Value = m_TxHsDataRate;
            manualAlignmentTextBox.Value =
                    new VFValue("manual Alignment", 0.0, UnitType.Time);

            //Setting up the lane conifguration
            DPhyStation dphyStation = product.Station as DPhyStation;
            // Lane setup depends on the station's configuration: the four-lane ParBERT setup keeps
            // the designer's fixed channel list and locks it, the M8195A setup rebuilds the list
            // from the station's channel count, and any other setup shows the separate-clock
            // option. Single-lane and multi-bus are hidden in every case here;
            // ProductTypeCombobox_SelectedIndexChanged shows them again for receivers on the other
            // setups.
            if (dphyStation.MipiConfiguration == MipiParBERTConfigE.ParBERT4Lanes)
            {
                ChannelCountComboBox.Enabled = false;
                singleLaneCheckBox.Visible = false;
                multiBusButton.Visible = false;
            }
            else if (dphyStation.MipiConfiguration == MipiParBERTConfigE.M8195A)
            {
                ChannelCountComboBox.Enabled = true;
                singleLaneCheckBox.Visible = false;
                multiBusButton.Visible = false;
                RecalculateM8195NumberOfChannels(dphyStation);
            }
            else
            {
                singleLaneCheckBox.Visible = false;
                multiBusButton.Visible = false;
                separateClockCheckBox.Visible = true;
            }

            // Needs at least one item, so the M8195A path needs a channel count of one or more;
            // UpdateDialog later moves the selection to the stored channel count.
            ChannelCountComboBox.SelectedIndex = 0;


            //Setting up the data source configuration for simulation
            BerReaderComboBox.Items.Clear();
            // The reader list comes from the enum values of Product.BerReader; the custom reader
            // entry is removed when no custom reader object exists, so it cannot be chosen.
            BerReaderComboBox.Items.AddRange(product.BerReader.GetEnumValues());
            if (product.CustomBerReader == null)
            {
                BerReaderComboBox.Items.Remove(
                        VFMipiBerReaderE.Custom_BER_Reader.ToString().Replace('_', ' '));
            }
            // Index 1 needs at least two reader entries; UpdateDialog then selects the product's
            // own reader by its text.
            BerReaderComboBox.SelectedIndex = 1;
            // Default mapping puts Dp, Dn, Clkp and Clkn on indices 0 to 3 and the differential
            // clock on index 2, which passes both ValiDateValues layouts because index 2 differs
            // from Dp's 0 and Dn's 1.
            DpComboBox.SelectedIndex = 0;
            DnComboBox.SelectedIndex = 1;
            ClkpComboBox.SelectedIndex = 2;
            ClknComboBox.SelectedIndex = 3;
            DiffClkComboBox.SelectedIndex = 2;


            // Product and ProductInfo read m_Product, so nothing above may use them. A
            // ProductionID of -1 marks the product as unregistered, which UpdateDialog tests.
            m_Product = product;
            if (Product != null)
                ProductInfo.ProductionID = -1;
            m_firstTime = true;

            // The database handle and offline flag are cached here for the history and database
            // branches.
            m_Database = ((SerialBusStation)Product.Station).DataBase;
            m_DatbaseOffline = ((SerialBusStation)Product.Station).DataBaseOffline;
            // The startup call fills every control; the explicit CheckedChanged call then sets the
            // BER limit, because UpdateDialog detaches that handler while it sets the compliance
            // radio button.
            UpdateDialog(true);
            ComplianceRadioButton_CheckedChanged(this, new EventArgs());
            // Fills the product-number list now that the offline flag is known.
            QueryProductNumbers();

            // Framework major version 2 hides the informative-test and clock ULPS options;
            // DistributeProductInfo still writes their check states to the product.
            if (((DPhyStation)Product.Station).DvdFrameworkVersion.MajorVersion == 2)
            {
                TxInformativeTestCheckBox.Visible = false;
                TxClkULPSModeCheckBox.Visible = false;
            }
        }

        /// <summary>
        /// Rebuilds the channel list with one entry per available data channel; for a count of 3
        /// the entries are "1 Channel", "2 Channels", "3 Channels", so index i means i + 1
        /// channels. A count of zero leaves the list empty.
        /// </summary>
        private void RecalculateM8195NumberOfChannels(DPhyStation station)
        {
            int numberOfChannels = station.CalculateNumberOfM8195DataChannels(false);
            ChannelCountComboBox.Items.Clear();
            for (int i = 0; i < numberOfChannels; i++)
            {
                ChannelCountComboBox.Items.Add(
                    i == 0 ? "1 Channel" : (i + 1).ToString() + " Channels");
            }
        }

        /// <summary>
        /// Builds the controls without a product argument; every use of the station or ProductInfo
        /// here sits behind a Product null check.
        /// </summary>
        public ConfigureDialog()
        {
            if (Product != null)
                ProductInfo.Clear();
            m_firstTime = true;

            InitializeComponent();
            if (Product != null)
            {
                UpdateDialog(true);
                m_Database = ((SerialBusStation)Product.Station).DataBase;
                m_DatbaseOffline = ((SerialBusStation)Product.Station).DataBaseOffline;
            }
        }

        public MipiProduct Product
        {
            get { return m_Product; }
        }

        /// <summary>
        /// Shortcut to the product's info bag; throws NullReferenceException when no product is
        /// set.
        /// </summary>
        public VFProductInfo ProductInfo
        {
            get { return Product.ProductInfo; }
        }

        /// <summary>
        /// Copies product state into the controls. With startup true it also clears the online
        /// number boxes, rebuilds the spec list and loads the spec; with false, as after
        /// registration, it keeps the typed numbers. A product whose ProductionID is below zero
        /// counts as unregistered and gets fresh default info fields before display.
        /// </summary>
        private void UpdateDialog(bool startup)
        {
            // A non-negative ProductionID means the product is registered, so OK is allowed and
            // Register is not.
            if (ProductInfo.ProductionID >= 0)
            {
                Ok_Button.Enabled = true;
                RegisterButton.Enabled = false;
            }
            else
            {
                // Unregistered: an offline station needs no registration, so OK is open and the
                // database panel hidden; an online station must register first, and Register is
                // offered only before the first OK.
                if (((SerialBusStation)Product.Station).DataBaseOffline)
                {
                    Ok_Button.Enabled = true;
                    DataBasePanel.Visible = false;
                }
                else
                {
                    DataBasePanel.Visible = true;
                    Ok_Button.Enabled = false;
                    RegisterButton.Enabled = m_firstTime;
                }

                // Default info for an unregistered product; both dates take the current UTC time
                // and ProductionID stays -1.
                ProductInfo.SerialNumber = " 1";
                ProductInfo.ProductionID = -1;
                ProductInfo.CreationDate = DateTime.Now.ToUniversalTime();
                ProductInfo.LastChangeDate = DateTime.Now.ToUniversalTime();
                ProductInfo.SoftwareVersion = "";
                ProductInfo.DocumentationReference = "";
                ProductInfo.ContractManufacturerID = "";
            }

            // Offline, the number boxes show the stored numbers, which for an unregistered product
            // includes the " 1" serial set above; online at startup they start empty so the user
            // must pick or type them.
            if (m_DatbaseOffline)
            {
                productNumberComboBox.Text = ProductInfo.ProductNumber;
                serialNumberComboBox.Text = ProductInfo.SerialNumber;
            }
            else if (startup)
            {
                productNumberComboBox.Text = "";
                serialNumberComboBox.Text = "";
            }

            DescriptionTextBox.Text = ProductInfo.ProductDescription;
            // ProductionID -1 shows as an empty box.
            ProductionIDTextBox.Text = ProductInfo.ProductionID >= 0 ?
                    ProductInfo.ProductionID.ToString() : "";
            InitialStartDateTextBox.Text = ProductInfo.CreationDate.ToString();
            LastTestDateTextBox.Text = ProductInfo.LastChangeDate.ToString();
            UserNameTextBox.Text = Product.Station.UserName;
            CommentTextBox.Text = ProductInfo.Comment;
            BerReaderAddressTextBox.Text = Product.CustomBerReaderAddress;

            // The user name can be changed only until the first OK.
            if (m_firstTime)
            {
                UserNameTextBox.ReadOnly = false;
            }
            else
            {
                UserNameTextBox.ReadOnly = true;
            }

            // The handler is detached so setting the radio buttons here does not call
            // UpdateBerLimit; the constructor calls the handler itself afterwards.
            ComplianceRadioButton.CheckedChanged -= ComplianceRadioButton_CheckedChanged;
            ComplianceRadioButton.Checked = Product.ComplianceMode;
            ExpertModeRadioButton.Checked = ProductInfo.ExpertMode;
            ComplianceRadioButton.CheckedChanged += ComplianceRadioButton_CheckedChanged;

            // Each ProductProperties key read below must exist and hold the type it is cast to, or
            // the cast throws. Setting Text on this drop-down list selects the matching item and
            // fires its SelectedIndexChanged handler, which switches the group boxes.
            ProductTypeCombobox.Text =
                    ((VFString)ProductInfo.ProductProperties["Product Type"]).Value;

            // Copied into the working array so edits reach the product only when UpdateFrequencies
            // runs.
            Product.HsFrequencies.CopyTo(m_HsFrequencies);
            m_LpFrequency = Product.LpFrequency;
            // Pattern mode and file names are held as the property objects, changed through the
            // radio buttons and sequence dialog, and written back by StoreBackProductInfo.
            m_PatternMode = (VFEnum<MipiModeE>)ProductInfo.ProductProperties["Pattern Mode"];
            m_HsSequenceFile = (VFString)ProductInfo.ProductProperties["HS Sequence File"];
            m_LpSequenceFile = (VFString)ProductInfo.ProductProperties["LP Sequence File"];
            m_UlpSequenceFile = 
                    (VFString)ProductInfo.ProductProperties["ULP Sequence File"];
            m_BehavioralSequenceFile =
                    (VFString)ProductInfo.ProductProperties["Behavioral Sequence File"];
            m_HsCompliancePatternFile =
                    (VFString)ProductInfo.ProductProperties["Compliance HS Pattern File"];
            m_LpCompliancePatternFile =
                    (VFString)ProductInfo.ProductProperties["Compliance LP Pattern File"];
            m_NumberOfChannels =
                    (VFInteger)ProductInfo.ProductProperties["Number of Channels"];

            laSettingPathTextBox.Text =
				    ((VFString)Product.Properties.GetProperty("LA Setting Path")).Value;

            manualAlignmentCheckBox.Checked = Product.ManualClockDataSkew;
            // The box shows the stored clock/data skew multiplied by the first HS frequency;
            // storing divides by the same frequency. With a 100 ps skew at 800e6 the box shows
            // 0.08, and 0.08 / 800e6 gives back 100 ps while the frequency is unchanged.
            manualAlignmentTextBox.Value.Value =
                    Product.ClockDataSkew * Product.HsFrequencies.Value[0];

            hsFrequencyTextBox.Text = m_HsFrequencies.ToString();
            lpFrequencyTextBox.Text = m_LpFrequency.ToString();
            syncWordTextBox.Text =
                    ((VFString)ProductInfo.ProductProperties["Sync Word"]).Value;
            layoutTextBox.Text =
                    ((VFString)ProductInfo.ProductProperties["MultiBus Layout"]).Value;
            // Setting Checked fires multiBusButton_CheckedChanged when the value changes, which
            // may clear the single-lane box; single lane is set after this, so its stored value
            // still wins.
            multiBusButton.Checked =
                    ((VFBoolean)ProductInfo.ProductProperties["MultiBus Enabled"]).Value;
            lsbCheckBox.Checked =
                    ((VFBoolean)ProductInfo.ProductProperties["LSB First"]).Value;
            triggeredStartCheckBox.Checked =
                    ((VFBoolean)ProductInfo.ProductProperties["Triggered Start"]).Value;
            singleLaneCheckBox.Checked =
                    ((VFBoolean)ProductInfo.ProductProperties[
                            "Single Lane Configuration"]).Value;
            // Single-lane configuration forces the all-lanes option off and locks it, the same
            // rule singleLaneCheckBox_CheckedChanged applies.
            if (singleLaneCheckBox.Checked)
            {
                testAllLanesSimultaneouslyCheckBox.Checked = false;
                testAllLanesSimultaneouslyCheckBox.Enabled = false;
            }
            else
            {
                testAllLanesSimultaneouslyCheckBox.Checked =
                        ((VFBoolean)ProductInfo.ProductProperties[
                                "Test All Lane Simultaneously"]).Value;
            }

            //Setting up the lane configuration
            DPhyStation dphyStation = Product.Station as DPhyStation;
            // Stored count N selects index N - 1, only when the list holds at least N entries and
            // the station is not the fixed four-lane setup; N = 3 with four entries selects index
            // 2, and N = 0 gives index -1, which clears the selection.
            if (dphyStation.MipiConfiguration != MipiParBERTConfigE.ParBERT4Lanes &&
                    m_NumberOfChannels.Value <=
                    ChannelCountComboBox.Items.Count)
            {
                ChannelCountComboBox.SelectedIndex = m_NumberOfChannels.Value - 1;
            }

            //Timing
            m_DefaultTimings = Product.DefaultTiming;

            //Levels
            m_DefaultLevels = Product.DefaultLevels;

            //Setting up the current Spec version
            specComboBox.SelectedIndexChanged -= specComboBox_SelectedIndexChanged;
            // With the selection handler detached, an unknown stored spec version is appended and
            // selected without loading the spec or recomputing timing; the startup branch below
            // loads it explicitly.
            string specVersion =
                    ((VFString)ProductInfo.ProductProperties["Spec Version"]).Value;
            if (!specComboBox.Items.Contains(specVersion))
                specComboBox.Items.Add(specVersion);
            specComboBox.SelectedIndex = specComboBox.Items.IndexOf(specVersion);

            //Setting up the source configuration
            BerReaderComboBox.Text = Product.BerReader.ToString();
            // Channel boxes are selected by matching the stored values' text against their items.
            DpComboBox.Text = Product.DpChannel.Value.ToString();
            DnComboBox.Text = Product.DnChannel.Value.ToString();
            ClkpComboBox.Text = Product.ClkpChannel.Value.ToString();
            ClknComboBox.Text = Product.ClknChannel.Value.ToString();
            DiffClkComboBox.Text = Product.ClkChannel.ToString();

            // Only the exact text "Differential" selects index 1; every other stored connection
            // type falls back to single ended. The index change fires
            // ConnectionTypeComboBox_SelectedIndexChanged, which shows the matching clock boxes.
            if (Product.ConnectionType.Value.ToString().Equals("Differential"))
            {
                ConnectionTypeComboBox.SelectedIndex = 1;
            }
            else
            {
                ConnectionTypeComboBox.SelectedIndex = 0;
            }

            ManualLoadSwitchingRadioButton.Checked = Product.ManualLoadSwitching.Value;
            AutoLoadSwitchingRadioButton.Checked = !Product.ManualLoadSwitching.Value;

            ScopeSettingsFileTextBox.Text = Product.ScopeSettingsFile.Value;

            // Spec files are listed and the chosen spec loaded only at startup, while the
            // selection handler is still detached, so startup does not recompute default timing.
            if (startup)
            {
                InitSpecList();
                Product.LoadSpec(specComboBox.Text);
            }
            specComboBox.SelectedIndexChanged += specComboBox_SelectedIndexChanged;

            //Sequences
            if (((DPhyStation)Product.Station).DvdFrameworkVersion.MajorVersion == 3 &&
                    ((DPhyStation)Product.Station).DvdFrameworkVersion.MinorVersion > 0)
            {
                // Framework 3.1 and later fixes the transmitter spec version at "1.2" and locks
                // it; earlier frameworks show the stored spec version, falling back to "1.0" when
                // empty.
                txSpecVersionComboBox.Visible = true;
                txSpecVersionLabel.Visible = true;
                txSpecVersionComboBox.Items.Add("1.2");
                txSpecVersionComboBox.SelectedItem = "1.2";
                txSpecVersionComboBox.Enabled = false;
            }
            else
            {
                txSpecVersionComboBox.Text =
                        ((VFString)ProductInfo.ProductProperties["Spec Version"]).Value;
                if (txSpecVersionComboBox.Text == "")
                    txSpecVersionComboBox.Text = "1.0";
            }

            // Checking a pattern radio button fires SequenceRadioButton_CheckedChanged, which sets
            // m_PatternMode and the file boxes the same way as the lines that follow. Compliance
            // returns early: it shows the compliance files, repeats the LP compliance file in the
            // ULP box and locks the behavioral box.
            if (m_PatternMode.Value == MipiModeE.COMpliance)
            {
                compliancePatternRadioButton.Checked = true;
                hsPatternTextBox.Text = m_HsCompliancePatternFile.Value;
                lpPatternTextBox.Text = m_LpCompliancePatternFile.Value;
                ulpPatternTextBox.Text = m_LpCompliancePatternFile.Value;
                behavioralPatternTextBox.Text = m_BehavioralSequenceFile.Value;
                behavioralPatternTextBox.Enabled = false;
                return;
            }
            else if (m_PatternMode.Value == MipiModeE.Frame)
            {
                FrameRadioButton.Checked = true;
            }
            else
            {
                frameContClkRadioButtton.Checked = true;
            }
            // Both frame modes show the four sequence files and allow the behavioral box.
            hsPatternTextBox.Text = m_HsSequenceFile.Value;
            lpPatternTextBox.Text = m_LpSequenceFile.Value;
            ulpPatternTextBox.Text = m_UlpSequenceFile.Value;
            behavioralPatternTextBox.Text = m_BehavioralSequenceFile.Value;
            behavioralPatternTextBox.Enabled = true;
        }

        /// <summary>
        /// Validation runs first, offline registration next, then write-back. If
        /// StoreBackProductInfo rejects a frequency the dialog stays open, but the settings it
        /// stored before that check are already on the product.
        /// </summary>
        private void Ok_Button_Click(object sender, EventArgs e)
        {
            if (!ValiDateValues())
                return;

            // The Register button sits in the database panel, which is hidden offline, so offline
            // stations register here on every OK; RegisterProduct itself stores the fields and
            // refreshes the dialog.
            if (((SerialBusStation)Product.Station).DataBaseOffline)
                RegisterProduct();

			if (!StoreBackProductInfo())
                return;

            // Makes the current HS frequency list the product's default as well.
            Product.HsFrequencies.SetValueAndDefault( Product.HsFrequencies.Value );            
            // Product settings are pushed and database properties saved only after the write-back
            // succeeded. Clearing m_firstTime locks the user name and Register for later showings,
            // and setting DialogResult closes a modal dialog with OK.
            DistributeProductInfo();
            SaveProductProperties();

            m_firstTime = false;
            Product.LoadSpec(specComboBox.Text);
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Checks that no two transmitter signals share an output channel, comparing the boxes'
        /// selected indices. Single ended (index 0) compares Dp, Dn, Clkp and Clkn pairwise;
        /// differential compares Dp, Dn and the differential clock. With Dp and Clkp both on
        /// Channel 1 it stops at the Dp message. Receivers pass unchecked, and any other product
        /// type text, including no selection, throws.
        /// </summary>
        private bool ValiDateValues()
        {
            if (ProductTypeCombobox.Text == "Receiver")
            {

            }
            else if (ProductTypeCombobox.Text == "Transmitter")
            {
                if (ConnectionTypeComboBox.SelectedIndex == 0)
                {
                    if (DpComboBox.SelectedIndex == DnComboBox.SelectedIndex   ||
                        DpComboBox.SelectedIndex == ClknComboBox.SelectedIndex ||
                        DpComboBox.SelectedIndex == ClkpComboBox.SelectedIndex)
                    {
                        System.Windows.Forms.MessageBox.Show(
                                "The channel used for Dp is used for a different lane! " +
                                "Change this to continue!");

                        return false;
                    }

                    if (DnComboBox.SelectedIndex == DpComboBox.SelectedIndex ||
                        DnComboBox.SelectedIndex == ClknComboBox.SelectedIndex ||
                        DnComboBox.SelectedIndex == ClkpComboBox.SelectedIndex)
                    {
                        System.Windows.Forms.MessageBox.Show(
                                "The channel used for Dn is used for a different lane! " +
                                "Change this to continue!");
                        return false;
                    }

                    if (ClkpComboBox.SelectedIndex == DnComboBox.SelectedIndex ||
                        ClkpComboBox.SelectedIndex == DpComboBox.SelectedIndex ||
                        ClkpComboBox.SelectedIndex == ClknComboBox.SelectedIndex)
                    {
                        System.Windows.Forms.MessageBox.Show(
                                "The channel used for Clkp is used for a different " +
                                "lane! Change this to continue!");
                        return false;
                    }

                    if (ClknComboBox.SelectedIndex == DnComboBox.SelectedIndex ||
                        ClknComboBox.SelectedIndex == DpComboBox.SelectedIndex ||
                        ClknComboBox.SelectedIndex == ClkpComboBox.SelectedIndex)
                    {
                        System.Windows.Forms.MessageBox.Show(
                                "The channel used for Clkn is used for a different " +
                                "lane! Change this to continue!");
                        return false;
                    }
                }
                else
                {
                    if (DpComboBox.SelectedIndex == DnComboBox.SelectedIndex   ||
                        DpComboBox.SelectedIndex == DiffClkComboBox.SelectedIndex)
                    {
                        System.Windows.Forms.MessageBox.Show(
                                "The channel used for Dp is used for a different " +
                                "lane! Change this to continue!");
                        return false;
                    }

                    if (DnComboBox.SelectedIndex == DpComboBox.SelectedIndex ||
                        DnComboBox.SelectedIndex == DiffClkComboBox.SelectedIndex)
                    {
                        System.Windows.Forms.MessageBox.Show(
                                "The channel used for Dn is used for a different " +
                                "lane! Change this to continue!");
                        return false;
                    }

                    if (DiffClkComboBox.SelectedIndex == DnComboBox.SelectedIndex ||
                        DiffClkComboBox.SelectedIndex == DpComboBox.SelectedIndex)
                    {
                        System.Windows.Forms.MessageBox.Show(
                                "The channel used for Clk is used for a " +
                                "different lane! Change this to continue!");
                        return false;
                    }
                }
            }
            else
            {
                throw new NotImplementedException("You have to implement logic for this " +
                        "device type in ConfigureDialog class");
            }

            return true;
        }

        /// <summary>
        /// Rebuilds the receiver spec list from files named Spec*.spec in Settings\DPhy under the
        /// root directory: "1.00" first, then each file name without its "Spec" prefix. A purely
        /// numeric rest gets a dot after its first digit, so Spec12.spec lists as "1.2" and
        /// Spec110.spec as "1.10"; other rests are listed as they are. The previous selection is
        /// kept, appended when no file matches it, and without the folder the list is left
        /// unchanged.
        /// </summary>
        private void InitSpecList()
        {
            string specDir = VFDirectories.GetDirectory(
                    "Root") + "\\Settings\\DPhy";

            if (Directory.Exists(specDir))
            {
                string[] specFiles = Directory.GetFiles(specDir, "Spec*.spec");
                string currentSpec = specComboBox.Text;

                if (specFiles != null)
                {
                    specComboBox.Items.Clear();
                    specComboBox.Items.Add("1.00");

                    for (int i = 0; i < specFiles.Length; i++)
                    {
                        string specString =
                                Path.GetFileNameWithoutExtension(specFiles[i]);
                        // Drops the four-character prefix that the search pattern requires in
                        // every returned name.
                        specString = specString.Substring(4);

                        int tmp;
                        if (Int32.TryParse(specString, out tmp))
                        {
                            specString = specString.Substring(0, 1) + "." +
                                    specString.Substring(1);
                        }

                        specComboBox.Items.Add(specString);
                    }

                    if (!specComboBox.Items.Contains(currentSpec))
                        specComboBox.Items.Add(currentSpec);
                    specComboBox.SelectedIndex =
                            specComboBox.Items.IndexOf(currentSpec);
                }
            }
        }

        /// <summary>
        /// Pushes the type-specific controls onto the product after StoreBackProductInfo. Receivers
        /// get the manual deskew, converted by dividing the box value by the first HS frequency;
        /// transmitters get the data rate as HS frequency entry 0, the escape, continuous and ULPS
        /// flags, the channel mapping, connection type, scope settings file and load switching
        /// mode. Each SelectedItem.ToString() needs a selection in its box.
        /// </summary>
        private void DistributeProductInfo()
        {
            if (ProductTypeCombobox.Text == "Receiver")
            {
                Product.ManualClockDataSkew = manualAlignmentCheckBox.Checked;

                if (Product.ManualClockDataSkew)
                    Product.ClockDataSkew =
                            manualAlignmentTextBox.Value.Value / Product.HsFrequencies.Value[0];
            }
            else if (ProductTypeCombobox.Text == "Transmitter")
            {
                Product.HsFrequencies.Value[0] = TxHsDataRateTextBox.Value.Value;
                Product.UseLpDataEscapeMode.Value = TxDataLpEscapeModeCheckBox.Checked;
                Product.UseLpClockEscapeMode.Value = TxClockLpEscapeModeCheckBox.Checked;
                Product.UseContinuousDataMode.Value = ContinuousDataModeCheckBox.Checked;
                Product.UseClockULPSMode.Value = TxClkULPSModeCheckBox.Checked; 
                Product.UseInformativeTestMode.Value = TxInformativeTestCheckBox.Checked;
                Product.DpChannel.FromString(DpComboBox.SelectedItem.ToString());
                Product.DnChannel.FromString(DnComboBox.SelectedItem.ToString());
                Product.ClkpChannel.FromString(ClkpComboBox.SelectedItem.ToString());
                Product.ClknChannel.FromString(ClknComboBox.SelectedItem.ToString());
                Product.ClkChannel.FromString(DiffClkComboBox.SelectedItem.ToString());
                Product.ConnectionType.FromString(
                        ConnectionTypeComboBox.SelectedItem.ToString());
                Product.UseContinuousClockMode.Value = ContinuousClockModeCheckBox.Checked;
                Product.ScopeSettingsFile.Value = ScopeSettingsFileTextBox.Text;
                Product.ManualLoadSwitching.Value = ManualLoadSwitchingRadioButton.Checked;
            }
            else
            {
                throw new NotImplementedException("You have to implement logic for this " +
                        "device type in ConfigureDialog class");
            }
        }

        /// <summary>
        /// Copies the shared controls into ProductInfo, its ProductProperties bag and the product,
        /// repeats the transmitter settings, and finally parses both frequency boxes. It returns
        /// false only for a frequency parse failure, after everything else has been stored.
        /// </summary>
        private bool StoreBackProductInfo()
		{
            if (serialNumberComboBox.Enabled)
                ProductInfo.SerialNumber = serialNumberComboBox.Text;

			ProductInfo.Comment = DescriptionTextBox.Text;
			Product.Station.UserName = UserNameTextBox.Text;
            ProductInfo.ProductDescription = DescriptionTextBox.Text;
			ProductInfo.SerialNumber = serialNumberComboBox.Text;
			Product.Station.UserName = UserNameTextBox.Text;
			ProductInfo.Comment = CommentTextBox.Text;
			ProductInfo.ProductNumber = productNumberComboBox.Text;

			Product.ComplianceMode = ComplianceRadioButton.Checked;
			ProductInfo.ExpertMode = ExpertModeRadioButton.Checked;

			((VFString)ProductInfo.ProductProperties[
					"Product Type"]).Value = ProductTypeCombobox.Text;

            // Receivers store the receiver spec selection; transmitters store the CTS version only
            // on framework major version 3 or later, leaving the stored value untouched otherwise.
            if (ProductTypeCombobox.Text == "Receiver")
            {
                ((VFString)ProductInfo.ProductProperties["Spec Version"]).Value =
                        specComboBox.Text;
            }
            else if (((DPhyStation)Product.Station).DvdFrameworkVersion.MajorVersion >= 3)
            {
                ((VFString)ProductInfo.ProductProperties["Spec Version"]).Value =
                        txSpecVersionComboBox.Text;
            }

            ((VFString)ProductInfo.ProductProperties["Sync Word"]).Value =
                    syncWordTextBox.Text;
            ((VFBoolean)ProductInfo.ProductProperties["Triggered Start"]).Value =
                    triggeredStartCheckBox.Checked;
			Product.TriggeredStart = triggeredStartCheckBox.Checked;
            ((VFBoolean)ProductInfo.ProductProperties["LSB First"]).Value =
                    lsbCheckBox.Checked;
            ((VFBoolean)ProductInfo.ProductProperties["MultiBus Enabled"]).Value =
                    multiBusButton.Checked;
            ((VFString)ProductInfo.ProductProperties["MultiBus Layout"]).Value =
                    layoutTextBox.Text;
            Product.CustomBerReaderAddress = BerReaderAddressTextBox.Text;

            Product.BerReader.FromString(BerReaderComboBox.SelectedItem.ToString());

			Product.ManualClockDataSkew = manualAlignmentCheckBox.Checked;

            ((VFBoolean)ProductInfo.ProductProperties[
                    "Single Lane Configuration"]).Value = singleLaneCheckBox.Checked;
            ((VFBoolean)ProductInfo.ProductProperties[
                    "Test All Lane Simultaneously"]).Value =
                    testAllLanesSimultaneouslyCheckBox.Checked;

            if (Product.ManualClockDataSkew)
			{
                Product.ClockDataSkew = manualAlignmentTextBox.Value.Value /
                        Product.HsFrequencies.Value[0];
			}

            Product.LaSettingPath = laSettingPathTextBox.Text;

            //Setting up the Lane Configuration
            m_NumberOfChannels.Value = ChannelCountComboBox.SelectedIndex + 1;

            //Setup Sequence Configuration
            ((VFEnum<MipiModeE>)ProductInfo.ProductProperties[
                    "Pattern Mode"]).Value = m_PatternMode.Value;
            ((VFString)ProductInfo.ProductProperties[
                    "HS Sequence File"]).Value = m_HsSequenceFile.Value;
            ((VFString)ProductInfo.ProductProperties[
                    "LP Sequence File"]).Value = m_LpSequenceFile.Value;
            ((VFString)ProductInfo.ProductProperties[
                    "ULP Sequence File"]).Value = m_UlpSequenceFile.Value;
            ((VFString)ProductInfo.ProductProperties[
                    "Behavioral Sequence File"]).Value = m_BehavioralSequenceFile.Value;
            ((VFString)ProductInfo.ProductProperties[
                    "Compliance HS Pattern File"]).Value = m_HsCompliancePatternFile.Value;
            ((VFString)ProductInfo.ProductProperties[
                    "Compliance LP Pattern File"]).Value = m_LpCompliancePatternFile.Value;
            ((VFInteger)ProductInfo.ProductProperties[
                    "Number of Channels"]).Value = m_NumberOfChannels.Value;

            // The BER limit text, such as "1E-09", is parsed into the product's limit.
            Product.BerLimit = VFValue.ParseDimValue(BerLimitComboBox.Text);

            // Timings are flattened in a fixed order of eleven values, from T_HsPrepare to
            // T_PeriodicSkewCal, so whatever reads the "Timings" array must use the same order.
            // The values come from Product.DefaultTiming, which the timing dialog and frequency
            // handlers keep current.
            VFNumberArray1D timings = new VFNumberArray1D("Timings", 0);
            timings.Add(Product.DefaultTiming.T_HsPrepare);
            timings.Add(Product.DefaultTiming.T_HsZero);
            timings.Add(Product.DefaultTiming.T_HsTrail);
            timings.Add(Product.DefaultTiming.T_HsExit);
            timings.Add(Product.DefaultTiming.T_ClockPre);
            timings.Add(Product.DefaultTiming.T_ClockPrepare);
            timings.Add(Product.DefaultTiming.T_ClockZero);
            timings.Add(Product.DefaultTiming.T_ClockTrail);
            timings.Add(Product.DefaultTiming.T_ClockPost);
            timings.Add(Product.DefaultTiming.T_InitialSkewCal);
            timings.Add(Product.DefaultTiming.T_PeriodicSkewCal);
            ((VFNumberArray1D)ProductInfo.ProductProperties["Timings"]).Value =
                    timings.Value;

            // Levels are flattened the same way as four values: V_OHp, V_OLp, V_ODp, V_CMTXp.
            VFNumberArray1D levels = new VFNumberArray1D("Levels", 0);
            levels.Add(Product.DefaultLevels.V_OHp);
            levels.Add(Product.DefaultLevels.V_OLp);
            levels.Add(Product.DefaultLevels.V_ODp);
            levels.Add(Product.DefaultLevels.V_CMTXp);
            ((VFNumberArray1D)ProductInfo.ProductProperties["Levels"]).Value =
                    levels.Value;

            if (ProductTypeCombobox.Text == "Receiver")
            {
                //Nothing to be done at the moment, everything has been stored already
            }
			else if (ProductTypeCombobox.Text == "Transmitter")
			{
			    // Same transmitter settings as DistributeProductInfo; any exception in this block
			    // is caught and dropped, so the frequency parsing below still runs.
			    try
			    {
			        Product.HsFrequencies.Value[0] = TxHsDataRateTextBox.Value.Value;
					Product.UseLpDataEscapeMode.Value = TxDataLpEscapeModeCheckBox.Checked;
			        Product.UseLpClockEscapeMode.Value = TxClockLpEscapeModeCheckBox.Checked;
			        Product.UseContinuousDataMode.Value = ContinuousDataModeCheckBox.Checked;
			        Product.UseClockULPSMode.Value = TxClkULPSModeCheckBox.Checked;
			        Product.UseInformativeTestMode.Value = TxInformativeTestCheckBox.Checked;
			        Product.DpChannel.FromString(DpComboBox.SelectedItem.ToString());
			        Product.DnChannel.FromString(DnComboBox.SelectedItem.ToString());
			        Product.ClkpChannel.FromString(ClkpComboBox.SelectedItem.ToString());
                    Product.ClknChannel.FromString(ClknComboBox.SelectedItem.ToString());
                    Product.ClkChannel.FromString(DiffClkComboBox.SelectedItem.ToString());
                    Product.ConnectionType.FromString(
                            ConnectionTypeComboBox.SelectedItem.ToString());
                    Product.UseContinuousClockMode.Value =
                            ContinuousClockModeCheckBox.Checked;

			        Product.ScopeSettingsFile.Value = ScopeSettingsFileTextBox.Text;
                    Product.ManualLoadSwitching.Value =
                            ManualLoadSwitchingRadioButton.Checked;
			    }
				catch ( Exception )
				{
                    
				}
			}

            // Frequency text is parsed into the working copies only; a false return from
            // FromString or an exception shows a message and returns false. The product's
            // frequencies change through UpdateFrequencies, not here.
            try
            {
                if (!m_HsFrequencies.FromString(hsFrequencyTextBox.Text))
                {
                    MessageBox.Show(this,
                        "Invalid Format for HS Frequency value.",
                        "Numeric format error");
                    return false;
                }
                if (!m_LpFrequency.FromString(lpFrequencyTextBox.Text))
                {
                    MessageBox.Show(this,
                        "Invalid Format for LP Frequency value.",
                        "Numeric format error");
                    return false;
                }
            }
            catch (Exception)
            {
                MessageBox.Show(this,
                        "Invalid Format for Frequency value.",
                        "Numeric format error");
                return false;
            }

			return true;
		}

        /// <summary>
        /// Offline, the product is registered directly. Online, both number fields must be filled
        /// (CheckValues returns true when one is empty); after registering, the controls ahead of
        /// Ok_Button in the form's Controls collection are disabled, which freezes the product and
        /// serial entry until ConfigureDialog_VisibleChanged enables them on the next showing.
        /// </summary>
        private void RegisterButton_Click(object sender, EventArgs e)
        {
            if (RegisterButton.Text == "Unlock DUT" && CheckValues())
            {
                MessageBox.Show("Error, you haven't filled out all required " +
                    "fields to register DUT!", "Error");
                return;
            }

            if (m_DatbaseOffline)
                RegisterProduct();
            if (!m_DatbaseOffline)
            {
                if (!m_DatbaseOffline && CheckValues())
                {
                    MessageBox.Show("Error, you haven't filled out all required " +
                        "fields to register DUT!", "Error");
                    return;
                }

                RegisterProduct();

                if (!m_DatbaseOffline)
                {
                    // Controls is enumerated in the order InitializeComponent added them
                    // (DataBasePanel, ProductGroupBox, Ok_Button, TestGroupBox), so the loop
                    // disables the first two and leaves OK and the test settings alone.
                    foreach (Control con in Controls)
                    {
                        if (con.Name == "Ok_Button")
                            break;
                        con.Enabled = false;
                    }
                }

                Ok_Button.Focus();
            }
            Ok_Button.Focus();
        }

        /// <summary>
        /// Returns true when something is missing: an empty product number or serial number.
        /// </summary>
        private bool CheckValues()
        {
            if (productNumberComboBox.Text == "")
                return true;
            if (serialNumberComboBox.Text == "")
                return true;

            return false;
        }

        /// <summary>
        /// Stores the current fields, asks the product to register and shows an error on failure;
        /// the dialog is refreshed either way, and UpdateDialog enables OK once ProductInfo carries
        /// a non-negative ProductionID.
        /// </summary>
        private void RegisterProduct()
        {
            StoreBackProductInfo();
            if (!Product.RegisterProduct())
            {
                System.Windows.Forms.MessageBox.Show("Failed to register product", "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            UpdateDialog(false);
            Ok_Button.Focus();
        }

		/// <summary>
		/// A mode change affects only the BER limit box: compliance takes the spec's target, expert
		/// mode the product's own limit.
		/// </summary>
		private void ComplianceRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			UpdateBerLimit();
		}

        /// <summary>
        /// Receivers see the receiver group and transmitters the source group; both groups share
        /// one location and size, so only one is shown. Multi-bus and single-lane appear only for
        /// receivers on setups other than M8195A and four-lane ParBERT; no other product type text
        /// changes anything.
        /// </summary>
        private void ProductTypeCombobox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ProductTypeCombobox.Text == "Receiver")
            {
                receiverConfigGroupBox.Visible = true;
                SourceConfigGroupBox.Visible = false;

                DPhyStation dphyStation = Product.Station as DPhyStation;
                if (dphyStation.MipiConfiguration != MipiParBERTConfigE.M8195A &&
                    dphyStation.MipiConfiguration != MipiParBERTConfigE.ParBERT4Lanes)
                {
                    multiBusButton.Visible = true;
                    singleLaneCheckBox.Visible = true;
                }
            }
            else if (ProductTypeCombobox.Text == "Transmitter")
            {
                receiverConfigGroupBox.Visible = false;
                SourceConfigGroupBox.Visible = true;
                multiBusButton.Visible = false;
                singleLaneCheckBox.Visible = false;
            }
        }

        /// <summary>
        /// Removes every '|' typed into the product number. Assigning Text raises TextChanged
        /// again, which finds no '|' and stops, and it moves the caret, so SelectionStart puts it
        /// back at the end.
        /// </summary>
        private void ProductNumberTextBox_TextChanged(object sender, EventArgs e)
        {
            if (productNumberComboBox.Text.Contains("|"))
            {
                productNumberComboBox.Text =
                        productNumberComboBox.Text.Replace("|", "");
                productNumberComboBox.SelectionStart =
                        productNumberComboBox.Text.Length;
            }
        }

        /// <summary>
        /// Same '|' removal and caret restore for the serial number.
        /// </summary>
        private void SerialNumberTextBox_TextChanged(object sender, EventArgs e)
        {
            if (serialNumberComboBox.Text.Contains("|"))
            {
                serialNumberComboBox.Text =
                        serialNumberComboBox.Text.Replace("|", "");
                serialNumberComboBox.SelectionStart =
                        serialNumberComboBox.Text.Length;
            }
        }

        /// <summary>
        /// Same '|' removal and caret restore for the user name.
        /// </summary>
        private void UserNameTextBox_TextChanged(object sender, EventArgs e)
        {
            if (UserNameTextBox.Text.Contains("|"))
            {
                UserNameTextBox.Text = UserNameTextBox.Text.Replace("|", "");
                UserNameTextBox.SelectionStart = UserNameTextBox.Text.Length;
            }
        }

        /// <summary>
        /// Fills the product-number list and autocomplete source. Offline it reads
        /// History\ProductNumberHist.vhist line by line, skipping blank lines, and adds the current
        /// product number when missing; a missing file returns before the combo box is touched.
        /// Online it takes every product number from the database. The combo items are a copy of
        /// the collection made after filling.
        /// </summary>
        private void QueryProductNumbers()
        {
            if (!m_Processed)
                return;
            m_Processed = false;
            productNumberComboBox.AutoCompleteSource = AutoCompleteSource.CustomSource;

            m_ProductNumbersCollection = new AutoCompleteStringCollection();

            if (m_DatbaseOffline)
            {
                //Get Product history from File
                string productNumberHistoryFileName = Path.Combine(
                        Path.Combine(VFDirectories.GetDirectory("Root"), "History"),
                        m_ProductNumberHistoryFileName);

                if (!File.Exists(productNumberHistoryFileName))
                {
                    m_Processed = true;
                    return;
                }
                // Read-only access with ReadWrite sharing lets the file stay open elsewhere for
                // appending while it is read.
                FileStream fileStream = new FileStream(productNumberHistoryFileName,
                        FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                StreamReader reader = new StreamReader(fileStream);
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line == string.Empty)
                        continue;
                    m_ProductNumbersCollection.Add(line);
                }
                reader.Close();
                fileStream.Close();

                if (!m_ProductNumbersCollection.Contains(ProductInfo.ProductNumber))
                    m_ProductNumbersCollection.Add(ProductInfo.ProductNumber);

            }
            else
            {
                m_ProductNumbersCollection.AddRange(m_Database.GetAllProductNumbers());
            }

            string[] values = new string[m_ProductNumbersCollection.Count];
            m_ProductNumbersCollection.CopyTo(values, 0);

            productNumberComboBox.Items.Clear();
            productNumberComboBox.Items.AddRange(values);

            productNumberComboBox.AutoCompleteCustomSource = m_ProductNumbersCollection;
            productNumberComboBox.AutoCompleteMode =
                    AutoCompleteMode.SuggestAppend;

            m_Processed = true;
        }

        /// <summary>
        /// Fills the serial-number list for the product number currently typed. Offline it reads
        /// the per-product history file, History\X1SerialNumberHist.vhist for product X1, and an
        /// empty product number reads plain SerialNumberHist.vhist; online it queries the database
        /// and fills m_ProductIDs in step with the serial collection.
        /// </summary>
        private void AddAutoCompleteSerialNumbers()
        {
            if (!m_Processed)
                return;
            m_Processed = false;
            m_SerialNumberCollection = new AutoCompleteStringCollection();

            if (m_DatbaseOffline)
            {
                //Get serial numbers from history file
                string serialNumberHistoryFileName =
                        VFDirectories.GetDirectory("Root") +
                        "\\History\\" + productNumberComboBox.Text +
                        m_SerialNumberHistoryFileName;

                if (!File.Exists(serialNumberHistoryFileName))
                {
                    m_Processed = true;
                    return;
                }
                FileStream fileStream = new FileStream(serialNumberHistoryFileName,
                        FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                StreamReader reader = new StreamReader(fileStream);
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line == string.Empty)
                        continue;
                    m_SerialNumberCollection.Add(line);
                }
                reader.Close();
                fileStream.Close();
            }
            else
            {
                var serialNumberTable =
                        m_Database.GetDUTIDsFromProductNumber(productNumberComboBox.Text);
                // One ID per row in row order, so ID i matches serial i; both columns must be
                // non-null, or the casts throw.
                m_ProductIDs = new int[serialNumberTable.Rows.Count];

                int i = 0;
                foreach (System.Data.DataRow tableRow in serialNumberTable.Rows)
                {
                    m_ProductIDs[i++] = (int)tableRow["ProductID"];
                    m_SerialNumberCollection.Add((string)tableRow["SerialNumber"]);
                }
            }
            string[] values = new string[m_SerialNumberCollection.Count];
            m_SerialNumberCollection.CopyTo(values, 0);

            serialNumberComboBox.Items.Clear();
            serialNumberComboBox.Items.AddRange(values);
            serialNumberComboBox.AutoCompleteMode =
                    AutoCompleteMode.SuggestAppend;
            serialNumberComboBox.AutoCompleteSource = AutoCompleteSource.CustomSource;
            serialNumberComboBox.AutoCompleteCustomSource = m_SerialNumberCollection;

            m_Processed = true;
        }

        /// <summary>
        /// Acts on the entered serial number. Offline it appends the serial to the product's
        /// history file when it is not already in the loaded list and not empty; errors are
        /// ignored. Online, when both product and serial number are known, it takes the matching ID
        /// from m_ProductIDs as both ProductID and ProductionID and loads the product's database
        /// properties.
        /// </summary>
        private void ProcessProductInfo()
        {
            if (!m_Processed)
                return;
            m_Processed = false;

            if (m_DatbaseOffline)
            {
                try
                {
                    string serialNumberHistoryFileName =
                            VFDirectories.GetDirectory("Root") +
                            "\\History\\" + productNumberComboBox.Text +
                            m_SerialNumberHistoryFileName;

                    // Creates the History folder on first use so the append below can open the
                    // file.
                    if (!Directory.Exists(
                            new FileInfo(serialNumberHistoryFileName).DirectoryName))
                    {
                        Directory.CreateDirectory(
                                new FileInfo(serialNumberHistoryFileName).DirectoryName);
                    }

                    // Append mode creates the file when it is missing and otherwise adds to its
                    // end.
                    FileStream fileStream = new FileStream(serialNumberHistoryFileName,
                            FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                    StreamWriter writer = new StreamWriter(fileStream);
                    bool found = false;

                    if (m_SerialNumberCollection == null)
                    {
                        m_Processed = true;
                        return;
                    }

                    // Exact, case-sensitive match against the serials loaded for this product.
                    foreach (string entry in m_SerialNumberCollection)
                    {
                        if (entry == serialNumberComboBox.Text)
                            found = true;
                    }

                    if (!found && serialNumberComboBox.Text != string.Empty)
                        writer.WriteLine(serialNumberComboBox.Text);
                    writer.Close();
                    fileStream.Close();
                }
                catch (Exception)
                {
                }
            }
            else
            {
                if (m_ProductNumbersCollection.Contains(productNumberComboBox.Text) &&
                    m_SerialNumberCollection.Contains(serialNumberComboBox.Text))
                {
                    // IndexOf finds the first matching serial, so with duplicate serials the first
                    // row's ID is used.
                    ProductInfo.ProductID = ProductInfo.ProductionID =
                            m_ProductIDs[m_SerialNumberCollection.IndexOf(
                            serialNumberComboBox.Text)];
                    ProductionIDTextBox.Text = ProductInfo.ProductionID.ToString();

                    LoadProductProperties();
                }
            }
            m_Processed = true;
        }

        /// <summary>
        /// Reads name/value rows for the current ProductID: "product_type" selects the product type
        /// item, which switches the group boxes, and "vf_mode" sets the mode radio buttons, where a
        /// value other than "compliance" or "expert" unchecks both. Other names are ignored, and
        /// offline nothing is read.
        /// </summary>
        private void LoadProductProperties()
        {
            if (m_DatbaseOffline)
                return;

			System.Data.DataTable propsTable;
            m_Database.GetProductPropertiesFromProductID(ProductInfo.ProductID,
                    out propsTable);

            foreach (System.Data.DataRow tableRow in propsTable.Rows)
            {
                switch ((string)tableRow["name"])
                {
                    case "product_type":
                        ProductTypeCombobox.SelectedItem = (string)tableRow["value"];
                        break;
                    case "vf_mode":
						ComplianceRadioButton.Checked = (string)tableRow["value"] == "compliance";
						ExpertModeRadioButton.Checked = (string)tableRow["value"] == "expert";
                        break;
                }
            }
        }

        /// <summary>
        /// Writes the same two properties back for the current ProductID; any state other than
        /// compliance is saved as "expert".
        /// </summary>
        private void SaveProductProperties()
        {
            if (m_DatbaseOffline)
                return;

            m_Database.SaveProductProperty(ProductInfo.ProductID, "product_type",
                    (string)ProductTypeCombobox.SelectedItem);
            if (ComplianceRadioButton.Checked)
            {
                m_Database.SaveProductProperty(ProductInfo.ProductID, "vf_mode",
                        "compliance");
            }
            else
            {
                m_Database.SaveProductProperty(ProductInfo.ProductID, "vf_mode",
                        "expert");
            }
        }

		/// <summary>
		/// Unchecks every item, then checks each ';'-separated name, with empty pieces dropped, so
		/// "A;B;" checks A and B. A name that is not an item yields index -1, which SetItemChecked
		/// rejects with an exception.
		/// </summary>
		private void SetCheckedStates(CheckedListBox box, string values)
		{
            for (int i = 0; i < box.Items.Count; ++i)
                box.SetItemCheckState(i, CheckState.Unchecked);
			string[] checkedStates = values.Split(
                    new char[] { ';' },
                    StringSplitOptions.RemoveEmptyEntries);
			foreach (string state in checkedStates)
                box.SetItemChecked(box.Items.IndexOf(state), true);
        }

        /// <summary>
        /// Loads the serial list for the product number first. Online the product description is
        /// fetched from the database; offline a new non-empty product number is appended to the
        /// product history file. Errors in either branch are ignored.
        /// </summary>
        private void ProductNumberTextBox_Leave(object sender, EventArgs e)
        {
            AddAutoCompleteSerialNumbers();

            try
            {
                if (!m_DatbaseOffline)
                {
                    DescriptionTextBox.Text =
                            m_Database.GetProductDescriptionFromProductNumber(
                            productNumberComboBox.Text);                    
                }
                else
                {
                    string productNumberHistoryFileName =
                            VFDirectories.GetDirectory("Root") +
                            "\\History\\ProductNumberHist.vhist";
                    if (!Directory.Exists(
                            new FileInfo(productNumberHistoryFileName).DirectoryName))
                    {
                        Directory.CreateDirectory(
                                new FileInfo(productNumberHistoryFileName).DirectoryName);
                    }

                    FileStream fileStream = new FileStream(productNumberHistoryFileName,
                            FileMode.Append, FileAccess.Write, FileShare.ReadWrite);


                    StreamWriter writer = new StreamWriter(fileStream);
                    bool found = false;

                    foreach (string entry in m_ProductNumbersCollection)
                    {
                        if (entry == productNumberComboBox.Text)
                            found = true;
                    }

                    if (!found && productNumberComboBox.Text != string.Empty)
                        writer.WriteLine(productNumberComboBox.Text);
                    writer.Close();
                    fileStream.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Leaving the serial box resolves the entered serial number.
        /// </summary>
        private void SerialNumberTextBox_Leave(object sender, EventArgs e)
        {
            ProcessProductInfo();
        }

        /// <summary>
        /// Each time the dialog becomes visible it reloads product numbers and re-enables every
        /// top-level control whose name lacks "Ok", undoing the disabling in RegisterButton_Click;
        /// online, OK stays disabled until registration.
        /// </summary>
        private void ConfigureDialog_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible)
            {
                QueryProductNumbers();

                foreach (Control con in Controls)
                {
                    if (!con.Name.Contains("Ok"))
                        con.Enabled = true;
                }

                if (!m_DatbaseOffline)
                    Ok_Button.Enabled = false;

                RegisterButton.Enabled = true;
            }
        }

        /// <summary>
        /// SelectedIndex is -1 when the selection is cleared, as when the items are rebuilt; only a
        /// real selection resolves the serial.
        /// </summary>
        private void serialNumberComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (serialNumberComboBox.SelectedIndex != -1)
                ProcessProductInfo();
        }

        /// <summary>
        /// The sync word follows the bit-order box: "0xB8" when LSB first is checked, "0x1D"
        /// otherwise, replacing any typed value.
        /// </summary>
        private void lsbCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (lsbCheckBox.Checked)
                syncWordTextBox.Text = "0xB8";
            else
                syncWordTextBox.Text = "0x1D";
        }

        /// <summary>
        /// Expert mode allows typing a sync word; leaving it locks the box and resets it from the
        /// LSB setting.
        /// </summary>
        private void ExpertModeRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (ExpertModeRadioButton.Checked)
                syncWordTextBox.ReadOnly = false;
            else
            {
                syncWordTextBox.ReadOnly = true;
                lsbCheckBox_CheckedChanged(sender, e);
            }
        }

        /// <summary>
        /// Differential hides the separate Clkp and Clkn boxes with their labels and shows the
        /// single differential clock box; single ended does the reverse. These are the boxes
        /// ValiDateValues compares for each connection type.
        /// </summary>
        private void ConnectionTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ConnectionTypeComboBox.SelectedItem.ToString().Equals("Differential"))
            {
                ClknComboBox.Visible = false;
                label16.Visible = false;
                label13.Visible = false;
                ClkpComboBox.Visible = false;
                DiffClkComboBox.Visible = true;
                label17.Visible = true;
            }
            else
            {
                ClknComboBox.Visible = true;
                label16.Visible = true;
                label13.Visible = true;
                ClkpComboBox.Visible = true;
                DiffClkComboBox.Visible = false;
                label17.Visible = false;
            }
        }

        /// <summary>
        /// Clock LP escape mode excludes continuous data, continuous clock and clock ULPS, so those
        /// are cleared and locked while it is checked and unlocked when it is cleared.
        /// </summary>
        private void TxClockLpEscapeModeCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (TxClockLpEscapeModeCheckBox.Checked)
            {
                ContinuousDataModeCheckBox.Enabled = false;
                ContinuousClockModeCheckBox.Enabled = false;
                TxClkULPSModeCheckBox.Enabled = false;
                ContinuousDataModeCheckBox.Checked = false;
                ContinuousClockModeCheckBox.Checked = false;
                TxClkULPSModeCheckBox.Checked = false;
            
            }
            else
            {
                ContinuousDataModeCheckBox.Enabled = true;
                ContinuousClockModeCheckBox.Enabled = true;
                TxClkULPSModeCheckBox.Enabled = true;
            }
        }

        /// <summary>
        /// Data LP escape mode and continuous data exclude each other.
        /// </summary>
        private void TxDataLpEscapeModeCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (TxDataLpEscapeModeCheckBox.Checked)
            {
                ContinuousDataModeCheckBox.Enabled = false;
                ContinuousDataModeCheckBox.Checked = false;
            }
            else
            {
                ContinuousDataModeCheckBox.Enabled = true;
            }
        }

        /// <summary>
        /// Clock ULPS mode excludes continuous clock and clock LP escape.
        /// </summary>
        private void TxClkULPSModeCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (TxClkULPSModeCheckBox.Checked)
            {
                ContinuousClockModeCheckBox.Enabled = false;
                TxClockLpEscapeModeCheckBox.Enabled = false;
                ContinuousClockModeCheckBox.Checked = false;
                TxClockLpEscapeModeCheckBox.Checked = false;
            }
            else
            {
                ContinuousClockModeCheckBox.Enabled = true;
                TxClockLpEscapeModeCheckBox.Enabled = true;
            }
        }
        
        /// <summary>
        /// Counterpart of the data LP escape rule.
        /// </summary>
        private void ContinuousDataModeCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (ContinuousDataModeCheckBox.Checked)
            {
                TxDataLpEscapeModeCheckBox.Enabled = false;
                TxDataLpEscapeModeCheckBox.Checked = false;
            }
            else
            {
                TxDataLpEscapeModeCheckBox.Enabled = true;
            }
        }

        private void TxInformativeTestCheckBox_CheckedChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Continuous clock excludes clock LP escape and clock ULPS.
        /// </summary>
        private void ContinuousClockModeCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (ContinuousClockModeCheckBox.Checked)
            {
                TxClockLpEscapeModeCheckBox.Enabled = false;
                TxClkULPSModeCheckBox.Enabled = false;
                TxClockLpEscapeModeCheckBox.Checked = false;
                TxClkULPSModeCheckBox.Checked = false;
            }
            else
            {
                TxClockLpEscapeModeCheckBox.Enabled = true;
                TxClkULPSModeCheckBox.Enabled = true;
            }
        }

        /// <summary>
        /// The address box is enabled only for the custom reader, matched by text: the enum name
        /// with '_' replaced by ' ', "Custom BER Reader". SelectedItem must be set, or ToString
        /// throws.
        /// </summary>
        private void BerReaderComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            BerReaderAddressTextBox.Enabled = BerReaderComboBox.SelectedItem.ToString()
                    == VFMipiBerReaderE.Custom_BER_Reader.ToString().Replace('_', ' ');
        }

        /// <summary>
        /// Edits the four sequence file names and the reinitialisation flags in a child dialog; on
        /// OK the names go to the working fields and text boxes and the flags straight to the
        /// product. Cancel changes nothing.
        /// </summary>
        private void selectSequencButton_Click(object sender, EventArgs e)
        {
            SequenceSelectionDialog dialog = new SequenceSelectionDialog();
            dialog.SetFileNames(
                m_HsSequenceFile.Value, m_LpSequenceFile.Value,
                m_UlpSequenceFile.Value, m_BehavioralSequenceFile.Value);

            dialog.ReInitSequenceBeforeReset =
                    Product.ReInitSequenceBeforeReset.Value;
            dialog.ReInitSequenceAfterReset =
                    Product.ReInitSequenceAfterReset.Value;

            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                string hsFile, lpFile, ulpFile, behavioralFile;
                dialog.GetFileNames(out hsFile, out lpFile, out ulpFile, out behavioralFile);

                m_HsSequenceFile.Value = hsFile;
                m_LpSequenceFile.Value = lpFile;
                m_UlpSequenceFile.Value = ulpFile;
                m_BehavioralSequenceFile.Value = behavioralFile;
                hsPatternTextBox.Text = hsFile;
                lpPatternTextBox.Text = lpFile;
                ulpPatternTextBox.Text = ulpFile;
                behavioralPatternTextBox.Text = behavioralFile;
                Product.ReInitSequenceBeforeReset.Value = dialog.ReInitSequenceBeforeReset;
                Product.ReInitSequenceAfterReset.Value = dialog.ReInitSequenceAfterReset;
            }
        }

        /// <summary>
        /// Fires for both the button being checked and the one being cleared; it reads the current
        /// state, so both calls end with the same mode. Frame modes show the sequence files and the
        /// sequence button; compliance shows the compliance files and hides the button.
        /// </summary>
        private void SequenceRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (FrameRadioButton.Checked || frameContClkRadioButtton.Checked)
            {
                if (FrameRadioButton.Checked)
                    m_PatternMode.Value = MipiModeE.Frame;
                else
                    m_PatternMode.Value = MipiModeE.FrameContinuousClock;
                selectSequencButton.Visible = true;
                hsPatternTextBox.Text = m_HsSequenceFile.Value;
                lpPatternTextBox.Text = m_LpSequenceFile.Value;
                ulpPatternTextBox.Text = m_UlpSequenceFile.Value;
                behavioralPatternTextBox.Text = m_BehavioralSequenceFile.Value;
                behavioralPatternTextBox.Enabled = true;
            }
            else
            {
                m_PatternMode.Value = MipiModeE.COMpliance;
                selectSequencButton.Visible = false;
                hsPatternTextBox.Text = m_HsCompliancePatternFile.Value;
                lpPatternTextBox.Text = m_LpCompliancePatternFile.Value;
                ulpPatternTextBox.Text = m_LpCompliancePatternFile.Value;
                behavioralPatternTextBox.Text = m_BehavioralSequenceFile.Value;
                behavioralPatternTextBox.Enabled = false;
            }
        }

        /// <summary>
        /// Applies the frequency boxes first so the frequencies stamped on the edited timing below
        /// are the ones typed; on OK the timing becomes the product default.
        /// </summary>
        private void defaultTimingButton_Click(object sender, EventArgs e)
        {
            UpdateFrequencies();
            MipiTimingDialog dialog = new MipiTimingDialog();
            dialog.MipiTiming = m_DefaultTimings;
                    
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                m_DefaultTimings = dialog.MipiTiming;
                m_DefaultTimings.HsFrequency = m_HsFrequencies.Value[0];
                m_DefaultTimings.LpFrequency = m_LpFrequency.Value;
                Product.DefaultTiming = m_DefaultTimings;
            }
        }

        /// <summary>
        /// On OK the edited levels replace the product's defaults; cancel changes nothing.
        /// </summary>
        private void defaultLevelsButton_Click(object sender, EventArgs e)
        {
            MipiLevelDialog dialog = new MipiLevelDialog();
            dialog.MipiLevels = m_DefaultLevels;

            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                m_DefaultLevels = dialog.MipiLevels;
                Product.DefaultLevels = m_DefaultLevels;
            }
        }

        /// <summary>
        /// Parses the HS list and LP value from their boxes and copies them to the product. A bad
        /// or empty HS list shows a message and stops before the LP value is touched; a bad LP
        /// value stops after the HS list was already copied.
        /// </summary>
        private void UpdateFrequencies()
        {
          if (!m_HsFrequencies.FromString(hsFrequencyTextBox.Text) ||
                 m_HsFrequencies.Count == 0)
            {
                MessageBox.Show(this,
                                "Invalid Format for HS Frequency value.",
                                 "Numeric format error");
                return;
            }
            m_HsFrequencies.CopyTo(Product.HsFrequencies);
            if (!m_LpFrequency.FromString(lpFrequencyTextBox.Text))
            {
                MessageBox.Show(this,
                                "Invalid Format for LP Frequency value.",
                                "Numeric format error");
                return;
            }
            m_LpFrequency.CopyTo(Product.LpFrequency);
        }

        /// <summary>
        /// A new receiver spec reloads spec data, applies the frequency boxes, recomputes default
        /// timing from the first HS frequency and the LP frequency, and refreshes the BER limit,
        /// which in compliance mode comes from the new spec's Target BER maximum.
        /// </summary>
        private void specComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            Product.LoadSpec(specComboBox.Text);
            UpdateFrequencies();
            m_DefaultTimings = Product.CalculateDefaultTiming(
                    m_HsFrequencies.Value[0], m_LpFrequency.Value);
            Product.DefaultTiming = m_DefaultTimings;
			UpdateBerLimit();
        }

        /// <summary>
        /// Leaving either frequency box applies both; the HS list must be non-empty on entry for
        /// Value[0]. If parsing leaves it empty, the old first frequency is put back. Default
        /// timing is recomputed only when the first HS frequency or the LP frequency changed: 800e6
        /// to 1e9 recomputes, while leaving with unchanged text keeps timings edited in the timing
        /// dialog.
        /// </summary>
        private void FrequencyTextBox_Leave(object sender, EventArgs e)
        {
            double oldHsFreq = m_HsFrequencies.Value[0];
            double oldLpFreq = m_LpFrequency.Value;
            UpdateFrequencies();
            if (m_HsFrequencies.Count == 0)
            {
                m_HsFrequencies.Add(
                        oldHsFreq);
            }
            if (oldHsFreq != m_HsFrequencies.Value[0] ||
                oldLpFreq != m_LpFrequency.Value)
            {
                m_DefaultTimings = Product.CalculateDefaultTiming(
                        m_HsFrequencies.Value[0], m_LpFrequency.Value);
                Product.DefaultTiming = m_DefaultTimings;
            }
        }

        private void manualAlignmentCheckBox_CheckedChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Single lane forces the all-lanes option off and locks it; clearing single lane unlocks
        /// it without checking it.
        /// </summary>
        private void singleLaneCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (singleLaneCheckBox.Checked)
            {
                testAllLanesSimultaneouslyCheckBox.Checked = false;
                testAllLanesSimultaneouslyCheckBox.Enabled = false;
            }
            else
                testAllLanesSimultaneouslyCheckBox.Enabled = true;
        }

		/// <summary>
		/// Compliance mode locks the BER limit to the spec's Target BER maximum; expert mode
		/// unlocks it and shows the product's current limit.
		/// </summary>
		private void UpdateBerLimit()
		{
			if (ComplianceRadioButton.Checked)
			{
				BerLimitComboBox.Enabled = false;
				BerLimitComboBox.Text =
                        Product.GetSpec("Target BER").MaxAbsolute.Value.ToString();
			}
			else
			{
				BerLimitComboBox.Enabled = true;
				BerLimitComboBox.Text = Product.BerLimit.ToString();
			}
		}

        /// <summary>
        /// Multi-bus replaces the channel count, single-lane and all-lanes controls with the layout
        /// box; turning it on also clears single lane, which unlocks the all-lanes box through its
        /// handler.
        /// </summary>
        private void multiBusButton_CheckedChanged(object sender, EventArgs e)
        {
            layoutLabel.Visible = multiBusButton.Checked;
            layoutTextBox.Visible = multiBusButton.Checked;
            channelsLabel.Visible = !multiBusButton.Checked;
            ChannelCountComboBox.Visible = !multiBusButton.Checked;
            singleLaneCheckBox.Visible = !multiBusButton.Checked;
            testAllLanesSimultaneouslyCheckBox.Visible = !multiBusButton.Checked;
            if (multiBusButton.Checked)
                singleLaneCheckBox.Checked = false;
        }

        /// <summary>
        /// Keeps m_TriggeredStart in step with the check box.
        /// </summary>
        private void triggeredStartCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            m_TriggeredStart.Value = triggeredStartCheckBox.Checked;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out the controls and wires their handlers. Several start states matter
        /// above: OK starts disabled, compliance mode, compliance pattern and manual load switching
        /// start checked, the source group starts hidden and takes the receiver group's location
        /// and size, and both value text boxes start with a null Value. The form's own Controls are
        /// added as DataBasePanel, ProductGroupBox, Ok_Button, TestGroupBox, an order
        /// RegisterButton_Click depends on.
        /// </summary>
        private void InitializeComponent()
        {
            this.RegisterButton = new Button();
            this.Ok_Button = new Button();
            this.label1 = new Label();
            this.receiverConfigGroupBox = new GroupBox();
            this.triggeredStartCheckBox = new CheckBox();
            this.separateClockCheckBox = new CheckBox();
            this.BerLimitComboBox = new ComboBox();
            this.label26 = new Label();
            this.testAllLanesSimultaneouslyCheckBox = new CheckBox();
            this.behavioralPatternTextBox = new TextBox();
            this.label21 = new Label();
            this.manualAlignmentCheckBox = new CheckBox();
            this.defaultLevelsButton = new Button();
            this.defaultTimingButton = new Button();
            this.frameContClkRadioButtton = new RadioButton();
            this.ulpPatternTextBox = new TextBox();
            this.lpPatternTextBox = new TextBox();
            this.selectSequencButton = new Button();
            this.hsPatternTextBox = new TextBox();
            this.label24 = new Label();
            this.label23 = new Label();
            this.label22 = new Label();
            this.FrameRadioButton = new RadioButton();
            this.compliancePatternRadioButton = new RadioButton();
            this.label20 = new Label();
            this.BerReaderComboBox = new ComboBox();
            this.BerReaderAddressTextBox = new TextBox();
            this.label19 = new Label();
            this.laSettingPathTextBox = new TextBox();
            this.label2 = new Label();
            this.specLabel = new Label();
            this.specComboBox = new ComboBox();
            this.syncWordTextBox = new TextBox();
            this.syncWordLabel = new Label();
            this.lsbCheckBox = new CheckBox();
            this.lpFrequencyTextBox = new TextBox();
            this.lpFrequencyLabel = new Label();
            this.hsFrequencyTextBox = new TextBox();
            this.hsFrequencyLabel = new Label();
            this.manualAlignmentTextBox = new VFValueTextBox();
            this.label4 = new Label();
            this.label5 = new Label();
            this.ProductionIDTextBox = new TextBox();
            this.label6 = new Label();
            this.label7 = new Label();
            this.label8 = new Label();
            this.DescriptionTextBox = new TextBox();
            this.InitialStartDateTextBox = new TextBox();
            this.LastTestDateTextBox = new TextBox();
            this.label9 = new Label();
            this.UserNameTextBox = new TextBox();
            this.ProductGroupBox = new GroupBox();
            this.layoutLabel = new Label();
            this.layoutTextBox = new TextBox();
            this.multiBusButton = new CheckBox();
            this.serialNumberComboBox = new ComboBox();
            this.productNumberComboBox = new ComboBox();
            this.ProductTypeCombobox = new ComboBox();
            this.label11 = new Label();
            this.ClearSerialNumberCheckBox = new CheckBox();
            this.channelsLabel = new Label();
            this.singleLaneCheckBox = new CheckBox();
            this.ChannelCountComboBox = new ComboBox();
            this.TestGroupBox = new GroupBox();
            this.ExpertModeRadioButton = new RadioButton();
            this.ComplianceRadioButton = new RadioButton();
            this.CommentTextBox = new TextBox();
            this.label10 = new Label();
            this.SourceConfigGroupBox = new GroupBox();
            this.ConnectionTypeComboBox = new ComboBox();
            this.ConnectionTypeLabel = new Label();
            this.TxClkULPSModeCheckBox = new CheckBox();
            this.TxInformativeTestCheckBox = new CheckBox();
            this.ContinuousDataModeCheckBox = new CheckBox();
            this.TxClockLpEscapeModeCheckBox = new CheckBox();
            this.txSpecVersionComboBox = new ComboBox();
            this.label17 = new Label();
            this.txSpecVersionLabel = new Label();
            this.label16 = new Label();
            this.label14 = new Label();
            this.label13 = new Label();
            this.label12 = new Label();
            this.ClknComboBox = new ComboBox();
            this.DiffClkComboBox = new ComboBox();
            this.DpComboBox = new ComboBox();
            this.ClkpComboBox = new ComboBox();
            this.DnComboBox = new ComboBox();
            this.ContinuousClockModeCheckBox = new CheckBox();
            this.TxDataLpEscapeModeCheckBox = new CheckBox();
            this.label15 = new Label();
            this.ScopeSettingsFileTextBox = new TextBox();
            this.AutoLoadSwitchingRadioButton = new RadioButton();
            this.ManualLoadSwitchingRadioButton = new RadioButton();
            this.label3 = new Label();
            this.TxHsDataRateTextBox = new VFValueTextBox();
            this.label25 = new Label();
            this.DataBasePanel = new Panel();
            this.receiverConfigGroupBox.SuspendLayout();
            this.ProductGroupBox.SuspendLayout();
            this.TestGroupBox.SuspendLayout();
            this.SourceConfigGroupBox.SuspendLayout();
            this.DataBasePanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // RegisterButton
            // 
            this.RegisterButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.RegisterButton.Location = new Point(181, 4);
            this.RegisterButton.Name = "RegisterButton";
            this.RegisterButton.Size = new Size(83, 48);
            this.RegisterButton.TabIndex = 0;
            this.RegisterButton.Text = "Register Product";
            this.RegisterButton.UseVisualStyleBackColor = true;
            this.RegisterButton.Click += new EventHandler(this.RegisterButton_Click);
            // 
            // Ok_Button
            // 
            this.Ok_Button.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.Ok_Button.Enabled = false;
            this.Ok_Button.Location = new Point(297, 613);
            this.Ok_Button.Name = "Ok_Button";
            this.Ok_Button.Size = new Size(94, 48);
            this.Ok_Button.TabIndex = 1;
            this.Ok_Button.Text = "OK";
            this.Ok_Button.UseVisualStyleBackColor = true;
            this.Ok_Button.Click += new EventHandler(this.Ok_Button_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(3, 38);
            this.label1.Name = "label1";
            this.label1.Size = new Size(87, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Product Number:";
            // 
            // receiverConfigGroupBox
            // 
            this.receiverConfigGroupBox.Controls.Add(this.triggeredStartCheckBox);
            this.receiverConfigGroupBox.Controls.Add(this.separateClockCheckBox);
            this.receiverConfigGroupBox.Controls.Add(this.BerLimitComboBox);
            this.receiverConfigGroupBox.Controls.Add(this.label26);
            this.receiverConfigGroupBox.Controls.Add(this.testAllLanesSimultaneouslyCheckBox);
            this.receiverConfigGroupBox.Controls.Add(this.behavioralPatternTextBox);
            this.receiverConfigGroupBox.Controls.Add(this.label21);
            this.receiverConfigGroupBox.Controls.Add(this.manualAlignmentCheckBox);
            this.receiverConfigGroupBox.Controls.Add(this.defaultLevelsButton);
            this.receiverConfigGroupBox.Controls.Add(this.defaultTimingButton);
            this.receiverConfigGroupBox.Controls.Add(this.frameContClkRadioButtton);
            this.receiverConfigGroupBox.Controls.Add(this.ulpPatternTextBox);
            this.receiverConfigGroupBox.Controls.Add(this.lpPatternTextBox);
            this.receiverConfigGroupBox.Controls.Add(this.selectSequencButton);
            this.receiverConfigGroupBox.Controls.Add(this.hsPatternTextBox);
            this.receiverConfigGroupBox.Controls.Add(this.label24);
            this.receiverConfigGroupBox.Controls.Add(this.label23);
            this.receiverConfigGroupBox.Controls.Add(this.label22);
            this.receiverConfigGroupBox.Controls.Add(this.FrameRadioButton);
            this.receiverConfigGroupBox.Controls.Add(this.compliancePatternRadioButton);
            this.receiverConfigGroupBox.Controls.Add(this.label20);
            this.receiverConfigGroupBox.Controls.Add(this.BerReaderComboBox);
            this.receiverConfigGroupBox.Controls.Add(this.BerReaderAddressTextBox);
            this.receiverConfigGroupBox.Controls.Add(this.label19);
            this.receiverConfigGroupBox.Controls.Add(this.laSettingPathTextBox);
            this.receiverConfigGroupBox.Controls.Add(this.label2);
            this.receiverConfigGroupBox.Controls.Add(this.specLabel);
            this.receiverConfigGroupBox.Controls.Add(this.specComboBox);
            this.receiverConfigGroupBox.Controls.Add(this.syncWordTextBox);
            this.receiverConfigGroupBox.Controls.Add(this.syncWordLabel);
            this.receiverConfigGroupBox.Controls.Add(this.lsbCheckBox);
            this.receiverConfigGroupBox.Controls.Add(this.lpFrequencyTextBox);
            this.receiverConfigGroupBox.Controls.Add(this.lpFrequencyLabel);
            this.receiverConfigGroupBox.Controls.Add(this.hsFrequencyTextBox);
            this.receiverConfigGroupBox.Controls.Add(this.hsFrequencyLabel);
            this.receiverConfigGroupBox.Controls.Add(this.manualAlignmentTextBox);
            this.receiverConfigGroupBox.Location = new Point(6, 135);
            this.receiverConfigGroupBox.Name = "receiverConfigGroupBox";
            this.receiverConfigGroupBox.Size = new Size(380, 278);
            this.receiverConfigGroupBox.TabIndex = 18;
            this.receiverConfigGroupBox.TabStop = false;
            this.receiverConfigGroupBox.Text = "Receiver Test Configuration";
            // 
            // triggeredStartCheckBox
            // 
            this.triggeredStartCheckBox.AutoSize = true;
            this.triggeredStartCheckBox.Location = new Point(231, 238);
            this.triggeredStartCheckBox.Name = "triggeredStartCheckBox";
            this.triggeredStartCheckBox.Size = new Size(96, 17);
            this.triggeredStartCheckBox.TabIndex = 88;
            this.triggeredStartCheckBox.Text = "Triggered Start";
            this.triggeredStartCheckBox.UseVisualStyleBackColor = true;
            this.triggeredStartCheckBox.CheckedChanged += new EventHandler(this.triggeredStartCheckBox_CheckedChanged);
            // 
            // separateClockCheckBox
            // 
            this.separateClockCheckBox.AutoSize = true;
            this.separateClockCheckBox.Location = new Point(108, 237);
            this.separateClockCheckBox.Name = "separateClockCheckBox";
            this.separateClockCheckBox.Size = new Size(149, 17);
            this.separateClockCheckBox.TabIndex = 74;
            this.separateClockCheckBox.Text = "Clock on separate module";
            this.separateClockCheckBox.UseVisualStyleBackColor = true;
            this.separateClockCheckBox.Visible = false;
            // 
            // BerLimitComboBox
            // 
            this.BerLimitComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.BerLimitComboBox.FormattingEnabled = true;
            this.BerLimitComboBox.Items.AddRange(new object[] {
                "1E-06",
                "1E-07",
                "1E-08",
                "1E-09",
                "1E-10",
                "1E-11",
                "1E-12"});
            this.BerLimitComboBox.Location = new Point(73, 187);
            this.BerLimitComboBox.Name = "BerLimitComboBox";
            this.BerLimitComboBox.Size = new Size(77, 21);
            this.BerLimitComboBox.TabIndex = 73;
            // 
            // label26
            // 
            this.label26.AutoSize = true;
            this.label26.Location = new Point(5, 190);
            this.label26.Name = "label26";
            this.label26.Size = new Size(56, 13);
            this.label26.TabIndex = 72;
            this.label26.Text = "BER Limit:";
            // 
            // testAllLanesSimultaneouslyCheckBox
            // 
            this.testAllLanesSimultaneouslyCheckBox.AutoSize = true;
            this.testAllLanesSimultaneouslyCheckBox.Location = new Point(12, 77);
            this.testAllLanesSimultaneouslyCheckBox.Name = "testAllLanesSimultaneouslyCheckBox";
            this.testAllLanesSimultaneouslyCheckBox.Size = new Size(183, 17);
            this.testAllLanesSimultaneouslyCheckBox.TabIndex = 70;
            this.testAllLanesSimultaneouslyCheckBox.Text = "Test all data lanes simultaneously";
            this.testAllLanesSimultaneouslyCheckBox.UseVisualStyleBackColor = true;
            // 
            // behavioralPatternTextBox
            // 
            this.behavioralPatternTextBox.Location = new Point(227, 187);
            this.behavioralPatternTextBox.Name = "behavioralPatternTextBox";
            this.behavioralPatternTextBox.ReadOnly = true;
            this.behavioralPatternTextBox.Size = new Size(151, 20);
            this.behavioralPatternTextBox.TabIndex = 68;
            this.behavioralPatternTextBox.Text = "Behavioral.seq";
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.Location = new Point(161, 189);
            this.label21.Name = "label21";
            this.label21.Size = new Size(60, 13);
            this.label21.TabIndex = 67;
            this.label21.Text = "Behavioral:";
            // 
            // manualAlignmentCheckBox
            // 
            this.manualAlignmentCheckBox.AutoSize = true;
            this.manualAlignmentCheckBox.Location = new Point(231, 258);
            this.manualAlignmentCheckBox.Name = "manualAlignmentCheckBox";
            this.manualAlignmentCheckBox.Size = new Size(103, 17);
            this.manualAlignmentCheckBox.TabIndex = 65;
            this.manualAlignmentCheckBox.Text = "Manual Deskew";
            this.manualAlignmentCheckBox.UseVisualStyleBackColor = true;
            this.manualAlignmentCheckBox.CheckedChanged += new EventHandler(this.manualAlignmentCheckBox_CheckedChanged);
            // 
            // defaultLevelsButton
            // 
            this.defaultLevelsButton.Location = new Point(130, 95);
            this.defaultLevelsButton.Name = "defaultLevelsButton";
            this.defaultLevelsButton.Size = new Size(117, 24);
            this.defaultLevelsButton.TabIndex = 64;
            this.defaultLevelsButton.Text = "Edit Default Levels...";
            this.defaultLevelsButton.UseVisualStyleBackColor = true;
            this.defaultLevelsButton.Click += new EventHandler(this.defaultLevelsButton_Click);
            // 
            // defaultTimingButton
            // 
            this.defaultTimingButton.Location = new Point(10, 95);
            this.defaultTimingButton.Name = "defaultTimingButton";
            this.defaultTimingButton.Size = new Size(117, 24);
            this.defaultTimingButton.TabIndex = 63;
            this.defaultTimingButton.Text = "Edit Default Timing...";
            this.defaultTimingButton.UseVisualStyleBackColor = true;
            this.defaultTimingButton.Click += new EventHandler(this.defaultTimingButton_Click);
            // 
            // frameContClkRadioButtton
            // 
            this.frameContClkRadioButtton.AutoSize = true;
            this.frameContClkRadioButtton.Location = new Point(12, 165);
            this.frameContClkRadioButtton.Name = "frameContClkRadioButtton";
            this.frameContClkRadioButtton.Size = new Size(136, 17);
            this.frameContClkRadioButtton.TabIndex = 62;
            this.frameContClkRadioButtton.Text = "Frame, continous Clock";
            this.frameContClkRadioButtton.UseVisualStyleBackColor = true;
            this.frameContClkRadioButtton.CheckedChanged += new EventHandler(this.SequenceRadioButton_CheckedChanged);
            // 
            // ulpPatternTextBox
            // 
            this.ulpPatternTextBox.Location = new Point(227, 165);
            this.ulpPatternTextBox.Name = "ulpPatternTextBox";
            this.ulpPatternTextBox.ReadOnly = true;
            this.ulpPatternTextBox.Size = new Size(151, 20);
            this.ulpPatternTextBox.TabIndex = 61;
            this.ulpPatternTextBox.Text = "LpCompliancePattern.dat";
            // 
            // lpPatternTextBox
            // 
            this.lpPatternTextBox.Location = new Point(227, 144);
            this.lpPatternTextBox.Name = "lpPatternTextBox";
            this.lpPatternTextBox.ReadOnly = true;
            this.lpPatternTextBox.Size = new Size(151, 20);
            this.lpPatternTextBox.TabIndex = 60;
            this.lpPatternTextBox.Text = "LpCompliancePattern.dat";
            // 
            // selectSequencButton
            // 
            this.selectSequencButton.Location = new Point(250, 95);
            this.selectSequencButton.Name = "selectSequencButton";
            this.selectSequencButton.Size = new Size(131, 24);
            this.selectSequencButton.TabIndex = 59;
            this.selectSequencButton.Text = "Select Sequences...";
            this.selectSequencButton.UseVisualStyleBackColor = true;
            this.selectSequencButton.Visible = false;
            this.selectSequencButton.Click += new EventHandler(this.selectSequencButton_Click);
            // 
            // hsPatternTextBox
            // 
            this.hsPatternTextBox.Location = new Point(227, 123);
            this.hsPatternTextBox.Name = "hsPatternTextBox";
            this.hsPatternTextBox.ReadOnly = true;
            this.hsPatternTextBox.Size = new Size(151, 20);
            this.hsPatternTextBox.TabIndex = 58;
            this.hsPatternTextBox.Text = "HsCompliancePattern.dat";
            // 
            // label24
            // 
            this.label24.AutoSize = true;
            this.label24.Location = new Point(162, 167);
            this.label24.Name = "label24";
            this.label24.Size = new Size(31, 13);
            this.label24.TabIndex = 57;
            this.label24.Text = "ULP:";
            // 
            // label23
            // 
            this.label23.AutoSize = true;
            this.label23.Location = new Point(162, 147);
            this.label23.Name = "label23";
            this.label23.Size = new Size(23, 13);
            this.label23.TabIndex = 56;
            this.label23.Text = "LP:";
            // 
            // label22
            // 
            this.label22.AutoSize = true;
            this.label22.Location = new Point(162, 126);
            this.label22.Name = "label22";
            this.label22.Size = new Size(28, 13);
            this.label22.TabIndex = 55;
            this.label22.Text = "HS: ";
            // 
            // FrameRadioButton
            // 
            this.FrameRadioButton.AutoSize = true;
            this.FrameRadioButton.Location = new Point(12, 145);
            this.FrameRadioButton.Name = "FrameRadioButton";
            this.FrameRadioButton.Size = new Size(112, 17);
            this.FrameRadioButton.TabIndex = 54;
            this.FrameRadioButton.Text = "Frame (Sequence)";
            this.FrameRadioButton.UseVisualStyleBackColor = true;
            this.FrameRadioButton.CheckedChanged += new EventHandler(this.SequenceRadioButton_CheckedChanged);
            // 
            // compliancePatternRadioButton
            // 
            this.compliancePatternRadioButton.AutoSize = true;
            this.compliancePatternRadioButton.Checked = true;
            this.compliancePatternRadioButton.Location = new Point(12, 124);
            this.compliancePatternRadioButton.Name = "compliancePatternRadioButton";
            this.compliancePatternRadioButton.Size = new Size(117, 17);
            this.compliancePatternRadioButton.TabIndex = 53;
            this.compliancePatternRadioButton.TabStop = true;
            this.compliancePatternRadioButton.Text = "Compliance Pattern";
            this.compliancePatternRadioButton.UseVisualStyleBackColor = true;
            this.compliancePatternRadioButton.CheckedChanged += new EventHandler(this.SequenceRadioButton_CheckedChanged);
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new Point(195, 218);
            this.label20.Name = "label20";
            this.label20.Size = new Size(48, 13);
            this.label20.TabIndex = 52;
            this.label20.Text = "Address:";
            // 
            // BerReaderComboBox
            // 
            this.BerReaderComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.BerReaderComboBox.FormattingEnabled = true;
            this.BerReaderComboBox.Location = new Point(73, 215);
            this.BerReaderComboBox.Name = "BerReaderComboBox";
            this.BerReaderComboBox.Size = new Size(116, 21);
            this.BerReaderComboBox.TabIndex = 51;
            this.BerReaderComboBox.SelectedIndexChanged += new EventHandler(this.BerReaderComboBox_SelectedIndexChanged);
            // 
            // BerReaderAddressTextBox
            // 
            this.BerReaderAddressTextBox.Enabled = false;
            this.BerReaderAddressTextBox.Location = new Point(246, 215);
            this.BerReaderAddressTextBox.Name = "BerReaderAddressTextBox";
            this.BerReaderAddressTextBox.Size = new Size(131, 20);
            this.BerReaderAddressTextBox.TabIndex = 50;
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new Point(5, 218);
            this.label19.Name = "label19";
            this.label19.Size = new Size(70, 13);
            this.label19.TabIndex = 49;
            this.label19.Text = "BER Reader:";
            // 
            // laSettingPathTextBox
            // 
            this.laSettingPathTextBox.Location = new Point(4, 254);
            this.laSettingPathTextBox.Name = "laSettingPathTextBox";
            this.laSettingPathTextBox.Size = new Size(216, 20);
            this.laSettingPathTextBox.TabIndex = 48;
            this.laSettingPathTextBox.Text = "C:\\MIPI";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(1, 238);
            this.label2.Name = "label2";
            this.label2.Size = new Size(105, 13);
            this.label2.TabIndex = 47;
            this.label2.Text = "LA Setup File Folder:";
            // 
            // specLabel
            // 
            this.specLabel.AutoSize = true;
            this.specLabel.Location = new Point(6, 19);
            this.specLabel.Name = "specLabel";
            this.specLabel.Size = new Size(73, 13);
            this.specLabel.TabIndex = 38;
            this.specLabel.Text = "Spec Version:";
            // 
            // specComboBox
            // 
            this.specComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.specComboBox.FormattingEnabled = true;
            this.specComboBox.Items.AddRange(new object[] {
                "1.0",
                "1.1",
                "1.2"});
            this.specComboBox.Location = new Point(134, 16);
            this.specComboBox.Name = "specComboBox";
            this.specComboBox.Size = new Size(83, 21);
            this.specComboBox.TabIndex = 39;
            this.specComboBox.SelectedIndexChanged += new EventHandler(this.specComboBox_SelectedIndexChanged);
            // 
            // syncWordTextBox
            // 
            this.syncWordTextBox.Location = new Point(297, 54);
            this.syncWordTextBox.Name = "syncWordTextBox";
            this.syncWordTextBox.ReadOnly = true;
            this.syncWordTextBox.Size = new Size(82, 20);
            this.syncWordTextBox.TabIndex = 46;
            this.syncWordTextBox.Text = "0xB8";
            // 
            // syncWordLabel
            // 
            this.syncWordLabel.AutoSize = true;
            this.syncWordLabel.Location = new Point(295, 38);
            this.syncWordLabel.Name = "syncWordLabel";
            this.syncWordLabel.Size = new Size(60, 13);
            this.syncWordLabel.TabIndex = 45;
            this.syncWordLabel.Text = "Sync Word";
            // 
            // lsbCheckBox
            // 
            this.lsbCheckBox.AutoSize = true;
            this.lsbCheckBox.Location = new Point(297, 18);
            this.lsbCheckBox.Name = "lsbCheckBox";
            this.lsbCheckBox.Size = new Size(65, 17);
            this.lsbCheckBox.TabIndex = 44;
            this.lsbCheckBox.Text = "LSB first";
            this.lsbCheckBox.UseVisualStyleBackColor = true;
            this.lsbCheckBox.CheckedChanged += new EventHandler(this.lsbCheckBox_CheckedChanged);
            // 
            // lpFrequencyTextBox
            // 
            this.lpFrequencyTextBox.Location = new Point(191, 54);
            this.lpFrequencyTextBox.Name = "lpFrequencyTextBox";
            this.lpFrequencyTextBox.Size = new Size(100, 20);
            this.lpFrequencyTextBox.TabIndex = 43;
            this.lpFrequencyTextBox.Text = "10 MBit/s";
            this.lpFrequencyTextBox.Leave += new EventHandler(this.FrequencyTextBox_Leave);
            // 
            // lpFrequencyLabel
            // 
            this.lpFrequencyLabel.AutoSize = true;
            this.lpFrequencyLabel.Location = new Point(189, 38);
            this.lpFrequencyLabel.Name = "lpFrequencyLabel";
            this.lpFrequencyLabel.Size = new Size(73, 13);
            this.lpFrequencyLabel.TabIndex = 42;
            this.lpFrequencyLabel.Text = "LP Frequency";
            // 
            // hsFrequencyTextBox
            // 
            this.hsFrequencyTextBox.Location = new Point(11, 54);
            this.hsFrequencyTextBox.Name = "hsFrequencyTextBox";
            this.hsFrequencyTextBox.Size = new Size(168, 20);
            this.hsFrequencyTextBox.TabIndex = 41;
            this.hsFrequencyTextBox.Text = "0.8 GBit/s";
            this.hsFrequencyTextBox.Leave += new EventHandler(this.FrequencyTextBox_Leave);
            // 
            // hsFrequencyLabel
            // 
            this.hsFrequencyLabel.AutoSize = true;
            this.hsFrequencyLabel.Location = new Point(9, 38);
            this.hsFrequencyLabel.Name = "hsFrequencyLabel";
            this.hsFrequencyLabel.Size = new Size(75, 13);
            this.hsFrequencyLabel.TabIndex = 40;
            this.hsFrequencyLabel.Text = "HS Frequency";
            // 
            // manualAlignmentTextBox
            // 
            this.manualAlignmentTextBox.Location = new Point(243, 253);
            this.manualAlignmentTextBox.Name = "manualAlignmentTextBox";
            this.manualAlignmentTextBox.Size = new Size(131, 20);
            this.manualAlignmentTextBox.TabIndex = 66;
            this.manualAlignmentTextBox.Value = null;
            this.manualAlignmentTextBox.Visible = false;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(27, 95);
            this.label4.Name = "label4";
            this.label4.Size = new Size(63, 13);
            this.label4.TabIndex = 19;
            this.label4.Text = "Description:";
            // 
            // label5
            // 
            this.label5.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.label5.AutoSize = true;
            this.label5.Location = new Point(13, 24);
            this.label5.Name = "label5";
            this.label5.Size = new Size(61, 13);
            this.label5.TabIndex = 20;
            this.label5.Text = "Product ID:";
            // 
            // ProductionIDTextBox
            // 
            this.ProductionIDTextBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.ProductionIDTextBox.Location = new Point(94, 19);
            this.ProductionIDTextBox.Name = "ProductionIDTextBox";
            this.ProductionIDTextBox.ReadOnly = true;
            this.ProductionIDTextBox.Size = new Size(72, 20);
            this.ProductionIDTextBox.TabIndex = 13;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new Point(5, 84);
            this.label6.Name = "label6";
            this.label6.Size = new Size(85, 13);
            this.label6.TabIndex = 22;
            this.label6.Text = "Initial Start Date:";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new Point(11, 109);
            this.label7.Name = "label7";
            this.label7.Size = new Size(80, 13);
            this.label7.TabIndex = 23;
            this.label7.Text = "Last Test Date:";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new Point(187, 37);
            this.label8.Name = "label8";
            this.label8.Size = new Size(76, 13);
            this.label8.TabIndex = 24;
            this.label8.Text = "Serial Number:";
            // 
            // DescriptionTextBox
            // 
            this.DescriptionTextBox.Location = new Point(96, 92);
            this.DescriptionTextBox.Multiline = true;
            this.DescriptionTextBox.Name = "DescriptionTextBox";
            this.DescriptionTextBox.Size = new Size(284, 46);
            this.DescriptionTextBox.TabIndex = 5;
            // 
            // InitialStartDateTextBox
            // 
            this.InitialStartDateTextBox.Location = new Point(95, 81);
            this.InitialStartDateTextBox.Name = "InitialStartDateTextBox";
            this.InitialStartDateTextBox.ReadOnly = true;
            this.InitialStartDateTextBox.Size = new Size(168, 20);
            this.InitialStartDateTextBox.TabIndex = 8;
            // 
            // LastTestDateTextBox
            // 
            this.LastTestDateTextBox.Location = new Point(95, 109);
            this.LastTestDateTextBox.Name = "LastTestDateTextBox";
            this.LastTestDateTextBox.ReadOnly = true;
            this.LastTestDateTextBox.Size = new Size(168, 20);
            this.LastTestDateTextBox.TabIndex = 9;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new Point(28, 16);
            this.label9.Name = "label9";
            this.label9.Size = new Size(63, 13);
            this.label9.TabIndex = 30;
            this.label9.Text = "User Name:";
            // 
            // UserNameTextBox
            // 
            this.UserNameTextBox.Location = new Point(95, 13);
            this.UserNameTextBox.Name = "UserNameTextBox";
            this.UserNameTextBox.Size = new Size(168, 20);
            this.UserNameTextBox.TabIndex = 6;
            this.UserNameTextBox.TextChanged += new EventHandler(this.UserNameTextBox_TextChanged);
            // 
            // ProductGroupBox
            // 
            this.ProductGroupBox.Controls.Add(this.layoutLabel);
            this.ProductGroupBox.Controls.Add(this.layoutTextBox);
            this.ProductGroupBox.Controls.Add(this.multiBusButton);
            this.ProductGroupBox.Controls.Add(this.serialNumberComboBox);
            this.ProductGroupBox.Controls.Add(this.productNumberComboBox);
            this.ProductGroupBox.Controls.Add(this.ProductTypeCombobox);
            this.ProductGroupBox.Controls.Add(this.label11);
            this.ProductGroupBox.Controls.Add(this.ClearSerialNumberCheckBox);
            this.ProductGroupBox.Controls.Add(this.label1);
            this.ProductGroupBox.Controls.Add(this.label8);
            this.ProductGroupBox.Controls.Add(this.DescriptionTextBox);
            this.ProductGroupBox.Controls.Add(this.label4);
            this.ProductGroupBox.Controls.Add(this.channelsLabel);
            this.ProductGroupBox.Controls.Add(this.singleLaneCheckBox);
            this.ProductGroupBox.Controls.Add(this.ChannelCountComboBox);
            this.ProductGroupBox.Location = new Point(6, 8);
            this.ProductGroupBox.Name = "ProductGroupBox";
            this.ProductGroupBox.Size = new Size(391, 174);
            this.ProductGroupBox.TabIndex = 32;
            this.ProductGroupBox.TabStop = false;
            this.ProductGroupBox.Text = "Product";
            // 
            // layoutLabel
            // 
            this.layoutLabel.AutoSize = true;
            this.layoutLabel.Location = new Point(12, 149);
            this.layoutLabel.Name = "layoutLabel";
            this.layoutLabel.Size = new Size(42, 13);
            this.layoutLabel.TabIndex = 35;
            this.layoutLabel.Text = "Layout:";
            this.layoutLabel.Visible = false;
            // 
            // layoutTextBox
            // 
            this.layoutTextBox.Location = new Point(55, 145);
            this.layoutTextBox.Name = "layoutTextBox";
            this.layoutTextBox.Size = new Size(100, 20);
            this.layoutTextBox.TabIndex = 36;
            this.layoutTextBox.Visible = false;
            // 
            // multiBusButton
            // 
            this.multiBusButton.AutoSize = true;
            this.multiBusButton.Location = new Point(318, 149);
            this.multiBusButton.Name = "multiBusButton";
            this.multiBusButton.Size = new Size(69, 17);
            this.multiBusButton.TabIndex = 37;
            this.multiBusButton.Text = "Multi Bus";
            this.multiBusButton.UseVisualStyleBackColor = true;
            this.multiBusButton.Visible = false;
            this.multiBusButton.CheckedChanged += new EventHandler(this.multiBusButton_CheckedChanged);
            // 
            // serialNumberComboBox
            // 
            this.serialNumberComboBox.FormattingEnabled = true;
            this.serialNumberComboBox.Location = new Point(270, 34);
            this.serialNumberComboBox.Name = "serialNumberComboBox";
            this.serialNumberComboBox.Size = new Size(111, 21);
            this.serialNumberComboBox.TabIndex = 30;
            this.serialNumberComboBox.SelectedIndexChanged += new EventHandler(this.serialNumberComboBox_SelectedIndexChanged);
            this.serialNumberComboBox.TextChanged += new EventHandler(this.SerialNumberTextBox_TextChanged);
            this.serialNumberComboBox.Leave += new EventHandler(this.SerialNumberTextBox_Leave);
            // 
            // productNumberComboBox
            // 
            this.productNumberComboBox.FormattingEnabled = true;
            this.productNumberComboBox.Location = new Point(96, 34);
            this.productNumberComboBox.Name = "productNumberComboBox";
            this.productNumberComboBox.Size = new Size(89, 21);
            this.productNumberComboBox.TabIndex = 29;
            this.productNumberComboBox.TextChanged += new EventHandler(this.ProductNumberTextBox_TextChanged);
            this.productNumberComboBox.Leave += new EventHandler(this.ProductNumberTextBox_Leave);
            // 
            // ProductTypeCombobox
            // 
            this.ProductTypeCombobox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.ProductTypeCombobox.FormattingEnabled = true;
            this.ProductTypeCombobox.Items.AddRange(new object[] {
                "Receiver",
                "Transmitter"});
            this.ProductTypeCombobox.Location = new Point(96, 65);
            this.ProductTypeCombobox.Name = "ProductTypeCombobox";
            this.ProductTypeCombobox.Size = new Size(87, 21);
            this.ProductTypeCombobox.TabIndex = 3;
            this.ProductTypeCombobox.SelectedIndexChanged += new EventHandler(this.ProductTypeCombobox_SelectedIndexChanged);
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new Point(3, 68);
            this.label11.Name = "label11";
            this.label11.Size = new Size(74, 13);
            this.label11.TabIndex = 25;
            this.label11.Text = "Product Type:";
            // 
            // ClearSerialNumberCheckBox
            // 
            this.ClearSerialNumberCheckBox.AutoSize = true;
            this.ClearSerialNumberCheckBox.Checked = true;
            this.ClearSerialNumberCheckBox.CheckState = CheckState.Checked;
            this.ClearSerialNumberCheckBox.Location = new Point(271, 11);
            this.ClearSerialNumberCheckBox.Name = "ClearSerialNumberCheckBox";
            this.ClearSerialNumberCheckBox.Size = new Size(119, 17);
            this.ClearSerialNumberCheckBox.TabIndex = 3;
            this.ClearSerialNumberCheckBox.Text = "Clear Serial Number";
            this.ClearSerialNumberCheckBox.UseVisualStyleBackColor = true;
            this.ClearSerialNumberCheckBox.Visible = false;
            // 
            // channelsLabel
            // 
            this.channelsLabel.AutoSize = true;
            this.channelsLabel.Location = new Point(11, 149);
            this.channelsLabel.Name = "channelsLabel";
            this.channelsLabel.Size = new Size(54, 13);
            this.channelsLabel.TabIndex = 32;
            this.channelsLabel.Text = "Channels:";
            // 
            // singleLaneCheckBox
            // 
            this.singleLaneCheckBox.AutoSize = true;
            this.singleLaneCheckBox.Location = new Point(170, 149);
            this.singleLaneCheckBox.Name = "singleLaneCheckBox";
            this.singleLaneCheckBox.Size = new Size(147, 17);
            this.singleLaneCheckBox.TabIndex = 33;
            this.singleLaneCheckBox.Text = "Single Lane Configuration";
            this.singleLaneCheckBox.UseVisualStyleBackColor = true;
            this.singleLaneCheckBox.Visible = false;
            this.singleLaneCheckBox.CheckedChanged += new EventHandler(this.singleLaneCheckBox_CheckedChanged);
            // 
            // ChannelCountComboBox
            // 
            this.ChannelCountComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.ChannelCountComboBox.FormattingEnabled = true;
            this.ChannelCountComboBox.Items.AddRange(new object[] {
                "1 Channel",
                "2 Channels",
                "3 Channels",
                "4 Channels"});
            this.ChannelCountComboBox.Location = new Point(66, 144);
            this.ChannelCountComboBox.Name = "ChannelCountComboBox";
            this.ChannelCountComboBox.Size = new Size(93, 21);
            this.ChannelCountComboBox.TabIndex = 31;
            // 
            // TestGroupBox
            // 
            this.TestGroupBox.Controls.Add(this.ExpertModeRadioButton);
            this.TestGroupBox.Controls.Add(this.ComplianceRadioButton);
            this.TestGroupBox.Controls.Add(this.CommentTextBox);
            this.TestGroupBox.Controls.Add(this.label10);
            this.TestGroupBox.Controls.Add(this.UserNameTextBox);
            this.TestGroupBox.Controls.Add(this.label9);
            this.TestGroupBox.Controls.Add(this.LastTestDateTextBox);
            this.TestGroupBox.Controls.Add(this.InitialStartDateTextBox);
            this.TestGroupBox.Controls.Add(this.label7);
            this.TestGroupBox.Controls.Add(this.label6);
            this.TestGroupBox.Controls.Add(this.receiverConfigGroupBox);
            this.TestGroupBox.Controls.Add(this.SourceConfigGroupBox);
            this.TestGroupBox.Location = new Point(6, 185);
            this.TestGroupBox.Name = "TestGroupBox";
            this.TestGroupBox.Size = new Size(389, 419);
            this.TestGroupBox.TabIndex = 33;
            this.TestGroupBox.TabStop = false;
            this.TestGroupBox.Text = "Test";
            // 
            // ExpertModeRadioButton
            // 
            this.ExpertModeRadioButton.AutoSize = true;
            this.ExpertModeRadioButton.Location = new Point(269, 112);
            this.ExpertModeRadioButton.Name = "ExpertModeRadioButton";
            this.ExpertModeRadioButton.Size = new Size(85, 17);
            this.ExpertModeRadioButton.TabIndex = 9;
            this.ExpertModeRadioButton.Text = "Expert Mode";
            this.ExpertModeRadioButton.CheckedChanged += new EventHandler(this.ExpertModeRadioButton_CheckedChanged);
            // 
            // ComplianceRadioButton
            // 
            this.ComplianceRadioButton.AutoSize = true;
            this.ComplianceRadioButton.Checked = true;
            this.ComplianceRadioButton.Location = new Point(270, 84);
            this.ComplianceRadioButton.Name = "ComplianceRadioButton";
            this.ComplianceRadioButton.Size = new Size(110, 17);
            this.ComplianceRadioButton.TabIndex = 8;
            this.ComplianceRadioButton.TabStop = true;
            this.ComplianceRadioButton.Text = "Compliance Mode";
            this.ComplianceRadioButton.CheckedChanged += new EventHandler(this.ComplianceRadioButton_CheckedChanged);
            // 
            // CommentTextBox
            // 
            this.CommentTextBox.Location = new Point(95, 38);
            this.CommentTextBox.Multiline = true;
            this.CommentTextBox.Name = "CommentTextBox";
            this.CommentTextBox.Size = new Size(286, 37);
            this.CommentTextBox.TabIndex = 7;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new Point(28, 41);
            this.label10.Name = "label10";
            this.label10.Size = new Size(54, 13);
            this.label10.TabIndex = 32;
            this.label10.Text = "Comment:";
            // 
            // SourceConfigGroupBox
            // 
            this.SourceConfigGroupBox.Controls.Add(this.ConnectionTypeComboBox);
            this.SourceConfigGroupBox.Controls.Add(this.ConnectionTypeLabel);
            this.SourceConfigGroupBox.Controls.Add(this.TxClkULPSModeCheckBox);
            this.SourceConfigGroupBox.Controls.Add(this.TxInformativeTestCheckBox);
            this.SourceConfigGroupBox.Controls.Add(this.ContinuousDataModeCheckBox);
            this.SourceConfigGroupBox.Controls.Add(this.TxClockLpEscapeModeCheckBox);
            this.SourceConfigGroupBox.Controls.Add(this.txSpecVersionComboBox);
            this.SourceConfigGroupBox.Controls.Add(this.label17);
            this.SourceConfigGroupBox.Controls.Add(this.txSpecVersionLabel);
            this.SourceConfigGroupBox.Controls.Add(this.label16);
            this.SourceConfigGroupBox.Controls.Add(this.label14);
            this.SourceConfigGroupBox.Controls.Add(this.label13);
            this.SourceConfigGroupBox.Controls.Add(this.label12);
            this.SourceConfigGroupBox.Controls.Add(this.ClknComboBox);
            this.SourceConfigGroupBox.Controls.Add(this.DiffClkComboBox);
            this.SourceConfigGroupBox.Controls.Add(this.DpComboBox);
            this.SourceConfigGroupBox.Controls.Add(this.ClkpComboBox);
            this.SourceConfigGroupBox.Controls.Add(this.DnComboBox);
            this.SourceConfigGroupBox.Controls.Add(this.ContinuousClockModeCheckBox);
            this.SourceConfigGroupBox.Controls.Add(this.TxDataLpEscapeModeCheckBox);
            this.SourceConfigGroupBox.Controls.Add(this.label15);
            this.SourceConfigGroupBox.Controls.Add(this.ScopeSettingsFileTextBox);
            this.SourceConfigGroupBox.Controls.Add(this.AutoLoadSwitchingRadioButton);
            this.SourceConfigGroupBox.Controls.Add(this.ManualLoadSwitchingRadioButton);
            this.SourceConfigGroupBox.Controls.Add(this.label3);
            this.SourceConfigGroupBox.Controls.Add(this.TxHsDataRateTextBox);
            this.SourceConfigGroupBox.Controls.Add(this.label25);
            this.SourceConfigGroupBox.Location = this.receiverConfigGroupBox.Location;
            this.SourceConfigGroupBox.Name = "SourceConfigGroupBox";
            this.SourceConfigGroupBox.Size = this.receiverConfigGroupBox.Size;
            this.SourceConfigGroupBox.TabIndex = 39;
            this.SourceConfigGroupBox.TabStop = false;
            this.SourceConfigGroupBox.Text = "Source Test Configuration";
            this.SourceConfigGroupBox.Visible = false;
            // 
            // ConnectionTypeComboBox
            // 
            this.ConnectionTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.ConnectionTypeComboBox.FormattingEnabled = true;
            this.ConnectionTypeComboBox.Items.AddRange(new object[] {
                "Single Ended",
                "Differential"});
            this.ConnectionTypeComboBox.Location = new Point(68, 199);
            this.ConnectionTypeComboBox.Name = "ConnectionTypeComboBox";
            this.ConnectionTypeComboBox.Size = new Size(121, 21);
            this.ConnectionTypeComboBox.TabIndex = 47;
            this.ConnectionTypeComboBox.SelectedIndexChanged += new EventHandler(this.ConnectionTypeComboBox_SelectedIndexChanged);
            // 
            // ConnectionTypeLabel
            // 
            this.ConnectionTypeLabel.AutoSize = true;
            this.ConnectionTypeLabel.Location = new Point(4, 202);
            this.ConnectionTypeLabel.Name = "ConnectionTypeLabel";
            this.ConnectionTypeLabel.Size = new Size(61, 13);
            this.ConnectionTypeLabel.TabIndex = 46;
            this.ConnectionTypeLabel.Text = "Connection";
            // 
            // TxClkULPSModeCheckBox
            // 
            this.TxClkULPSModeCheckBox.AutoSize = true;
            this.TxClkULPSModeCheckBox.Location = new Point(250, 177);
            this.TxClkULPSModeCheckBox.Name = "TxClkULPSModeCheckBox";
            this.TxClkULPSModeCheckBox.Size = new Size(114, 17);
            this.TxClkULPSModeCheckBox.TabIndex = 45;
            this.TxClkULPSModeCheckBox.Text = "Clock ULPS Mode";
            this.TxClkULPSModeCheckBox.UseVisualStyleBackColor = true;
            this.TxClkULPSModeCheckBox.CheckedChanged += new EventHandler(this.TxClkULPSModeCheckBox_CheckedChanged);
            // 
            // TxInformativeTestCheckBox
            // 
            this.TxInformativeTestCheckBox.AutoSize = true;
            this.TxInformativeTestCheckBox.Location = new Point(250, 154);
            this.TxInformativeTestCheckBox.Name = "TxInformativeTestCheckBox";
            this.TxInformativeTestCheckBox.Size = new Size(102, 17);
            this.TxInformativeTestCheckBox.TabIndex = 44;
            this.TxInformativeTestCheckBox.Text = "Informative Test";
            this.TxInformativeTestCheckBox.UseVisualStyleBackColor = true;
            this.TxInformativeTestCheckBox.CheckedChanged += new EventHandler(this.TxInformativeTestCheckBox_CheckedChanged);
            // 
            // ContinuousDataModeCheckBox
            // 
            this.ContinuousDataModeCheckBox.AutoSize = true;
            this.ContinuousDataModeCheckBox.Location = new Point(6, 154);
            this.ContinuousDataModeCheckBox.Name = "ContinuousDataModeCheckBox";
            this.ContinuousDataModeCheckBox.Size = new Size(105, 17);
            this.ContinuousDataModeCheckBox.TabIndex = 43;
            this.ContinuousDataModeCheckBox.Text = "Continuous Data";
            this.ContinuousDataModeCheckBox.UseVisualStyleBackColor = true;
            this.ContinuousDataModeCheckBox.CheckedChanged += new EventHandler(this.ContinuousDataModeCheckBox_CheckedChanged);
            // 
            // TxClockLpEscapeModeCheckBox
            // 
            this.TxClockLpEscapeModeCheckBox.AutoSize = true;
            this.TxClockLpEscapeModeCheckBox.Location = new Point(117, 177);
            this.TxClockLpEscapeModeCheckBox.Name = "TxClockLpEscapeModeCheckBox";
            this.TxClockLpEscapeModeCheckBox.Size = new Size(138, 17);
            this.TxClockLpEscapeModeCheckBox.TabIndex = 42;
            this.TxClockLpEscapeModeCheckBox.Text = "Clock LP Escape Mode";
            this.TxClockLpEscapeModeCheckBox.UseVisualStyleBackColor = true;
            this.TxClockLpEscapeModeCheckBox.CheckedChanged += new EventHandler(this.TxClockLpEscapeModeCheckBox_CheckedChanged);
            // 
            // txSpecVersionComboBox
            // 
            this.txSpecVersionComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.txSpecVersionComboBox.FormattingEnabled = true;
            this.txSpecVersionComboBox.Items.AddRange(new object[] {
                "0.08",
                "1.00"});
            this.txSpecVersionComboBox.Location = new Point(130, 16);
            this.txSpecVersionComboBox.Name = "txSpecVersionComboBox";
            this.txSpecVersionComboBox.Size = new Size(83, 21);
            this.txSpecVersionComboBox.TabIndex = 41;
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new Point(201, 203);
            this.label17.Name = "label17";
            this.label17.Size = new Size(47, 13);
            this.label17.TabIndex = 26;
            this.label17.Text = "Diff. Clk:";
            // 
            // txSpecVersionLabel
            // 
            this.txSpecVersionLabel.AutoSize = true;
            this.txSpecVersionLabel.Location = new Point(44, 19);
            this.txSpecVersionLabel.Name = "txSpecVersionLabel";
            this.txSpecVersionLabel.Size = new Size(69, 13);
            this.txSpecVersionLabel.TabIndex = 40;
            this.txSpecVersionLabel.Text = "CTS Version:";
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new Point(201, 255);
            this.label16.Name = "label16";
            this.label16.Size = new Size(31, 13);
            this.label16.TabIndex = 24;
            this.label16.Text = "Clkn:";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new Point(5, 228);
            this.label14.Name = "label14";
            this.label14.Size = new Size(24, 13);
            this.label14.TabIndex = 23;
            this.label14.Text = "Dp:";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new Point(201, 230);
            this.label13.Name = "label13";
            this.label13.Size = new Size(31, 13);
            this.label13.TabIndex = 22;
            this.label13.Text = "Clkp:";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new Point(4, 255);
            this.label12.Name = "label12";
            this.label12.Size = new Size(24, 13);
            this.label12.TabIndex = 21;
            this.label12.Text = "Dn:";
            // 
            // ClknComboBox
            // 
            this.ClknComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.ClknComboBox.FormattingEnabled = true;
            this.ClknComboBox.Items.AddRange(new object[] {
                "Channel 1",
                "Channel 2",
                "Channel 3",
                "Channel 4"});
            this.ClknComboBox.Location = new Point(255, 251);
            this.ClknComboBox.Name = "ClknComboBox";
            this.ClknComboBox.Size = new Size(121, 21);
            this.ClknComboBox.TabIndex = 20;
            // 
            // DiffClkComboBox
            // 
            this.DiffClkComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.DiffClkComboBox.FormattingEnabled = true;
            this.DiffClkComboBox.Items.AddRange(new object[] {
                "Channel 1",
                "Channel 2",
                "Channel 3",
                "Channel 4"});
            this.DiffClkComboBox.Location = new Point(254, 199);
            this.DiffClkComboBox.Name = "DiffClkComboBox";
            this.DiffClkComboBox.Size = new Size(121, 21);
            this.DiffClkComboBox.TabIndex = 19;
            // 
            // DpComboBox
            // 
            this.DpComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.DpComboBox.FormattingEnabled = true;
            this.DpComboBox.Items.AddRange(new object[] {
                "Channel 1",
                "Channel 2",
                "Channel 3",
                "Channel 4"});
            this.DpComboBox.Location = new Point(68, 224);
            this.DpComboBox.Name = "DpComboBox";
            this.DpComboBox.Size = new Size(121, 21);
            this.DpComboBox.TabIndex = 18;
            // 
            // ClkpComboBox
            // 
            this.ClkpComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.ClkpComboBox.FormattingEnabled = true;
            this.ClkpComboBox.Items.AddRange(new object[] {
                "Channel 1",
                "Channel 2",
                "Channel 3",
                "Channel 4"});
            this.ClkpComboBox.Location = new Point(255, 224);
            this.ClkpComboBox.Name = "ClkpComboBox";
            this.ClkpComboBox.Size = new Size(121, 21);
            this.ClkpComboBox.TabIndex = 17;
            // 
            // DnComboBox
            // 
            this.DnComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.DnComboBox.FormattingEnabled = true;
            this.DnComboBox.Items.AddRange(new object[] {
                "Channel 1",
                "Channel 2",
                "Channel 3",
                "Channel 4"});
            this.DnComboBox.Location = new Point(68, 251);
            this.DnComboBox.Name = "DnComboBox";
            this.DnComboBox.Size = new Size(121, 21);
            this.DnComboBox.TabIndex = 16;
            // 
            // ContinuousClockModeCheckBox
            // 
            this.ContinuousClockModeCheckBox.AutoSize = true;
            this.ContinuousClockModeCheckBox.Location = new Point(6, 177);
            this.ContinuousClockModeCheckBox.Name = "ContinuousClockModeCheckBox";
            this.ContinuousClockModeCheckBox.Size = new Size(109, 17);
            this.ContinuousClockModeCheckBox.TabIndex = 15;
            this.ContinuousClockModeCheckBox.Text = "Continuous Clock";
            this.ContinuousClockModeCheckBox.UseVisualStyleBackColor = true;
            this.ContinuousClockModeCheckBox.CheckedChanged += new EventHandler(this.ContinuousClockModeCheckBox_CheckedChanged);
            // 
            // TxDataLpEscapeModeCheckBox
            // 
            this.TxDataLpEscapeModeCheckBox.AutoSize = true;
            this.TxDataLpEscapeModeCheckBox.Location = new Point(117, 154);
            this.TxDataLpEscapeModeCheckBox.Name = "TxDataLpEscapeModeCheckBox";
            this.TxDataLpEscapeModeCheckBox.Size = new Size(134, 17);
            this.TxDataLpEscapeModeCheckBox.TabIndex = 2;
            this.TxDataLpEscapeModeCheckBox.Text = "Data LP Escape Mode";
            this.TxDataLpEscapeModeCheckBox.UseVisualStyleBackColor = true;
            this.TxDataLpEscapeModeCheckBox.CheckedChanged += new EventHandler(this.TxDataLpEscapeModeCheckBox_CheckedChanged);
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new Point(6, 44);
            this.label15.Name = "label15";
            this.label15.Size = new Size(111, 13);
            this.label15.TabIndex = 11;
            this.label15.Text = "InfiniiSim Settings File:";
            // 
            // ScopeSettingsFileTextBox
            // 
            this.ScopeSettingsFileTextBox.Location = new Point(130, 40);
            this.ScopeSettingsFileTextBox.Name = "ScopeSettingsFileTextBox";
            this.ScopeSettingsFileTextBox.Size = new Size(235, 20);
            this.ScopeSettingsFileTextBox.TabIndex = 12;
            // 
            // AutoLoadSwitchingRadioButton
            // 
            this.AutoLoadSwitchingRadioButton.AutoSize = true;
            this.AutoLoadSwitchingRadioButton.Location = new Point(214, 129);
            this.AutoLoadSwitchingRadioButton.Name = "AutoLoadSwitchingRadioButton";
            this.AutoLoadSwitchingRadioButton.Size = new Size(154, 17);
            this.AutoLoadSwitchingRadioButton.TabIndex = 14;
            this.AutoLoadSwitchingRadioButton.Text = "Auto Load Switching Board";
            this.AutoLoadSwitchingRadioButton.UseVisualStyleBackColor = true;
            // 
            // ManualLoadSwitchingRadioButton
            // 
            this.ManualLoadSwitchingRadioButton.AutoSize = true;
            this.ManualLoadSwitchingRadioButton.Checked = true;
            this.ManualLoadSwitchingRadioButton.Location = new Point(214, 106);
            this.ManualLoadSwitchingRadioButton.Name = "ManualLoadSwitchingRadioButton";
            this.ManualLoadSwitchingRadioButton.Size = new Size(136, 17);
            this.ManualLoadSwitchingRadioButton.TabIndex = 13;
            this.ManualLoadSwitchingRadioButton.TabStop = true;
            this.ManualLoadSwitchingRadioButton.Text = "Manual Load Switching";
            this.ManualLoadSwitchingRadioButton.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(7, 131);
            this.label3.Name = "label3";
            this.label3.Size = new Size(78, 13);
            this.label3.TabIndex = 1;
            this.label3.Text = "HS Frequency:";
            // 
            // TxHsDataRateTextBox
            // 
            this.TxHsDataRateTextBox.Location = new Point(92, 128);
            this.TxHsDataRateTextBox.Name = "TxHsDataRateTextBox";
            this.TxHsDataRateTextBox.RightToLeft = RightToLeft.No;
            this.TxHsDataRateTextBox.Size = new Size(100, 20);
            this.TxHsDataRateTextBox.TabIndex = 0;
            this.TxHsDataRateTextBox.Value = null;
            // 
            // label25
            // 
            this.label25.AutoSize = true;
            this.label25.ForeColor = SystemColors.ControlDarkDark;
            this.label25.Location = new Point(6, 63);
            this.label25.Name = "label25";
            this.label25.Size = new Size(330, 39);
            this.label25.TabIndex = 15;
            this.label25.Text = "File needs to be located on the scope at c:\\Documents and Settings\r\n\\All Users\\Documents\\Infiniium\\Apps\\MIPI_D-PHYTest \r\n(or leave blank if no setting should be loaded beforehand)";
            // 
            // DataBasePanel
            // 
            this.DataBasePanel.Controls.Add(this.ProductionIDTextBox);
            this.DataBasePanel.Controls.Add(this.label5);
            this.DataBasePanel.Controls.Add(this.RegisterButton);
            this.DataBasePanel.Location = new Point(15, 609);
            this.DataBasePanel.Name = "DataBasePanel";
            this.DataBasePanel.Size = new Size(268, 55);
            this.DataBasePanel.TabIndex = 34;
            // 
            // ConfigureDialog
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(400, 670);
            this.Controls.Add(this.DataBasePanel);
            this.Controls.Add(this.ProductGroupBox);
            this.Controls.Add(this.Ok_Button);
            this.Controls.Add(this.TestGroupBox);
            this.FormBorderStyle = FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfigureDialog";
            this.Text = "Configure DUT";
            this.VisibleChanged += new EventHandler(this.ConfigureDialog_VisibleChanged);
            this.receiverConfigGroupBox.ResumeLayout(false);
            this.receiverConfigGroupBox.PerformLayout();
            this.ProductGroupBox.ResumeLayout(false);
            this.ProductGroupBox.PerformLayout();
            this.TestGroupBox.ResumeLayout(false);
            this.TestGroupBox.PerformLayout();
            this.SourceConfigGroupBox.ResumeLayout(false);
            this.SourceConfigGroupBox.PerformLayout();
            this.DataBasePanel.ResumeLayout(false);
            this.DataBasePanel.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
