/*
 * Drives the VFAgM8000JBert driver against an in-process SCPI device server preconfigured with one
 * module's channel list, a running generator and de-emphasis cursor signs. Tests connect through
 * AgDrivers.Address, then check settings by querying the device with raw SCPI, so each assert
 * compares against what was actually sent. Sequence tests first set the static SequenceParser
 * syntax, then parse, preprocess and postprocess under the same script constraints before
 * generating sequence XML and block data. Several tests use the driver without a connection, where
 * it answers from built-in offline values.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using ScpiDevice;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Instruments.Variable_ISI;
using Xunit;

namespace TelbeRen.Tests
{
	/// <summary>
	/// Part 011: the M8020A J-BERT driver on the SCPI device stand-in.
	/// </summary>
	[Collection("TelbeRen static state")]
	public class M8000Tests
	{
		/// <summary>
		/// What an M8020A with one module reports and keeps over *RST: its channels, a running
		/// generator and the de-emphasis cursor signs.
		/// </summary>
		private static ScpiDeviceServer Device(string identity = "Keysight Technologies,M8020A,SN1,1.0")
		{
			// Port 0 is passed to the server, and AgDrivers.Address reads back the port it
			// actually uses.
			ScpiDeviceServer dev = new ScpiDeviceServer(identity, 0);
			// The driver builds its channels from this list; two DataOut entries give a DataOut
			// count of 2.
			dev.Configure(":SYST:INF:IDEN (M1.ClkGen,M1.ClkOut,M1.CtrlInA,M1.DataIn1,M1.DataOut1,M1.DataOut2,M1.SysInA,M1.System,M1.TrigOut)");
			dev.Configure(":STAT:INST:RUN 'M1.DataOut1',1");
			dev.Configure(":OUTP:DEEM:CONF:SIGN 'M1.DataOut1',POS,POS,NEG,NEG,NEG,NEG,NEG");
			return dev;
		}

		private static VFAgM8000JBert Connect(ScpiDeviceServer dev)
		{
			// A new driver starts offline, so Offline is cleared before Connect or no session
			// would be opened.
			VFAgM8000JBert jbert = new VFAgM8000JBert { Offline = false };
			jbert.Connect(AgDrivers.Address(dev), TimeSpan.FromSeconds(5), true, false);
			return jbert;
		}

		// Job 1
		[Fact]
		public void Driver_LoadedConnectsListsChannelsPresetsAndStoresSettings()
		{
			using (ScpiDeviceServer dev = Device())
			{
				// The driver is created from its DLL file name, which starts it offline.
				VFAgM8000JBert jbert = (VFAgM8000JBert)AgDrivers.Create("VFAgM8000.dll");
				Assert.True(jbert.Offline);
				jbert.Offline = false;
				jbert.Connect(AgDrivers.Address(dev), TimeSpan.FromSeconds(5), true, true);
				Assert.True(jbert.Connected);
				Assert.Equal("M8020A", jbert.Model);
				Assert.Equal("Keysight M8020A J-BERT", jbert.Name);
				Assert.Equal(2, jbert.GetNumberOfChannels(M8000ChannelTypeE.DataOut));
				Assert.Equal("M1.DataIn1", jbert.DataInChannel1.Identifier);
				// The list names only module 1, so a channel in module 2 is null.
				Assert.Null(jbert.GetChannel(M8000ChannelTypeE.DataOut, 2, 1));
				jbert.Preset();
				Assert.True(jbert.IsGeneratorRunning());
				// Preset defines the data jitter group holding DataOut1.
				Assert.Equal("'DataJitterChannels','M1.DataOut1'", jbert.QueryString(":SYST:INST:GRO:DEF?"));
				// Settings are stored and read back into a fresh instance.
				AgDrivers.AssertSettingsStoredAndReadBack(jbert, new VFAgM8000JBert());
				jbert.Disconnect();
				Assert.False(jbert.Connected);
			}
		}

		// Job 3
		[Fact]
		public void Bert_LevelsJitterDeEmphasisClockCountersAndNoHostLicences()
		{
			using (ScpiDeviceServer dev = Device())
			{
				VFAgM8000JBert jbert = Connect(dev);
				jbert.SetCoupling(JBertGeneratorOutputE.Output1, JBertCouplingE.DC);
				jbert.SetDataOutputAmplitudeAndOffset(0.6, 0.1);
				Assert.Equal(0.6, jbert.GetVoltageAmplitude(JBertGeneratorOutputE.Output1));
				Assert.Equal(0.1, jbert.DataOutChannel1.GetOffset());

				jbert.SetSinusoidalJitter(0.2, 1e6);
				jbert.SetRandomJitter(0.14);
				jbert.SetBoundedUncorrelatedJitter(0.05);
				jbert.EnableRandomJitter(true);
				Assert.Equal(0.2, jbert.QueryDouble("SJ", ":SOUR:JITT:LFR:PER:AMPL? 'AllJitterChannels'"));
				Assert.Equal(1e6, jbert.QueryDouble("SJ", ":SOUR:JITT:LFR:PER:FREQ? 'AllJitterChannels'"));
				// 0.14 is sent and the device holds 0.01, one fourteenth of it; compared to 12
				// digits.
				Assert.Equal(0.01, jbert.QueryDouble("RJ", ":SOUR:JITT:HFR:RAND:AMPL? 'DataJitterChannels'"), 12);
				Assert.Equal(0.05, jbert.QueryDouble("BUJ", ":SOUR:JITT:HFR:BUNC:AMPL? 'DataJitterChannels'"));
				// Random jitter is on for the data channels while the clock output stays off.
				Assert.Equal("ON OFF", jbert.QueryString(":SOUR:JITT:HFR:RAND? 'DataJitterChannels'") + " " + jbert.QueryString(":SOUR:JITT:HFR:RAND? 'M1.ClkOut'"));

				jbert.SetDeEmphasisMode(JBertDeModeE.Percentage, JBertDeemphasisOutputE.Output1);
				jbert.SetDeEmphasisValueDB(3.5, JBertDeemphasisOutputE.Output1);
				// 3.5 dB reads back as post-cursor 1 of -3.5.
				Assert.Equal(-3.5, jbert.DataOutChannel1.GetDeEmphasisPostCursor(1));
				Assert.Equal(JBertDeModeE.Percentage, jbert.GetDeEmphasisMode(JBertDeemphasisOutputE.Output1));

				jbert.SetFrequency(8e9);
				Assert.Equal(8e9, jbert.GetFrequency());
				jbert.SetGeneratorClockSource(JBertGenClockSourceE.ExternalPllRef10MHz);
				Assert.Equal(JBertGenClockSourceE.ExternalPllRef10MHz, jbert.GetGeneratorClockSource());
				jbert.SetSSCDeviationType(JBertSscTypeE.Center);
				Assert.Equal("CENTerspread", jbert.QueryString(":SOUR:SSCL:TYPE? 'M1.ClkGen'"));

				// 10000 bits and 7 errors counted in 1 us at 8 Gb/s
				dev.Configure(":FETC:BCO 'M1.DataIn1',(1.0,0,500,500,0,0)");
				jbert.ResetErrorCounter();
				dev.Configure(":FETC:BCO 'M1.DataIn1',(1.000001,0,5500,5500,3,4)");
				double bits, errors;
				jbert.GetErrorCounters(out bits, out errors);
				Assert.Equal(new[] { 10000.0, 7.0 }, new[] { bits, errors });

				// This device reports no host licences, so the list is empty.
				Assert.Empty(jbert.GetHostLicenses());
				jbert.Disconnect();
			}
		}

		// Job 3: a pattern sequence from a script
		[Fact]
		public void Sequence_ScriptBecomesPatternsAndSequenceBoundToDataOut()
		{
			// The syntax is static and must be set before any parse.
			SequenceParser.InitializeSyntax(new SequenceParserConfig {
				Known8b10bAliases = new[] { "COM" }, DefaultDatarates = new[] { 1e9m }, AllowBranching = false });
			ScriptConstraints m8000 = new ScriptConstraints();
			// Each block below is eight bytes, or 64 bits: 0x00 eight times, and 0xAB followed by
			// 0xCD seven times.
			m8000.LoadM8000Constraints(1, ElectricalIdleMethodE.M8000Idle, 64);
			PatternSequence sequence = SequenceParser.ParseSequenceFromString("Blocks:\n  Idle: 0x00n8;\n  Data: 0xAB, 0xCDn7;\nSequence:\n  1. Idle, 10;\n  2. Data;\n");
			new SequencePreprocessor { Constraints = m8000 }.ProcessSequence(sequence);
			new SequencePostprocessor { Constraints = m8000, CheckRestrictions = true }.ProcessSequence(sequence);

			using (ScpiDeviceServer dev = Device())
			{
				VFAgM8000JBert jbert = Connect(dev);
				M8000SequenceGenerator generator = new M8000SequenceGenerator();
				StringWriter xml = new StringWriter();
				// Writes the sequence XML to xml and returns the distinct blocks it refers to.
				PatternBlock[] blocks = generator.GenerateSequenceData(xml, sequence, M8000SequenceTypeE.Generator);
				Assert.Equal(2, blocks.Length);
				foreach (PatternBlock block in blocks)
				{
					StringWriter data = new StringWriter();
					long bits = generator.GenerateBlockData(data, block, 0);
					Assert.Equal(64, bits);
					// Each block's file name must appear in the sequence XML so the device can
					// resolve it.
					string name = generator.GenerateBlockFilename(sequence, block, "M1.DataOut1", PatternEncodingE.NORMal);
					jbert.SetPattern(name, data.ToString(), PatternFormatE.HEXadecimal, PatternEncodingE.NORMal, bits);
					Assert.EndsWith(data.ToString(), jbert.QueryString(":DATA:PATT:IDAT? '" + name + "'"));
					Assert.Contains(name, xml.ToString());
				}
				jbert.SetGeneratorSequence(xml.ToString());
				// The device returns the sequence without line breaks, so they are removed before
				// comparing.
				Assert.EndsWith(xml.ToString().Replace("\r", "").Replace("\n", ""), jbert.GetSequence(jbert.DataOutSequenceName));
				// The sequence ends up bound to DataOut1.
				Assert.Equal("'M1.DataOut1'", jbert.QueryString(":DATA:SEQ:BIND? '" + jbert.DataOutSequenceName + "'"));
				jbert.Disconnect();
			}
		}

		[Fact]
		public void Sequence_LoopUntilManualBreakWrittenWithItsCount()
		{
			SequenceParser.InitializeSyntax(new SequenceParserConfig {
				Known8b10bAliases = new[] { "COM" }, DefaultDatarates = new[] { 1e9m }, AllowBranching = false });
			ScriptConstraints m8000 = new ScriptConstraints();
			m8000.LoadM8000Constraints(1, ElectricalIdleMethodE.M8000Idle, 64);
			// LoopTo 1, manual loops back to step 1 until stopped by hand.
			PatternSequence sequence = SequenceParser.ParseSequenceFromString("Blocks:\n  Idle: 0x00n8;\n  Data: 0xAB, 0xCDn7;\nSequence:\n  1. Idle;\n  2. Data;\n  LoopTo 1, manual;\n  3. Idle;\n");
			new SequencePreprocessor { Constraints = m8000 }.ProcessSequence(sequence);
			new SequencePostprocessor { Constraints = m8000, CheckRestrictions = true }.ProcessSequence(sequence);
			StringWriter xml = new StringWriter();
			new M8000SequenceGenerator().GenerateSequenceData(xml, sequence, M8000SequenceTypeE.Generator);
			// A manual loop is written with count="manual" rather than a number.
			Assert.Contains("<loop count=\"manual\">", xml.ToString());
		}

		[Fact]
		public void Bert_BoundedUncorrelatedJitterPrbs10SentAsPrbs10()
		{
			using (ScpiDeviceServer dev = Device())
			{
				VFAgM8000JBert jbert = Connect(dev);
				jbert.SetBoundedUncorrelatedJitterPRBS(JBertBUjPRBSTypeE.PRBS10);
				Assert.Equal("PRBS10", jbert.QueryString(":SOUR:JITT:HFR:BUNC:PRBS? 'DataJitterChannels'"));
				jbert.Disconnect();
			}
		}

		// Job 4
		[Fact]
		public void Isi_OneAndTwoPointChannelsFromLossesSetOnDataOutWithinLimits()
		{
			// Offline the driver gives the limits: 1 to 16 GHz, -25 to 0 dB
			VFAgM8000JBert offline = new VFAgM8000JBert();
			Assert.True(offline.DataOutChannel1.IsOutputIsiAvailable());
			// The 0 GHz, 0 dB start makes this a one-point channel; its 8 GHz point becomes
			// frequency 1.
			M8000IsiChannel one = M8000IsiChannel.Parse("0 GHz: 0 dB, 8 GHz: -6 dB");
			M8000IsiChannel two = M8000IsiChannel.Parse("1 GHz: -2 dB, 8 GHz: -16 dB");
			Assert.Equal(M8000IsiModeE.PONE, one.Mode);
			Assert.Equal("1 GHz: -2 dB, 8 GHz: -16 dB", two.ToString());
			CustomIsiPanel panel = new CustomIsiPanel();
			// The panel is initialised for an 8e9 rate before being filled.
			panel.Init(8e9);
			panel.Populate(two);
			Assert.True(panel.CheckStatus());
			// The panel must rebuild an equal channel from its fields.
			Assert.Equal(two, panel.CreateChannel());

			using (ScpiDeviceServer dev = Device())
			{
				VFAgM8000DataOutChannel dataOut = Connect(dev).DataOutChannel1;
				dataOut.SetOutputIsiCustomChannel(two);
				// Two points at nonzero frequencies select two-point mode.
				Assert.Equal(M8000IsiModeE.PTWO, dataOut.GetOutputIsiMode());
				Assert.Equal(new[] { 1e9, -2, 8e9, -16 }, new[] { dataOut.GetOutputIsiFrequency1(), dataOut.GetOutputIsiInsertionLoss1(), dataOut.GetOutputIsiFrequency2(), dataOut.GetOutputIsiInsertionLoss2() });
				// Setting the one-point channel switches the mode back.
				dataOut.SetOutputIsiCustomChannel(one);
				Assert.Equal(M8000IsiModeE.PONE, dataOut.GetOutputIsiMode());
				Assert.Equal(new[] { 8e9, -6 }, new[] { dataOut.GetOutputIsiFrequency1(), dataOut.GetOutputIsiInsertionLoss1() });
			}

			Assert.Throws<ArgumentException>(() => M8000IsiChannel.Parse("0 GHz: 0 dB, 1 GHz: -10 dB"));
			Assert.Throws<ArgumentException>(() => M8000IsiChannel.Parse("2 GHz: -8 dB, 8 GHz: -20 dB"));
			// 20 GHz is above the 16 GHz limit.
			Assert.Throws<ArgumentException>(() => M8000IsiPointFactory.Create(20e9, -3));
			// -30 dB is below the -25 dB limit.
			Assert.Throws<ArgumentException>(() => M8000IsiPointFactory.Create(8e9, -30));
		}

		[Fact]
		public void Sequence_CreatedBesideALongerNameAndIsiOffRestoresTransitionTime()
		{
			using (ScpiDeviceServer dev = Device())
			{
				VFAgM8000JBert jbert = Connect(dev);
				// An existing sequence whose name extends the driver's name must not be taken as
				// its own.
				dev.Configure(":DATA:SEQ:NAM \"VFDataOutSequence2\"");
				jbert.CreateSequenceEntry(jbert.DataOutSequenceName);
				// Creation still takes place under the driver's exact name.
				Assert.Equal("'VFDataOutSequence'", jbert.QueryString(":DATA:SEQ:NEW?"));

				VFAgM8000DataOutChannel dataOut = jbert.DataOutChannel1;
				dataOut.SetTransionTime(M8000TransitionTimeE.SMOoth);
				// Enabling ISI forces a steep transition.
				dataOut.SetOutputIsiState(true);
				Assert.Equal("STEep", jbert.QueryString(":SOUR:PULS:TRAN:FIX? 'M1.DataOut1'"));
				// Disabling ISI restores the smooth transition set before it.
				dataOut.SetOutputIsiState(false);
				Assert.Equal("SMOoth", jbert.QueryString(":SOUR:PULS:TRAN:FIX? 'M1.DataOut1'"));
				jbert.Disconnect();
			}
		}

		[Fact]
		public void DecimalCommaCulture_LevelsSentAndCountersReadWithDecimalPoint()
		{
			using (ScpiDeviceServer dev = Device())
			{
				VFAgM8000JBert jbert = Connect(dev);
				TestUi.InCommaCulture(() =>
				{
					jbert.DataOutChannel1.SetAmplitude(0.6);
					// The amplitude is sent as 0.6, not 0,6, under the comma culture.
					Assert.Equal("0.6", jbert.QueryString(":SOUR:VOLT? 'M1.DataOut1'"));
					dev.Configure(":FETC:BCO 'M1.DataIn1',(1.5,0,5500,5500,3,4)");
					// The counter timestamp 1.5 is parsed with a decimal point.
					Assert.Equal(1.5, jbert.DataInChannel1.GetBerCounters().TimeStamp);
				});
				jbert.Disconnect();
			}
		}

		[Fact]
		public void Options_RefusedWithoutLicenceOnlineAndAssumedOffline()
		{
			using (ScpiDeviceServer dev = Device())
			{
				VFAgM8000JBert jbert = Connect(dev);
				// Online, with no licences reported, every option queried is absent.
				Assert.False(jbert.IsOptionInstalled(JBertOptionE.JitterGeneration));
				Assert.False(jbert.IsOptionInstalled(M8000OptionE.AdjustableIsi));
				Assert.False(jbert.DataOutChannel1.IsOutputIsiAvailable());
				jbert.Disconnect();
			}
			VFAgM8000JBert offline = new VFAgM8000JBert();
			// Offline, Connect opens nothing, even though nothing listens on port 1.
			offline.Connect("TCPIP0::127.0.0.1::1::SOCKET", TimeSpan.FromSeconds(1), true, true);
			Assert.False(offline.Connected);
			// Offline, options are assumed installed.
			Assert.True(offline.IsOptionInstalled(M8000OptionE.AdjustableIsi));
			Assert.Empty(offline.GetHostLicenses());
		}

		[Fact]
		public void Identity_AgilentNamesDriverDeviceErrorRaisedAndNoDeviceFailsConnect()
		{
			using (ScpiDeviceServer dev = Device("Agilent Technologies,M8041A,SN7,1.0"))
			{
				VFAgM8000JBert jbert = Connect(dev);
				// A different vendor field changes the name's prefix.
				Assert.Equal("Agilent M8020A J-BERT", jbert.Name);
				// Model follows the identity's second field rather than the name.
				Assert.Equal("M8041A", jbert.Model);
				dev.QueueError("-222,\"Data out of range\"");
				Assert.Throws<VFInstrumentException>(() => jbert.SetFrequency(99e9));
				jbert.Disconnect();
			}

			// A port is reserved and released at once, so nothing listens on it.
			TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
			closed.Start();
			int port = ((IPEndPoint)closed.LocalEndpoint).Port;
			closed.Stop();
			VFAgM8000JBert unreachable = new VFAgM8000JBert { Offline = false };
			// The connect failure arrives as an ApplicationException wrapping the instrument
			// exception.
			ApplicationException error = Assert.Throws<ApplicationException>(() => unreachable.Connect("TCPIP0::127.0.0.1::" + port + "::SOCKET", TimeSpan.FromSeconds(2), true, false));
			Assert.IsType<VFInstrumentException>(error.InnerException);
		}
	}
}
