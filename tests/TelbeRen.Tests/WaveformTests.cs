/*
 * Checks the waveform generator and its filter readers. Touchstone and step-response files are
 * written into a per-instance temp folder, read through IFilter.ReadFile, and compared across
 * frequency units, letter case, culture and written format. Generate builds a 200 Mb/s waveform of
 * the shared PRBS pattern with one impairment at a time, and the theory compares it with the clean
 * waveform by length, finite values, change and best cyclic correlation. Other tests pin how the
 * sample rate follows the AWG limits and which settings are refused with which message.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;
using Xunit;

namespace TelbeRen.Tests
{
	/// <summary>
	/// Part 041 (waveform generator): its job and the rules it rests on.
	/// </summary>
	public class WaveformTests : IDisposable
	{
		private readonly string m_Dir = Path.Combine(Path.GetTempPath(), "WaveformTests_" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Built once for the class and shared by every test; waveform lengths are multiples of its
		/// length.
		/// </summary>
		private static readonly string Pattern = PrbsPattern();

		public WaveformTests() { Directory.CreateDirectory(m_Dir); }

		public void Dispose() { Directory.Delete(m_Dir, true); }

		private static string PrbsPattern()
		{
			// Passed by ref; whatever value it holds afterwards is not used.
			uint polynomial = 0;
			return VFMath.GeneratePrbs(7, ref polynomial);
		}

		private string WriteFile(string name, IEnumerable<string> lines)
		{
			string path = Path.Combine(m_Dir, name);
			// WriteAllLines overwrites a file of the same name, so writing the channel file again
			// just replaces it.
			File.WriteAllLines(path, lines);
			return path;
		}

		private static string Numbers(params double[] values)
		{
			// Round-trip format with the invariant culture: dots as decimal separator on any
			// thread culture, and enough digits for a double to read back exactly.
			return string.Join(" ", values.Select(v => v.ToString("R", CultureInfo.InvariantCulture)));
		}

		// Touchstone 2-port (S11 S21 S12 S22) of a channel with 1 ns delay and a 2 GHz pole, 0 to 10 GHz.
		private string WriteChannelFile(string unit = "Hz", double hzPerUnit = 1)
		{
			// Option line first, then 101 points 100 MHz apart; the unit changes only the written
			// frequency column, so every file describes the same channel.
			return WriteFile("Channel" + unit + ".s2p", new[] { "# " + unit + " S RI R 50" }.Concat(Enumerable.Range(0, 101).Select(i =>
			{
				// Phase is the 1 ns delay, -2πf·1e-9, plus the pole's -atan(f/2e9); f²/4e18 is
				// (f/2e9)². At f = 2 GHz the magnitude is 1/√2 ≈ 0.707 and the pole adds -π/4.
				double f = i * 1e8, phase = -2 * Math.PI * f * 1e-9 - Math.Atan(f / 2e9), magnitude = 1 / Math.Sqrt(1 + f * f / 4e18);
				double re = magnitude * Math.Cos(phase), im = magnitude * Math.Sin(phase);
				// Real and imaginary pairs in S11, S21, S12, S22 order: no reflection, and both
				// transmission terms equal.
				return Numbers(f / hzPerUnit, 0, 0, re, im, re, im, 0, 0);
			})));
		}

		[Theory]
		[InlineData("GHz", 1e9)]
		[InlineData("MHz", 1e6)]
		public void SparamFilter_OptionLineUnitGivesFrequenciesInHz(string unit, double hzPerUnit)
		{
			// Frequencies from a GHz or MHz file, rounded to whole hertz, must equal the Hz
			// file's; 0.1 GHz reads as 1e8.
			SparamFilter hz = Read(new SparamFilter(), WriteChannelFile());
			SparamFilter scaled = Read(new SparamFilter(), WriteChannelFile(unit, hzPerUnit));
			Assert.Equal(hz.sParameter.Select(p => p.frequency), scaled.sParameter.Select(p => Math.Round(p.frequency)));
			Assert.Equal(hz.ComplexFilter[0, 1], scaled.ComplexFilter[0, 1], 15);
		}

		[Fact]
		public void SparamFilter_OptionLineReadInAnyCase()
		{
			SparamFilter upper = Read(new SparamFilter(), WriteChannelFile());
			string path = WriteChannelFile();
			// Lower case turns the option line into "# hz s ri r 50" and also any exponent letter
			// in the numbers.
			File.WriteAllLines(path, File.ReadAllLines(path).Select(l => l.ToLowerInvariant()));
			Assert.Equal(upper.ComplexFilter[0, 1], Read(new SparamFilter(), path).ComplexFilter[0, 1], 15);
		}

		[Fact]
		public void FilterFiles_ReadWithDotsOnDecimalCommaSystem()
		{
			// Reference results read under the thread's own culture before switching.
			SparamFilter channel = Read(new SparamFilter(), WriteChannelFile());
			StepResponseFilter step = Read(new StepResponseFilter(), WriteStepResponseFile());
			System.Threading.Thread thread = System.Threading.Thread.CurrentThread;
			CultureInfo culture = thread.CurrentCulture;
			try
			{
				// de-DE uses a decimal comma while the files hold dots, so the results match only
				// if the readers parse culture-independently.
				thread.CurrentCulture = new CultureInfo("de-DE");
				// Cast flattens the two-dimensional arrays so every element is compared.
				Assert.Equal(channel.ComplexFilter.Cast<double>(), Read(new SparamFilter(), WriteChannelFile()).ComplexFilter.Cast<double>());
				Assert.Equal(step.m_InputData.Cast<float>(), Read(new StepResponseFilter(), WriteStepResponseFile()).m_InputData.Cast<float>());
			}
			finally
			{
				thread.CurrentCulture = culture;
			}
		}

		[Fact]
		public void SparamFilter_WrittenS4pReadsBackUnchanged()
		{
			// A 4-port with its through path from port 1 to 3 and 2 to 4, 0 to 10 GHz.
			List<VFsParameter> written = Enumerable.Range(0, 101).Select(i =>
			{
				// A 4-port parameter set: sr and si are 4 × 4.
				VFsParameter s = new VFsParameter(4);
				s.frequency = i * 1e8;
				double phase = -2 * Math.PI * s.frequency * 1e-9 - Math.Atan(s.frequency / 2e9), magnitude = 1 / Math.Sqrt(1 + s.frequency * s.frequency / 4e18);
				for (int j = 0; j < 4; j++)
					for (int k = 0; k < 4; k++)
					{
						// Through paths are where |j - k| = 2 (S13, S31, S24, S42). Other entries
						// get small distinct values, real part by row and imaginary by column, so
						// a transposed or shifted read would show.
						bool through = Math.Abs(j - k) == 2;
						s.sr[j, k] = through ? magnitude * Math.Cos(phase) : 0.01 * (j + 1);
						s.si[j, k] = through ? magnitude * Math.Sin(phase) : 0.001 * (k + 1);
					}
				return s;
			}).ToList();
			// Copy of the imaginary parts taken before writing.
			double[] imaginary = written.SelectMany(s => s.si.Cast<double>()).ToArray();
			string path = Path.Combine(m_Dir, "Export.s4p");
			new SparamFilter().WriteSParameterFile(path, written);

			// Writing must leave the given list unchanged.
			Assert.Equal(imaginary, written.SelectMany(s => s.si.Cast<double>()));
			double[] readBack = Read(new SparamFilter(), path).sParameter.SelectMany(s => s.si.Cast<double>()).ToArray();
			Assert.Equal(imaginary.Length, readBack.Length);
			// Every imaginary part read back within 1e-12.
			Assert.All(imaginary.Zip(readBack, (a, b) => Math.Abs(a - b)), d => Assert.True(d < 1e-12));
		}

		[Fact]
		public void SparamFilter_InvertedChannelGivesInvertedTaps()
		{
			Func<double, float[]> taps = sign =>
			{
				SparamFilter filter = new SparamFilter();
				filter.ConvertToTimeDomain(Enumerable.Range(0, 101).Select(i =>
				{
					VFsParameter s = new VFsParameter();
					s.frequency = i * 1e8;
					// Only S21 is set, a real low-pass 1/(1 + f/2e10); sign flips the whole
					// channel.
					s.sr[0, 1] = sign / (1 + s.frequency / 2e10);
					return s;
				}).ToList(), null);
				// FilterPoints is read after the sample rate is set.
				filter.SetParameter("Sample Rate", 2e9);
				return filter.FilterPoints;
			};
			// Negating the channel must negate every tap exactly.
			Assert.Equal(taps(1).Select(v => -v), taps(-1));
		}

		// Step response "time value" lines (as Mipi_M8195ADeembedding.dat): a tanh step at 3 ns, 20 ps apart.
		private string WriteStepResponseFile(double start = 0)
		{
			// 301 samples from 0 to 6 ns: 0.5·(1 + tanh((t − 3 ns)/0.4 ns)) is near 0 at the first
			// sample, 0.5 at sample 150 and near 1 at the last; start moves only the time column.
			return WriteFile("Mipi_M8195ADeembedding.dat", new[] { "#Version=1.0" }.Concat(Enumerable.Range(0, 301).Select(i =>
				Numbers(start + i * 20e-12, 0.5 * (1 + Math.Tanh((i * 20e-12 - 3e-9) / 4e-10))))));
		}

		[Fact]
		public void StepResponseFilter_NegativeTimeAxisKeepsTaps()
		{
			// Same samples with the time axis starting at -10 ns.
			StepResponseFilter zero = Read(new StepResponseFilter(), WriteStepResponseFile());
			StepResponseFilter shifted = Read(new StepResponseFilter(), WriteStepResponseFile(-10e-9));
			zero.SetParameter("Sample Rate", 2e9);
			shifted.SetParameter("Sample Rate", 2e9);
			// Same tap count, and each tap within 1e-4.
			Assert.Equal(zero.FilterPoints.Length, shifted.FilterPoints.Length);
			Assert.All(zero.FilterPoints.Zip(shifted.FilterPoints, (a, b) => Math.Abs(a - b)), d => Assert.True(d < 1e-4));
		}

		// 200 Mb/s on the default AWG (fixed 2 GS/s): 10 samples per bit.
		private static float[] Generate(Action<WaveformGenerator> impair)
		{
			// The impairment is applied after the data rate and before the pattern is set.
			WaveformGenerator generator = new WaveformGenerator();
			generator.SetDataRate(200e6);
			impair(generator);
			generator.SetSerialData(Pattern, "0101");
			int rollOut;
			return generator.GetWaveForm(out rollOut);
		}

		private static T Read<T>(T filter, string path) where T : IFilter
		{
			// Returns the filter so a file can be read and used in one expression.
			filter.ReadFile(path);
			return filter;
		}

		// Largest normalised correlation of b with a over all cyclic shifts.
		private static double BestCorrelation(float[] a, float[] b)
		{
			// Dividing by the square root of both energies makes identical shapes give 1.
			double norm = Math.Sqrt(a.Sum(v => (double)v * v) * b.Sum(v => (double)v * v));
			// b is indexed modulo its length, so each lag wraps round; the cost is quadratic in
			// the waveform length.
			return Enumerable.Range(0, a.Length).Max(lag => Enumerable.Range(0, a.Length).Sum(i => (double)a[i] * b[(i + lag) % b.Length])) / norm;
		}

		[Theory]
		[InlineData("sinusoidal jitter")]
		[InlineData("random jitter")]
		[InlineData("isi")]
		[InlineData("noise")]
		[InlineData("interference")]
		[InlineData("de-emphasis")]
		[InlineData("equalization")]
		[InlineData("transition time")]
		[InlineData("skew")]
		[InlineData("dso simulation")]
		[InlineData("s-parameter channel")]
		[InlineData("step response de-embedding")]
		[InlineData("s-parameter de-embedding")]
		public void Waveform_GeneratedFromBitPatternWithEachFilter(string impairment)
		{
			// Reference with no impairment.
			float[] clean = Generate(g => { });
			float[] impaired = Generate(g =>
			{
				switch (impairment)
				{
					case "sinusoidal jitter": g.SetSJitter(0.2, 50e6); break;
					case "random jitter": g.SetRj(0.02); break;
					case "isi": g.SetIsi(0.1); break;
					case "noise": g.SetNoise(0.2); break;
					case "interference": g.SetInterference(0.2, 50e6); break;
					case "de-emphasis": g.SetDeemphasis(0.8, 0.5); break;
					case "equalization": g.SetEqualization(0.8, 0.5); break;
					case "transition time": g.SetTransitionTimes(0.3); break;
					case "skew": g.SetTransitionTimes(0.3); g.SeSkewParameter(0.1); break;
					case "dso simulation": g.SetDsoSimulation(true, 0.05, 256, 0.01, 5); break;
					case "s-parameter channel": g.SetFilter(Read(new SparamFilter(), WriteChannelFile())); break;
					case "step response de-embedding": g.SetDeembedding(Read(new StepResponseFilter(), WriteStepResponseFile())); break;
					case "s-parameter de-embedding":
						// De-embedding also takes raw S-parameters: the same real low-pass as the
						// inverted-channel test, 101 points to 10 GHz.
						g.SetDeembedding(Enumerable.Range(0, 101).Select(i =>
						{
							VFsParameter s = new VFsParameter();
							s.frequency = i * 1e8;
							s.sr[0, 1] = 1 / (1 + s.frequency / 2e10);
							return s;
						}).ToArray());
						break;
				}
			});

			// Ten samples per bit, and no impairment changes the length.
			Assert.Equal(Pattern.Length * 10, clean.Length);
			Assert.Equal(clean.Length, impaired.Length);
			Assert.All(impaired, v => Assert.False(float.IsNaN(v) || float.IsInfinity(v)));
			// At least one sample differs from the clean wave by more than 0.01.
			Assert.True(impaired.Zip(clean, (a, b) => Math.Abs(a - b)).Max() > 0.01, "the filter changed nothing");
			// Taken at the best lag, so a delay added by a filter does not count against the
			// pattern.
			Assert.True(BestCorrelation(clean, impaired) > 0.5, "the pattern is lost");
		}

		[Fact]
		public void SampleRate_ChosenWithinAwgLimitsAndGranularity()
		{
			WaveformGenerator generator = new WaveformGenerator();
			AwgParameter awg = generator.Awg;
			// Awg is read, changed and assigned back so the generator takes the new limits.
			awg.FixedSampleRate = false;
			awg.MinSamplingRate = 1e9;
			awg.MaxSamplingRate = 2e9;
			awg.MinGranularity = 64;
			generator.Awg = awg;

			// This overload takes the data rate together with the pattern.
			generator.SetSerialData(300e6, Pattern, "");
			int rollOut;
			float[] wave = generator.GetWaveForm(out rollOut);

			// One pattern period; repeated rollOut times it fills whole granules.
			Assert.InRange(generator.Awg.SamplingRate, 1e9, 2e9);
			// Samples per bit need not be whole here, so the length is compared to 6 decimals.
			Assert.Equal(wave.Length, Pattern.Length * generator.GetSampleRatio(), 6);
			// Length times rollOut is a multiple of the 64-sample granularity.
			Assert.Equal(0, wave.Length * rollOut % 64);
		}

		[Fact]
		public void SampleRate_SynchronousModeKeepsDataRate()
		{
			WaveformGenerator generator = new WaveformGenerator();
			AwgParameter awg = generator.Awg;
			awg.FixedSampleRate = false;
			awg.MinSamplingRate = 1e9;
			awg.MaxSamplingRate = 2e9;
			generator.Awg = awg;
			generator.TrySynchronous = true;

			// 2 GS/s at 300 Mb/s: six whole samples per bit, so 1.8 GS/s.
			generator.SetDataRate(300e6);
			// 2 GS/s over 300 Mb/s is 6.67 samples per bit, rounded down to 6; 6 × 300 Mb/s is the
			// 1.8 GS/s checked below.
			Assert.Equal(6, generator.GetSampleRatio(), 9);
			Assert.Equal(1.8e9, generator.Awg.SamplingRate, 0);
		}

		private static void AssertRefused(string message, Action action)
		{
			// Any exception type passes; only a substring of its message is checked.
			Assert.Contains(message, Assert.ThrowsAny<Exception>(action).Message);
		}

		[Fact]
		public void Waveform_ImpossibleSettingsAreRefused()
		{
			WaveformGenerator generator = new WaveformGenerator();
			AssertRefused("Sample Rate out of range", () => generator.SetDataRate(200e6, 20));
			AssertRefused("no data found", () => generator.CalculateSampleRate(0, 200e6));
			AssertRefused("Invalid Data Rate", () => generator.CalculateSampleRate(100, 1e10));
			// A valid rate is set first, so the next refusals come from the pattern checks in
			// SetSerialData.
			generator.SetDataRate(200e6);
			AssertRefused("Pattern length is zero", () => generator.SetSerialData("", ""));
			// 60000 bits are refused.
			AssertRefused("Too many bits", () => generator.SetSerialData(new string('1', 60000), ""));
			// A jitter frequency below one cycle per pattern cannot be injected.
			generator.SetSJitter(0.2, 1e6);
			generator.SetSerialData(Pattern, "");
			int rollOut;
			// The refusal comes only when the waveform is built, not when the jitter is set.
			AssertRefused("Cannot inject jitter", () => generator.GetWaveForm(out rollOut));
		}

		/// <summary>
		/// Cases: a missing file, an unknown format in the option line, a data line with too few
		/// numbers, and step times 10 ps then 20 ps apart.
		/// </summary>
		[Theory]
		[InlineData("Channel.s2p", null, "Channel.s2p")]
		[InlineData("Channel.s2p", "# GHz S XY R 50", "Invalid sparameter file format")]
		[InlineData("Channel.s2p", "# Hz S RI R 50\n1e8 0 0", "Syntax Error in Line 2")]
		[InlineData("Step.dat", null, "Step.dat")]
		[InlineData("Step.dat", "0 0\n1e-11 0.5\n3e-11 1", "not aquidistant")]
		[InlineData("Step.dat", "0 0\n1e-11", "Syntax Error in Line 2")]
		public void FilterFiles_MissingOrMalformedAreRefused(string name, string content, string message)
		{
			// With no content the path names a file never written, and the message must contain
			// its name.
			string path = content == null ? Path.Combine(m_Dir, name) : WriteFile(name, content.Split('\n'));
			// The .s2p ending selects the S-parameter reader, any other the step-response reader.
			IFilter filter = name.EndsWith(".s2p") ? (IFilter)new SparamFilter() : new StepResponseFilter();
			AssertRefused(message, () => filter.ReadFile(path));
		}
	}
}
