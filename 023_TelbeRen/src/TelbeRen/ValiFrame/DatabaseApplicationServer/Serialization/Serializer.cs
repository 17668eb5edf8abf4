/*
 * Converts procedure results to and from a jagged byte-array layout, and defines serializable
 * classes that describe stations, instruments, procedures, products and results. For each result,
 * slot 0 of its inner array holds the VFProcedureResult's own binary form, and slots 1 onward hold
 * one entry per VFTableData in its ResultData, in list order. SerializeResultList produces this
 * layout and passes each table data through VFZip.CompressStream. DeserializeBinaryData rebuilds
 * results from the layout, adding table data in slot order. VFSResult keeps one inner array and
 * goes through DeserializeBinaryData whenever its result is requested.
 */
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Sequence;
using ICSharpCode;
using System;
using System.IO;

namespace TelbeRen.ValiFrame.DatabaseApplicationServer.Serialization {
    public static class Serializer {
        /// <summary>
        /// The outer index selects a result and the inner index selects a slot. Every inner array
        /// needs at least one element, because slot 0 is read without a check. For example, an
        /// inner array of length 3 yields one result with two table data entries added. An empty
        /// outer array returns an empty result array.
        /// </summary>
        public static VFProcedureResult[] DeserializeBinaryData(byte[][][] binaryData) {
            VFProcedureResult[] res = new VFProcedureResult[binaryData.Length];
            
            for (int ii = 0; ii < res.Length; ii++) {
                MemoryStream ms = new MemoryStream();
                ms.Write(binaryData[ii][0], 0, binaryData[ii][0].Length);
                ms.Flush();
                // Rewinding is needed because Write leaves the position at the end of the copied
                // bytes, where LoadBinaryFrom would find nothing to read.
                ms.Seek(0, SeekOrigin.Begin);
                // The result is created with an empty name and then loaded from the stream.
                res[ii] = new VFProcedureResult("");
                res[ii].LoadBinaryFrom(ms);
                ms.Close();

                for (int jj = 1; jj < binaryData[ii].Length; jj++) {
                    // A fresh VFTableData is built for every slot, always with the same
                    // constructor arguments, before its bytes are loaded.
                    VFTableData tableData = new VFTableData("", false,true);

                    ms = new MemoryStream();
                    ms.Write(binaryData[ii][jj], 0, binaryData[ii][jj].Length);
                    ms.Flush();
                    ms.Seek(0, SeekOrigin.Begin);
                    tableData.LoadBinaryFrom(ms);
                    ms.Close();

                    
                    // Table data are appended only after loading, so ResultData ends up in the
                    // same order as slots 1, 2, and so on.
                    res[ii].ResultData.Add(tableData);
                }

            }

            return res;
        }

        /// <summary>
        /// Builds one inner array per result, with ResultData.Count + 1 slots. For example, a
        /// result holding two table data gives an inner array of length 3. The output has the same
        /// outer length as the input list.
        /// </summary>
        public static byte[][][] SerializeResultList(VFProcedureResult[] list)
        {
            byte[][][] processedData = new byte[list.Length][][];
            for (int i = 0; i < list.Length; i++)
            {
                MemoryStream ms = new MemoryStream();
                list[i].SaveBinaryTo(ms);
                ms.Seek(0, SeekOrigin.Begin);

                // index counts the table data stored so far. Each one goes into slot index + 1
                // because slot 0 belongs to the result itself.
                int index = 0;
                processedData[i] = new byte[list[i].ResultData.Count + 1][];
                // GetBuffer hands over the stream's underlying array rather than a copy made with
                // ToArray.
                processedData[i][0] = ms.GetBuffer();
                ms.Close();
                foreach (VFTableData tableData in list[i].ResultData)
                {
                    ms = new MemoryStream();
                    tableData.SaveBinaryTo(ms);
                    // Each table data is passed through VFZip.CompressStream before it is stored,
                    // whereas slot 0 is stored exactly as SaveBinaryTo wrote it.
                    MemoryStream stream = VFZip.CompressStream(ms);
                    processedData[i][index + 1] = stream.GetBuffer();
                    ms.Close();
                    stream.Close();
                    index++;
                }
            }

            return processedData;
        }
    }
    
    /// <summary>
    /// Serializable holder for one procedure result's identifiers, outcome, start time, duration,
    /// log text, comment, product and serial numbers, and result objects. Every property is a plain
    /// get/set with no validation.
    /// </summary>
    [Serializable]
    public class SProcedureResult
    {
        private int m_procedureResultID;
        private int m_sequencesID;
        private int m_procedureID;
        private String m_procedureResultName;
        private ProcedureResultType m_result;
        private DateTime m_start;
        private TimeSpan m_duration;
        private String m_LogData;
        private String m_comment;
        private String m_SerialNumber;
        private String m_ProductNumber;
        private VFObjectList m_Result;


        public int ProcedureResultID
        {
            get { return m_procedureResultID; }
            set { this.m_procedureResultID = value; }
        }

        public int SequenceID
        {
            get { return m_sequencesID; }
            set { this.m_sequencesID = value; }
        }

        public int ProcedureID
        {
            get { return m_procedureID; }
            set { this.m_procedureID = value; }
        }

        public String ProcedureResultName
        {
            get { return m_procedureResultName; }
            set { this.m_procedureResultName = value; }
        }

        public ProcedureResultType ProcedureResult
        {
            get { return m_result; }
            set { this.m_result = value; }
        }

        public DateTime StartTime
        {
            get { return m_start; }
            set { this.m_start = value; }
        }

        public TimeSpan ProcedureDuration
        {
            get { return m_duration; }
            set { this.m_duration = value; }
        }

        public String ProcedurLogData
        {
            get { return m_LogData; }
            set { this.m_LogData = value; }
        }

        public String Comment
        {
            get { return m_comment; }
            set { this.m_comment = value; }
        }

        public String SerialNumber
        {
            get { return m_SerialNumber; }
            set { this.m_SerialNumber = value; }
        }

        public String ProductNumber
        {
            get { return m_ProductNumber; }
            set { this.m_ProductNumber = value; }
        }

        public VFObjectList ResultData
        {
            get { return m_Result; }
            set { this.m_Result = value; }
        }
        
    }

    /// <summary>
    /// Serializable description of one instrument. The next calibration date is kept as a string,
    /// not a DateTime.
    /// </summary>
    [Serializable]
    public class VFSInstrument 
    {
        String m_serialNumber;
        String m_productNumber;
        String m_desciption;
        String m_nextCalibrationDate;

        #region properties
        public String SerialNumber
        {
            get { return m_serialNumber; }
            set { m_serialNumber = value; }
        }

        public String ProductNumber
        {
            get { return m_productNumber; }
            set { m_productNumber = value; }
        }

        public String Description
        {
            get { return m_desciption; }
            set { m_desciption = value; }
        }

        public String NextCalibrationDate
        {
            get { return m_nextCalibrationDate; }
            set { m_nextCalibrationDate = value; }
        }

        #endregion
    }

    /// <summary>
    /// Serializable record of a procedure's id and name, together with the products tested under
    /// it. The tested-DUT array is exposed through get/set methods, stays null until it is set, and
    /// is stored as given.
    /// </summary>
    [Serializable]
    public class VFSProcedure 
    {
        int m_procedureID = 0;
        string m_procedureName;

        VFSProduct[] m_testedDUTs = null;
        #region properties
        public int ProcedureID
        {
            get { return this.m_procedureID; }
            set { this.m_procedureID = value; }
        }

        public String ProcedureName
        {
            get { return m_procedureName; }
            set { m_procedureName = value; }
        }

        #endregion

        #region TestedDUTs
        public VFSProduct[] getTestedDUTs()
        {
            return this.m_testedDUTs;
        }

        public void setTestedDUTs(VFSProduct[] testedDUTs)
        {
            this.m_testedDUTs = testedDUTs;
        }

        #endregion


    }

    /// <summary>
    /// Serializable record of one product. Its creation date is a string, and its tested results
    /// stay null until setTestedResults is called.
    /// </summary>
    [Serializable]
    public class VFSProduct 
    {
        string m_SerialNumber;
        string m_ProductNumber;
        string m_Options;
        string m_CreationDate;
        string m_Comment;

        VFSResult[] m_testedResults = null;
        #region properties
        public String SerialNumber
        {
            get { return m_SerialNumber; }
            set { m_SerialNumber = value; }
        }

        public String ProductNumber
        {
            get { return m_ProductNumber; }
            set { m_ProductNumber = value; }
        }

        public String CreationDate
        {
            get { return m_CreationDate; }
            set { m_CreationDate = value; }
        }

        public String Comment
        {
            get { return m_Comment; }
            set { m_Comment = value; }
        }
        #endregion

        #region methods

        public VFSResult[] getTestedResults()
        {
            return this.m_testedResults;
        }

        public void setTestedResults(VFSResult[] results)
        {
            this.m_testedResults = results;
        }
        #endregion

        public String Options
        {
            get { return m_Options; }
            set { m_Options = value; }
        }
    }

    /// <summary>
    /// Holds a single inner array in the slot layout used by Serializer: the result at slot 0 and
    /// table data after it.
    /// </summary>
    [Serializable]
    public class VFSResult    
    {
        byte[][] m_ResultData;

        public void setResult(byte[][] result)
        {
            this.m_ResultData = result;
        }

        /// <summary>
        /// Wraps the stored array in a one-element outer array so that DeserializeBinaryData can be
        /// reused, then returns that call's only result. setResult must have been given at least
        /// one slot beforehand.
        /// </summary>
        public VFProcedureResult getResult()
        {
            byte[][][] binData = new byte[1][][];
            binData[0] = this.m_ResultData;
            return Serializer.DeserializeBinaryData(binData)[0];
        }
    }

    /// <summary>
    /// Top of the nesting: a station's name and id, its instruments, and its measured procedures,
    /// each of which lists tested products and their results. Both arrays default to null.
    /// </summary>
    [Serializable]
    public class VFSStation
    {
        String m_name;
        int m_ID = 0;
        VFSInstrument[] m_StationInstruments = null;
        VFSProcedure[] m_procedures = null;

        #region properties
        public String Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public int StationID
        {
            get { return m_ID; }
            set { m_ID = value; }
        }
        #endregion

        #region methods
        public VFSProcedure[] getMeasuredProcedures()
        {
            return this.m_procedures;
        }

        public void setMeasuredProcedures(VFSProcedure[] procedures)
        {
            this.m_procedures = procedures;
        }

        public VFSInstrument[] getStationInstruments()
        {
            return this.m_StationInstruments;
        }

        public void setStationInstruments(VFSInstrument[] stationInstruments)
        {
            this.m_StationInstruments = stationInstruments;
        }
        #endregion
    }
}
