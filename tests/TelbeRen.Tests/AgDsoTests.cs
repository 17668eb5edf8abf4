/*
 * Checks the oscilloscope driver VFAgDso against a local ScpiDeviceServer on a loopback port. Each
 * test builds a server with a chosen identity string, connects through Connect, drives setters,
 * then checks getters or raw queries. SendCommand and SendBlock set up the answers that later
 * queries read back, such as result lists, waveform blocks and their scaling, so the driver's
 * parsing of that text is what gets tested. The mask margin test runs its own TcpListener loop
 * instead, which models failing mask regions from the X1 value the driver last set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using ScpiDevice;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;
using Xunit;

namespace TelbeRen.Tests
{
	/// <summary>
	/// Part 009: the oscilloscope driver VFAgDso against the SCPI device stand-in.
	/// The connect lock is static and shared with 028, hence the collection.
	/// </summary>
	[Collection("TelbeRen static state")]
	public class AgDsoTests
	{
		/// <summary>
		/// Opens the driver on the server's port through a raw-socket resource string; the lock
		/// test shows that the 5 s timeout also bounds the wait for the static connect lock.
		/// </summary>
		private static VFAgDso Connect(ScpiDeviceServer device)
		{
			VFAgDso dso = new VFAgDso();
			dso.Connect("TCPIP0::127.0.0.1::" + device.Port + "::SOCKET", TimeSpan.FromSeconds(5), true, false);
			return dso;
		}

		// Job 1: connected and identified, set up, a measurement, a waveform
		[Fact]
		public void Job_ConnectsSetsUpAndReadsBackMeasuresAndReadsAWaveform()
		{
			using (ScpiDeviceServer device = new ScpiDeviceServer("Keysight Technologies,DSO90804A,SN1,1.0", 0))
			{
				VFAgDso dso = Connect(device);
				Assert.True(dso.Connected);
				Assert.Equal("Keysight DSO", dso.Name);
				Assert.Equal(VFDsoSeriesE._90000_Series, dso.DsoSeries);

				IVFAgDsoChannel ch2 = dso.GetChannel(2);
				ch2.SetScale(0.125);
				ch2.SetOffset(-0.05);
				Assert.Equal(0.125, ch2.GetScale());
				Assert.Equal(-0.05, ch2.GetOffset());
				dso.SetTimeBaseScale(2e-9);
				dso.SetDelayReference(DelayReferenceE.LEFT);
				DelayReferenceE reference;
				dso.GetDelayReference(out reference);
				Assert.Equal(2e-9, dso.GetTimeBaseScale());
				Assert.Equal(DelayReferenceE.LEFT, reference);
				// The edge setup and the level are sent to channel 3 separately; the getters below
				// must agree with both, and the trigger mode must then report EDGE.
				dso.SetTriggerEdgeMode(new VFTriggerEdgeSetup(DsoTriggerSourceE.CHANnel3, DsoTriggerSlopeE.NEGative));
				dso.SetTriggerLevel(ScopeSourceE.CHANnel3, 0.25);
				VFTriggerEdgeSetup edge;
				dso.GetTriggerEdgeMode(out edge);
				Assert.Equal(DsoTriggerModeE.EDGE, dso.GetTriggerMode());
				Assert.Equal(DsoTriggerSourceE.CHANnel3, edge.Source);
				Assert.Equal(DsoTriggerSlopeE.NEGative, edge.Slope);
				Assert.Equal(0.25, dso.GetTriggerLevel(ScopeSourceE.CHANnel3));

				// The scope's result list as :MEASure:RESults? sends it: label, current, min, max, mean, stddev, count.
				dso.SendCommand(":MEASure:RESults V amptd(2),0.41,0.39,0.43,0.40,0.01,25");
				// Of the seven fields, 0.40 is the mean, so the repeated amplitude measurement is
				// expected to return the mean and not the current value 0.41.
				Assert.Equal(0.40, dso.MeasureVAmplitudeRepeated(ScopeSourceE.CHANnel2, 0));

				// Samples run from -500 to 499; with YINCrement 0.001 and YORigin 0.01 the first
				// becomes -500 * 0.001 + 0.01 = -0.49 and the last 499 * 0.001 + 0.01 = 0.509.
				short[] samples = new short[1000];
				for (int i = 0; i < samples.Length; i++)
					samples[i] = (short)(i - 500);
				dso.SendBlock(":WAVeform:DATa 1,", samples);
				dso.SendCommand(":WAVeform:POINts 1000;:WAVeform:YINCrement 0.001;:WAVeform:YORigin 0.01;:WAVeform:XINCrement 1e-11;:WAVeform:XORigin -5e-9");
				double[] y = dso.GetWaveFormYData(ScopeSourceE.CHANnel2, true);
				// X data comes from XORigin and XINCrement for y.Length points, so x[0] is -5e-9
				// and each step is 1e-11.
				double[] x = dso.GetWaveFormXData(ScopeSourceE.CHANnel2, y.Length);
				VFWaveFormData wave = new VFWaveFormData("CH2");
				wave.StartTime = new VFValue("Start Time", x[0], UnitType.Time);
				wave.DeltaTime = new VFValue("Delta Time", x[1] - x[0], UnitType.Time);
				foreach (double v in y)
					wave.AddTail(new VFValue(v, UnitType.Voltage));
				Assert.Equal(1000, wave.Data.Count);
				Assert.Equal(-0.49, wave.Data.Get(0), 9);
				Assert.Equal(0.509, wave.Data.Get(999), 9);
				Assert.Equal(-5e-9, wave.StartTime.Value);
				// The step is a difference of two doubles, which carries rounding, hence the
				// 15-digit precision instead of exact equality.
				Assert.Equal(1e-11, wave.DeltaTime.Value, 15);
				dso.Disconnect();
				Assert.False(dso.Connected);
			}
		}

		[Fact]
		public void DeviceErrors_StaleOnesAreClearedByResetNewOnesThrowAndMissingOptionsAreNamed()
		{
			using (ScpiDeviceServer device = new ScpiDeviceServer("KEYSIGHT TECHNOLOGIES,DSO90804A,SN1,1.0", 0))
			{
				VFAgDso dso = Connect(device);
				// The error waits in the queue before Reset; Reset still returning true shows that
				// a stale error does not fail it.
				device.QueueError("-100,\"Command error\"");
				Assert.True(dso.Reset());
				device.QueueError("-222,\"Data out of range\"");
				// An error queued just before a setter must surface as VFInstrumentException
				// carrying the device's own error text.
				VFInstrumentException error = Assert.Throws<VFInstrumentException>(() => dso.SetTimeBaseScale(1e3));
				Assert.Contains("-222,\"Data out of range\"", error.Message);
				device.QueueError("-113,\"Undefined header\"");
				// An undefined-header error becomes the more specific not-supported exception,
				// whose message names the software option the command needs.
				error = Assert.Throws<VFInstrumentCommandNotSupportedException>(() => dso.SetTIEFilter(true));
				Assert.Contains("E2681A Jitter Analysis Software", error.Message);
				// No error is queued now, so the same call must pass; the earlier error was read
				// off and does not fail later calls.
				dso.SetTIEFilter(true);
			}
		}

		[Fact]
		public void Connect_WaitsForTheSharedLockOnlyUpToItsTimeout()
		{
			using (ScpiDeviceServer device = new ScpiDeviceServer("KEYSIGHT TECHNOLOGIES,DSO90804A,SN1,1.0", 0))
			using (ManualResetEvent held = new ManualResetEvent(false), release = new ManualResetEvent(false))
			{
				// Another driver (028's compliance framework) connecting at the same time holds the lock.
				Thread other = new Thread(() => { lock (VFAgDso.m_ConnectLocker) { held.Set(); release.WaitOne(); } });
				// The other thread takes the static lock and then signals; waiting on held makes
				// sure the lock is taken before Connect starts.
				other.Start();
				held.WaitOne();
				VFAgDso dso = new VFAgDso();
				try
				{
					// While the lock is held, a 200 ms timeout must end in TimeoutException and
					// leave the driver disconnected.
					Assert.Throws<TimeoutException>(() => dso.Connect("TCPIP0::127.0.0.1::" + device.Port + "::SOCKET", TimeSpan.FromMilliseconds(200), true, false));
					Assert.False(dso.Connected);
				}
				finally
				{
					// Done in finally so the holder lets go of the lock even when an assertion
					// above fails; Join waits until it has.
					release.Set();
					other.Join();
				}
				// Once the lock is free, the same driver object must connect normally.
				dso.Connect("TCPIP0::127.0.0.1::" + device.Port + "::SOCKET", TimeSpan.FromSeconds(5), true, false);
				Assert.True(dso.Connected);
			}
		}

		[Fact]
		public void Identity_NamesByVendorTakesUnknownRevisionAs550AndClassifiesSeriesInOrder()
		{
			using (ScpiDeviceServer device = new ScpiDeviceServer("Agilent Technologies,DSO9254A,SN1,Unknown", 0))
			{
				VFAgDso dso = Connect(device);
				Assert.Equal("Agilent DSO", dso.Name);
				// A revision field that is not a version number is taken as version 5.50.
				Assert.Equal(new Version(5, 50), dso.InstrumentRevisionObject);
				Assert.False(dso.Is90kScope);
			}
			// These model strings pin down the classification: the Q and X markers take priority,
			// a five-digit number gives the 90000 series, four digits the 9000 series, a V marker
			// the V series, and any other model is unknown.
			Assert.Equal(VFDsoSeriesE._Q90000_Series, VFAgDso.GetDsoSeries("DSOQ93204A"));
			Assert.Equal(VFDsoSeriesE._X90000_Series, VFAgDso.GetDsoSeries("DSOX93204A"));
			Assert.Equal(VFDsoSeriesE._90000_Series, VFAgDso.GetDsoSeries("DSO91304A"));
			Assert.Equal(VFDsoSeriesE._9000_Series, VFAgDso.GetDsoSeries("DSO9254A"));
			Assert.Equal(VFDsoSeriesE._V_Series, VFAgDso.GetDsoSeries("DSOV334A"));
			Assert.Equal(VFDsoSeriesE.unknown, VFAgDso.GetDsoSeries("MSO7104B"));
		}

		[Fact]
		public void Results_StateFieldShiftsStatisticsDifferentialChannelsUsePairLabelsAndNoSignalThrows()
		{
			using (ScpiDeviceServer device = new ScpiDeviceServer("KEYSIGHT TECHNOLOGIES,DSO90804A,SN1,1.0", 0))
			{
				VFAgDso dso = Connect(device);
				// Before any result list is stored, the lookup finds no record and reports a count
				// of 0.
				Assert.Equal(0, dso.GetResult(DsoMeasE.RiseTime, ScopeSourceE.CHANnel1).NoOfMeas);
				dso.GetChannel(1).SetDifferential(true);
				// With the state field on, each record has one more field after the current value:
				// label, current, state, min, max, mean, stddev, count.
				dso.SetResultSendState(true);
				// Channel 1 is differential, so its result is the record labelled with the pair
				// (1-3), not the single-ended (1) record that comes first.
				dso.SendCommand(":MEASure:RESults Rise time(1),3e-11,0,2e-11,4e-11,3e-11,1e-12,12,Rise time(1-3),5e-11,0,4e-11,6e-11,5e-11,1e-12,40");
				ScopeMeasResult result = dso.GetResult(DsoMeasE.RiseTime, ScopeSourceE.CHANnel1);
				Assert.Equal(new object[] { 5e-11, 0, 4e-11, 6e-11, 5e-11, 40 },
					new object[] { result.Current, result.ResultState, result.Min, result.Max, result.Mean, result.NoOfMeas });
				// A record holding 9.9e37 with state 1 must make the measurement throw instead of
				// returning a number.
				dso.SendCommand(":MEASure:RESults V amptd(2),9.9e37,1,9.9e37,9.9e37,9.9e37,0,1");
				Assert.Throws<ApplicationException>(() => dso.MeasureVAmplitudeRepeated(ScopeSourceE.CHANnel2, 0));
			}
		}

		[Fact]
		public void ResultByType_PeakToPeakReadsItsRecord()
		{
			using (ScpiDeviceServer device = new ScpiDeviceServer("KEYSIGHT TECHNOLOGIES,DSO90804A,SN1,1.0", 0))
			{
				VFAgDso dso = Connect(device);
				dso.SendCommand(":MEASure:RESults V p-p(2),0.8,0.7,0.9,0.81,0.02,30");
				// The p-p record for channel 2 answers the Vp_p lookup; 0.81 is its mean field.
				Assert.Equal(0.81, dso.GetResult(DsoMeasE.Vp_p, ScopeSourceE.CHANnel2).Mean);
			}
		}

		[Fact]
		public void MeasurementParameterAll_DefinesTheDelayAsTheDelayCaseDoesOnAnEightyKScope()
		{
			using (ScpiDeviceServer device = new ScpiDeviceServer("KEYSIGHT TECHNOLOGIES,DSO80804A,SN1,1.0", 0))
			{
				VFAgDso dso = Connect(device);
				// The definition that the single delay setup sends is read back as the reference.
				dso.SetMeasurementParameter(new VFScopeMeasurementSetup("Delay", new[] { DsoMeasParTypeE.DELTatime }));
				string delay = dso.QueryString(":MEAS:DEF? DELT");
				dso.SetMeasurementParameter(new VFScopeMeasurementSetup("All", new[] { DsoMeasParTypeE.All }));
				// With this 80000-series identity, the All setup must leave DELTatime defined
				// exactly as the Delay setup did.
				Assert.Equal(delay, dso.QueryString(":MEAS:DEF? DELT"));
			}
		}

		[Fact]
		public void Waveform_IsReadInBlocksOfHalfAMegaPointOffNinetyKScopesAsBytesOrNotAtAllWhenEmpty()
		{
			using (ScpiDeviceServer device = new ScpiDeviceServer("AGILENT TECHNOLOGIES,DSO9254A,SN1,1.0", 0))
			{
				VFAgDso dso = Connect(device);
				// Each block is 512 * 1024 = 524288 points; block + 2 points need a second block,
				// which starts at index block + 1.
				const int block = 512 * 1024;
				short[] first = new short[block], last = { 7, -7 };
				// Only the last point of the first block is non-zero, so a misplaced block
				// boundary shows up in the checks below.
				first[block - 1] = 3;
				dso.SendBlock(":WAVeform:DATa 1,", first);
				dso.SendBlock(":WAVeform:DATa " + (block + 1) + ",", last);
				dso.SendCommand(":WAVeform:POINts " + (block + 2) + ";:WAVeform:YINCrement 0.5;:WAVeform:YORigin 1");
				double[] y = dso.GetWaveFormYData(ScopeSourceE.CHANnel1, true);
				Assert.Equal(block + 2, y.Length);
				// With YINCrement 0.5 and YORigin 1, the raw 3 gives 2.5, 7 gives 4.5 and -7 gives
				// -2.5.
				Assert.Equal(new[] { 2.5, 4.5, -2.5 }, new[] { y[block - 1], y[block], y[block + 1] });

				// Bytes 2 and 0xFE under the same scaling give 2.0 and 0.0, so with false as the
				// second argument 0xFE is read as the signed byte -2.
				dso.SendBlock(":WAVeform:DATa 1,", new byte[] { 2, 0xFE });
				dso.SendCommand(":WAVeform:POINts 2");
				Assert.Equal(new[] { 2.0, 0.0 }, dso.GetWaveFormYData(ScopeSourceE.CHANnel1, false));
				dso.SendCommand(":WAVeform:POINts 0");
				// With zero points the read returns an empty array and does not fail.
				Assert.Empty(dso.GetWaveFormYData(ScopeSourceE.CHANnel1, true));
			}
		}

		[Fact]
		public void DecimalCommaCulture_TriggerChannelAndClockNumbersSentWithADecimalPoint()
		{
			using (ScpiDeviceServer device = new ScpiDeviceServer("KEYSIGHT TECHNOLOGIES,DSO90804A,SN1,1.0", 0))
			{
				VFAgDso dso = Connect(device);
				// The settings are made in a decimal-comma culture and read back outside it; the
				// expected answers all use decimal points.
				TestUi.InCommaCulture(() =>
				{
					VFTriggerAdvancedViolationPWidthSetup pw = new VFTriggerAdvancedViolationPWidthSetup();
					pw.Source = DsoTriggerSourceE.CHANnel2;
					pw.Width = 1.5e-9;
					dso.SetTriggerAdvancedViolationPWidthMode(pw);
					dso.GetChannel(1).SetScale(0.125);
					dso.SetClockMethod(DsoClockMethodE.SOPLL, new VFScopeClockMethodSetup("Clock"));
				});
				Assert.Equal("1.5E-09", dso.QueryString(":TRIGger:ADVanced:VIOLation:PWIDth:WIDTh?"));
				Assert.Equal("0.125", dso.QueryString(":CHAN1:SCAL?"));
				Assert.EndsWith(",0.707", dso.QueryString(":MEAS:CLOCk:METHod?"));
			}
		}

		[Fact]
		public void MaskMargin_MaskWiderThanTheScreenIsSweptOnTheWidenedScreen()
		{
			// A 1 ns mask on a 100 ps screen; the front region fails left of X1 = -0.4 ns, the back
			// region right of X1 = -0.1 ns, so the mask can slide 0.3 ns.
			Dictionary<string, string> values = new Dictionary<string, string> {
				{ ":MTES:SCAL:XDEL", "1e-9" }, { ":TIMEBASE:SCALE", "1e-11" }, { ":MTES:SCAL:X1", "-2.5e-10" } };
			// Port 0 lets the system choose a free loopback port, which is read back from
			// LocalEndpoint to build the address.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			TcpClient client = null;
			new Thread(() =>
			{
				try
				{
					client = listener.AcceptTcpClient();
					StreamReader reader = new StreamReader(client.GetStream());
					StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\n" };
					// A simple device: commands store their argument under their header, queries
					// return the stored value or 0, and the error query reports no error; the loop
					// ends when the stream closes.
					for (string line; (line = reader.ReadLine()) != null; )
					{
						string[] unit = line.Split(new[] { ' ' }, 2);
						if (!unit[0].EndsWith("?"))
							values[unit[0]] = unit.Length > 1 ? unit[1] : "";
						else if (unit[0] == ":MTES:COUN:FAIL?")
						{
							// The failure count depends on the X1 the driver last set: REG1 fails
							// below -4e-10 and the other region above -1e-10, three failures each.
							double x1 = double.Parse(values[":MTES:SCAL:X1"], CultureInfo.InvariantCulture);
							writer.WriteLine((unit[1] == "REG1" ? x1 < -4e-10 : x1 > -1e-10) ? "3" : "0");
						}
						else if (unit[0] == "*IDN?")
							writer.WriteLine("KEYSIGHT TECHNOLOGIES,DSO90804A,SN1,1.0");
						else
							writer.WriteLine(unit[0] == "SYST:ERR?" ? "0,\"No error\"" : values.ContainsKey(unit[0].TrimEnd('?')) ? values[unit[0].TrimEnd('?')] : "0");
					}
				}
				catch (Exception)
				{
					// connection closed
				}
			}) { IsBackground = true }.Start();
			try
			{
				VFAgDso dso = new VFAgDso();
				dso.Connect("TCPIP0::127.0.0.1::" + ((IPEndPoint)listener.LocalEndpoint).Port + "::SOCKET", TimeSpan.FromSeconds(5), true, false);
				// The search runs on a worker so that a search that never ends fails the test
				// after 30 s instead of hanging it.
				Task<double> margin = Task.Run(() => dso.MeasureVerticalMaskMargin(false, 1, 2));
				Assert.True(margin.Wait(TimeSpan.FromSeconds(30)), "the margin search did not end");
				// The passing window from -0.4 ns to -0.1 ns is 0.3 ns wide; the range allows for
				// the step size of the search.
				Assert.InRange(margin.Result, 2.9e-10, 3.1e-10);
			}
			finally
			{
				// Stopping the listener and closing the accepted client ends the server thread's
				// read loop.
				listener.Stop();
				if (client != null)
					client.Close();
			}
		}

		[Fact]
		public void MaskSource_ReadsBackAsSet()
		{
			using (ScpiDeviceServer device = new ScpiDeviceServer("KEYSIGHT TECHNOLOGIES,DSO90804A,SN1,1.0", 0))
			{
				VFAgDso dso = Connect(device);
				MaskSourceE source;
				int number;
				// The function source with number 2 must come back as the same pair through both
				// out parameters.
				dso.SetMaskSource(MaskSourceE.FUNCTION, 2);
				dso.GetMaskSource(out source, out number);
				Assert.Equal(MaskSourceE.FUNCTION, source);
				Assert.Equal(2, number);
			}
		}

		[Fact]
		public void MaskStopOnFailure_ReadsBackAsSet()
		{
			using (ScpiDeviceServer device = new ScpiDeviceServer("KEYSIGHT TECHNOLOGIES,DSO90804A,SN1,1.0", 0))
			{
				VFAgDso dso = Connect(device);
				dso.SetMaskStopOnFailure(true);
				Assert.True(dso.GetMaskStopOnFailure());
			}
		}

		[Fact]
		public void TriggerSequence_GlitchTermIsSetUpOnTheGlitchTriggerItNames()
		{
			using (ScpiDeviceServer device = new ScpiDeviceServer("KEYSIGHT TECHNOLOGIES,DSO90804A,SN1,1.0", 0))
			{
				VFAgDso dso = Connect(device);
				// Event A is an edge on channel 1; event B is a glitch on channel 3 with negative
				// polarity and a 2 ns width.
				dso.SetTriggerSequenceABMode(new VFTriggerEdgeSetupClass(1, 0.2, DsoTriggerSlopeE.POSitive),
					new VFTriggerGlitchSetupClass(3, 0.3, DsoTriggerSlopeE.NEGative, 2e-9));
				// The third sequence term names the glitch trigger of the same number, and that
				// trigger must hold the source, polarity and width.
				Assert.Equal("GLITch3", dso.QueryString(":TRIGger:SEQuence:TERM3?"));
				Assert.Equal(new[] { "CHANnel3", "NEGative", "2E-09" }, new[] { dso.QueryString(":TRIGger:GLITch3:SOURce?"),
					dso.QueryString(":TRIGger:GLITch3:POLarity?"), dso.QueryString(":TRIGger:GLITch3:WIDTh?") });
			}
		}

		[Fact]
		public void TriggerStateSlope_PositiveReadsBackAsSet()
		{
			using (ScpiDeviceServer device = new ScpiDeviceServer("KEYSIGHT TECHNOLOGIES,DSO90804A,SN1,1.0", 0))
			{
				VFAgDso dso = Connect(device);
				VFTriggerAdvancedStateSetup state = new VFTriggerAdvancedStateSetup();
				state.ClockSource = DsoTriggerSourceE.CHANnel1;
				state.ChannelPatternLogic = 2;
				state.PatternLogic = DsoPatternE.HIGH;
				state.ChannelThreshold = 1;
				state.Slope = DsoTriggerSlopeE.POSitive;
				dso.SetTriggerAdvancedStateMode(state);
				// The state setup is read back into the same variable; the call must succeed and
				// keep the positive slope.
				Assert.True(dso.GetTriggerAdvancedStateMode(out state, 2, 1));
				Assert.Equal(DsoTriggerSlopeE.POSitive, state.Slope);
			}
		}

		[Fact]
		public void MarkerMode_ManualAndMeasurementReadBackAsSet()
		{
			using (ScpiDeviceServer device = new ScpiDeviceServer("KEYSIGHT TECHNOLOGIES,DSO90804A,SN1,1.0", 0))
			{
				VFAgDso dso = Connect(device);
				MarkerModeE mode;
				// Both modes are set and read back in turn, so a getter that always returns the
				// same mode fails one of the passes.
				foreach (MarkerModeE set in new[] { MarkerModeE.MANUAL, MarkerModeE.MEASUREMENT })
				{
					dso.SetMarkerMode(set);
					Assert.True(dso.GetMarkerMode(out mode));
					Assert.Equal(set, mode);
				}
			}
		}
	}
}
