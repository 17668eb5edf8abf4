/*
 * Reads bit and error counts from a logic analyzer wrapped by VFAg16900A, which also loads setup
 * files and runs a reset on its generator. Connect only records the directory holding the setup
 * files, Init loads the file named after the test mode into the analyzer, and Start and Stop run
 * and halt it around the read in GetCounter. Loading a setup and resetting the device each pause
 * for LAWaitTime seconds so the analyzer can settle.
 */
using System;
using System.Threading;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.VFAg16900AServer;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{    
    public class MipiPpiBerReader : IBerReader
    {
        private double m_LaWaitTime;
        private VFAg16900A m_LogicAnalyzer;

        private String m_LogicAnalyzerSetupFile = "";
        private String m_LogicAnalyzerSetupFilePath = "";

        protected double m_BitsPerFrame = -1;
        protected double m_CountedBitsPerFrame = -1;

        public MipiPpiBerReader(VFAg16900A logicAnalyzer)
        {           
            m_LogicAnalyzer = logicAnalyzer;
        }

        /// <summary>
        /// Given in seconds; Init and ResetDut multiply by 1000 and truncate to whole milliseconds,
        /// so 2.5 gives Thread.Sleep(2500) and the default 0 gives no pause.
        /// </summary>
        public double LAWaitTime
        {
            set { m_LaWaitTime = value; }
        }

        public void Connect(String address)
        {
            m_LogicAnalyzerSetupFilePath = address;

            // Every name built by Init ends in "Setup.ala", so this value never matches one and
            // the next Init loads its setup file even for the mode loaded before.
            m_LogicAnalyzerSetupFile = "unknown";
        }

        public void Disconnect()
        {

        }

        public void Init(String mode)
        {
            // For mode "HS" this is "HSSetup.ala", loaded from the directory given to Connect;
            // asking for the same mode again skips both the load and the wait.
            string modeSetup = mode + "Setup.ala";
            if (modeSetup != m_LogicAnalyzerSetupFile)
            {
                m_LogicAnalyzer.LoadConfigFromLA(m_LogicAnalyzerSetupFilePath + "\\" + modeSetup);
                m_LogicAnalyzerSetupFile = modeSetup;
                Thread.Sleep((int)(m_LaWaitTime*1000));
            }
        }

        public void ResetDut()
        {
            m_LogicAnalyzer.RunGenerator(RunModeE.Reset);

            Thread.Sleep((int)(m_LaWaitTime*1000));
        }

        public void Start()
        {
            m_LogicAnalyzer.Run();
        }

        public void Stop()
        {
            m_LogicAnalyzer.Stop();
        }


        public void GetCounter(out double bitCounter, out double errorCounter)
        {
            int[] res = m_LogicAnalyzer.GetCounters();

            if (res == null)
            {
                //this is a workaround to tell the BerTestStep that the logic analyzer does not have anything (stop failed)
                bitCounter = -2;
                errorCounter = 0;
                return;
            }
            // Anything other than exactly two entries, bit count then error count, is treated as a
            // failed read.
            if (res.GetLength(0) != 2)
            {
                throw new VFInstrumentException("Could not read the error counters from Logic Analyzer");
            }

            bitCounter = res[0];

            errorCounter = res[1];
        }

        public Boolean GetReadCounterWithoutStopSupported()
        {
            return false;
        }

        public double BitsPerFrame
        {
            get
            {
                return m_BitsPerFrame;
            }
            set
            {
                m_BitsPerFrame = value;
            }
        }

        public double CountedBitsPerFrame
        {
            get
            {
                return m_CountedBitsPerFrame;
            }
            set
            {
                m_CountedBitsPerFrame = value;
            }
        }
    }
}
