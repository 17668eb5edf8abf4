using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelbeRen.ValiFrame.ProductFamilies.SerialBusFamily;
using TelbeRen.ValiFrame.ValiFrameRemote;
using Xunit;

namespace TelbeRen.Tests
{
	/// <summary>
	/// Part 039 as a host (the remote example) calls it, on the D-PHY station.
	/// </summary>
	[Collection("TelbeRen static state")]
	public class ValiFrameRemoteTests
	{
		[Fact]
		public void RunsASelectedProcedureForwardsItsDialogAndReturnsXml()
		{
			// The remote's tree belongs to the thread that creates it, which must handle messages.
			ValiFrameRemote remote = TestUi.Invoke(() => new ValiFrameRemote());
			try
			{
				Assert.Contains("DPhy", remote.GetApplications());
				Assert.True(TestUi.Invoke(() => remote.InitApplication("DPhy") && remote.ConfigureProductNoDialog()));
				int[] ids;
				string[] names;
				remote.GetProcedures(out ids, out names);
				int id = ids[Array.IndexOf(names, "Test 2.3.1 Vcmrx Tolerance Clock")];
				List<VFDialogE> dialogs = new List<VFDialogE>();
				remote.DialogPopUp += (s, d) => { dialogs.Add(d.DialogType); d.DialogResult = d.DefaultDialogResult; };

				Task<string> run = Task.Run(() => remote.RunProcedure(id));
				Assert.True(run.Wait(300000));
				Assert.Contains("<ProcedureID>" + id + "</ProcedureID>", run.Result);
				Assert.Contains(VFDialogE.ConnectionDialog, dialogs);
			}
			finally
			{
				// Unhooks the remote from the dialog manager, so later dialogs reach their own owners.
				TestUi.Invoke(remote.Dispose);
			}
		}

		// A host's abort that arrives as the run ends (here on the run's last status, "Complete") leaves "Abort" as the
		// status: the blocking run still returns with the procedure's result instead of waiting for ever.
		[Fact]
		public void RunProcedureAbortedAsTheRunEnds_Returns()
		{
			ValiFrameRemote remote = TestUi.Invoke(() => new ValiFrameRemote());
			try
			{
				Assert.True(TestUi.Invoke(() => remote.InitApplication("DPhy") && remote.ConfigureProductNoDialog()));
				int[] ids;
				string[] names;
				remote.GetProcedures(out ids, out names);
				int id = ids[Array.IndexOf(names, "Test 2.3.1 Vcmrx Tolerance Clock")];
				remote.DialogPopUp += (s, d) => { d.DialogResult = d.DefaultDialogResult; };
				remote.StatusChanged += (s, d) => { if (d == "Complete") remote.Abort(); };

				Task<string> run = Task.Run(() => remote.RunProcedure(id));
				Assert.True(run.Wait(120000), "the blocking run did not return");
				Assert.Equal("Abort", remote.GetActualStatus());
				Assert.Contains("<ProcedureID>" + id + "</ProcedureID>", run.Result);
			}
			finally
			{
				TestUi.Invoke(remote.Dispose);
			}
		}

		// In the version 2 format, the XML of one procedure holds that procedure's result.
		[Fact]
		public void XmlResultOfAProcedureInVersion2HoldsItsResult()
		{
			ValiFrameRemote remote = TestUi.Invoke(() => new ValiFrameRemote());
			try
			{
				Assert.True(TestUi.Invoke(() => remote.InitApplication("DPhy") && remote.ConfigureProductNoDialog()));
				int[] ids;
				string[] names;
				remote.GetProcedures(out ids, out names);
				remote.GetProcedure(ids[0]).SetResult(new VFSerialBusProcedureResult("Result") { ProcedureID = ids[0] });
				remote.SetXmlResultFormat(ResultFormatE.Version2);
				Assert.Contains("<ProcedureID>" + ids[0] + "</ProcedureID>", remote.GetXMLProcedureResult(ids[0]).Single());
			}
			finally
			{
				TestUi.Invoke(remote.Dispose);
			}
		}
	}
}
