using System;
using System.Text;
using System.Globalization;
using System.IO;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Instruments;

namespace TelbeRen.ValiFrame.Instruments
{
	/// <summary>
	/// A 1-dimensional cal table
	/// </summary>
	public class VFCalTable1dim : VFCalTable
	{
		#region common for all 1-dimensional cal tables
		
		////////////////////////////////////////////////////////
		// Internal members
		//
		// The following members are present in all kind of 
		// 1-dimensional cal tables, regardless of the type
		////////////////////////////////////////////////////////
		
		/// <summary>
		/// The table size
		/// </summary>
		public int MaxSize
		{
			get { return m_maxSize.Value; }
			set { m_maxSize.Value = value; }
		}
		private VFInteger m_maxSize = new VFInteger("Max Size", 0);
		
		/// <summary>
		/// temperature coefficient parameter: TempCoeffRel (0) or TempCoeffAbs (1)
		/// </summary>
		public int TempCoeffPar
		{
			get { return m_tempCoeffPar.Value; }
			set { m_tempCoeffPar.Value = value; }
		}
		private VFInteger m_tempCoeffPar = new VFInteger("Temperature Coefficient Parameter", 0);
		
        /// <summary>
        /// The maximum DAC value
        /// </summary>
        public int MaxDAC
        {
            get { return m_maxDAC.Value; }
            set { m_maxDAC.Value = value; }
        }
        private VFInteger m_maxDAC = new VFInteger("Max DAC", 0);

		/// <summary>
		/// The temperature at calibration
		/// </summary>
		public double Temperature
		{
			get { return m_temperature.Value; }
			set { m_temperature.Value = value; }
		}
		private VFNumber m_temperature = new VFNumber("Temperature", 0);
		
		/// <summary>
		/// The relative temperature coefficient
		/// </summary>
		public double TempCoeffRel
		{
			get { return m_tempCoeffRel.Value; }
			set { m_tempCoeffRel.Value = value; }
		}
		private VFNumber m_tempCoeffRel = new VFNumber("Relative Temperature Coefficient", 0);
		
		/// <summary>
		/// The absolute temperature coefficient
		/// </summary>
		public double TempCoeffAbs
		{
			get { return m_tempCoeffAbs.Value; }
			set { m_tempCoeffAbs.Value = value; }
		}
		private VFNumber m_tempCoeffAbs = new VFNumber("Absolute Temperature Coefficient", 0);
		
		/// <summary>
		/// The x values
		/// </summary>
		protected VFNumberArray1D m_x = new VFNumberArray1D("X");
		
		/// <summary>
		/// The y values
		/// </summary>
		protected VFNumberArray1D m_y = new VFNumberArray1D("Y");

		/// <summary>
		/// The x values saved from getting calibrated
		/// </summary>
		protected VFNumberArray1D m_xInitial = new VFNumberArray1D("Initial X");

		/// <summary>
		/// The y values saved from getting calibrated
		/// </summary>
		protected VFNumberArray1D m_yInitial = new VFNumberArray1D("Initial Y");

		/// <summary>
		/// Monotony of the x values
		/// </summary>
		private VFInteger m_monotonyX = new VFInteger("X Monotony", (int)(MonotonyType.Increasing));
		
		/// <summary>
		/// Monotony of the y values
		/// </summary>
		private VFInteger m_monotonyY = new VFInteger("Y Monotony", (int)(MonotonyType.NotSpecified));

        #endregion

        #region constructors specific for 1-dim tables
        ////////////////////////////////////////////////////////
        // constructors specific for 1-dim tables
        ////////////////////////////////////////////////////////
		
		/// <summary>
		/// Initializes a new instance of a 1-dimensional cal table for type CalTableType.FLOAT_CAL1
		/// </summary>
		/// <param name="externalCalTableName">external cal table name</param>
		public VFCalTable1dim(string externalCalTableName) : base(externalCalTableName)
		{
			SetupTableType();
		}

		/// <summary>
		/// Initializes a new instance of a 1-dimensional cal table for type CalTableType.FLOAT_CAL1
		/// </summary>
		/// <param name="externalCalTableName">external cal table name</param>
		/// <param name="instrumentManager">instrument manager</param>
		public VFCalTable1dim(string externalCalTableName, VFInstrumentManager instrumentManager) :
            base(externalCalTableName, instrumentManager)
		{
			SetupTableType();
		}

        private void SetupTableType()
        {
            TableType = CalTableType.FLOAT_CAL1;
        }
        #endregion

        #region conversion
        ////////////////////////////////////////////////////////
        // conversion
        ////////////////////////////////////////////////////////

		/// <summary>
		/// Initializes the 1-dim cal table from a string
		/// </summary>
		/// <param name="str">string to initialize the cal table</param>
		/// <returns>true if ok</returns>
		public override bool FromString(string str)
		{
			try
			{
				// clear table
                Clear();
                ClearInitial();
				ClearParameters();

				// split in entries
				string[] entries = VFCalTable.GetEntries(str);
				
				// internal cal table name
				InternalCalTableName = CalTableStringToString(entries[0]);
				// The internal and external names both come from the same first entry of the
				// string.
				ExternalCalTableName = CalTableStringToString(entries[0]);

                // table type
                TableType = (CalTableType)(VFCalTable.CalTableHexToInt(entries[1]));
                // Only the 1-dim basic types are accepted; this stops a 2-dim table string from
                // being read with the 1-dim layout.
                CalTableBasicType basicTableType = VFCalTable.GetCalTableBasicType(TableType);
                if (basicTableType != CalTableBasicType.CalTable1dim)
                {
                    VFLog2.Instance.Log(VFLogSeverityTypeE.Critical,
                        "Cal table type \"{0}\" not supported", TableType.ToString());

                    // wrong cal table type
                    return false;
                }

                // reserved value
                Reserved = VFCalTable.CalTableHexToInt(entries[2]);

                // max size
                MaxSize = VFCalTable.CalTableHexToInt(entries[3]);

				// number of elements
				int countElements = VFCalTable.CalTableHexToInt(entries[4]);
				
				// temperature coefficient parameter
				TempCoeffPar = VFCalTable.CalTableHexToInt(entries[5]);
				
                // Max DAC
                MaxDAC = VFCalTable.CalTableHexToInt(entries[6]);

                // temperature at calibration
				Temperature = CalTableFloatToDouble(entries[7]);

				// relative temperature coefficient
				TempCoeffRel = CalTableFloatToDouble(entries[8]);

				// absolute temperature coefficient
				TempCoeffAbs = CalTableFloatToDouble(entries[9]);
				
				// x values
				int indexFirstXValue = 10;
				// The table string is a flat list: entries 0 to 9 are the header, then
				// countElements x values, then countElements y values, then key:value parameters.
				// With countElements = 3, x sits at 10..12, y at 13..15 and parameters start at
				// 16.
				int indexFirstYValue = indexFirstXValue + countElements;
				for(int i = indexFirstXValue; i < indexFirstYValue; i++)
                {
                    double value = CalTableFloatToDouble(entries[i]);
                    // Each value goes into both the working and the initial arrays, so the initial
                    // table matches the table as it was loaded.
                    m_x.Add(value);
                    m_xInitial.Add(value);
				}
				
				// y values
                int indexAfterLastYValue = indexFirstYValue + countElements;
				for(int i = indexFirstYValue; i < indexAfterLastYValue; i++)
				{
                    // -99 is only a placeholder; every handled type overwrites it, and the default
                    // branch returns before it can be added.
                    double value = -99;
					// How y is decoded depends on the table type. DAC types are hex integers,
					// FLOAT_CAL1 is a float literal. x is always a float.
					switch (TableType)
                    {
                        case CalTableType.DAC_CAL1:
                            value = VFCalTable.CalTableHexToInt(entries[i]);
                            break;
                        case CalTableType.DAC_CAL1_UINT16:
                        case CalTableType.DAC_CAL1_UINT32:
                            value = CalTableHexToUnsignedInt(entries[i]);
                            break;
                        case CalTableType.FLOAT_CAL1:
                            value = CalTableFloatToDouble(entries[i]);
                            break;
                        default:
                            VFLog2.Instance.Log(VFLogSeverityTypeE.Critical,
                                "Cal table type \"{0}\" not yet implemented", TableType.ToString());
                            return false;
                    }
                    m_y.Add(value);
                    m_yInitial.Add(value);
				}
				
                // parameters
                for (int i = indexAfterLastYValue; i < entries.Length; i++)
                {
                    // Each trailing entry is expected to hold a colon. Key and value are taken
                    // from the first two parts of the split.
                    string[] keyValue = entries[i].Split(':');
                    string key = keyValue[0];
                    string value = keyValue[1];
                    m_ParameterList.Add(new VFString(key, value));
                }

                // Monotony is checked only after all values are in, so a failure returns false
                // with the parsed values still stored.
                if (! CheckMonotony())
                {
                    return false;
                }
			}
			catch (Exception e)
			{
				VFLog2.Instance.Log(e);
				VFLog2.Instance.Log(VFLogSeverityTypeE.Critical,
					"Could not initialize cal table from string \"{0}\"",
					str);
				
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// Creates a string that represents the cal table instance
		/// </summary>
		/// <returns>string</returns>
		public override string ToString()
		{
            // An empty table only logs a warning and still produces a header-only string.
            if (Count < 1)
            {
                VFLog2.Instance.Log(VFLogSeverityTypeE.Warning, "Cal table does not contain any elements");
            }

            if (! CheckMonotony())
            {
                return null;
            }
			
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendFormat("(\"{0}\",", InternalCalTableName);
            // Integer header fields are written as lowercase hex in "#H..u" form, e.g. 255 becomes
            // "#Hffu". FromString reads them back with CalTableHexToInt.
            stringBuilder.AppendFormat("#H{0:x}u,", (int)TableType);
            stringBuilder.AppendFormat("#H{0:x}u,", Reserved);
			stringBuilder.AppendFormat("#H{0:x}u,", MaxSize);
			// Count is written as the element count, so FromString can work out where the y values
			// and parameters begin.
			stringBuilder.AppendFormat("#H{0:x}u,", Count);
			stringBuilder.AppendFormat("#H{0:x}u,", TempCoeffPar);
			stringBuilder.AppendFormat("#H{0:x}u,", MaxDAC);
			// Doubles are narrowed to float before writing, so a round trip through this string
			// keeps single precision only.
			stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0}f,", (float)Temperature);
            stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0}f,", (float)TempCoeffRel);
            stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0}f", (float)TempCoeffAbs);
            // All x values are written before all y values, matching the layout FromString
            // expects.
            for (int index = 0; index < Count; index++)
            {
                stringBuilder.AppendFormat(CultureInfo.InvariantCulture, ",{0}f", (float)(m_x[index]));
            }
            for (int index = 0; index < Count; index++)
            {
                double setVal = m_y[index];
                // Each y is range-checked for the current type before it is encoded. The first
                // out-of-range value makes the whole result null.
                if (! CheckRange(setVal))
                {
                    return null;
                }
                switch (TableType)
                {
                    case CalTableType.DAC_CAL1:
                        // DAC_CAL1 y values are rounded to int and written as hex. The UINT types
                        // use the unsigned conversion so values above the int range stay positive.
                        stringBuilder.AppendFormat(",#H{0:x}u", (int)(VFMath.DoubleToInt(setVal)));
                        break;
                    case CalTableType.DAC_CAL1_UINT16:
                    case CalTableType.DAC_CAL1_UINT32:
                        stringBuilder.AppendFormat(",#H{0:x}u", (uint)(VFMath.DoubleToUnsignedInt(setVal)));
                        break;
                    case CalTableType.FLOAT_CAL1:
                        stringBuilder.AppendFormat(CultureInfo.InvariantCulture, ",{0}f", (float)(setVal));
                        break;
                    default:
                        VFLog2.Instance.Log(VFLogSeverityTypeE.Critical,
                            "Cal table type \"{0}\" not yet implemented", TableType.ToString());
                        return null;
                }
            }

			// parameters
            if (m_ParameterList.Count > 0)
            {
                foreach (VFString str in m_ParameterList)
                {
                    stringBuilder.Append("," + str.Name + ":" + str.Value);
                }
            }

            // The string is wrapped as ("name",...) with the closing parenthesis after the
            // parameters.
            stringBuilder.Append(")");

			return stringBuilder.ToString();
		}

        /// <summary>
        /// Exports the calibration table to an ASCII text file
        /// </summary>
        /// <param name="fileName">filename</param>
        /// <returns>true if ok</returns>
        public override bool ExportToTextFile(string fileName)
        {
            try
            {
                // The file layout, one label line followed by one value line, must stay in step
                // with ImportFromTextFile, which reads by position and skips the labels.
                StreamWriter sw = new StreamWriter(fileName);
                
                DateTime timeStamp = DateTime.Now;
                sw.WriteLine(timeStamp.ToString());
                // Exporting also sets this table's TimeStamp to the time written into the file.
                TimeStamp = timeStamp;

                sw.WriteLine("External cal table name:");
                sw.WriteLine(ExternalCalTableName);
                sw.WriteLine("External cal table number:");
                sw.WriteLine(ExternalCalTableNumber.ToString());
                sw.WriteLine("Internal cal table name:");
                sw.WriteLine(InternalCalTableName);

                sw.WriteLine("");
                sw.WriteLine("ID:");
                // The type is written as its number followed by its name in quotes. The importer
                // parses only the first two characters of this line.
                sw.WriteLine(string.Format("{0} (\"{1}\")", (int)(TableType), TableType.ToString()));
                sw.WriteLine("Reserved value:");
                sw.WriteLine(Reserved.ToString());
                sw.WriteLine("Max size:");
                sw.WriteLine(MaxSize.ToString());
                sw.WriteLine("Used size:");
                sw.WriteLine(Count.ToString());
                sw.WriteLine("Temperature coefficient parameter:");
                sw.WriteLine(TempCoeffPar.ToString());
                // This label line holds MaxDAC. The importer reads it by position, so the label
                // text itself is never checked.
                sw.WriteLine("Reserved:");
                sw.WriteLine(MaxDAC.ToString());
                sw.WriteLine("Temperature at calibration:");
                sw.WriteLine(Temperature.ToString());
                sw.WriteLine("Relative temperature coefficient:");
                sw.WriteLine(TempCoeffRel.ToString());
                sw.WriteLine("Absolute temperature coefficient:");
                sw.WriteLine(TempCoeffAbs.ToString());
                sw.WriteLine("");
                sw.WriteLine("Values:");

                for (int i = 0; i < Count; i++)
                {
                    double setVal = m_y[i];
                    if (!CheckRange(setVal))
                    {
                        return false;
                    }
                    switch (TableType)
                    {
                        case CalTableType.DAC_CAL1:
                            // Each value line is "x, y". The importer splits it at the first
                            // comma.
                            sw.WriteLine(string.Format("{0}, {1}", m_x[i], (int)(VFMath.DoubleToInt(setVal))));
                            break;
                        case CalTableType.DAC_CAL1_UINT16:
                        case CalTableType.DAC_CAL1_UINT32:
                            sw.WriteLine(string.Format("{0}, {1}", m_x[i], (uint)(VFMath.DoubleToUnsignedInt(setVal))));
                            break;
                        case CalTableType.FLOAT_CAL1:
                            sw.WriteLine(string.Format("{0}, {1}", m_x[i], setVal));
                            break;
                        default:
                            VFLog2.Instance.Log(VFLogSeverityTypeE.Critical,
                                "Cal table type \"{0}\" not yet implemented", TableType.ToString());
                            return false;
                    }
                }

                // parameters
                sw.WriteLine("");
                sw.WriteLine("Parameters:");
                if (m_ParameterList.Count > 0)
				{
                    foreach (VFString str in m_ParameterList)
					{
						sw.WriteLine(str.Name + ": " + str.Value);
					}
                }

                sw.Close();

                // File rights are changed only after the writer is closed, so the file exists with
                // its full content.
                VFDirectories.ChangeFileRightsToEveryone(fileName);
            }
            catch (Exception e)
            {
                VFLog2.Instance.Log(e);
                VFLog2.Instance.Log(VFLogSeverityTypeE.Critical,
                    "Could not export cal table to text file \"{0}\"", fileName);
                
                return false;
            }

            return true;
        }

        /// <summary>
        /// Importss the calibration table from an ASCII text file
        /// </summary>
        /// <param name="fileName">filename</param>
        /// <returns>true if ok</returns>
        public override bool ImportFromTextFile(string fileName)
        {
            // Working, initial and parameter data are cleared before the file is opened, so a
            // failed import leaves a partly filled or empty table.
            Clear();
            ClearInitial();
			ClearParameters();

            try
            {
                StreamReader sr = new StreamReader(fileName);
                string str = null;

                str = sr.ReadLine();
                DateTime timeStamp = DateTime.Now;
                // If the first line is not a date, the file's last write time is used as the time
                // stamp.
                if (DateTime.TryParse(str, out timeStamp))
                {
                    TimeStamp = timeStamp;
                }
                else
                {
                    TimeStamp = new FileInfo(fileName).LastWriteTime;
                }

                // Each sr.ReadLine() without assignment skips a label or blank line written by
                // ExportToTextFile.
                sr.ReadLine();
                str = sr.ReadLine();
				// The value on the external name line is assigned to Name.
				this.Name = str;

                sr.ReadLine();
                str = sr.ReadLine();
                ExternalCalTableNumber = Convert.ToInt64(str);

                sr.ReadLine();
                str = sr.ReadLine();
                InternalCalTableName = str;

                sr.ReadLine();
                sr.ReadLine();
                str = sr.ReadLine();
                // Only the first two characters are parsed, e.g. "12 (\"...\")" gives 12. For a
                // one-digit ID the trailing space is tolerated by Convert.ToInt32, so this relies
                // on the ID having at most two digits.
                TableType = (CalTableType)Convert.ToInt32(str.Substring(0, 2));
                CalTableBasicType basicTableType = VFCalTable.GetCalTableBasicType(TableType);
                if (basicTableType != CalTableBasicType.CalTable1dim)
                {
                    VFLog2.Instance.Log(VFLogSeverityTypeE.Critical,
                        "Cal table type \"{0}\" not supported", TableType.ToString());

                    // wrong cal table type
                    return false;
                }

                sr.ReadLine();
                str = sr.ReadLine();
                Reserved = Convert.ToInt32(str);

                sr.ReadLine();
                str = sr.ReadLine();
                MaxSize = Convert.ToInt32(str);

                sr.ReadLine();
                str = sr.ReadLine();
                // count is taken from the "Used size" line and decides how many value lines are
                // read. Fewer lines than that make ReadLine return null, and the exception is
                // caught below.
                int count = Convert.ToInt32(str);

                sr.ReadLine();
                str = sr.ReadLine();
                TempCoeffPar = Convert.ToInt32(str);

                sr.ReadLine();
                str = sr.ReadLine();
                MaxDAC = Convert.ToInt32(str);

                sr.ReadLine();
                str = sr.ReadLine();
                Temperature = Convert.ToDouble(str);

                sr.ReadLine();
                str = sr.ReadLine();
                TempCoeffRel = Convert.ToDouble(str);

                sr.ReadLine();
                str = sr.ReadLine();
                TempCoeffAbs = Convert.ToDouble(str);

                sr.ReadLine();
                sr.ReadLine();
                for (int i = 0; i < count; i++)
                {
                    str = sr.ReadLine();
                    // A value line without a comma ends the import with false. Unlike the other
                    // failures, nothing is logged here.
                    int index = str.IndexOf(',');
                    if (index < 0)
                    {
                        return false;
                    }
                    double x = Convert.ToDouble(str.Substring(0, index));
                    m_x.Add(x);
                    // As in FromString, imported values fill both the working and the initial
                    // arrays.
                    m_xInitial.Add(x);
                    double y = Convert.ToDouble(str.Substring(index+1, str.Length - index - 1));
                    m_y.Add(y);
                    m_yInitial.Add(y);
                }

                // parameters
				sr.ReadLine();
                // The parameters section is optional. If the line after the values is missing or
                // is not the "Parameters:" label, no parameters are read.
                str = sr.ReadLine();      
                if  ((null != str) && 
                    (str.Contains("Parameters:")))
                {
                    while (! sr.EndOfStream)
                    {
                        str = sr.ReadLine();
                        // Only lines containing ": " are parameters; blank lines and other lines
                        // are skipped.
                        if ((str != "") &&
                            (str.Contains(": ")))
                        {
                            string[] keyvalue = str.Split(
                                new string[] { ": " }, StringSplitOptions.RemoveEmptyEntries);
                            if (keyvalue.Length >= 2)
                            {
                                // The value is the rest of the line after "key: ", so a value that
                                // itself contains ": " is kept whole.
                                AddParameter(keyvalue[0], str.Replace(keyvalue[0] + ": ", ""));
                            }
                        }
                    }
                }
                
                sr.Close(); 
                
                // Monotony is checked after the reader is closed; on failure the imported data
                // stays in the table.
                if (!CheckMonotony())
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                VFLog2.Instance.Log(e);
                VFLog2.Instance.Log(VFLogSeverityTypeE.Critical,
                    "Could not import cal table from text file \"{0}\"", fileName);
                
                return false;
            }

            return true;
        }

        /// <summary>
		/// Returns a cal table value at a specific index. 
		/// Initial value are joined as well. No distinction is made between internal and initial ones.
		/// </summary>
		/// <param name="i">index</param>
        /// <param name="x">x value</param>
		/// <param name="y">y value</param>
		/// <returns>true if ok</returns>
		public bool Get(int i, out double x, out double y)
		{
            // -99 is returned in x and y when the index is rejected.
            x = -99;
			y = -99;
			
			if (! CheckIndex(i))
			{
				return false;
			}
            x = m_x[i];
			y = m_y[i];
			
			return true;
		}

        /// <summary>
        /// Returns cal table values. 
        /// Initial value are joined as well. No distinction is made between internal and initial ones.
        /// </summary>
        /// <param name="x">array of x values</param>
        /// <param name="y">array of y values</param>
        /// <returns>true if ok</returns>
        public bool Get(out double[] x, out double[] y)
        {
            // Both arrays must be non-empty. The returned arrays are fresh copies, so changing
            // them does not touch the table.
            if ((m_x.Count == 0) || (m_y.Count == 0))
            {
                x = null;
                y = null;
                return false;
            }
            x = new double[m_x.Count];
            y = new double[m_y.Count];
            for (int i = 0; i < m_x.Count; i++)
            {
                x[i] = m_x[i];
                y[i] = m_y[i];
            }
            return true;
        }

        /// <summary>
		/// Returns a cal table value at a specific index
		/// </summary>
		/// <param name="i">index</param>
        /// <param name="x">x value</param>
        /// <param name="y">y value</param>
        /// <returns>true if ok</returns>
        public bool GetInitial(int i, out double x, out double y)
        {
            x = -99;
            y = -99;

            if (!CheckInitialIndex(i))
            {
                return false;
            }
            x = m_xInitial[i];
            y = m_yInitial[i];

            return true;
        }

        /// <summary>
        /// Returns a linearly interpolated cal table y value for a given x value,
        /// using initial cal table values
        /// </summary>
        /// <param name="x">x value</param>
        /// <param name="y">y value</param>
        /// <returns>true if ok</returns>
        public bool GetInitialY(double x, out double y)
        {
            y = -99;

            // special case with only one cal table entry
            if (CountInitial == 1)
            {
                y = m_yInitial[0];
                return true;
            }

            // general case
            int prevIndex = -99;
            int nextIndex = -99;
            if (!VFMath.FindNextNeighbors(
                x, (double[])m_xInitial.Value.ToArray(typeof(double)), out prevIndex, out nextIndex))
            {
                return false;
            }

            // y is interpolated on the straight line through the two neighbouring initial points.
            // The result depends only on the initial table, not on later Set or Append calls.
            if (!VFMath.LinearInterpolation(
                m_xInitial[prevIndex], m_xInitial[nextIndex], x,
                m_yInitial[prevIndex], m_yInitial[nextIndex],
                out y))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns a linearly interpolated cal table x value for a given y value,
        /// using initial cal table values
        /// </summary>
        /// <param name="y">y value</param>
        /// <param name="x">x value</param>
        /// <returns>true if ok</returns>
        public bool GetInitialX(double y, out double x)
        {
            x = -99;

            int prevIndex = -99;
            int nextIndex = -99;
            // Here the roles are swapped: neighbours are searched among the initial y values, so a
            // sensible result needs y to be ordered. Unlike GetInitialY there is no single-entry
            // shortcut.
            if (!VFMath.FindNextNeighbors(
                y, (double[])m_yInitial.Value.ToArray(typeof(double)), out prevIndex, out nextIndex))
            {
                return false;
            }

            if (!VFMath.LinearInterpolation(
                m_yInitial[prevIndex], m_yInitial[nextIndex], y,
                m_xInitial[prevIndex], m_xInitial[nextIndex],
                out x))
            {
                return false;
            }

            return true;
        }

		/// <summary>
		/// Sets a cal table value at a specific index 
		/// </summary>
		/// <param name="i">index</param>
        /// <param name="x">x value</param>
        /// <param name="y">y value</param>
        /// <returns>true if ok</returns>
        public bool Set(int i, double x, double y)
        {
            if (!CheckIndex(i))
            {
                return false;
            }

            // y is range-checked before anything is written, so a rejected y leaves the table
            // unchanged.
            if (!CheckRange(y))
            {
                return false;
            }

            m_x[i] = x;
            m_y[i] = y;

            // Monotony is checked after the write. On failure false is returned, but the new x and
            // y stay in place.
            if (! CheckMonotony())
            {
                return false;
            }

            return true;
        }

		/// <summary>
		/// Inserts a cal table value at a specific index
		/// </summary>
		/// <param name="i">index</param>
        /// <param name="x">x value</param>
        /// <param name="y">y value</param>
        /// <returns>true if ok</returns>
        public bool Insert(int i, double x, double y)
        {
            // CheckIndex requires i < Count, so Insert cannot add at the end (Append does) and
            // cannot insert into an empty table.
            if (!CheckIndex(i))
            {
                return false;
            }

            if (!CheckRange(y))
            {
                return false;
            }

            m_x.Insert(i, x);
            m_y.Insert(i, y);

            // As in Set, an insert that breaks monotony stays in the table while false is
            // returned.
            if (! CheckMonotony())
            {
                return false;
            }

            return true;
        }

		/// <summary>
		/// Appends a cal table value at the end of the cal table
		/// </summary>
        /// <param name="x">x value</param>
        /// <param name="y">y value</param>
        /// <returns>true if ok</returns>
        public bool Append(double x, double y)
        {
            if (!CheckRange(y))
            {
                return false;
            }

            m_x.Add(x);
            m_y.Add(y);

            // A failed monotony check returns false with the appended pair still present.
            if (! CheckMonotony())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Appends a new entry to the calibration table
        /// 
        /// This method implements a special interpolation scheme that is used with ValiFrame calibration tables.
        /// This is used when fixed levels are to be calibrated / used. For instance, phase DACs are calibrated
        /// by predefined phase of INFI / ISI. Assume we are using a level of 1 (=0.1 UI) and we measure 0.105 UI.
        /// The fixed phase DACs have then entries (1.0, 0.105).
        /// Additionally, this means, to set 1.0 UI the phase DAC must be set to the value corresponding to 0.105 UI.
        /// In other words, since the phase DAC is not precisely calibrrated, the phase is set to 1.0 and then then 
        /// the Set() function is called with the value 0.105 UI.
        /// </summary>
        /// <param name="setX">the set x value</param>
        /// <param name="measX">the measured x value</param>
        public bool AppendInterpolatedToSetX(double setX, double measX)
        {
            double m = -99;
            double b = -99;

            if (! GetInitialY(setX, out b))
            {
                return false;
            }
            // b is the initial-table y at setX. When the measured x differs, m is the local slope
            // between setX and measX on the initial table.
            if (setX != measX)
            {
                double yMeasX = -99;
                if (!GetInitialY(measX, out yMeasX))
                {
                    return false;
                }
                // Example: with initial entries on y = 100x, setX = 1.0 and measX = 1.05 give b =
                // 100, yMeasX = 105 and m = 100.
                m = (yMeasX - b) / (measX - setX);
            }
            else
            {
                // When set and measured x are equal there is no offset to correct, so the appended
                // y is just b.
                m = 0;
            }
            // The result is b mirrored against the measured offset. In the example, 100 - 0.05 *
            // 100 = 95, which equals 2*b - yMeasX. The pair (setX, 95) is appended.
            double yAppended = b - (measX - setX) * m;
            if (! Append(setX, yAppended))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Appends a new entry to the calibration table
        /// 
        /// This method implements a special interpolation scheme that is used with ValiFrame calibration tables.
        /// This is used only for delay line which lack a resolution-lace. 
        /// As an example assume 5 DAC of delay from 1n to 4.7 UI (linear). Then this function will make it
        /// (x=5=measured DAC, y=4.7).
        /// </summary>
        /// <param name="setX">the set x value</param>
        /// <param name="measX">the measured x value</param>
        public bool AppendInterpolatedToMeasX(double setX, double measX)
        {
            double y = -99;
            // The y is looked up at the set x in the initial table but stored under the measured
            // x. For example, setX = 5 with initial y 4.7 and measX = 5.2 appends (5.2, 4.7).
            if (!GetInitialY(setX, out y))
            {
                return false;
            }
            if (!Append(measX, y))
            {
                return false;
            }
            return true;
        }

		/// <summary>
		/// Removes the cal table value at a specific index
		/// </summary>
		/// <param name="i">index</param>
		/// <returns>true if ok</returns>
		public bool RemoveAt(int i)
		{
			if (! CheckIndex(i))
			{
				return false;
			}

            // Only the working table is affected; the initial arrays keep their entry.
            m_x.RemoveAt(i);
			m_y.RemoveAt(i);

			return true;
		}

        /// <summary>
		/// Clears the internal cal table
		/// </summary>
        public override void Clear()
        {
            m_x.Clear();
            m_y.Clear();
        }

        /// <summary>
        /// Clears the initial cal table
        /// </summary>
        public void ClearInitial()
        {
            m_xInitial.Clear();
            m_yInitial.Clear();
        }

		/// <summary>
		/// Returns the number of values
		/// </summary>
        public int Count
        {
            get { return m_x.Count; }
		}

        /// <summary>
        /// Returns the number of initial values
        /// </summary>
        public int CountInitial
        {
            get { return m_xInitial.Count; }
        }

		/// <summary>
		/// Checks the index for plausibility
		/// </summary>
		/// <param name="i">index</param>
		/// <returns>true if ok</returns>
		public bool CheckIndex(int i)
		{
			if ((i < 0) || (i >= this.Count))
			{
				VFLog2.Instance.Log(VFLogSeverityTypeE.Critical,
					"Index {0} out of range (0...{1})", i, this.Count-1);
				return false;
			}
			return true;
		}

        /// <summary>
        /// Checks the index for plausibility for initial values
        /// </summary>
        /// <param name="i">index</param>
        /// <returns>true if ok</returns>
        private bool CheckInitialIndex(int i)
        {
            if ((i < 0) || (i >= this.CountInitial))
            {
                VFLog2.Instance.Log(VFLogSeverityTypeE.Critical,
                    "Index {0} out of range (0...{1})", i, this.CountInitial - 1);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the monotony type of the x values
        /// </summary>
        public MonotonyType MonotonyX
        {
            get { return (MonotonyType)m_monotonyX.Value; }
            set { m_monotonyX.Value = (int)value; }
        }

        /// <summary>
        /// Returns the monotony type of the y values
        /// </summary>
        public MonotonyType MonotonyY
        {
            get { return (MonotonyType)m_monotonyY.Value; }
            set { m_monotonyY.Value = (int)value; }
        }

        /// <summary>
        /// Checks for the specified y monotony type
        /// </summary>
        /// <returns>true if ok</returns>
        public override bool CheckMonotony()
        {
            // Only the working arrays are checked; the initial arrays have their own check below.
            return InternalCheckMonotony(Count, m_x, m_y);
        }

        public override bool CheckInitialMonotony()
        {
            return InternalCheckMonotony(CountInitial, m_xInitial, m_yInitial);
        }

        private bool InternalCheckMonotony(int count, VFNumberArray1D x,VFNumberArray1D y)
        {
            // Tables with zero or one entry always pass, because no order can be broken.
            if (count > 1)
            {
                // x is required to be increasing by default (see m_monotonyX). y is only checked
                // when MonotonyY has been set to something other than NotSpecified.
                if (MonotonyX != MonotonyType.NotSpecified)
                {
                    MonotonyType monotony = MonotonyType.None;
                    int failedIndex = -1;
                    // If GetMonotony itself fails, the check fails without a message from this
                    // method.
                    if (!VFMath.GetMonotony((double[])(x.Value.ToArray(typeof(double))),
                        out monotony, out failedIndex))
                    {
                        return false;
                    }

                    // The detected monotony must equal the configured one exactly.
                    if (monotony != MonotonyX)
                    {
                        VFLog2.Instance.Log(VFLogSeverityTypeE.Critical,
                            "Cal table x values show an unexpected monotonic behavior");
                        return false;
                    }
                }
                if (MonotonyY != MonotonyType.NotSpecified)
                {
                    MonotonyType monotony = MonotonyType.None;
                    int failedIndex = -1;
                    if (!VFMath.GetMonotony((double[])(y.Value.ToArray(typeof(double))),
                        out monotony, out failedIndex))
                    {
                        return false;
                    }

                    if (monotony != MonotonyY)
                    {
                        VFLog2.Instance.Log(VFLogSeverityTypeE.Critical,
                            "Cal table y values show an unexpected monotonic behavior");
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Checks the range of an y value
        /// </summary>
        /// <param name="y">y value</param>
        /// <returns>true if ok</returns>
        private bool CheckRange(double y)
        {
            switch (TableType)
            {
                case CalTableType.DAC_CAL1:
                    // DAC_CAL1 values must fit a signed 16-bit range and must not exceed MaxDAC.
                    // Negative values pass with only a warning.
                    if ((y > 32767) || (y < -32768))
                    {
                        VFLog2.Instance.Log(VFLogSeverityTypeE.Critical,
                            "Cal table element y = {0} out of absolute range (-32768...32767)", y);
                        return false;
                    }
                    if (y > MaxDAC)
                    {
                        VFLog2.Instance.Log(VFLogSeverityTypeE.Critical,
                            "Cal table element y = {0} exceeds max DAC value {1}", y, MaxDAC);
                        return false;
                    }
                    if (y < 0)
                    {
                        VFLog2.Instance.Log(VFLogSeverityTypeE.Warning,
                            "Cal table element y = {0} negative", y);
                    }
                    break;
                case CalTableType.DAC_CAL1_UINT16:
                    if ((y > 65535) || (y < 0))
                    {
                        VFLog2.Instance.Log(VFLogSeverityTypeE.Critical,
                            "Cal table element y = {0} out of absolute range (0...65535)", y);
                        return false;
                    }
                    // For UINT16, MaxDAC is an absolute upper value.
                    if (y > MaxDAC)
                    {
                        VFLog2.Instance.Log(VFLogSeverityTypeE.Critical,
                            "Cal table element y = {0} exceeds max DAC value {1}", y, MaxDAC);
                        return false;
                    }
                    break;
                case CalTableType.DAC_CAL1_UINT32:
                    if ((y > 4294967295) || (y < 0))
                    {
                        VFLog2.Instance.Log(VFLogSeverityTypeE.Critical,
                            "Cal table element y = {0} out of absolute range (0...4294967295)", y);
                        return false;
                    }
                    // For UINT32, MaxDAC is a bit count, not a value. MaxDAC = 12 gives (1 << 12)
                    // - 1 = 4095.
                    UInt64 maxDAC = (((UInt64)(1)) << MaxDAC) - 1;
                    if (y > maxDAC)
                    {
                        VFLog2.Instance.Log(VFLogSeverityTypeE.Critical,
                            "Cal table element y = {0} exceeds max DAC value {1}", y, maxDAC);
                        return false;
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Copies the calibration table to the initial cal table
        /// </summary>
        public override void CopyToInitialCalTable()
        {
            // The initial arrays are cleared first so the copy replaces them instead of adding to
            // them.
            ClearInitial();
			m_x.CopyTo(m_xInitial);
            m_y.CopyTo(m_yInitial);
        }

        public override bool ContainsData()
        {
            // Data is present only when both x and y hold entries.
            return ((m_x.Count > 0) && (m_y.Count > 0));
        }

        public override bool ContainsInitialData()
        {
            return ((m_xInitial.Count > 0) && (m_yInitial.Count > 0));
        }

        /// <summary>
        /// Returns the minimum x value with valid initial data
        /// </summary>
        /// <param name="minX">min x value</param>
        /// <returns>true if there are valid initial data</returns>
        public bool GetMinX(out double minX)
        {
            // minX stays at double.MaxValue when no valid point is found; the false return signals
            // this.
            minX = double.MaxValue;
            bool atLeatOneValidPoint = false;
            // The loop runs over the working Count but reads initial entries. Indices past
            // CountInitial are rejected by GetInitial, which logs them, and are skipped.
            for (int index = 0; index < this.Count; index++)
            {
                double x, y;
                if (GetInitial(index, out x, out y))
                {
                    atLeatOneValidPoint = true;
                    if (x < minX)
                    {
                        minX = x;
                    }
                }
            }
            return atLeatOneValidPoint;
        }

        /// <summary>
        /// Returns the maximum x value with valid initial data
        /// </summary>
        /// <param name="maxX">max x value</param>
        /// <returns>true if there are valid initial data</returns>
        public bool GetMaxX(out double maxX)
        {
            // maxX stays at double.MinValue when no valid point is found.
            maxX = double.MinValue;
            bool atLeatOneValidPoint = false;
            for (int index = 0; index < this.Count; index++)
            {
                double x, y;
                if (GetInitial(index, out x, out y))
                {
                    atLeatOneValidPoint = true;
                    if (x > maxX)
                    {
                        maxX = x;
                    }
                }
            }
            return atLeatOneValidPoint;
        }

        /// <summary>
        /// Returns the minimum y value with valid initial data
        /// </summary>
        /// <param name="minY">min y value</param>
        /// <returns>true if there are valid initial data</returns>
        public bool GetMinY(out double minY)
        {
            minY = double.MaxValue;
            bool atLeatOneValidPoint = false;
            for (int index = 0; index < this.Count; index++)
            {
                double x, y;
                if (GetInitial(index, out x, out y))
                {
                    atLeatOneValidPoint = true;
                    if (y < minY)
                    {
                        minY = y;
                    }
                }
            }
            return atLeatOneValidPoint;
        }

        /// <summary>
        /// Returns the maximum y value with valid initial data
        /// </summary>
        /// <param name="maxY">max  value</param>
        /// <returns>true if there are valid initial data</returns>
        public bool GetMaxY(out double maxY)
        {
            maxY = double.MinValue;
            bool atLeatOneValidPoint = false;
            for (int index = 0; index < this.Count; index++)
            {
                double x, y;
                if (GetInitial(index, out x, out y))
                {
                    atLeatOneValidPoint = true;
                    if (y > maxY)
                    {
                        maxY = y;
                    }
                }
            }
            return atLeatOneValidPoint;
        }

        #endregion
	};
};
