using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Data.SqlTypes;
using System.Globalization;

using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Instruments;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Class representing a 2-dim cal table, i.e. the relation between x and y depends on z.
    /// </summary>
    public class VFCalTable2dim : VFCalTable
    {
        #region data members

        #region private data members
        /// <summary>
        /// 32 bit value defining the maximum size of x that can be stored in the cal table.
        /// </summary>
        private VFInteger m_maxSizeX = new VFInteger("Max Size X", 0);
        /// <summary>
        /// 32 bit value defining the maximum size of y that can be stored in the cal table.
        /// </summary>
        private VFInteger m_maxSizeY = new VFInteger("Max Size Y", 0);
        /// <summary>
        /// 32 bit value defining the temperature coefficient parameter.
        /// </summary>
        private VFInteger m_tempCoeffPar = new VFInteger("Temperature Coefficient Parameter", 0);
        /// <summary>
        /// 32 bit value defining the maximum value of z, in case of a DAC cal table.
        /// </summary>
        private VFInteger m_maxDAC = new VFInteger("Max DAC", 0);
        /// <summary>
        /// Application temperature at evaluation of real values, in degree.
        /// </summary>
        private VFNumber m_temperature = new VFNumber("Temperature", 0.0);
        /// <summary>
        /// Relative temperature coefficient in %/degree.
        /// </summary>
        private VFNumber m_tempCoeffRel = new VFNumber("Relative Temperature Coefficient", 0.0);
        /// <summary>
        /// Absolute temperature coefficient in phys/degree.
        /// </summary>
        private VFNumber m_tempCoeffAbs = new VFNumber("Absolute Temperature Coefficient", 0.0);
        /// <summary>
        /// Monotony of x.
        /// </summary>
        private MonotonyType m_monotonyX = MonotonyType.Increasing;
        /// <summary>
        /// Monotony of y.
        /// </summary>
        private MonotonyType m_monotonyY = MonotonyType.Increasing;
        /// <summary>
        /// Monotony of z along x axis.
        /// </summary>
        private MonotonyType m_monotonyZAlongXAxis;
        /// <summary>
        /// Monotony of z along y axis.
        /// </summary>
        private MonotonyType m_monotonyZAlongYAxis;
        #endregion

        #region protected data members
        protected VFNumberArray1D m_x = new VFNumberArray1D("X");
        protected VFNumberArray1D m_y = new VFNumberArray1D("Y");
        protected VFNumberArray2D m_z = new VFNumberArray2D("Z");
        protected VFNumberArray1D m_xInitial = new VFNumberArray1D("Initial X");
        protected VFNumberArray1D m_yInitial = new VFNumberArray1D("Initial Y");
        protected VFNumberArray2D m_zInitial = new VFNumberArray2D("Initial Z");
        #endregion

        #endregion

        #region constructor / destructor

        #region constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="externalCalTableName">External cal table name, used to operate the cal table.</param>
        public VFCalTable2dim(string externalCalTableName)
            : base(externalCalTableName)
        {
            SetupTableType();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="externalCalTableName">External cal table name, used to operate the cal table.</param>
        /// <param name="instrumentManager">Instrument manager.</param>
        public VFCalTable2dim(string externalCalTableName, VFInstrumentManager instrumentManager)
            : base(externalCalTableName, instrumentManager)
        {
            SetupTableType();
        }
        #endregion

        #region methods

        /// <summary>
        /// Sets up the cal table type.
        /// </summary>
        private void SetupTableType()
        {
            TableType = CalTableType.FLOAT_CAL2;
        }
        /// <summary>
        /// Converts the cal table containing string into the cal table object.
        /// </summary>
        /// <param name="str">Cal table string.</param>
        /// <returns>True if conversion was successful.</returns>
        public override bool FromString(string str)
        {
            try
            {
                // Current, initial and parameter data are all dropped first, so a failed parse
                // leaves the table partly filled, not in its previous state.
                Clear();
                ClearInitial();
                ClearParameters();

                string[] entries = GetEntries(str);
                // First entry is the internal cal table name
                InternalCalTableName = CalTableStringToString(entries[0]);
                // Both names come from the same first entry; the external name is overwritten by
                // the internal one.
                ExternalCalTableName = CalTableStringToString(entries[0]);
                // Second entry is the cal table type
                TableType = (CalTableType)VFCalTable.CalTableHexToInt(entries[1]);
                CalTableBasicType basicType = VFCalTable.GetCalTableBasicType(TableType);
                // Only 2-dim table types are read here; other basic types are rejected before any
                // sizes or values are parsed.
                if (basicType != CalTableBasicType.CalTable2dim)
                {
                    VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Cal table type \"{0}\" not supported", TableType.ToString());
                    return false;
                }
                // Third entry is reserved
                Reserved = VFCalTable.CalTableHexToInt(entries[2]);
                // Fourth entry is the maximum size of x
                MaxSizeX = VFCalTable.CalTableHexToInt(entries[3]);
                // Fifth entry is the maximum size of y
                MaxSizeY = VFCalTable.CalTableHexToInt(entries[4]);
                // Sixth entry is the offset where to start reading x
                int offsetXFromBegin = VFCalTable.CalTableHexToInt(entries[5]);
                // Seventh entry is the offset where to start reading y
                int offsetYFromBegin = VFCalTable.CalTableHexToInt(entries[6]);
                // Eighth entry is the temperature coefficient parameter
                TempCoeffPar = VFCalTable.CalTableHexToInt(entries[7]);
                // Ninth entry is the maximum DAC value (just defined for a dac cal table)
                MaxDAC = VFCalTable.CalTableHexToInt(entries[8]);
                // Tenth entry is the temperature at evaluation of real values
                Temperature = CalTableFloatToDouble(entries[9]);
                // Eleventh entry is the relative temperature coefficient in %/degree
                TempCoeffRel = CalTableFloatToDouble(entries[10]);
                // Twelfth entry is the absolute temperature coefficient in phys/degree
                TempCoeffAbs = CalTableFloatToDouble(entries[11]);

                // The string holds 12 header fields, then CountX x values, CountY y values and
                // CountX*CountY z values; anything after that index is a parameter. Example: 3 x
                // values and 4 y values give 12+3+4+12 = 31, so parameters start at entry 31.
                int offsetEnd = 12 + offsetXFromBegin + offsetYFromBegin + offsetXFromBegin * offsetYFromBegin;
                // Next field is the x values list
                double value;
                for (int i = 0; i < offsetXFromBegin; i++)
                {
                    value = CalTableFloatToDouble(entries[12 + i]);
                    m_x.Add(value);
                    m_xInitial.Add(value);
                }
                // Next field is the y values list
                for (int i = 0; i < offsetYFromBegin; i++)
                {
                    value = CalTableFloatToDouble(entries[12 + offsetXFromBegin + i]);
                    m_y.Add(value);
                    m_yInitial.Add(value);
                }
                // Rest is the list of z values
                ArrayList row = new ArrayList();
                // z values are stored row by row: all y entries for x index 0, then all for x
                // index 1, and so on. ToString writes them in the same order, so both loops must
                // keep the x-outer, y-inner nesting.
                int index = 12 + offsetXFromBegin + offsetYFromBegin;
                for (int i = 0; i < offsetXFromBegin; i++)
                {
                    row.Clear();
                    // Marker value only; each case of the switch below either overwrites it or
                    // returns false.
                    value = -99.0;
                    for (int j = 0; j < offsetYFromBegin; j++)
                    {
                        switch (TableType)
                        {
                            case CalTableType.DAC_CAL2:
                            case CalTableType.DAC_CAL2_NEW:
                                value = VFCalTable.CalTableHexToInt(entries[index]);
                                break;
                            case CalTableType.DAC_CAL2_UINT16:
                            case CalTableType.DAC_CAL2_UINT32:
                                value = CalTableHexToUnsignedInt(entries[index]);
                                break;
                            case CalTableType.FLOAT_CAL2:
                                value = CalTableFloatToDouble(entries[index]);
                                break;
                            default:
                                VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Cal table type \"{0}\" not yet implemented", TableType.ToString());
                                return false;
                        }
                        row.Add(value);
                        index++;
                    }
                    // The same row list is handed to both the current and the initial table and is
                    // then cleared for the next x index, so AddRow must take its values before the
                    // next Clear.
                    m_z.AddRow(row);
                    m_zInitial.AddRow(row);
                }
                // The remaining fields are parameter
                for (int i = offsetEnd; i < entries.Length; i++)
                {
                    // Each parameter is "name:value" split on every colon, so a value that itself
                    // contains a colon is cut at the first one after the name.
                    string[] param = entries[i].Split(':');
                    string name = param[0];
                    string val = param[1];
                    m_ParameterList.Add(new VFString(name, val));
                }
                // The plausibility of the monotony is checked:
                if (!CheckMonotony())
                {
                    // Monotony is checked only after the current and the initial copies are both
                    // filled, so a false return still leaves the parsed data in place.
                    return false;
                }
            }
            catch (Exception ex)
            {
                VFLog2.Instance.Log(ex);
                VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Could not initialize cal table from string \"{0}\"", str);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Converts the cal table object into a cal table containing string.
        /// </summary>
        /// <returns>Cal table containing string.</returns>
        public override string ToString()
        {
            // An empty table is only warned about; the header is still written with zero counts.
            if (CountX < 1 || CountY < 1)
            {
                VFLog2.Instance.Log(VFLogSeverityTypeE.Warning, "Cal table does not contain any elements");
            }
            if (!CheckMonotony())
            {
                return null;
            }
            StringBuilder strB = new StringBuilder();
            // Hex fields use the "#H...u" form and floats the "...f" form, matching what
            // FromString parses; the sixth and seventh fields are the used counts CountX and
            // CountY, not the maximum sizes.
            strB.AppendFormat(CultureInfo.InvariantCulture, "(\"{0}\",#H{1:x}u,#H{2:x}u,#H{3:x}u,#H{4:x}u,#H{5:x}u,#H{6:x}u,#H{7:x}u,#H{8:x}u,{9}f,{10}f,{11}f",
                InternalCalTableName, (int)TableType, Reserved, MaxSizeX, MaxSizeY, CountX, CountY,
                TempCoeffPar, MaxDAC, (float)Temperature, (float)TempCoeffRel, (float)TempCoeffAbs);
            for (int i = 0; i < CountX; i++)
            {
                // Values are narrowed to float, so a round trip through the string form can lose
                // precision against the stored doubles.
                strB.AppendFormat(CultureInfo.InvariantCulture, ",{0}f", (float)m_x[i]);
            }
            for (int j = 0; j < CountY; j++)
            {
                strB.AppendFormat(CultureInfo.InvariantCulture, ",{0}f", (float)m_y[j]);
            }
            for (int i = 0; i < CountX; i++)
            {
                for (int j = 0; j < CountY; j++)
                {
                    double val = m_z.Get(i, j);
                    // Any z value outside the range of the table type aborts the whole conversion
                    // and returns null.
                    if (!CheckRange(val))
                    {
                        return null;
                    }
                    switch (TableType)
                    {
                        case CalTableType.DAC_CAL2:
                        case CalTableType.DAC_CAL2_NEW:
                            // DAC types write z as hex integers; the value is converted from
                            // double here and the fractional part does not survive.
                            strB.AppendFormat(",#H{0:x}u", VFMath.DoubleToInt(val));
                            break;
                        case CalTableType.DAC_CAL2_UINT16:
                        case CalTableType.DAC_CAL2_UINT32:
                            strB.AppendFormat(",#H{0:x}u", VFMath.DoubleToUnsignedInt(val));
                            break;
                        case CalTableType.FLOAT_CAL2:
                            strB.AppendFormat(CultureInfo.InvariantCulture, ",{0}f", (float)val);
                            break;
                        default:
                            VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Cal table type \"{0}\" not yet implemented", TableType.ToString());
                            return null;
                    }
                }
            }
            foreach (VFString param in m_ParameterList)
            {
                // Parameters are written as "name:value" without a space, the form FromString
                // splits on the first colon.
                strB.Append("," + param.Name + ":" + param.Value);
            }
            strB.Append(")");
            return strB.ToString();
        }
        /// <summary>
        /// Exports the cal table to a text file.
        /// </summary>
        /// <param name="fileName">Name of the text file, including the path.</param>
        /// <returns>True if export was successful.</returns>
        public override bool ExportToTextFile(string fileName)
        {
            try
            {
                // The writer is closed only on the success path; an early return or exception
                // leaves the file open.
                StreamWriter streamWriter = new StreamWriter(fileName);
                DateTime dateTime = DateTime.Now;
                // The time stamp is written with the current culture, while ImportFromTextFile
                // parses it with the invariant culture and falls back to the file time when that
                // fails.
                streamWriter.WriteLine(dateTime.ToString());
                TimeStamp = dateTime;
                streamWriter.WriteLine("External cal table name:");
                streamWriter.WriteLine(ExternalCalTableName);
                streamWriter.WriteLine("External cal table number:");
                streamWriter.WriteLine(ExternalCalTableNumber.ToString());
                streamWriter.WriteLine("Internal cal table name:");
                streamWriter.WriteLine(InternalCalTableName);
                streamWriter.WriteLine("");
                streamWriter.WriteLine("ID:");
                streamWriter.WriteLine(String.Format("{0} (\"{1}\")", (int)TableType, TableType.ToString()));
                streamWriter.WriteLine("Reserved value:");
                streamWriter.WriteLine(Reserved.ToString());
                streamWriter.WriteLine("Max size x:");
                streamWriter.WriteLine(MaxSizeX.ToString());
                streamWriter.WriteLine("Max size y:");
                streamWriter.WriteLine(MaxSizeY.ToString());
                streamWriter.WriteLine("Used size x:");
                streamWriter.WriteLine(CountX.ToString());
                streamWriter.WriteLine("Used size y:");
                streamWriter.WriteLine(CountY.ToString());
                streamWriter.WriteLine("Temperature coefficient parameter:");
                streamWriter.WriteLine(TempCoeffPar.ToString());
                // The label above MaxDAC depends on the type; for DAC_CAL2_UINT32 the stored value
                // is the bit count, as CheckRange uses it as a shift.
                switch (TableType)
                {
                    case CalTableType.DAC_CAL2:
                    case CalTableType.DAC_CAL2_NEW:
                    case CalTableType.DAC_CAL2_UINT16:
                        streamWriter.WriteLine("Max DAC value:");
                        break;
                    case CalTableType.DAC_CAL2_UINT32:
                        streamWriter.WriteLine("Log2(max DAC value + 1):");
                        break;
                    case CalTableType.FLOAT_CAL2:
                        streamWriter.WriteLine("Reserved:");
                        break;
                }
                // The value line is written for every type, so the file keeps the same line layout
                // that ImportFromTextFile reads by position.
                streamWriter.WriteLine(MaxDAC.ToString());
                streamWriter.WriteLine("Temperature at calibration:");
                streamWriter.WriteLine(Temperature.ToString());
                streamWriter.WriteLine("Relative temperature coefficient:");
                streamWriter.WriteLine(TempCoeffRel.ToString());
                streamWriter.WriteLine("Absolute temperature coefficient:");
                streamWriter.WriteLine(TempCoeffAbs.ToString());
                streamWriter.WriteLine("");
                streamWriter.WriteLine("Values:");
                StringBuilder strB = new StringBuilder();
                // The header line starts with ", " and has no x cell, so the y values sit above
                // the z columns of the rows below.
                for (int j = 0; j < CountY; j++)
                {
                    strB.AppendFormat(", {0}", m_y[j]);
                }
                streamWriter.WriteLine(strB.ToString());
                for (int i = 0; i < CountX; i++)
                {
                    // The builder is reused per row; each row begins with its x value followed by
                    // the z values for all y entries.
                    strB.Remove(0, strB.Length);
                    strB.AppendFormat("{0}", m_x[i]);
                    for (int j = 0; j < CountY; j++)
                    {
                        double val = m_z.Get(i, j);
                        if (!CheckRange(val))
                        {
                            return false;
                        }
                        switch (TableType)
                        {
                            case CalTableType.DAC_CAL2:
                            case CalTableType.DAC_CAL2_NEW:
                                strB.AppendFormat(", {0}", VFMath.DoubleToInt(val));
                                break;
                            case CalTableType.DAC_CAL2_UINT16:
                            case CalTableType.DAC_CAL2_UINT32:
                                strB.AppendFormat(", {0}", VFMath.DoubleToUnsignedInt(val));
                                break;
                            case CalTableType.FLOAT_CAL2:
                                strB.AppendFormat(", {0}", val);
                                break;
                            default:
                                VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Cal table type \"{0}\" not yet implemented", TableType.ToString());
                                return false;
                        }
                    }
                    streamWriter.WriteLine(strB.ToString());
                }
                streamWriter.WriteLine("");
                streamWriter.WriteLine("Parameters:");
                foreach (VFString param in m_ParameterList)
                {
                    streamWriter.WriteLine(param.Name + ": " + param.Value);
                }
                streamWriter.Close();
                // Runs only after the writer is closed, so the file exists with full content when
                // its rights are changed.
                VFDirectories.ChangeFileRightsToEveryone(fileName);
            }
            catch (Exception ex)
            {
                VFLog2.Instance.Log(ex);
                VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Could not export cal table to text file \"{0}\"", fileName);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Imports the cal table from a text file.
        /// </summary>
        /// <param name="fileName">Name of the text file, including the path.</param>
        /// <returns>True if import was successful.</returns>
        public override bool ImportFromTextFile(string fileName)
        {
            // The file is read strictly by position: each label line is skipped and the next line
            // holds the value, so the layout must match ExportToTextFile line for line.
            Clear();
            ClearInitial();
            ClearParameters();
            // The file will be opened read only
            StreamReader streamReader = new StreamReader(fileName);
            string str;
            // Time stamp
            string timeStamp = streamReader.ReadLine();
            try
            {
                // Export writes the stamp in the current culture; if that cannot be parsed
                // invariantly, the file's last write time is used instead.
                TimeStamp = DateTime.Parse(timeStamp, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                TimeStamp = new FileInfo(fileName).LastWriteTime;
            }
            // External cal table name
            streamReader.ReadLine(); // ignored
            str = streamReader.ReadLine();
            Name = str;
            // External cal table number
            streamReader.ReadLine(); // ignored
            str = streamReader.ReadLine();
            ExternalCalTableNumber = Convert.ToInt64(str);
            // Internal cal table name
            streamReader.ReadLine(); // ignored
            str = streamReader.ReadLine();
            InternalCalTableName = str;
            // Emty line
            streamReader.ReadLine(); // ignored
            // ID
            streamReader.ReadLine(); // ignored
            str = streamReader.ReadLine();
            // Only the first two characters of the ID line are parsed, so the type number must
            // have exactly two digits, followed by its name in quotes.
            TableType = (CalTableType)Convert.ToInt32(str.Substring(0, 2));
            CalTableBasicType basicType = VFCalTable.GetCalTableBasicType(TableType);
            if (basicType != CalTableBasicType.CalTable2dim)
            {
                VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Cal table type \"{0}\" not supported", TableType.ToString());
                return false;
            }
            // Reserved value
            streamReader.ReadLine(); // ignored
            str = streamReader.ReadLine();
            Reserved = Convert.ToInt32(str);
            // Max size x
            streamReader.ReadLine(); // ignored
            str = streamReader.ReadLine();
            MaxSizeX = Convert.ToInt32(str);
            // Max size y
            streamReader.ReadLine(); // ignored
            str = streamReader.ReadLine();
            MaxSizeY = Convert.ToInt32(str);
            // Used size x
            streamReader.ReadLine(); // ignored
            str = streamReader.ReadLine();
            int offsetXFromBegin = Convert.ToInt32(str);
            // Used size y
            streamReader.ReadLine(); // ignored
            str = streamReader.ReadLine();
            int offsetYFromBegin = Convert.ToInt32(str);
            // Temperature coefficient parameter
            streamReader.ReadLine(); // ignored
            str = streamReader.ReadLine();
            TempCoeffPar = Convert.ToInt32(str);
            // Max DAC
            streamReader.ReadLine(); // ignored
            str = streamReader.ReadLine();
            MaxDAC = Convert.ToInt32(str);
            // Temperature
            streamReader.ReadLine(); // ignored
            str = streamReader.ReadLine();
            Temperature = Convert.ToDouble(str);
            // Temperature coefficient in %/degree
            streamReader.ReadLine(); // ignored
            str = streamReader.ReadLine();
            TempCoeffRel = Convert.ToDouble(str);
            // Temperature coefficient in phys/degree
            streamReader.ReadLine(); // ignored
            str = streamReader.ReadLine();
            TempCoeffAbs = Convert.ToDouble(str);
            // Emty line
            streamReader.ReadLine();
            // Value line
            streamReader.ReadLine();
            // y values
            str = streamReader.ReadLine();
            // A dummy first entry is added because the y line begins with a comma; entry j+1 then
            // holds y value j.
            string[] entries = GetEntries(String.Format("(dummy{0})", str));
            for (int j = 0; j < offsetYFromBegin; j++)
            {
                // Numbers are parsed with the current culture, as they were written.
                double value = Convert.ToDouble(entries[j + 1]);
                m_y.Add(value);
                m_yInitial.Add(value);
            }
            ArrayList row = new ArrayList();
            for (int i = 0; i < offsetXFromBegin; i++)
            {
                str = streamReader.ReadLine();
                // Each data row begins with its x value at entry 0, followed by the z values for
                // each y index at entries j+1.
                entries = GetEntries(String.Format("({0})", str));
                double value = Convert.ToDouble(entries[0]);
                m_x.Add(value);
                m_xInitial.Add(value);
                row.Clear();
                for (int j = 0; j < offsetYFromBegin; j++)
                {
                    double val = Convert.ToDouble(entries[j + 1]);
                    row.Add(val);
                }
                m_z.AddRow(row);
                m_zInitial.AddRow(row);
            }
            // Empty line
            streamReader.ReadLine(); // ignored
            str = streamReader.ReadLine();
            // The parameter block is optional; files that end after the values are accepted.
            if (str != null && str.Contains("Parameters:"))
            {
                while (!streamReader.EndOfStream)
                {
                    str = streamReader.ReadLine();
                    if (str != "" && str.Contains(": "))
                    {
                        string[] param = str.Split(new string[] { ": " }, StringSplitOptions.RemoveEmptyEntries);
                        if (param.Length >= 2)
                        {
                            // Only the first ": " separates name from value, so values may contain
                            // further ": " sequences.
                            AddParameter(param[0], str.Replace(param[0] + ": ", ""));
                        }
                    }
                }
            }
            // The reader is closed only here; the early return for an unsupported type and any
            // exception leave it open.
            streamReader.Close();
            // The plausibility of the monotony is checked:
            if (!CheckMonotony())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gets the value of a specific element in the cal table.
        /// </summary>
        /// <param name="i">Index of x axis value (starts at 0).</param>
        /// <param name="j">Index of y axis value (starts at 0).</param>
        /// <param name="x">x axis value at specified index.</param>
        /// <param name="y">y axis value at specified index.</param>
        /// <param name="z">z value at specified x/y position.</param>
        /// <returns>True if successful.</returns>
        public bool Get(int i, int j, out double x, out double y, out double z)
        {
            x = -99.0;
            y = -99.0;
            z = -99.0;
            // On a bad index the outputs stay at -99.0 and false is returned.
            if (!CheckIndex(i, j))
            {
                return false;
            }
            x = m_x[i];
            y = m_y[j];
            z = m_z.Get(i, j);
            return true;
        }
        /// <summary>
        /// Gets the initial value of a specific element in the cal table.
        /// </summary>
        /// <param name="i">Index of x axis value (starts at 0).</param>
        /// <param name="j">Index of y axis value (starts at 0).</param>
        /// <param name="x">Initial x axis value at specified index.</param>
        /// <param name="y">Initial y axis value at specified index.</param>
        /// <param name="z">Initial z value at specified x/y position.</param>
        /// <returns>True if successful.</returns>
        public bool GetInitial(int i, int j, out double x, out double y, out double z)
        {
            x = -99.0;
            y = -99.0;
            z = -99.0;
            if (!CheckInitialIndex(i, j))
            {
                return false;
            }
            x = m_xInitial[i];
            y = m_yInitial[j];
            z = m_zInitial.Get(i, j);
            return true;
        }
        /// <summary>
        /// Gets a row (varying x, fixed y) of the specified z value.
        /// </summary>
        /// <param name="i">Index of x axis value (starts at 0).</param>
        /// <param name="z">One dimensional array with z values.</param>
        /// <returns>True if successful.</returns>
        public bool GetRow(int i, out ArrayList z)
        {
            z = null;
            if (!CheckIndexX(i))
            {
                return false;
            }
            z = m_z.GetRow(i);
            return true;
        }
        /// <summary>
        /// Gets the y values row (/header).
        /// </summary>
        /// <param name="y">One dimensional array with y values.</param>
        /// <returns>True if successful.</returns>
        public bool GetYRow(out ArrayList y)
        {
            // A null check only; an empty y list still returns true with an empty list.
            if (m_y != null)
            {
                y = new ArrayList(m_y.Count);
                for (int i = 0; i < m_y.Count; ++i)
                {
                    y.Add(m_y[i]);
                }
                return true;
            }
            else
            {
                y = null;
                return false;
            }
        }
        /// <summary>
        /// Gets the initial row (varying x, fixed y) of the specified z value.
        /// </summary>
        /// <param name="i">Index of x axis value (starts at 0).</param>
        /// <param name="z">One dimensional array with initial z values.</param>
        /// <returns>True if successful.</returns>
        public bool GetInitialRow(int i, out ArrayList z)
        {
            z = null;
            if (!CheckInitialIndexX(i))
            {
                return false;
            }
            z = m_zInitial.GetRow(i);
            return true;
        }
        /// <summary>
        /// Gets a column (fixed x, varying y) of the specified z value.
        /// </summary>
        /// <param name="j">Index of y axis value (starts at 0).</param>
        /// <param name="z">One dimensional array with z values.</param>
        /// <returns>True if successful.</returns>
        public bool GetColumn(int j, out ArrayList z)
        {
            z = null;
            if (!CheckIndexY(j))
            {
                return false;
            }
            z = m_z.GetColumn(j);
            return true;
        }
        /// <summary>
        /// Gets a column (fixed x, varying y) of the specified z value.
        /// </summary>
        /// <param name="j">Index of y axis value (starts at 0).</param>
        /// <param name="z">One dimensional List with z values.</param>
        /// <returns>True if successful.</returns>
        public bool GetColumn(int j, out List<double> z)
        {
            ArrayList temp;
            bool result = GetColumn(j, out temp);
            // The column is converted only when the lookup succeeded; a false result leaves z
            // null and returns false.
            z = result ? new List<double>((double[])temp.ToArray(typeof(double))) : null;
            return result;
        }
        /// <summary>
        /// Gets the x values column (/left side column).
        /// </summary>
        /// <param name="x">One dimensional array with x values.</param>
        /// <returns>True if successful.</returns>
        public bool GetXColumn(out ArrayList x)
        {
            if (m_x != null)
            {
                x = new ArrayList(m_x.Count);
                for (int i = 0; i < m_x.Count; ++i)
                {
                    x.Add(m_x[i]);
                }
                return true;
            }
            else
            {
                x = null;
                return false;
            }
        }
        /// <summary>
        /// Gets the x values column (/left side column).
        /// </summary>
        /// <param name="x">One dimensional List with x values.</param>
        /// <returns>True if successful.</returns>
        public bool GetXColumn(out List<double> x)
        {
            ArrayList temp;
            bool result = GetXColumn(out temp);
            // The entries of m_x are expected to be doubles for this cast to succeed.
            x = new List<double>((double[])temp.ToArray(typeof(double)));
            return result;
        }
        /// <summary>
        /// Gets the initial column (fixed x, varying y) of the specified z value.
        /// </summary>
        /// <param name="j">Index of y axis value (starts at 0).</param>
        /// <param name="z">One dimensional array with initial z values.</param>
        /// <returns>True if successful.</returns>
        public bool GetInitialColumn(int j, out ArrayList z)
        {
            z = null;
            if (!CheckInitialIndexY(j))
            {
                return false;
            }
            z = m_zInitial.GetColumn(j);
            return true;
        }
        /// <summary>
        /// Gets the optionally interpolated value z(x, y).
        /// </summary>
        /// <param name="x">x coordinate.</param>
        /// <param name="y">y coordinate.</param>
        /// <param name="z">z value (output).</param>
        /// <returns>True if successful.</returns>
        public bool Get(double x, double y, out double z)
        {
            z = -99.0;
            int ix1 = -99;
            int ix2 = -99;
            // FindNextNeighbors picks the two grid indices around x; the grid is taken from the
            // current x list.
            if (!VFMath.FindNextNeighbors(x, (double[])((ArrayList)m_x.Value).ToArray(typeof(double)), out ix1, out ix2))
            {
                return false;
            }
            // With a single y value the table is a curve in x only, so y is ignored and z is
            // interpolated along column 0.
            if (CountY == 1)
            {
                return VFMath.LinearInterpolation(m_x[ix1], m_x[ix2], x, m_z.Get(ix1, (int)0), m_z.Get(ix2, (int)0), out z);
            }
            int iy1 = -99;
            int iy2 = -99;
            if (!VFMath.FindNextNeighbors(y, (double[])((ArrayList)m_y.Value).ToArray(typeof(double)), out iy1, out iy2))
            {
                return false;
            }
            // Bilinear interpolation between the four corner z values around (x, y).
            if (!VFMath.LinearInterpolation(
                m_x[ix1], m_x[ix2], x,
                m_y[iy1], m_y[iy2], y,
                m_z.Get(ix1, iy1), m_z.Get(ix1, iy2), m_z.Get(ix2, iy1), m_z.Get(ix2, iy2),
                out z))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Gets the optionally interpolated initial value z(x, y).
        /// </summary>
        /// <param name="x">x coordinate.</param>
        /// <param name="y">y coordinate.</param>
        /// <param name="z">Initial z value.</param>
        /// <returns>True if successful.</returns>
        public bool GetInitial(double x, double y, out double z)
        {
            z = -99.0;
            int ix1 = -99;
            int ix2 = -99;
            if (!VFMath.FindNextNeighbors(x, (double[])((ArrayList)m_xInitial.Value).ToArray(typeof(double)), out ix1, out ix2))
            {
                return false;
            }
            // With a single initial y value, y is ignored and z is interpolated along the only
            // column.
            if (CountInitialY == 1)
            {
                return VFMath.LinearInterpolation(m_xInitial[ix1], m_xInitial[ix2], x, m_zInitial.Get(ix1, (int)0), m_zInitial.Get(ix2, (int)0), out z);
            }
            int iy1 = -99;
            int iy2 = -99;
            if (!VFMath.FindNextNeighbors(y, (double[])((ArrayList)m_yInitial.Value).ToArray(typeof(double)), out iy1, out iy2))
            {
                return false;
            }
            if (!VFMath.LinearInterpolation(
                m_xInitial[ix1], m_xInitial[ix2], x,
                m_yInitial[iy1], m_yInitial[iy2], y,
                m_zInitial.Get(ix1, iy1), m_zInitial.Get(ix1, iy2), m_zInitial.Get(ix2, iy1), m_zInitial.Get(ix2, iy2),
                out z))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Gets the optionally interpolated x value on the initial table for the specified y and z values.
        /// </summary>
        /// <param name="y">y coordinate.</param>
        /// <param name="z">z value.</param>
        /// <param name="x">Wanted x coordinate.</param>
        /// <returns>True if successful.</returns>
        public bool GetInitialX(double y, double z, out double x)
        {
            // Inverse lookup: x is found at z on each of the two columns around y, and those two x
            // values are interpolated linearly in y.
            x = -99.0;
            int iy1 = -99;
            int iy2 = -99;
            if (!VFMath.FindNextNeighbors(y, (double[])((ArrayList)m_yInitial.Value).ToArray(typeof(double)), out iy1, out iy2))
            {
                return false;
            }
            double y1;
            if (!GetInitialY(iy1, out y1))
            {
                return false;
            }
            double y2;
            if (!GetInitialY(iy2, out y2))
            {
                return false;
            }
            double x1;
            if (!GetInitialX(iy1, z, out x1))
            {
                return false;
            }
            double x2;
            if (!GetInitialX(iy2, z, out x2))
            {
                return false;
            }
            if (!VFMath.LinearInterpolation(y1, y2, y, x1, x2, out x))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Gets the maximum z value on the initial table for the specified x value.
        /// </summary>
        /// <param name="x">x coordinate.</param>
        /// <param name="z">z maximum value at specified x coordinate.</param>
        /// <returns>True if successful.</returns>
        public bool GetMaxInitialZ(double x, out double z)
        {
            z = -99.0;
            int ix1 = -99;
            int ix2 = -99;
            if (!VFMath.FindNextNeighbors(x, (double[])((ArrayList)m_xInitial.Value).ToArray(typeof(double)), out ix1, out ix2))
            {
                return false;
            }
            // x1 and x2 come from the initial x list, and the rows below come from the initial
            // table.
            double x1 = (double)((VFNumberArray1D)m_xInitial).Value[ix1];
            double x2 = (double)((VFNumberArray1D)m_xInitial).Value[ix2];
            double z1;
            ArrayList row1;
            if (!GetInitialRow(ix1, out row1))
            {
                return false;
            }
            // For each of the two neighboring rows the largest z over all y values is taken; those
            // maxima are then interpolated in x.
            z1 = VFMath.Max((double[])row1.ToArray(typeof(double)));
            double z2;
            ArrayList row2;
            if (!GetInitialRow(ix2, out row2))
            {
                return false;
            }
            z2 = VFMath.Max((double[])row2.ToArray(typeof(double)));
            if (!VFMath.LinearInterpolation(x1, x2, x, z1, z2, out z))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Gets the optionally interpolated x value on the initial table for the specified column and z values.
        /// </summary>
        /// <param name="j">Index of column (starts at 0).</param>
        /// <param name="z">z value.</param>
        /// <param name="x">Wanted x coordinate.</param>
        /// <returns>True if successful.</returns>
        public bool GetInitialX(int j, double z, out double x)
        {
            x = -99.0;
            if (!CheckInitialIndexY(j))
            {
                return false;
            }
            ArrayList list = m_zInitial.GetColumn(j);
            int ix1 = -99;
            int ix2 = -99;
            // z is located in the column of z values, so the column must be monotonic in x for the
            // neighbors to bracket z.
            if (!VFMath.FindNextNeighbors(z, (double[])list.ToArray(typeof(double)), out ix1, out ix2))
            {
                return false;
            }
            // Roles are swapped: z is the argument and x the result of the interpolation.
            if (!VFMath.LinearInterpolation(m_zInitial.Get(ix1, j), m_zInitial.Get(ix2, j), z, m_xInitial[ix1], m_xInitial[ix2], out x))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Gets the x values column (/left side column).
        /// </summary>
        /// <param name="x">One dimensional array with initial x values.</param>
        /// <returns>True if successful.</returns>
        public bool GetInitialXColumn(out ArrayList x)
        {
            // The null check is on the current x list, but the values copied come from the initial
            // x list.
            if (m_x != null)
            {
                x = new ArrayList(m_xInitial.Count);
                for (int i = 0; i < m_xInitial.Count; ++i)
                {
                    x.Add(m_xInitial[i]);
                }
                return true;
            }
            else
            {
                x = null;
                return false;
            }
        }
        /// <summary>
        /// Gets the initial x value of the specified index position.
        /// </summary>
        /// <param name="i">Index of x axis value (starts at 0).</param>
        /// <param name="x">Initial x value at specified index position.</param>
        /// <returns>True if successful.</returns>
        public bool GetInitialX(int i, out double x)
        {
            x = -99.0;
            if (!CheckInitialIndexX(i))
            {
                return false;
            }
            x = m_xInitial[i];
            return true;
        }
        /// <summary>
        /// Gets the optionally interpolated y value on the initial table for the specified x and z values.
        /// </summary>
        /// <param name="x">x coordinate.</param>
        /// <param name="z">z value.</param>
        /// <param name="y">Wanted y coordinate.</param>
        /// <returns>True if successful.</returns>
        public bool GetInitialY(double x, double z, out double y)
        {
            y = -99.0;
            int ix1 = -99;
            int ix2 = -99;
            // Inverse lookup: y is found at z on each of the two rows around x, then interpolated
            // linearly in x.
            if (!VFMath.FindNextNeighbors(x, (double[])((ArrayList)m_xInitial.Value).ToArray(typeof(double)), out ix1, out ix2))
            {
                return false;
            }
            double x1;
            if (!GetInitialX(ix1, out x1))
            {
                return false;
            }
            double x2;
            if (!GetInitialX(ix2, out x2))
            {
                return false;
            }
            double y1;
            if (!GetInitialY(ix1, z, out y1))
            {
                return false;
            }
            double y2;
            if (!GetInitialY(ix2, z, out y2))
            {
                return false;
            }
            if (!VFMath.LinearInterpolation(x1, x2, x, y1, y2, out y))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Gets the optionally interpolated y value on the initial table for the specified row and z values.
        /// </summary>
        /// <param name="i">Index of row (starts at 0).</param>
        /// <param name="z">z value.</param>
        /// <param name="y">Wanted y coordinate.</param>
        /// <returns>True if successful.</returns>
        public bool GetInitialY(int i, double z, out double y)
        {
            y = -99.0;
            if (!CheckInitialIndexX(i))
            {
                return false;
            }
            int iy1 = -99;
            int iy2 = -99;
            // z is located in a row of the initial z values, so that row must be monotonic in y.
            if (!VFMath.FindNextNeighbors(z, (double[])m_zInitial.GetRow(i).ToArray(typeof(double)), out iy1, out iy2))
            {
                return false;
            }
            if (!VFMath.LinearInterpolation(m_zInitial.Get(i, iy1), m_zInitial.Get(i, iy2), z, m_yInitial[iy1], m_yInitial[iy2], out y))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Gets the initial y value of the specified index position.
        /// </summary>
        /// <param name="j">Index of y axis value (starts at 0).</param>
        /// <param name="y">Initial y value at specified index position.</param>
        /// <returns>True if successful.</returns>
        public bool GetInitialY(int j, out double y)
        {
            y = -99.0;
            if (!CheckInitialIndexY(j))
            {
                return false;
            }
            y = m_yInitial[j];
            return true;
        }
        /// <summary>
        /// Gets the y values row (/header).
        /// </summary>
        /// <param name="y">One dimensional array with initial y values.</param>
        /// <returns>True if successful.</returns>
        public bool GetInitialYRow(out ArrayList y)
        {
            // The null check is on the current y list, but the values copied come from the initial
            // y list.
            if (m_y != null)
            {
                y = new ArrayList(m_yInitial.Count);
                for (int i = 0; i < m_yInitial.Count; ++i)
                {
                    y.Add(m_yInitial[i]);
                }
                return true;
            }
            else
            {
                y = null;
                return false;
            }
        }
        /// <summary>
        /// Gets the x value on the initial table for the specified y and z values, using the straight line approximation on the two neighboring columns of the specified y value.
        /// </summary>
        /// <param name="y">y coordinate.</param>
        /// <param name="z">z value.</param>
        /// <param name="x">Wanted x coordinate.</param>
        /// <returns>True if successful.</returns>
        public bool GetLinFittedX(double y, double z, out double x)
        {
            x = -99.0;
            int iy1 = -99;
            int iy2 = -99;
            // With a single initial y value both neighbor indices are 0, so the same column is
            // used twice and y has no effect.
            if (m_yInitial.Count == 1)
            {
                iy1 = 0;
                iy2 = 0;
            }
            else if (!VFMath.FindNextNeighbors(y, (double[])((ArrayList)m_yInitial.Value).ToArray(typeof(double)), out iy1, out iy2))
            {
                return false;
            }
            ArrayList column1;
            // Columns come from the current z table but are fitted against the initial x values,
            // so both need the same length.
            GetColumn(iy1, out column1);
            ArrayList column2;
            GetColumn(iy2, out column2);
            double a1;
            double b1;
            if (!VFMath.CalculateStraightLineParameters((double[])((ArrayList)m_xInitial.Value).ToArray(typeof(double)), (double[])column1.ToArray(typeof(double)), out a1, out b1))
            {
                return false;
            }
            double a2;
            double b2;
            if (!VFMath.CalculateStraightLineParameters((double[])((ArrayList)m_xInitial.Value).ToArray(typeof(double)), (double[])column2.ToArray(typeof(double)), out a2, out b2))
            {
                return false;
            }
            // Each fitted line is z = a*x + b, inverted for x; a flat line with a = 0 gives an
            // infinite or NaN result. Example: a = 2, b = 1, z = 7 gives x = 3.
            double x1 = (z - b1) / a1;
            double x2 = (z - b2) / a2;
            double y1;
            if (!GetInitialY(iy1, out y1))
            {
                return false;
            }
            double y2;
            if (!GetInitialY(iy2, out y2))
            {
                return false;
            }
            if (!VFMath.LinearInterpolation(y1, y2, y, x1, x2, out x))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Sets the x value of the specified index position.
        /// </summary>
        /// <param name="i">Index of x axis value (starts at 0).</param>
        /// <param name="x">x value, that will be set.</param>
        /// <returns>True if successful.</returns>
        public bool SetX(int i, double x)
        {
            if (!CheckIndexX(i))
            {
                return false;
            }
            // The new value is stored before the monotony check, so a false return leaves the
            // non-monotonic value in place.
            m_x[i] = x;
            if (!CheckMonotony())
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Sets the complete x values column (/left side column).
        /// </summary>
        /// <param name="x">New x entries.</param>
        /// <returns>True if successful.</returns>
        public bool SetX(ArrayList x)
        {
            // The new list must match the current count; it is copied over, not resized.
            if (x.Count != CountX)
            {
                VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Size mismatch between old and new x entries");
                return false;
            }
            VFNumberArray1D temp = new VFNumberArray1D("X", x);
            temp.CopyTo(m_x);
            if (!CheckMonotony())
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Sets the y value of the specified index position.
        /// </summary>
        /// <param name="j">Index of y axis value (starts at 0).</param>
        /// <param name="y">y value, that will be set.</param>
        /// <returns>True if successful.</returns>
        public bool SetY(int j, double y)
        {
            if (!CheckIndexY(j))
            {
                return false;
            }
            m_y[j] = y;
            if (!CheckMonotony())
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Sets the complete y values row (/header).
        /// </summary>
        /// <param name="y">New y entries.</param>
        /// <returns>True if successful.</returns>
        public bool SetY(ArrayList y)
        {
            // An empty y list accepts any length, so this is also how the first y header is set.
            if (CountY != y.Count && CountY != 0)
            {
                VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Size mismatch between old and new y entries");
                return false;
            }
            VFNumberArray1D temp = new VFNumberArray1D("Y", y);
            temp.CopyTo(m_y);
            if (!CheckMonotony())
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Sets the complete y values row (/header).
        /// </summary>
        /// <param name="y">New y entries.</param>
        /// <returns>True if successful.</returns>
        public bool SetY(List<double> y)
        {
            return SetY(new ArrayList(y));
        }
        /// <summary>
        /// Sets the z value at the specified x/y index position.
        /// </summary>
        /// <param name="i">Index of x axis value (starts at 0).</param>
        /// <param name="j">Index of y axis value (starts at 0).</param>
        /// <param name="z">z value, that will be set.</param>
        /// <returns>True if successful.</returns>
        public bool Set(int i, int j, double z)
        {
            if (!CheckIndex(i, j))
            {
                return false;
            }
            // Index and range are checked before the write; only the monotony check runs after the
            // value is stored.
            if (!CheckRange(z))
            {
                return false;
            }
            if (!m_z.Set(i, j, z))
            {
                return false;
            }
            if (!CheckMonotony())
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Sets the complete row (varying x, fixed y) of the specified z values for the specified x value.
        /// </summary>
        /// <param name="i">Index of x axis value (starts at 0).</param>
        /// <param name="x">x value, that will be set.</param>
        /// <param name="z">One dimensional array with z values.</param>
        /// <returns>True if successful.</returns>
        public bool SetRow(int i, double x, ArrayList z)
        {
            if (!CheckIndexX(i))
            {
                return false;
            }
            if (z.Count != CountY)
            {
                VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Size mismatch between existing rows and new row");
                return false;
            }
            for (int j = 0; j < CountY; ++j)
            {
                if (!CheckRange((double)z[j]))
                {
                    return false;
                }
            }
            // The x value and row are replaced first and only then checked for monotony, so a
            // false return leaves them changed.
            m_x[i] = x;
            m_z.SetRow(i, z);
            if (!CheckMonotony())
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Sets the complete column (fixed x, varying y) of the specified z values for the specified y value.
        /// </summary>
        /// <param name="j">Index of y axis value (starts at 0).</param>
        /// <param name="y">y value, that will be set.</param>
        /// <param name="z">One dimensional array with z values.</param>
        /// <returns>True if successful.</returns>
        public bool SetColumn(int j, double y, ArrayList z)
        {
            if (!CheckIndexY(j))
            {
                return false;
            }
            if (z.Count != CountX)
            {
                VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Size mismatch between existing columns and new column");
                return false;
            }
            for (int i = 0; i < CountX; ++i)
            {
                if (!CheckRange((double)z[i]))
                {
                    return false;
                }
            }
            m_y[j] = y;
            m_z.SetColumn(j, z);
            if (!CheckMonotony())
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Inserts a row (varying x, fixed y) of the specified z values for the specified x value.
        /// </summary>
        /// <param name="i">Index of x axis value (starts at 0).</param>
        /// <param name="x">x value, that will be inserted.</param>
        /// <param name="z">One dimensional array with z values.</param>
        /// <returns>True if successful.</returns>
        public bool InsertRow(int i, double x, ArrayList z)
        {
            // The index must already exist, so rows can be inserted before an existing one but
            // never appended at the end this way.
            if (!CheckIndexX(i))
            {
                return false;
            }
            if (z.Count != CountY)
            {
                VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Size mismatch between existing rows and new row");
                return false;
            }
            for (int j = 0; j < CountY; ++j)
            {
                if (!CheckRange((double)z[j]))
                {
                    return false;
                }
            }
            m_x.Insert(i, x);
            m_z.InsertRow(i, z);
            if (!CheckMonotony())
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Inserts a complete column (fixed x, varying y) of the specified z values for the specified y value.
        /// </summary>
        /// <param name="j">Index of y axis value (starts at 0).</param>
        /// <param name="y">y value, that will be inserted.</param>
        /// <param name="z">One dimensional array with z values.</param>
        /// <returns>True if successful.</returns>
        public bool InsertColumn(int j, double y, ArrayList z)
        {
            // As with rows, only an existing index is accepted, so this cannot add a column after
            // the last one.
            if (!CheckIndexY(j))
            {
                return false;
            }
            if (z.Count != CountX)
            {
                VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Size mismatch between existing columns and new column");
                return false;
            }
            for (int i = 0; i < CountX; ++i)
            {
                if (!CheckRange((double)z[i]))
                {
                    return false;
                }
            }
            m_y.Insert(j, y);
            m_z.InsertColumn(j, z);
            if (!CheckMonotony())
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Appends the first row to a complete cal table with varying y header and x header.
        /// </summary>
        /// <param name="x">x value in header column.</param>
        /// <param name="y">Array containing the varying y header items.</param>
        /// <param name="z">Array containing the data items of the added first row.</param>
        /// <returns>True if successful.</returns>
        public bool AppendFirstRow(double x, ArrayList y, ArrayList z)
        {
            // Clear drops x, y and z but keeps the initial table and the parameters.
            Clear();
            VFNumberArray1D temp = new VFNumberArray1D("Y", y);
            temp.CopyTo(m_y);
            // After y is set, CountY equals the new header length, so the first row is checked
            // against it.
            if (!AppendFurtherRow(x, z))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Appends the first row to a complete cal table with varying y header and x header.
        /// </summary>
        /// <param name="x">x value in header column.</param>
        /// <param name="y">Array containing the varying y header items.</param>
        /// <param name="z">Array containing the data items of the added first row.</param>
        /// <returns>True if successful.</returns>
        public bool AppendFirstRow(double x, List<double> y, List<double> z)
        {
            return AppendFirstRow(x, new ArrayList(y), new ArrayList(z));
        }
        /// <summary>
        /// Appends a further row (adds only x header and data items) to an already existing cal table with varying y header.
        /// </summary>
        /// <param name="x">x value in header column.</param>
        /// <param name="z">Array containing the data items of the added further row.</param>
        /// <returns>True if successful.</returns>
        public bool AppendFurtherRow(double x, ArrayList z)
        {
            // Only z and x are added; the y header must already hold CountY entries.
            if (z.Count != CountY)
            {
                VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Size mismatch between existing rows and new row");
                return false;
            }
            for (int j = 0; j < CountY; ++j)
            {
                if (!CheckRange((double)z[j]))
                {
                    return false;
                }
            }
            m_x.Add(x);
            m_z.AddRow(z);
            if (!CheckMonotony())
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Appends a further row (adds only x header and data items) to an already existing cal table with varying y header.
        /// </summary>
        /// <param name="x">x value in header column.</param>
        /// <param name="z">Array containing the data items of the added further row.</param>
        /// <returns>True if successful.</returns>
        public bool AppendFurtherRow(double x, List<double> z)
        {
            return AppendFurtherRow(x, new ArrayList(z));
        }
        /// <summary>
        /// Appends the first column to a complete cal table with varying y header and x header.
        /// </summary>
        /// <param name="y">y value in header row.</param>
        /// <param name="x">Array containing the varying x header items.</param>
        /// <param name="z">Array containing the data items of the added first column.</param>
        /// <returns>True if successful.</returns>
        public bool AppendFirstColumn(double y, ArrayList x, ArrayList z)
        {
            // Clear drops x, y and z but keeps the initial table and the parameters.
            Clear();
            VFNumberArray1D temp = new VFNumberArray1D("X", x);
            temp.CopyTo(m_x);
            if (!AppendFurtherColumn(y, z))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Appends the first column to a complete cal table with varying y header and x header.
        /// </summary>
        /// <param name="y">y value in header row.</param>
        /// <param name="x">Array containing the varying x header items.</param>
        /// <param name="z">Array containing the data items of the added first column.</param>
        /// <returns>True if successful.</returns>
        public bool AppendFirstColumn(double y, List<double> x, List<double> z)
        {
            return AppendFirstColumn(y, new ArrayList(x), new ArrayList(z));
        }
        /// <summary>
        /// Appends a further column (adds only y header and data items) to an already existing cal table with varying y header.
        /// </summary>
        /// <param name="y">y value in header column.</param>
        /// <param name="z">Array containing the data items of the added further column.</param>
        /// <returns>True if successful.</returns>
        public bool AppendFurtherColumn(double y, ArrayList z)
        {
            if (z.Count != CountX)
            {
                VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Size mismatch between existing columns and new column");
                return false;
            }
            for (int i = 0; i < CountX; ++i)
            {
                if (!CheckRange((double)z[i]))
                {
                    return false;
                }
            }
            m_y.Add(y);
            m_z.AddColumn(z);
            if (!CheckMonotony())
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Appends the first row to a complete cal table with varying y header and x header.
        /// </summary>
        /// <param name="x">x value in header column.</param>
        /// <param name="setY">Array containing the set y items.</param>
        /// <param name="measY">Array containing the measured y items.</param>
        /// <returns>True if successful.</returns>
        public bool AppendFirstRowInterpolatedToSetY(double x, ArrayList setY, ArrayList measY)
        {
            Clear();
            VFNumberArray1D temp = new VFNumberArray1D("Set Y", setY);
            temp.CopyTo(m_y);
            if (!AppendFurtherRowInterpolatedToSetY(x, measY))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Appends a further row (adds only x header and data items) to an already existing cal table with varying y header.
        /// </summary>
        /// <param name="x">x value in header column.</param>
        /// <param name="measY">Array containing the measured y items.</param>
        /// <returns>True if successful.</returns>
        public bool AppendFurtherRowInterpolatedToSetY(double x, ArrayList measY)
        {
            // Each measured y is the y actually reached for the set y at the same index; the
            // initial table corrects z to the set y.
            if (measY.Count != CountY)
            {
                VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Size mismatch between existing rows and new row");
                return false;
            }
            ArrayList newZ = new ArrayList();
            for (int j = 0; j < CountY; ++j)
            {
                double a = -99.0;
                double setY = m_y[j];
                double initialZ1 = -99.0;
                // Exact floating-point comparison; values that differ only by rounding take the
                // interpolating path.
                if (setY != (double)measY[j])
                {
                    if (!GetInitial(x, setY, out initialZ1))
                    {
                        return false;
                    }
                    double initialZ2 = -99.0;
                    if (!GetInitial(x, (double)measY[j], out initialZ2))
                    {
                        return false;
                    }
                    // Slope of the initial z between set y and measured y, used to shift z back to
                    // the set y.
                    a = (initialZ2 - initialZ1) / (((double)measY[j]) - setY);
                }
                else
                {
                    if (!GetInitial(x, setY, out initialZ1))
                    {
                        return false;
                    }
                    a = 0.0; // If the measured value and the appended new value are equal no interpolation needs to be done
                }
                // With a = 0 this adds initialZ1, the initial z at the set y, so that value is
                // stored when set and measured y are equal. Otherwise the result is initialZ1
                // minus (measY-setY)*slope, i.e. 2*initialZ1 - initialZ2; example initialZ1 = 10,
                // initialZ2 = 12 gives 8.
                newZ.Add(initialZ1 - (((double)measY[j]) - setY) * a);
            }
            // All new z values are range-checked before any is stored, so a range failure leaves
            // the table unchanged.
            for (int j = 0; j < CountY; ++j)
            {
                if (!CheckRange((double)newZ[j]))
                {
                    return false;
                }
            }
            m_x.Add(x);
            m_z.AddRow(newZ);
            if (!CheckMonotony())
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Appends the first colum to a complete cal table with varying x header and y header.
        /// </summary>
        /// <param name="y">y value in header row.</param>
        /// <param name="setX">Array containing the set x items.</param>
        /// <param name="measX">Array containing the measured x items.</param>
        /// <returns>True if successful.</returns>
        public bool AppendFirstColumnInterpolatedToSetX(double y, ArrayList setX, ArrayList measX)
        {
            Clear();
            VFNumberArray1D temp = new VFNumberArray1D("Set X", setX);
            temp.CopyTo(m_x);
            if (!AppendFurtherColumnInterpolatedToSetX(y, measX))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Appends a further column (adds only y header and data items) to an already existing cal table with varying y header.
        /// </summary>
        /// <param name="y">y value in header column.</param>
        /// <param name="measX">Array containing the measured x items.</param>
        /// <returns>True if successful.</returns>
        public bool AppendFurtherColumnInterpolatedToSetX(double y, ArrayList measX)
        {
            if (measX.Count != CountX)
            {
                VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Size mismatch between existing columns and new column");
                return false;
            }
            ArrayList newZ = new ArrayList();
            for (int j = 0; j < CountX; ++j)
            {
                double a = -99.0;
                double setX = m_x[j];
                double initialZ1 = -99.0;
                // Exact floating-point comparison; values that differ only by rounding take the
                // interpolating path.
                if (setX != (double)measX[j])
                {
                    if (!GetInitial(setX, y, out initialZ1))
                    {
                        return false;
                    }
                    double initialZ2 = -99.0;
                    if (!GetInitial((double)measX[j], y, out initialZ2))
                    {
                        return false;
                    }
                    // Slope of the initial z between set x and measured x, used to shift z back to
                    // the set x.
                    a = (initialZ2 - initialZ1) / (((double)measX[j]) - setX);
                }
                else
                {
                    if (!GetInitial(setX, y, out initialZ1))
                    {
                        return false;
                    }
                    a = 0.0; // If the measured value and the appended new value are equal no interpolation needs to be done
                }
                // With a = 0 the stored z is the initial z at the set x; otherwise it is
                // 2*initialZ1 - initialZ2, as for rows.
                newZ.Add(initialZ1 - (((double)measX[j]) - setX) * a);
            }
            for (int j = 0; j < CountX; ++j)
            {
                if (!CheckRange((double)newZ[j]))
                {
                    return false;
                }
            }
            m_y.Add(y);
            m_z.AddColumn(newZ);
            if (!CheckMonotony())
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Clears the cal table.
        /// </summary>
        public override void Clear()
        {
            // Only the current table is cleared; the initial copy and parameters stay.
            m_x.Clear();
            m_y.Clear();
            m_z.Clear();
        }
        /// <summary>
        /// Clears the initial cal table.
        /// </summary>
        public void ClearInitial()
        {
            m_xInitial.Clear();
            m_yInitial.Clear();
            m_zInitial.Clear();
        }
        #endregion

        #region properties

        /// <summary>
        /// Maximum size of x.
        /// </summary>
        public int MaxSizeX
        {
            get { return ((VFInteger)m_maxSizeX).Value; }
            set { ((VFInteger)m_maxSizeX).Value = value; }
        }
        /// <summary>
        /// Maximum size of y.
        /// </summary>
        public int MaxSizeY
        {
            get { return ((VFInteger)m_maxSizeY).Value; }
            set { ((VFInteger)m_maxSizeY).Value = value; }
        }
        /// <summary>
        /// 32 Bit Value defining the temperature coefficient parameter.
        /// </summary>
        public int TempCoeffPar
        {
            get { return ((VFInteger)m_tempCoeffPar).Value; }
            set { ((VFInteger)m_tempCoeffPar).Value = value; }
        }
        /// <summary>
        /// Maximum value of z, in case of a DAC cal table.
        /// </summary>
        public int MaxDAC
        {
            get { return ((VFInteger)m_maxDAC).Value; }
            set { ((VFInteger)m_maxDAC).Value = value; }
        }
        /// <summary>
        /// Application temperature at evaluation of real values, in degree.
        /// </summary>
        public double Temperature
        {
            get { return ((VFNumber)m_temperature).Value; }
            set { ((VFNumber)m_temperature).Value = value; }
        }
        /// <summary>
        /// Relative temperature coefficient in %/degree.
        /// </summary>
        public double TempCoeffRel
        {
            get { return ((VFNumber)m_tempCoeffRel).Value; }
            set { ((VFNumber)m_tempCoeffRel).Value = value; }
        }
        /// <summary>
        /// Absolute temperature coefficient in phys/degree.
        /// </summary>
        public double TempCoeffAbs
        {
            get { return ((VFNumber)m_tempCoeffAbs).Value; }
            set { ((VFNumber)m_tempCoeffAbs).Value = value; }
        }
        /// <summary>
        /// Number of elements of x.
        /// </summary>
        public int CountX
        {
            get { return m_x.Count; }
        }
        /// <summary>
        /// Number of elements of y.
        /// </summary>
        public int CountY
        {
            get { return m_y.Count; }
        }
        /// <summary>
        /// Number of elements of initial x.
        /// </summary>
        public int CountInitialX
        {
            get { return m_xInitial.Count; }
        }
        /// <summary>
        /// Number of elements of initial y.
        /// </summary>
        public int CountInitialY
        {
            get { return m_yInitial.Count; }
        }
        #endregion

        #region private methods for class integrity
        /// <summary>
        /// Checks if specified index is within range.
        /// </summary>
        /// <param name="i">Index to be checked.</param>
        /// <param name="j">Index to be checked.</param>
        /// <returns>True if index is within range.</returns>
        private bool CheckIndex(int i, int j)
        {
            if (!CheckIndexX(i))
            {
                return false;
            }
            if (!CheckIndexY(j))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Checks if specified x index is within range.
        /// </summary>
        /// <param name="i">Index to be checked.</param>
        /// <returns>True if index is within range.</returns>
        private bool CheckIndexX(int i)
        {
            if (i < 0 || i >= CountX)
            {
                VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Index {0} out of range (0...{1})", i, (CountX - 1));
                return false;
            }
            return true;
        }
        /// <summary>
        /// Checks if specified y index is within range.
        /// </summary>
        /// <param name="j">Index to be checked.</param>
        /// <returns>True if index is within range.</returns>
        private bool CheckIndexY(int j)
        {
            if (j < 0 || j >= CountY)
            {
                VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Index {0} out of range (0...{1})", j, (CountY - 1));
                return false;
            }
            return true;
        }
        /// <summary>
        /// Checks if specified initial index is within range.
        /// </summary>
        /// <param name="i">Index to be checked.</param>
        /// <param name="j">Index to be checked.</param>
        /// <returns>True if index is within range.</returns>
        private bool CheckInitialIndex(int i, int j)
        {
            if (!CheckInitialIndexX(i))
            {
                return false;
            }
            if (!CheckInitialIndexY(j))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Checks if specified initial x index is within range.
        /// </summary>
        /// <param name="i">Index to be checked.</param>
        /// <returns>True if index is within range.</returns>
        private bool CheckInitialIndexX(int i)
        {
            if (i < 0 || i >= CountInitialX)
            {
                VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Index {0} out of range (0...{1})", i, (CountInitialX - 1));
                return false;
            }
            return true;
        }
        /// <summary>
        /// Checks if specified initial y index is within range.
        /// </summary>
        /// <param name="j">Index to be checked.</param>
        /// <returns>True if index is within range.</returns>
        private bool CheckInitialIndexY(int j)
        {
            if (j < 0 || j >= CountInitialY)
            {
                VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Index {0} out of range (0...{1})", j, (CountInitialY - 1));
                return false;
            }
            return true;
        }
        #endregion

        #region properties and methods for class integrity
        /// <summary>
        /// Monotony of x.
        /// </summary>
        public MonotonyType MonotonyX
        {
            get { return m_monotonyX; }
            set { m_monotonyX = value; }
        }
        /// <summary>
        /// Monotony of y.
        /// </summary>
        public MonotonyType MonotonyY
        {
            get { return m_monotonyY; }
            set { m_monotonyY = value; }
        }
        /// <summary>
        /// Monotony of z along x axis.
        /// </summary>
        public MonotonyType MonotonyZAlongXAxis
        {
            get { return m_monotonyZAlongXAxis; }
            set { m_monotonyZAlongXAxis = value; }
        }
        /// <summary>
        /// Monotony of z along y axis.
        /// </summary>
        public MonotonyType MonotonyZAlongYAxis
        {
            get { return m_monotonyZAlongYAxis; }
            set { m_monotonyZAlongYAxis = value; }
        }

        /// <summary>
        /// Checks the monotony of the cal table.
        /// </summary>
        /// <returns>True if monotony is correct.</returns>
        public override bool CheckMonotony()
        {
            return InternalCheckMonotony(CountX, CountY, m_x, m_y, m_z);
        }
        /// <summary>
        /// Checks the monotony of the initial cal table.
        /// </summary>
        /// <returns>True if monotony is correct.</returns>
        public override bool CheckInitialMonotony()
        {
            return InternalCheckMonotony(CountInitialX, CountInitialY, m_xInitial, m_yInitial, m_zInitial);
        }
        /// <summary>
        /// Checks the monotony.
        /// </summary>
        /// <param name="countX">Initial data count of x axis.</param>
        /// <param name="countY">Initial data count of y axis.</param>
        /// <param name="x">x array.</param>
        /// <param name="y">y array.</param>
        /// <param name="z">z array.</param>
        /// <returns>True if monotony is correct.</returns>
        private bool InternalCheckMonotony(int countX, int countY, VFNumberArray1D x, VFNumberArray1D y, VFNumberArray2D z)
        {
            // x and z along x are checked only when there are at least two x values and x is
            // expected to be monotonic; z along x is not checked at all when x is exempt.
            if (countX > 1 && MonotonyX != MonotonyType.None)
            {
                MonotonyType monotonyType;
                int iLastDecreasing;
                if (!VFMath.GetMonotony((double[])((ArrayList)x.Value).ToArray(typeof(double)), out monotonyType, out iLastDecreasing))
                {
                    return false;
                }
                if (monotonyType != MonotonyX)
                {
                    VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Cal table x values show an unexpected monotonic behavior");
                    return false;
                }
                if (MonotonyZAlongXAxis != MonotonyType.None)
                {
                    ArrayList list = new ArrayList();
                    for (int j = 0; j < countY; j++)
                    {
                        // Each column holds z over the x values at one y index, so this checks z
                        // along the x axis.
                        list = z.GetColumn(j);
                        if (!VFMath.GetMonotony((double[])list.ToArray(typeof(double)), out monotonyType, out iLastDecreasing))
                        {
                            return false;
                        }
                        if (monotonyType != MonotonyZAlongXAxis)
                        {
                            VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Cal table z values show an unexpected monotonic behavior along the x axis");
                            return false;
                        }
                    }
                }
            }
            // y and z along y are checked only when there are at least two y values and y is
            // expected to be monotonic.
            if (countY > 1 && MonotonyY != MonotonyType.None)
            {
                MonotonyType monotonyType;
                int iLastDecreasing;
                if (!VFMath.GetMonotony((double[])((ArrayList)y.Value).ToArray(typeof(double)), out monotonyType, out iLastDecreasing))
                {
                    return false;
                }
                if (monotonyType != MonotonyY)
                {
                    VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Cal table y values show an unexpected monotonic behavior");
                    return false;
                }
                if (MonotonyZAlongYAxis != MonotonyType.None)
                {
                    for (int i = 0; i < countX; i++)
                    {
                        // Each row holds z over the y values at one x index, so this checks z
                        // along the y axis.
                        if (!VFMath.GetMonotony((double[])z.GetRow(i).ToArray(typeof(double)), out monotonyType, out iLastDecreasing))
                        {
                            return false;
                        }
                        if (monotonyType != MonotonyZAlongYAxis)
                        {
                            VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Cal table z values show an unexpected monotonic behavior along the y axis");
                            return false;
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Checks if value is within range.
        /// </summary>
        /// <param name="y">Value to be checked.</param>
        /// <returns>True if value is within range.</returns>
        private bool CheckRange(double y)
        {
            ulong max;
            switch (TableType)
            {
                case CalTableType.DAC_CAL2:
                case CalTableType.DAC_CAL2_NEW:
                    // -1.0E+30 is exempt from all range checks for DAC types.
                    if (y != -1.0E+30)
                    {
                        if (y > 32767 || y < -32768)
                        {
                            VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Cal table element y = {0} out of absolute range (-32768...32767)", y);
                            return false;
                        }
                        // MaxDAC is compared as a direct upper limit here, so a MaxDAC of 0
                        // rejects every positive value.
                        if (y > MaxDAC)
                        {
                            VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Cal table element y = {0} exceeds max DAC value {1}", y, MaxDAC);
                            return false;
                        }
                        // Negative DAC values pass with a warning only.
                        if (y < 0)
                        {
                            VFLog2.Instance.Log(VFLogSeverityTypeE.Warning, "Cal table element y = {0} negative", y);
                        }
                    }
                    break;
                case CalTableType.DAC_CAL2_UINT16:
                    if (y != -1.0E+30)
                    {
                        if (y > 65535 || y < 0)
                        {
                            VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Cal table element y = {0} out of absolute range (0...65535)", y);
                            return false;
                        }
                        if (y > MaxDAC)
                        {
                            VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Cal table element y = {0} exceeds max DAC value {1}", y, MaxDAC);
                            return false;
                        }
                    }
                    break;
                case CalTableType.DAC_CAL2_UINT32:
                    if (y != -1.0E+30)
                    {
                        if (y > 4294967295 || y < 0)
                        {
                            VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Cal table element y = {0} out of absolute range (0...4294967295)", y);
                            return false;
                        }
                        // For this type MaxDAC is a bit count: the limit is 2^MaxDAC - 1, e.g.
                        // MaxDAC 12 gives 4095. The shift count is taken modulo 64 for ulong.
                        max = ((ulong)1) << MaxDAC;
                        max--;
                        if (y > max)
                        {
                            VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Cal table element y = {0} exceeds max DAC value {1}", y, max);
                            return false;
                        }
                    }
                    break;
                // Float tables have no range limit.
                case CalTableType.FLOAT_CAL2:
                    break;
                default:
                    break;
            }
            return true;
        }
        /// <summary>
        /// Copies the newly created cal table to the initial cal table.
        /// </summary>
        public override void CopyToInitialCalTable()
        {
            // The initial copy is cleared first so that CopyTo fills it from empty.
            ClearInitial();
            m_x.CopyTo(m_xInitial);
            m_y.CopyTo(m_yInitial);
            m_z.CopyTo(m_zInitial);
        }
        /// <summary>
        /// Checks if the calltable object contains data.
        /// </summary>
        /// <returns>True if cal table object contains at least 1 element.</returns>
        public override bool ContainsData()
        {
            // Checks columns of z in addition to the axis lists, so headers alone do not count as
            // data.
            return m_x.Count > 0 && m_y.Count > 0 && m_z.NumberOfColumns > 0;
        }
        /// <summary>
        /// Checks if the initial calltable object contains data.
        /// </summary>
        /// <returns>True if cal table object contains at least 1 element.</returns>
        public override bool ContainsInitialData()
        {
            return m_xInitial.Count > 0 && m_yInitial.Count > 0 && m_zInitial.NumberOfColumns > 0;
        }

        /// <summary>
        /// Gets the minimum x value age for all valid x indices.
        /// </summary>
        /// <param name="minX">x value.</param>
        /// <returns>True if successful.</returns>
        public bool GetMinX(out double minX)
        {
            minX = Double.MaxValue;
            bool isValid = false;
            // All these extremes scan the initial table, not the current one; with no initial data
            // they return false and the output stays at its start value.
            for (int i = 0; i < CountInitialX; ++i)
            {
                for (int j = 0; j < CountInitialY; ++j)
                {
                    double x, y, z;
                    if (GetInitial(i, j, out x, out y, out z))
                    {
                        isValid = true;
                        if (x < minX)
                        {
                            minX = x;
                        }
                    }
                }
            }
            return isValid;
        }
        /// <summary>
        /// Gets the maximum x value age for all valid x indices.
        /// </summary>
        /// <param name="maxX">x value.</param>
        /// <returns>True if successful.</returns>
        public bool GetMaxX(out double maxX)
        {
            // Double.MinValue is the most negative double, so any value found replaces it.
            maxX = Double.MinValue;
            bool isValid = false;
            for (int i = 0; i < CountInitialX; ++i)
            {
                for (int j = 0; j < CountInitialY; ++j)
                {
                    double x, y, z;
                    if (GetInitial(i, j, out x, out y, out z))
                    {
                        isValid = true;
                        if (x > maxX)
                        {
                            maxX = x;
                        }
                    }
                }
            }
            return isValid;
        }

        /// <summary>
        /// Gets the minimum y value age for all valid x indices.
        /// </summary>
        /// <param name="minY">y value.</param>
        /// <returns>True if successful.</returns>
        public bool GetMinY(out double minY)
        {
            minY = Double.MaxValue;
            bool isValid = false;
            for (int i = 0; i < CountInitialX; ++i)
            {
                for (int j = 0; j < CountInitialY; ++j)
                {
                    double x, y, z;
                    if (GetInitial(i, j, out x, out y, out z))
                    {
                        isValid = true;
                        if (y < minY)
                        {
                            minY = y;
                        }
                    }
                }
            }
            return isValid;
        }
        /// <summary>
        /// Gets the maximum y value age for all valid x indices.
        /// </summary>
        /// <param name="maxY">y value.</param>
        /// <returns>True if successful.</returns>
        public bool GetMaxY(out double maxY)
        {
            maxY = Double.MinValue;
            bool isValid = false;
            for (int i = 0; i < CountInitialX; ++i)
            {
                for (int j = 0; j < CountInitialY; ++j)
                {
                    double x, y, z;
                    if (GetInitial(i, j, out x, out y, out z))
                    {
                        isValid = true;
                        if (y > maxY)
                        {
                            maxY = y;
                        }
                    }
                }
            }
            return isValid;
        }

        /// <summary>
        /// Gets the minimum z value age for all valid x indices.
        /// </summary>
        /// <param name="minZ">z value.</param>
        /// <returns>True if successful.</returns>
        public bool GetMinZ(out double minZ)
        {
            minZ = Double.MaxValue;
            bool isValid = false;
            for (int i = 0; i < CountInitialX; ++i)
            {
                for (int j = 0; j < CountInitialY; ++j)
                {
                    double x, y, z;
                    if (GetInitial(i, j, out x, out y, out z))
                    {
                        isValid = true;
                        if (z < minZ)
                        {
                            minZ = z;
                        }
                    }
                }
            }
            return isValid;
        }
        /// <summary>
        /// Gets the maximum z value age for all valid x indices.
        /// </summary>
        /// <param name="maxZ">z value.</param>
        /// <returns>True if successful.</returns>
        public bool GetMaxZ(out double maxZ)
        {
            maxZ = Double.MinValue;
            bool isValid = false;
            for (int i = 0; i < CountInitialX; ++i)
            {
                for (int j = 0; j < CountInitialY; ++j)
                {
                    double x, y, z;
                    if (GetInitial(i, j, out x, out y, out z))
                    {
                        isValid = true;
                        if (z > maxZ)
                        {
                            maxZ = z;
                        }
                    }
                }
            }
            return isValid;
        }
        #endregion

        #endregion
    }
}
