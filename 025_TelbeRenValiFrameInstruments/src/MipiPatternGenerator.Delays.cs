/*
 * Adjusts timing on the generator's outputs. It covers per-channel delays, cable skews and an
 * automatic deskew that measures clock-to-data skew on an oscilloscope and feeds it back into the
 * pattern timing. The public SetDelay picks its target by channel name: either AWG channel
 * settings, or the clock, HS data and LP systems through two private overloads. Those overloads
 * stop high-speed systems around a write and restart them only if they were running. DeskewAWGs
 * runs a coarse and then a fine measurement loop, folding each measured skew into the timing
 * parameters, and checks the m_Abort flag that Abort raises. The cable-skew setters and
 * SetAllOutputsToLowLevel write port terminals, connector pins and sequences directly.
 */
using System;
using System.Windows.Forms;
using System.Globalization;
using System.Threading;

namespace TelbeRen.ValiFrame.Instruments
{
    public partial class MipiPatternGenerator
    {
        public bool ApplyDelays()
        {
            bool changeRequired = false;
            // Only the first AWG's type is checked. This recalculation runs before the comparison
            // loop, so the loop sees the settings as the recalculation leaves them.
            if (m_Awgs[0] is VFAgM8195A || m_Awgs[0] is VFAgM8197A)
            {
                RecalculatAndSetM8195ADelays();
            }

            for (int i = 0; i < m_AwgChannelSettings.Count; i++)
            {
                // Example: Delay 100e-12 and Skew 20e-12 give a target of 80e-12. A HwSkew of
                // 80.5e-12 is within the 1e-12 tolerance; 81.5e-12 is not and sets the flag. The
                // loop stops at the first mismatch, since one is enough to require a full store.
                // An empty settings list leaves the flag false.
                double targetHwSkew = m_AwgChannelSettings[i].Delay - m_AwgChannelSettings[i].Skew;
                if (Math.Abs(targetHwSkew - m_AwgChannelSettings[i].HwSkew) > 1e-12)
                {
                    changeRequired = true;
                    break;
                }
            }

            if (changeRequired)
            {
                // Here the new timing reaches the hardware only through this store, which runs
                // while the generator is stopped; Start follows once it returns.
                Stop();
                StoreSequence("@Instrument");
                Start();
            }

            return changeRequired;
        }

        /// <summary>
        /// In AWG mode the channel name is resolved to AWG generator indices. Otherwise the name
        /// picks a system and port: "Clock" means all clock ports, "ClockN" one clock port, "Data"
        /// all HS data ports, "DataN" one lane through the bus layout, and "LP" all LP ports. Any
        /// other name throws.
        /// </summary>
        public void SetDelay(string channel, double delay)
        {
            if (m_AwgMode == true)
            {
                // Every selected setting gets the new delay in the first loop, before the first
                // CheckAndSetAwgSkewDelay call. So each check runs with all generators of this
                // channel already updated.
                int[] awgs = GetAwgGenerators(channel);
                for (int awg = 0; awg < awgs.Length; awg++)
                {
                    m_AwgChannelSettings[awgs[awg]].SetDelay(delay);
                }

                for (int awg = 0; awg < awgs.Length; awg++)
                {
                    CheckAndSetAwgSkewDelay(awgs[awg], delay, m_AwgChannelSettings[awgs[awg]].Skew);
                }
            }
            else
            {
                // The "Clock" prefix is tested first, so any name starting with Clock ends in this
                // branch. The exact "Data" test below must come before the "Data" prefix test;
                // otherwise "Data" would go to the single-lane branch.
                if (channel.StartsWith("Clock"))
                {
                    if (channel == "Clock")
                    {
                        // Clock ports are 1-based here. With three ports, ports 1, 2 and 3 each
                        // get 0 cycles and the delay as offset.
                        int ports = m_ClockSystem.GetNumberOfDataPorts();
                        for (int port = 1; port <= ports; port++)
                        {
                            SetDelay(m_ClockSystem, port, 0, delay);
                        }
                    }
                    else
                    {
                        int ports = m_ClockSystem.GetNumberOfDataPorts();
                        // The digits after "Clock" are parsed, so "Clock0" addresses port 1 and
                        // "Clock2" port 3. A non-numeric suffix makes int.Parse throw a
                        // FormatException. A number below zero or above the port count throws the
                        // Exception below.
                        int channelNo = int.Parse(channel.Substring(5));
                        if (channelNo < 0 || channelNo > ports)
                        {
                            throw new Exception("Clock Port " + channelNo + " not available.");
                        }
                        SetDelay(m_ClockSystem, channelNo + 1, 0, delay);
                    }
                }

                else if (channel == "Data")
                {
                    int ports = m_HsDataSystem.GetNumberOfDataPorts();
                    int startChannel = 0;
                    // With SingleHsSystem the first ActiveBusses ports are skipped. For six ports
                    // and two active busses the loop runs port 2 to 5 and writes ports 3 to 6.
                    // Otherwise every HS data port from 1 to the port count is written.
                    if (SingleHsSystem)
                    {
                        startChannel = m_MipiBusLayout.ActiveBusses;
                    }

                    for (int port = startChannel; port < ports; port++)
                    {
                        if (Configuration == MipiParBERTConfigE.MipiTx)
                        {
                            SetDelay(m_HsDataSystem, 1 + port, 0, delay);
                        }
                        else
                        {
                            SetDelay(m_HsDataSystem, 1 + port, 0, delay);
                        }
                    }
                }

                else if (channel.StartsWith("Data"))
                {
                    int bus, index;
                    // Only the lane index from the bus layout is used. The bus number is
                    // discarded, and the lane maps to HS data port index + 1.
                    m_MipiBusLayout.GetBusChannelIndex(channel, out bus, out index);
                    SetDelay(m_HsDataSystem, 1 + index, 0, delay);
                }

                else if (channel == "LP")
                {
                    // The LP branch writes 0 cycles and offset 0 to every LP port; the delay
                    // argument plays no part here.
                    int ports = m_LpDataSystem.GetNumberOfDataPorts();
                    for (int port = 0; port < ports; port++)
                    {
                        SetDelay(m_LpDataSystem, 1 + port, 0, 0);
                    }
                }

                else
                {
                    throw new Exception("Set Delay for " + channel + " not implemented.");
                }
            }
        }

        /// <summary>
        /// For a high-speed system the whole generator is stopped around the write. The system
        /// state is read before stopping, so Start runs only if the state was RUNNing. For any
        /// other speed class the write goes straight through with no Stop or Start, and the initial
        /// RUNNing value is never consulted.
        /// </summary>
        private void SetDelay(VFAg81200 system, int port, double cycles, double offset)
        {
            BertSystemStateE state = BertSystemStateE.RUNNing;
            if (system.SpeedClass == BertSpeedClassE.HighSpeed)
            {
                state = system.GetState();
                Stop();
            }

            system.SetDelay(port, cycles, offset);

            if (system.SpeedClass == BertSpeedClassE.HighSpeed && state == BertSystemStateE.RUNNing)
            {
                Start();
            }
        }

        /// <summary>
        /// Follows the same stop, write and conditional restart rule as the overload above, and
        /// also passes a terminal number through to the system.
        /// </summary>
        private void SetDelay(VFAg81200 system, int port, int terminal, double cycles, double offset)
        {
            BertSystemStateE state = BertSystemStateE.RUNNing;
            if (system.SpeedClass == BertSpeedClassE.HighSpeed)
            {
                state = system.GetState();
                Stop();
            }

            system.SetDelay(port, terminal, cycles, offset);

            if (system.SpeedClass == BertSpeedClassE.HighSpeed && state == BertSystemStateE.RUNNing)
            {
                Start();
            }
        }

        /// <summary>
        /// In the EyeMask configuration this measures the skew between scope sources DPORt3 and
        /// DPORt4 and corrects it until it is within tolerance; with a 90k scope it then sets up a
        /// trigger view. In every configuration, unless aborted, it ends by delaying the clock by
        /// half an HS period. m_MaxProgress stays at 0.1 during the run and the finally sets it
        /// back to 1, also on early return or exception.
        /// </summary>
        public void DeskewAWGs()
        {
            // The current thread's culture is set to invariant and is not restored afterwards.
            // Numbers formatted later on this thread therefore use the invariant culture too.
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;

            try
            {
                m_MaxProgress = 0.1;
                if (Configuration == MipiParBERTConfigE.EyeMask)
                {
                    // Without a connected DSO the method returns here. The finally still runs, but
                    // the closing clock delay and the "System is deskewed." report are skipped.
                    if (m_Dso == null || m_Dso.Connected == false)
                    {
                        return;
                    }

                    // The flag is cleared only on this path. Abort can raise it during the run; it
                    // is checked after each autoscale and at the end of each loop pass.
                    m_Abort = false;
                    ScopeSourceE sourceData = ScopeSourceE.DPORt3;
                    ScopeSourceE sourcePg = ScopeSourceE.DPORt4;
                    // The coarse loop's tolerance is 5 % of one HS period. At HsFrequency 2.5e9
                    // the period is 400 ps, so skews up to 20 ps pass.
                    double targetTimingUncertainty = 0.05 / MipiTiming.HsFrequency;

                    m_Progress = 0;
                    if (Progress != null)
                    {
                        Progress(this, new ProgressStatusArg("Init DSO", m_Progress));
                    }
                    InitDso();

                    // Autoscaling and the first skew measurement run at 1 µs/div; the measurement
                    // loops later switch to 2.5 ns/div.
                    m_Dso.SetTimeBaseScale(1e-6);

                    if (Progress != null)
                    {
                        Progress(this, new ProgressStatusArg("Autoscale Channels", 0.05));
                    }

                    double min;
                    double max;
                    double cycles;
                    double offset;
                    AutoScaleChannel(sourceData, 0.5, out min, out max, out cycles, out offset);
                    if (m_Abort == true)
                    {
                        return;
                    }

                    AutoScaleChannel(sourcePg, 0.5, out min, out max, out cycles, out offset);
                    if (m_Abort == true)
                    {
                        return;
                    }

                    m_Dso.DisplaySource(sourceData, true);

                    VFScopeMeasurementSetup measurementSetup = new VFScopeMeasurementSetup("default", new DsoMeasParTypeE[] { });
                    measurementSetup.SetTransitions(TransitionType.Rising, TransitionType.Rising, 1, 1);

                    // Clock and every data lane are set to zero delay, so the first measurement is
                    // taken with no programmed channel delay from earlier calls.
                    SetDelay("Clock", 0);
                    for (int channel = 0; channel < m_Channels; channel++)
                    {
                        SetDelay("Data" + channel, 0);
                    }

                    if (Progress != null)
                    {
                        Progress(this, new ProgressStatusArg("Measure Skew", 0.2));
                    }
                    // The first skew is measured with a rising-to-rising setup on the first edges.
                    // It is added straight to DefaultLpHsTimingAdjustment; then the pattern
                    // parameters are recomputed, the AWG timing reapplied and the sequence stored
                    // with the generator stopped.
                    double skew = m_Dso.MeasureSkew(sourceData, sourcePg, measurementSetup, 2);

                    // adjust delay

                    Stop();
                    m_InstrumentParameter.DefaultLpHsTimingAdjustment += skew;
                    CalculatePatternParameter(m_MipiTimings, false);
                    SetAwgTiming();

                    if (Progress != null)
                    {
                        Progress(this, new ProgressStatusArg("Adjust Skew", 0.3));
                    }
                    StoreSequence("@Instrument");

                    // Progress resumes at 0.3 and climbs 0.1 per pass, capped at 0.95 so that 1 is
                    // reported only at the end. The seventh pass would reach 1.0 and is clipped.
                    m_Progress = 0.3;
                    m_Dso.SetTimeBaseScale(2.5E-9);
                    double actSkew = 0;
                    // nos counts measurements across both loops below, so together they take at
                    // most 20. If the first loop uses all 20, the second do-while still runs its
                    // body once before its condition is tested.
                    double nos = 0;
                    do
                    {
                        m_Progress += 0.1;
                        if (m_Progress > 0.95)
                        {
                            m_Progress = 0.95;
                        }
                        m_Dso.ClearDisplay();
                        // Each pass clears the display and waits one second before measuring, so
                        // the reading follows the previous adjustment.
                        System.Threading.Thread.Sleep(1000);
                        try
                        {
                            actSkew = m_Dso.MeasureSkewRepeated(sourceData, sourcePg, 2);
                            nos++;
                        }
                        catch (Exception)
                        {
                            // On a failed measurement the time base is doubled for one retry after
                            // a two-second wait, then halved back. If the retry throws as well,
                            // the exception leaves the method.
                            m_Dso.SetTimeBaseScale(m_Dso.GetTimeBaseScale() * 2);
                            m_Dso.ClearDisplay();
                            System.Threading.Thread.Sleep(2000);
                            actSkew = m_Dso.MeasureSkewRepeated(sourceData, sourcePg, 2);
                            m_Dso.SetTimeBaseScale(m_Dso.GetTimeBaseScale() / 2);
                            nos++;
                        }

                        // A skew still outside tolerance is added to DefaultLpHsTimingAdjustment
                        // again and the sequence is rebuilt and stored, the same feedback as the
                        // first correction. A skew inside tolerance ends the loop with no change.
                        if (Math.Abs(actSkew) > targetTimingUncertainty)
                        {
                            Stop();
                            if (Progress != null)
                            {
                                Progress(this, new ProgressStatusArg("Adjust Skew", m_Progress));
                            }
                            m_InstrumentParameter.DefaultLpHsTimingAdjustment += actSkew;
                            CalculatePatternParameter(m_MipiTimings, false);
                            SetAwgTiming();
                            StoreSequence("@Instrument");
                            System.Threading.Thread.Sleep(1000);
                        }
                    } while (Math.Abs(actSkew) > targetTimingUncertainty && nos < 20 && m_Abort == false);

                    // The second loop uses a looser tolerance of 10 % of a period, 40 ps at 2.5e9,
                    // and reads HsFrequency from m_MipiTimings.
                    targetTimingUncertainty = 0.1 / m_MipiTimings.HsFrequency;
                    do
                    {
                        m_Progress += 0.1;
                        if (m_Progress > 0.95)
                        {
                            m_Progress = 0.95;
                        }
                        m_Dso.ClearDisplay();
                        System.Threading.Thread.Sleep(1000);
                        try
                        {
                            if (Progress != null)
                            {
                                Progress(this, new ProgressStatusArg("Measure Skew", m_Progress));
                            }
                            actSkew = m_Dso.MeasureSkewRepeated(sourceData, sourcePg, 2);
                            nos++;
                        }
                        catch (Exception)
                        {
                            m_Dso.SetTimeBaseScale(m_Dso.GetTimeBaseScale() * 2);
                            m_Dso.ClearDisplay();
                            System.Threading.Thread.Sleep(2000);
                            actSkew = m_Dso.MeasureSkewRepeated(sourceData, sourcePg, 2);
                            m_Dso.SetTimeBaseScale(m_Dso.GetTimeBaseScale() / 2);
                            nos++;
                        }

                        if (Math.Abs(actSkew) > targetTimingUncertainty)
                        {
                            // This loop corrects through AdjustAlignment instead:
                            // LpHsTimingAdjustment is passed unchanged and the measured skew is
                            // added to ClockDataSkew.
                            AdjustAlignment(m_InstrumentParameter.LpHsTimingAdjustment, m_InstrumentParameter.ClockDataSkew + actSkew);
                            System.Threading.Thread.Sleep(1000);
                        }
                    } while (Math.Abs(actSkew) > targetTimingUncertainty && nos < 20 && m_Abort == false);

                    // This branch only configures the scope's acquisition, trigger and display; it
                    // changes no generator timing.
                    if (m_Dso.Is90kScope)
                    {
                        m_Dso.Reset();
                        System.Threading.Thread.Sleep(500);
                        m_Dso.StartAcquiring();
                        m_Dso.SetSampling(8e6, 4e10);
                        m_Dso.SetTimeBaseScale(500e-9);
                        m_Dso.SetTimeBasePosition(19248 / (MipiTiming.HsFrequency * 2));
                        m_Dso.SetTriggerSweep(DsoTriggerSweepE.TRIG);
                        VFTriggerEdgeSetup trigger = new VFTriggerEdgeSetup(DsoTriggerSourceE.CHANnel3, DsoTriggerSlopeE.POSitive);
                        m_Dso.SetTriggerEdgeMode(trigger);
                        AutoScaleChannel(ScopeSourceE.CHANnel1, 2, out min, out max, out cycles, out offset);

                        // Each A/B trigger level is 80 % of the maximum returned by autoscaling
                        // its own channel, on a falling edge: channel 1 for trigger A, channel 2
                        // for trigger B.
                        VFTriggerEdgeSetupClass triggerA = new VFTriggerEdgeSetupClass(1, max * 0.8, DsoTriggerSlopeE.NEGative);

                        AutoScaleChannel(ScopeSourceE.CHANnel2, 2, out min, out max, out cycles, out offset);

                        VFTriggerEdgeSetupClass triggerB = new VFTriggerEdgeSetupClass(2, max * 0.8, DsoTriggerSlopeE.NEGative);
                        System.Threading.Thread.Sleep(500);
                        try
                        {
                            // An exception from the A/B sequence trigger setup is ignored, so the
                            // display settings below are still applied.
                            m_Dso.SetTriggerSequenceABMode(triggerA, triggerB);
                        }
                        catch (Exception)
                        {
                        }
                        m_Dso.DisplaySource(ScopeSourceE.CHANnel1, true);
                        m_Dso.SetTimeBaseScale(5e-9);
                        // The view is placed at T_HsPrepare plus T_HsZero, at 5 ns/div.
                        m_Dso.SetTimeBasePosition(MipiTiming.T_HsPrepare + MipiTiming.T_HsZero);
                    }
                }

                // This step is also reached outside EyeMask, where m_Abort keeps whatever value it
                // had before. The clock delay is half an HS period, 200 ps at 2.5e9, applied
                // through the public SetDelay to every clock port or to the clock's AWG
                // generators.
                if (m_Abort == false)
                {
                    SetDelay("Clock", 0.5 / m_MipiTimings.HsFrequency);
                }

                m_Progress = 1;
                if (Progress != null)
                {
                    Progress(this, new ProgressStatusArg("System is deskewed.", m_Progress));
                }
            }
            catch (Exception ex)
            {
                // The exception is rethrown to the caller; the finally below runs either way.
                throw ex;
            }
            finally
            {
                m_MaxProgress = 1;
            }
        }

        /// <summary>
        /// Sets a skew inside one differential pair. On HS ports, terminal 1 of the selected port
        /// gets m_DefaultCableSkew and terminal 2 gets m_DefaultCableSkew plus skew, so the two
        /// differ by skew; with a switch fitted, only terminal 1 is written. The generator is
        /// stopped before and started after. A channel with no branch below changes nothing but
        /// still goes through Stop and Start.
        /// </summary>
        public void SetCableIntraPairSkew(MipiChannelE testChannel, bool hsSystem, double skew)
        {
            Stop();

            if (hsSystem)
            {
                // HS data ports start at 1 for Data0 and shift by one when BiDirectional. Data3
                // maps to port 4, or to port 5 when BiDirectional. Clock ports are not shifted.
                int busOffset = 0;
                if (Configuration == MipiParBERTConfigE.BiDirectional)
                {
                    busOffset++;
                }

                // Clock and Clock0 both address clock port 1; Clock1 uses port 2 and Clock2 port
                // 3.
                if (testChannel == MipiChannelE.Clock || testChannel == MipiChannelE.Clock0)
                {
                    m_ClockSystem.SetCableDelay(1, 1, m_DefaultCableSkew);
                    if (m_SwitchAvailable == false)
                    {
                        m_ClockSystem.SetCableDelay(1, 2, m_DefaultCableSkew + skew);
                    }
                }
                else if (testChannel == MipiChannelE.Clock1)
                {
                    m_ClockSystem.SetCableDelay(2, 1, m_DefaultCableSkew);
                    if (m_SwitchAvailable == false)
                    {
                        m_ClockSystem.SetCableDelay(2, 2, m_DefaultCableSkew + skew);
                    }
                }
                else if (testChannel == MipiChannelE.Clock2)
                {
                    m_ClockSystem.SetCableDelay(3, 1, m_DefaultCableSkew);
                    if (m_SwitchAvailable == false)
                    {
                        m_ClockSystem.SetCableDelay(3, 2, m_DefaultCableSkew + skew);
                    }
                }
                else if (testChannel == MipiChannelE.Data0)
                {
                    m_HsDataSystem.SetCableDelay(1 + busOffset, 1, m_DefaultCableSkew);
                    if (m_SwitchAvailable == false)
                    {
                        m_HsDataSystem.SetCableDelay(1 + busOffset, 2, m_DefaultCableSkew + skew);
                    }
                }
                else if (testChannel == MipiChannelE.Data1)
                {
                    m_HsDataSystem.SetCableDelay(2 + busOffset, 1, m_DefaultCableSkew);
                    if (m_SwitchAvailable == false)
                    {
                        m_HsDataSystem.SetCableDelay(2 + busOffset, 2, m_DefaultCableSkew + skew);
                    }
                }
                else if (testChannel == MipiChannelE.Data2)
                {
                    m_HsDataSystem.SetCableDelay(3 + busOffset, 1, m_DefaultCableSkew);
                    if (m_SwitchAvailable == false)
                    {
                        m_HsDataSystem.SetCableDelay(3 + busOffset, 2, m_DefaultCableSkew + skew);
                    }
                }
                else if (testChannel == MipiChannelE.Data3)
                {
                    m_HsDataSystem.SetCableDelay(4 + busOffset, 1, m_DefaultCableSkew);
                    if (m_SwitchAvailable == false)
                    {
                        m_HsDataSystem.SetCableDelay(4 + busOffset, 2, m_DefaultCableSkew + skew);
                    }
                }
                else if (testChannel == MipiChannelE.Data4)
                {
                    m_HsDataSystem.SetCableDelay(5 + busOffset, 1, m_DefaultCableSkew);
                    if (m_SwitchAvailable == false)
                    {
                        m_HsDataSystem.SetCableDelay(5 + busOffset, 2, m_DefaultCableSkew + skew);
                    }
                }
                else if (testChannel == MipiChannelE.Data5)
                {
                    m_HsDataSystem.SetCableDelay(6 + busOffset, 1, m_DefaultCableSkew);
                    if (m_SwitchAvailable == false)
                    {
                        m_HsDataSystem.SetCableDelay(6 + busOffset, 2, m_DefaultCableSkew + skew);
                    }
                }
                else if (testChannel == MipiChannelE.Data6)
                {
                    m_HsDataSystem.SetCableDelay(7 + busOffset, 1, m_DefaultCableSkew);
                    if (m_SwitchAvailable == false)
                    {
                        m_HsDataSystem.SetCableDelay(7 + busOffset, 2, m_DefaultCableSkew + skew);
                    }
                }
                else if (testChannel == MipiChannelE.Data7)
                {
                    m_HsDataSystem.SetCableDelay(8 + busOffset, 1, m_DefaultCableSkew);
                    if (m_SwitchAvailable == false)
                    {
                        m_HsDataSystem.SetCableDelay(8 + busOffset, 2, m_DefaultCableSkew + skew);
                    }
                }
                else if (testChannel == MipiChannelE.Data8)
                {
                    m_HsDataSystem.SetCableDelay(9 + busOffset, 1, m_DefaultCableSkew);
                    if (m_SwitchAvailable == false)
                    {
                        m_HsDataSystem.SetCableDelay(9 + busOffset, 2, m_DefaultCableSkew + skew);
                    }
                }
                else if (testChannel == MipiChannelE.Data9)
                {
                    m_HsDataSystem.SetCableDelay(10 + busOffset, 1, m_DefaultCableSkew);
                    if (m_SwitchAvailable == false)
                    {
                        m_HsDataSystem.SetCableDelay(10 + busOffset, 2, m_DefaultCableSkew + skew);
                    }
                }
            }
            else
            {
                if (m_SwitchAvailable == true)
                {
                    // With a switch, GetConnector gives the channel's connector and first pin.
                    // That pin gets the default delay and the next pin the default plus skew. For
                    // Clock and Data0, connector 2 pin 1 or pin 2 is first reset to the default.
                    int connector, pin;
                    GetConnector(testChannel.ToString(), out connector, out pin);
                    if (testChannel == MipiChannelE.Clock)
                    {
                        m_LpDataSystem.SetCableDelayConnector(1, 2, 1, m_DefaultCableSkew);
                    }
                    else if (testChannel == MipiChannelE.Data0)
                    {
                        m_LpDataSystem.SetCableDelayConnector(1, 2, 2, m_DefaultCableSkew);
                    }
                    m_LpDataSystem.SetCableDelayConnector(1, connector, pin, m_DefaultCableSkew);
                    m_LpDataSystem.SetCableDelayConnector(1, connector, pin + 1, m_DefaultCableSkew + skew);
                }
                else
                {
                    // Without a switch, Clock uses connector 2 and DataN uses connector N + 3;
                    // Data4, for example, uses connector 7. Pins 1 and 2 keep the default, and
                    // pins 3 and 4 get the default plus skew.
                    if (testChannel == MipiChannelE.Clock)
                    {
                        m_LpDataSystem.SetCableDelayConnector(1, 2, 1, m_DefaultCableSkew);
                        m_LpDataSystem.SetCableDelayConnector(1, 2, 2, m_DefaultCableSkew);
                        m_LpDataSystem.SetCableDelayConnector(1, 2, 3, m_DefaultCableSkew + skew);
                        m_LpDataSystem.SetCableDelayConnector(1, 2, 4, m_DefaultCableSkew + skew);
                    }
                    else if (testChannel == MipiChannelE.Data0)
                    {
                        m_LpDataSystem.SetCableDelayConnector(1, 3, 1, m_DefaultCableSkew);
                        m_LpDataSystem.SetCableDelayConnector(1, 3, 2, m_DefaultCableSkew);
                        m_LpDataSystem.SetCableDelayConnector(1, 3, 3, m_DefaultCableSkew + skew);
                        m_LpDataSystem.SetCableDelayConnector(1, 3, 4, m_DefaultCableSkew + skew);
                    }
                    else if (testChannel == MipiChannelE.Data1)
                    {
                        m_LpDataSystem.SetCableDelayConnector(1, 4, 1, m_DefaultCableSkew);
                        m_LpDataSystem.SetCableDelayConnector(1, 4, 2, m_DefaultCableSkew);
                        m_LpDataSystem.SetCableDelayConnector(1, 4, 3, m_DefaultCableSkew + skew);
                        m_LpDataSystem.SetCableDelayConnector(1, 4, 4, m_DefaultCableSkew + skew);
                    }
                    else if (testChannel == MipiChannelE.Data2)
                    {
                        m_LpDataSystem.SetCableDelayConnector(1, 5, 1, m_DefaultCableSkew);
                        m_LpDataSystem.SetCableDelayConnector(1, 5, 2, m_DefaultCableSkew);
                        m_LpDataSystem.SetCableDelayConnector(1, 5, 3, m_DefaultCableSkew + skew);
                        m_LpDataSystem.SetCableDelayConnector(1, 5, 4, m_DefaultCableSkew + skew);
                    }
                    else if (testChannel == MipiChannelE.Data3)
                    {
                        m_LpDataSystem.SetCableDelayConnector(1, 6, 1, m_DefaultCableSkew);
                        m_LpDataSystem.SetCableDelayConnector(1, 6, 2, m_DefaultCableSkew);
                        m_LpDataSystem.SetCableDelayConnector(1, 6, 3, m_DefaultCableSkew + skew);
                        m_LpDataSystem.SetCableDelayConnector(1, 6, 4, m_DefaultCableSkew + skew);
                    }
                    else if (testChannel == MipiChannelE.Data4)
                    {
                        m_LpDataSystem.SetCableDelayConnector(1, 7, 1, m_DefaultCableSkew);
                        m_LpDataSystem.SetCableDelayConnector(1, 7, 2, m_DefaultCableSkew);
                        m_LpDataSystem.SetCableDelayConnector(1, 7, 3, m_DefaultCableSkew + skew);
                        m_LpDataSystem.SetCableDelayConnector(1, 7, 4, m_DefaultCableSkew + skew);
                    }
                    else if (testChannel == MipiChannelE.Data5)
                    {
                        m_LpDataSystem.SetCableDelayConnector(1, 8, 1, m_DefaultCableSkew);
                        m_LpDataSystem.SetCableDelayConnector(1, 8, 2, m_DefaultCableSkew);
                        m_LpDataSystem.SetCableDelayConnector(1, 8, 3, m_DefaultCableSkew + skew);
                        m_LpDataSystem.SetCableDelayConnector(1, 8, 4, m_DefaultCableSkew + skew);
                    }
                    else if (testChannel == MipiChannelE.Data6)
                    {
                        m_LpDataSystem.SetCableDelayConnector(1, 9, 1, m_DefaultCableSkew);
                        m_LpDataSystem.SetCableDelayConnector(1, 9, 2, m_DefaultCableSkew);
                        m_LpDataSystem.SetCableDelayConnector(1, 9, 3, m_DefaultCableSkew + skew);
                        m_LpDataSystem.SetCableDelayConnector(1, 9, 4, m_DefaultCableSkew + skew);
                    }
                    else if (testChannel == MipiChannelE.Data7)
                    {
                        m_LpDataSystem.SetCableDelayConnector(1, 10, 1, m_DefaultCableSkew);
                        m_LpDataSystem.SetCableDelayConnector(1, 10, 2, m_DefaultCableSkew);
                        m_LpDataSystem.SetCableDelayConnector(1, 10, 3, m_DefaultCableSkew + skew);
                        m_LpDataSystem.SetCableDelayConnector(1, 10, 4, m_DefaultCableSkew + skew);
                    }
                    else if (testChannel == MipiChannelE.Data8)
                    {
                        m_LpDataSystem.SetCableDelayConnector(1, 11, 1, m_DefaultCableSkew);
                        m_LpDataSystem.SetCableDelayConnector(1, 11, 2, m_DefaultCableSkew);
                        m_LpDataSystem.SetCableDelayConnector(1, 11, 3, m_DefaultCableSkew + skew);
                        m_LpDataSystem.SetCableDelayConnector(1, 11, 4, m_DefaultCableSkew + skew);
                    }
                    else if (testChannel == MipiChannelE.Data9)
                    {
                        m_LpDataSystem.SetCableDelayConnector(1, 12, 1, m_DefaultCableSkew);
                        m_LpDataSystem.SetCableDelayConnector(1, 12, 2, m_DefaultCableSkew);
                        m_LpDataSystem.SetCableDelayConnector(1, 12, 3, m_DefaultCableSkew + skew);
                        m_LpDataSystem.SetCableDelayConnector(1, 12, 4, m_DefaultCableSkew + skew);
                    }
                }
            }
            // Start runs after every branch, including channels that matched none.
            Start();
        }

        /// <summary>
        /// Shifts a whole channel. Every terminal or pin written receives m_DefaultCableSkew plus
        /// skew, so the pair moves together relative to other channels; SetCableIntraPairSkew
        /// instead offsets only one side. The generator is stopped before and started after.
        /// </summary>
        public void SetCableSkew(MipiChannelE testChannel, bool hsSystem, double skew)
        {
            Stop();

            if (hsSystem)
            {
                // The offset starts at 1 because the lane number parsed from the name is 0-based.
                // Outside BiDirectional, Data3 maps to HS port 4; in BiDirectional, to port 5.
                // Numbered clocks get the same offset, so Clock1 maps to clock port 2, or 3 in
                // BiDirectional.
                int busOffset = 1;
                if (Configuration == MipiParBERTConfigE.BiDirectional)
                {
                    busOffset++;
                }

                // Plain Clock is matched first and always uses clock port 1. Numbered clocks parse
                // the digits after "Clock", and numbered lanes the digits after "Data".
                if (testChannel == MipiChannelE.Clock)
                {
                    m_ClockSystem.SetCableDelay(1, 1, m_DefaultCableSkew + skew);
                    if (m_SwitchAvailable == false)
                    {
                        m_ClockSystem.SetCableDelay(1, 2, m_DefaultCableSkew + skew);
                    }
                }
                else if (testChannel.ToString().StartsWith("Clock"))
                {
                    int dataLine = int.Parse(testChannel.ToString().Substring(5));

                    m_ClockSystem.SetCableDelay(dataLine + busOffset, 1, m_DefaultCableSkew + skew);
                    if (m_SwitchAvailable == false)
                    {
                        m_ClockSystem.SetCableDelay(dataLine + busOffset, 2, m_DefaultCableSkew + skew);
                    }
                }
                else if (testChannel.ToString().StartsWith("Data"))
                {
                    int dataLine = int.Parse(testChannel.ToString().Substring(4));
                    m_HsDataSystem.SetCableDelay(dataLine + busOffset, 1, m_DefaultCableSkew + skew);
                    if (m_SwitchAvailable == false)
                    {
                        m_HsDataSystem.SetCableDelay(dataLine + busOffset, 2, m_DefaultCableSkew + skew);
                    }
                }
            }
            else
            {
                // With a switch, only the pin GetConnector returns and pin + 1 are written.
                // Without one, the connector layout from SetCableIntraPairSkew is used, with all
                // four pins set to the same value. Channels without a branch below leave the LP
                // delays unchanged.
                if (m_SwitchAvailable == true)
                {
                    int connector = 0;
                    int pin = 0;
                    GetConnector(testChannel.ToString(), out connector, out pin);
                    m_LpDataSystem.SetCableDelayConnector(1, connector, pin, m_DefaultCableSkew + skew);
                    m_LpDataSystem.SetCableDelayConnector(1, connector, pin + 1, m_DefaultCableSkew + skew);
                }
                else
                {
                    if (testChannel == MipiChannelE.Clock)
                    {
                        m_LpDataSystem.SetCableDelayConnector(1, 2, 1, m_DefaultCableSkew + skew);
                        m_LpDataSystem.SetCableDelayConnector(1, 2, 2, m_DefaultCableSkew + skew);
                        m_LpDataSystem.SetCableDelayConnector(1, 2, 3, m_DefaultCableSkew + skew);
                        m_LpDataSystem.SetCableDelayConnector(1, 2, 4, m_DefaultCableSkew + skew);
                    }
                    else if (testChannel == MipiChannelE.Data0)
                    {
                        m_LpDataSystem.SetCableDelayConnector(1, 3, 1, m_DefaultCableSkew + skew);
                        m_LpDataSystem.SetCableDelayConnector(1, 3, 2, m_DefaultCableSkew + skew);
                        m_LpDataSystem.SetCableDelayConnector(1, 3, 3, m_DefaultCableSkew + skew);
                        m_LpDataSystem.SetCableDelayConnector(1, 3, 4, m_DefaultCableSkew + skew);
                    }
                    else if (testChannel == MipiChannelE.Data1)
                    {
                        m_LpDataSystem.SetCableDelayConnector(1, 4, 1, m_DefaultCableSkew + skew);
                        m_LpDataSystem.SetCableDelayConnector(1, 4, 2, m_DefaultCableSkew + skew);
                        m_LpDataSystem.SetCableDelayConnector(1, 4, 3, m_DefaultCableSkew + skew);
                        m_LpDataSystem.SetCableDelayConnector(1, 4, 4, m_DefaultCableSkew + skew);
                    }
                    else if (testChannel == MipiChannelE.Data2)
                    {
                        m_LpDataSystem.SetCableDelayConnector(1, 5, 1, m_DefaultCableSkew + skew);
                        m_LpDataSystem.SetCableDelayConnector(1, 5, 2, m_DefaultCableSkew + skew);
                        m_LpDataSystem.SetCableDelayConnector(1, 5, 3, m_DefaultCableSkew + skew);
                        m_LpDataSystem.SetCableDelayConnector(1, 5, 4, m_DefaultCableSkew + skew);
                    }
                    else if (testChannel == MipiChannelE.Data3)
                    {
                        m_LpDataSystem.SetCableDelayConnector(1, 6, 1, m_DefaultCableSkew + skew);
                        m_LpDataSystem.SetCableDelayConnector(1, 6, 2, m_DefaultCableSkew + skew);
                        m_LpDataSystem.SetCableDelayConnector(1, 6, 3, m_DefaultCableSkew + skew);
                        m_LpDataSystem.SetCableDelayConnector(1, 6, 4, m_DefaultCableSkew + skew);
                    }
                    else if (testChannel == MipiChannelE.Data4)
                    {
                        m_LpDataSystem.SetCableDelayConnector(1, 7, 1, m_DefaultCableSkew + skew);
                        m_LpDataSystem.SetCableDelayConnector(1, 7, 2, m_DefaultCableSkew + skew);
                        m_LpDataSystem.SetCableDelayConnector(1, 7, 3, m_DefaultCableSkew + skew);
                        m_LpDataSystem.SetCableDelayConnector(1, 7, 4, m_DefaultCableSkew + skew);
                    }
                    else if (testChannel == MipiChannelE.Data5)
                    {
                        m_LpDataSystem.SetCableDelayConnector(1, 8, 1, m_DefaultCableSkew + skew);
                        m_LpDataSystem.SetCableDelayConnector(1, 8, 2, m_DefaultCableSkew + skew);
                        m_LpDataSystem.SetCableDelayConnector(1, 8, 3, m_DefaultCableSkew + skew);
                        m_LpDataSystem.SetCableDelayConnector(1, 8, 4, m_DefaultCableSkew + skew);
                    }
                    else if (testChannel == MipiChannelE.Data6)
                    {
                        m_LpDataSystem.SetCableDelayConnector(1, 9, 1, m_DefaultCableSkew + skew);
                        m_LpDataSystem.SetCableDelayConnector(1, 9, 2, m_DefaultCableSkew + skew);
                        m_LpDataSystem.SetCableDelayConnector(1, 9, 3, m_DefaultCableSkew + skew);
                        m_LpDataSystem.SetCableDelayConnector(1, 9, 4, m_DefaultCableSkew + skew);
                    }
                    else if (testChannel == MipiChannelE.Data7)
                    {
                        m_LpDataSystem.SetCableDelayConnector(1, 10, 1, m_DefaultCableSkew + skew);
                        m_LpDataSystem.SetCableDelayConnector(1, 10, 2, m_DefaultCableSkew + skew);
                        m_LpDataSystem.SetCableDelayConnector(1, 10, 3, m_DefaultCableSkew + skew);
                        m_LpDataSystem.SetCableDelayConnector(1, 10, 4, m_DefaultCableSkew + skew);
                    }
                }
            }
            Start();
        }

        /// <summary>
        /// Only raises the flag; nothing is stopped here. DeskewAWGs checks it after each autoscale
        /// and at the end of each loop pass. It also clears the flag when its EyeMask path starts,
        /// so an Abort raised before that point has no effect on that run.
        /// </summary>
        public void Abort()
        {
            m_Abort = true;
        }

        /// <summary>
        /// Loads a sequence into the HS data system, the clock system (skipped when BiDirectional)
        /// and the LP system. Each sequence gives every port the same entry in both of its
        /// segments: "PAUSE0" for HS data and clock, "LowLevelBlock" for LP. Levels are then
        /// applied to all channels. No Stop or Start surrounds these writes.
        /// </summary>
        public void SetAllOutputsToLowLevel()
        {
            int ports;
            string sequence;
            int port;

            ports = m_HsDataSystem.GetNumberOfDataPorts();
            // Each segment's block lists one entry per port after the empty "()". With two ports,
            // the first segment reads (BLOCK,0,512,0,"00",(),PAUSE0,0,0,PAUSE0,0,0), closed by the
            // ")" that opens the next literal. The final ")))))" closes the second block, LOOP4,
            // SEQ, LOOP5 and the outer list, so the parentheses balance for any port count,
            // including zero.
            sequence = "(3.0,\"\",(LOOP5,1,INF,\"00\",(SEQ,(BLOCK,0,512,0,\"00\",()";
            for (port = 0; port < ports; port++)
            {
                sequence += ",PAUSE0,0,0";
            }

            sequence += "),\"\",(LOOP4,0,4000,\"00\",(BLOCK,0,512,0,\"00\",()";
            for (port = 0; port < ports; port++)
            {
                sequence += ",PAUSE0,0,0";
            }

            sequence += ")))))";
            m_HsDataSystem.SetSequence(sequence);

            if (Configuration != MipiParBERTConfigE.BiDirectional)
            {
                ports = m_ClockSystem.GetNumberOfDataPorts();
                sequence = "(3.0,\"\",(LOOP5,1,INF,\"00\",(SEQ,(BLOCK,0,512,0,\"00\",()";
                for (port = 0; port < ports; port++)
                {
                    sequence += ",PAUSE0,0,0";
                }

                sequence += "),\"\",(LOOP4,0,4000,\"00\",(BLOCK,0,512,0,\"00\",()";
                for (port = 0; port < ports; port++)
                {
                    sequence += ",PAUSE0,0,0";
                }

                sequence += ")))))";
                m_ClockSystem.SetSequence(sequence);
            }

            ports = m_LpDataSystem.GetNumberOfDataPorts();
            sequence = "(3.0,\"\",(LOOP5,1,INF,\"00\",(SEQ,(BLOCK,0,512,0,\"00\",()";
            for (port = 0; port < ports; port++)
            {
                sequence += ",\"LowLevelBlock\",0,0";
            }

            sequence += "),\"\",(LOOP4,0,4000,\"00\",(BLOCK,0,512,0,\"00\",()";
            for (port = 0; port < ports; port++)
            {
                sequence += ",\"LowLevelBlock\",0,0";
            }

            sequence += ")))))";
            m_LpDataSystem.SetSequence(sequence);

            // The levels are applied only after all sequences are loaded; the four numbers are
            // passed to SetLevels as they stand.
            MipiLevels levels = new MipiLevels();
            levels.SetLevels(0, 1.2, 0.2, 0.2);
            SetLevels("All", levels, false);
        }
    }
}
