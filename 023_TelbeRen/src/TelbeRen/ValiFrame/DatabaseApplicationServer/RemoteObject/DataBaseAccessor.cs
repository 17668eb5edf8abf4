/*
 * Exposes a remotable object that reads and writes test data (products, stations, instruments,
 * runtimes, sequences, procedure results, table data and images) in a relational database over
 * ODBC. The database settings are registered as properties in the constructor. ConnectToDataBase()
 * loads them and opens the single shared connection that every other method uses through
 * CreateCommand and GetDataTableFromQuery. Store methods insert a parent row, take the largest ID
 * in that table as the new row's ID, and use it as the key for child rows. Read methods rebuild
 * the same nested byte arrays that the store methods accept. Errors are logged and turned into
 * empty results, -1 IDs or a true return, so callers rarely see an exception.
 */
using System;
using System.IO;
using System.Text; 
using System.Data; 
using System.Data.SqlClient;
using System.Collections;
using System.Data.Odbc;

using System.ServiceProcess;
using System.Configuration.Install;
 

using TelbeRen.ValiFrame;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data; 
using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.DatabaseApplicationServer.Serialization;
using TelbeRen.ValiFrame.VFDatabaseApplicationServer;

using ICSharpCode;
using TelbeRen.ValiFrame.DatabaseApplicationServer;
 
namespace TelbeRen.ValiFrame.DatabaseApplicationServer.RemoteObject
{ 
	/// <summary>
	/// Deriving from MarshalByRefObject means remoting clients call this instance through a proxy
	/// instead of receiving a copy, and all of them share its one connection and reader field.
	/// </summary>
	[Serializable]
	public class DataBaseAccessor : MarshalByRefObject,TelbeRen.ValiFrame.DatabaseApplicationServer.IDataBaseAccess 
	{
		
		/// <summary>
		/// Holds the last connection string built by ConnectToDataBase(string, ...); it is rebuilt
		/// on each call and used only to configure m_DBConnection.
		/// </summary>
		private string m_ConnectionString;
		/// <summary>
		/// The connection and the shared reader are marked NonSerialized because binary
		/// serialization skips such fields, so a serialized copy carries no open connection.
		/// </summary>
		[NonSerialized]
		private OdbcConnection m_DBConnection;
		/// <summary>
		/// Each VFString pairs a property name with a default value; ConnectToDataBase() overwrites
		/// these values from the stored "Database" settings before connecting.
		/// </summary>
		VFString  m_dataBaseDriver		= new VFString("Driver","{MySQL ODBC 3.51 Driver}");
		VFString  m_hostName			= new VFString("HostName","192.168.0.8");		
		VFString  m_DBName				= new VFString("Database Name","valiframe");
		VFString  m_User				= new VFString("Username","vfuser");
		VFString  m_Pass				= new VFString("Password","<password>");

		/// <summary>
		/// Owner that groups the five connection settings so they can be loaded together under the
		/// "Database" key.
		/// </summary>
		VFPropertyOwner m_Main			= new VFPropertyOwner("Database") ;
		/// <summary>
		/// A single reader field shared by several methods; each method assigns it and closes it at
		/// the end of its own read loop.
		/// </summary>
		[NonSerialized]
		private OdbcDataReader dataReader;

		#region object management
		/// <summary>
		/// Registers the five connection settings with m_Main only when the owner has no properties
		/// yet, so the same setting is not added twice.
		/// </summary>
		public DataBaseAccessor()
		{	
		
			if(m_Main.Properties.Count == 0)
			{
				try
				{
					
					// SaveProperty is set on each setting before it is added to the owner.
					m_hostName.SaveProperty				= true;		
					m_DBName.SaveProperty					= true;
					m_User.SaveProperty						= true;
					m_Pass.SaveProperty						= true;
					 
					m_dataBaseDriver.SaveProperty			= true;
                     

					// Adds host, database name, user and password, then the driver; the order is
					// the order the settings appear in the owner's list.
					m_Main.Properties.Add(m_hostName);		
					m_Main.Properties.Add(m_DBName);
					m_Main.Properties.Add(m_User);
					m_Main.Properties.Add(m_Pass);
 
					m_Main.Properties.Add(m_dataBaseDriver);
                      
				}
				catch(Exception)
				{
				}

			}
		}
 

		#endregion
        #region Properties added to system
         
		/// <summary>
		/// Entry point for clients that rely on stored settings: it logs the new client, loads the
		/// settings, then delegates to the five-argument overload.
		/// </summary>
		public void ConnectToDataBase()
		{  
          
            VFLogWriter.WriteLine("New Client connected to Application Server!", VFMessageTypeE.Information);
            
			// Load must run before the Value reads below; without it the field defaults would be
			// used.
			m_Main.Properties.Load("Database\\");
 
			ConnectToDataBase(m_dataBaseDriver.Value,m_hostName.Value,m_DBName.Value,m_User.Value,m_Pass.Value);
		
		}

		/// <summary>
		/// Builds a driver-specific connection string, opens m_DBConnection and, for one driver
		/// family, sets the session date format; any failure is logged and leaves the method
		/// without an exception.
		/// </summary>
		public void ConnectToDataBase(string driver,string hostname, string DBname, string userName, string pw)
		{
			try
			{
				m_DBConnection = new OdbcConnection();
				// Build connection string from elements
				if(driver.Contains("SQL Native Client"))
				{
					// The driver name is placed into the string as it is given, so it must already
					// carry any braces the driver needs.
					m_ConnectionString = "Driver="+driver
						+ ";Server=" + hostname
						+ ";Database=" + DBname
						+ ";Uid=" + userName
						+ ";Pwd=" + pw + ";";
				}
				else if(driver.Contains("SQL Server Native Client"))
				{
					// The Native Client branch must come before the plain "SQL Server" branch
					// because that name also contains "SQL Server". The version is the first digit
					// and the three characters after it, e.g. "SQL Server Native Client 10.0"
					// gives pos at '1' and ver "10.0". A driver name with no digit makes pos -1,
					// Substring throws, and the catch below logs the error.
					int pos = driver.IndexOfAny(new char[] {'0','1','2','3','4','5','6','7','8','9'});
					string ver = driver.Substring(pos,4);
					m_ConnectionString = "Driver={SQL Server Native Client "+ver+"}"
						+ ";Server=" + hostname
						+ ";DataBase=" + DBname
						+ ";Uid=" + userName
						+ ";Pwd=" + pw + ";";  
				}
				else if(driver.Contains("SQL Server"))
				{
					// Fixed driver name; the driver argument is only used to pick this branch.
					m_ConnectionString = "Driver={SQL Server};Server=" + hostname
						+ ";DataBase=" + DBname
						+ ";Uid=" + userName
						+ ";Pwd=" + pw + ";";
				}
				else if(driver.Contains("DSN"))
				{
					// With a DSN the host name argument is used as the data source name and the
					// database name is not included.
					m_ConnectionString = "Dsn=" + hostname
						+ ";Uid=" + userName
						+ ";Pwd=" + pw + ";";
				}
				else
				{
					// Fallback for any other driver, using lowercase keys and "password" instead
					// of "Pwd".
					m_ConnectionString = "driver=" + driver
						+ ";server=" + hostname
						+ ";database=" + DBname
						+ ";UID=" + userName
						+ ";password=" + pw;
				}
                 
				// Setup database connection
				m_DBConnection.ConnectionString = m_ConnectionString;
				// Open runs before the date-format command because that command needs an open
				// connection.
				m_DBConnection.Open();
				
				
				if(driver.Contains("SQL Native Client"))
				{
					// Sets year-month-day date parsing for the session, which matches the
					// "yyyy-MM-dd HH:mm:ss" text that StoreProcedureResult writes into the Start
					// column.
					string sqlstring="SET DATEFORMAT ymd";
					OdbcCommand cmd = new OdbcCommand(sqlstring, m_DBConnection);
					cmd.ExecuteNonQuery();
				}

				// Checks if connection OK
				if(   (hostname == "") 
					|| (DBname   == "")
					|| (userName == "")
					|| (pw       == ""))
				{
					throw new ApplicationException("Failed to prepare database connection: "
												   + "Invalid DB connection string");
				}
			}
			catch(System.Exception ex)
			{
                // A failed connection is only logged; m_DBConnection still holds the unopened
                // connection, so later calls fail inside their own try blocks.
                VFLogWriter.WriteLine("Application Server can not connect to databse. Exception details: " + ex.ToString() );
			}
		}
		#endregion
        #region CRUD Methods for application server

        /// <summary>
        /// Makes sure the product row exists, then fills the caller's product with the database IDs
        /// and creation date and either loads or saves its description; it returns true even when
        /// an error was logged.
        /// </summary>
        public bool RegisterProduct(ref VFProductInfo product)
        {

            try
            {
                // An empty product number is rejected before any query runs; the exception is
                // caught and logged below.
                if (product.ProductNumber == "")
                {
                    throw new ApplicationException("No product number given");
                }

                // first check if that data exists

               string strSql = "SELECT * FROM products WHERE ProductNumber=? AND SerialNumber=?";
			   // The lookup is by product number and serial number together, so the same serial
			   // number under two product numbers counts as two products.
			   DataTable dt = GetDataTableFromQuery(strSql, m_DBConnection, product.ProductNumber, product.SerialNumber); 	
               bool isRegisted = false;
			    if (dt.Rows.Count > 0)
			    {
    				isRegisted = true; 
				}
				 
                // The insert happens only when no row was found, so repeated registration of the
                // same product does not duplicate it.
                if (!isRegisted)
                {
                    //NOT EXIST
                    strSql = "INSERT INTO products (ProductNumber, SerialNumber, Options, CreationDate, Comment) values (?,?,?,?,?)";

                    // Parameter values are bound in the same order as the five ? markers;
                    // CreationDate is sent as text in the current culture's format.
                    OdbcCommand cmd = CreateCommand(strSql, product.ProductNumber, product.SerialNumber, product.Option.StringValue, product.CreationDate.ToString(), product.Comment);
                    cmd.ExecuteNonQuery();
                } 

                //get productID in database
                strSql = "SELECT * FROM products WHERE ProductNumber=? AND SerialNumber=?";

                // Re-queried after the possible insert so the generated ProductID is available; if
                // the table still has no row, Rows[0] throws and the catch logs it.
                DataTable dtGetProductID = GetDataTableFromQuery(strSql, m_DBConnection, product.ProductNumber, product.SerialNumber);
                product.ProductID = int.Parse(dtGetProductID.Rows[0]["ProductID"].ToString());
                // ProductionID is filled from the same ProductID column as ProductID.
                product.ProductionID = int.Parse(dtGetProductID.Rows[0]["ProductID"].ToString());
                // The stored creation date replaces the caller's value, so an already registered
                // product keeps its first creation date.
                product.CreationDate = DateTime.Parse(dtGetProductID.Rows[0]["CreationDate"].ToString());


                // Get Description and Details
                if (product.ProductDescription == "")
                {
                    // With no description supplied, the description is read from productinfo, or
                    // set to empty when there is none.
                    strSql = "SELECT * FROM productinfo WHERE ProductNumber=?";

                    DataTable dtGetDescription = GetDataTableFromQuery(strSql, m_DBConnection, product.ProductNumber);

                    if (dtGetDescription.Rows.Count > 0)
                    {
                        product.ProductDescription = dtGetDescription.Rows[0]["Description"].ToString();
                    } 
                    else
                    {
                        // No description at all
                        product.ProductDescription = ""; 
                    }
                }
                else
                {
                    // Description has been given , update the productinfo table
                    strSql = "SELECT * FROM productinfo WHERE ProductNumber=?";

                    // A description was supplied, so the productinfo row for this product number
                    // is updated when it exists and inserted otherwise.
                    DataTable dt2 = GetDataTableFromQuery(strSql, m_DBConnection, product.ProductNumber);
                    OdbcCommand cmd;
                    if (dt2.Rows.Count > 0)
                    {
                        //UPDATE
                        strSql = "UPDATE productinfo SET Description=? WHERE ProductNumber =?";
                        // Parameter order follows the SQL: description first, then the product
                        // number in the WHERE clause.
                        cmd = CreateCommand(strSql, product.ProductDescription, product.ProductNumber);
                    }
                    else
                    {
                        //INSERT
                        strSql = "INSERT INTO productinfo (ProductNumber,Description) VALUES (?,?)";
                        cmd = CreateCommand(strSql, product.ProductNumber, product.ProductDescription);
                    }

                    // Runs whichever command the branch above created.
                    cmd.ExecuteNonQuery();

                }
                 

            }
            catch (System.Exception ex)
            {
                VFLogWriter.WriteLine("Error occured. Exception details: " + ex.ToString() );
                
            }
            
            return true;

        }

        /// <summary>
        /// Updates options and comment of the product identified by serial and product number; no
        /// row changes if the product is not registered, and the method still returns true.
        /// </summary>
        public bool UpdateProduct(ref VFProductInfo product)
        {

            try
            {
  
          
                string   strSql = @"
                UPDATE products SET Options=?, Comment=? WHERE SerialNumber=? AND ProductNumber=?";

                // The four values match the four ? markers in order: options, comment, serial
                // number, product number.
                OdbcCommand cmd = CreateCommand(strSql, product.Option.StringValue, product.Comment, product.SerialNumber, product.ProductNumber);
                cmd.ExecuteNonQuery(); 
            }
            catch (System.Exception ex)
            {


                VFLogWriter.WriteLine("Error occured. Exception details: " + ex.ToString());
              
            }

            return true;


        }
		
        /// <summary>
        /// Stores a product's settings string and then inserts the product row with a reference to
        /// that settings row; it returns true whether or not the inserts succeed.
        /// </summary>
        public bool RegisterProduct(ref VFProductInfo product,string productSettings)
        {
            try
            {

                // Stays -1 when no settings row is read back, and that -1 is then written into the
                // product row.
                int productSettingID = -1;


               string strSql = " INSERT INTO productsettings (SerialNumber, SettingValue) values (?,?)";
 

                OdbcCommand cmd = CreateCommand(strSql, product.SerialNumber, productSettings);
                cmd.ExecuteNonQuery(); 
               
				// Reads the settings ID back by serial number; only the first row the reader
				// returns is used.
				cmd = CreateCommand("SELECT ProductSettingID FROM productsettings where SerialNumber=?", product.SerialNumber);
			    dataReader = cmd.ExecuteReader(CommandBehavior.Default);
				
                if (dataReader.Read())
				{ 
                     // The cast requires the column to come back as a 32-bit integer; any other
                     // type throws and is logged.
                     productSettingID = (int) dataReader["ProductSettingID"];
				}
				dataReader.Close();


                // The insert lists no columns, so the values must match the products table's
                // column order; the settings ID is embedded as a quoted literal and the other five
                // are bound.
                string sqlString = @"
                INSERT INTO products values (?,?,?,?,?,'" + productSettingID + "')";

                  cmd = CreateCommand(sqlString, product.ProductNumber, product.SerialNumber, product.Option.StringValue, product.CreationDate.ToString(), product.Comment);
                cmd.ExecuteNonQuery();
                
            }
            catch (System.Exception ex)
            {
                VFLogWriter.WriteLine("Error occured. Exception details: " + ex.ToString() );
            }
            return true;

        }

        public bool UpdateProduct(ref VFProductInfo product, string productStettings)
        {
            throw new System.Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Returns index-aligned arrays: productNumberList[i] and serialNumberList[i] describe the
        /// same instrument assigned to the station.
        /// </summary>
        public void GetInstrumentsFromStationID(int stationID, out string[] productNumberList, out string[] serialNumberList)
        { 
            try
            {
                // Joins instruments with the station's assignment rows on serial number; the
                // station ID is embedded as a quoted literal.
                string query = "SELECT i.ProductNumber, i.SerialNumber FROM instruments AS i, stationinstruments AS s WHERE i.SerialNumber=s.serialNumber AND s.StationID ='" + stationID + "'";
                OdbcCommand cmd = new OdbcCommand(query, m_DBConnection);

                dataReader = cmd.ExecuteReader(CommandBehavior.Default);

                ArrayList productNumbers = new ArrayList();
                ArrayList serialNumbers = new ArrayList();

				while (dataReader.Read())
				{
                    // A NULL product or serial number fails the string cast, and the catch then
                    // returns two empty arrays.
                    productNumbers.Add((string)dataReader["ProductNumber"]);
                    serialNumbers.Add((string)dataReader["SerialNumber"]);
				}
				dataReader.Close();  
                productNumberList = (string[])productNumbers.ToArray(typeof(string));
                serialNumberList = (string[])serialNumbers.ToArray(typeof(string));
            }
            catch (Exception ex)
            {
                VFLogWriter.WriteLine("Error occured. Exception details: " + ex.ToString());
                // On any error both outputs are set to empty arrays, since out parameters must be
                // assigned on every path.
                productNumberList = new string[0];
                serialNumberList = new string[0];
            }
        }

        /// <summary>
        /// Inserts a sequence row under the given runtime and writes the new SequencesID back into
        /// sequenceInfo.
        /// </summary>
        public void StoreSequenceInfo(ref VFSequenceInfo sequenceInfo)
        {

            try
            {
                // Only the user label is bound; temperature and humidity are written as the fixed
                // values 25 and 50, and the runtime ID is embedded from sequenceInfo.
                string sqlString = @"INSERT INTO sequences (UserLabel,Temperature,Humidity,RuntimeID) VALUES (?,'"
                    + "25" + "','"
                    + "50" + "','"
                    + sequenceInfo.RuntimeInfo.RuntimeID + "')";

                OdbcCommand cmd = CreateCommand(sqlString, sequenceInfo.UserParameterToString());
                cmd.ExecuteNonQuery();

                // The largest SequencesID in the table is taken as the ID of the row just
                // inserted.
                sqlString = "SELECT max(SequencesID) from sequences";
                System.Data.DataTable dtb = GetDataTableFromQuery(sqlString, m_DBConnection);
                // The cast requires the aggregate to come back as a 32-bit integer; on an empty
                // result the indexer throws and the error is logged, leaving SequenceID unchanged.
                sequenceInfo.SequenceID = (int)dtb.Rows[0][0]; 
            }
            catch (System.Exception e)
            {
               VFLogWriter.WriteLine("Error occured. Exception details: " + e.ToString());
            }
        }
        
        /// <summary>
        /// Inserts a runtime row and writes the new RuntimeID back, following the same
        /// insert-then-max pattern as StoreSequenceInfo; StoreSequenceInfo reads RuntimeID from the
        /// sequence's runtime info.
        /// </summary>
        public void StoreRuntimeInfo(ref VFRuntimeInfo runtimeInfo)
        {
            try
            { 
                // User name and software version are bound; the station ID is embedded as a quoted
                // literal.
                string sqlString = @"INSERT INTO runtimes (UserName, StationID, TestSW_Version) VALUES (?,'" +
                        runtimeInfo.StationID + "',?)";

                OdbcCommand cmd = CreateCommand(sqlString, runtimeInfo.UserName, runtimeInfo.TestSoftwareVersion);
                cmd.ExecuteNonQuery();
                
                sqlString = "SELECT max(RuntimeID) from runtimes";
                System.Data.DataTable dtb = GetDataTableFromQuery(sqlString,m_DBConnection);
                runtimeInfo.RuntimeID = (int) dtb.Rows[0][0]; 
            }
            catch (System.Exception e)
            {
                VFLogWriter.WriteLine("Error occured. Exception details: " + e.ToString());
            }
        }
        
        /// <summary>
        /// Deserializes one procedure result, inserts it, then stores each of its table data blocks
        /// and the images that belong to each block. ProcedureResultID receives the new ID, or -1
        /// after any error; rows inserted before the error stay in the database.
        /// </summary>
        public void StoreProcedureResult(ref byte[][] serializedObject, out int ProcedureResultID, ref byte[][] imageBuffer, int[] imagesPerTableData)
        {
            try
            {

                // Wraps the single serialized object in a one-element outer array because the
                // deserializer works on a list; only sr[0] is used afterwards.
                byte[][][] temp = new byte[1][][] { serializedObject };
                VFProcedureResult[] sr = Serializer.DeserializeBinaryData(temp);

                // Start is stored as UTC text; GetProductProceduresHistory converts it back with
                // ToLocalTime. Result and Duration are stored as their ToString text and parsed
                // back there with Enum.Parse and TimeSpan.Parse.
                string sqlString = @"INSERT INTO procedureresults (SerialNumber,ProductNumber,SequencesID,ProcedureID, ProcedureResultName, Result, Start, Duration, LogData, Comment) VALUES (?,?,'"
               + sr[0].SequenceInfo.SequenceID + "','"
               + sr[0].ProcedureID + "',?,'"
               + sr[0].Value.ToString() + "','"
               + sr[0].StartTime.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss") + "','"
               + sr[0].Duration.ToString() + "',?,?)";

                // The five bound values fill the five ? markers in order: serial number, product
                // number, procedure name, log text, comment.
                OdbcCommand cmd = CreateCommand(sqlString, sr[0].ProductInfo.SerialNumber, sr[0].ProductInfo.ProductNumber, sr[0].ProcedureName, sr[0].ErrorLogText, sr[0].Comment);
                cmd.ExecuteNonQuery();

                sqlString = "SELECT max(ProcedureResultID) FROM procedureresults";
                DataTable dtb = GetDataTableFromQuery(sqlString, m_DBConnection);
                sr[0].ProcedureResultID = (int)dtb.Rows[0][0];
               ProcedureResultID = sr[0].ProcedureResultID;



               // The list is the serialized form of the result; from how the loop indexes it,
               // list[s] for s from 1 is the table data that pairs with ResultData[s - 1], and
               // list[0] is not stored here.
               byte[][] list = Serializer.SerializeResultList(sr)[0];
               int length = list.Length - 1;
               int i = 0;

               // Runs once per table data block, s = 1 to list.Length - 1, e.g. a list of 4
               // entries stores blocks 1, 2 and 3.
               for (int s = 1; s < length + 1; s++)
               {
                   sqlString = "INSERT INTO tabledatas (ProcedureResultID, TableDataName, TableData) VALUES ('"
                       + sr[0].ProcedureResultID + "', ?, ? );";

                   // The first ? gets the table data name, cast from ResultData; the second ? is
                   // the binary parameter added just after.
                   cmd = CreateCommand(sqlString, ((VFTableData)sr[0].ResultData[s - 1]).Name);
                   // The block is bound as a binary Image parameter with its exact length, so it
                   // is stored as bytes and not converted to text.
                   cmd.Parameters.Add("@TableData", OdbcType.Image);                    
                   cmd.Parameters["@TableData"].Value = list[s];                        
                   cmd.Parameters["@TableData"].Size = list[s].Length;                    
                   cmd.Parameters["@TableData"].Direction = ParameterDirection.Input;	
                   cmd.ExecuteNonQuery();
                            
                         
                     
                   // The largest tableDataID is taken as the block just inserted and becomes the
                   // key for its images.
                   DataTable tableDataIDTable = GetDataTableFromQuery("SELECT max(tableDataID) FROM tabledatas", m_DBConnection);
                   int tableDataID = (int)tableDataIDTable.Rows[0][0];

                   // imageBuffer is one flat array shared by all blocks; i keeps running across
                   // blocks, and imagesPerTableData[s - 1] says how many images the current block
                   // takes. For counts {2, 0, 1}, images 0 and 1 go to the first block, none to
                   // the second, and image 2 to the third.
                   for (int k = 0; k < imagesPerTableData[s - 1]; k++)
                   {
                   sqlString = "Insert INTO tableimages (TableDataID, image) Values('" + tableDataID+ "',?);";
                   cmd = new OdbcCommand(sqlString, m_DBConnection);
                   cmd.Parameters.Add("@TableData", OdbcType.Image);
                   cmd.Parameters["@TableData"].Value = imageBuffer[i];
                   // i is advanced here, after its Value line has already used the same index, so
                   // Value and Size always refer to the same image.
                   cmd.Parameters["@TableData"].Size = imageBuffer[i++].Length;
                   cmd.Parameters["@TableData"].Direction = ParameterDirection.Input;
                     cmd.ExecuteNonQuery();
                   }


               }
                 


            }
            catch (System.Exception e)
            {
                

                VFLogWriter.WriteLine("Error occured. Exception details: " + e.ToString());
                // On failure the out parameter is still set, so callers can test for -1.
                ProcedureResultID = -1;

            }
        }

        /// <summary>
        /// Same as the four-argument overload but without images: it stores the procedure result
        /// row and one tabledatas row per table data block.
        /// </summary>
        public void StoreProcedureResult(ref byte[][] serializedObject, out int ProcedureResultID)
        {
            try
            {

                // A single result is deserialized and only sr[0] is stored.
                byte[][][] temp = new byte[1][][] { serializedObject };
                VFProcedureResult[] sr = Serializer.DeserializeBinaryData(temp);

                // The insert is the same as in the overload with images, including UTC Start text
                // and text forms of Result and Duration.
                string sqlString = @"INSERT INTO procedureresults (SerialNumber,ProductNumber,SequencesID,ProcedureID, ProcedureResultName, Result, Start, Duration, LogData, Comment) VALUES (?,?,'"
               + sr[0].SequenceInfo.SequenceID + "','"
               + sr[0].ProcedureID + "',?,'"
               + sr[0].Value.ToString() + "','"
               + sr[0].StartTime.ToUniversalTime() .ToString("yyyy-MM-dd HH:mm:ss") + "','"
               + sr[0].Duration.ToString() + "',?,?)";

                OdbcCommand cmd = CreateCommand(sqlString, sr[0].ProductInfo.SerialNumber, sr[0].ProductInfo.ProductNumber, sr[0].ProcedureName, sr[0].ErrorLogText, sr[0].Comment);
                cmd.ExecuteNonQuery();

                // The new ID is the largest ProcedureResultID in the table, and it becomes the key
                // for the table data rows.
                sqlString = "SELECT max(ProcedureResultID) FROM procedureresults";
                DataTable dtb = GetDataTableFromQuery(sqlString, m_DBConnection);
                sr[0].ProcedureResultID = (int)dtb.Rows[0][0];
               ProcedureResultID = sr[0].ProcedureResultID;
                
                
               
			   // Table data blocks start at index 1 of the serialized list; block i pairs with
			   // ResultData[i - 1].
			   byte[][] list = Serializer.SerializeResultList(sr)[0];
               int length = list.Length - 1;
			   
               for(int i = 1; i < length + 1; i++)
               {
			   sqlString = "INSERT INTO tabledatas (ProcedureResultID, TableDataName, TableData) VALUES ('" 
											       + sr[0].ProcedureResultID + "', ?, ? );";
			// Name is bound to the first ? and the binary block to the second.
			cmd = CreateCommand(sqlString, ((VFTableData)sr[0].ResultData[i-1]).Name);
			cmd.Parameters.Add("@TableData", OdbcType.Image);                    
            cmd.Parameters["@TableData"].Value = list[i];                        
            cmd.Parameters["@TableData"].Size = list[i].Length;                    
            cmd.Parameters["@TableData"].Direction = ParameterDirection.Input;	
			cmd.ExecuteNonQuery();
               }
            }
            catch (System.Exception e)
            {


                VFLogWriter.WriteLine("Error occured. Exception details: " + e.ToString());
                // -1 marks failure for the caller.
                ProcedureResultID = -1;

            }
        }

        /// <summary>
        /// Inserts the station row, then links each given instrument serial number to it; linking
        /// stops at the first serial number that does not match exactly one instrument row.
        /// </summary>
        public void InsertStation(int stationID, string stationName, string[] serialNumbersFromInstruments)
        {
            try
            {
                // The insert lists no columns, so the station ID and name must match the stations
                // table's column order.
                string sqlString = "INSERT INTO stations VALUES ('" + stationID + "',?)";
                OdbcCommand cmd = CreateCommand(sqlString, stationName); 
                cmd.ExecuteNonQuery();

                // Instruments are linked in array order; instruments linked before a failure stay
                // linked.
                for (int i = 0; i < serialNumbersFromInstruments.Length; i++)
                {


                    sqlString = "SELECT count(SerialNumber) FROM instruments where SerialNumber=?";

                    cmd = CreateCommand(sqlString, serialNumbersFromInstruments[i]);
                    dataReader = cmd.ExecuteReader(CommandBehavior.Default);


                    dataReader.Read();
                    // The link is made only when exactly one instrument has this serial number;
                    // zero or more than one matches throws the exception below, which is logged.
                    if (Convert.ToInt32(dataReader[0]) == 1)
                    {
                        sqlString = "INSERT INTO stationinstruments VALUES (?,?)";
                        // The serial number comes first and the station ID second, matching the
                        // stationinstruments column order.
                        cmd = CreateCommand(sqlString, serialNumbersFromInstruments[i], stationID);
                        cmd.ExecuteNonQuery();
                        dataReader.Close();
                    }
                    else
                    {
                        throw new Exception("Instrument does not exist in the instrument Table. Please add the new Instrument into the instrument Table");
                    }
                }
            } 
            catch (System.Exception e)
            {
                VFLogWriter.WriteLine("Error occured. Exception details: " + e.ToString());
            }
        }

        /// <summary>
        /// Rebuilds the stored results of one product for the given procedure IDs, in the layout
        /// StoreProcedureResult accepts. procedureResultList[r][0] is the serialized result and
        /// [r][1..] are its decompressed table data blocks; imagesForTableData[r][t] holds the
        /// decompressed images of block t.
        /// </summary>
        public void GetProductProceduresHistory(VFProductInfo product, int[] procedureIDList,
                                out byte[][][] procedureResultList, out byte[][][][] imagesForTableData)
        {
            try
            {
                // The OR list is added inside "AND(" so that the serial and product number
                // conditions apply to every procedure ID.
                string query = "SELECT * FROM procedureresults where SerialNumber=? AND ProductNumber=? AND(";
                foreach (int x in procedureIDList)
                {

                    query += "ProcedureID='" + x + "' OR ";
                }
                // Drops the last four characters. For IDs {3, 7} this removes the trailing " OR "
                // before ")" is added, giving "AND(ProcedureID='3' OR ProcedureID='7')". For an
                // empty list it removes "AND(" exactly, so only the serial and product number
                // conditions remain.
                query = query.Substring(0, query.Length-4);
                if (procedureIDList.Length > 0)
                {
                    query += ")";
                }
               DataTable dt = GetDataTableFromQuery(query, m_DBConnection, product.SerialNumber, product.ProductNumber);
               // Both outputs get one slot per matching procedure result row.
               procedureResultList = new byte[dt.Rows.Count][][];
               imagesForTableData = new byte[dt.Rows.Count][][][];
               int i = 0;
               foreach (DataRow dr in dt.Rows)
               {
                   query = "SELECT * FROM tabledatas where ProcedureResultID='" + (int)dr["ProcedureResultID"] + "'";
                   DataTable tableDatas = GetDataTableFromQuery(query, m_DBConnection);
                   imagesForTableData[i] = new byte[tableDatas.Rows.Count][][];

                   // One slot more than the number of table data rows, because slot 0 holds the
                   // serialized procedure result.
                   byte[][] temp = new byte[tableDatas.Rows.Count + 1][];
                   VFProcedureResult pr = new VFProcedureResult("");
                   pr.ProductInfo = new VFProductInfo("");
                   pr.ProductInfo.SerialNumber = (String)dr["SerialNumber"];
                   pr.ProductInfo.ProductNumber = (String)dr["ProductNumber"];
                   // The casts require non-NULL columns of the matching types; one NULL value
                   // makes the whole call return empty arrays.
                   pr.SequenceInfo.SequenceID = (int)dr["SequencesID"];
                   pr.ProcedureID = (int)dr["ProcedureID"];
                   pr.ProcedureName = (String)dr["ProcedureResultName"];
                   pr.Value = (ProcedureResultType)Enum.Parse(typeof(ProcedureResultType), (String)dr["Result"]);
                   // Start was written as UTC text and is turned back into local time here.
                   pr.StartTime = ((DateTime)dr["Start"]).ToLocalTime();
                   pr.Duration = TimeSpan.Parse((String)dr["Duration"]);
                   pr.ErrorLogText = (String)dr["LogData"];
                   pr.Comment = (String)dr["Comment"];
                   MemoryStream ms = new MemoryStream();
                   pr.SaveBinaryTo(ms);
                   // Slot 0 holds the bytes of the procedure result written into the memory
                   // stream.
                   temp[0] = ms.GetBuffer();
                   int position = 1;

                   foreach (DataRow curRow in tableDatas.Rows)
                   {
                       MemoryStream zippedIn = new MemoryStream((byte[])curRow["TableData"]);
                       // Table data is stored compressed and is decompressed before being
                       // returned.
                       MemoryStream normal = VFZip.DecompressStream(zippedIn);
                       temp[position] = normal.GetBuffer();

                       int tableDataID = (int)curRow["TableDataID"];
                       query = "SELECT * FROM tableimages WHERE TableDataID='" + tableDataID + "'";
                       DataTable imageDataTable = this.GetDataTableFromQuery(query, m_DBConnection);

                       // position starts at 1 for table data, so its image list is stored at
                       // position - 1, keeping the image index zero-based.
                       imagesForTableData[i][position - 1] = new byte[imageDataTable.Rows.Count][];

                       int index = 0;
                       foreach (DataRow imageDataRow in imageDataTable.Rows)
                       {
                           MemoryStream zippedImageIn = new MemoryStream((byte[])imageDataRow["image"]);
                           MemoryStream imageOut = VFZip.DecompressStream(zippedImageIn);
                           imagesForTableData[i][position - 1][index++] = imageOut.GetBuffer();


                       }
                       position++;

                   }
                   // A finished row is stored only after all of its table data and images are
                   // read, so procedureResultList[i] and imagesForTableData[i] belong to the same
                   // row.
                   procedureResultList[i] = temp;
                   i++;
               }
            }
            catch (System.Exception ex)
            {
                VFLogWriter.WriteLine("Error occured. Exception details: " + ex.ToString()); 
                // On any error both outputs become empty, and results already built are dropped.
                procedureResultList = new byte[0][][];
                imagesForTableData = new byte[0][][][];
            }
        }

        /// <summary>
        /// Builds a tree for every station: its instruments and a procedure list; each procedure
        /// lists the products that have results for it, and each product carries its parsed table
        /// data.
        /// </summary>
        public void GetAvailableStations(out VFSStation[] stations)
        {
            try
            {
                string query = "SELECT * FROM stations";
                OdbcCommand cmd = new OdbcCommand(query, m_DBConnection);
                dataReader = cmd.ExecuteReader(CommandBehavior.Default);

                ArrayList stationList = new ArrayList();

				// The outer station reader stays open while the inner readers below run on the
				// same connection, and it is closed only after the loop.
				while (dataReader.Read())
				{
                    int stationID = (int) dataReader["StationID"];
                    string stationName = dataReader["StationName"].ToString();
                    
                    VFSStation curStation = new VFSStation();
                    curStation.Name = stationName;
                    curStation.StationID = stationID;


                    // Instruments are selected by a StationID column of the instruments table, not
                    // through stationinstruments as in GetInstrumentsFromStationID.
                    query = "SELECT * FROM instruments where (StationID = '" + curStation.StationID + "')"; 
                    cmd = new OdbcCommand(query, m_DBConnection);
                    OdbcDataReader serialReader = cmd.ExecuteReader(CommandBehavior.Default);
                    ArrayList serials = new ArrayList();

                     

                    while (serialReader.Read())
                    {
                        VFSInstrument inst = new VFSInstrument();
                        inst.SerialNumber = serialReader["SerialNumber"].ToString();
                        inst.ProductNumber = serialReader["ProductNumber"].ToString();
                        inst.Description = serialReader["Description"].ToString();
                        inst.NextCalibrationDate = serialReader["NextCalibrationDueDate"].ToString();
                        serials.Add(inst);
                    }

                    serialReader.Close();
                     
                 
                     // The procedure list is drawn from all procedure results and has no station
                     // condition.
                     query = "SELECT DISTINCT i.ProcedureID, i.ProcedureResultName FROM procedureresults as i where (i.ProcedureID in (Select ProcedureID FROM procedureresults))";


                    cmd = new OdbcCommand(query, m_DBConnection);
                    OdbcDataReader procIDReader = cmd.ExecuteReader(CommandBehavior.Default);
                    ArrayList procIDs = new ArrayList();

                    while (procIDReader.Read())
                    {
                        VFSProcedure proc = new VFSProcedure();
                        proc.ProcedureID = (int)procIDReader["ProcedureID"];
                        proc.ProcedureName = procIDReader["ProcedureResultName"].ToString();


                        // Selects products whose (serial number, product number) pair has at least
                        // one result for this procedure, using a row-value IN comparison.
                        query = @"SELECT * FROM products as j where ((j.SerialNumber,j.ProductNumber) in(
                              SELECT DISTINCT i.SerialNumber, i.ProductNumber FROM procedureresults as i where (i.ProcedureID = '" + proc.ProcedureID + "')))";

                        cmd = new OdbcCommand(query, m_DBConnection);
                        OdbcDataReader prodReader = cmd.ExecuteReader(CommandBehavior.Default);

                        ArrayList products = new ArrayList();
                        VFSProduct prod = new VFSProduct();

                        int tmp = 0;


                        while (prodReader.Read())
                        {
                                prod = new VFSProduct();
                                prod.SerialNumber = prodReader["SerialNumber"].ToString();
                                prod.ProductNumber = prodReader["ProductNumber"].ToString();
                                prod.Options = prodReader["Options"].ToString();
                                prod.CreationDate = prodReader["CreationDate"].ToString();
                                prod.Comment = prodReader["Comment"].ToString();

                               
                                // Takes the table data of all results of this product, across
                                // every procedure.
                                query = @"SELECT i.TableData FROM tabledatas as i, procedureresults as j where (i.ProcedureResultID = j.ProcedureResultID AND j.SerialNumber=? AND j.ProductNumber=?)";

                                cmd = CreateCommand(query, prod.SerialNumber, prod.ProductNumber);
                                OdbcDataReader resReader = cmd.ExecuteReader(CommandBehavior.Default);
                                ArrayList temp1 = new ArrayList();

                                while (resReader.Read())
                                {
                                    // The column value is read as text and parsed as groups split
                                    // by '|', each group being comma-separated byte values; e.g.
                                    // "1,2|3" gives [[1, 2], [3]].
                                    string buff = resReader["TableData"].ToString();
                                    string[] results = buff.Split(new char[] { '|' });
                                    byte[][] resultBuffer = new byte[results.Length][];

                                    for (int j = 0; j < results.Length; j++)
                                    {
                                        string[] resultByte = results[j].Split(new char[] { ',' });
                                        resultBuffer[j] = new byte[resultByte.Length];
                                        for (int k = 0; k < resultByte.Length; k++)
                                        {
                                            try
                                            {
                                                // An entry that is not a valid byte leaves a 0 in
                                                // its slot and parsing continues.
                                                resultBuffer[j][k] = byte.Parse(resultByte[k]);

                                            }
                                            catch (FormatException)
                                            {

                                            }
                                        }
                                    }

                                    VFSResult result = new VFSResult();
                                    result.setResult(resultBuffer);
                                    temp1.Add(result);
                                }
                                // Each product carries one VFSResult per table data row found for
                                // it.
                                prod.setTestedResults((VFSResult[])temp1.ToArray(typeof(VFSResult)));
                                tmp++;
                                products.Add(prod);
                        }



                        proc.setTestedDUTs((VFSProduct[])products.ToArray(typeof(VFSProduct)));
                        procIDs.Add(proc);
                    }

                    curStation.setMeasuredProcedures((VFSProcedure[]) procIDs.ToArray(typeof(VFSProcedure)));
                    curStation.setStationInstruments((VFSInstrument[])serials.ToArray(typeof(VFSInstrument)));





                    stationList.Add(curStation);
                }
				dataReader.Close();
                // On any error the whole list is discarded and an empty array is returned.
                stations = (VFSStation[])stationList.ToArray(typeof(VFSStation));
            }
            catch (System.Exception ex)
            {
                VFLogWriter.WriteLine("Error occured. Exception details: " + ex.ToString()); 
                stations = new VFSStation[0];
            }
           
        }
		
		/// <summary>
		/// Returns each distinct instrument product number, trimmed and sorted by the query.
		/// </summary>
		public string[] GetInstrumentProductNumbers()
		{
		    DataSet ds;
            string SQL;
            OdbcCommand cmd;
            OdbcDataAdapter adapter;
            ArrayList filter;
            string[] productNumberList;
            
            try
			{
			ds = new DataSet();
             // Trimming happens in the query so that values that differ only by surrounding spaces
             // collapse under DISTINCT; the C# loop trims again.
             SQL = "SELECT DISTINCT LTRIM(RTRIM(ProductNumber)) AS ProductNumber " + 
                                                        "FROM instruments " +
													    "ORDER BY ProductNumber";

            cmd = new OdbcCommand(SQL, m_DBConnection);
            adapter = new OdbcDataAdapter();
            adapter.SelectCommand = cmd;
            adapter.Fill(ds);
            
            filter = new ArrayList();

            // Reads the first table of the filled set; the adapter builds one table for this
            // single query.
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                     filter.Add(dr["ProductNumber"].ToString().Trim());                      
            }
            productNumberList = (string[]) filter.ToArray(typeof(string));
			}
            catch (System.Exception ex)
            {
                VFLogWriter.WriteLine("Error occured. Exception details: " + ex.ToString()); 
                productNumberList = new string[0];
            }
            return productNumberList;
		}

        /// <summary>
        /// Returns product numbers from products, deduplicated in the order the query sorts them.
        /// </summary>
        public string[] GetAllProductNumbers()
        {
            ArrayList filter;
            string SQL;
            DataTable dt;
            string[] result;

            try
            {

                filter = new ArrayList();
                
                SQL = @"SELECT LTRIM(RTRIM(ProductNumber))
					    FROM products
					    ORDER BY ProductNumber";
                dt = GetDataTableFromQuery(SQL, m_DBConnection);
                foreach (DataRow item in dt.Rows)
                {
                    // Deduplication keeps the first occurrence; Contains scans the list, so the
                    // cost grows with the square of the row count.
                    if (!filter.Contains(item[0])) { filter.Add(item[0]); }
                }
                result = (string[])filter.ToArray(typeof(string));
            }
            catch (System.Exception ex)
            {
                VFLogWriter.WriteLine("Error occured. Exception details: " + ex.ToString()); 
                result = new string[0];
            }
            return result;

        }

        /// <summary>
        /// Returns ProductID and SerialNumber for every product with the given product number, or
        /// an empty table on error.
        /// </summary>
        public DataTable GetDUTIDsFromProductNumber(string productNumber)
        {
            try
				{ 
					string sqlString="SELECT ProductID,SerialNumber FROM products WHERE ProductNumber=?";		
					return GetDataTableFromQuery(sqlString,m_DBConnection,productNumber); 
				}
				catch(System.Exception ex)
				{ 
                    VFLogWriter.WriteLine("Error occured. Exception details: " + ex.ToString()); 
					return new DataTable();
				} 
        }

        /// <summary>
        /// Returns the description of the first productinfo row for the number, or "" when there is
        /// none or on error.
        /// </summary>
        public string GetProductDescriptionFromProductNumber(string number)
        {
            try
			{  
				string sqlString="SELECT * FROM productinfo WHERE ProductNumber= ?";		
				DataTable dt = GetDataTableFromQuery(sqlString,m_DBConnection,number); 			
				if(dt.Rows.Count>0)
				{    
					// The cast throws if the description is NULL, and that path also returns "".
					return (string) dt.Rows[0]["Description"]; 
				} 
			}
			catch(System.Exception ex)
			{    VFLogWriter.WriteLine("Error occured. Exception details: " + ex.ToString());  
				return ""; 
			} 
			return "";
        }

        /// <summary>
        /// Returns the product row joined with its productinfo row; the left join keeps the product
        /// when no productinfo row exists.
        /// </summary>
        public DataTable GetProductInfosFromProductID(int productID)
        {
            try
				{ 
					string sqlString="SELECT * " +
										 "FROM products Left join productinfo on ( products.ProductNumber = productinfo.ProductNumber ) " +
										 "WHERE ( ( products.ProductID= "+ productID +" ) )";
					return GetDataTableFromQuery(sqlString,m_DBConnection); 
				}
				catch(System.Exception ex)
				{ 
                    VFLogWriter.WriteLine("Error occured. Exception details: " + ex.ToString()); 
					return new DataTable();
				} 
        }

        /// <summary>
        /// Returns the mastersequence rows configured for a product number, or an empty table on
        /// error.
        /// </summary>
        public DataTable GetMasterSequenceFromProductNumber(string productNumber)
        {
            
            try
            { 
                string sqlString="SELECT ProcedureID, ProcedureName, ProcedureSubSetName, ProcedureSetName, ProductNumber FROM mastersequence WHERE ProductNumber = ?";		
                return GetDataTableFromQuery(sqlString,m_DBConnection,productNumber); 
            }
            catch(System.Exception ex)
            { 
                VFLogWriter.WriteLine("Error occured. Exception details: " + ex.ToString()); 
                
                return new DataTable();
            } 
            
        }

        /// <summary>
        /// Returns one row per table data block of every procedure result of the product, joined
        /// with its sequence. groupByTableData, userLabelFilter and the date filters do not enter
        /// the query.
        /// </summary>
        public DataTable GetTreeDataFromProductID(int productID, bool groupByTableData, string userLabelFilter, DateTime fromDateFilter, DateTime toDateFilter)
        {
            try
				{  

					// The inner joins drop procedure results that have no table data or no
					// sequence row.
					string sqlString = "SELECT products.ProductID, products.ProductNumber, procedureresults.ProcedureResultID, procedureresults.ProcedureID, procedureresults.Result, procedureresults.Start, procedureresults.ProcedureResultName, tabledatas.TableDataID, tabledatas.TableDataName, procedureresults.SequencesID, sequences.UserLabel, sequences.Temperature, sequences.Humidity " +
										 "FROM procedureresults, products, sequences, tabledatas " +
										 "WHERE (procedureresults.ProductNumber = products.ProductNumber AND procedureresults.SerialNumber = products.SerialNumber AND sequences.SequencesID = procedureresults.SequencesID AND tabledatas.ProcedureResultID = procedureresults.ProcedureResultID) AND products.ProductID =" 
										+ productID;
					return GetDataTableFromQuery(sqlString,m_DBConnection); 
				}
				catch(System.Exception ex)
				{ 
                    VFLogWriter.WriteLine("Error occured. Exception details: " + ex.ToString()); 
					return new DataTable();
				} 
        }

        /// <summary>
        /// Returns the details of one procedure result together with its sequence, runtime and
        /// station; a missing row at any join step gives an empty table.
        /// </summary>
        public DataTable GetProcedureResultsFromProcedureResultID(int procedureResultID)
        {
            try
				{
					DataSet dataSet = new DataSet();
					string sqlString="SELECT procedureresults.ProcedureResultName, procedureresults.Result, " +
										 "procedureresults.Start, procedureresults.Duration, procedureresults.Comment, sequences.UserLabel, " +
										 "sequences.Temperature, sequences.Humidity, runtimes.UserName, runtimes.TestSW_Version, " +
										 "stations.StationName " 
										 + "FROM stations, runtimes, sequences, procedureresults " +
										 "WHERE ( stations.StationID = runtimes.StationID AND runtimes.RuntimeID = sequences.RuntimeID AND sequences.SequencesID = procedureresults.SequencesID ) "
										 + "AND ( ( procedureresults.ProcedureResultID = " + procedureResultID + " ) )";
					return GetDataTableFromQuery(sqlString,m_DBConnection); 
				}
				catch(System.Exception ex)
				{     
                    VFLogWriter.WriteLine("Error occured. Exception details: " + ex.ToString()); 
					return new DataTable();
				}
        }

        /// <summary>
        /// Returns a DataSet whose single table holds the still-compressed table data with its
        /// sequence conditions and start time.
        /// </summary>
        public DataSet GetTableDataInfosFromTableDataID(int tableDataID)
        {
			try
			{  
					DataSet dataSet = new DataSet();
                    OdbcCommand updCmd = new OdbcCommand(@"
					SELECT TableData, TableDataID, UserLabel, Temperature, Humidity, procedureresults.Start
					FROM tabledatas inner join procedureresults on tabledatas.ProcedureResultID = procedureresults.ProcedureResultID
							inner join sequences on procedureresults.SequencesID = sequences.SequencesID
					WHERE (TableDataID = " + tableDataID +")",m_DBConnection);

					OdbcDataAdapter dataAdapter = new OdbcDataAdapter();
					dataAdapter.SelectCommand = updCmd;
					dataAdapter.Fill(dataSet);
					return dataSet;
			}
			catch(System.Exception ex)
			{  
                VFLogWriter.WriteLine("Error occured. Exception details: " + ex.ToString()); 
				return new DataSet(); 
			} 
        }

        /// <summary>
        /// Returns the image bytes of one table data block as stored; unlike GetTableDataList with
        /// images, no DecompressStream call is made here.
        /// </summary>
        public byte[][] GetZippedImagesFromTableDataID(int tableDataID)
        {
            try
				{ 
				string query = "SELECT * FROM tableimages WHERE TableDataID='" + tableDataID + "'";

               DataTable dt = GetDataTableFromQuery(query, m_DBConnection);
				byte[][] buffers = new byte[dt.Rows.Count][];
               int i = 0;
               foreach (DataRow dr in dt.Rows)
               {
                   MemoryStream slimPos = new MemoryStream((byte[])dr["image"]);
                   // ToArray copies the bytes into a separate array the size of the data.
                   buffers[i] = slimPos.ToArray();      
                   slimPos.Close();  
                   i++;
               }
			   return buffers ;
               
				}
				catch(System.Exception ex)
				{  
                    VFLogWriter.WriteLine("Error occured. Exception details: " + ex.ToString()); 
					return new byte[0][];
				} 
        }

        /// <summary>
        /// Same query as GetZippedImagesFromTableDataID, but it returns the raw rows instead of
        /// byte arrays.
        /// </summary>
        public DataTable GetZippedImagesFromTableDataIDDataTable(int tableDataID)
        {
            try
				{ 
				string query = "SELECT * FROM tableimages WHERE TableDataID='" + tableDataID + "'";

				System.Data.DataTable dt= GetDataTableFromQuery(query, m_DBConnection);
			    return dt ;
               
				}
				catch(System.Exception ex)
				{  
                    VFLogWriter.WriteLine("Error occured. Exception details: " + ex.ToString()); 
					return new DataTable();
				} 
        }

        /// <summary>
        /// Returns tree rows, as in GetTreeDataFromProductID, for several product IDs at once, also
        /// filtered by product number.
        /// </summary>
        public DataTable GetTreeDataFromMultipleProducts(string productNumber, int[] productionIDList)
        {
            DataSet dataSet;
			StringBuilder builder;
            OdbcCommand queryCmd;
            OdbcDataAdapter adapter;
            DataTable dt;
			

			try
			{
			dataSet =  new DataSet();		
			builder = new StringBuilder();
         
            foreach(int ID in productionIDList)
            {
                // For IDs {4, 9} the builder holds "4 OR products.ProductID =9 OR
                // products.ProductID =", and removing the last separator leaves "4 OR
                // products.ProductID =9".
                builder.Append(ID.ToString() + " OR products.ProductID =");
            }
            // An empty ID list leaves the builder shorter than the separator; Remove throws, and
            // the outer catch returns an empty table.
            builder.Remove(builder.Length - " OR products.ProductID =".Length," OR products.ProductID =".Length);

                try 
                { 
                    // Table names are qualified with the "valiframe" database name, unlike the
                    // other queries; the product number is the only bound value.
                    queryCmd = CreateCommand(@"SELECT products.ProductID , products.ProductNumber , procedureresults.ProcedureResultID , procedureresults.ProcedureID , procedureresults.Result , procedureresults.Start , procedureresults.ProcedureResultName , tabledatas.TableDataID , tabledatas.TableDataName , procedureresults.SequencesID , sequences.UserLabel , sequences.Temperature , sequences.Humidity FROM valiframe.procedureresults procedureresults , valiframe.products products , valiframe.sequences sequences , valiframe.tabledatas tabledatas WHERE (procedureresults.ProductNumber = products.ProductNumber AND procedureresults.SerialNumber = products.SerialNumber AND sequences.SequencesID = procedureresults.SequencesID AND tabledatas.ProcedureResultID = procedureresults.ProcedureResultID) AND (products.ProductID ="+ builder.ToString() + ") AND products.ProductNumber = ?", productNumber);

    adapter = new OdbcDataAdapter();
    adapter.SelectCommand = queryCmd;
    
	
    adapter.Fill(dataSet);
                }
                catch(Exception ex)
                {
                     // The inner catch throws again, so the outer catch logs the error and returns
                     // an empty table.
                     throw ex;
                }
    // Fill puts the single result in Tables[0].
    dt = dataSet.Tables[0];
    return dt;
			}
			catch(System.Exception ex)
			{ 
                VFLogWriter.WriteLine("Error occured. Exception details: " + ex.ToString()); 
					return new DataTable();
			} 
        }

        /// <summary>
        /// Returns the decompressed table data blocks of one procedure result; the return value is
        /// true even after an error, when the list is empty.
        /// </summary>
        public bool GetTableDataList(int procedureResultID, out byte[][] tableDataList)
        {
            try
            {
                string query = "SELECT * FROM tabledatas WHERE procedureResultID='" + procedureResultID + "'";

                DataTable dt = GetDataTableFromQuery(query, m_DBConnection);
                tableDataList = new byte[dt.Rows.Count][];
                int i = 0;
                foreach (DataRow dr in dt.Rows)
                {
                    MemoryStream zippedIn = new MemoryStream((byte[])dr["TableData"]);
                    MemoryStream normal = VFZip.DecompressStream(zippedIn);
                    // Each block is decompressed before it is returned, in the order the query
                    // returns the rows.
                    tableDataList[i++] = normal.GetBuffer();
                }

            }
            catch (System.Exception ex)
            {                VFLogWriter.WriteLine("Error occured. Exception details: " + ex.ToString()); 
                tableDataList = new byte[0][];
            }
            return true;
        }
        /// <summary>
        /// Like the two-argument overload, but also returns the decompressed images of each block;
        /// images[i] belongs to tableDataList[i].
        /// </summary>
        public bool GetTableDataList(int procedureResultID, out byte[][] tableDataList, out byte[][][] images)
        {
            try
            {
                string query = "SELECT * FROM tabledatas WHERE procedureResultID='" + procedureResultID + "'";

                DataTable dt = GetDataTableFromQuery(query, m_DBConnection);
                tableDataList = new byte[dt.Rows.Count][];
                images = new byte[dt.Rows.Count][][];
                int i = 0;
                foreach (DataRow dr in dt.Rows)
                {
                    MemoryStream zippedIn = new MemoryStream((byte[])dr["TableData"]);
                    MemoryStream normal = VFZip.DecompressStream(zippedIn);
                    tableDataList[i] = normal.GetBuffer();

                    //GetImage
					int tableDataID = (int)dr["TableDataID"];
                    // The images are looked up by the TableDataID of the current table data row.
                    query = "SELECT * FROM tableimages WHERE TableDataID='" + tableDataID + "'";
                    DataTable imageDataTable = this.GetDataTableFromQuery(query, m_DBConnection);
   
                    images[i] = new byte[imageDataTable.Rows.Count][];

                    int j = 0;
                    foreach (DataRow imageDataRow in imageDataTable.Rows)
                    {
                        MemoryStream zippedImageIn = new MemoryStream((byte[])imageDataRow["image"]);
                        MemoryStream imageOut = VFZip.DecompressStream(zippedImageIn);
						images[i][j++] = imageOut.GetBuffer();
 

                    }
					
                    i++;

                }
                
            }
            catch (System.Exception ex)
            {
                VFLogWriter.WriteLine("Error occured. Exception details: " + ex.ToString()); 
                tableDataList = new byte[0][];
                images = new byte[0][][];
            }
            // Returns true on both paths; failure shows only as empty arrays.
            return true;
        }

        /// <summary>
        /// Runs a SELECT with positional parameters and returns its first result table. On any
        /// error it logs and returns an empty DataTable, so callers that read Rows[0] throw an
        /// IndexOutOfRangeException, which their own catch blocks handle.
        /// </summary>
        private DataTable GetDataTableFromQuery(string query, OdbcConnection conn, params object[] values)
        {
            try
            {
                OdbcDataAdapter da = new OdbcDataAdapter(query, conn);
                foreach (object value in values)
                {
                    // ODBC binds ? markers by position, so values must be passed in marker order;
                    // the "?" name is not used for matching. A null value is bound as an empty
                    // string.
                    da.SelectCommand.Parameters.AddWithValue("?", value ?? "");
                }
                DataSet dt = new DataSet();
                da.Fill(dt);
                return dt.Tables[0];
            }
            catch (Exception ex)
            {
                VFLogWriter.WriteLine("Error occured. Exception details: " + ex.ToString()); 
                return new DataTable();
            }
        } 

        /// <summary>
        /// Builds a command on the shared connection with positional parameters, replacing null
        /// with "". Callers may add more parameters after these, as the table data inserts do with
        /// the binary block.
        /// </summary>
        private OdbcCommand CreateCommand(string sql, params object[] values)
        {
            OdbcCommand cmd = new OdbcCommand(sql, m_DBConnection);
            foreach (object value in values)
            {
                cmd.Parameters.AddWithValue("?", value ?? "");
            }
            return cmd;
        }

		 
		  
		/// <summary>
		/// Updates or inserts one named property of a product. The name is matched with LIKE, so
		/// wildcard characters in it can match another property; then the first matching row is
		/// updated.
		/// </summary>
		public void SaveProductProperty(int productID,string name, string value)
		{ 
			try
			{ 
				// does it exist
				string sqlString = "SELECT * FROM productproperties WHERE ProductID="+productID+" AND (name LIKE ?)";
				DataTable dt = GetDataTableFromQuery(sqlString,m_DBConnection,name);
				if(dt.Rows.Count>0)
				{
					// The update targets the row by ProductPropertyID and rewrites ProductID, name
					// and value, with the name and value bound in that order.
					sqlString = "UPDATE productproperties SET ProductID='" + productID 
						+ "',NAME=?,VALUE=? WHERE ProductPropertyID='" + (int)dt.Rows[0]["ProductPropertyID"] + "'";
				}
				else
				{
					// With no matching row a new one is inserted; the product ID is embedded and
					// the name and value are bound.
					sqlString = "INSERT INTO productproperties (ProductID,NAME,VALUE) VALUES "
						+ "('" + productID + "',?,?)";
				}
				OdbcCommand updCmd = CreateCommand(sqlString, name, value);
				  updCmd.ExecuteNonQuery();
             
			}
			catch(System.Exception ex)
			{ 
                VFLogWriter.WriteLine("Error occured. Exception details: " + ex.ToString()); 
			} 
		}

        /// <summary>
        /// Returns all stored properties of one product, or an empty table on error.
        /// </summary>
        public DataTable GetProductPropertiesFromProductID(int productID)
        {
            try
				{ 
					string sqlString="SELECT * FROM productproperties WHERE productID='"+ productID+"'";		
					return GetDataTableFromQuery(sqlString,m_DBConnection); 
				}
				catch(System.Exception ex)
				{ 
                    VFLogWriter.WriteLine("Error occured. Exception details: " + ex.ToString()); 
					return new DataTable();
				} 
        }

        #endregion
    }
}
