/*
 * Tests drive the VFAg16900A driver over .NET Remoting against an Ag16900AServer published on a
 * loopback port. WithServer starts a fresh server for each use and removes it afterwards. The
 * first test has the driver set up a capture, then feeds counter values into the server through
 * Capture and reads them back through the driver. The second test checks that a failed connect
 * leaves the driver disconnected and still able to connect later.
 */
using System;
using System.Net;
using System.Net.Sockets;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.VFAg16900AServer;
using Xunit;

namespace TelbeRen.Tests
{
	/// <summary>
	/// Part 006: the 16900A logic analyser through .NET Remoting, with the analyser PC's server
	/// stood in for on 127.0.0.1.
	/// </summary>
	[Collection("TelbeRen static state")]
	public class Ag16900ATests
	{
		private static int FreePort()
		{
			// Port 0 makes the OS pick a free port; the listener is stopped at once so the server
			// can bind that port.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		private static void WithServer(Action<Ag16900AServer, string> use)
		{
			int port = FreePort();
			Ag16900AServer server = new Ag16900AServer("16902B", "03.67.0000");
			server.Publish(port);
			try
			{
				use(server, "127.0.0.1:" + port);
			}
			finally
			{
				// Publish registers a channel named VFAg16900AServer, and registering that name
				// again while it is still registered would throw, so it is removed even when the
				// test fails.
				server.Unpublish();
			}
		}

		// Job 3
		[Fact]
		public void Analyzer_LoadedConnectsThroughServerRunsGeneratorAndReadsBerCounters()
		{
			WithServer((server, address) =>
			{
				VFAg16900A analyzer = (VFAg16900A)AgDrivers.Create("VFAg16900A.dll");
				analyzer.Connect(address, TimeSpan.FromSeconds(5), true, false);
				try
				{
					Assert.Equal("16902B 03.67.0000", analyzer.Model + " " + analyzer.InstrumentRevision);
					analyzer.LoadConfigFromLA(@"c:\MIPI\HSSetup.ala");
					analyzer.LoadGeneratorFile(@"c:\MIPI\HSBurst.pgf", 1);
					analyzer.RunGenerator(RunModeE.Reset);
					analyzer.Run();
					Assert.Equal(@"c:\MIPI\HSSetup.ala", server.Configuration);
					Assert.Equal(RunModeE.Reset, server.GetGeneratorRunMode(1));
					Assert.True(server.Running);

					// Capture sets counter 1 to the bits and counter 2 to the errors, and
					// GetCounters returns exactly those two values.
					server.Capture(1000000, 3);
					analyzer.Stop();
					Assert.False(server.Running);
					Assert.Equal(new[] { 1000000, 3 }, analyzer.GetCounters());
				}
				finally
				{
					analyzer.Disconnect();
				}
				Assert.False(analyzer.Connected);
				Assert.Null(analyzer.GetCounters());
			});
		}

		[Fact]
		public void ServerNotReachable_ConnectFailsAndFreesTheChannelForTheNextConnect()
		{
			VFAg16900A analyzer = new VFAg16900A();
			// Nothing is listening on the freshly freed port, so the connect has to fail.
			ApplicationException e = Assert.Throws<ApplicationException>(() => analyzer.Connect("127.0.0.1:" + FreePort(), TimeSpan.FromSeconds(5), true, false));
			Assert.StartsWith("Could not connect to Logic Analyzer.", e.Message);
			Assert.False(analyzer.Connected);
			Assert.Null(analyzer.GetCounters());
			analyzer.Run();

			WithServer((server, address) =>
			{
				analyzer.Connect(address, TimeSpan.FromSeconds(5), true, false);
				Assert.True(analyzer.Connected);
				analyzer.Disconnect();
				// This analyzer never called Run on this server, so Running stays false.
				Assert.False(server.Running);
			});
		}
	}
}
