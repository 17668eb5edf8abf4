using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.DatabaseApplicationServer.Serialization;
using System;
using System.Data;

namespace TelbeRen.ValiFrame.DatabaseApplicationServer
{
    /// <summary>
    /// Contract the server uses for all database reads and writes of products, stations, sequences,
    /// runtime info and procedure results.
    /// </summary>
    public interface IDataBaseAccess
    {
        /// <summary>
        /// Don't use this method anymore. Use the other RegisterProduct method which uses
        /// the VFProductInfo.Properties field to store the product information.
        /// </summary>
        /// <param name="product"></param>
        /// <returns></returns>
        bool RegisterProduct(ref VFProductInfo product);

        /// <summary>
        /// Stores the product settings string along with the product information; the ref parameter
        /// lets the implementation return updated product data.
        /// </summary>
        bool RegisterProduct(ref VFProductInfo product, string productSettings);

        /// <summary>
        /// Use this method to update the product information
        /// </summary>
        /// <param name="product"></param>
        /// <returns></returns>
        bool UpdateProduct(ref VFProductInfo product);

        bool UpdateProduct(ref VFProductInfo product,string productStettings);
     
        /// <summary>
        /// If the result contains table data which are images, call the overloaded method GetTableDataList
        /// which has four parameters in order to add them to the table data.
        /// </summary>
        /// <param name="procedureResultID"></param>
        /// <param name="tableDataList"></param>
        /// <returns></returns>
        bool GetTableDataList(int procedureResultID, out byte[][] tableDataList);

        /// <summary>
        /// Returns images for image table data separately, one set per table data entry.
        /// </summary>
        bool GetTableDataList(int procedureResultID, out byte[][] tableDataList, out byte[][][] images);

        void ConnectToDataBase();

        /// <summary>
        /// The two output arrays are parallel, so the same index refers to one instrument.
        /// </summary>
        void GetInstrumentsFromStationID(int stationID, out string[] productNumberList, out string[] serialNumberList);

        void StoreSequenceInfo(ref VFSequenceInfo sequenceInfo);

        void StoreRuntimeInfo(ref VFRuntimeInfo runtimeInfo);

        /// <summary>
        /// If the result contains table data which are images, call the overloaded method StoreProcedureResult
        /// which has four parameters in order to add them to the table data.
        /// </summary>
        /// <param name="result"></param>
        /// <param name="ProcedureResultID"></param>
        void StoreProcedureResult(ref byte[][] result, out int ProcedureResultID);

        /// <summary>
        /// imageBuffer holds the images for all table data one after another, and
        /// imagesPerTableData tells how many belong to each table data in order.
        /// </summary>
        void StoreProcedureResult(ref byte[][] result, out int ProcedureResultID, ref byte[][] imageBuffer,int[] imagesPerTableData);
        /// <summary>
        /// The instrument serial numbers link existing instruments to the station.
        /// </summary>
        void InsertStation(int stationID, String stationName, String[] serialNumbersFromInstruments);
       
        /// <summary>
        /// If the result data contains table data which are images, call the overloaded method
        /// GetProductProceduresHistory which returns images.
        /// </summary>
        /// <param name="product"></param>
        /// <param name="procedureIDList"></param>
        /// <param name="procedureResultList"></param>
        /// <param name="imagesForTableData"></param>
        void GetProductProceduresHistory(VFProductInfo product, int[] procedureIDList, out byte[][][] procedureResultList, out byte[][][][] imagesForTableData);

        /// <summary>
        /// Each station comes with its instruments and measured procedures filled through the
        /// station setters.
        /// </summary>
        void GetAvailableStations(out VFSStation[] stations);

        /// <summary>
        /// Don't use this method anymore. Use GetZippedImagesFromTableDataIDDataTable instead.
        /// </summary>
        /// <param name="tableDataID"></param>
        /// <returns></returns>
        byte[][] GetZippedImagesFromTableDataID(int tableDataID);

        /// <summary>
        /// Returns the zipped images as a DataTable instead of a jagged byte array.
        /// </summary>
        DataTable GetZippedImagesFromTableDataIDDataTable(int tableDataID);

        void SaveProductProperty(int productID, String name, String value);
        DataTable GetProductPropertiesFromProductID(int productID);

        string[] GetAllProductNumbers();

        /// <summary>
        /// Use this method to get the product IDs for the given product number.
        /// </summary>
        /// <param name="productNumber"></param>
        /// <returns></returns>
        DataTable GetDUTIDsFromProductNumber(string productNumber);

        string GetProductDescriptionFromProductNumber(string number);
        
    }
}
