using System;
using System.Globalization;
using System.Text;

namespace TelbeRen.ValiFrame.Instruments
{
	public partial class VFAgDso : VFVisaInstrument, IVFRealTimeOscilloscope, IVFOscilloscope, IVFInstrument, IVFTimeBase, IVFTrigger, IVFScopeWaveForm, IVFHistogram, IVFMaskTest, IVFMarker, IVFMeasurement, IVFEzjitPlus, IVFPatternSearch, IVFEqualizer
	{
		public bool GetMaskImpedance(out MaskImpedanceE impedance)
		{
			if (!Offline)
			{
				string response = QueryString(":MTESt:IMPedance?");
				if (response.StartsWith("N"))
				{   // None
					impedance = MaskImpedanceE.NONE;
				}
				else if (response.Equals("IMP75"))
				{  // 75 Ohm
					impedance = MaskImpedanceE.IMP75;
				}
				else if (response.Equals("IMP100"))
				{  // 100 Ohm
					impedance = MaskImpedanceE.IMP100;
				}
				else if (response.Equals("IMP110"))
				{  // 110 Ohm
					impedance = MaskImpedanceE.IMP110;
				}
				else
				{
					impedance = MaskImpedanceE.IMP50;
				}
				return true;
			}
			impedance = MaskImpedanceE.NONE;
			return false;
		}

		/// <summary>
		/// Sets up an edge trigger on the trigger source, captures one record from setup.Source and
		/// converts it into a bit string.
		/// </summary>
		public string GetDigitizedPattern(VFScopeDigitizeSetup setup)
		{
			SetTriggerSweep(setup.TriggerSweep);
			SetTriggerMode(DsoTriggerModeE.EDGE);
			SetTriggerEdgeMode(new VFTriggerEdgeSetup { Source = (DsoTriggerSourceE)setup.TriggerSource, Slope = DsoTriggerSlopeE.POSitive });
			SetTriggerLevel(setup.TriggerSource, setup.TriggerLevel);
			SetSampling(setup.NrOfSamples, setup.SampleRate);
			SetTimeBasePosition(setup.TriggerOffset);
			// The screen has 10 horizontal divisions, so this scale makes the whole record fit;
			// 1e6 samples at 1e10 Sa/s gives 1e-5 s per division.
			SetTimeBaseScale((setup.NrOfSamples / setup.SampleRate) / 10.0);
			// Interpolation is switched off so the data holds real samples and transition times
			// are not smoothed.
			SetInterpolate(false);

			// Deactivate all scope waveforms
			DisplaySource(ScopeSourceE.CHANnel1, false);
			DisplaySource(ScopeSourceE.CHANnel2, false);
			DisplaySource(ScopeSourceE.CHANnel3, false);
			DisplaySource(ScopeSourceE.CHANnel4, false);
			DisplaySource(ScopeSourceE.FUNCtion1, false);
			DisplaySource(ScopeSourceE.FUNCtion2, false);
			DisplaySource(ScopeSourceE.FUNCtion3, false);
			DisplaySource(ScopeSourceE.FUNCtion4, false);

			DisplaySource(setup.Source, true);

			// Grab and measure the waveform
			ClearDisplay();
			// Gives the display time to clear before the single acquisition, so no stale trace
			// remains.
			System.Threading.Thread.Sleep(500);
			AcquireOnce();

			double[] waveform = GetWaveFormYData(setup.Source, false, 0, setup.NrOfSamples);
			return WaveformToPattern(waveform, setup.Threshold, setup.SampleRate, setup.DataRate);
		}

		/// <summary>
		/// Converts sampled voltages into a string of '0' and '1', one character per unit interval,
		/// using the transitions to find bit centres. Samples equal to the threshold count as low.
		/// </summary>
		public static string WaveformToPattern(double[] waveform, double threshold, double sampleRate, double dataRate)
		{
			// Translate the waveform to an array of bits
			bool[] digitizedWaveform = new bool[waveform.Length];
			for (int i = 0; i < waveform.Length; i++)
			{
				if (waveform[i] <= threshold)
				{
					digitizedWaveform[i] = false;
				}
				else
				{
					digitizedWaveform[i] = true;
				}
			}

			// Get the sample at the expected center of the ideal bit period
			int delta = (int)Math.Round(sampleRate / dataRate * 0.5);

			// Translate the bit array to an array with indexes to the first samples of transients.
			System.Collections.ArrayList changePositions = new System.Collections.ArrayList();

			// A transition closer than half a UI to the last recorded one is treated as part of
			// the same edge and skipped, so ringing around a threshold yields one change, not
			// several.
			for (int i = 0; i < waveform.Length - 1; i++)
			{
				if (digitizedWaveform[i] != digitizedWaveform[i + 1])
				{
					int pos = i;
					if (changePositions.Count > 0)
					{
						// Could be this transient already have been found as continuation of the previous; i.e. it lasts more than 1 UIs.
						int change = pos - (int)changePositions[changePositions.Count - 1];
						if (change < delta)
						{
							continue;
						}
					}
					changePositions.Add(pos);
				}
			}
			// Without any transition there is no bit boundary to sample from, so an empty pattern
			// is returned.
			if (changePositions.Count < 1)
			{
				return "";
			}

			// Calculate the bit values expressed by the array of changes
			// The signal may stay longer in a state than one UI;
			// add positions corresponding to the middles of the UIs within long periods of no changes.
			System.Collections.ArrayList modifiedChangePositions = new System.Collections.ArrayList();
			// Gaps of at least 1.5 UI hold more than one bit; with 10 samples per UI, any gap of
			// 15 or more samples gets filler positions.
			int longPeriod = (int)Math.Round(sampleRate / dataRate * 1.5);
			for (int i = 0; i < changePositions.Count - 1; i++)
			{
				modifiedChangePositions.Add(changePositions[i]);
				int period = (int)changePositions[i + 1] - (int)changePositions[i];
				if (period >= longPeriod)
				{
					// Adjust evenly within the interval so that there is an even number of UIs in the period
					int n = (int)Math.Round((period / (sampleRate / dataRate)) - 1);
					double incr = ((double)period) / (n + 1);
					for (int j = 0; j < n; j++)
					{
						int pos = (int)Math.Round((int)changePositions[i] + ((j + 1) * incr));
						modifiedChangePositions.Add(pos);
					}
				}
			}
			// The final transition is appended after the loop because the loop only handles gaps
			// that end at a later transition.
			modifiedChangePositions.Add((int)changePositions[changePositions.Count - 1]);

			StringBuilder pattern = new StringBuilder();
			// The last two positions are not sampled, because adding delta to them could run past
			// the end of the waveform.
			for (int i = 0; i < modifiedChangePositions.Count - 2; i++)
			{
				int index = ((int)modifiedChangePositions[i]) + delta;
				if (digitizedWaveform[index])
				{
					pattern.Append("1");
				}
				else
				{
					pattern.Append("0");
				}
			}
			return pattern.ToString();
		}

		/// <summary>
		/// Captures one acquisition and searches for the first place where the run lengths of the
		/// captured levels match those of setup.Pattern. Returns the start time in seconds, or
		/// false with 0 when nothing matches.
		/// </summary>
		public bool SearchPattern(VFScopePatternSearchSetup setup, out double startPosition)
		{
			// Set up the scope trigger
			SetTriggerSweep(DsoTriggerSweepE.AUTO);
			SetTriggerMode(DsoTriggerModeE.EDGE);
			SetTriggerEdgeMode(new VFTriggerEdgeSetup { Source = (DsoTriggerSourceE)setup.TriggerSource, Slope = DsoTriggerSlopeE.POSitive });
			SetTriggerLevel(setup.TriggerSource, setup.TriggerLevel);
			SetSampling(setup.NrOfSamples, setup.SampleRate);
			SetTimeBasePosition(setup.TriggerOffset);
			SetTimeBaseScale((setup.NrOfSamples / setup.SampleRate) / 10.0);
			// Switch off interpolation to make good estimates of the time for the transients
			SetInterpolate(false);

			// Deactivate all scope waveforms
			DisplaySource(ScopeSourceE.CHANnel1, false);
			DisplaySource(ScopeSourceE.CHANnel2, false);
			DisplaySource(ScopeSourceE.CHANnel3, false);
			DisplaySource(ScopeSourceE.CHANnel4, false);
			DisplaySource(ScopeSourceE.FUNCtion1, false);
			DisplaySource(ScopeSourceE.FUNCtion2, false);
			DisplaySource(ScopeSourceE.FUNCtion3, false);
			DisplaySource(ScopeSourceE.FUNCtion4, false);

			DisplaySource(setup.Source, true);

			// Grab and measure the waveform
			ClearDisplay();
			System.Threading.Thread.Sleep(500);
			AcquireOnce();

			double[] waveform = GetWaveFormYData(setup.Source, false, 0, setup.NrOfSamples);
			bool[] digitizedWaveform = new bool[setup.NrOfSamples];
			for (int i = 0; i < setup.NrOfSamples; i++)
			{
				if (waveform[i] <= setup.Threshold)
				{
					digitizedWaveform[i] = false;
				}
				else
				{
					digitizedWaveform[i] = true;
				}
			}

			System.Collections.ArrayList secsToPreviouseChange = new System.Collections.ArrayList();
			System.Collections.ArrayList soFar = new System.Collections.ArrayList();
			System.Collections.ArrayList statePreviousChange = new System.Collections.ArrayList();

			int samples = 1;
			int index = 0;

			for (int i = 1; i < setup.NrOfSamples; i++)
			{
				if (digitizedWaveform[i] != digitizedWaveform[i - 1])
				{
					// Time of the previous transition relative to the trigger, assuming the
					// trigger sits at the centre of the record and is shifted by the trigger
					// offset.
					secsToPreviouseChange.Add((index - setup.NrOfSamples / 2) / setup.SampleRate + setup.TriggerOffset);
					// soFar holds the length in seconds of the run that ends at this transition.
					soFar.Add(samples / setup.SampleRate);
					statePreviousChange.Add(digitizedWaveform[i - 1]);
					samples = 0;
					index = i;
				}
				++samples;
			}

			bool[] pattern = new bool[setup.Pattern.Length];

			int j = 0;
			foreach (char c in setup.Pattern)
			{
				if ('0' == c)
				{
					pattern[j] = false;
				}
				else
				{
					pattern[j] = true;
				}
				j++;
			}
			System.Collections.ArrayList secsToNextChange = new System.Collections.ArrayList();
			System.Collections.ArrayList state = new System.Collections.ArrayList();

			samples = 1;
			// Run lengths of the expected pattern in seconds; the final run is never added, so
			// only runs that end at a transition are compared.
			for (int i = 1; i < pattern.Length; i++)
			{
				if (pattern[i] != pattern[i - 1])
				{
					secsToNextChange.Add(samples / setup.DataRate);
					state.Add(pattern[i - 1]);
					samples = 0;
				}
				++samples;
			}

			// Now search the pattern
			for (int i = 0; i < secsToPreviouseChange.Count - secsToNextChange.Count; i++)
			{
				bool foundMatch = true;

				if ((bool)statePreviousChange[i] == (bool)state[0])
				{
					int k = 0;
					foreach (double d in secsToNextChange)
					{
						if (0 == k)
						{ // First bit period may differ from the ideal by any amount (continuation of another period)
							// The first run is only checked for a minimum length, because the
							// captured level may have started before the pattern did.
							if ((double)soFar[i + k] < (d - 0.5 / setup.DataRate))
							{
								foundMatch = false;
								break;
							}
						}
						else
						{
							// Later runs must match the ideal run length within half a UI on
							// either side.
							if (((double)soFar[i + k] < (d - 0.5 / setup.DataRate)) ||
								((double)soFar[i + k] > (d + 0.5 / setup.DataRate)))
							{
								foundMatch = false;
								break;
							}
						}
						++k;
					}
				}
				else
				{
					continue;
				}
				if (true == foundMatch)
				{
					// We found it
					startPosition = (double)secsToPreviouseChange[i];

					return true;
				}
			}

			// No matches were found
			startPosition = 0;
			return false;
		}

		public double GetWaveFormXIncrement()
		{
			return (QueryDouble("Waveform X-Increment", ":WAVeform:XINCrement?"));
		}

		public double GetWaveFormXOrigin()
		{
			return (QueryDouble("Waveform X-Origin", ":WAVeform:XORigin?"));
		}

		public double[] GetWaveFormXData(ScopeSourceE source, int size)
		{
			double[] xData = new double[size];
			// In offline mode the time axis uses a 1 ns step from zero.
			double deltaX = 1.0E-9;
			double xOrigin = 0;
			if (!Offline)
			{
				SetWaveFormSource(source);
				deltaX = GetWaveFormXIncrement();
				xOrigin = GetWaveFormXOrigin();
			}
			for (int i = 0; i < size; i++)
			{
				xData[i] = i * deltaX + xOrigin;
			}
			return xData;
		}

		public double[] GetWaveFormYData(ScopeSourceE source, bool highResolution)
		{
			double[] yData;

			if (!Offline)
			{
				if (highResolution)
				{
					SendCommand(":WAVeform:FORMat WORD");
					SendCommand(":WAVeform:BYTeorder MSBFirst");
					SendCommand(":WAVeform:SOURce " + source.ToString());
					int pointsVar = QueryInt("Waveform Points", ":WAVeform:POINts?");
					int pointer = 0;
					int readNum = 512 * 1024;
					if (Is90kScope == true)
					{
						// On 90k scopes the whole record is normally read in a single request of
						// up to 20,000,000 points.
						readNum = 20000000;
					}
					yData = new double[pointsVar];
					double deltaY = QueryDouble("Waveform Y-Increment", ":WAVeform:YINCrement?");
					double oY = QueryDouble("Waveform Y-Origin", ":WAVeform:YORigin?");
					// The scaling queries run before this check, so an empty record still sends
					// them.
					if (pointsVar == 0)
					{
						return yData;
					}
					while (true)
					{
						// A record that fits into one block, or the last partial block, is read
						// here and the loop ends.
						if ((pointsVar <= readNum) || ((pointer + readNum) >= pointsVar)) //Read last bits
						{
							// Size of the last block; when the total is an exact multiple of
							// readNum the remainder is 0 and a full block is read instead. For
							// 1,100,000 points in 524,288-point blocks, the last read holds 51,424
							// points.
							pointsVar = pointsVar % readNum;
							if (pointsVar == 0) pointsVar = readNum;
							short[] shortArray = QueryInt16Array("Waveform Data", ":WAVeform:DATa? " + "" + (pointer + 1) + "," + pointsVar);
							for (int i = pointer; i < (pointer + pointsVar); i++)
							{   //Adjust to Y-Origin and Y-Range
								// Raw counts are converted to volts as count * Y increment + Y
								// origin.
								yData[i] = ((double)shortArray[i - pointer]) * deltaY + oY;
							}
							break;
						}
						else // Not last bits
						{
							short[] shortArray = QueryInt16Array("Waveform Data", ":WAVeform:DATa? " + "" + (pointer + 1) + "," + readNum);
							for (int i = pointer; i < (pointer + readNum); i++)
							{ //Adjust to Y-Origin and Y-Range
								yData[i] = ((double)shortArray[i - pointer]) * deltaY + oY;
							}
							pointer += readNum;
						}
						System.Threading.Thread.Sleep(1); //Give scope some time to work
					}

				}
				else
				{
					SendCommand(":WAVeform:SOURce " + source.ToString());
					SendCommand(":WAVeform:FORMat BYTE");
					int pointsVar = QueryInt("Waveform Points", ":WAVeform:POINts?");
					int pointer = 0;
					int readNum = 512 * 1024;
					yData = new double[pointsVar];
					double deltaY = QueryDouble("Waveform Y-Increment", ":WAVeform:YINCrement?");
					double oY = QueryDouble("Waveform Y-Origin", ":WAVeform:YORigin?");
					if (pointsVar == 0)
					{
						return yData;
					}
					while (true)
					{
						if ((pointsVar <= readNum) || ((pointer + readNum) >= pointsVar)) //Read last bits
						{
							pointsVar = pointsVar % readNum;
							if (pointsVar == 0) pointsVar = readNum;
							sbyte[] byteArray = QueryInt8Array("Waveform Data", ":WAVeform:DATA? " + "" + (pointer + 1) + ", " + pointsVar);
							for (int i = pointer; i < (pointer + pointsVar); i++)
							{   //Adjust to Y-Origin and Y-Range
								yData[i] = ((double)byteArray[i - pointer]) * deltaY + oY;
							}
							break;
						}
						else // Not last bits
						{
							sbyte[] byteArray = QueryInt8Array("Waveform Data", ":WAVeform:DATA? " + "" + (pointer + 1) + "," + readNum);
							for (int i = pointer; i < (pointer + readNum); i++)
							{ //Adjust to Y-Origin and Y-Range
								yData[i] = ((double)byteArray[i - pointer]) * deltaY + oY;
							}
							pointer += readNum;
						}
						System.Threading.Thread.Sleep(1); //Give scope some time to work
					}

				}
			}
			else
			{
				// Offline mode returns 5000 zero samples so callers still receive data of a usable
				// size.
				yData = new double[5000];
				for (int i = 0; i < 5000; i++)
				{
					yData[i] = 0;
				}
			}
			return yData;
		}

		public double[] GetWaveFormYData(ScopeSourceE source, bool highResolution, int startIndex, int size)
		{
			return (GetWaveFormYData(source.ToString(), highResolution, startIndex, size));
		}

		/// <summary>
		/// Reads size samples starting at startIndex (0-based); the instrument command uses 1-based
		/// indices, hence startIndex + 1.
		/// </summary>
		public double[] GetWaveFormYData(string source, bool highResolution, int startIndex, int size)
		{
			double[] yData;

			if (!Offline)
			{
				if (highResolution)
				{
					SendCommand(":WAVeform:FORMat WORD");
					SendCommand(":WAVeform:SOURce " + source.ToString());
					yData = new double[size];
					double deltaY = QueryDouble("Waveform Y-Increment", ":WAVeform:YINCrement?");
					double oY = QueryDouble("Waveform Y-Origin", ":WAVeform:YORigin?");
					short[] shortArray = QueryInt16Array("Waveform Data", ":WAVeform:DATa? " + "" + (startIndex + 1) + "," + size);
					for (int i = 0; i < size; i++)
					{   //Adjust to Y-Origin and Y-Range
						yData[i] = ((double)shortArray[i]) * deltaY + oY;
					}
				}
				else
				{
					SendCommand(":WAVeform:FORMat BYTE");
					SendCommand(":WAVeform:SOURce " + source.ToString());
					double deltaY = QueryDouble("Waveform Y-Increment", ":WAVeform:YINCrement?");
					double oY = QueryDouble("Waveform Y-Origin", ":WAVeform:YORigin?");
					sbyte[] byteArray = QueryInt8Array("Waveform Data", ":WAVeform:DATa? " + "" + (startIndex + 1) + "," + size);
					yData = new double[size];
					for (int i = 0; i < byteArray.Length; i++)
					{   //Adjust to Y-Origin and Y-Range
						yData[i] = ((double)byteArray[i]) * deltaY + oY;
					}
					// When the instrument returns fewer points than requested, the tail is filled
					// with the last received value so the array always holds size samples.
					for (int i = byteArray.Length - 1; i < size; i++)
					{   //Adjust to Y-Origin and Y-Range
						yData[i] = (double)byteArray[byteArray.Length - 1] * deltaY + oY;
					}
				}
			}
			else
			{
				yData = new double[5000];
				for (int i = 0; i < 5000; i++)
				{
					yData[i] = 0;
				}
			}
			return yData;
		}

		public bool GetWaveFormBandpass(out double lowCutOff, out double highCutOff)
		{
			lowCutOff = 0;
			highCutOff = 0;
			if (!Offline)
			{
				string response2 = QueryString(":WAVeform:BANDpass?");
				// The response is expected to be "low,high"; parsing uses the invariant culture.
				string[] change = response2.Split(',');
				lowCutOff = double.Parse(change[0], CultureInfo.InvariantCulture);
				highCutOff = double.Parse(change[1], CultureInfo.InvariantCulture);
				return true;
			}
			return false;
		}

		public void SetByteTransferOrder(ByteOrderE byteOrder)
		{
			if (!Offline)
			{
				SendCommand(":WAVeform:BYTeorder " + byteOrder.ToString());
			}
		}

		public bool GetByteTransferOrder(out ByteOrderE byteOrder)
		{
			if (!Offline)
			{
				string request = QueryString(":WAVeform:BYTeorder?"); string response = request;

				if (response.StartsWith("M"))
				{   // "MSBFirst"
					byteOrder = ByteOrderE.MSBFirst;
				}
				else
				{   // "LSBFirst"
					byteOrder = ByteOrderE.LSBFirst;
				}
				return true;
			}
			byteOrder = ByteOrderE.LSBFirst;
			return false;
		}

		public double GetWaveFormComplete()
		{
			double complete = 0;
			if (!Offline)
			{
				complete = QueryDouble("Time Buckets Percentage", ":WAVeform:COMPlete?");
			}
			return complete;
		}

		public int GetWaveFormCount()
		{
			int count = 0;
			if (!Offline)
			{
				count = QueryInt("Wave Form count", ":WAVeform:COUNt?");
			}
			return count;
		}

		public void SetWaveFormFormat(WaveFormFormatE format)
		{
			if (!Offline)
			{
				SendCommand(":WAVeform:FORMat " + format.ToString());
			}
		}

		public int GetWaveFormNoOfPoints()
		{
			int noPoints = 0;
			if (!Offline)
			{
				noPoints = QueryInt("Wave Form Number of Points", ":WAVeform:POINts?");
			}
			return noPoints;
		}

		public int GetWaveFormSegmentedCount()
		{
			int noSegments = 0;
			if (!Offline)
			{
				noSegments = QueryInt("Wave Form Segmented Count", ":WAVeform:SEGMented:COUNt?");
			}
			return noSegments;
		}

		public double GetWaveFormSegmentedTimeTag()
		{
			double timeTag = 0;
			if (!Offline)
			{
				timeTag = QueryDouble("Wave Form Segmented Time Tag", ":WAVeform:SEGMented:TTAG?");
			}
			return timeTag;
		}

		public void SetWaveFormSource(ScopeSourceE formSource)
		{
			if (!Offline)
			{
				SendCommand(":WAVeform:SOURce " + formSource.ToString());
			}
		}

		public bool GetWaveFormSource(out ScopeSourceE formSource)
		{
			if (!Offline)
			{
				string response = QueryString(":WAVeform:SOURce?");
				// The last character of the response is read as the source number; anything other
				// than 1 to 3 maps to number 4.
				int chanNo = int.Parse(response.Substring(response.Length - 1));

				if (response.StartsWith("CHAN"))
				{
					if (chanNo == 1)
					{
						formSource = ScopeSourceE.CHANnel1;
					}
					else if (chanNo == 2)
					{
						formSource = ScopeSourceE.CHANnel2;
					}
					else if (chanNo == 3)
					{
						formSource = ScopeSourceE.CHANnel3;
					}
					else
					{
						formSource = ScopeSourceE.CHANnel4;
					}
				}
				else if (response.StartsWith("FUNC"))
				{
					if (chanNo == 1)
					{
						formSource = ScopeSourceE.FUNCtion1;
					}
					else if (chanNo == 2)
					{
						formSource = ScopeSourceE.FUNCtion2;
					}
					else if (chanNo == 3)
					{
						formSource = ScopeSourceE.FUNCtion3;
					}
					else
					{
						formSource = ScopeSourceE.FUNCtion4;
					}
				}
				else
				{
					formSource = ScopeSourceE.CHANnel1;
				}
				return true;
			}
			formSource = ScopeSourceE.CHANnel1;
			return false;
		}

		#region VF Equalizer interface Members

		public void SetEqualCtleSource(ScopeSourceE ctleSource)
		{
			SendCommand(":SPR:CTL:SOUR " + ctleSource);
		}

		public void SetEqualCtleAcGain(double dcGain)
		{
			SendCommand(":SPR:CTL:ACG " + dcGain.ToString(CultureInfo.InvariantCulture));
		}

		public void SetEqualCtleDcGain(double dcGain)
		{
			SendCommand(":SPR:CTL:DCG " + dcGain.ToString(CultureInfo.InvariantCulture));
		}

		public void SetEqualCtleDataRate(double dataRate)
		{
			SendCommand(":SPR:CTL:RAT " + dataRate.ToString(CultureInfo.InvariantCulture));
		}

		public void SetEqualCtlePole1(double pole1)
		{
			SendCommand(":SPR:CTL:P1 " + pole1.ToString(CultureInfo.InvariantCulture));
		}

		public void SetEqualCtlePole2(double pole2)
		{
			SendCommand(":SPR:CTL:P2 " + pole2.ToString(CultureInfo.InvariantCulture));
		}

		public void SetEqualCtlePole3(double pole3)
		{
			SendCommand(":SPR:CTL:P3 " + pole3.ToString(CultureInfo.InvariantCulture));
		}

		public void SetEqualCtleNumberOfPoles(int nPoles)
		{
			// Only 2 and 3 poles can be passed here; the USB filter type is selected through a
			// separate method.
			if (nPoles!= 2 && nPoles != 3)
			{
				throw new System.ArgumentException("Currently only 2 or 3 poles are supported!");
			}

			this.SendCommand(":SPR:CTL:NUMP POLE" + nPoles.ToString());
		}

		public void SetEqualCtleUsbFilterType()
		{
			this.SendCommand(":SPR:CTL:NUMP USB31");
		}

		public void SetEqualCtleZero(double zero)
		{
			SendCommand(":SPR:CTL:ZER " + zero.ToString(CultureInfo.InvariantCulture));
		}

		public void SetEqualCtleVerticalMode(VerticalScaleModeE mode)
		{
			SendCommand(":SPR:CTL:VERT " + mode);
		}

		public void SetEqualCtleVerticalOffset(double offset)
		{
			SendCommand(":SPR:CTL:VERT:OFFS " + offset.ToString(CultureInfo.InvariantCulture));
		}

		public void SetEqualCtleVerticalRange(double range)
		{
			SendCommand(":SPR:CTL:VERT:RANG " + range.ToString(CultureInfo.InvariantCulture));
		}

		public double GetEqualCtleVerticalRange()
		{
			return QueryDouble("Get CTLE Vertical Range", ":SPR:CTL:VERT:RANG?");
		}

		public double GetEqualCtleVerticalOffset()
		{
			return QueryDouble("Get CTLE Vertical Offset", ":SPR:CTL:VERT:OFFS?");
		}

		public bool GetEqualCtleDisplay()
		{
			return QueryBool("Get CTLE Display", ":SPR:CTL:DISP?");
		}

		public void SetEqualCtleDisplay(bool display)
		{
			if (display)
			{
				SendCommand(":SPR:CTL:DISP ON");
			}
			else
			{
				SendCommand(":SPR:CTL:DISP OFF");
			}
		}

		#endregion


		#region VF Option interface Members

		public void LoadWaveFormFile(string path, int waveformMemory)
		{
			if (Offline)
				return;
			//		" ":WMEMORY<n>:LOAD " path "

			SendCommand(":WMEMory" + waveformMemory + ":LOAD \"" + path + "\"");
		}

		public void SetWaveFormDisplayState(bool state, int waveformMemory) //state = true; visible, state = false; not visible
		{
			if (Offline)
				return;

			SendCommand(":WMEMory" + waveformMemory + ":DISPlay " + (state ? "1" : "0"));
		}
		#endregion // VF Option interface Members


		#region IVFOscilloscope implementation

		/// <summary>
		/// Implement autoscaling by trying to force oscillating waveform to be rigs in display grid.
		/// </summary>
		public void AutoScale(ScopeSourceE source, 
			double expectedSwing, double expectedOffset = 0, double desiredHeight = 0.9, 
			bool completeHwDiffChannel = false)
		{
			// Quit here in Offline mode: nothing to accomplish
			if (Offline)
				return;
			// The equalizer display is only read and restored when the installed options include
			// DEQ.
			bool teqEnabled = m_Options.ToUpper().Contains("DEQ");


			// For a differential channel, both single-ended halves are scaled first; the
			// differential swing is then twice the single-ended swing.
			if (completeHwDiffChannel)
			{
				// Set channel to single-ended first, will later be set back
				GetChannel((int)source).SetDifferential(false);
				if (source == ScopeSourceE.CHANnel1 || source == ScopeSourceE.CHANnel3)
				{   // Either S0+ or S0-
					AutoScale(ScopeSourceE.CHANnel1, expectedSwing, expectedOffset, desiredHeight, false);
					AutoScale(ScopeSourceE.CHANnel3, expectedSwing, expectedOffset, desiredHeight, false);
				}
				else
				{
					AutoScale(ScopeSourceE.CHANnel2, expectedSwing, expectedOffset, desiredHeight, false);
					AutoScale(ScopeSourceE.CHANnel4, expectedSwing, expectedOffset, desiredHeight, false);
				}
				// Set back to diff
				GetChannel((int)source).SetDifferential(true);
				expectedSwing *= 2;
			}

			try
			{
				// Slots 0-3 hold the channels, 4-7 the functions and 8 the equalizer display, so
				// the original display can be restored afterwards.
				bool[] savedDisplayStates = new bool[9];

				for (int i = 0; i < 4; i++)
				{
					savedDisplayStates[0 + i] = GetChannel(i + 1).GetDisplay();
				}

				for (int i = 0; i < 4; i++)
				{
					savedDisplayStates[4 + i] = GetFunction(i + 1).GetDisplay();
				}

				savedDisplayStates[8] = GetEqualCtleDisplay();

				// Show only the source to adjust
				GetChannel(1).SetDisplay(source == ScopeSourceE.CHANnel1);
				GetChannel(2).SetDisplay(source == ScopeSourceE.CHANnel2);
				GetChannel(3).SetDisplay(source == ScopeSourceE.CHANnel3);
				GetChannel(4).SetDisplay(source == ScopeSourceE.CHANnel4);

				GetFunction(1).SetDisplay(source == ScopeSourceE.FUNCtion1);
				GetFunction(2).SetDisplay(source == ScopeSourceE.FUNCtion2);
				GetFunction(3).SetDisplay(source == ScopeSourceE.FUNCtion3);
				GetFunction(4).SetDisplay(source == ScopeSourceE.FUNCtion4);

				if (teqEnabled == true)
				{ 
					SetEqualCtleDisplay(source == ScopeSourceE.EQ);
				}

				// Handle the different maximum scale for the Infiniium InfiniiMax probes
				double maxScale = 1.0;
				// Channels with an Im52 probe amplifier allow up to 1.5 V/div instead of 1.0.
				if ((source >= ScopeSourceE.CHANnel1) && (source <= ScopeSourceE.CHANnel4) &&
					(GetChannel((int)source).GetProbeAmplifierType() == VFDsoProbeAmplifierE.Im52))
					maxScale = 1.5;

				double estimatedSwing = expectedSwing;
				double estimatedOffset = expectedOffset;
				bool currentBeyondResolution = true;
				double estimatedAmplitude = 0;
				double estimatedOtherOffset = 0;

				int nCyclesMin = 2; // So that the signal is seen clearly >1 times horiaontally in the display
				// In rare cases: for very high expectedOffset relative to expectedSwing, 
				// we may need more iterations to find where the tail of the signal is
				if (Math.Abs(expectedOffset) > 10 * Math.Abs(expectedSwing))
					nCyclesMin = 4;

				for (int i = 0; i < 10; i++)
				{
					double currentSwing = estimatedAmplitude;
					SetScaleAndOffset(source, estimatedSwing, estimatedOffset);

					bool amplitudeIsOK = MeasureAmplitudeAndOffset(source, true, out estimatedAmplitude, out estimatedOtherOffset);

					if (!amplitudeIsOK)
					{
						if (currentBeyondResolution == true)
						{  // First cycle outside the region we searched: redo with the best-known parameters
							// When the first measurement finds the waveform outside the screen,
							// the search restarts at the widest scale and zero offset.
							estimatedSwing = maxScale;
							estimatedOffset = 0;
						}
					}
					currentBeyondResolution = false;
					if (estimatedAmplitude <= 0)
					{
						// No signal found, increase the vertical scale and look again
						estimatedSwing *= 2;
					}
					else if (estimatedAmplitude <= 0.5 * estimatedSwing)
					{
						// A signal using at most half the screen gets the scale that fills 4 of 8
						// divisions; a larger one gets the scale that fills 2 divisions.
						estimatedSwing = estimatedAmplitude * 4.0 / 8;
					}
					else
					{
						estimatedSwing = estimatedAmplitude * 2.0 / 8;
					}
					// The scale is always kept between 10 mV/div and the probe maximum.
					estimatedSwing = Math.Max(Math.Min(estimatedSwing, maxScale), 0.01);
					estimatedOffset = estimatedOtherOffset;

					// If the signal is found outside the region we first searched
					// (typically after a few iterations of the loop),
					// and the estimated swing is no longer decreasing,
					// then exit the look early and use the estimated values
					if (i + 1 >= nCyclesMin)
					{
						// Stops once the waveform fits on screen and the amplitude no longer drops
						// below 75 % of the previous estimate.
						if (amplitudeIsOK && estimatedAmplitude >= 0.75 * currentSwing)
						{
							break;
						}
					}
				}

				// Now we hopefully have close estimates sufficient for the histogram to detect signal amplitude,
				// so run a more accurate algorithm that gets the signal amplitude
				estimatedSwing = estimatedAmplitude / 8 / desiredHeight;
				estimatedOffset = estimatedOtherOffset;
				estimatedSwing = Math.Max(Math.Min(estimatedSwing, maxScale), 0.01);
				ClearDisplay();

				SetScaleAndOffset(source, estimatedSwing, estimatedOffset);

				SetHistogramDisplay(false);

				for (int i = 0; i < 4; i++)
				{
					GetChannel(i + 1).SetDisplay(savedDisplayStates[0 + i]);
				}
				for (int i = 0; i < 4; i++)
				{
					GetFunction(i + 1).SetDisplay(savedDisplayStates[4 + i]);
				}

				if (teqEnabled == true)
				{
					SetEqualCtleDisplay(savedDisplayStates[8]);
				} 

				AcquireOnce();
			}
			catch (Exception e)
			{
				Log(Log2.VFLogSeverityTypeE.Critical, e.Message, e);
				throw new Instruments.VFInstrumentException("Autoscaling failed; probably the signal connection is wrong or the signal amplitude is too low",
					e);
			}
		}

		public void AutoScaleTwoWaveforms(ScopeSourceE sourceA, ScopeSourceE sourceB, double margin = 0.05)
		{
			int nVerticalDiv = 8; // Keep the waveforms in this number vertical grids
			int halfDiv = nVerticalDiv / 2;

			// First, only show channel A and find the parameters.
			// Then only show channel B and find the parameters
			ScopeSourceE[] sources = { sourceA, sourceB };
			for (int i = 0; i < sources.Length; ++i)
			{
				DisplaySource(sources[i], true);
				DisplaySource(sources[(i + 1) % 2], false);
				double measuredAmplitude, measuredOffset;
				MeasureAmplitudeAndOffset(sources[i], false, out measuredAmplitude, out measuredOffset);
				// Each waveform gets half of the 8 divisions plus the margin; A is placed in the
				// lower half and B in the upper half by shifting the offset by half the amplitude.
				SetScale(sources[i], (1 + margin) * measuredAmplitude / halfDiv);
				double offset;
				if (i == 0)
				{	// For the low waveform; subtract half the height of the signal
					offset = measuredOffset - (measuredAmplitude) / 2.0;
				}
				else
				{	// For the high waveform; add half the height
					offset = measuredOffset + (measuredAmplitude) / 2.0;
				}
				SetOffset(sources[i], offset);
			}
			// Turn off the histogram from the above measurements
			SetHistogramDisplay(false);
			// Re-enable the waveformA (not required for a GUI application)
			DisplaySource(sourceA, true);
		}

		#endregion // IVFOscilloscope implementation


		#region Implementation support methods

		/// <summary>
		/// Temporarily turns on the histogram, to measure offset and amplitude of the waveform.
		/// Delivers a boolean return flag for whether the histogram seems to indicate that the full waveform is visible in the display.
		/// </summary>
		protected bool MeasureAmplitudeAndOffset(ScopeSourceE source, bool reAcquire, out double measuredAmplitude, out double measuredOffset)
		{
			// Find out where we are now
			double startHoriPos = GetTimeBasePosition();
			double timeScale = GetTimeBaseScale();
			double startVertPos = GetOffset(source);
			double scale = GetScale(source);

			// Set the histogram to span what's visible on display
			SetHistogramVerticalLimits(startVertPos + scale * 5, startVertPos - scale * 5);
			SetHistogramHorizontalLimits(startHoriPos - 5 * timeScale, startHoriPos + 5 * timeScale);

			// Always use the waveform as the vertical axis
			SetHistogramAxis(HistogramAxisE.VERTical);

			// Enable the histogram measurements and acquire a waveform
			SetHistogramDisplay(true);

			// Run a few times because it sometimes returns zero hits for the first time.
			// May run for a very short time (like 5 times and then return an error)
			int i = 0;
			while (true)
			{
				++i;
				if (reAcquire)
				{
					StopAcquiring();
					ClearDisplay();
					System.Threading.Thread.Sleep(200);
					AcquireOnce();
					System.Threading.Thread.Sleep(500);
				}

				if (GetHistogramHits() <= 0)
				{
					// After five attempts without histogram hits the method reports no signal,
					// with amplitude and offset both zero.
					if (i >= 5)
					{
						// No signal. We will estimate the scale
						measuredAmplitude = 0;
						measuredOffset = 0;
						return false;
					}
				}
				else
				{
					break;
				}
			}

			double histoMin = GetHistogramMin();
			double histoMax = GetHistogramMax();
			measuredAmplitude = histoMax - histoMin;
			measuredOffset = (histoMin + histoMax) / 2;
			// Indicate whether the histogram overflows the display
			bool belowDisplay = histoMin < (startVertPos - 3.9 * scale);
			bool aboveDisplay = histoMax > (startVertPos + 3.9 * scale);

			return !(belowDisplay || aboveDisplay);
		}

		/// <summary>
		/// This method is introduced because some some fake Infiniium vertical scope models only 
		/// can set a few distinctive scales per range; auto-ranging is performed when you set certain invalid values.
		/// This method tries a reasonable number of times with constants voltsPerDiv and offset
		/// Tries 10 times, doubling the volts per div after each failed attempt
		/// </summary>
		protected void SetScaleAndOffset(ScopeSourceE source, double voltsPerDiv, double offset)
		{
			try
			{
				// Handle the different maximum scale for the Infiniium InfiniiMax probes
				double maxScale = 1.0;
				if ((source >= ScopeSourceE.CHANnel1) && (source <= ScopeSourceE.CHANnel4) &&
					(GetChannel((int)source).GetProbeAmplifierType() == VFDsoProbeAmplifierE.Im52))
					maxScale = 1.5;

				for (int i = 0; i < 10; ++i)
				{
					try
					{
						// The scale is first set to its maximum so the offset can be placed
						// without range limits, and the requested scale is applied after it.
						SetScale(source, maxScale);
						SetOffset(source, offset);
						SetScale(source, voltsPerDiv);
						double realOffset = GetOffset(source);
						double realVertScale = GetScale(source);
                       // As a last resort, check that the APIs correspond well to the set values within some tolerance
						bool isOKTolerance = true;
						// Small settings get a 25 % tolerance, all others 10 %.
						double tolVPD = voltsPerDiv < 25e-3 ? 250e-3 : 10e-2;
						double tolOffset = offset < 25e-3 ? 250e-3 : 10e-2;
						if (Math.Abs((realVertScale - voltsPerDiv) / voltsPerDiv) > tolVPD)
						{
							isOKTolerance = false;
						}
						// Offsets below a quarter of a division are not checked, because a
						// relative error on an offset near zero is not meaningful.
						if (Math.Abs(offset) > voltsPerDiv / 4 && Math.Abs((realOffset - offset) / offset) > tolOffset)
						{
							isOKTolerance = false;
						}

						if (isOKTolerance)
							return;
					}
					catch
					{ // Fake scopes throw exception when entering illegal range; just go on
					}

					// Increase the volts per div
					voltsPerDiv = Math.Min(2 * voltsPerDiv, maxScale);
					SetScale(source, voltsPerDiv);
				}
			}
			catch (Exception exc)
			{
				throw new Exception("Cannot set channel to scale=" + voltsPerDiv.ToString() + "V and offset=" + offset.ToString() + "V", exc);
			}

		}

		/// <summary>
		/// Set the vertical scale of a scope source. Handles traditional O-scope and Agilent display scope
		/// There is no method "SetHorizontalScale" because it's always the same!
		/// </summary>
		protected void SetScale(ScopeSourceE scopeSource, double scale)
		{

			// Has OscilliscopeChannel code
			if (scopeSource >= ScopeSourceE.CHANnel1 && scopeSource <= ScopeSourceE.CHANnel4)
			{
				// Differential channels are scaled through the display scale rather than the
				// channel scale.
				if (GetChannel((int)scopeSource).GetDifferential() == true)
				{
					GetChannel((int)scopeSource).SetDisplayScale(scale);
				}
				else
				{
					GetChannel((int)scopeSource).SetScale(scale);
				}
			}
			else if (scopeSource >= ScopeSourceE.FUNCtion1 && scopeSource <= ScopeSourceE.FUNCtion4)
			{
					GetFunction((int)scopeSource - (int)ScopeSourceE.FUNCtion1 + 1).SetScale(scale);
			}
			else if (scopeSource == ScopeSourceE.EQ)
			{
				// The equalizer takes a full-screen range, so the per-division scale is multiplied
				// by 8 divisions.
				SetEqualCtleVerticalRange(scale * 8);
			}
			else
			{ // This generic method works only for channels, functions and the equalizer
				throw new NotSupportedException("Setting the scale is only supported for channels, functions and the equalizer");
            }
		}
		#endregion // Implementation support methods
	}
}
