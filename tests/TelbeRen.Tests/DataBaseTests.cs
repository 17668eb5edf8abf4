using System;
using System.Data.Odbc;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Threading;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.DataBase;
using TelbeRen.ValiFrame.DatabaseApplicationServer.RemoteObject;
using TelbeRen.ValiFrame.Sequence;
using Xunit;

namespace TelbeRen.Tests
{
	/// <summary>
	/// Parts 022/023: the server started as users start it (mono-service, README) on 127.0.0.1:8082 against MariaDB as
	/// 023_TelbeRen/db/setup.sh prepares it; the client VFProductDataBase in an AppDomain of its own (its remoting
	/// configuration can be made only once per AppDomain).
	/// </summary>
	[Collection("TelbeRen static state")]
	public class DataBaseTests : IDisposable
	{
		private readonly string m_Dir = Path.Combine(Path.GetTempPath(), "DataBaseTests_" + Guid.NewGuid().ToString("N"));

		public DataBaseTests()
		{
			Directory.CreateDirectory(Path.Combine(m_Dir, "Temp"));
			// The client rewrites the server address into its configuration in Root: a copy of the shipped one.
			File.Copy(Path.Combine(VFComponentLoader.DllFolder, "VFDataBaseClient.exe.config"), Path.Combine(m_Dir, "VFDataBaseClient.exe.config"));
		}

		public void Dispose() { try { Directory.Delete(m_Dir, true); } catch (IOException) { } }

		/// <summary>The station side in its own AppDomain, with Root and Temp in the test's folder.</summary>
		public class Client : MarshalByRefObject
		{
			private IVFDataBase m_DataBase;

			public void Connect(string dir, string server)
			{
				VFComponent.SettingsMode = SettingsModeE.Run;
				VFDirectories.SetDirectory("Root", dir);
				VFDirectories.SetDirectory("Temp", Path.Combine(dir, "Temp"));
				VFComponentClass settings = new VFComponentClass("Database");
				settings.Properties.Add(new VFString("ApplicationServerHostname", server));
				settings.Save();
				m_DataBase = new VFProductDataBase();
			}

			// Registers a product, stores runtime and sequence info and two procedure results, and reads the
			// product's history back: "id name procedureID result table=entry".
			public string[] StoreAndReadHistory(string serial)
			{
				VFProductInfo product = new VFProductInfo("Product Info") { ProductNumber = "DPHY-RX", SerialNumber = serial };
				Assert.True(m_DataBase.RegisterProduct(ref product) && product.ProductID > 0);
				VFRuntimeInfo runtime = new VFRuntimeInfo { UserName = "tester", StationID = 3 };
				VFSequenceInfo sequence = new VFSequenceInfo("Sequence Info") { UserLabel = serial };
				Assert.True(m_DataBase.StoreRuntimeInfo(ref runtime) && m_DataBase.StoreSequenceInfo(ref sequence));
				Assert.True(runtime.RuntimeID > 0 && sequence.SequenceID > 0);
				int[] ids = new int[2];
				for (int i = 0; i < 2; i++)
				{
					VFProcedureResult result = new VFProcedureResult("Eye " + i) { ProductInfo = product, SequenceInfo = sequence, ProcedureID = 10 + i,
						Value = i == 0 ? ProcedureResultType.Passed : ProcedureResultType.Failed };
					VFTableData table = new VFTableData("Eye table " + i, false, true);
					table.AddColumn(new VFColumnData("swing"));
					table.AddEntry("swing", "0." + (i + 4));
					result.ResultData.Add(table);
					Assert.True(m_DataBase.StoreProcedureResult(ref result));
					ids[i] = result.ProcedureResultID;
				}
				VFTableData[] stored;
				Assert.True(m_DataBase.GetTableDataList(ids[1], out stored));
				Assert.Equal("Eye table 1", stored.Single().Name);

				VFProcedureResult[] history;
				Assert.True(m_DataBase.GetProductProceduresHistory(product, new[] { 10, 11, 12 }, out history));
				return history.Select(r =>
				{
					string entry;
					Assert.True(((VFTableData)r.ResultData[0]).GetEntry("swing", 0, out entry));
					return string.Format("{0} {1} {2} {3}", r.Name, r.ProcedureID, r.Value, entry);
				}).ToArray();
			}

			// Registers a product with its settings through the server's accessor (a remoting proxy).
			public bool RegisterWithSettings(string serial, string settings)
			{
				DataBaseAccessor server = new DataBaseAccessor();
				Assert.True(RemotingServices.IsTransparentProxy(server));
				VFProductInfo product = new VFProductInfo("Product Info") { ProductNumber = "CPHY-RX", SerialNumber = serial, Comment = "with settings" };
				return server.RegisterProduct(ref product, settings);
			}
		}

		private static T InDomain<T>(System.Func<Client, T> work, string name)
		{
			AppDomain domain = AppDomain.CreateDomain(name, null, AppDomain.CurrentDomain.SetupInformation);
			try { return work((Client)domain.CreateInstanceAndUnwrap(typeof(Client).Assembly.FullName, typeof(Client).FullName)); }
			finally { AppDomain.Unload(domain); }
		}

		private static bool Listening(int port)
		{
			using (TcpClient client = new TcpClient())
				try { client.Connect(IPAddress.Loopback, port); return true; }
				catch (SocketException) { return false; }
		}

		// Runs the work with the server started as users start it (mono-service, README), stopped after it.
		private void WithServer(System.Action work)
		{
			string lockFile = Path.Combine(m_Dir, "VFDatabaseApplicationServer.lock");
			ProcessStartInfo start = new ProcessStartInfo("mono-service",
				string.Format("-d:\"{0}\" -l:\"{1}\" \"{2}\"", VFComponentLoader.DllFolder, lockFile, Path.Combine(VFComponentLoader.DllFolder, "VFDatabaseApplicationServer.exe")))
			{ UseShellExecute = false };
			start.EnvironmentVariables["MONO_IOMAP"] = "all";
			Assert.True(Process.Start(start).WaitForExit(30000));
			try
			{
				// Up when mono-service has written its lock file (the server's process id) and the port listens.
				for (int i = 0; i < 150 && !(File.Exists(lockFile) && Listening(8082)); i++) Thread.Sleep(200);
				Assert.True(File.Exists(lockFile));
				work();
			}
			finally
			{
				try { using (Process server = Process.GetProcessById(int.Parse(File.ReadAllText(lockFile).Trim()))) { server.Kill(); server.WaitForExit(10000); } }
				catch (Exception e) when (e is IOException || e is ArgumentException || e is FormatException) { }
			}
		}

		[Fact]
		public void Job3_ServerUnderMonoServiceStoresAndReadsBackThroughRemoting()
		{
			string serial = "SN" + DateTime.Now.Ticks;
			string[] history = null;
			WithServer(() => history = InDomain(c => { c.Connect(m_Dir, "127.0.0.1:8082"); return c.StoreAndReadHistory(serial); }, "station"));
			Assert.Equal(new[] { "Eye table 0 10 Passed 0.4", "Eye table 1 11 Failed 0.5" }, history);
		}

		// The product row that RegisterProduct(ref, settings) writes, read back with its settings (setup.sh's database and user).
		[Fact]
		public void Job4_ProductWithSettingsRegisteredThroughServerAndReadBack()
		{
			string serial = "SN" + DateTime.Now.Ticks;
			WithServer(() => Assert.True(InDomain(c => { c.Connect(m_Dir, "127.0.0.1:8082"); return c.RegisterWithSettings(serial, "HS Frequencies=2.5 GHz"); }, "station")));
			using (OdbcConnection db = new OdbcConnection("Driver={MariaDB Unicode};Server=127.0.0.1;Database=valiframe;Uid=vfuser;Pwd=vfpass"))
			{
				db.Open();
				OdbcCommand select = new OdbcCommand("SELECT p.ProductID, p.ProductNumber, p.Comment, s.SettingValue FROM products p JOIN productsettings s ON s.ProductSettingID = p.ProductSettingID WHERE p.SerialNumber = ?", db);
				select.Parameters.AddWithValue("?", serial);
				using (OdbcDataReader row = select.ExecuteReader())
				{
					Assert.True(row.Read());
					Assert.True(row.GetInt32(0) > 0);
					Assert.Equal("CPHY-RX with settings HS Frequencies=2.5 GHz", row.GetString(1) + " " + row.GetString(2) + " " + row.GetString(3));
					Assert.False(row.Read());
				}
			}
		}

		[Fact]
		public void Job6_ServerNotReachableAndBadCredentials()
		{
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			string error = InDomain(c =>
			{
				try { c.Connect(m_Dir, "127.0.0.1:" + port); return "connected"; }
				catch (ApplicationException e) { return e.Message; }
			}, "unreachable");
			Assert.StartsWith("Can not connect to database application server!", error);
			Assert.Contains("tcp://127.0.0.1:" + port + "/", File.ReadAllText(Path.Combine(m_Dir, "VFDataBaseClient.exe.config")));

			// The server's accessor with a wrong password: the failure is only logged, the product gets no ID.
			DataBaseAccessor accessor = new DataBaseAccessor();
			accessor.ConnectToDataBase("{MariaDB Unicode}", "127.0.0.1", "valiframe", "vfuser", "wrong password");
			VFProductInfo product = new VFProductInfo("Product Info") { ProductNumber = "DPHY-RX", SerialNumber = "SN-bad-credentials" };
			Assert.True(accessor.RegisterProduct(ref product));
			Assert.Equal(-1, product.ProductID);
		}
	}
}
