/*
 * Holds a serializable set of timing parameters and writes them to, or reads them back from, a
 * SOAP-formatted file. Save lets SoapFormatter write the whole struct, and Load parses that XML by
 * hand, walking from the root through Body to the CPhyTimings element and converting each named
 * child with XmlConvert. FindChild and ReadValue do the element lookup, and Load rewraps parse,
 * format and IO failures as VFException. T_Lpx is derived from LpFrequency rather than stored.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
using System.Xml;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    [Serializable]
    public struct CPhyTimings
    {
        public double HsFrequency;
        public double LpFrequency;
        public double T_3Prepare;
        public int T_3Post;
        public double T_HsExit;
        public int T_Sync;
        public double T_Request;
        public int T_3PreBegin;
        public int T_3PreEnd;
        public double T_Wakeup;
        public double T_Init;
        public double T_SkewCal;
        public double T_RatioLPX;
        public double T_TAGet;
        public double T_TAGo;
        public double T_TASure;
        public double T_Trtf;

        /// <summary>
        /// Half of one low-power period, for example LpFrequency 10e6 gives 1 / 10e6 / 2 = 5e-8; a
        /// zero, negative or NaN frequency yields 0 instead of dividing.
        /// </summary>
        public double T_Lpx
        {
            get
            {
                if (LpFrequency > 0)
                {
                    return 1.0d / LpFrequency / 2.0d;
                }
                return 0;
            }
        }

        /// <summary>
        /// Creates or overwrites the file with the SOAP form of this struct; serialization faults
        /// and IO faults, including failure to open the file, both surface as VFException.
        /// </summary>
        public void Save(string filename)
        {
            try
            { 
                SoapFormatter formatter = new SoapFormatter();
                FileStream st = new FileStream(filename, FileMode.Create);
                try
                { 
                    formatter.Serialize(st, this);
                }
                catch (SerializationException ex)
                { 
                    throw new VFException("Failed to serialize setting. Reason: " + ex.Message);
                }
                finally 
                { 
                    // Runs after the inner catch has rethrown, so the file handle is released on
                    // every path.
                    st.Close();
                }
            }
            catch (IOException ex)
            { 
                throw new VFException("Failed to save Settings. Reason: " + ex.Message);
            }
        }

        /// <summary>
        /// Replaces this instance's fields from a file in the layout Save writes; because this is a
        /// struct, only the variable Load is invoked on changes.
        /// </summary>
        public void Load(string filename)
        { 
            try 
            { 
                FileStream st = new FileStream(filename, FileMode.Open);
                try
                { 
                    // DTDs are ignored and no resolver is set on either the reader or the
                    // document, so no external entities are fetched while parsing.
                    XmlReaderSettings readerSettings = new XmlReaderSettings();
                    readerSettings.DtdProcessing = DtdProcessing.Ignore;
                    readerSettings.XmlResolver = null;
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    using (XmlReader reader = XmlReader.Create(st, readerSettings))
                    {
                        doc.Load(reader);
                    }
                    // Guards FindChild against a null parent and reports a missing root as a
                    // SerializationException, so it gets the same VFException wrapping as the
                    // other parse failures.
                    if (doc.DocumentElement == null)
                    {
                        throw new SerializationException("Settings file has no root element.");
                    }
                    // Only direct children are searched at each step, matched by local name so any
                    // namespace prefix is ignored.
                    XmlElement item = FindChild(FindChild(doc.DocumentElement, "Body"), "CPhyTimings");
                    // Every value is parsed into a temporary first, so a missing or malformed
                    // element throws before any field of this instance changes.
                    CPhyTimings temp = new CPhyTimings();
                    temp.HsFrequency = XmlConvert.ToDouble(ReadValue(item, "HsFrequency"));
                    temp.LpFrequency = XmlConvert.ToDouble(ReadValue(item, "LpFrequency"));
                    temp.T_3Prepare = XmlConvert.ToDouble(ReadValue(item, "T_3Prepare"));
                    // ToInt32 throws FormatException on a fractional value and OverflowException
                    // outside the Int32 range; both are caught below.
                    temp.T_3Post = XmlConvert.ToInt32(ReadValue(item, "T_3Post"));
                    temp.T_HsExit = XmlConvert.ToDouble(ReadValue(item, "T_HsExit"));
                    temp.T_Sync = XmlConvert.ToInt32(ReadValue(item, "T_Sync"));
                    temp.T_Request = XmlConvert.ToDouble(ReadValue(item, "T_Request"));
                    temp.T_3PreBegin = XmlConvert.ToInt32(ReadValue(item, "T_3PreBegin"));
                    temp.T_3PreEnd = XmlConvert.ToInt32(ReadValue(item, "T_3PreEnd"));
                    temp.T_Wakeup = XmlConvert.ToDouble(ReadValue(item, "T_Wakeup"));
                    temp.T_Init = XmlConvert.ToDouble(ReadValue(item, "T_Init"));
                    temp.T_SkewCal = XmlConvert.ToDouble(ReadValue(item, "T_SkewCal"));
                    temp.T_RatioLPX = XmlConvert.ToDouble(ReadValue(item, "T_RatioLPX"));
                    temp.T_TAGet = XmlConvert.ToDouble(ReadValue(item, "T_TAGet"));
                    temp.T_TAGo = XmlConvert.ToDouble(ReadValue(item, "T_TAGo"));
                    temp.T_TASure = XmlConvert.ToDouble(ReadValue(item, "T_TASure"));
                    temp.T_Trtf = XmlConvert.ToDouble(ReadValue(item, "T_Trtf"));
                    HsFrequency = temp.HsFrequency;
                    LpFrequency = temp.LpFrequency;
                    T_3Prepare = temp.T_3Prepare;
                    T_3Post = temp.T_3Post;
                    T_HsExit = temp.T_HsExit;
                    T_Sync = temp.T_Sync;
                    T_3PreBegin = temp.T_3PreBegin;
                    T_3PreEnd = temp.T_3PreEnd;
                    T_Wakeup = temp.T_Wakeup;
                    T_Init = temp.T_Init;
                    T_SkewCal = temp.T_SkewCal;
                    T_RatioLPX = temp.T_RatioLPX;
                    T_TAGet = temp.T_TAGet;
                    T_TAGo = temp.T_TAGo;
                    T_TASure = temp.T_TASure;
                    T_Request = temp.T_Request;
                    T_Trtf = temp.T_Trtf;
                }
                catch (SerializationException ex)
                { 
                    throw new VFException("Failed to de-serialize setting. Reason: " + ex.Message);
                }
                catch (XmlException ex)
                { 
                    throw new VFException("Failed to de-serialize setting. Reason: " + ex.Message);
                }
                catch (FormatException ex)
                { 
                    throw new VFException("Failed to de-serialize setting. Reason: " + ex.Message);
                }
                catch (OverflowException ex)
                { 
                    throw new VFException("Failed to de-serialize setting. Reason: " + ex.Message);
                }
                finally 
                { 
                    st.Close();
                }
            }
            catch (IOException ex)
            {
                // Also covers FileStream failing to open, such as a missing file.
                throw new VFException("Failed to load setting. Reason: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the first direct child element whose local name matches, skipping non-element
        /// nodes; no match throws.
        /// </summary>
        private static XmlElement FindChild(XmlNode parent, string localName)
        {
            foreach (XmlNode node in parent.ChildNodes)
            {
                XmlElement element = node as XmlElement;
                if (element != null && element.LocalName == localName)
                {
                    return element;
                }
            }
            throw new SerializationException("Element '" + localName + "' not found in settings file.");
        }

        /// <summary>
        /// InnerText includes all descendant text of the element.
        /// </summary>
        private static string ReadValue(XmlElement item, string name)
        {
            return FindChild(item, name).InnerText;
        }
    }
}
