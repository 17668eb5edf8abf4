/*
 * Stands in for the product database when no server is used. Most queries answer with empty
 * tables, empty arrays, an empty string or null outputs, and store and update calls return true
 * without keeping anything. RegisterProduct is the one call that changes its input, giving every
 * product the same fixed identifiers. Because nothing is stored, history and table queries never
 * return data that was stored earlier through this class.
 */
using System;
using System.Data;

using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.DatabaseApplicationServer.Serialization;
using TelbeRen.ValiFrame.Instruments;

namespace TelbeRen.ValiFrame.DataBase
{
    public class VFOfflineDataBase : VFObject , IVFDataBase
    {
		/// <summary>
		/// Only the display name is passed to VFObject; unlike the remote database, no config file
		/// is read and no connection is made.
		/// </summary>
		public VFOfflineDataBase() : base("Offline Database")
        {
        }

        #region IDataBase Members

        public string GetProductDescriptionFromProductNumber(string number)
        {
            return "";
        }

        public DataTable GetProductInfosFromProductID(int productID)
        {
            return new DataTable();
        }

        public DataTable GetDUTIDsFromProductNumber(string productNumber)
        {
            return new DataTable();
        }

        public string[] GetAllProductNumbers()
        {
            return new string[0];
        }

        /// <summary>
        /// Returns true without changing product, so the caller's fields stay exactly as they were
        /// passed in.
        /// </summary>
        public bool GetProductFromProductNumberSerialNumber(ref VFProductInfo product)
        {
            return true;
        }

        public bool InsertStation()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public bool UpdateStation()
        {
            throw new Exception("The method or operation is not implemented.");
        }


        /// <summary>
        /// Every product registered here gets ProductID 1 and ProductionID 1, so products
        /// registered through this class all share the same identifiers.
        /// </summary>
        public bool RegisterProduct(ref VFProductInfo productInfo)
        {
            productInfo.ProductID = 1;
            productInfo.ProductionID = 1;
            return true;
        }

        public bool UpdateProduct(ref VFProductInfo productInfo)
        {
            return true;
        }

        public bool ReplaceMasterSequence(VFProduct product)
        {
            return true;
        }

        public bool StoreRuntimeInfo(ref VFRuntimeInfo runtimeInfo)
        {
            return true;
        }

        public bool StoreSequenceInfo(ref VFSequenceInfo sequenceInfo)
        {
            return true;
        }

        public bool StoreProcedureResult(ref VFProcedureResult procedureResult)
        {
            return true;
        }

        public bool UpdateProcedureResultComment(int procedureResultID, string comment)
        {
            return true;
        }


        public bool GetProductProceduresHistory(VFProductInfo product, int[] procedureIDList, out VFProcedureResult[] procedureResultList)
        {
            // The out list is set to null, not to an empty array, even though the call reports
            // success, so callers must null-check it before iterating.
            procedureResultList = null;
            return true;
        }


        public bool GetTableDataList(int procedureResultID, out VFTableData[] tableDataList)
        {
            // As with the history query, success comes with a null array rather than an empty one.
            tableDataList = null;
            return true;
        }

        public bool GetProcedureLog(int procedureResultID)
        {
            return true;
        }

        public bool UpdateInstrumentCalibrations(ref IVFInstrument instrument, DateTime date)
        {
            return true;
        }

        public bool UpdateProcedureResultValue(int procedureResultID, ProcedureResultType procedureResultType)
        {
            return true;
        }

        public bool GetInstrumentsFromStationID(int stationID, out string[] productNumberList, out string[] serialNumberList)
        {
            // Both out arrays are set to null while true is returned, so callers indexing them
            // must check for null first.
            productNumberList = null;
            serialNumberList = null;
            return true;
        }

        public bool GetProductFromProductID(ref VFProductInfo productInfo)
        {
            return true;
        }

        public bool UpdateProductProperties(VFProductInfo productInfo)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public bool GetProductProperties(VFProductInfo productInfo)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public bool ShowProcedureResultTableDatas(int procedureResultID)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public bool DoQuery(string queryCommand, out DataTableCollection dataTableCollection)
        {
            throw new Exception("The method or operation is not implemented.");
        }


        

        #endregion

       

        public bool InsertStation(int stationID, string stationName, string[] serialNumbersFromInstruments)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void GetAvailableStations(out VFSStation[] stations)
        {
            // This yields a one-element array whose only entry is null, not an empty array, so a
            // caller looping over it meets a null station.
            stations = new VFSStation[1];
        }

        public bool GetProductPropertiesFromProductID(int productID, out System.Data.DataTable table)
        {
            // The output is a new empty table and the result is true, so a caller sees a product
            // with no properties rather than a failure.
            table = new System.Data.DataTable();
            return true;
        }

        public bool SaveProductProperty(int productID, string name, string value)
        {
            // The property is not stored anywhere, so reading it back through
            // GetProductPropertiesFromProductID returns an empty table.
            return true;
        }
    }
}
