/*
 * Builds the LP data, HS data and HS clock sequence strings that fit the current MIPI timing mode,
 * then loads them into the generator subsystems or writes them to a text file. Helper overloads
 * rotate pattern text held in StringBuilders, either inside one builder or across a ring of
 * builders. The oscilloscope routines configure the scope, centre and scale a channel from
 * vertical histogram readings, and set the trigger level or a hysteresis measurement from those
 * readings. The timing methods call Stop and SetFrequency first, then align the subsystem
 * frequencies, wait for the HS data PLL to lock, and reprogram the LP clock only when its settings
 * changed.
 */
using System;
using System.IO;
using System.Threading;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Log2;
using System.Collections.Generic;
using System.Text;

namespace TelbeRen.ValiFrame.Instruments
{
	public partial class MipiPatternGenerator
	{
		/// <summary>
		/// Each sequence vector holds one signal name per generator column: clock columns come
		/// first (one per active bus when BusLayout has more than one entry, otherwise one),
		/// followed by one data column per channel. The mode decides the names and block lengths,
		/// and the vectors go to GenerateSequence (one block) or GenerateNoBurstSequence (several
		/// blocks, one length per block).
		/// </summary>
		private void GenerateSequences()
		{
			// Only the first row of m_HsData is checked. A length of zero means there is no HS
			// payload, so the HS columns below get PAUSE0 instead of HS_Data names.
			int hsLength = ((m_HsData != null) ? m_HsData[0].Length : 0);
			int lpLength = 0;
			if (m_ManualLpFraming)
			{
				if (m_LpRawData != null && !m_LpRawData.Equals(""))
				{
					lpLength = m_LpRawData.Length / 2;
				}
			}
			else if (m_LpData != null)
			{
				lpLength = m_LpData[0].Length;
			}
			// hsClockString starts empty because single-HS-system paths never build a clock
			// sequence, and those paths neither send nor write it.
			string lpDataString, hsDataString, hsClockString = "";

			string[] sequenceVector;

			// Width is clock columns plus data columns. Example: 4 channels, a two-entry BusLayout
			// and 2 active busses give 6 columns; without a multi-bus layout the same channels
			// give 5.
			if (BusLayout != null && BusLayout.Length > 1)
				sequenceVector = new string[m_Channels + m_MipiBusLayout.ActiveBusses];
			else
				sequenceVector = new string[m_Channels + 1];

			switch (m_MipiTimings.Mode)
			{
				case MipiModeE.BurstHS:
					sequenceVector[0] = "LP_Clock0";
					// The remaining clock columns take the same LP clock name. In the single-bus
					// layout the data loop below starts at column 1, so it takes over any of these
					// columns.
					for (int k = 1; k < m_MipiBusLayout.ActiveBusses; k++)
						sequenceVector[k] = "LP_Clock0";

					for (int i = 0; i < m_Channels; i++)
					{
						if (BusLayout != null && BusLayout.Length > 1)
							sequenceVector[i + m_MipiBusLayout.ActiveBusses] = "LP_Data" + i;
						else
						  	sequenceVector[i + 1] = "LP_Data" + i;
					}
					
					// In BurstHS the LP side is a single block of LpPatternLength.
					lpDataString = GenerateSequence(sequenceVector, m_InstrumentParameter.LpPatternLength);

					if (hsLength > 0)
					{
						// With a single HS system the clock rides on the HS data generator as
						// column 0, and no separate clock sequence is built.
						if (SingleHsSystem)
						{
							sequenceVector = new string[m_Channels + 1];
							sequenceVector[0] = "Clock0";
							for (int j = 0; j < m_Channels; j++)
							{
								sequenceVector[j + 1] = "HS_Data" + j;
							}
							hsDataString = GenerateSequence(sequenceVector, m_InstrumentParameter.HsPatternLength);
						}

						else
						{
							// With a separate clock system the HS data vector holds only data
							// columns. The clock gets its own sequence, with one Clock0 column per
							// active bus or a single Clock0.
							sequenceVector = new string[m_Channels];
								for (int j = 0; j < m_Channels; j++)
							{
								sequenceVector[j] = "HS_Data" + j;
							}

							hsDataString = GenerateSequence(sequenceVector, m_InstrumentParameter.HsPatternLength);

							if (BusLayout != null && BusLayout.Length > 1)
							{
								sequenceVector = new string[m_MipiBusLayout.ActiveBusses];
								for (int j = 0; j < m_MipiBusLayout.ActiveBusses; j++)
								{
									sequenceVector[j] = "Clock0";
								}

								hsClockString = GenerateSequence(sequenceVector, m_InstrumentParameter.HsPatternLength);
							}
							else
							{
								hsClockString = GenerateSequence("Clock0", m_InstrumentParameter.HsPatternLength);
							}
						}
					}
					else
					{
						// Without HS payload, every HS data column and every clock column pauses
						// for the same HsPatternLength, so the generators still receive a
						// sequence. The extra column in the single-system case is the clock
						// column.
						if(SingleHsSystem)
							sequenceVector = new string[m_Channels + 1];
						else
							sequenceVector = new string[m_Channels];

						for (int j = 0; j < sequenceVector.Length; j++)
						{
							sequenceVector[j] = "PAUSE0";
						}

						hsDataString = GenerateSequence(sequenceVector, m_InstrumentParameter.HsPatternLength);

						if (BusLayout != null && BusLayout.Length > 1)
						{
							sequenceVector = new string[m_MipiBusLayout.ActiveBusses];
							for (int j = 0; j < m_MipiBusLayout.ActiveBusses; j++)
							{
								sequenceVector[j] = "PAUSE0";
							}

							hsClockString = GenerateSequence(sequenceVector, m_InstrumentParameter.HsPatternLength);
						}
						else
						{
							hsClockString = GenerateSequence("PAUSE0", m_InstrumentParameter.HsPatternLength);
						}
					}
					break;

				// NoBurst LP has three blocks: a pre-block with every column LP_High lasting
				// m_PreBlockPatternLength, the normal LP clock/data block, and a block whose clock
				// columns switch to LP_VicmHigh while data keeps its LP_Data names. Both later
				// blocks use LpPatternLength.
				case MipiModeE.NoBurst:
					
					//PreBlock
					string[][] sequenceSetting0 = new string[3][];

					if (BusLayout != null && BusLayout.Length > 1)
						sequenceSetting0[0] = new string[m_Channels + m_MipiBusLayout.ActiveBusses];
					else
						sequenceSetting0[0] = new string[m_Channels + 1];

					for (int i = 0; i < sequenceSetting0[0].Length; i++)
					{
						sequenceSetting0[0][i] = "LP_High";
					}

					// This is the array allocated before the switch. It is stored as block 1, so a
					// fresh array is allocated for block 2 rather than overwriting it.
					sequenceVector[0] = "LP_Clock0";
					for (int k = 1; k < m_MipiBusLayout.ActiveBusses; k++)
						sequenceVector[k] = "LP_Clock0";

					for (int i = 0; i < m_Channels; i++)
					{
						if (BusLayout != null && BusLayout.Length > 1)
							sequenceVector[i + m_MipiBusLayout.ActiveBusses] = "LP_Data" + i;
						else
							sequenceVector[i + 1] = "LP_Data" + i;
					}

					sequenceSetting0[1] = sequenceVector;

					if (BusLayout != null && BusLayout.Length > 1)
						sequenceVector = new string[m_Channels + m_MipiBusLayout.ActiveBusses];
					else
						sequenceVector = new string[m_Channels + 1];

					sequenceVector[0] = "LP_VicmHigh";
					for (int k = 1; k < m_MipiBusLayout.ActiveBusses; k++)
						sequenceVector[k] = "LP_VicmHigh";

					for (int i = 0; i < m_Channels; i++)
					{
						if (BusLayout != null && BusLayout.Length > 1)
							sequenceVector[i + m_MipiBusLayout.ActiveBusses] = "LP_Data" + i;
						else
							sequenceVector[i + 1] = "LP_Data" + i;
					}

					sequenceSetting0[2] = sequenceVector;

					lpDataString = GenerateNoBurstSequence(true, sequenceSetting0,
						new int[] { m_PreBlockPatternLength, m_InstrumentParameter.LpPatternLength, m_InstrumentParameter.LpPatternLength });

					if (hsLength > 0)
					{
						// HS data has two blocks of HsPatternLength each. The clock column is
						// Clock0 in the first block and Clock_Loop in the second, while the data
						// columns repeat the same HS_Data names.
						if (SingleHsSystem)
						{
							sequenceVector = new string[m_Channels + 1];
							string[] sequenceVector2 = new string[m_Channels + 1];
							sequenceVector[0] = "Clock0";
							sequenceVector2[0] = "Clock_Loop";
							for (int j = 0; j < m_Channels; j++)
							{
								sequenceVector[j + 1] = "HS_Data" + j;
							}
							for (int j = 0; j < m_Channels; j++)
							{
								sequenceVector2[j + 1] = "HS_Data" + j;
							}

							string[][] sequenceSetting = new string[2][];
							sequenceSetting[0] = sequenceVector;
							sequenceSetting[1] = sequenceVector2;

							hsDataString = GenerateNoBurstSequence(false, sequenceSetting,
								new int[] { m_InstrumentParameter.HsPatternLength, m_InstrumentParameter.HsPatternLength });

						}
						else
						{
							// With a separate clock system, HS data is a single block. Only the
							// clock gets the two-block Clock0 then Clock_Loop split.
							sequenceVector = new string[m_Channels];
							for (int j = 0; j < m_Channels; j++)
							{
								sequenceVector[j] = "HS_Data" + j;
							}
							hsDataString = GenerateSequence(sequenceVector, m_InstrumentParameter.HsPatternLength);

							if (BusLayout != null && BusLayout.Length > 1)
							{
								sequenceVector = new string[m_MipiBusLayout.ActiveBusses];
								string[] sequenceVector2 = new string[m_MipiBusLayout.ActiveBusses];
							
								for (int j = 0; j < m_MipiBusLayout.ActiveBusses; j++)
								{
									sequenceVector[j] = "Clock0";
									sequenceVector2[j] = "Clock_Loop";
								}

								string[][] sequenceSetting = new string[2][];
								sequenceSetting[0] = sequenceVector;
								sequenceSetting[1] = sequenceVector2;

								hsClockString = GenerateNoBurstSequence(false, sequenceSetting,
									new int[] { m_InstrumentParameter.HsPatternLength, m_InstrumentParameter.HsPatternLength });
							}
							else
							{
								string[][] sequenceSetting = new string[2][];
								sequenceSetting[0] = new[] { "Clock0" };
								sequenceSetting[1] = new[] { "Clock_Loop"};

								hsClockString = GenerateNoBurstSequence(false, sequenceSetting,
									new int[] { m_InstrumentParameter.HsPatternLength, m_InstrumentParameter.HsPatternLength });
							}
						}
					}
					else
					{
						// Without payload, NoBurst still keeps Clock0 and Clock_Loop in the clock
						// columns and pauses only the data columns, unlike BurstHS where the clock
						// pauses too.
						if(SingleHsSystem)
						{
							sequenceVector = new string[m_Channels + 1];
							string[] sequenceVector2 = new string[m_Channels + 1];
							sequenceVector[0] = "Clock0";
							sequenceVector2[0] = "Clock_Loop";
							for (int j = 0; j < m_Channels; j++)
							{
								sequenceVector[j + 1] = "PAUSE0";
							}
							for (int j = 0; j < m_Channels; j++)
							{
								sequenceVector2[j + 1] = "PAUSE0";
							}

							string[][] sequenceSetting = new string[2][];
							sequenceSetting[0] = sequenceVector;
							sequenceSetting[1] = sequenceVector2;

							hsDataString = GenerateNoBurstSequence(false, sequenceSetting,
								new int[] { m_InstrumentParameter.HsPatternLength, m_InstrumentParameter.HsPatternLength });
						}
						else
						{
							sequenceVector = new string[m_Channels];

							for (int j = 0; j < m_Channels; j++)
							{
								sequenceVector[j] = "PAUSE0";
							}

							hsDataString = GenerateSequence(sequenceVector, m_InstrumentParameter.HsPatternLength);

							if (BusLayout != null && BusLayout.Length > 1)
							{
								sequenceVector = new string[m_MipiBusLayout.ActiveBusses];
								string[] sequenceVector2 = new string[m_MipiBusLayout.ActiveBusses];

								for (int j = 0; j < m_MipiBusLayout.ActiveBusses; j++)
								{
									sequenceVector[j] = "Clock0";
									sequenceVector2[j] = "Clock_Loop";
								}

								string[][] sequenceSetting = new string[2][];
								sequenceSetting[0] = sequenceVector;
								sequenceSetting[1] = sequenceVector2;

								hsClockString = GenerateNoBurstSequence(false, sequenceSetting,
									new int[] { m_InstrumentParameter.HsPatternLength, m_InstrumentParameter.HsPatternLength });
							}
							else
							{
								string[][] sequenceSetting = new string[2][];
								sequenceSetting[0] = new[] { "Clock0" };
								sequenceSetting[1] = new[] { "Clock_Loop" };

								hsClockString = GenerateNoBurstSequence(false, sequenceSetting,
									new int[] { m_InstrumentParameter.HsPatternLength, m_InstrumentParameter.HsPatternLength });
							}
						}
					}
					break;

				// ContinuousClock, and any other mode value, uses the same pre-block as NoBurst.
				// Its third LP block, however, sets every column, data included, to LP_VicmHigh
				// and lasts LpPatternLength2.
				case MipiModeE.ContinuousClock:
				default:

					//PreBlock
					string[][] sequenceSetting1 = new string[3][];

					if (BusLayout != null && BusLayout.Length > 1)
						sequenceSetting1[0] = new string[m_Channels + m_MipiBusLayout.ActiveBusses];
					else
						sequenceSetting1[0] = new string[m_Channels + 1];
					
					for (int i = 0; i < sequenceSetting1[0].Length; i++)
					{
						sequenceSetting1[0][i] = "LP_High";
					}

					sequenceVector[0] = "LP_Clock0";
					for (int k = 1; k < m_MipiBusLayout.ActiveBusses; k++)
						sequenceVector[k] = "LP_Clock0";

					for (int i = 0; i < m_Channels; i++)
					{
						if (BusLayout != null && BusLayout.Length > 1)
							sequenceVector[i + m_MipiBusLayout.ActiveBusses] = "LP_Data" + i;
						else
							sequenceVector[i + 1] = "LP_Data" + i;
					}

					sequenceSetting1[1] = sequenceVector;

					if (BusLayout != null && BusLayout.Length > 1)
						sequenceVector = new string[m_Channels + m_MipiBusLayout.ActiveBusses];
					else
						sequenceVector = new string[m_Channels + 1];

					for (int i = 0; i < sequenceVector.Length; i++)
					{
						sequenceVector[i] = "LP_VicmHigh";
					}

					sequenceSetting1[2] = sequenceVector;

					lpDataString = GenerateNoBurstSequence(true, sequenceSetting1,
						new int[] { m_PreBlockPatternLength, m_InstrumentParameter.LpPatternLength, m_InstrumentParameter.LpPatternLength2 });

					if (hsLength > 0)
					{
						// The second HS block switches data to the _Loop names (channel 0 becomes
						// HS_Data0_Loop) and lasts HsPatternLength2. The clock uses the same two
						// lengths so its blocks line up with the data blocks.
						if (SingleHsSystem)
						{
							sequenceVector = new string[m_Channels + 1];
							string[] sequenceVectorLp = new string[m_Channels + 1];
							sequenceVector[0] = "Clock0";
							sequenceVectorLp[0] = "Clock_Loop";
							for (int j = 0; j < m_Channels; j++)
							{
								sequenceVector[j + 1] = "HS_Data" + j;
							}
							for (int j = 0; j < m_Channels; j++)
							{
								sequenceVectorLp[j + 1] = "HS_Data" + j + "_Loop";
							}

							string[][] sequenceSetting = new string[2][];
							sequenceSetting[0] = sequenceVector;
							sequenceSetting[1] = sequenceVectorLp;

							hsDataString = GenerateNoBurstSequence(false, sequenceSetting,
								new int[] { m_InstrumentParameter.HsPatternLength, m_InstrumentParameter.HsPatternLength2 });

						}
						else
						{
							sequenceVector = new string[m_Channels];
							for (int j = 0; j < m_Channels; j++)
							{
								sequenceVector[j] = "HS_Data" + j;
							}
							string[] sequenceVectorLp = new string[m_Channels];
							for (int j = 0; j < m_Channels; j++)
							{
								sequenceVectorLp[j] = "HS_Data" + j + "_Loop";
							}
							string[][] sequenceSetting = new string[2][];
							sequenceSetting[0] = sequenceVector;
							sequenceSetting[1] = sequenceVectorLp;
							hsDataString = GenerateNoBurstSequence(false, sequenceSetting,
								new int[] { m_InstrumentParameter.HsPatternLength, m_InstrumentParameter.HsPatternLength2 });

							if (BusLayout != null && BusLayout.Length > 1)
							{
								sequenceVector = new string[m_MipiBusLayout.ActiveBusses];
								sequenceVectorLp = new string[m_MipiBusLayout.ActiveBusses];

								for (int j = 0; j < m_MipiBusLayout.ActiveBusses; j++)
								{
									sequenceVector[j] = "Clock0";
									sequenceVectorLp[j] = "Clock_Loop";
								}

								sequenceSetting = new string[2][];
								sequenceSetting[0] = sequenceVector;
								sequenceSetting[1] = sequenceVectorLp;

								hsClockString = GenerateNoBurstSequence(false, sequenceSetting,
									new int[] { m_InstrumentParameter.HsPatternLength, m_InstrumentParameter.HsPatternLength2 });
							}
							else
							{
								sequenceSetting = new string[2][];
								sequenceSetting[0] = new[] { "Clock0" };
								sequenceSetting[1] = new[] { "Clock_Loop" };

								hsClockString = GenerateNoBurstSequence(false, sequenceSetting,
									new int[] { m_InstrumentParameter.HsPatternLength, m_InstrumentParameter.HsPatternLength2 });
							}
						}
					}
					else
					{
						// Without payload this mode pauses every HS data and clock column in a
						// single block, as BurstHS does.
						if(SingleHsSystem)
							sequenceVector = new string[m_Channels + 1];
						else
							sequenceVector = new string[m_Channels];

						for (int j = 0; j < sequenceVector.Length; j++)
						{
							sequenceVector[j] = "PAUSE0";
						}

						hsDataString = GenerateSequence(sequenceVector, m_InstrumentParameter.HsPatternLength);

						if (BusLayout != null && BusLayout.Length > 1)
						{
							sequenceVector = new string[m_MipiBusLayout.ActiveBusses];
							for (int j = 0; j < m_MipiBusLayout.ActiveBusses; j++)
							{
								sequenceVector[j] = "PAUSE0";
							}

							hsClockString = GenerateSequence(sequenceVector, m_InstrumentParameter.HsPatternLength);
						}
						else
						{
							hsClockString = GenerateSequence("PAUSE0", m_InstrumentParameter.HsPatternLength);
						}
					}

					break;

			}

			// Each subsystem is skipped when it is null. The clock sequence goes out only when
			// clock and data use separate systems, matching how it was built above.
			if (m_SendToInstrument)
			{
				if (m_LpDataSystem != null)
				{
					m_LpDataSystem.SetSequence(lpDataString);
				}
				if (m_HsDataSystem != null)
				{
					m_HsDataSystem.SetSequence(hsDataString);
				}
				if (m_ClockSystem != null && !SingleHsSystem)
				{
					m_ClockSystem.SetSequence(hsClockString);
				}
			}
			else
			{
				// File.CreateText replaces any existing Sequences.txt in m_OutputPath. The path is
				// joined with a backslash separator.
				StreamWriter Outfile = File.CreateText(m_OutputPath + @"\Sequences.txt");
				if (!SingleHsSystem)
				{
					Outfile.WriteLine("Clock Sequence: ");
					Outfile.WriteLine(hsClockString);
				}
				Outfile.WriteLine("LP Sequence: ");
				Outfile.WriteLine(lpDataString);
				Outfile.WriteLine("HS Sequence: ");
				Outfile.WriteLine(hsDataString);
				Outfile.Close();
			}
		}

		/// <summary>
		/// Rotates one builder in place by rotatedLength modulo its length. Example: "ABCDEF" with
		/// 8 gives rotate 2 and "EFABCD"; with -8, C# % keeps the sign, giving -2 and "CDEFAB". An
		/// empty builder makes % throw DivideByZeroException.
		/// </summary>
		private void RotateData(StringBuilder lpData, int rotatedLength)
		{
			int rotate = rotatedLength % lpData.Length;
			if (rotate > 0)
			{
				// The tail copy is inserted first, which lengthens the builder by rotate, so
				// Length - rotate now points at the original tail to remove.
				lpData.Insert(0, lpData.ToString(lpData.Length - rotate, rotate));
				lpData.Remove(lpData.Length - rotate, rotate);
			}
			else if (rotate < 0)
			{
				lpData.Append(lpData.ToString(0, -rotate));
				lpData.Remove(0, -rotate);
			}
		}

		/// <summary>
		/// Pairs LP and HS builders by index. LP is shifted 4 characters per bit and HS 2
		/// characters per bit, so lpBits 3 moves 12 characters. The loop follows hsDataList.Count,
		/// so lpDataList needs at least that many entries.
		/// </summary>
		private void RotateData(List<StringBuilder> lpDataList, List<StringBuilder> hsDataList, int lpBits, int hsBits)
		{
			for(int i = 0; i < hsDataList.Count; i++)
			{
				RotateData(lpDataList[i], lpBits * 4);
				RotateData(hsDataList[i], hsBits * 2);
			}
		}

		/// <summary>
		/// Treats the array as one ring of text and shifts characters between neighbours while each
		/// builder keeps its length. Example: ["AB","CD","EF"] with 1 becomes ["BC","DE","FA"], a
		/// left rotation of "ABCDEF"; with -1 it becomes ["FA","BC","DE"]. Every builder must hold
		/// at least the shift amount.
		/// </summary>
		private void RotateData(StringBuilder[] lpData, int shiftLength)
		{
			if (shiftLength > 0)
			{
				int i = 0;
				for (; i < lpData.Length - 1; i++)
				{
					lpData[i].Append(lpData[i + 1].ToString(0, shiftLength));
					// Remove returns the same builder, so the assignment keeps the array entry
					// pointing at the modified object.
					lpData[i + 1] = lpData[i + 1].Remove(0, shiftLength);
				}
				// Builder 0 has already lost nothing but gained nothing either at this point, so
				// its first characters are still the original prefix that wraps to the last
				// builder.
				lpData[i].Append(lpData[0].ToString(0, shiftLength));
				lpData[0] = lpData[0].Remove(0, shiftLength);
			}
			else if (shiftLength < 0)
			{
				for (int i = lpData.Length - 1; i > 0; i--)
				{
					// Working from the last builder backwards means each builder gives away its
					// tail before it receives the tail of the builder in front.
					lpData[i].Insert(0, lpData[i - 1].ToString(lpData[i - 1].Length + shiftLength, -shiftLength));
					lpData[i - 1] = lpData[i - 1].Remove(lpData[i - 1].Length + shiftLength, -shiftLength);
				}
				lpData[0].Insert(0, lpData[lpData.Length - 1].ToString(lpData[lpData.Length - 1].Length + shiftLength, -shiftLength));
				lpData[lpData.Length - 1] = lpData[lpData.Length - 1].Remove(lpData[lpData.Length - 1].Length + shiftLength, -shiftLength);
			}
		}

		/// <summary>
		/// Does nothing when no scope is attached. Otherwise it resets the scope, passes
		/// m_SamplingPoints with the fixed value 20000000000.0 to SetSampling, and triggers on the
		/// positive AUX edge. Channel 1 is hidden, channel 3 is shown, and channel 1 gets scale
		/// 0.15 and offset 0.22.
		/// </summary>
		protected void InitDso()
		{
			if (m_Dso == null)
				return;

			m_Dso.Reset();

			// Set attributes for the Dso.
			m_Dso.SetSampling(m_SamplingPoints, 20000000000.0);
			m_Dso.SetTriggerSweep(DsoTriggerSweepE.TRIG);
			VFTriggerEdgeSetup triggerType = new VFTriggerEdgeSetup(DsoTriggerSourceE.AUX, DsoTriggerSlopeE.POSitive);
			m_Dso.SetTriggerEdgeMode(triggerType);
			m_Dso.DisplaySource(ScopeSourceE.CHANnel1, false);
			m_Dso.DisplaySource(ScopeSourceE.CHANnel3, true);
			m_Dso.GetChannel(1).SetScale(0.15);
			m_Dso.GetChannel(1).SetOffset(0.22);
		}

		/// <summary>
		/// Reads a vertical histogram of channel 1 over the visible ten divisions (position ±5 ×
		/// scale), rescales the channel from it, and then reads the upper and lower halves
		/// separately. The midpoint of those two readings becomes the channel 1 trigger level and
		/// is returned.
		/// </summary>
		protected double CenterWaveForm()
		{
			double timeBasePosition = m_Dso.GetTimeBasePosition();
			double timeBaseScale = m_Dso.GetTimeBaseScale();
			double minH = timeBasePosition - 5.0 * timeBaseScale;
			double maxH = timeBasePosition + 5.0 * timeBaseScale;
			m_Dso.ClearDisplay();

			m_Dso.GetChannel(1).SetDisplay(true);
			m_Dso.GetChannel(2).SetDisplay(false);
			m_Dso.GetChannel(3).SetDisplay(false);
			m_Dso.GetChannel(4).SetDisplay(false);
			IVFAgDsoChannel channel = m_Dso.GetChannel(1);
			channel.SetDisplay(true);
			m_Dso.SetHistogramSource(HistogramSourceE.CHANnel, 1);
			m_Dso.SetHistogramAxis(HistogramAxisE.VERTical);
			m_Dso.SetHistogramVerticalLimits(1.5, -1.0);
			m_Dso.SetHistogramHorizontalLimits(minH, maxH);
			m_Dso.ClearDisplay();
			m_Dso.Run();
			m_Dso.SetHistogramDisplay(true);
			int ct = 0;
			double minV;
			double maxV;
			do
			{
				Thread.Sleep(3000);
				minV = m_Dso.GetHistogramMin();
				maxV = m_Dso.GetHistogramMax();
				// A reading counts only when both values are below 10.0. Invalid readings are
				// retried every 3 s, and the eleventh invalid one throws. Example: min 0.1 and max
				// 0.4 are accepted, giving scale 0.06 and offset 0.25.
				if (!(minV < 10.0 && maxV < 10.0))
				{
					if (ct >= 10)
					{
						throw new Exception("Could not measure amplitude of Data signal.");
					}
					ct++;
					continue;
				}
				break;
			}
			while (true);
			double hysteresis = ((maxV + minV) / 2.0);
			// The scale gives the measured swing five divisions, with a floor of 0.01. The display
			// is then cleared and the histogram read again at the new settings.
			channel.SetScale(System.Math.Max((maxV - minV) / 5.0, 0.01));
			channel.SetOffset(hysteresis);
			m_Dso.ClearDisplay();
			Thread.Sleep(3000);
			minV = m_Dso.GetHistogramMin();
			maxV = m_Dso.GetHistogramMax();
			hysteresis = ((maxV + minV) / 2.0);
			ct = 0;
			double maxTL;
			double minTL;
			while (true)
			{
				// The upper window runs from the midpoint to just above max, and its maximum is
				// read. The lower window runs from the midpoint to just below min, and its minimum
				// is read. Each window gets 1 s to fill and uses the same 11-attempt limit.
				m_Dso.SetHistogramVerticalLimits(maxV + 0.01, hysteresis);
				Thread.Sleep(1000);
				maxTL = m_Dso.GetHistogramMax();
				m_Dso.SetHistogramVerticalLimits(hysteresis, minV - 0.01);
				Thread.Sleep(1000);
				minTL = m_Dso.GetHistogramMin();
				if (!(maxTL < 10.0 && minTL < 10.0))
				{
					if (ct >= 10)
					{
						throw new Exception("Could not measure amplitude of Data signal.");
					}
					ct++;
					continue;
				}
				break;
			}
			double num = ((maxTL + minTL) / 2.0);
			m_Dso.SetHistogramDisplay(false);

			m_Dso.SetTriggerLevel(ScopeSourceE.CHANnel1, num);
			return num;
		}

		/// <summary>
		/// Shows only the requested channel and starts from initialAmplitude. Example: 0.4 gives
		/// scale 0.1, trigger 0.04 and histogram limits ±0.8. The channel number comes from the
		/// enum's integer value.
		/// </summary>
		protected void AutoScaleChannel(ScopeSourceE channel, double initialAmplitude, out double scale, out double offset, out double maxVoltage, out double minVoltage)
		{
			m_Dso.DisplaySource(ScopeSourceE.CHANnel1, false);
			m_Dso.DisplaySource(ScopeSourceE.CHANnel2, false);
			m_Dso.DisplaySource(ScopeSourceE.CHANnel3, false);
			m_Dso.DisplaySource(ScopeSourceE.CHANnel4, false);
			m_Dso.DisplaySource(ScopeSourceE.CHANnel1A, false);
			m_Dso.DisplaySource(ScopeSourceE.CHANnel2A, false);
			m_Dso.DisplaySource(ScopeSourceE.CHANnel3A, false);
			m_Dso.DisplaySource(ScopeSourceE.CHANnel4A, false);
			m_Dso.DisplaySource(channel, true);
			m_Dso.GetChannel((int)channel).SetScale(initialAmplitude / 4.0);
			m_Dso.SetTriggerLevel(channel, initialAmplitude / 10.0);
			m_Dso.SetTriggerSweep(DsoTriggerSweepE.TRIG);
			Thread.Sleep(2000);
			m_Dso.SetHistogramVerticalLimits(initialAmplitude * 2.0, (0.0 - initialAmplitude) * 2.0);
			m_Dso.SetHistogramHorizontalLimits(m_Dso.GetTimeBasePosition() - m_Dso.GetTimeBaseScale() * 5.0, m_Dso.GetTimeBasePosition() + m_Dso.GetTimeBaseScale() * 5.0);
			m_Dso.SetHistogramAxis(HistogramAxisE.VERTical);
			m_Dso.ClearDisplay();
			m_Dso.SetHistogramDisplay(true);
			int timeSlice = 0;
			double minV;
			double maxV;
			// The wait grows by 4 s each pass (4, 8, …, 32 s) until both readings fall at or below
			// 2e7 or timeSlice reaches 30000. That is at most 8 passes and 144 s. Unlike
			// CenterWaveForm it never throws and keeps the last reading.
			do
			{
				timeSlice += 4000;
				Thread.Sleep(timeSlice);
				minV = m_Dso.GetHistogramMin();
				maxV = m_Dso.GetHistogramMax();
			}
			while ((minV > 20000000.0 || maxV > 20000000.0) && timeSlice < 30000);
			// Six divisions per swing, with a floor of 0.01. Example: max 0.5 and min -0.1 give
			// scale 0.1 and offset 0.2. The returned max and min are re-read after this rescale.
			scale = System.Math.Max((maxV - minV) / 6.0, 0.01);
			offset = (maxV + minV) / 2.0;
			m_Dso.GetChannel((int)channel).SetScale(scale);
			m_Dso.GetChannel((int)channel).SetOffset(offset);
			Thread.Sleep(1000);
			minV = m_Dso.GetHistogramMin();
			maxV = m_Dso.GetHistogramMax();
			maxVoltage = maxV;
			minVoltage = minV;
			VFScopeMeasurementSetup measurementSetup = new VFScopeMeasurementSetup("Jitter Separation", new DsoMeasParTypeE[] { DsoMeasParTypeE.HYSTeresis });
			measurementSetup.ThresholdHysteresisLevel = offset;
			measurementSetup.Source = channel;
			// The hysteresis measurement is centred on the offset, with a range of 5% of the
			// re-read swing.
			measurementSetup.ThresholdHysteresisRange = (maxV - minV) * 0.05;
			m_Dso.SetMeasurementParameter(measurementSetup);
			m_Dso.SetHistogramDisplay(false);
		}

		/// <summary>
		/// Order matters: Stop and SetFrequency run first. Next come the HS clock and HS data
		/// frequencies, each set only when different, with the clock handled only for a separate
		/// clock system. Then comes the PLL lock check, and last the LP clock setup.
		/// </summary>
		public void SetParBertTiming()
		{
			Stop();
			SetFrequency();
			if (m_ClockSystem != null && !SingleHsSystem && m_ClockSystem.GetFrequency() != m_InstrumentParameter.HsFrequency)
			{
				m_ClockSystem.SetFrequency(m_InstrumentParameter.HsFrequency);
			}
			if (m_HsDataSystem != null)
			{
				if (m_HsDataSystem.GetFrequency() != m_InstrumentParameter.HsFrequency)
				{
					m_HsDataSystem.SetFrequency(m_InstrumentParameter.HsFrequency);
				}
				try
				{
					// The lock check runs only for an online HS data system that is not yet
					// locked. It waits 500 ms and calls MeasureExternalClock, then retries up to
					// 50 times at 1 s intervals, logging each retry.
					if (!m_HsDataSystem.Offline && !m_HsDataSystem.GetPllLocked())
					{
						Thread.Sleep(500);
						Math.Round(m_HsDataSystem.MeasureExternalClock() / 1000000.0, 0);
						if (!m_HsDataSystem.GetPllLocked())
						{
							int maximumRetries = 50;
							int i = 0;
							while (i < maximumRetries)
							{
								VFLog2.Instance.Log(VFLogSeverityTypeE.Internal, "Could not lock clock...retrying (" + i + ")");
								Math.Round(m_HsDataSystem.MeasureExternalClock() / 1000000.0);
								Thread.Sleep(1000);
								if (m_HsDataSystem.GetPllLocked())
								{
									break;
								}
								i++;
							}
							// i reaches maximumRetries only when the loop ends without seeing a
							// lock.
							if (i == maximumRetries)
							{
								throw new Exception("Can't lock Pll for HS Data Generator");
							}
						}
					}
				}
				catch (Exception e)
				{
					// Only the lock failure is rethrown, matched by its message text, so that
					// string must stay identical to the one thrown above. Every other exception
					// from the check is swallowed.
					if (e.Message.Equals("Can't lock Pll for HS Data Generator"))
					{
						throw e;
					}
				}
			}
			if (m_LpDataSystem != null)
			{
				m_LpDataSystem.SetSegmentResolutionMode(SegmentResolutionModeE.AUTomatic);
				// The LP clock is reprogrammed only when the GenerateLpClockString result differs
				// from the stored one. The stored value updates only after all three setters
				// succeed, so a failure makes the next call try again.
				if (m_LpFrequencyStored != GenerateLpClockString())
				{
					try
					{
						// Divider, multiplier and frequency are set inside a transaction. The
						// finally block ends the transaction on success or failure and then sets
						// LpFrequency once more outside it.
						m_LpDataSystem.BeginTransaction();
						m_LpDataSystem.SetExternalClockDivider(m_InstrumentParameter.LpDivider);
						m_LpDataSystem.SetExternalClockMultiplier(m_InstrumentParameter.LpMultiplier);
						m_LpDataSystem.SetFrequency(m_InstrumentParameter.LpFrequency);
						m_LpFrequencyStored = GenerateLpClockString();
					}
					catch (Exception ex)
					{
						throw ex;
					}
					finally
					{
						m_LpDataSystem.EndTransaction();
						m_LpDataSystem.SetFrequency(m_InstrumentParameter.LpFrequency);
					}
				}
			}
		}

		/// <summary>
		/// Only stops and applies the base frequency. No subsystem frequency, PLL or LP clock
		/// handling happens here.
		/// </summary>
		public void SetAwgTiming()
		{
			Stop();
			SetFrequency();
		}
	}
}
