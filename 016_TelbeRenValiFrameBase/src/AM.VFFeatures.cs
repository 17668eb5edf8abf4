/*
 * Maps feature identifiers to display labels and models per-feature license states for a
 * collection that can be serialized to XML. A feature is stored as the text of its enum member,
 * parsed back on demand, and any text that cannot be parsed is treated as Unknown. FeatureNames
 * builds its label table lazily on the first lookup. VFFeature decides whether a feature is usable
 * from its license type and evaluation limit. VFFeatures holds the list, rejects duplicates added
 * through AddFeature, and answers lookups for absent features with a fresh NotAvailable entry.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Management;
using System.Globalization;

namespace TelbeRen.ValiFrame.Base
{
    public static class FeatureNames
    {
        /// <summary>
        /// Dictionary.Add throws on a repeated key, so this may only run against an empty table;
        /// GetFeatureName guards it with the Count check.
        /// </summary>
        private static void InitalizeFeatureList()
        {
            m_FeatureNames.Add(VFFeatureE.Pci_Express1_Rx, "PCI Express Rx" );
            m_FeatureNames.Add(VFFeatureE.Pci_Express1_Tx, "PCI Express Tx");
            m_FeatureNames.Add(VFFeatureE.Pci_Express2_Rx, "PCI Express II Rx");
            m_FeatureNames.Add(VFFeatureE.Pci_Express2_Tx, "PCI Express II Tx");
            m_FeatureNames.Add(VFFeatureE.Pci_Express3_Rx, "PCI Express III Rx");
            m_FeatureNames.Add(VFFeatureE.Pci_Express3_Tx, "PCI Express III Tx");

            m_FeatureNames.Add(VFFeatureE.Hdmi1_3_Rx, "HDMI 1.3 Rx");
            m_FeatureNames.Add(VFFeatureE.Hdmi1_3_Tx, "HDMI 1.3 Tx");
            m_FeatureNames.Add(VFFeatureE.Hdmi1_3_Protocol, "HDMI 1.3 Protocol");
            m_FeatureNames.Add(VFFeatureE.Hdmi1_4_CableTest, "HDMI 1.4 Cable");
            m_FeatureNames.Add(VFFeatureE.Hdmi1_4_Rx, "HDMI 1.4 Rx");
            m_FeatureNames.Add(VFFeatureE.Hdmi1_4_Tx, "HDMI 1.4 Tx");
            m_FeatureNames.Add(VFFeatureE.Hdmi1_4_Protocol, "HDMI 1.4 Protocol");
            m_FeatureNames.Add(VFFeatureE.Hdmi2_0_Protocol, "HDMI 2.0 Protocol");

            m_FeatureNames.Add(VFFeatureE.Heac, "HEAC");
            m_FeatureNames.Add(VFFeatureE.Mhl_Rx, "MHL 1.x Rx");
            m_FeatureNames.Add(VFFeatureE.Mhl_Tx, "MHL 1.x Tx");
            m_FeatureNames.Add(VFFeatureE.Mhl_Awg_Rx, "MHL 1.x Rx - AWG");
            m_FeatureNames.Add(VFFeatureE.Mhl2_Rx, "MHL 2.x Rx");
            m_FeatureNames.Add(VFFeatureE.Mhl2_Tx, "MHL 2.x Tx");
            m_FeatureNames.Add(VFFeatureE.Mhl2_Awg_Rx, "MHL 2.x Rx - AWG");
            m_FeatureNames.Add(VFFeatureE.Mhl3_Rx, "MHL 3.x Rx");
            m_FeatureNames.Add(VFFeatureE.Mhl3_Awg_Rx, "MHL 3.x Rx - AWG");
            m_FeatureNames.Add(VFFeatureE.Mhl3_Tx, "MHL 3.x Source Tx");
            m_FeatureNames.Add(VFFeatureE.Mhl3_Sink_Tx, "MHL 3.x Sink/Dongle Tx");
            m_FeatureNames.Add(VFFeatureE.Mhl_CableTmds, "MHL Cable TMDS");
            m_FeatureNames.Add(VFFeatureE.MipiDPhy1_Rx, "MIPI D-Phy Rx");
            m_FeatureNames.Add(VFFeatureE.MipiDPhy1_2_Rx, "MIPI D-Phy 1.2 Rx");
            m_FeatureNames.Add(VFFeatureE.MipiDPhy1_Tx, "MIPI D-Phy Tx");
            m_FeatureNames.Add(VFFeatureE.MipiDPhy1_Ppi, "MIPI D-Phy PPI");
            m_FeatureNames.Add(VFFeatureE.MipiMPhy1_Rx, "MIPI M-Phy Rx");
            m_FeatureNames.Add(VFFeatureE.MipiMPhy1_Tx, "MIPI M-Phy Tx");
            m_FeatureNames.Add(VFFeatureE.MipiMPhy3_Rx, "MIPI M-Phy 3.0 Rx");
            m_FeatureNames.Add(VFFeatureE.MipiMPhy3_Tx, "MIPI M-Phy 3.0 Tx");
            m_FeatureNames.Add(VFFeatureE.Usb2_Rx, "USB Rx");
            m_FeatureNames.Add(VFFeatureE.Usb2_Tx, "USB Tx");
            m_FeatureNames.Add(VFFeatureE.Usb3_Rx, "USB3 Rx");
            m_FeatureNames.Add(VFFeatureE.Usb3_Tx, "USB3 Tx");
            m_FeatureNames.Add(VFFeatureE.Usb3_1_Rx, "USB3.1 Rx");
            m_FeatureNames.Add(VFFeatureE.Usb3_1_Tx, "USB3.1 Tx");
            m_FeatureNames.Add(VFFeatureE.Usb3_CableTest, "USB3 Cable");
            m_FeatureNames.Add(VFFeatureE.Usb_TypeC_CableTest, "USB Type-C Cable");
            m_FeatureNames.Add(VFFeatureE.Sata2_Rx, "SATA Rx");
            m_FeatureNames.Add(VFFeatureE.Sata2_Tx, "SATA Tx");
            m_FeatureNames.Add(VFFeatureE.Sata2_Tdr, "SATA TDR");
            m_FeatureNames.Add(VFFeatureE.Sata3_Rx, "SATA3 Rx");
            m_FeatureNames.Add(VFFeatureE.Sata3_Tx, "SATA3 Tx");
            m_FeatureNames.Add(VFFeatureE.DisplayPort1_1_Rx, "DisplayPort 1.1 Rx");
            m_FeatureNames.Add(VFFeatureE.DisplayPort1_1_Tx, "DisplayPort 1.1 Tx");
            m_FeatureNames.Add(VFFeatureE.DisplayPort1_2_Rx, "DisplayPort 1.2 Rx");
            m_FeatureNames.Add(VFFeatureE.DisplayPort1_2_Tx, "DisplayPort 1.2 Tx");
            m_FeatureNames.Add(VFFeatureE.EmbeddedDP1_4_Rx, "eDP Rx");
            m_FeatureNames.Add(VFFeatureE.MyDP1_0_Rx, "MyDP Rx");
            m_FeatureNames.Add(VFFeatureE.Thunderbolt_Rx, "Thunderbolt Rx");
            m_FeatureNames.Add(VFFeatureE.Uhs2_Rx, "UHS-II Rx");
            m_FeatureNames.Add(VFFeatureE.Uhs2_Tx, "UHS-II Tx");
            m_FeatureNames.Add(VFFeatureE.UserProgramming, "User Programming");
            m_FeatureNames.Add(VFFeatureE.Multilane, "Multilane Testing");
            m_FeatureNames.Add(VFFeatureE.Database, "Database and Web Viewer");
            m_FeatureNames.Add(VFFeatureE.PowerSwitchAutomation, "Power Switch Auto");
            m_FeatureNames.Add(VFFeatureE.BerReader, "BER Reader");
            m_FeatureNames.Add(VFFeatureE.OfflineOnly, "Only Offline Connections");
            m_FeatureNames.Add(VFFeatureE.RemoteOnly, "Remote Only");
            // DemoAll and DemoAll2 get distinct labels, so they can be told apart in the UI.
            m_FeatureNames.Add(VFFeatureE.DemoAll, "Demo All [revoked]");
            m_FeatureNames.Add(VFFeatureE.DemoAll2, "Demo All");
        }

        //---------------------------------------------
        public static string GetFeatureName(VFFeatureE feature)
        {
            // The table is filled on the first lookup instead of in a static constructor; an empty
            // table is the only sign that it has not been built yet.
            if (m_FeatureNames.Count == 0)
                InitalizeFeatureList();

            string n = feature.ToString();

            // TryGetValue sets n to null when the key is missing, so the fallback must be assigned
            // again here. For example, Hdmi1_4_Tx gives "HDMI 1.4 Tx", while Unknown, which has no
            // entry, gives "Unknown".
            if (!m_FeatureNames.TryGetValue(feature, out n))
                n = feature.ToString();

            return n;
        } 

        private static Dictionary<VFFeatureE, string> m_FeatureNames = new Dictionary<VFFeatureE, string>();
    }

    /// <summary>
    /// One licensed feature. Only the enum text, the license type and the evaluation limit are kept
    /// as state; the display name is always derived from the enum.
    /// </summary>
    [Serializable()]
    public sealed class VFFeature
    {
        private string m_Name;

        private string m_FeatureString;

        /// <summary>
        /// Holds an invariant-culture date string when the limit type is Date, as written by
        /// SetFeatureDateTimeLimit and read by GetFeatureState.
        /// </summary>
        private string m_EvaluationLimitValue = "";

        private LicenseTypeE m_LicenseType;

        public VFFeature() {}
        //---------------------------------------------
        public VFFeature(VFFeature f)
        {
            // Copies through GetFeature, so a source whose string does not parse becomes "Unknown"
            // in the copy.
            FeatureString = f.GetFeature().ToString();
            EvaluationLimitValue = f.EvaluationLimitValue;
            EvaluationLimitType = f.EvaluationLimitType;
            LicenseType = f.LicenseType;
        }
        public VFFeature(VFFeatureE feature)
        {
            FeatureString = feature.ToString();
            m_Name = FeatureNames.GetFeatureName(feature);
            m_LicenseType = LicenseTypeE.NotAvailable;
        }
        public VFFeature(VFFeatureE feature, LicenseTypeE licenseType)
        {
            FeatureString = feature.ToString();
            m_Name = FeatureNames.GetFeatureName(feature);
            m_LicenseType = licenseType;
        }

        //---------------------------------------------
        public string Name
        {
            // Recomputed on every read from the parsed enum rather than from m_Name. Because the
            // property is read-only, XmlSerializer leaves it out.
            get { return FeatureNames.GetFeatureName(GetFeature()); }
        }

        //---------------------------------------------
        public VFFeatureE GetFeature()
        {
            // Enum.Parse also accepts a numeric string such as "3". A null or unrecognised string
            // throws, and the exception is mapped to Unknown.
            try { return (VFFeatureE)Enum.Parse(typeof(VFFeatureE), m_FeatureString); }
            catch { return VFFeatureE.Unknown; }
        }

        //---------------------------------------------
        public bool GetFeatureState()
        {

            // Available always grants the feature. Evaluation depends on the limit type, and every
            // other license type denies it.
            if (m_LicenseType == LicenseTypeE.Available)
                return true;

            if (m_LicenseType == LicenseTypeE.Evaluation)
            {
                if (m_EvaluationLimitType == EvaluationLimitTypeE.Date)
                {
                    // The parse is culture-invariant so it matches the format written by
                    // SetFeatureDateTimeLimit. The comparison uses local time, and the feature
                    // expires at the exact stored instant.
                    DateTime dt = Convert.ToDateTime(m_EvaluationLimitValue, CultureInfo.InvariantCulture);
                    return DateTime.Now < dt;
                }
                else if (m_EvaluationLimitType == EvaluationLimitTypeE.Days)
                    throw new NotImplementedException("The evaluation type Days is not yet supported!");
                else
                    throw new NotImplementedException("The evaluation type Startups is not yet supported!");
            }

            return false;
        }

        //---------------------------------------------
        public EvaluationLimitTypeE EvaluationLimitType
        {
            get { return m_EvaluationLimitType; }
            set { m_EvaluationLimitType = value; }
        }

        //---------------------------------------------
        public string EvaluationLimitValue
        {
            get { return m_EvaluationLimitValue; }
            set { m_EvaluationLimitValue = value; }
        }

        //---------------------------------------------
        public void SetFeatureDateTimeLimit(int days)
        {
            // Switches the feature to an evaluation license. For example, days = 30 stores the
            // moment 30 days from now, and GetFeatureState returns true until then; a negative
            // value yields a date already in the past.
            m_EvaluationLimitType = EvaluationLimitTypeE.Date;
            m_LicenseType = LicenseTypeE.Evaluation;
            m_EvaluationLimitValue = DateTime.Now.AddDays(days).ToString(CultureInfo.InvariantCulture);
        }

        private EvaluationLimitTypeE m_EvaluationLimitType;

        //---------------------------------------------
        [XmlElement(ElementName="FeatureEnum")]
        public string FeatureString
        {
            get { return m_FeatureString; }
            set { m_FeatureString = value; }
        }

        //---------------------------------------------
        public LicenseTypeE LicenseType
        {
            get { return m_LicenseType; }
            set { m_LicenseType = value; }
        }
        public override string ToString()
        {
            return Name;
        }

    }

    /// <summary>
    /// The feature set together with its activation key, serialized as a whole.
    /// </summary>
    [Serializable()]
    public sealed class VFFeatures
    {
        public VFFeatures() { }

        //---------------------------------------------
        public List<VFFeature> FeatureList
        {
            // Assigning a whole list bypasses the duplicate check that AddFeature applies.
            get { return m_Features; }
            set { m_Features = value; }
        }

        private List<VFFeature> m_Features = new List<VFFeature>();

        //---------------------------------------------
        public VFFeature GetFeature(VFFeatureE feature)
        {
            // A linear search that returns the first entry whose parsed enum matches.
            foreach (VFFeature f in m_Features)
                if (f.GetFeature() == feature) return f;

            // The returned object is not added to the list, so changes made to it do not persist
            // in this collection.
            return new VFFeature(feature, LicenseTypeE.NotAvailable);
        }

        //---------------------------------------------
        public void AddFeature(VFFeature feature)
        {
            // Check for duplicates
            foreach (VFFeature f in m_Features)
                if (f.GetFeature() == feature.GetFeature())
                    throw new Exception("Could not add feature " + feature.FeatureString + " because this feature is already in the list!");

            m_Features.Add(feature);
        }

        private string m_ActivationKey = "";

        //---------------------------------------------
        public string ActivationKey
        {
            get { return m_ActivationKey; }
            set { m_ActivationKey = value; }
        }

    }
}
