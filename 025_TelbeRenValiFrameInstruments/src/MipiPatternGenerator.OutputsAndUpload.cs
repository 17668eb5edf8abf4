/*
 * Drives the outputs of the pattern generator's HS data, LP data and clock subsystems. It builds
 * sequence strings that put every port of a subsystem on a fixed entry, enables or disables LP
 * outputs from a short port specifier, sets output polarity for the tested channel, and loads step
 * or PRBS patterns. String selectors such as "HsData", "All", "c+", "d0-" or "Data..." choose
 * which of m_HsDataSystem, m_LpDataSystem and m_ClockSystem receive the calls. SingleHsSystem and
 * m_SwitchAvailable shift port numbers or skip steps. Pattern upload runs on a worker thread that
 * reports through m_SetupSystemSuccessful (0 pending, 1 done, -1 failed), while the caller polls
 * it with timed joins and one restart.
 */
using System;
using TelbeRen.ValiFrame.Log2;

using System.Threading;

namespace TelbeRen.ValiFrame.Instruments
{
    public partial class MipiPatternGenerator
    {
        /// <summary>
        /// Public static fields, so an assignment from anywhere changes the value every instance
        /// sees.
        /// </summary>
        public static double DefaultAwgAmplitude = 0.85;
        public static double DefaultAwgOffset = 0.25;

        /// <summary>
        /// Builds the same two-segment string for each subsystem and loads it with SetSequence. The
        /// string is a header with an infinite loop block, one entry per data port, then a second
        /// loop block with one entry per port again. Accepted names are "HsData", "LpData", "Clock"
        /// and "Hs" (HS data plus clock); any other value does nothing. With 3 ports, the first
        /// segment gets ",PAUSE0,0,0" three times before its closing parenthesis.
        /// </summary>
        public void SetOutputsToLowLevel(string system)
        {
            if (system == "HsData")
            {
                // In the single-HS configuration this name throws NotSupportedException and loads
                // nothing.
                if (SingleHsSystem)
                {
                    throw new NotSupportedException("Setting the outputs to low level for 3G config is currently not supported!");
                }
                else
                {
                    // The appended entries come from the subsystem's own port count, so the string
                    // always has one entry per hardware port in each segment.
                    int ports = m_HsDataSystem.GetNumberOfDataPorts();

                    string blocks;
                    blocks = "(3.0,\"\",(LOOP5,1,INF,\"00\",(SEQ,(BLOCK,0,512,0,\"00\",()";
                    for (int c = 0; c < ports; c++)
                    {
                        blocks += ",PAUSE0,0,0";
                    }
                    blocks += "),\"\",(LOOP4,0,4000,\"00\",(BLOCK,0,512,0,\"00\",()";
                    for (int c = 0; c < ports; c++)
                    {
                        blocks += ",PAUSE0,0,0";
                    }
                    // Closes the nested groups opened by the header and the two loop blocks; the
                    // count must match the openings or the string is unbalanced.
                    blocks += ")))))";

                    m_HsDataSystem.SetSequence(blocks);
                }
            }
            else if (system == "LpData")
            {
                int ports = m_LpDataSystem.GetNumberOfDataPorts();

                string blocks;
                blocks = "(3.0,\"\",(LOOP5,1,INF,\"00\",(SEQ,(BLOCK,0,512,0,\"00\",()";
                for (int c = 0; c < ports; c++)
                {
                    // LP ports get the named block "LowLevelBlock" per port instead of a PAUSE0
                    // entry.
                    blocks += ",\"LowLevelBlock\",0,0";
                }
                blocks += "),\"\",(LOOP4,0,4000,\"00\",(BLOCK,0,512,0,\"00\",()";
                for (int c = 0; c < ports; c++)
                {
                    blocks += ",\"LowLevelBlock\",0,0";
                }
                blocks += ")))))";

                m_LpDataSystem.SetSequence(blocks);
            }
            else if (system == "Clock")
            {
                if (SingleHsSystem)
                {
                    throw new NotSupportedException("Setting the outputs to low level for 3G config is currently not supported!");
                }
                else
                {
                    int ports = m_ClockSystem.GetNumberOfDataPorts();

                    string blocks;
                    // Unlike the data variants, the clock string uses 5120 in its first block and
                    // a loop count of 400 in its second segment.
                    blocks = "(3.0,\"\",(LOOP5,1,INF,\"00\",(SEQ,(BLOCK,0,5120,0,\"00\",()";
                    for (int c = 0; c < ports; c++)
                    {
                        blocks += ",PAUSE0,0,0";
                    }
                    blocks += "),\"\",(LOOP4,0,400,\"00\",(BLOCK,0,512,0,\"00\",()";
                    for (int c = 0; c < ports; c++)
                    {
                        blocks += ",PAUSE0,0,0";
                    }
                    blocks += ")))))";

                    m_ClockSystem.SetSequence(blocks);
                }
            }
            else if (system == "Hs")
            {
                {
                    // The "Hs" name loads the HS data sequence even in the single-HS
                    // configuration, where "HsData" throws.
                    int ports = m_HsDataSystem.GetNumberOfDataPorts();

                    string blocks;
                    blocks = "(3.0,\"\",(LOOP5,1,INF,\"00\",(SEQ,(BLOCK,0,512,0,\"00\",()";
                    for (int c = 0; c < ports; c++)
                    {
                        blocks += ",PAUSE0,0,0";
                    }
                    blocks += "),\"\",(LOOP4,0,4000,\"00\",(BLOCK,0,512,0,\"00\",()";
                    for (int c = 0; c < ports; c++)
                    {
                        blocks += ",PAUSE0,0,0";
                    }
                    blocks += ")))))";

                    m_HsDataSystem.SetSequence(blocks);
                }

                // The clock half runs only when a separate clock system exists.
                if (!SingleHsSystem)
                {
                    {
                        int ports = m_ClockSystem.GetNumberOfDataPorts();

                        string blocks;
                        blocks = "(3.0,\"\",(LOOP5,1,INF,\"00\",(SEQ,(BLOCK,0,512,0,\"00\",()";
                        for (int c = 0; c < ports; c++)
                        {
                            blocks += ",PAUSE0,0,0";
                        }
                        blocks += "),\"\",(LOOP4,0,4000,\"00\",(BLOCK,0,512,0,\"00\",()";
                        for (int c = 0; c < ports; c++)
                        {
                            blocks += ",PAUSE0,0,0";
                        }
                        blocks += ")))))";

                        m_ClockSystem.SetSequence(blocks);
                    }
                }
            }
        }

        /// <summary>
        /// Enables or disables LP data outputs from a specifier. "All" toggles every LP port. "All"
        /// plus a suffix d, + or - picks the whole port, the Normal connector pair or the
        /// Complement connector pair. Otherwise the text is a comma-separated list: items starting
        /// with "c" act on ports 1 through BusLayout.ActiveBusses, and items like "d2+" act on one
        /// port. Unknown prefixes or suffixes are ignored without error.
        /// </summary>
        public virtual void SetOutputs(string ports, bool enable)
        {

            int numberOfLpPorts = m_LpDataSystem.GetNumberOfDataPorts();

            // These are the connector indices of the two outputs per port: 1 and 2 by default, 2
            // and 4 when a switch is present.
            int[] posAndNegPorts = { 1, 2 };
            if (m_SwitchAvailable)
            {
                posAndNegPorts[0] = 2;
                posAndNegPorts[1] = 4;
            }

            if (ports == "All")
            {
                // LP port numbers are 1-based, hence i + 1.
                for (int i = 0; i < numberOfLpPorts; i++)
                {
                    m_LpDataSystem.SetOutputState(i + 1, enable);
                }
            }
            else if (ports.StartsWith("All"))
            {
                // Substring(3) strips "All", so "All+" yields "+" and "Alld" behaves like plain
                // "All".
                switch (ports.Substring(3))
                {
                    case "d":
                        {
                            for (int i = 0; i < numberOfLpPorts; i++)
                            {
                                m_LpDataSystem.SetOutputState(i + 1, enable);
                            }
                            break;
                        }
                    case "+":
                        {
                            for (int i = 0; i < numberOfLpPorts; i++)
                            {
                                m_LpDataSystem.SetOutputState(i + 1, posAndNegPorts[0], ConnectorE.Normal, enable);
                                m_LpDataSystem.SetOutputState(i + 1, posAndNegPorts[1], ConnectorE.Normal, enable);
                            }
                            break;
                        }
                    case "-":
                        {
                            for (int i = 0; i < numberOfLpPorts; i++)
                            {
                                m_LpDataSystem.SetOutputState(i + 1, posAndNegPorts[0], ConnectorE.Complement, enable);
                                m_LpDataSystem.SetOutputState(i + 1, posAndNegPorts[1], ConnectorE.Complement, enable);
                            }
                            break;
                        }
                }
            }
            else
            {
                // For example "c+,d1-" gives two items handled in turn. Items are not trimmed, so
                // " d1-" starts with a space and matches neither branch.
                string[] checkPorts = ports.Split(',');

                foreach (string checkPort in checkPorts)
                {
                    if (checkPort.StartsWith("c"))
                    {
                        switch (checkPort.Substring(1))
                        {
                            case "d":
                                {
                                    for (int i = 1; i <= BusLayout.ActiveBusses; i++)
                                    {
                                        m_LpDataSystem.SetOutputState(i, enable);
                                    }
                                    break;
                                }
                            case "+":
                                {
                                    for (int i = 1; i <= BusLayout.ActiveBusses; i++)
                                    {
                                        m_LpDataSystem.SetOutputState(i, posAndNegPorts[0], ConnectorE.Normal, enable);
                                        m_LpDataSystem.SetOutputState(i, posAndNegPorts[1], ConnectorE.Normal, enable);
                                    }
                                    break;
                                }
                            case "-":
                                {
                                    for (int i = 1; i <= BusLayout.ActiveBusses; i++)
                                    {
                                        m_LpDataSystem.SetOutputState(i, posAndNegPorts[0], ConnectorE.Complement, enable);
                                        m_LpDataSystem.SetOutputState(i, posAndNegPorts[1], ConnectorE.Complement, enable);
                                    }
                                    break;
                                }
                        }
                    }
                    else if (checkPort.StartsWith("d"))
                    {
                        // Only the single character after "d" is parsed. "d12+" reads lane 1 with
                        // suffix "2+", which matches no case. A non-digit there makes int.Parse
                        // throw FormatException, and a bare "d" makes Substring throw
                        // ArgumentOutOfRangeException.
                        int port = int.Parse(checkPort.Substring(1, 1));

                        // Lanes 0 to 3 are handled; higher lane numbers are passed over silently.
                        if (port < 4)
                        {
                            // A lane maps to LP port lane + 2, so "d0+" targets port 2 and "d3+"
                            // targets port 5.
                            port = port + 2;
                            switch (checkPort.Substring(2))
                            {
                                case "d":
                                    {
                                        m_LpDataSystem.SetOutputState(port, enable);
                                        break;
                                    }
                                case "+":
                                    {
                                        m_LpDataSystem.SetOutputState(port, posAndNegPorts[0], ConnectorE.Normal, enable);
                                        m_LpDataSystem.SetOutputState(port, posAndNegPorts[1], ConnectorE.Normal, enable);
                                        break;
                                    }
                                case "-":
                                    {
                                        m_LpDataSystem.SetOutputState(port, posAndNegPorts[0], ConnectorE.Complement, enable);
                                        m_LpDataSystem.SetOutputState(port, posAndNegPorts[1], ConnectorE.Complement, enable);
                                        break;
                                    }
                            }
                        }
                    }
                }
            }

            // After any specifier, with a switch present, connector 1 is turned on regardless of
            // enable. This applies to port 1 and to the port after the active busses, or to port 2
            // when only one bus is active. With ActiveBusses = 2, ports 1 and 3 are set.
            if (m_SwitchAvailable)
            {
                m_LpDataSystem.SetOutputState(1, 1, true);

                if (BusLayout.ActiveBusses > 1)
                {
                    m_LpDataSystem.SetOutputState(BusLayout.ActiveBusses + 1, 1, true);
                }
                else
                {
                    m_LpDataSystem.SetOutputState(2, 1, true); // Sync Clock Port
                }
            }
        }

        /// <summary>
        /// Sets the polarity of connector 2 for the tested channel only. For the clock, ports 1
        /// through ActiveBusses on the clock system are set. Data lane n sets HS data port n + 1,
        /// shifted by one more in the single-HS configuration, so Data0 goes to port 2 there. Any
        /// other channel value changes nothing.
        /// </summary>
        protected void SetOutputPolarity(bool normal)
        {
            // This offset is 1 in the single-HS configuration and 0 otherwise. It is added to
            // every data port number below.
            int additionalConnectedCh = 0;

            if (SingleHsSystem)
            {
                additionalConnectedCh++;
            }

            if (m_TestedChannel == MipiChannelE.Clock)
            {
                for (int i = 1; i <= BusLayout.ActiveBusses; i++)
                {
                    m_ClockSystem.SetOutputPolarity(i, 2, normal);
                }
            }
            else if (m_TestedChannel == MipiChannelE.Data0)
            {
                m_HsDataSystem.SetOutputPolarity(1 + additionalConnectedCh, 2, normal);
            }
            else if (m_TestedChannel == MipiChannelE.Data1)
            {
                m_HsDataSystem.SetOutputPolarity(2 + additionalConnectedCh, 2, normal);
            }
            else if (m_TestedChannel == MipiChannelE.Data2)
            {
                m_HsDataSystem.SetOutputPolarity(3 + additionalConnectedCh, 2, normal);
            }
            else if (m_TestedChannel == MipiChannelE.Data3)
            {
                m_HsDataSystem.SetOutputPolarity(4 + additionalConnectedCh, 2, normal);
            }
            else if (m_TestedChannel == MipiChannelE.Data4)
            {
                m_HsDataSystem.SetOutputPolarity(5 + additionalConnectedCh, 2, normal);
            }
            else if (m_TestedChannel == MipiChannelE.Data5)
            {
                m_HsDataSystem.SetOutputPolarity(6 + additionalConnectedCh, 2, normal);
            }
            else if (m_TestedChannel == MipiChannelE.Data6)
            {
                m_HsDataSystem.SetOutputPolarity(7 + additionalConnectedCh, 2, normal);
            }
            else if (m_TestedChannel == MipiChannelE.Data7)
            {
                m_HsDataSystem.SetOutputPolarity(8 + additionalConnectedCh, 2, normal);
            }
        }

        /// <summary>
        /// Translates the tested channel into a SetOutputs specifier for its Normal connector pair;
        /// for example Data2 becomes "d2+", which SetOutputs maps to LP port 4. For Data4 to Data7,
        /// the lane check in SetOutputs passes over the item, so only the switch-port step there
        /// takes effect.
        /// </summary>
        public void SetOutputState(bool state)
        {
            if (m_TestedChannel == MipiChannelE.Clock)
            {
                SetOutputs("c+", state);
            }
            else if (m_TestedChannel == MipiChannelE.Data0)
            {
                SetOutputs("d0+", state);
            }
            else if (m_TestedChannel == MipiChannelE.Data1)
            {
                SetOutputs("d1+", state);
            }
            else if (m_TestedChannel == MipiChannelE.Data2)
            {
                SetOutputs("d2+", state);
            }
            else if (m_TestedChannel == MipiChannelE.Data3)
            {
                SetOutputs("d3+", state);
            }
            else if (m_TestedChannel == MipiChannelE.Data4)
            {
                SetOutputs("d4+", state);
            }
            else if (m_TestedChannel == MipiChannelE.Data5)
            {
                SetOutputs("d5+", state);
            }
            else if (m_TestedChannel == MipiChannelE.Data6)
            {
                SetOutputs("d6+", state);
            }
            else if (m_TestedChannel == MipiChannelE.Data7)
            {
                SetOutputs("d7+", state);
            }
        }

        public delegate void ProgressEventHandler(object sender, ProgressStatusArg status);

        /// <summary>
        /// Raised through FireReconnect; UploadPattern raises it whenever the upload worker has not
        /// reported a result within its wait budget.
        /// </summary>
        public event EventHandler Reconnect;
        public void FireReconnect()
        {
            // With no subscriber the call does nothing.
            if (Reconnect != null)
            {
                Reconnect(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Runs the upload on a worker thread and waits for it with up to 20 joins of 10 seconds
        /// each, about 200 seconds, logging "Waiting..." after each timeout. If the worker still
        /// has not reported, it raises Reconnect, tries to suspend the stalled thread, clears
        /// m_ErrorOccured and makes one more attempt with a fresh thread and the same budget.
        /// Returns true only when a worker set the flag to 1.
        /// </summary>
        public bool UploadPattern()
        {
            // The flag is reset before starting, so a result left over from an earlier call cannot
            // be read as this upload's outcome.
            m_SetupSystemSuccessful = 0;

            Thread uploadPatternThread = null;
            uploadPatternThread = new Thread(new ThreadStart(UploadPatternThreadStart));
            uploadPatternThread.Name = "Upload Pattern";
            // The worker takes the caller's culture, so any culture-dependent formatting it does
            // matches the calling thread.
            uploadPatternThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            uploadPatternThread.Start();

            int times = 0;

            // The loop ends on the first successful join or after 20 timeouts, whichever comes
            // first.
            while (uploadPatternThread != null && times < 20)
            {
                // Join returns true once the worker has ended, either normally or after its catch
                // block recorded -1.
                bool joinSuccessfull = uploadPatternThread.Join(10 * 1000);
                if (joinSuccessfull)
                {
                    break;
                }
                else
                {
                    VFLog2.Instance.Log(VFLogSeverityTypeE.Info, "Waiting...");
                }

                times++;
            }

            // Only a stalled worker triggers the retry. A worker that failed with an exception
            // (-1) falls through and the method returns false.
            if (m_SetupSystemSuccessful == 0)
            {
                VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Restart pattern upload");

                FireReconnect();
                // Any exception from Suspend is swallowed so the retry still proceeds.
                try
                {
                    uploadPatternThread.Suspend();
                }
                catch (Exception)
                {
                }

                m_ErrorOccured = false;

                // A new thread is needed because a Thread object cannot be started twice.
                uploadPatternThread = new Thread(new ThreadStart(UploadPatternThreadStart));
                uploadPatternThread.Name = "Upload Pattern";
                uploadPatternThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
                uploadPatternThread.Start();

                // The second attempt gets a fresh budget of 20 joins.
                times = 0;

                while (uploadPatternThread != null && times < 20)
                {
                    bool joinSuccessfull = uploadPatternThread.Join(10 * 1000);
                    if (joinSuccessfull)
                    {
                        break;
                    }
                    else
                    {
                        VFLog2.Instance.Log(VFLogSeverityTypeE.Info, "Waiting...");
                    }

                    times++;
                }

                // A second stall is final: Reconnect is raised again and the method returns false.
                if (m_SetupSystemSuccessful == 0)
                {
                    FireReconnect();
                    try
                    {
                        uploadPatternThread.Suspend();
                    }
                    catch (Exception)
                    {
                    }

                    VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Could not upload pattern.");
                    return false;
                }
            }

            // This is reached when a worker finished in either attempt; a recorded -1 yields
            // false.
            return m_SetupSystemSuccessful == 1;
        }

        private void UploadPatternThreadStart()
        {
            try
            {
                Stop();
                StoreSequence("@ParBERT");

                m_SetupSystemSuccessful = 1;
            }
            catch (Exception ex)
            {
                VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Could not upload pattern. " + ex.Message);
                m_SetupSystemSuccessful = -1;
            }
        }

        /// <summary>
        /// Builds an HS sequence shaped like the low-level ones. In the first segment, the entry at
        /// loop index portToSet is PAUSE1 and every other entry is PAUSE0; the second segment is
        /// all PAUSE0. portToSet is the channel's numeric value plus 1, plus one more in the
        /// single-HS configuration. For a channel with value 1 on 4 ports in the separate-clock
        /// configuration, portToSet is 2 and the entries read PAUSE0, PAUSE0, PAUSE1, PAUSE0. If
        /// portToSet is not below the port count, no PAUSE1 appears.
        /// </summary>
        private string SetStepHs(MipiChannelE channel)
        {
            string seq;

            seq = "(3.0,\"\",(LOOP5,1,INF,\"00\",(SEQ,(BLOCK,0,512,0,\"00\",()";
            int numberOfHsPorts = m_HsDataSystem.GetNumberOfDataPorts();
            int portToSet = (int)channel + 1;

            if (SingleHsSystem)
            {
                portToSet++;
            }

            for (int i = 0; i < numberOfHsPorts; i++)
            {
                if (i == portToSet)
                {
                    seq = seq + ",PAUSE1,0,0";
                }
                else
                {
                    seq = seq + ",PAUSE0,0,0";
                }
            }

            // This join carries a tab before the closing parenthesis, unlike the strings in
            // SetOutputsToLowLevel.
            seq = seq + "\t),\"\",(LOOP4,0,4000,\"00\",(BLOCK,0,512,0,\"00\",()";

            for (int i = 0; i < numberOfHsPorts; i++)
            {
                seq = seq + ",PAUSE0,0,0";
            }

            seq = seq + ")))))";

            return seq;
        }

        /// <summary>
        /// Same construction as SetStepHs, but with the LP port count and no single-HS shift.
        /// </summary>
        private string SetStepLp(MipiChannelE channel)
        {
            string seq;

            seq = "(3.0,\"\",(LOOP5,1,INF,\"00\",(SEQ,(BLOCK,0,512,0,\"00\",()";
            int numberOfHsPorts = m_LpDataSystem.GetNumberOfDataPorts();
            int portToSet = (int)channel + 1;

            for (int i = 0; i < numberOfHsPorts; i++)
            {
                if (i == portToSet)
                {
                    seq = seq + ",PAUSE1,0,0";
                }
                else
                {
                    seq = seq + ",PAUSE0,0,0";
                }
            }

            seq = seq + "\t),\"\",(LOOP4,0,4000,\"00\",(BLOCK,0,512,0,\"00\",()";

            for (int i = 0; i < numberOfHsPorts; i++)
            {
                seq = seq + ",PAUSE0,0,0";
            }

            seq = seq + ")))))";

            return seq;
        }

        /// <summary>
        /// Chooses where the step sequence goes. With hsData false, the LP system gets SetStepLp.
        /// For the clock in the single-HS configuration, the clock system gets a fixed one-port
        /// string with PAUSE1 in its first segment. Every other HS case, including the clock in the
        /// separate-clock configuration, loads SetStepHs into the HS data system.
        /// </summary>
        public void SetStep(MipiChannelE channel, bool hsData)
        {
            if (hsData)
            {
                if (channel == MipiChannelE.Clock)
                {
                    if (SingleHsSystem)
                    {
                        m_ClockSystem.SetSequence("(3.0,\"\",(LOOP5,1,INF,\"00\",(SEQ,(BLOCK,0,512,0,\"00\",(),PAUSE1,0,0),\"\",(LOOP4,0,4000,\"00\",(BLOCK,0,512,0,\"00\",(),PAUSE0,0,0)))))");
                    }
                    else
                    {
                        m_HsDataSystem.SetSequence(SetStepHs(channel));
                    }
                }
                else
                {
                    m_HsDataSystem.SetSequence(SetStepHs(channel));
                }
            }
            else
            {
                m_LpDataSystem.SetSequence(SetStepLp(channel));
            }
        }

        /// <summary>
        /// Forwards size and preZero unchanged, with 2 as the third argument for HS systems and 4
        /// for LP. In HS mode, "All" programs both the clock and HS data systems, any name
        /// beginning with "Data" programs HS data, and other names do nothing. LP mode ignores the
        /// channel name.
        /// </summary>
        public void SetStepPattern(string channel, bool hsData, int size, int preZero)
        {
            if (hsData)
            {
                if (channel == "All")
                {
                    m_ClockSystem.SetStepPattern(size, preZero, 2, null, "Step");
                    m_HsDataSystem.SetStepPattern(size, preZero, 2, null, "Step");
                }
                else if (channel == "Clock")
                {
                    m_ClockSystem.SetStepPattern(size, preZero, 2, null, "Step");
                }
                else if (channel.StartsWith("Data"))
                {
                    m_HsDataSystem.SetStepPattern(size, preZero, 2, null, "Step");
                }
            }
            else
            {
                m_LpDataSystem.SetStepPattern(size, preZero, 4, null, "Step");
            }
        }

        /// <summary>
        /// Every path passes 10 to SetPrbs. In the _2G5 configuration, the clock and HS data
        /// systems are chosen by name. Without a switch, connector 2 polarity is then set to false
        /// on clock port 1 and on every HS data port. In other configurations the clock system is
        /// never touched, and all three names program the HS data system the same way.
        /// </summary>
        public void SetPrbs(string channel, bool hsData)
        {
            if (hsData)
            {
                if (Configuration == MipiParBERTConfigE._2G5)
                {
                    if (channel == "All")
                    {
                        m_ClockSystem.SetPrbs(10);

                        if (!m_SwitchAvailable)
                        {
                            m_ClockSystem.SetOutputPolarity(1, 2, false);
                        }

                        m_HsDataSystem.SetPrbs(10);

                        if (!m_SwitchAvailable)
                        {
                            for (int i = 1; i <= m_HsDataSystem.GetNumberOfDataPorts(); i++)
                            {
                                m_HsDataSystem.SetOutputPolarity(i, 2, false);
                            }
                        }
                    }
                    else if (channel == "Clock")
                    {
                        m_ClockSystem.SetPrbs(10);

                        if (!m_SwitchAvailable)
                        {
                            m_ClockSystem.SetOutputPolarity(1, 2, false);
                        }
                    }
                    else if (channel.StartsWith("Data"))
                    {
                        m_HsDataSystem.SetPrbs(10);

                        if (!m_SwitchAvailable)
                        {
                            for (int i = 1; i <= m_HsDataSystem.GetNumberOfDataPorts(); i++)
                            {
                                m_HsDataSystem.SetOutputPolarity(i, 2, false);
                            }
                        }
                    }
                }
                else
                {
                    if (channel == "All")
                    {
                        m_HsDataSystem.SetPrbs(10);

                        // HighSpeed3 never gets this inversion here.
                        if (!m_SwitchAvailable)
                        {
                            if (m_HsDataSystem.SpeedClass != BertSpeedClassE.HighSpeed3)
                            {
                                for (int i = 1; i <= m_HsDataSystem.GetNumberOfDataPorts(); i++)
                                {
                                    m_HsDataSystem.SetOutputPolarity(i, 2, false);
                                }
                            }
                        }
                    }
                    else if (channel == "Clock")
                    {
                        // In this branch "Clock" programs m_HsDataSystem, not m_ClockSystem.
                        m_HsDataSystem.SetPrbs(10);

                        if (!m_SwitchAvailable)
                        {
                            if (m_HsDataSystem.SpeedClass != BertSpeedClassE.HighSpeed3)
                            {
                                for (int i = 1; i <= m_HsDataSystem.GetNumberOfDataPorts(); i++)
                                {
                                    m_HsDataSystem.SetOutputPolarity(i, 2, false);
                                }
                            }
                        }
                    }
                    else if (channel.StartsWith("Data"))
                    {
                        m_HsDataSystem.SetPrbs(10);

                        if (!m_SwitchAvailable)
                        {
                            if (m_HsDataSystem.SpeedClass != BertSpeedClassE.HighSpeed3)
                            {
                                for (int i = 1; i <= m_HsDataSystem.GetNumberOfDataPorts(); i++)
                                {
                                    m_HsDataSystem.SetOutputPolarity(i, 2, false);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // For LP data the channel name is not consulted.
                m_LpDataSystem.SetPrbs(10);
            }
        }

        /// <summary>
        /// Throws NotImplementedException in AWG mode before any hardware call.
        /// </summary>
        public void SetLPChannelAddRiseTime(int port, double time)
        {
            if (m_AwgMode)
            {
                throw new NotImplementedException();
            }

            // Configuration LP only has High-Low Channels:
            // HL (index = 2)
            m_LpDataSystem.SetChannelAddRiseTime(2, time);
        }

        /// <summary>
        /// Throws in AWG mode. Both branches assign BertStartModeE.STAR_Amp: the _3G configuration
        /// sets it on the HS data system alone, and any other configuration sets it on both the HS
        /// data and clock systems.
        /// </summary>
        public void SetParBertStartMode(BertStartModeE bertStartModeE)
        {
            if (m_AwgMode)
            {
                throw new NotImplementedException();
            }

            if (Configuration == MipiParBERTConfigE._3G)
            {
                m_HsDataSystem.StartMode = BertStartModeE.STAR_Amp;
            }
            else
            {
                m_HsDataSystem.StartMode = BertStartModeE.STAR_Amp;
                m_ClockSystem.StartMode = BertStartModeE.STAR_Amp;
            }
        }
    }
}
