/*
 * Converts requested MIPI voltage levels into instrument settings for each clock and data lane of
 * a layout with several buses. SetLevels is the entry point. It records the requested levels in
 * m_Setting.Levels and asks GetCorrectedLevels for values per lane. It then either copies them
 * into m_AwgChannelSettings for the outputs listed by GetAwgGenerators, or programs hardware
 * through SetHsLevels or SetDifferentialAmplitude followed by SetLpLevels. Device numbers in these
 * helpers start at 1 and count only active buses: clock devices come first, and data lanes follow
 * them when both share one system. Lane names take the form "Data" + bus + "." + lane, and
 * ProgramTransitionTime runs after each SetLevels call when m_SpikeCount is nonzero.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using TelbeRen.ValiFrame;

namespace TelbeRen.ValiFrame.Instruments
{
    public partial class MipiPatternGenerator
    {
        #region Public Methods
        /// <summary>
        /// Only stores the two values; nothing is sent to an instrument here.
        /// </summary>
        public void SetDefaultAwgOutputLevels(double amplitude, double offset)
        {
            DefaultAwgAmplitude = amplitude;
            DefaultAwgOffset = offset;
        }

        #region Levels
        /// <summary>
        /// Dispatches on the channel name: "Clock" covers the clock of every active bus, other
        /// "Clock" names one bus, "Data" every lane of every active bus, other "Data" names one
        /// lane or one whole bus, and "All" clocks then data. The exact "Data" test must stay ahead
        /// of the StartsWith("Data") test, or "Data" would reach the single-lane branch. A name
        /// that matches no branch programs nothing. useCalibration is only passed on to
        /// GetCorrectedLevels.
        /// </summary>
        public void SetLevels(string channel, MipiLevels ml, bool useCalibration)
        {
            // Reassigned for every lane before it is used, so this initial value is never applied.
            MipiLevels corrLevels = new MipiLevels();

            if (channel.StartsWith("Clock"))
            {
                if (channel == "Clock")
                {
                    // Slot 0 holds the clock levels as requested, before any correction.
                    m_Setting.Levels[0] = ml;
                    // Inactive buses are skipped and keep whatever hardware levels they had.
                    for (int i = 0; i < BusLayout.Length; i++)
                    {
                        if (m_MipiBusLayout.Active[i])
                        {
                            string busClkChannel = "Clock" + i;
                            // Correction is done per bus clock name, so active buses may receive
                            // different corrected values from the same request.
                            corrLevels = GetCorrectedLevels(busClkChannel, ml, useCalibration);
                            // In AWG mode only the stored AWG channel settings change, and no HS
                            // or LP call is made.
                            if (m_AwgMode)
                            {
                                int[] gens = GetAwgGenerators(busClkChannel);
                                for (int j = 0; j < gens.Length; j++)
                                    m_AwgChannelSettings[gens[j]].SetCorrectedLevels(corrLevels);
                            }
                            else
                            {
                                // With the switch, HS amplitude and common-mode are set through
                                // SetHsLevels. Without it, only the two differential amplitudes
                                // are set. LP levels follow in both cases.
                                if (m_SwitchAvailable)
                                {
                                    SetHsLevels(busClkChannel, corrLevels);
                                }
                                else
                                {
                                    SetDifferentialAmplitude(busClkChannel, corrLevels.V_ODp, corrLevels.V_ODn);
                                }
                                SetLpLevels(busClkChannel, corrLevels);
                            }
                        }
                    }
                } else
                {
                    // A single bus clock still writes slot 0, which it shares with "Clock". The
                    // slot is written before the AWG check, so it keeps the new value even when
                    // the exception below is thrown.
                    m_Setting.Levels[0] = ml;
                    corrLevels = GetCorrectedLevels(channel, ml, useCalibration);
                    if (m_AwgMode)
                    {
                        throw new Exception("Multibus not suported with AWG");
                    }
                    else
                    {
                        if (m_SwitchAvailable)
                        {
                            SetHsLevels(channel, corrLevels);
                        }
                        else
                        {
                            SetDifferentialAmplitude(channel, corrLevels.V_ODp, corrLevels.V_ODn);
                        }
                        SetLpLevels(channel, corrLevels);
                    }
                }
            }
            else if (channel == "Data")
            {
                // The levels for all data lanes go to slot Length, between the clock slot 0 and
                // the lane slots that start at 2 * Length.
                m_Setting.Levels[m_MipiBusLayout.Length] = ml;
                for (int i = 0; i < m_MipiBusLayout.Length; i++)
                {
                    if (m_MipiBusLayout.Active[i])
                    {
                        // Lanes are numbered from 0 within each bus.
                        for (int j = 0; j < m_MipiBusLayout.NumberOfLanes[i]; j++)
                        {
                            corrLevels = GetCorrectedLevels("Data" + i + "." + j, ml, useCalibration);
                            if (m_AwgMode)
                            {
                                // An active bus above 0 throws in AWG mode, but the lanes of bus 0
                                // have already been applied by then.
                                if (i > 0)
                                {
                                    throw new Exception("Multibus not suported with AWG");
                                }
                                else
                                {
                                    // The AWG lookup name carries only the lane number, not the
                                    // bus.
                                    int[] gens = GetAwgGenerators("Data" + j);
                                    for (int k = 0; k < gens.Length; k++)
                                        m_AwgChannelSettings[gens[k]].SetCorrectedLevels(corrLevels);
                                }
                            }
                            else
                            {
                                // Same hardware path as the clock branch: HS first, then LP, for
                                // each lane in turn.
                                if (m_SwitchAvailable)
                                {
                                    SetHsLevels("Data" + i + "." + j, corrLevels);
                                }
                                else
                                {
                                    SetDifferentialAmplitude("Data" + i + "." + j, corrLevels.V_ODp, corrLevels.V_ODn);
                                }
                                SetLpLevels("Data" + i + "." + j, corrLevels);
                            }
                        }
                    }
                }
            }
            else if (channel.StartsWith("Data"))
            {
                // A bus index of -1 means the name was not resolved, and it is rejected below
                // before any slot is written.
                m_MipiBusLayout.GetBusChannelIndex(channel, out int busIndex, out int busChannelIndex);
                int totalChannel = 0;
                if (busIndex == -1)
                {
                    throw new Exception("Something is wrong! Bus Index was not found.");
                }

                // Sums the lanes of every earlier bus, active or not, so slot positions stay fixed
                // when a bus is switched off. Device numbering in the helpers, by contrast, counts
                // only active buses.
                for (int i = 0; i < busIndex; i++)
                {
                    totalChannel += m_MipiBusLayout.NumberOfLanes[i];
                }

                // The per-lane slots follow the first 2 * Length entries. Slot 0 holds the clock
                // levels and slot Length the all-data levels. Example: two buses with 4 and 2
                // lanes. For "Data1.1", totalChannel is 4, so the slot is 2 * 2 + 4 + 1 = 9. A lane
                // index of -1 writes the slots of every lane of the bus.
                if (busChannelIndex == -1)
                {
                    for (int i = 0; i < m_MipiBusLayout.NumberOfLanes[busIndex]; i++)
                        m_Setting.Levels[(m_MipiBusLayout.Length * 2) + totalChannel + i] = ml;
                }
                else
                {
                    m_Setting.Levels[(m_MipiBusLayout.Length * 2) + totalChannel + busChannelIndex] = ml;
                }

                // Hardware is only touched for an active bus. An inactive bus still has its stored
                // slots updated above.
                if (busChannelIndex == -1)
                {
                    if (m_MipiBusLayout.Active[busIndex])
                    {
                        for (int i = 0; i < m_MipiBusLayout.NumberOfLanes[busIndex]; i++)
                        {
                            // Each lane of the bus is corrected under its own full name, so
                            // calibration can differ per lane.
                            corrLevels = GetCorrectedLevels("Data" + busIndex + "." + i, ml, useCalibration);
                            if (m_AwgMode)
                            {
                                if (busIndex > 0)
                                {
                                    throw new Exception("Multibus not suported with AWG");
                                }
                                else
                                {
                                    // The loop index here is the lane, and it is used without the
                                    // bus prefix for the AWG lookup.
                                    int[] gens = GetAwgGenerators("Data" + i);
                                    for (int k = 0; k < gens.Length; k++)
                                        m_AwgChannelSettings[gens[k]].SetCorrectedLevels(corrLevels);
                                }
                            }
                            else
                            {
                                if (m_SwitchAvailable)
                                {
                                    SetHsLevels("Data" + busIndex + "." + i, corrLevels);
                                }
                                else
                                {
                                    SetDifferentialAmplitude("Data" + busIndex + "." + i, corrLevels.V_ODp, corrLevels.V_ODn);
                                }
                                SetLpLevels("Data" + busIndex + "." + i, corrLevels);
                            }
                        }
                    }
                }
                else
                {
                    // This single lane is corrected and programmed without an active check.
                    // SetDifferentialAmplitude skips an inactive bus. SetHsLevels returns false
                    // for one, and so does SetLpLevels when the switch is present. Those return
                    // values are not read here.
                    corrLevels = GetCorrectedLevels("Data" + busIndex + "." + busChannelIndex, ml, useCalibration);
                    if (m_AwgMode)
                    {
                        if (busIndex > 0)
                        {
                            throw new Exception("Multibus not suported with AWG");
                        }
                        else
                        {
                            // Only bus 0 reaches this lookup, so the lane index alone identifies
                            // the AWG channel.
                            int[] gens = GetAwgGenerators("Data" + busChannelIndex);
                            for (int k = 0; k < gens.Length; k++)
                                m_AwgChannelSettings[gens[k]].SetCorrectedLevels(corrLevels);
                        }
                    }
                    else
                    {
                        if (m_SwitchAvailable)
                        {
                            SetHsLevels("Data" + busIndex + "." + busChannelIndex, corrLevels);
                        }
                        else
                        {
                            SetDifferentialAmplitude("Data" + busIndex + "." + busChannelIndex, corrLevels.V_ODp, corrLevels.V_ODn);
                        }
                        SetLpLevels("Data" + busIndex + "." + busChannelIndex, corrLevels);
                    }
                }
            } else if (channel == "All") {
                // Only slot 0 is written here. The slot for all data lanes and the lane slots keep
                // their earlier contents, even though the same request is applied to every clock
                // and lane.
                m_Setting.Levels[0] = ml;
                // Clocks of all active buses are programmed in this first pass, and data lanes in
                // the second loop below.
                for (int i = 0; i < m_MipiBusLayout.Length; i++)
                {
                    if (m_MipiBusLayout.Active[i])
                    {
                        corrLevels = GetCorrectedLevels("Clock" + i, ml, useCalibration);
                        if (m_AwgMode)
                        {
                            if (i > 0)
                            {
                                throw new Exception("Multibus not suported with AWG");
                            }
                            else
                            {
                                // In AWG mode every bus-0 clock uses the generators of the plain
                                // "Clock" name, which are outputs 0 and 1.
                                int[] gens = GetAwgGenerators("Clock");
                                for (int k = 0; k < gens.Length; k++)
                                    m_AwgChannelSettings[gens[k]].SetCorrectedLevels(corrLevels);
                            }
                        }
                        else
                        {
                            if (m_SwitchAvailable)
                            {
                                SetHsLevels("Clock" + i, corrLevels);
                            }
                            else
                            {
                                SetDifferentialAmplitude("Clock" + i, corrLevels.V_ODp, corrLevels.V_ODn);
                            }
                            SetLpLevels("Clock" + i, corrLevels);
                        }
                    }
                }
                // Second pass: every lane of every active bus gets the same request, corrected per
                // lane.
                for (int i = 0; i < m_MipiBusLayout.Length; i++)
                {
                    if (m_MipiBusLayout.Active[i])
                    {
                        for (int j = 0; j < m_MipiBusLayout.NumberOfLanes[i]; j++)
                        {
                            corrLevels = GetCorrectedLevels("Data" + i + "." + j, ml, useCalibration);
                            if (m_AwgMode)
                            {
                                if (i > 0)
                                {
                                    throw new Exception("Multibus not suported with AWG");
                                }
                                else
                                {
                                    int[] gens = GetAwgGenerators("Data" + j);
                                    for (int k = 0; k < gens.Length; k++)
                                        m_AwgChannelSettings[gens[k]].SetCorrectedLevels(corrLevels);
                                }
                            }
                            else
                            {
                                if (m_SwitchAvailable)
                                {
                                    SetHsLevels("Data" + i + "." + j, corrLevels);
                                }
                                else
                                {
                                    SetDifferentialAmplitude("Data" + i + "." + j, corrLevels.V_ODp, corrLevels.V_ODn);
                                }
                                SetLpLevels("Data" + i + "." + j, corrLevels);
                            }
                        }
                    }
                }
            }
            // Reached after every branch, including names that matched none. Whenever no exception
            // was thrown, a nonzero m_SpikeCount reapplies the added rise time after the levels
            // change.
            if (m_SpikeCount != 0)
                ProgramTransitionTime();
            
            return;
        }

        /// <summary>
        /// Sets the same added rise time on every data port of the LP system, with ports numbered
        /// from 1. A value outside 500 ps to 4500 ps inclusive is not sent, and the ports keep
        /// their previous setting. For example, 2e-9 is sent to ports 1 through N, while 5e-9 sends
        /// nothing. With no LP system the call does nothing.
        /// </summary>
        public void ProgramTransitionTime()
        {
            if (m_LpDataSystem != null)
            {
                for (int i = 0; i < m_LpDataSystem.GetNumberOfDataPorts(); i++)
                {
                    // The range check does not depend on the port, so it gives the same result for
                    // every port in the loop.
                    if (m_SpikeCalParameter >= 500e-12 && m_SpikeCalParameter <= 4500e-12)
                    {
                        m_LpDataSystem.SetChannelAddRiseTime(i + 1, m_SpikeCalParameter);
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Sets only the two HS amplitudes; SetLevels uses this when no switch is present. Each
        /// device gets pin 1 from hsAmplitudeDp and pin 2 from hsAmplitudeDn, with amplitude twice
        /// the value and offset equal to it: 0.2 gives amplitude 0.4 and offset 0.2. With
        /// SingleHsSystem, clocks and data share m_HsDataSystem. Otherwise clocks go to
        /// m_ClockSystem and data to m_HsDataSystem, each numbered from 1. The only return value is
        /// true, also for unrecognised names.
        /// </summary>
        protected bool SetDifferentialAmplitude(string testChannel, double hsAmplitudeDp, double hsAmplitudeDn)
        {
            m_MipiBusLayout.GetBusChannelIndex(testChannel, out int busIndex, out int busChannelIndex);

            // Device numbers are 1-based and count only active buses, so an inactive bus takes no
            // number.
            int deviceIndex = 1;
            if (SingleHsSystem)
            {
                if (testChannel.StartsWith("Clock"))
                {
                    // A bus index of -1 programs the clock of every active bus on consecutive
                    // devices.
                    if (busIndex == -1)
                    {
                        for (int i = 0; i < m_MipiBusLayout.Length; i++)
                        {
                            if (m_MipiBusLayout.Active[i])
                            {
                                // The device counter advances even without an HS system, so
                                // numbering does not depend on its presence.
                                if (m_HsDataSystem != null)
                                {
                                    m_HsDataSystem.SetVoltageAmplitudeAndOffset(deviceIndex, 1, hsAmplitudeDp * 2, hsAmplitudeDp);
                                    m_HsDataSystem.SetVoltageAmplitudeAndOffset(deviceIndex, 2, hsAmplitudeDn * 2, hsAmplitudeDn);
                                }
                                deviceIndex++;
                            }
                        }
                    }
                    else
                    {
                        // Counts the active buses before this one. With buses 0 and 2 active, the
                        // clock of bus 2 is device 2.
                        for (int i = 0; i < busIndex; i++)
                        {
                            if (m_MipiBusLayout.Active[i])
                            {
                                deviceIndex++;
                            }
                        }
                        if (m_HsDataSystem != null)
                        {
                            m_HsDataSystem.SetVoltageAmplitudeAndOffset(deviceIndex, 1, hsAmplitudeDp * 2, hsAmplitudeDp);
                            m_HsDataSystem.SetVoltageAmplitudeAndOffset(deviceIndex, 2, hsAmplitudeDn * 2, hsAmplitudeDn);
                        }
                    }
                }
                else if (testChannel.StartsWith("Data"))
                {
                    // On the shared system, data devices follow all clock devices, one per active
                    // bus. Example: buses 0 and 2 are active with 4 and 1 lanes. Data then start
                    // at device 3, and lane 0 of bus 2 is device 3 + 4 = 7.
                    for (int i = 0; i < m_MipiBusLayout.Length; i++)
                    {
                        if (m_MipiBusLayout.Active[i])
                        {
                            deviceIndex++;
                        }
                    }

                    // A bus index of -1 programs every lane of every active bus in bus order.
                    if (busIndex == -1)
                    {
                        for (int i = 0; i < m_MipiBusLayout.Length; i++)
                        {
                            if (m_MipiBusLayout.Active[i])
                            {
                                for (int j = 0; j < m_MipiBusLayout.NumberOfLanes[i]; j++)
                                {
                                    if (m_HsDataSystem != null)
                                    {
                                        m_HsDataSystem.SetVoltageAmplitudeAndOffset(deviceIndex, 1, hsAmplitudeDp * 2, hsAmplitudeDp);
                                        m_HsDataSystem.SetVoltageAmplitudeAndOffset(deviceIndex, 2, hsAmplitudeDn * 2, hsAmplitudeDn);
                                    }
                                    deviceIndex++;
                                }
                            }
                        }
                    }
                    else if (busChannelIndex == -1)
                    {
                        // Skips only the lanes of active earlier buses, since lanes of inactive
                        // buses take no device.
                        for (int i = 0; i < busIndex; i++)
                        {
                            if (m_MipiBusLayout.Active[i])
                            {
                                deviceIndex += m_MipiBusLayout.NumberOfLanes[i];
                            }
                        }
                        // The whole bus is only programmed when it is active; otherwise nothing is
                        // sent and true is still returned.
                        if (m_MipiBusLayout.Active[busIndex])
                        {
                            for (int i = 0; i < m_MipiBusLayout.NumberOfLanes[busIndex]; i++)
                            {
                                if (m_HsDataSystem != null)
                                {
                                    m_HsDataSystem.SetVoltageAmplitudeAndOffset(deviceIndex, 1, hsAmplitudeDp * 2, hsAmplitudeDp);
                                    m_HsDataSystem.SetVoltageAmplitudeAndOffset(deviceIndex, 2, hsAmplitudeDn * 2, hsAmplitudeDn);
                                }
                                deviceIndex++;
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < busIndex; i++)
                        {
                            if (m_MipiBusLayout.Active[i])
                            {
                                deviceIndex += m_MipiBusLayout.NumberOfLanes[i];
                            }
                        }

                        if (m_MipiBusLayout.Active[busIndex])
                        {
                            // The lane index is the offset from the first data device of the bus,
                            // so lane 0 is that device.
                            deviceIndex += busChannelIndex;
                            if (m_HsDataSystem != null)
                            {
                                m_HsDataSystem.SetVoltageAmplitudeAndOffset(deviceIndex, 1, hsAmplitudeDp * 2, hsAmplitudeDp);
                                m_HsDataSystem.SetVoltageAmplitudeAndOffset(deviceIndex, 2, hsAmplitudeDn * 2, hsAmplitudeDn);
                            }
                        }
                    }
                }
            }
            else
            {
                if (testChannel.StartsWith("Clock"))
                {
                    if (busIndex == -1)
                    {
                        // Without SingleHsSystem, clock devices on m_ClockSystem number from 1
                        // with no data devices mixed in.
                        for (int i = 0; i < m_MipiBusLayout.Length; i++)
                        {
                            if (m_MipiBusLayout.Active[i])
                            {
                                if (m_ClockSystem != null)
                                {
                                    m_ClockSystem.SetVoltageAmplitudeAndOffset(deviceIndex, 1, hsAmplitudeDp * 2, hsAmplitudeDp);
                                    m_ClockSystem.SetVoltageAmplitudeAndOffset(deviceIndex, 2, hsAmplitudeDn * 2, hsAmplitudeDn);
                                }
                                deviceIndex++;
                            }
                        }
                    }
                    else
                    {
                        // Counts active earlier buses to find this bus's clock device.
                        for (int i = 0; i < busIndex; i++)
                        {
                            if (m_MipiBusLayout.Active[i])
                            {
                                deviceIndex++;
                            }
                        }
                        // Here the bus must be active and the clock system present before anything
                        // is sent.
                        if (m_MipiBusLayout.Active[busIndex] && m_ClockSystem != null)
                        {
                            m_ClockSystem.SetVoltageAmplitudeAndOffset(deviceIndex, 1, hsAmplitudeDp * 2, hsAmplitudeDp);
                            m_ClockSystem.SetVoltageAmplitudeAndOffset(deviceIndex, 2, hsAmplitudeDn * 2, hsAmplitudeDn);
                        }
                    }
                }
                else if (testChannel.StartsWith("Data"))
                {
                    // Data lanes on m_HsDataSystem number from 1 in this mode, because clocks sit
                    // on a separate system and take no offset.
                    if (busIndex == -1)
                    {
                        for (int i = 0; i < m_MipiBusLayout.Length; i++)
                        {
                            if (m_MipiBusLayout.Active[i])
                            {
                                for (int j = 0; j < m_MipiBusLayout.NumberOfLanes[i]; j++)
                                {
                                    if (m_HsDataSystem != null)
                                    {
                                        m_HsDataSystem.SetVoltageAmplitudeAndOffset(deviceIndex, 1, hsAmplitudeDp * 2, hsAmplitudeDp);
                                        m_HsDataSystem.SetVoltageAmplitudeAndOffset(deviceIndex, 2, hsAmplitudeDn * 2, hsAmplitudeDn);
                                    }
                                    deviceIndex++;
                                }
                            }
                        }
                    }
                    else if (busChannelIndex == -1)
                    {
                        for (int i = 0; i < busIndex; i++)
                        {
                            if (m_MipiBusLayout.Active[i])
                            {
                                deviceIndex += m_MipiBusLayout.NumberOfLanes[i];
                            }
                        }
                        if (m_MipiBusLayout.Active[busIndex])
                        {
                            for (int i = 0; i < m_MipiBusLayout.NumberOfLanes[busIndex]; i++)
                            {
                                if (m_HsDataSystem != null)
                                {
                                    m_HsDataSystem.SetVoltageAmplitudeAndOffset(deviceIndex, 1, hsAmplitudeDp * 2, hsAmplitudeDp);
                                    m_HsDataSystem.SetVoltageAmplitudeAndOffset(deviceIndex, 2, hsAmplitudeDn * 2, hsAmplitudeDn);
                                }
                                deviceIndex++;
                            }
                        }
                    }
                    else
                    {
                        // Example: buses 0 and 2 are active with 4 and 1 lanes. Lane 0 of bus 2 is
                        // device 1 + 4 = 5 here, not 7 as with the shared system.
                        for (int i = 0; i < busIndex; i++)
                        {
                            if (m_MipiBusLayout.Active[i])
                            {
                                deviceIndex += m_MipiBusLayout.NumberOfLanes[i];
                            }
                        }

                        if (m_MipiBusLayout.Active[busIndex])
                        {
                            deviceIndex += busChannelIndex;
                            if (m_HsDataSystem != null)
                            {
                                m_HsDataSystem.SetVoltageAmplitudeAndOffset(deviceIndex, 1, hsAmplitudeDp * 2, hsAmplitudeDp);
                                m_HsDataSystem.SetVoltageAmplitudeAndOffset(deviceIndex, 2, hsAmplitudeDn * 2, hsAmplitudeDn);
                            }
                        }
                    }
                }
            }
            
            return true;
        }

        /// <summary>
        /// Sets HS amplitude and offset from V_ODp and V_CMTXp through the three-argument
        /// SetVoltageAmplitudeAndOffset, which takes no pin number, so only these p-side values are
        /// used. Device numbering follows SetDifferentialAmplitude, except that the data offset
        /// comes from ActiveBusses. Returns false when the bus of a named data lane is inactive
        /// and, without SingleHsSystem, for names that are neither clock nor data; otherwise it
        /// returns true.
        /// </summary>
        protected bool SetHsLevels(string testChannel, MipiLevels correctedLevels)
        {
            m_MipiBusLayout.GetBusChannelIndex(testChannel, out int busIndex, out int busChannelIndex);

            int deviceIndex = 1;
            if (SingleHsSystem)
            {
                if (testChannel.StartsWith("Clock"))
                {
                    if (busIndex == -1)
                    {
                        for (int i = 0; i < m_MipiBusLayout.Length; i++)
                        {
                            // The counter advances only when the system exists and the bus is
                            // active.
                            if (m_HsDataSystem != null && m_MipiBusLayout.Active[i])
                            {
                                m_HsDataSystem.SetVoltageAmplitudeAndOffset(
                                    deviceIndex,
                                    correctedLevels.V_ODp,
                                    correctedLevels.V_CMTXp);
                                deviceIndex++;
                            }
                        }
                    } else
                    {
                        // Counts active earlier buses to reach this bus's clock device.
                        for (int i = 0; i < busIndex; i++)
                        {
                            if (m_MipiBusLayout.Active[i])
                            {
                                deviceIndex++;
                            }
                        }
                        // An inactive addressed clock bus sends nothing, yet still returns true.
                        if (m_HsDataSystem != null && m_MipiBusLayout.Active[busIndex])
                        {
                            m_HsDataSystem.SetVoltageAmplitudeAndOffset(
                                deviceIndex,
                                correctedLevels.V_ODp,
                                correctedLevels.V_CMTXp);
                        }
                    }
                } else if (testChannel.StartsWith("Data"))
                {
                    // Data devices start after the clock devices, offset by ActiveBusses.
                    deviceIndex += m_MipiBusLayout.ActiveBusses;
                    if (busIndex == -1)
                    {
                        for (int i = 0; i < m_MipiBusLayout.Length; i++)
                        {
                            if (m_MipiBusLayout.Active[i])
                            {
                                for (int j = 0; j < m_MipiBusLayout.NumberOfLanes[i]; j++)
                                {
                                    if (m_HsDataSystem != null)
                                    {
                                        m_HsDataSystem.SetVoltageAmplitudeAndOffset(
                                            deviceIndex,
                                            correctedLevels.V_ODp,
                                            correctedLevels.V_CMTXp);
                                    }
                                    deviceIndex++;
                                }
                            }
                        }
                    } else
                    {
                        // The active check covers both a whole bus and a single lane, and it
                        // returns before any offset is computed.
                        if (!m_MipiBusLayout.Active[busIndex])
                        {
                            return false;
                        }
                        // Adds the lanes of active earlier buses only.
                        for (int i = 0; i < busIndex; i++)
                        {
                            if (m_MipiBusLayout.Active[i])
                            {
                                deviceIndex += m_MipiBusLayout.NumberOfLanes[i];
                            }
                        }


                        // -1 programs every lane of the bus on consecutive devices. Otherwise the
                        // lane index is the offset from the bus's first data device.
                        if (busChannelIndex == -1)
                        {
                            for (int i = 0; i < m_MipiBusLayout.NumberOfLanes[busIndex]; i++)
                            {
                                if (m_HsDataSystem != null)
                                {
                                    m_HsDataSystem.SetVoltageAmplitudeAndOffset(
                                        deviceIndex,
                                        correctedLevels.V_ODp,
                                        correctedLevels.V_CMTXp);
                                }
                                deviceIndex++;
                            }
                        }
                        else
                        {
                            deviceIndex += busChannelIndex;
                            if (m_HsDataSystem != null)
                            {
                                m_HsDataSystem.SetVoltageAmplitudeAndOffset(
                                    deviceIndex,
                                    correctedLevels.V_ODp,
                                    correctedLevels.V_CMTXp);
                            }
                        }
                    }
                }
            } else
            {
                if (testChannel.StartsWith("Clock"))
                {
                    if (busIndex == -1)
                    {
                        // Each active bus clock takes the next device on m_ClockSystem, starting
                        // at 1.
                        for (int i = 0; i < m_MipiBusLayout.Length; i++)
                        {
                            if (m_ClockSystem != null && m_MipiBusLayout.Active[i])
                            {
                                m_ClockSystem.SetVoltageAmplitudeAndOffset(
                                    deviceIndex,
                                    correctedLevels.V_ODp,
                                    correctedLevels.V_CMTXp);
                                deviceIndex++;
                            }
                        }
                    } else
                    {
                        // Counts active earlier buses to find this clock's device.
                        for (int i = 0; i < busIndex; i++)
                        {
                            if (m_MipiBusLayout.Active[i])
                            {
                                deviceIndex++;
                            }
                        }
                        if (m_ClockSystem != null && m_MipiBusLayout.Active[busIndex])
                        {
                            m_ClockSystem.SetVoltageAmplitudeAndOffset(
                                deviceIndex,
                                correctedLevels.V_ODp,
                                correctedLevels.V_CMTXp);
                        }
                    }
                }
                else if (testChannel.StartsWith("Data"))
                {
                    // Data lanes on m_HsDataSystem number from 1 here, since clocks are on
                    // m_ClockSystem.
                    if (busIndex == -1)
                    {
                        for (int i = 0; i < m_MipiBusLayout.Length; i++)
                        {
                            if (m_MipiBusLayout.Active[i])
                            {
                                for (int j = 0; j < m_MipiBusLayout.NumberOfLanes[i]; j++)
                                {
                                    if (m_HsDataSystem != null)
                                    {
                                        m_HsDataSystem.SetVoltageAmplitudeAndOffset(
                                            deviceIndex,
                                            correctedLevels.V_ODp,
                                            correctedLevels.V_CMTXp);
                                    }
                                    deviceIndex++;
                                }
                            }
                        }
                    }
                    else
                    {
                        // A data name on an inactive bus returns false before anything is sent.
                        if (!m_MipiBusLayout.Active[busIndex])
                        {
                            return false;
                        }
                        for (int i = 0; i < busIndex; i++)
                        {
                            if (m_MipiBusLayout.Active[i])
                            {
                                deviceIndex += m_MipiBusLayout.NumberOfLanes[i];
                            }
                        }

                        if (busChannelIndex == -1)
                        {
                            for (int i = 0; i < m_MipiBusLayout.NumberOfLanes[busIndex]; i++)
                            {
                                if (m_HsDataSystem != null)
                                {
                                    m_HsDataSystem.SetVoltageAmplitudeAndOffset(
                                        deviceIndex,
                                        correctedLevels.V_ODp,
                                        correctedLevels.V_CMTXp);
                                }
                                deviceIndex++;
                            }
                        }
                        else
                        {
                            // The lane index offsets from the bus's first data device.
                            deviceIndex += busChannelIndex;
                            if (m_HsDataSystem != null)
                            {
                                m_HsDataSystem.SetVoltageAmplitudeAndOffset(
                                    deviceIndex,
                                    correctedLevels.V_ODp,
                                    correctedLevels.V_CMTXp);
                            }
                        }
                    }
                }
                else {
                    // An unrecognised name is reported as false only when SingleHsSystem is off.
                    return false;
                }
            }
            return true;
        }

        // Multibus has not been implemented for AWG!! Since ParBLT MIPI were
        // was it is not supported. For upgrade you need to map the awg
        // outputs to specific multibus channels.
        private int[] GetAwgGenerators(string channel)
        {
            // Returns AWG output numbers for a channel name. Any accepted clock name gives the
            // fixed outputs 0 and 1. Data names give the output that GetAwgGeneratorFromChannel
            // returns for the true flag and then for the false flag of each AWG channel.
            // Instrument and module numbers are discarded. A name matching no branch gives an
            // empty array, so callers loop zero times.
            List<int> gens = new List<int>();
            if (channel.StartsWith("Clock"))
            {
                if (channel == "Clock")
                {
                    gens.Add(0);
                    gens.Add(1);
                } else
                {
                    m_MipiBusLayout.GetBusChannelIndex(channel, out int bus, out int index);
                    if (bus > 0)
                    {
                        // A resolved bus index above 0 throws; 0 and -1 both fall through to
                        // outputs 0 and 1.
                        throw new Exception("Multibus not supported.");
                    }
                    gens.Add(0);
                    gens.Add(1);
                }
            } else if (channel == "Data") {
                // AWG channels run from 1 to m_Channels with two outputs each, so 4 channels give
                // 8 entries in that order.
                for (int c = 1; c <= m_Channels; c++)
                {
                    GetAwgGeneratorFromChannel(c, true, out int instrNo, out int moduleNo, out int outputNo);
                    gens.Add(outputNo);
                    GetAwgGeneratorFromChannel(c, false, out instrNo, out moduleNo, out outputNo);
                    gens.Add(outputNo);
                }
            } else if (channel.StartsWith("Data")) {
                // Only the lane index is used: lane j maps to AWG channel j + 1 whatever the bus,
                // so lane 2 reads channel 3.
                m_MipiBusLayout.GetBusChannelIndex(channel, out int bus, out int index);

                GetAwgGeneratorFromChannel(index+1, true, out int instrNo, out int moduleNo, out int outputNo);
                gens.Add(outputNo);
                GetAwgGeneratorFromChannel(index + 1, false, out instrNo, out moduleNo, out outputNo);
                gens.Add(outputNo);
            } else if (channel == "LP") {
                // In AWG mode the LP side has no outputs of its own, so the "LP" name throws.
                throw new Exception("no separate generators for LP!");
            }

            return gens.ToArray();
        }

        /// <summary>
        /// Sets LP levels and is refused in AWG mode. Test-side values come from the p fields and
        /// SES-side values from the n fields. With the switch, devices are numbered as in
        /// SetHsLevels, and each gets pin 2 for the test side and pin 4 for the SES side. Without
        /// the switch, fixed channels are used: the bus 0 clock on channel 1, and data lane j on
        /// channel j + 2.
        /// </summary>
        protected bool SetLpLevels(string testChannel, MipiLevels levels)
        {
            if (m_AwgMode)
            {
                throw new Exception("This method is only supported by the ParBERT.");
            }

            // test is the chip under test
            // SES is what is connected to the other pullup of the test device
            double V_TESTlow = levels.V_OLp;
            double V_TESTcm = levels.V_CMTXp;
            double V_TESThigh = levels.V_OHp;
            double V_SESlow = levels.V_OLn;
            double V_SEScm = levels.V_CMTXn;
            double V_SEShigh = levels.V_OHn;

            // No LP system means nothing to program, and this counts as success.
            if (m_LpDataSystem == null)
            {
                return true;
            }

            m_MipiBusLayout.GetBusChannelIndex(testChannel, out int busIndex, out int busChannelIndex);


            // Clock devices take numbers 1 up to the active bus count; data devices follow.
            int deviceIndex = 1; // Starts from 1
            if (m_SwitchAvailable)
            {
                if (testChannel.StartsWith("Clock"))
                {
                    if (busIndex == -1)
                    {
                        for (int i = 0; i < m_MipiBusLayout.Length; i++)
                        {
                            if (m_MipiBusLayout.Active[i])
                            {
                                // High and low become amplitude (high - low) / 2 and offset (high
                                // + low) / 4. Example: high 1.2 V and low 0 V give amplitude 0.6
                                // and offset 0.3. The common-mode fields are not used in this
                                // mode.
                                m_LpDataSystem.SetVoltageAmplitudeAndOffset(deviceIndex, 2, (V_TESThigh - V_TESTlow) / 2.0, (V_TESThigh + V_TESTlow) / 4.0);
                                m_LpDataSystem.SetVoltageAmplitudeAndOffset(deviceIndex, 4, (V_SEShigh - V_SESlow) / 2.0, (V_SEShigh + V_SESlow) / 4.0);
                                deviceIndex++;
                            }
                        }
                    }
                    else
                    {
                        // The addressed clock is only set when its bus is active. An inactive bus
                        // returns true without programming.
                        if (m_MipiBusLayout.Active[busIndex])
                        {
                            for (int i = 0; i < busIndex; i++)
                            {
                                if (m_MipiBusLayout.Active[i])
                                {
                                    deviceIndex++;
                                }
                            }
                            m_LpDataSystem.SetVoltageAmplitudeAndOffset(deviceIndex, 2, (V_TESThigh - V_TESTlow) / 2.0, (V_TESThigh + V_TESTlow) / 4.0);
                            m_LpDataSystem.SetVoltageAmplitudeAndOffset(deviceIndex, 4, (V_SEShigh - V_SESlow) / 2.0, (V_SEShigh + V_SESlow) / 4.0);
                        }
                    }
                }
                else if (testChannel.StartsWith("Data"))
                {
                    // Data devices follow the clock devices, offset by ActiveBusses as in
                    // SetHsLevels.
                    deviceIndex += m_MipiBusLayout.ActiveBusses;

                    if (busIndex == -1)
                    {
                        for (int i = 0; i < m_MipiBusLayout.Length; i++)
                        {
                            if (m_MipiBusLayout.Active[i])
                            {
                                for (int j = 0; j < m_MipiBusLayout.NumberOfLanes[i]; j++)
                                {
                                    m_LpDataSystem.SetVoltageAmplitudeAndOffset(
                                        deviceIndex,
                                        2,
                                        (V_TESThigh - V_TESTlow) / 2.0,
                                        (V_TESThigh + V_TESTlow) / 4.0);
                                    m_LpDataSystem.SetVoltageAmplitudeAndOffset(
                                        deviceIndex,
                                        4,
                                        (V_SEShigh - V_SESlow) / 2.0,
                                        (V_SEShigh + V_SESlow) / 4.0);
                                    deviceIndex++;
                                }
                            }
                        }
                    }
                    else
                    {
                        // An inactive bus returns false before any offset is computed.
                        if (!m_MipiBusLayout.Active[busIndex])
                        {
                            return false;
                        }


                        // Adds the lanes of active earlier buses only.
                        for (int i = 0; i < busIndex; i++)
                        {
                            if (m_MipiBusLayout.Active[i])
                            {
                                deviceIndex += m_MipiBusLayout.NumberOfLanes[i];
                            }
                        }

                        // -1 programs every lane of the bus on consecutive devices, each with both
                        // pins.
                        if (busChannelIndex == -1)
                        {
                            for (int i = 0; i < m_MipiBusLayout.NumberOfLanes[busIndex]; i++)
                            {
                                m_LpDataSystem.SetVoltageAmplitudeAndOffset(
                                    deviceIndex,
                                    2,
                                    (V_TESThigh - V_TESTlow) / 2.0,
                                    (V_TESThigh + V_TESTlow) / 4.0);
                                m_LpDataSystem.SetVoltageAmplitudeAndOffset(
                                    deviceIndex,
                                    4,
                                    (V_SEShigh - V_SESlow) / 2.0,
                                    (V_SEShigh + V_SESlow) / 4.0);
                                deviceIndex++;
                            }
                        } else
                        {
                            // The lane index is the offset from the bus's first data device.
                            deviceIndex += busChannelIndex;
                            m_LpDataSystem.SetVoltageAmplitudeAndOffset(
                                deviceIndex,
                                2,
                                (V_TESThigh - V_TESTlow) / 2.0,
                                (V_TESThigh + V_TESTlow) / 4.0);
                            m_LpDataSystem.SetVoltageAmplitudeAndOffset(
                                deviceIndex,
                                4,
                                (V_SEShigh - V_SESlow) / 2.0,
                                (V_SEShigh + V_SESlow) / 4.0);
                        }
                    }
                }
                else
                {
                    // Names that are neither clock nor data return false.
                    return false;
                }
            }
            else
            {
                // Without the switch only the bus 0 clock has an LP channel. It is channel 1, with
                // 1 as the second argument for the test side and 2 for the SES side, each given
                // high, common-mode and low. Other clock names reach the final else and return
                // false.
                if (testChannel == "Clock" || testChannel == "Clock0")
                {
                    m_LpDataSystem.SetChannelAddVoltage(
                        1,
                        1,
                        V_TESThigh,
                        V_TESTcm,
                        V_TESTlow);
                    m_LpDataSystem.SetChannelAddVoltage(
                        1,
                        2,
                        V_SEShigh,
                        V_SEScm,
                        V_SESlow);
                }
                else if (testChannel.StartsWith("Data"))
                {
                    // Substring(6) skips "Data", one bus digit and the dot, so "Data0.2" gives
                    // lane 2 and channel 4. The bus digit is not used, so "Data1.2" also maps to
                    // channel 4. Names without that shape make Substring or int.Parse throw.
                    int dataIndex = int.Parse(testChannel.Substring(6));

                    m_LpDataSystem.SetChannelAddVoltage(
                        dataIndex + 2,
                        1,
                        V_TESThigh,
                        V_TESTcm,
                        V_TESTlow);
                    // The SES side of the same lane uses 2 as the second argument, as for the
                    // clock.
                    m_LpDataSystem.SetChannelAddVoltage(
                        dataIndex + 2,
                        2,
                        V_SEShigh,
                        V_SEScm,
                        V_SESlow);
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        #endregion
    }
}
