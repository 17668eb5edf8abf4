/*
 * Declares the database operations the rest of the program relies on: looking up and registering
 * products and their properties, recording stations and their instruments, storing runtime,
 * sequence and procedure results, and reading back a product's procedure history with its table
 * data. Most calls report success through a bool and return data through ref or out parameters or
 * a DataTable. VFProductDataBase forwards these calls to a remote application server, while
 * VFOfflineDataBase answers with fixed or empty values and keeps nothing.
 */
using System;
using System.Data;

using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.Data;


namespace TelbeRen.ValiFrame.DataBase
{
    public interface IVFDataBase
    {
        bool GetProductFromProductNumberSerialNumber(ref VFProductInfo product);
        bool InsertStation(int stationID, string stationName, string[] serialNumbersFromInstruments);
        string GetProductDescriptionFromProductNumber(string number);


        DataTable GetProductInfosFromProductID(int productID);
        bool UpdateStation();

        /// <summary>
        /// The product is passed by ref so the implementation can write identifiers into it; the
        /// offline one sets ProductID and ProductionID to 1.
        /// </summary>
        bool RegisterProduct(ref VFProductInfo product);

        DataTable GetDUTIDsFromProductNumber(string productNumber);
        string[] GetAllProductNumbers();

        bool UpdateProduct(ref VFProductInfo product);

        bool ReplaceMasterSequence(VFProduct product);

        bool StoreRuntimeInfo(ref VFRuntimeInfo runtimeInfo);
        bool StoreSequenceInfo(ref VFSequenceInfo sequenceInfo);
        /// <summary>
        /// The remote implementation writes the id it gets from the server onto
        /// procedureResult.ProcedureResultID.
        /// </summary>
        bool StoreProcedureResult(ref VFProcedureResult procedureResult);
        bool UpdateProcedureResultComment(int procedureResultID, string comment);

        bool GetProductProceduresHistory(VFProductInfo product, int[] procedureIDList, out VFProcedureResult[] procedureResultList);
        bool GetTableDataList(int procedureResultID, out VFTableData[] tableDataList);
        bool GetProcedureLog(int procedureResultID);
        bool UpdateInstrumentCalibrations(ref IVFInstrument instrument, DateTime date);
        bool UpdateProcedureResultValue(int procedureResultID, ProcedureResultType procedureResultType);

        bool GetInstrumentsFromStationID(int stationID, out string[] productNumberList, out string[] serialNumberList);
        bool GetProductFromProductID(ref VFProductInfo productInfo);
        bool UpdateProductProperties(VFProductInfo productInfo);
        bool GetProductPropertiesFromProductID(int productID, out DataTable table);
        bool SaveProductProperty(int productID, string name, string value);

        bool ShowProcedureResultTableDatas(int procedureResultID);
        bool DoQuery(string queryCommand, out DataTableCollection dataTableCollection);
    }

}
