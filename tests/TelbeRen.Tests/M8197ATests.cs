using System;
using Microsoft.Win32;
using ScpiDevice;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;
using Xunit;

namespace TelbeRen.Tests
{
	/// <summary>
	/// Part 005: the M8197A synchronisation module on the SCPI device stand-in (its use as master
	/// of an M8195A is in M8195ATests).
	/// </summary>
	[Collection("TelbeRen static state")]
	public class M8197ATests
	{
		// Job 1
		[Fact]
		public void Driver_LoadedConnectsIdentifiesResetsStoresSettingsAndLeavesConfigModeOnDisconnect()
		{
			using (ScpiDeviceServer dev = new ScpiDeviceServer("Keysight Technologies,M8197A,SN1,1.0", 0))
			{
				VFAgM8197A master = (VFAgM8197A)AgDrivers.Create("VFAgM8197A.dll");
				// A freshly loaded driver is offline until Connect.
				Assert.True(master.Offline);
				master.Connect(AgDrivers.Address(dev), TimeSpan.FromSeconds(5), true, true);
				Assert.False(master.Offline);
				Assert.Equal("M8197A", master.Model);
				master.SetFrequency(60e9);
				Assert.Equal(60e9, master.GetFrequency());
				// The 60 GHz set just before must not survive Reset, which brings the frequency
				// back to 0.
				Assert.True(master.Reset());
				Assert.Equal(0, master.GetFrequency());
				Assert.Equal("", master.GetOptions() + master.GetLicenseInfo());
				AgDrivers.AssertSettingsStoredAndReadBack(master, new VFAgM8197A());

				// A separate VFVisaInstrument probe reads the module after Disconnect, so the
				// check does not depend on the driver's own state: configuration mode is on,
				// despite the false set here.
				master.SetConfigMode(false);
				master.Disconnect();
				Assert.False(master.Connected);
				VFVisaInstrument probe = new VFVisaInstrument("Probe");
				probe.Connect(AgDrivers.Address(dev), TimeSpan.FromSeconds(5), false, false);
				Assert.True(probe.QueryBool("Configuration mode", ":INST:MMOD:CONF?"));
				probe.Disconnect();
			}
		}

		[Fact]
		public void TriggerModes_TriggeredRefusedOthersGateOrRunContinuously()
		{
			using (ScpiDeviceServer dev = new ScpiDeviceServer("Keysight Technologies,M8197A,SN1,1.0", 0))
			{
				VFAgM8197A master = new VFAgM8197A();
				master.Connect(AgDrivers.Address(dev), TimeSpan.FromSeconds(5), true, false);
				master.SetTriggerMode(TriggerModeE.Gated);
				Assert.Equal("0 1", master.QueryString("INIT:CONT?") + " " + master.QueryString(":INIT:GATE?"));
				// The refused Triggered mode must leave the gated state untouched, so the same
				// query is repeated.
				Assert.Throws<NotSupportedException>(() => master.SetTriggerMode(TriggerModeE.Triggered));
				Assert.Equal("0 1", master.QueryString("INIT:CONT?") + " " + master.QueryString(":INIT:GATE?"));
				master.SetTriggerMode(TriggerModeE.Continuous);
				Assert.Equal("1 0", master.QueryString("INIT:CONT?") + " " + master.QueryString(":INIT:GATE?"));
				master.SetReferenceClockSource(ClockSourceE.INTernal);
				// The module reports the internal reference as AXI.
				Assert.Equal("AXI", master.QueryString("SOUR:ROSC:SOUR?"));
				master.SetReferenceClockSource(ClockSourceE.EXTernal);
				Assert.Equal("EXTernal", master.QueryString("SOUR:ROSC:SOUR?"));
				master.Disconnect();
			}
		}

		[Fact]
		public void EmptyAddress_ReportsOnlineWithoutSessionAndStartDoesNothing()
		{
			VFAgM8197A master = new VFAgM8197A();
			// An empty address gives online without a session, so Start, GetOptions and
			// GetNumberOfChannels return empty or 0 without failing.
			master.Connect("", TimeSpan.FromSeconds(1), true, true);
			Assert.False(master.Offline);
			Assert.False(master.Connected);
			master.Start();
			Assert.Equal("", master.GetOptions());
			Assert.Equal(0, master.GetNumberOfChannels());
		}
	}
}
