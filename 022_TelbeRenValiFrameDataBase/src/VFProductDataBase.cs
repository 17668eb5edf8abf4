/*
 * Connects the client to a remote database application server through .NET Remoting and forwards
 * database calls to it. The constructor publishes the module version, points the url lines of the
 * client config file at the configured server address, applies that file as the remoting
 * configuration, and creates a DataBaseAccessor that must turn out to be a transparent proxy; it
 * then asks the server to connect to the database and sets seven-day lease times. Storing a
 * procedure result packs the result, each table's data and each table's PNG images (zipped) into
 * jagged byte arrays. Reading history or table lists unpacks the same layout and saves each
 * received image to a temp file that the table then refers to by path.
 */
using System;
using System.Collections;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Messaging;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

using System.Data;

using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.Data;

using TelbeRen.ValiFrame.DatabaseApplicationServer.Serialization;
using TelbeRen.ValiFrame.DatabaseApplicationServer.RemoteObject;
using TelbeRen.ValiFrame.Instruments;



namespace TelbeRen.ValiFrame.DataBase
{
    public class VFProductDataBase : VFObject , IVFDataBase
    {
        /// <summary>
        /// This is the remoting proxy for the application server. It is set once in the constructor
        /// and used by every forwarding method, so no method works if the constructor threw.
        /// </summary>
        private DataBaseAccessor m_AppServer;

        private VFString m_ApplicationServer = new VFString("ApplicationServerHostname", "127.0.0.1:8082");

        /// <summary>
        /// This component record publishes the module's version and holds the server-address
        /// setting.
        /// </summary>
        private VFComponentClass m_comp = new VFComponentClass("Database");


        public VFProductDataBase():base("Product Database")
        {
            m_comp.SetVersion(1, 0,"");
            VFVersions.GetInstance().AddModuleVersion(m_comp);

            m_comp.Properties.Add(m_ApplicationServer);
            m_comp.Load();

            //
            // Configure connection
            //
            StreamReader file = new StreamReader(VFDirectories.GetDirectory("Root") + "\\VFDataBaseClient.exe.config"); 
            string line;
            int numLines = 0;
            ArrayList list = new ArrayList();
            while ((line = file.ReadLine()) != null) 
            { 
                if (line.IndexOf("url") > 0)
                {
                    //server name
                    int start = line.IndexOf("tcp://")+6;
                    int stop = line.LastIndexOf("/");
                    string hostname = line.Substring(start,stop-start);

                    // first part
                    string line1 = line.Substring(0, start);

                    // last part
                    string line2 = line.Substring(stop);

                    string full = line1 + m_ApplicationServer + line2;
                    
                    
                    line = full;
                    list.Add(line);
                }
                else
                {
                    list.Add(line);
                }
                // numLines counts every line read, so the loop below writes all lines back in
                // their original order.
                numLines++;
            } 

            // The reader must be closed before the same path is opened again for writing.
            file.Close(); 

            StreamWriter file2 = new StreamWriter(VFDirectories.GetDirectory("Root") + "\\VFDataBaseClient.exe.config"); 

            string lineStr="";
            for (int i = 0; i != numLines; i++)
            {
                lineStr = (string)list[i];
                file2.WriteLine(lineStr); 
            }
            file2.Close(); 







            // Applies the rewritten file as the remoting configuration, with ensureSecurity set to
            // false, so that objects created next resolve to the server named in the file.
            RemotingConfiguration.Configure(VFDirectories.GetDirectory("Root") + "\\VFDataBaseClient.exe.config", false);

            // If the config registers DataBaseAccessor as a remote client type, this new returns a
            // proxy rather than a local object; the check below throws when it did not.
            m_AppServer = new DataBaseAccessor();

            // if the remote object is not found an exception 
            // will be raised here.
            // in that case the plugin should NOT be loaded!!!!

            if (!System.Runtime.Remoting.RemotingServices.IsTransparentProxy(m_AppServer))
                throw new ApplicationException("Error in remote configuration of database!");

            try
            {
                // A socket failure (a RemotingException on Mono) is turned into an
                // ApplicationException so the plug-in is not loaded without a server.
                m_AppServer.ConnectToDataBase();
            }
            catch (Exception e) when (e is System.Net.Sockets.SocketException || e is RemotingException)
            {
                throw new ApplicationException("Can not connect to database application server! Please make sure the application server service is running on the configrued PC and the firewalls are configured properly!");
            }
            
            // These are process-wide remoting lease defaults: seven days for the initial lease and
            // seven days renewed on each call.
            LifetimeServices.LeaseTime = new TimeSpan(7,0,0,0);
            LifetimeServices.RenewOnCallTime = new TimeSpan(7, 0, 0, 0);


        }






        #region IDataBase Members

        public string GetProductDescriptionFromProductNumber(string number)
        {
            return m_AppServer.GetProductDescriptionFromProductNumber(number);
        }

        public DataTable GetProductInfosFromProductID(int productID)
        {
            return m_AppServer.GetProductInfosFromProductID(productID);
        }

        public bool GetProductFromProductNumberSerialNumber(ref VFProductInfo product)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public bool InsertStation(int stationID, string stationName, string[] serialNumbersFromInstruments)
        {
           
            m_AppServer.InsertStation(stationID, stationName, serialNumbersFromInstruments);
            // True is returned whatever the server does, so failures show up only as exceptions
            // thrown by the remote call.
            return true;
        }

        public bool UpdateStation()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public bool RegisterProduct(ref VFProductInfo product)
        {
            // Because product is passed by ref through the proxy, values the server assigns to it
            // come back to the caller.
            m_AppServer.RegisterProduct(ref product);
            return true;
        }

        public bool UpdateProduct(ref VFProductInfo product)
        {
            
            // Only a NullReferenceException is turned into an ApplicationException with setup
            // guidance; any other exception from the server passes through unchanged.
            try
            {
                m_AppServer.UpdateProduct(ref product);   
            }
            catch (NullReferenceException )
            {
                throw new ApplicationException("Could not get product information from database. Please make sure the application server is set up correct to access the database and the database is running! Please check the Event Viewer (ValiFrame) on the PC where the Application server is running for more details!");
            }
            
            return true;
        }

        public bool ReplaceMasterSequence(VFProduct product)
        {
            
            // Returns true without contacting the server.
            return true;
        }

        public string[] GetAllProductNumbers()
        {
            return m_AppServer.GetAllProductNumbers();
        }

        public bool StoreRuntimeInfo(ref VFRuntimeInfo runtimeInfo)
        {
            m_AppServer.StoreRuntimeInfo(ref runtimeInfo);
            return true;
        }

        public bool StoreSequenceInfo(ref VFSequenceInfo sequenceInfo)
        {
            m_AppServer.StoreSequenceInfo(ref sequenceInfo);
            return true;
        }

        public bool StoreProcedureResult(ref VFProcedureResult procedureResult)
        {
            MemoryStream memoryStream;
            
            //
            //procedureResult
            //
            memoryStream = new MemoryStream();
            procedureResult.SaveBinaryTo(memoryStream);
            memoryStream.Seek(0, SeekOrigin.Begin);
            int i = 0;
            // Slot 0 holds the serialized result itself and slots 1 to N hold each table's data,
            // so the array has ResultData.Count + 1 entries; for example, 3 tables give 4 slots.
            byte[][] vFProcedureResultSerial = new byte[procedureResult.ResultData.Count+1][];
            vFProcedureResultSerial[0] = memoryStream.GetBuffer();
            memoryStream.Close();

            memoryStream = new MemoryStream();
            int numberOfImages=0;
            int c = 0;
            // referenceList[k] is the image count of table k, which lets the server split the flat
            // image array back into per-table groups. For example, tables with 2, 0 and 3 images
            // give [2,0,3] and 5 image slots.
            int[] referenceList = new int[procedureResult.ResultData.Count];
            foreach (VFTableData tableData in procedureResult.ResultData)
            {
                numberOfImages += tableData.GetImageList().GetUpperBound(0) + 1;
                referenceList[c++] = tableData.GetImageList().GetUpperBound(0) + 1;
            }


            //
            // data
            //
            byte[][] dataSerial = new byte[numberOfImages][];
            // The counter is reset here and reused as the write index into dataSerial, so images
            // land in table order, then in list order within each table.
            numberOfImages = 0;
            foreach (VFTableData tableData in procedureResult.ResultData)
            {
               
                tableData.SaveBinaryTo(memoryStream);
                memoryStream.Flush();
                vFProcedureResultSerial[i + 1] = memoryStream.GetBuffer();
                memoryStream.Close();
                i++;
                memoryStream = new MemoryStream();

                // Each image is saved as PNG into its own stream and zipped with VFZip before its
                // bytes go into dataSerial.
                foreach (Bitmap bitmap in tableData.GetImageList())
                {
                   
                    
                    MemoryStream image = new MemoryStream();
                    bitmap.Save(image, System.Drawing.Imaging.ImageFormat.Png);
                    image.Flush();
                    MemoryStream compressed = ICSharpCode.VFZip.CompressStream(image);
                    dataSerial[numberOfImages++] = compressed.GetBuffer();
                    
                    image.Close();
                    compressed.Close();
                    
                }
            }
            int procedureResultID;
            // The server returns the new result's id through the out parameter, and it is copied
            // onto the caller's object.
            m_AppServer.StoreProcedureResult(ref vFProcedureResultSerial, out procedureResultID, ref dataSerial, referenceList);
            procedureResult.ProcedureResultID = procedureResultID;
            return true;
        }

        public bool UpdateProcedureResultComment(int procedureResultID, string comment)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public bool GetProductProceduresHistory(VFProductInfo product, int[] procedureIDList, out VFProcedureResult[] procedureResultList)
        {
            // Uses the same layout as StoreProcedureResult: vFProcedureResultSerial[i][0] is
            // result i and [i][j+1] is its table j, while tableDataSerial[i][j] holds that table's
            // image bytes.
            byte[][][] vFProcedureResultSerial;
            byte[][][][] tableDataSerial;

            m_AppServer.GetProductProceduresHistory(product, procedureIDList, out vFProcedureResultSerial, out  tableDataSerial);

            procedureResultList = new VFProcedureResult[vFProcedureResultSerial.Length];

            for (int i = 0; i < vFProcedureResultSerial.Length; i++)
            {
                VFProcedureResult procedureResult = new VFProcedureResult("");
                MemoryStream temp = new MemoryStream(vFProcedureResultSerial[i][0]);
                procedureResult.LoadBinaryFrom(temp);

                for (int j = 0; j < (vFProcedureResultSerial[i].Length - 1); j++)
                {
                    VFTableData tableData = new VFTableData(procedureResult.Name, true, true);
                    temp = new MemoryStream(vFProcedureResultSerial[i][j + 1]);
                    tableData.LoadBinaryFrom(temp);
                    // The result's Name is overwritten by each loaded table's name, so after the
                    // loop it carries the last table's name; a result with no tables keeps the
                    // name it was loaded with.
                    procedureResult.Name = tableData.Name;

                    foreach (byte[] b in tableDataSerial[i][j])
                    {
                        MemoryStream image = new MemoryStream(b);
                        Bitmap bitmap = (Bitmap)Bitmap.FromStream(image);
                        // Appending the current ticks varies the file name between images, and
                        // ToFileNamePart keeps the table name usable as part of a path.
                        string imageFilename = Path.Combine(VFDirectories.GetDirectory("Temp"), ToFileNamePart(tableData.Name) + DateTime.Now.Ticks + "DB.png");
                        bitmap.Save(imageFilename);
                        // The table refers to each image only by its temp file path.
                        tableData.AddImageFilename(imageFilename);
                        image.Close();
                    }
                    procedureResult.ResultData.Add(tableData);
                }
                procedureResultList[i] = procedureResult;
            }

            return true;
        }

        public bool GetTableDataList(int procedureResultID, out VFTableData[] tableDataList)
        {
            byte[][] vFSTableDataSerial;
            byte[][][] bitmapSerial;
            // bitmapSerial[i] holds the images of table i; i advances with the foreach so the two
            // arrays stay aligned.
            this.m_AppServer.GetTableDataList(procedureResultID, out vFSTableDataSerial, out bitmapSerial);

            tableDataList = new VFTableData[vFSTableDataSerial.Length];

            
        
            int i = 0;
            foreach (byte[] vFSTableDataData in vFSTableDataSerial)
            {
                
                VFTableData tableData = new VFTableData("",true,true);
                MemoryStream tableDataStream = new MemoryStream(vFSTableDataData);
                tableData.LoadBinaryFrom(tableDataStream);

                

                //
                // Store images as files
                // --------------------------------------------
                foreach (byte[] imageData in bitmapSerial[i])
                {
                    MemoryStream imageStream = new MemoryStream(imageData);
                    Bitmap bitmap = (Bitmap)Bitmap.FromStream(imageStream);
                    string imageFilename = Path.Combine(VFDirectories.GetDirectory("Temp"), ToFileNamePart(tableData.Name) + DateTime.Now.Ticks + "DB.png");
                    bitmap.Save(imageFilename);
                    tableData.AddImageFilename(imageFilename);
                    
                }

                
                tableDataList[i] = tableData;

                i++;
            }
		    return true;
        }

        private static string ToFileNamePart(string name)
        {
            // Null is treated as an empty string.
            char[] chars = (name ?? "").ToCharArray();
            char[] invalid = Path.GetInvalidFileNameChars();
            for (int k = 0; k < chars.Length; k++)
            {
                // Each character listed by Path.GetInvalidFileNameChars becomes '_'; for example,
                // "A/B:C" becomes "A_B_C" on Windows.
                if (Array.IndexOf(invalid, chars[k]) >= 0)
                    chars[k] = '_';
            }
            return new string(chars);
        }

        public bool GetProcedureLog(int procedureResultID)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public bool UpdateInstrumentCalibrations(ref IVFInstrument instrument, DateTime date)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public bool UpdateProcedureResultValue(int procedureResultID, ProcedureResultType procedureResultType)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public bool GetInstrumentsFromStationID(int stationID, out string[] productNumberList, out string[] serialNumberList)
        {
            
            // The out arrays come straight from the server, and true is returned whatever they
            // contain.
            m_AppServer.GetInstrumentsFromStationID(stationID, out productNumberList, out serialNumberList);
            
            return true;
        }

        public bool GetProductFromProductID(ref VFProductInfo productInfo)
        {
            throw new Exception("The method or operation is not implemented.");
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

        public DataTable GetDUTIDsFromProductNumber(string productNumber)
        {
            return this.m_AppServer.GetDUTIDsFromProductNumber(productNumber);
        }

        public bool GetProductPropertiesFromProductID(int productID,out DataTable table)
        {
            // Any exception from the server is swallowed here: the caller gets false and an empty
            // table instead.
            try
            {
                table = this.m_AppServer.GetProductPropertiesFromProductID(productID);
            }
            catch (Exception)
            {
                table = new DataTable();
                return false;
            }
            return true;
        }

        public bool SaveProductProperty(int productID, string name, string value)
        {
            // True is returned whatever the server does; an error surfaces only as an exception
            // from this call.
            this.m_AppServer.SaveProductProperty(productID, name, value);
            return true;
        }
    }
}
