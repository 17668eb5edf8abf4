using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Summary description for CalTable.
    /// </summary>
    /// <revision>$Rev: 52902 $</revision>
    public abstract class VFCalTable
    {
        /// <summary>
        /// reserved for future use
        /// </summary>
        /// <revision>$Rev: 52902 $</revision>
        private VFInteger m_Reserved = new VFInteger("Reserved", 0);

        /// <summary>
        /// point in time of cal table creation
        /// </summary>
        /// <revision>$Rev: 52902 $</revision>
        private DateTime m_TimeStamp = DateTime.Now;

        private VFString m_ExternalCalTableName;

        /// <summary>
        /// not used
        /// </summary>
        /// <revision>$Rev: 52902 $</revision>
        private VFLongInteger m_ExternalCalTableNumber = new VFLongInteger("External Cal Table Number", -1);

        /// <summary>
        /// not used
        /// </summary>
        /// <revision>$Rev: 52902 $</revision>
        private VFString m_InternalCalTableName = new VFString("Internal Cal Table Name", "");

        /// <summary>
        /// specifies type of table -> major influence on which serialization method is used
        /// </summary>
        /// <revision>$Rev: 52902 $</revision>
        private VFInteger m_CalTableType = new VFInteger("Cal Table Type", (int)CalTableType.NotDefined);

        /// <summary>
        /// additional parameters stored before the actual cal data, e.g. revision number, instruments used
        /// </summary>
        /// <revision>$Rev: 52902 $</revision>
        protected List<VFString> m_ParameterList = new List<VFString>();

        /// <summary>
        /// Instrument Manager
        /// </summary>
        /// <revision>$Rev: 52902 $</revision>
        private VFInstrumentManager m_InstrumentManager;


        private bool m_SkipParameterChecks;

        /// <summary>
        /// Erases all cal data parameters.
        /// </summary>
        /// <revision>$Rev: 52902 $</revision>
        public abstract void Clear();

        /// <summary>
        /// Export cal data to text file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <revision>$Rev: 52902 $</revision>
        public abstract bool ExportToTextFile(string fileName);

        /// <summary>
        /// Import cal data from text file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <revision>$Rev: 52902 $</revision>
        public abstract bool ImportFromTextFile(string fileName);

        /// <summary>
        /// Import cal data from string.
        /// </summary>
        /// <param name="str">The string.</param>
        /// <revision>$Rev: 52902 $</revision>
        public abstract bool FromString(string str);

        /// <summary>
        /// Check whether instance already contains cal table data.
        /// </summary>
        public abstract bool ContainsData();

        public abstract bool ContainsInitialData();


        /// <summary>
        /// Constructs cal table object.
        /// </summary>
        /// <param name="externalCalTableName">Name of the external cal table.</param>
        /// <revision>$Rev: 52902 $</revision>
        public VFCalTable(String externalCalTableName)
        {
            Setup(externalCalTableName);
        }

        /// <summary>
        /// Constructs cal table object.
        /// </summary>
        /// <param name="externalCalTableName">Name of the external cal table.</param>
        /// <param name="instrumentManager">The instrument manager.</param>
        /// <revision>$Rev: 52902 $</revision>
        public VFCalTable(String externalCalTableName, VFInstrumentManager instrumentManager)
        {
            m_InstrumentManager = instrumentManager;
            Setup(externalCalTableName);
        }

        /// <summary>
        /// sets up basic fields
        /// </summary>
        /// <param name="name">The name.</param>
        /// <revision>$Rev: 52902 $</revision>
        private void Setup(String name)
        {
            // Both names start out equal; the internal name is not used by the code shown.
            m_ExternalCalTableName = new VFString("External Cal Table Name", name);
            m_InternalCalTableName = new VFString("Internal Cal Table Name", name);
            // Check for invalid file name characters.
            if (name.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
            {
                throw new ArgumentException("There are invalid characters in the cal table name '" + name + "'. " +
                    "Only characters that are valid in a file name are allowed.");
            }
        }

        /// <summary>
        /// reserved for future use
        /// </summary>
        /// <revision>$Rev: 52902 $</revision>
        public int Reserved
        {
            get { return ((VFParameter<int>)m_Reserved).Value; }
            set { ((VFParameter<int>)m_Reserved).Value = value; }
        }

        /// <summary>
        /// point in time of cal table creation
        /// </summary>
        /// <revision>$Rev: 52902 $</revision>
        public DateTime TimeStamp
        {
            get { return m_TimeStamp; }
            set { m_TimeStamp = value; }
        }

        /// <summary>
        /// Name specifying the cal table content
        /// </summary>
        /// <revision>$Rev: 52902 $</revision>
        public String Name
        {
            // Name is only an alias of ExternalCalTableName; both change the same value.
            get { return ExternalCalTableName; }
            set { ExternalCalTableName = value; }
        }
        /// <summary>
        /// Name specifying the cal table content
        /// </summary>
        /// <revision>$Rev: 52902 $</revision>
        public String ExternalCalTableName
        {
            get { return ((VFParameter<string>)m_ExternalCalTableName).Value; }
            set { ((VFParameter<string>)m_ExternalCalTableName).Value = value; }
        }

        /// <summary>
        /// not used
        /// </summary>
        /// <revision>$Rev: 52902 $</revision>
        protected long ExternalCalTableNumber
        {
            get { return ((VFParameter<Int64>)m_ExternalCalTableNumber).Value; }
            set { ((VFParameter<Int64>)m_ExternalCalTableNumber).Value = value; }
        }

        /// <summary>
        /// not used
        /// </summary>
        /// <revision>$Rev: 52902 $</revision>
        public String InternalCalTableName
        {
            get { return ((VFParameter<string>)m_InternalCalTableName).Value; }
            set { ((VFParameter<string>)m_InternalCalTableName).Value = value; }
        }

        /// <summary>
        /// specifies type of table -> major influence on which serialization method is used
        /// </summary>
        /// <revision>$Rev: 52902 $</revision>
        public CalTableType TableType
        {
            get { return (CalTableType)((VFParameter<int>)m_CalTableType).Value; }
            set { ((VFParameter<int>)m_CalTableType).Value = (int)value; }
        }

        /// <summary>
        /// specifies type of table in general - number of dimensions
        /// </summary>
        /// <revision>$Rev: 52902 $</revision>
        public CalTableBasicType TableBasicType
        {
            get { return GetCalTableBasicType(TableType); }
        }

        /// <summary>
        /// Instrument Manager
        /// </summary>
        /// <revision>$Rev: 52902 $</revision>
        public VFInstrumentManager InstrumentManager
        {
            set { m_InstrumentManager = value; }
            get { return m_InstrumentManager; }
        }

        /// <summary>
        /// Extracts cal table type from text file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="calTableType">Type of the cal table.</param>
        /// <param name="calTableBasicType">Type of the cal table basic (0/1/2D data).</param>
        /// <param name="externalCalTableName">Name of the external cal table.</param>
        /// <revision>$Rev: 52902 $</revision>
        public static Boolean GetTypeFromTextFile(String fileName, out CalTableType calTableType, out CalTableBasicType calTableBasicType, out String externalCalTableName)
        {
            // The out values are set first so callers get defined defaults even when reading
            // fails.
            calTableType = CalTableType.NotDefined;
            calTableBasicType = CalTableBasicType.NotDefined;
            externalCalTableName = "Unknown";


            // Extract type from file
            try
            {
                StreamReader reader = new StreamReader(fileName);

                // The text file layout is fixed: line 3 holds the external name and line 10 starts
                // with the type.
                reader.ReadLine();
                reader.ReadLine();

                // Extract additional information
                String currline = reader.ReadLine();
                externalCalTableName = currline;

                reader.ReadLine();
                reader.ReadLine();
                reader.ReadLine();
                reader.ReadLine();
                reader.ReadLine();
                reader.ReadLine();

                currline = reader.ReadLine();
                // The first two characters are read as a decimal number, e.g. "07..." gives type
                // 7; a shorter line or a non-number throws and is reported as false.
                calTableType = (CalTableType)Convert.ToInt32(currline.Substring(0, 2));//CAL_TABLE_TYPE

                reader.Close();

                calTableBasicType = GetCalTableBasicType(calTableType);
            }
            catch (Exception e)
            {
                VFLog2.Instance.Log(e);
                VFLog2.Instance.Log(VFLogSeverityTypeE.Info, "Could not get cal table info from text file \"{0}\"", fileName);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Extracts table type from string.
        /// </summary>
        /// <param name="calTable">The cal table.</param>
        /// <param name="calTableType">Type of the cal table.</param>
        /// <param name="calTableBasicType">Type of the cal table basic (0/1/2D).</param>
        /// <revision>$Rev: 52902 $</revision>
        public static Boolean GetTypeFromCalTableString(String calTable, out CalTableType calTableType, out CalTableBasicType calTableBasicType)
        {
            calTableType = CalTableType.NotDefined;
            calTableBasicType = CalTableBasicType.NotDefined;

            // Extract type from string
            try
            {
                // In the string form the type is the second entry and is in hex, unlike the
                // decimal text file.
                String[] entries = GetEntries(calTable);

                calTableType = (CalTableType)CalTableHexToInt(entries[1]);
                calTableBasicType = GetCalTableBasicType(calTableType);
            }
            catch (Exception e)
            {
                VFLog2.Instance.Log(e);
                VFLog2.Instance.Log(VFLogSeverityTypeE.Info, "Could not get cal table info from string \"{0}\"", calTable);
                return false;
            }

            return true;
        }


        /// <summary>
        /// Checks whether the passed cal table is more or less equal to the cal
        /// table specified by the provided parameters.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <revision>$Rev: 52902 $</revision>
        public bool DoParametersMatch(IList<VFString> parameters)
        {
            // An empty parameter list always matches.
            foreach (VFString currItem in parameters)
            {
                if (!ContainsMatchingParameter(currItem))
                    return false;
            }

            return true;
        }

        public bool ContainsMatchingParameter(VFString param)
        {
            VFString p = GetParameter(param.Name);

            // A parameter missing from the table counts as a match, so tables written without that
            // parameter still load.
            if (p == null)
            {
                VFLog2.Instance.Log(VFLogSeverityTypeE.Internal, Name + " data, parameter '" + param.Name + "' was not found.");
                return true;
            }

            // GetParameter returns a copy, so this rewrite only affects the comparison, not the
            // stored parameter.
            p.Value = p.Value.Replace("JBERT, N49", "Agilent N4903B J-BERT, N49");

            if (p.Value == param.Value)
                return true;
            // Stored values may carry a leading apostrophe, as SaveCalTable writes for "Offline".
            if (p.Value == ("'" + param.Value))
                return true;
            else
            {
                VFLog2.Instance.Log(VFLogSeverityTypeE.Warning, Name + " data is inconsistent. '" + p.Name + "' used for cal: " + p.Value + "; Current '" + param.Name + "': " + param.Value);
                return false;
            }
        }

        public static String InstrumentToParameter(IVFInstrument instrument)
        {
            // This "Name, Model, SN: serial" format is what CheckInstruments splits apart again.
            return instrument.Name + ", " + instrument.Model + ", SN: " + instrument.SerialNumber;
        }

        /// <summary>
        /// Checks whether the cal table was generated with out-dated instrument.
        /// </summary>
        /// <revision>$Rev: 52902 $</revision>
        public Boolean IsOffline()
        {
            // Only the first "Offline" parameter decides; a table without one counts as online.
            foreach (VFString s in m_ParameterList)
            {
                if (s.Name == "Offline")
                {
                    if (s.Value.Contains("True"))
                    {
                        return true; // cal data is not trustworthy
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Check if instruments that were used to create this cal table match the currently used ones.
        /// </summary>
        /// <param name="instrumentManager">The instrument manager.</param>
        /// <param name="verbose">if set to <c>true</c> [verbose].</param>
        /// <revision>$Rev: 52902 $</revision>
        public bool CheckInstruments(VFInstrumentManager instrumentManager, Boolean verbose = true)
        {
            foreach (VFString s in m_ParameterList)
            {
                // Only values with exactly three ", "-separated parts whose last part starts with
                // "SN: " are treated as instrument records; a name or model containing ", " is
                // skipped.
                string[] parameterEntries = s.Value.Split(new string[] { ", " }, StringSplitOptions.None);

                if (parameterEntries.Length != 3)
                {
                    continue;
                }

                string name = parameterEntries[0];
                string model = parameterEntries[1];
                string serialNumber = parameterEntries[2];

                if (!serialNumber.StartsWith("SN: "))
                {
                    continue;
                }

                // remove "SN: "
                serialNumber = serialNumber.Replace("SN: ", "");

                // first check if the given name matches any used in the cal table
                List<IVFInstrument> foundInstruments = instrumentManager.InstrumentList.FindAll(instr =>
                    name == instr.Name
                );

                // An instrument name unknown to the manager is not checked at all.
                if (foundInstruments.Count == 0)
                {
                    // current instrument with this name not found, maybe there never was one?? should we allow that?
                    continue;
                }

                // instrument may also be in use instead of just being close to be being in use
                foundInstruments = instrumentManager.InstrumentInUseList.FindAll(instr =>
                    name == instr.Name
                );

                // A known but unused instrument makes the table invalid.
                if (foundInstruments.Count == 0)
                {
                    // instrument name found in the instrument list, but it's not in use right now!
                    // somone should connect that instrument before using the plugin...
                    VFLog2.Instance.Log(verbose ? VFLogSeverityTypeE.Warning : VFLogSeverityTypeE.Internal, Name + " data is inconsistent. Instrument used for cal: " + s.Value + "; Current instrument: not found");
                    return false;
                }

                // now check against model
                var idx = foundInstruments.FindIndex(instr =>
                    (model == instr.Model && serialNumber == instr.SerialNumber) || instr.Offline == true
                );

                if (idx == -1)
                {
                    // current instrument with this name not found, but one or more with other name found... sounds weird!
                    // someone shoud connect that instrument before using the plugin...
                    VFLog2.Instance.Log(verbose ? VFLogSeverityTypeE.Warning : VFLogSeverityTypeE.Internal, Name + " data is inconsistent. Instrument used for cal: " + s.Value + "; Current instrument: " + InstrumentToParameter(foundInstruments[0]));
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// Check whether monotony is given in cal data tables containing offset/gain data.
        /// Used for checking validity of cal table.
        /// </summary>
        public virtual Boolean CheckMonotony()
        {
            return true;
        }
        public virtual Boolean CheckInitialMonotony()
        {
            return true;
        }



        /// <summary>
        /// Retrieves candidate string values that should be matched against parameters from the cal table to check
        /// for its validity. Usually just the plugin parameters or instrument names.
        /// </summary>
        /// <param name="parameters">Candidates to compare against.</param>
        /// <param name="allowEmpty">Allow calibration tables to contain no data at all</param>
        /// <param name="verbose">Log</param>
        public virtual bool IsValid(IList<VFString> parameters, bool allowEmpty = false, bool verbose = true)
        {
            // The order matters: an empty table returns allowEmpty before any other check, and
            // monotony is checked even when parameter checks are skipped.
            if ( !ContainsInitialData() )
                return allowEmpty;

            if (!CheckInitialMonotony())
                return false;

            if (SkipParameterChecks)
                return true;

            if (!DoParametersMatch(parameters))
                return false;

            // Without an instrument manager the instrument check is left out.
            if (m_InstrumentManager != null)
            {
                if (!CheckInstruments(m_InstrumentManager, verbose))
                    return false;
            }

            return true;
        }
        public bool IsValid(bool allowEmpty = false, bool verbose = true)
        {
            // With no candidates only monotony and, if a manager is set, the instruments are
            // checked.
            return IsValid(new List<VFString>(0), allowEmpty, verbose);
        }



        /// <summary>
        /// Adds a cal table parameter. This should be used for any parameter that is checked for match/mismatch when
        /// loading a cal file.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        /// <revision>$Rev: 52902 $</revision>
        public void AddParameter(string name, string value)
        {
            // Adding an existing name overwrites its value, so parameter names stay unique.
            for (int i = 0; i < m_ParameterList.Count; i++)
            {
                if (m_ParameterList[i].Name == name)
                {
                    m_ParameterList[i].Value = value;
                    return;
                }
            }

            m_ParameterList.Add(new VFString(name, value));
        }
        public void AddParameter(VFString parameter)
        {
            for (int i = 0; i < m_ParameterList.Count; i++)
            {
                if (m_ParameterList[i].Name == parameter.Name)
                {
                    m_ParameterList[i].Value = parameter.Value;
                    return;
                }
            }

            // Stores a copy so later changes to the caller's object do not reach the table.
            m_ParameterList.Add(new VFString(parameter));
        }
        public void ClearParameters()
        {
            m_ParameterList.Clear();
        }
        public void GetParameters(out List<VFString> parameters)
        {
            // Returns copies; editing them does not change the table.
            parameters = new List<VFString>(m_ParameterList.Count);
            foreach (VFString vfString in m_ParameterList)
            {
                parameters.Add(new VFString(vfString.Name, vfString.Value));
            }
        }
        public VFString GetParameter(string name)
        {
            foreach (VFString s in m_ParameterList)
            {
                if (name == s.Name)
                {
                    // A copy is returned; use SetParameter to change the stored value.
                    return new VFString(s);
                }
            }

            return null;
        }
        /// <summary>
        /// Does nothing when the name does not exist, unlike AddParameter.
        /// </summary>
        public void SetParameter(string name, string value)
        {
            foreach (VFString s in m_ParameterList)
            {
                if (name == s.Name)
                {
                    s.Value = value;
                    return;
                }
            }
        }

        /// <summary>
        /// Extract substrings between , occurances.
        /// </summary>
        /// <param name="calTable">The cal table.</param>
        /// <revision>$Rev: 52902 $</revision>
        protected static String[] GetEntries(String calTable)
        {
            String[] entries = null;

            // Remove '[' and ']'
            String str = calTable.Substring(1, calTable.Length - 2);

            // An empty body such as "[]" returns null rather than an empty array.
            if (str.Length > 0)
            {
                ArrayList commalist = new ArrayList();
                // The -1 and the final length act as virtual commas around the body; for "a,bc,d"
                // the list is -1, 1, 4, 6 and the entries are "a", "bc" and "d".
                commalist.Add(-1);
                int pos = str.IndexOf(',');
                while (pos > 0)
                {
                    commalist.Add(pos);
                    pos = str.IndexOf(',', (int)commalist[commalist.Count - 1] + 1);
                }
                commalist.Add(str.Length);

                entries = new String[commalist.Count - 1];
                pos = 0;
                while (commalist.Count > 1)
                {
                    // Each entry is the text between two neighbouring commas; entries are not
                    // trimmed.
                    entries[pos] = str.Substring((int)commalist[0] + 1, (int)commalist[1] - (int)commalist[0] - 1);
                    pos++;
                    commalist.RemoveAt(0);
                }
            }

            return entries;
        }

        /// <summary>
        /// Converts string value from IVI 'ViInt32' type.
        /// </summary>
        /// <param name="str">The string.</param>
        /// <revision>$Rev: 52902 $</revision>
        protected static int CalTableHexToInt(String str)
        {
            // Keeps the characters from index 2 up to but not including the last one and parses
            // them as hex; shorter input throws.
            String temp = str.Substring(2, str.Length - 3);
            return int.Parse(temp, System.Globalization.NumberStyles.HexNumber);;
        }
        /// <summary>
        /// Converts hex string value to an unsigned integer.
        /// </summary>
        /// <param name="str">string</param>
        protected UInt32 CalTableHexToUnsignedInt(String str)
        {
            String temp = str.Substring(2, str.Length - 3);
            return UInt32.Parse(temp, System.Globalization.NumberStyles.HexNumber); 
        }
        protected Double CalTableFloatToDouble(String str)
        {
            // Drops the last character before parsing, with a dot as decimal separator.
            String temp = str.Substring(0, str.Length - 1);
            return Convert.ToDouble(temp, System.Globalization.CultureInfo.InvariantCulture);
        }
        protected String CalTableStringToString(String str)
        {
            // Drops the first and last character of the entry.
            return str.Substring(1, str.Length - 2);
        }

        /// <summary>
        /// Gets the type of the cal table basic by analyzing the cal table type.
        /// </summary>
        /// <param name="calTableType">Type of the cal table.</param>
        /// <revision>$Rev: 52902 $</revision>
        protected static CalTableBasicType GetCalTableBasicType(CalTableType calTableType)
        {
            // Types not listed here, including NotDefined, map to NotDefined.
            switch (calTableType)
            {
                case CalTableType.INT_VALUES:
                case CalTableType.FLOAT_VALUES:
                    return CalTableBasicType.CalTable0dim;

                case CalTableType.DAC_CAL1:
                case CalTableType.FLOAT_CAL1:
                case CalTableType.DAC_CAL1_UINT16:
                case CalTableType.DAC_CAL1_UINT32:
                    return CalTableBasicType.CalTable1dim;

                case CalTableType.DAC_CAL2:
                case CalTableType.FLOAT_CAL2:
                case CalTableType.DAC_CAL2_NEW:
                case CalTableType.DAC_CAL2_UINT16:
                case CalTableType.DAC_CAL2_UINT32:
                    return CalTableBasicType.CalTable2dim;

                default:
                    return CalTableBasicType.NotDefined;
            }
        }

        /// <summary>
        /// Skip checks between the parameters that are checked against candidate values and the calibration
        /// data being used.
        /// This may be useful as an opportunistic acceleration in situations, where the parameter has already
        /// been checked against during a prior load.
        /// </summary>
        public bool SkipParameterChecks
        {
            get { return m_SkipParameterChecks; }
            set { m_SkipParameterChecks = value; }
        }


        public virtual void CopyToInitialCalTable() { }
    }
}
