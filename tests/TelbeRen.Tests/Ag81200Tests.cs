/*
 * Tests the ParBERT driver VFAg81200 against a system that Hp81200.AddSystem registers under a
 * fresh name for each test, and the sequence and segment text that ParBertSequenceGenerator makes
 * from parsed scripts. A driver has to be set online (Offline = false) before Connect, which takes
 * "server:system". Script parses a script and runs the preprocessor and then the postprocessor for
 * two channels, as the generator expects. The checks cover module identity, port wiring, sequence
 * text, run state, driver error messages and BER.
 */
using System;
using System.IO;
using System.Linq;
using Agilent.TMFramework.InstrumentDriverInterop;
using Agilent.TMFramework.InstrumentDriverInterop.VxipnpWrappers;
using TelbeRen.ValiFrame.Instruments;
using Xunit;

namespace TelbeRen.Tests
{
	/// <summary>
	/// Part 008: the ParBERT 81250 through the stand-in of its driver wrapper Hp81200, and the
	/// sequence text made from a 034 sequence script. The firmware server is named 127.0.0.1, not
	/// "localhost", which would start and probe the Windows firmware server processes.
	/// </summary>
	public class Ag81200Tests
	{
		/// <summary>A system of a clock module, a generator module of two connectors and an analyser module.</summary>
		private static string AddSystem()
		{
			// A new GUID name for each call keeps tests from seeing each other's registered
			// systems.
			string system = "DSR_" + Guid.NewGuid().ToString("N");
			// Modules are given in order clock, generator with two connectors, analyser; the
			// connector list asserted below follows this order.
			Hp81200.AddSystem("127.0.0.1", "2203", system, "81250 13500", "DE41A00123", "5.90",
				new[] { new[] { "\"E4805B\", 13500 CLOCK" }, new[] { "\"E4861A\", 13500 GENERATOR", "\"E4861A\", 13500 GENERATOR" }, new[] { "\"E4863A\", 13500 ANALYZER" } });
			return system;
		}

		private static VFAg81200 Connect(string system)
		{
			VFAg81200 parBert = new VFAg81200();
			// Without this, Connect only keeps the address and does not connect, as the last test
			// shows.
			parBert.Offline = false;
			parBert.Connect("127.0.0.1:" + system, TimeSpan.FromSeconds(5), true, false);
			return parBert;
		}

		/// <summary>Parsed and processed for two channels, as a driver prepares a script.</summary>
		private static PatternSequence Script(string script)
		{
			// Parser syntax is set before every parse, so each script gets the COM alias, a 1 Gbps
			// default rate and no branching.
			SequenceParser.InitializeSyntax(new SequenceParserConfig {
				Known8b10bAliases = new[] { "COM" }, DefaultDatarates = new[] { 1e9m }, AllowBranching = false });
			// Both header blocks come out 1024 bits long, which is the block length in every
			// expected sequence below.
			PatternSequence sequence = SequenceParser.ParseSequenceFromString("Datarates: 1 Gbps;\nBlocks:\n  Prbs: HardwarePRBS(Order=7, Length=1024);\n"
				+ "  Sync: [0: 0xF0F0n64; 1: 0x0F0Fn64];\nSequence:\n" + script);
			ScriptConstraints twoChannels = new ScriptConstraints { NumberOfChannels = 2 };
			// The preprocessor runs before the postprocessor, both with the same two-channel
			// constraints.
			new SequencePreprocessor { Constraints = twoChannels }.ProcessSequence(sequence);
			new SequencePostprocessor { Constraints = twoChannels }.ProcessSequence(sequence);
			return sequence;
		}

		// Job 4
		[Fact]
		public void ParBert_SystemSetUpSequenceFromScriptLoadedRunAndStopped()
		{
			VFAg81200 parBert = Connect(AddSystem());
			Assert.Equal("ParBERT 81250 13500 DE41A00123", parBert.Model + " " + parBert.SerialNumber);
			Assert.Equal(BertSpeedClassE.G13, parBert.SpeedClass);
			Assert.Equal(new[] { "0102001", "0102002", "0103001" }, parBert.GetConnectorList().Select(c => c.ConnectorString));
			Assert.Equal(2, parBert.GetNoOfConnectors(BertConnectorTypeE.Generator, BertSpeedClassE.G13));

			parBert.Reset();
			parBert.SetClockSource(BertClockSourceE.Internal);
			parBert.SetFrequency(1e9);
			parBert.CreatePort(2, false);
			parBert.ConnectModuleConnectorToDataTerminal("0102001", 1, 1);
			parBert.ConnectModuleConnectorToDataTerminal("0102002", 1, 2);
			parBert.SetVoltageAmplitudeAndOffset(1, 0.4, 0.2);
			parBert.SetOutputState(1, true);
			Assert.Equal(BertClockSourceE.Internal, parBert.GetClockSource());
			Assert.True(parBert.IsTerminalConnected(1, 2));

			ParBertSequenceGenerator generator = new ParBertSequenceGenerator { NumberOfChannels = 2 };
			StringWriter sequence = new StringWriter();
			// GenerateSequenceData writes the sequence text and returns the blocks. Each block's
			// segment is set before the sequence that names it.
			foreach (PatternBlock block in generator.GenerateSequenceData(sequence, Script("  1. Sync, 2;\n  2. Prbs;\n  LoopTo 1;\n"), true, false))
			{
				StringWriter segment = new StringWriter();
				generator.GenerateSegmentData(segment, block, 0, true);
				parBert.SetSegment(segment.ToString());
			}
			parBert.SetSequence(sequence.ToString());
			Assert.Equal("(3.0,\"Step1\",(SEQ,(LOOP5,1,INF,\"00\",(SEQ,(LOOP1,0,2,\"00\",(BLOCK,0,1024,0,\"00\",(),\"Sync\",0,0)),"
				+ "\"Step2\",(BLOCK,0,1024,0,\"00\",(),\"Prbs\",0,0)))))", parBert.GetSequence());
			// one vector per bit, terminal 2 (channel 1) leftmost
			Assert.Equal(1024, parBert.GetSegmentPatternLength("Sync"));
			// Sync channel 0 starts with 0xF0F0 and channel 1 with 0x0F0F. The first four bits
			// give channel 1 = 0 and channel 0 = 1, so the line is "01"; the fifth bit flips both,
			// giving "10".
			Assert.Contains(":vectors:\n{\n01\n01\n01\n01\n10\n", parBert.GetSegment("Sync"));

			parBert.Start();
			// Start puts the system in the running state, and Stop leaves it finished rather than
			// idle.
			Assert.Equal(BertSystemStateE.RUNNing, parBert.GetState());
			parBert.Stop();
			Assert.Equal(BertSystemStateE.FINished, parBert.GetState());
			parBert.Disconnect();
			Assert.False(parBert.Connected);
		}

		[Fact]
		public void SequenceGenerator_UndistributedPortsGetSegmentsOfTheirOwnAndEverySegmentIsClosed()
		{
			PatternSequence script = Script("  1. Sync, 3;\n  2. Prbs;\n");
			// With channels not distributed, each port gets its own segment, named block name plus
			// port index (Sync0, Sync1).
			ParBertSequenceGenerator generator = new ParBertSequenceGenerator { NumberOfChannels = 2, DistributeChannelsAcrossTerminals = false };
			StringWriter sequence = new StringWriter();
			PatternBlock sync = generator.GenerateSequenceData(sequence, script, false, true).Single(block => block.Name == "Sync");
			// de-emphasis names every port's segment twice
			Assert.StartsWith(":SGEN:GLOB:SEQ (3.0,\"Step1\",(SEQ,(LOOP5,1,INF,\"00\",(SEQ,(LOOP1,0,3,\"00\",(BLOCK,0,1024,0,\"00\",(),"
				+ "\"Sync0\",0,0,\"Sync0\",0,0,\"Sync1\",0,0,\"Sync1\",0,0)),\"Step2\",", sequence.ToString());

			StringWriter port1 = new StringWriter();
			// Port index 1 is channel 1, whose 0x0F0F pattern gives four 0 vectors and then a 1.
			generator.GenerateSegmentData(port1, sync, 1, true);
			Assert.Contains(":name: Sync1\n", port1.ToString());
			Assert.Contains(":vectors:\n    {\n0\n0\n0\n0\n1\n", port1.ToString());
			StringWriter prbs = new StringWriter();
			generator.GenerateSegmentData(prbs, script.Blocks.Single(block => block.Name == "Prbs"), 0, true);
			Assert.Contains("{ _Polynom (\"2^7-1\") }", prbs.ToString());
			// Equal counts of '(' and ')' show that every opened group in the segment text is
			// closed.
			foreach (string segment in new[] { port1.ToString(), prbs.ToString() })
				Assert.Equal(segment.Count(c => c == '('), segment.Count(c => c == ')'));

			// Asking for a reference clock block throws NotImplementedException from
			// GenerateSequenceData.
			Assert.Throws<NotImplementedException>(() => new ParBertSequenceGenerator { AddRefClockBlock = true }.GenerateSequenceData(new StringWriter(), script, true, false));
		}

		[Fact]
		public void AnalyzerSequence_WaitBlockIsThePeriodTheLoopCountIsBasedOn()
		{
			ParBertSequenceGenerator generator = new ParBertSequenceGenerator { NumberOfChannels = 2, BlockLengthGranularity = 48 };
			StringWriter sequence = new StringWriter();
			// 1056 bits: the first multiple of 48 from 1024; 2 * 1E8 / 1056 rounds to 189394 loops
			generator.GenerateAnalyzerSequenceData(sequence, Script("  1. Sync;\n"), true, 1e8);
			Assert.Equal("(3.0,\"\",(SEQ,(LOOP2,0,189394,\"00\",(BLOCK,0,1056,0,\"00\",(),PAUSE,0,0)),\"\",(BLOCK,0,1024,0,\"00\",SYNC,\"Sync0\",0,0),"
				+ "\"\",(LOOP5,1,INF,\"00\",(BLOCK,0,1024,0,\"00\",(),\"Sync0\",0,0))))", sequence.ToString());
		}

		[Fact]
		public void DriverErrors_CarryTheFirmwareErrorQueueOrTheStatusText()
		{
			VFAg81200 parBert = Connect(AddSystem());
			// A load the firmware rejects surfaces as ApplicationException. It wraps a
			// VxipnpException with the instrument error status, and its message holds the
			// firmware's error text.
			ApplicationException e = Assert.Throws<ApplicationException>(() => parBert.LoadSetting("Missing"));
			Assert.Equal(Hp81200.InstrumentErrorStatus, Assert.IsType<VxipnpException>(e.InnerException).StatusCode);
			Assert.Contains("Could not load ParBERT setting Missing.", e.Message);
			Assert.Contains("PnP driver error message: \"File name not found; setting Missing\"", e.Message);
			// A port that was never created gives a range error naming the port.
			e = Assert.Throws<ApplicationException>(() => parBert.SetOutputState(3, true));
			Assert.Contains("PnP driver error message: \"Data out of range; port 3\"", e.Message);

			// no such system: the wrapper's text for the status; the failed connect leaves no wrapper
			VFAg81200 other = new VFAg81200();
			other.Offline = false;
			// The message joins the wrapper's status log with the status text, and Connected stays
			// false afterwards.
			e = Assert.Throws<ApplicationException>(() => other.Connect("127.0.0.1:NoSuchSystem", TimeSpan.FromSeconds(5), true, false));
			Assert.Contains("Could not connect to ParBERT system. PnP Driver Created.Connected to 127.0.0.1 at Port 2203.", e.Message);
			Assert.Contains(";Insufficient location information or resource not present in the system", e.Message);
			Assert.False(other.Connected);
		}

		[Fact]
		public void Connect_AddressIsServerColonSystemOfflineOnlyKeepsIt()
		{
			string system = AddSystem();
			VFAg81200 parBert = new VFAg81200();
			// An address with no colon, or with a port inserted between server and system, is
			// rejected.
			Assert.Throws<Exception>(() => parBert.Connect("127.0.0.1", TimeSpan.FromSeconds(5), true, false));
			Assert.Throws<Exception>(() => parBert.Connect("127.0.0.1:2203:" + system, TimeSpan.FromSeconds(5), true, false));
			// Still offline, Connect only records the address.
			parBert.Connect("127.0.0.1:" + system, TimeSpan.FromSeconds(5), true, false);
			Assert.Equal("127.0.0.1:" + system, parBert.Address);
			Assert.False(parBert.Connected);
			// offline: a billion bits without errors; online nothing received is an infinite BER
			Assert.Equal(0, parBert.MeasureAccumulatedBer(1));

			parBert.Offline = false;
			parBert.Connect("127.0.0.1:" + system, TimeSpan.FromSeconds(5), true, false);
			// An online analyser port that has received nothing measures an infinite BER.
			parBert.CreatePort(1, true, "Analyzer");
			Assert.Equal(double.PositiveInfinity, parBert.MeasureAccumulatedBer(1));
			parBert.Disconnect();
		}
	}
}
