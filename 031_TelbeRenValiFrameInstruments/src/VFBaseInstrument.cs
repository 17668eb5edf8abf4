/*
 * Holds the common connection settings, identity strings and revision rules for instrument
 * drivers, and supplies base versions of the driver operations that subclasses override. The
 * constructor splits its values into two groups: identity parameters added to the component
 * itself, and dll name, offline flag, address and timeout added to Properties with SaveProperty
 * set. GetSettings loads part of the settings from the registry and records the parent key, which
 * the parameterless StoreSettings then reuses, so GetSettings must run before that overload.
 * Revision checking finds the supported revisions for the connected model and compares them part
 * by part with the instrument revision through CompareVersion.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Text;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Log2;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Base class for instrument drivers.
    /// </summary>
    public abstract class VFBaseInstrument : VFComponentClass, IVFInstrument
    {
        #region Enums
        /// <summary>
        /// Outcome of CompareVersion; CannotCompare covers empty or "Unknown"/"unknown" inputs and
        /// differing subparts that are not both whole numbers.
        /// </summary>
        protected enum VersionCompResultE
        {
            VersionsAreEqual,
            Version1IsGreater,
            Version2IsGreater,
            CannotCompare
        }
       #endregion
      
        #region Public Properties
        public string DllName
        {
            get { return m_dllName.Value; }
            set { m_dllName.Value = value; }
        }

        public virtual bool Connected
        {
            get { return m_Connected; }
        }        

        public string Options
        {
            get { return m_Options; }
        }

        public virtual bool GetSettings(string registryParentKey)
        {
            // Stored before any load so the parameterless StoreSettings writes back to the same
            // key even when a later load fails.
            RegistryParentKey = registryParentKey;

            // Loads stop at the first failure, so a bad offline flag leaves address and timeout at
            // their previous values.
            if (!m_offline.Load(registryParentKey))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not get offline flag from registry at \"{0}\"", registryParentKey);
                return false;
            }
            if (!m_address.Load(registryParentKey))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not get address from registry at \"{0}\"", registryParentKey);
                return false;
            }
            // The result is ignored, so a missing description does not fail the call; it keeps its
            // default "Unknown".
            m_description.Load(registryParentKey);
            if (!m_timeOut.Load(registryParentKey))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not get timeout from registry at \"{0}\"", registryParentKey);
                return false;
            }
         
           
            return true;
        }

        public virtual bool StoreSettings()
        {
            // Saves only offline flag, address and timeout, under the key recorded by GetSettings;
            // description and dll name are not written here.
            if (!m_offline.Save(RegistryParentKey))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not store offline flag to registry under \"{0}\"", RegistryParentKey);
                return false;
            }
            if (!m_address.Save(RegistryParentKey))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not store address to registry under \"{0}\"", RegistryParentKey);
                return false;
            }
            if (!m_timeOut.Save(RegistryParentKey))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not store timeout to registry under \"{0}\"", RegistryParentKey);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Unlike the parameterless overload this also saves description and dll name, and it does
        /// not change RegistryParentKey.
        /// </summary>
        public virtual bool StoreSettings(string registryParentKey)
        {
            if (!m_offline.Save(registryParentKey))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not store offline flag to registry under \"{0}\"", registryParentKey);
                return false;
            }
            if (!m_address.Save(registryParentKey))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not store address to registry under \"{0}\"", registryParentKey);
                return false;
            }
            if (!m_timeOut.Save(registryParentKey))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not store timeout to registry under \"{0}\"", registryParentKey);
                return false;
            }
            if (!m_description.Save(registryParentKey))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not store description to registry under \"{0}\"", registryParentKey);
                return false;
            }
            if (!m_dllName.Save(registryParentKey))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not store DLL name to registry under \"{0}\"", registryParentKey);
                return false;
            }
            return true;
        }

        public virtual bool Offline
        {
            get { return m_offline.Value; }
            set { m_offline.Value = value; }
        }

        public virtual string Address
        {
            get { return m_address.Value; }
            set { m_address.Value = value; }
        }

        public static VisaInstrumentConnectionTypeE GetVisaConnectionType(string address)
        {
            VisaInstrumentConnectionTypeE result = VisaInstrumentConnectionTypeE.Other;
            // Splits on "::" and classifies only addresses with exactly four parts; anything else
            // stays Other. For "TCPIP0::host::5025::SOCKET" the first part holds "TCPIP", the
            // third holds neither "inst" nor "hislip", and the fourth equals "SOCKET", giving
            // TcpIp_socket.
            string[] addressElements = address.Split(new string[]{"::"}, StringSplitOptions.None);
            if (addressElements.Length == 4)
            {
                if (addressElements[0].Contains("USB"))
                {
                    result = VisaInstrumentConnectionTypeE.Usb;
                }
                else if (addressElements[0].Contains("TCPIP"))
                {
                    // The third part is tested for "inst" before "hislip", and all tests are
                    // case-sensitive substring checks, except SOCKET, which must match exactly.
                    if (addressElements[2].Contains("inst"))
                    {
                        result = VisaInstrumentConnectionTypeE.TcpIp_inst;
                    }
                    else if (addressElements[2].Contains("hislip"))
                    {
                        result = VisaInstrumentConnectionTypeE.TcpIp_hislip;
                    }
                    else if (addressElements[3] == "SOCKET")
                    {
                        result = VisaInstrumentConnectionTypeE.TcpIp_socket;
                    }
                }
            }
            return result;
        }

        public override string Description
        {
            get { return m_description.Value; }
            set { m_description.Value = value; }
        }

        public virtual TimeSpan TimeOut
        {
            get { return m_timeOut.Value; }
            set { m_timeOut.Value = value; }
        }

		public virtual InstrumentType Type
        {
            get { return m_instrumentType; }
        }

        public virtual string Model
        {
            get { return m_model.Value; }
        }

        public virtual string Company
        {
            get { return m_company.Value;}
        }

        public virtual string DriverRevision
        {
            get { return m_driverRevision.Value;}
        }

        public virtual string InstrumentRevision
        {
            get { return m_instrumentRevision.Value; }
        }

        public virtual List<RevisionInfo> RequiredRevisions
        {
            get { return m_requiredRevisions; }
        }

        public virtual string SerialNumber
        {
            get { return m_serialNumber.Value; }
        }

        public virtual ArrayList SubProductNumbers
        {
            get { return m_subProductNumbers; }
        }

        public virtual ArrayList SubSerialNumbers
        {
            get { return m_subSerialNumbers; }
        }       

       #endregion
      
        #region Public Methods
        /// <summary>
        /// The base version only records the address, keeping the current one when an empty string
        /// is passed, and the timeout; it opens nothing and leaves Connected unchanged.
        /// </summary>
        public virtual void Connect(string address, TimeSpan timeOut, bool queryIdentity, bool performReset)
        {
            if(address != "")
                m_address.Value = address;            
            
            m_timeOut.Value = timeOut;            
        }

        public virtual bool Reset()
        {
            return true;
        }

        public virtual bool Clear()
        {
            return true;
        }

        public virtual bool SelfTest()
        {
            return true;
        }
       
        public virtual bool CheckInstrumentRevision(bool showLog, out string errorMsg)
        {
            errorMsg = "";
            // A disconnected instrument or one with no revision rules passes without any
            // comparison, and errorMsg stays empty.
            if (!Connected)
            {
                return true;
            }

            if (RequiredRevisions.Count < 1)
            {
                return true;
            }

            string[] optionalSupportedRevisions = null;

            // Takes the first rule whose non-empty Model is a substring of this instrument's
            // Model; rules with an empty Model are skipped here.
            foreach (RevisionInfo info in RequiredRevisions)
            {
                if (info.Model == "")
                {
                    continue;
                }
                if (Model.Contains(info.Model))
                {
                    optionalSupportedRevisions = info.SupportedRevisions;
                    break;
                }
            }

            // Without a matching model the first rule in the list is used as the default.
            if (optionalSupportedRevisions == null && RequiredRevisions.Count > 0)
            {
                optionalSupportedRevisions = RequiredRevisions[0].SupportedRevisions;
            }

            errorMsg = "Invalid instrument revision \""
                + InstrumentRevision + "\" for "
                + Model + ". Required instrument revisions are \"";

            foreach (string version in optionalSupportedRevisions)
            {
                // An empty entry in the supported list accepts any instrument revision.
                if (version == "")
                    return true;

                // The check passes when the instrument revision is equal to or newer than any one
                // listed entry. For instrument "3.2" with entries {"3.5", "3.1"}, "3.5" gives
                // Version2IsGreater and is appended to the message, then "3.1" gives
                // Version1IsGreater and the method returns true.
                VersionCompResultE result = CompareVersion(InstrumentRevision, version);
                if (result == VersionCompResultE.VersionsAreEqual || result == VersionCompResultE.Version1IsGreater)
                {
                    return true;
                }

                errorMsg = errorMsg + version + ", ";
            }

            // Drops the trailing ", " left by the loop, so entries "3.5", "3.4" produce a message
            // ending in "3.5, 3.4 or higher.".
            errorMsg = errorMsg.Remove(errorMsg.Length - 2);
            errorMsg = errorMsg + " or higher.";

            if (showLog)
                Log(VFLogSeverityTypeE.Warning, errorMsg);

            return false;
        }

        public virtual string[] GetRequiredInstrumentRevisions()
        {
            return GetRequiredInstrumentRevisions(Model);
        }

        /// <summary>
        /// An entry with an empty Model is returned only when the requested model is empty;
        /// otherwise the first entry whose Model is contained in this instrument's Model wins.
        /// </summary>
        public virtual string[] GetRequiredInstrumentRevisions(string model)
        {
            foreach (RevisionInfo info in RequiredRevisions)
            {
                if (info.Model == "")
                {
                    if (model != "")
                        continue;

                    return info.SupportedRevisions;
                }
                if (Model.Contains(info.Model))
                {
                    return info.SupportedRevisions;
                }
            }
            // With no match the first rule is the default, and an empty rule list yields a single
            // empty string, which CheckInstrumentRevision treats as accepting any revision.
            return (RequiredRevisions.Count > 0) ? RequiredRevisions[0].SupportedRevisions : new string[] { "" };
        }

        public virtual bool Identify()
        {                    
            return true;
        }

        public virtual void Disconnect()
        {           
        }        

        public virtual void ClearErrorQueue()
        {
    
        }       

        public virtual void CheckForError()
        {
    
        }

        /// <summary>
        /// Walks every frame of the current call stack and looks up a member of the runtime type
        /// with the frame's method name, so only methods of this instrument that are on the stack
        /// contribute their InstrumentOptionAttribute.
        /// </summary>
        protected List<InstrumentOptionAttribute> GetInstrumentOptionAttributes()
        {
            List<InstrumentOptionAttribute> attributes = new List<InstrumentOptionAttribute>();
            StackTrace stackTrace = new StackTrace(true);
            for (int i = 0; i < stackTrace.FrameCount; i++)
            {
                try
                {
                    string methodName = stackTrace.GetFrame(i).GetMethod().Name;
                    System.Reflection.MemberInfo[] members = this.GetType().GetMember(methodName,
                        System.Reflection.BindingFlags.Public |
                        System.Reflection.BindingFlags.NonPublic |
                        System.Reflection.BindingFlags.Instance |
                        System.Reflection.BindingFlags.Static);
                    if (members.Length > 0)
                    {
                        // Only the first member with that name is inspected, so for overloaded
                        // methods the attribute of one overload decides; inherited attributes are
                        // included.
                        InstrumentOptionAttribute attribute = (InstrumentOptionAttribute)Attribute.GetCustomAttribute(members[0], typeof(InstrumentOptionAttribute), true);
                        if (attribute != null)
                        {
                            attributes.Add(attribute);
                        }
                    }
                }
                catch (Exception)
                {
                    // ignore
                }
            }
            // Failures on single frames are swallowed, so the list holds whatever attributes could
            // be read, possibly none.
            return attributes;
        }

        protected String ConvertOptionListToString(List<InstrumentOptionAttribute> list)
        {
            StringBuilder result = new StringBuilder();
            foreach (InstrumentOptionAttribute attribute in list)
            {
                result.Append(attribute.ToString() + "; ");
            }
            // Joins with "; " and trims the trailing separator; attributes "A" and "B" give "A;
            // B". An empty list gives an empty string.
            return result.ToString().TrimEnd(new char[] { ';', ' ' });
        }

        protected VersionCompResultE CompareVersion(string version1, string version2)
        {
            // check for special cases
            if (version1 == "" ||
                version2 == "" ||
                version1 == "Unknown" ||
                version2 == "Unknown" ||
                version1 == "unknown" ||
                version2 == "unknown")
            {
                return VersionCompResultE.CannotCompare;
            }

            // compare the version subparts
            string[] subVersions1 = version1.Split(new char[] { '.', ' ' });
            // Splitting on dots and spaces lets "1.2 3" compare as three parts, the same as
            // "1.2.3".
            string[] subVersions2 = version2.Split(new char[] { '.', ' ' });

            // Only as many parts as the shorter version has are compared, so "2.1" and "2.1.5" are
            // reported as equal.
            int endSubVersionIndex = 1;
            if (subVersions1.Length < subVersions2.Length)
            {
                endSubVersionIndex = subVersions1.Length;
            }
            else
            {
                endSubVersionIndex = subVersions2.Length;
            }

            VersionCompResultE result = VersionCompResultE.CannotCompare;
            // The first part that is not equal decides. For "2.10" against "2.9", "2" equals "2",
            // then 10 is greater than 9, giving Version1IsGreater, whereas a plain string
            // comparison would rank "2.9" higher.
            for (int i = 0; i < endSubVersionIndex; i++)
            {
                result = CompareSubversions(subVersions1[i], subVersions2[i]);
                if (result != VersionCompResultE.VersionsAreEqual)
                {
                    return result;
                }
            }
            return result;
        }       

        private VersionCompResultE CompareSubversions(string subversion1, string subversion2)
        {
            // Parts are compared numerically only when both are non-empty digit strings, so "07"
            // equals "7".
            if (subversion1 != "" && subversion2 != "" && IsWholeNumber(subversion1) && IsWholeNumber(subversion2))
            {
                if (int.Parse(subversion1) > int.Parse(subversion2))
                {
                    return VersionCompResultE.Version1IsGreater;
                }
                else if (int.Parse(subversion1) == int.Parse(subversion2))
                {
                    return VersionCompResultE.VersionsAreEqual;
                }
                return VersionCompResultE.Version2IsGreater;
            }

            // Non-numeric parts are only tested for exact equality; "a" against "b" yields
            // CannotCompare and ends the comparison.
            if (subversion1 == subversion2)
            {
                return VersionCompResultE.VersionsAreEqual;
            }

            return VersionCompResultE.CannotCompare;
        }

        private bool IsWholeNumber(string strNumber)
        {
            // Matches any character that is not a digit, so the string counts as a whole number
            // when no such character is found; an empty string would also pass, which is why
            // callers test for "" first.
            Regex objNotWholePattern = new Regex("[^0-9]");
            return !objNotWholePattern.IsMatch(strNumber);
        }

        private bool IsHexadecimal(string strToCheck)
        {
            Regex objAlphaNumericPattern = new Regex("[^a-fA-F0-9]");
            return !objAlphaNumericPattern.IsMatch(strToCheck);
        }

        #endregion


        #region Constructor

        /// <summary>
        /// Identity values are added as parameters of the component, while the four settings below
        /// are flagged with SaveProperty and placed in Properties instead.
        /// </summary>
        public VFBaseInstrument(string name)
            : base(name)
        {
            // add params
            Add(m_model);
            Add(m_company);
            Add(m_driverRevision);
            Add(m_instrumentRevision);
            Add(m_serialNumber);
            Add(m_description);

            m_dllName.SaveProperty = true;
            Properties.Add(m_dllName);

            m_offline.SaveProperty = true;
            Properties.Add(m_offline);

            m_address.SaveProperty = true;
            Properties.Add(m_address);

            m_timeOut.SaveProperty = true; 
            Properties.Add(m_timeOut);
        }
        #endregion
       
        #region Protected Data
        protected bool m_Connected = false;
        protected InstrumentType m_instrumentType;
        protected string m_Options = "";

        private VFString m_dllName = new VFString("Dll", "");

        /// <summary>
        /// Starts offline by default until the registry value is loaded.
        /// </summary>
        protected VFBoolean m_offline = new VFBoolean("Offline", true);

        protected VFString m_address = new VFString("Address", "Unknown");

        protected VFString m_description = new VFString("Description", "Unknown");

        /// <summary>
        /// Default timeout of 30 seconds, used until GetSettings or Connect sets another.
        /// </summary>
        protected VFTimeSpan m_timeOut = new VFTimeSpan("Timeout", TimeSpan.FromSeconds(30));

        protected VFString m_model = new VFString("Model", "Unknown");

        protected VFString m_company = new VFString("Company", "Unknown");

        protected VFString m_driverRevision = new VFString("Driver Revision", "Unknown");

        protected VFString m_instrumentRevision = new VFString("Instrument Revision", "Unknown");

        /// <summary>
        /// Filled by subclasses; each entry pairs a model substring with the revisions accepted for
        /// it, and the first entry also serves as the default rule.
        /// </summary>
        protected List<RevisionInfo> m_requiredRevisions = new List<RevisionInfo>();

        protected VFString m_serialNumber = new VFString("Serial Number", "Unknown");

        protected ArrayList m_subProductNumbers = new ArrayList();

        protected ArrayList m_subSerialNumbers = new ArrayList();              
       
        #endregion

    }
}
