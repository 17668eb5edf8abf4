/*
 * Holds the limits a pattern script must meet for a target instrument: loop nesting and counts,
 * sequence step limits, block length granularity and minimums, channel memory, and a per-channel
 * electrical idle method. A new instance sets no practical limit (int.MaxValue, or 1 for sizes,
 * with one channel idling by repeating the last bit); the Load methods replace the whole set with
 * one instrument's values. The idle-method list holds one entry per channel, and
 * TotalNumberOfGenerators is derived from it, counting an extra generator for each channel whose
 * idle method needs one.
 */
using System;
using System.Linq;
using System.Collections.Generic;


namespace TelbeRen.ValiFrame.Instruments
{
    public class ScriptConstraints
    {
        private int m_MaxLoopLevels;
        private bool m_OuterInfiniteLoopCountsAsLoopLevel;
        private bool m_SequencedAnalyzer;
        private int m_MaxLoopCount;
        private int m_MaxSequenceSteps;
        private int m_MaxSequenceStepsPlusLoops;
        private int m_NumberOfChannels;
        /// <summary>
        /// Derived value with no setter; only UpdateTotalNumberOfGenerators writes it.
        /// </summary>
        private int m_TotalNumberOfGenerators;
        private int m_BlockLengthGranularity;
        private int m_MinBlockLength;
        private int m_MinBlockLengthWithLoop;
        private int m_ChannelMemorySize;
        private bool m_GeneratorCanUnrollInfiniteLoops;
        private bool m_AllowM8000Macros;
        /// <summary>
        /// Never empty: the constructor seeds one entry and every path that changes its length sets
        /// it to a channel count of at least 1.
        /// </summary>
        private List<ElectricalIdleMethodE> m_ElectricalIdleMethods;
        private bool m_UseRefClockBlock;


        public int MaxLoopLevels
        {
            get { return m_MaxLoopLevels; }
            set { m_MaxLoopLevels = value; }
        }

        public bool OuterInfiniteLoopCountsAsLoopLevel
        {
            get { return m_OuterInfiniteLoopCountsAsLoopLevel; }
            set { m_OuterInfiniteLoopCountsAsLoopLevel = value; }
        }

        public bool SequencedAnalyzer
        {
            get { return m_SequencedAnalyzer; }
            set { m_SequencedAnalyzer = value; }
        }

        public int MaxLoopCount
        {
            get { return m_MaxLoopCount; }
            // This and the other size setters reject values below one with ArgumentException,
            // leaving the old value in place.
            set { if (value < 1) throw new ArgumentException(); m_MaxLoopCount = value; }
        }

        public int MaxSequenceSteps
        {
            get { return m_MaxSequenceSteps; }
            set { if (value < 1) throw new ArgumentException(); m_MaxSequenceSteps = value; }
        }

        public int MaxSequenceStepsPlusLoops
        {
            get { return m_MaxSequenceStepsPlusLoops; }
            set { if (value < 1) throw new ArgumentException(); m_MaxSequenceStepsPlusLoops = value; }
        }

        public int NumberOfChannels
        {
            get { return m_NumberOfChannels; }
            set
            {
                if (value < 1)
                    throw new ArgumentException();

                m_NumberOfChannels = value;

                // Shrinking drops trailing entries; growing repeats the last entry, which exists
                // because the count was at least 1. Example: two channels [ChannelAdd, GateOne]
                // grown to four become [ChannelAdd, GateOne, GateOne, GateOne].
                // TotalNumberOfGenerators is recomputed only by the idle-method setters and the
                // Load methods, not here.
                while (m_ElectricalIdleMethods.Count > m_NumberOfChannels)
                    m_ElectricalIdleMethods.RemoveAt(m_ElectricalIdleMethods.Count - 1);

                while (m_ElectricalIdleMethods.Count < m_NumberOfChannels)
                    m_ElectricalIdleMethods.Add(m_ElectricalIdleMethods[m_ElectricalIdleMethods.Count - 1]);
            }
        }

        public int TotalNumberOfGenerators
        {
            get { return m_TotalNumberOfGenerators; }
        }

        /// <summary>
        /// The getter returns a new array, so changing it does not affect the stored list; the
        /// setter copies entry by entry and needs exactly one entry per channel.
        /// </summary>
        public ElectricalIdleMethodE[] ElectricalIdleMethods
        {
            get { return m_ElectricalIdleMethods.ToArray(); }
            set
            {
                if (value.Length != m_NumberOfChannels)
                    throw new ArgumentException();

                for (int i = 0; i < m_NumberOfChannels; i++)
                    m_ElectricalIdleMethods[i] = value[i];
                UpdateTotalNumberOfGenerators();
            }
        }

        /// <summary>
        /// Write-only: assigns the same idle method to every channel, then recomputes the generator
        /// total.
        /// </summary>
        public ElectricalIdleMethodE ElectricalIdleMethod
        {
            set
            {
                for (int i = 0; i < m_NumberOfChannels; i++)
                    m_ElectricalIdleMethods[i] = value;
                UpdateTotalNumberOfGenerators();
            }
        }

        public int BlockLengthGranularity
        {
            get { return m_BlockLengthGranularity; }
            set { if (value < 1) throw new ArgumentException(); m_BlockLengthGranularity = value; }
        }

        public int MinBlockLength
        {
            get { return m_MinBlockLength; }
            set { if (value < 1) throw new ArgumentException(); m_MinBlockLength = value; }
        }

        public int MinBlockLengthWithLoop
        {
            get { return m_MinBlockLengthWithLoop; }
            set { if (value < 1) throw new ArgumentException(); m_MinBlockLengthWithLoop = value; }
        }

        public int ChannelMemorySize
        {
            get { return m_ChannelMemorySize; }
            set { if (value < 1) throw new ArgumentException(); m_ChannelMemorySize = value; }
        }

        public bool GeneratorCanUnrollInfiniteLoops
        {
            get { return m_GeneratorCanUnrollInfiniteLoops; }
            set { m_GeneratorCanUnrollInfiniteLoops = value; }
        }

        public bool AllowM8000Macros
        {
            get { return m_AllowM8000Macros; }
            set { m_AllowM8000Macros = value; }
        }

        public bool UseRefClockBlock
        {
            get { return m_UseRefClockBlock; }
            set { m_UseRefClockBlock = value; }
        }


        /// <summary>
        /// Defaults describe an unconstrained target; the single RepeatLastBit entry gives a total
        /// of one generator.
        /// </summary>
        public ScriptConstraints()
        {
            m_MaxLoopLevels = int.MaxValue;
            m_OuterInfiniteLoopCountsAsLoopLevel = false;
            m_SequencedAnalyzer = true;
            m_MaxLoopCount = int.MaxValue;
            m_MaxSequenceSteps = int.MaxValue;
            m_MaxSequenceStepsPlusLoops = int.MaxValue;
            m_NumberOfChannels = 1;
            m_BlockLengthGranularity = 1;
            m_MinBlockLength = 1;
            m_MinBlockLengthWithLoop = 1;
            m_ChannelMemorySize = int.MaxValue;
            m_GeneratorCanUnrollInfiniteLoops = true;
            m_ElectricalIdleMethods = new List<ElectricalIdleMethodE>();
            m_ElectricalIdleMethods.Add(ElectricalIdleMethodE.RepeatLastBit);
            m_AllowM8000Macros = false;
            m_UseRefClockBlock = false;
            UpdateTotalNumberOfGenerators();
        }


        /// <summary>
        /// Starts from one generator per channel and adds one for each channel whose idle method is
        /// ChannelAdd, ChannelAddCrossover, GateOne, GateZero or DualHalfRateClock. Example: three
        /// channels with ChannelAdd, RepeatLastBit and GateZero give 3 + 2 = 5.
        /// </summary>
        private void UpdateTotalNumberOfGenerators()
        {
            m_TotalNumberOfGenerators = m_NumberOfChannels;

            foreach (ElectricalIdleMethodE eim in m_ElectricalIdleMethods)
            {
                if ((eim == ElectricalIdleMethodE.ChannelAdd) ||
                    (eim == ElectricalIdleMethodE.ChannelAddCrossover) ||
                    (eim == ElectricalIdleMethodE.GateOne) ||
                    (eim == ElectricalIdleMethodE.GateZero) ||
                    (eim == ElectricalIdleMethodE.DualHalfRateClock))
                {
                    m_TotalNumberOfGenerators++;
                }
            }
        }


        /// <summary>
        /// Both arguments are checked before any field changes, so a rejected call leaves the
        /// previous constraints intact; M8000Idle is refused. Every channel gets the same idle
        /// method.
        /// </summary>
        public void LoadJBertConstraints(int dataChannels, ElectricalIdleMethodE electricalIdleMethod)
        {
            if (dataChannels < 1) throw new ArgumentException("Minimum of one channel is required");
            if (electricalIdleMethod == ElectricalIdleMethodE.M8000Idle) throw new ArgumentException("J-BERT has no electrical idle feature");

            m_MaxLoopLevels = 1;    // also prohibits 0 repetitions; 1 loop level can still simulate 1 rep using infinite generation length
            m_OuterInfiniteLoopCountsAsLoopLevel = false;
            m_SequencedAnalyzer = false;
            m_MaxLoopCount = 1024 * 1024 + 1;   // we can go to the max of 64 MPattern with a single loop
            m_MaxSequenceSteps = 120;   // important with sequence data for real-time synchronous analysis
            m_MaxSequenceStepsPlusLoops = int.MaxValue;
            m_NumberOfChannels = dataChannels;
            m_BlockLengthGranularity = 512;
            m_MinBlockLength = 512;
            m_MinBlockLengthWithLoop = 512;
            m_ChannelMemorySize = 32 * 1024 * 1024; // 64 MPatterns (4M firmware) or 512 MPatterns max
            m_GeneratorCanUnrollInfiniteLoops = true;
            m_ElectricalIdleMethods.Clear();
            for (int i = 0; i < m_NumberOfChannels; i++)
                m_ElectricalIdleMethods.Add(electricalIdleMethod);
            m_AllowM8000Macros = false;
            m_UseRefClockBlock = false;
            UpdateTotalNumberOfGenerators();
        }


        /// <summary>
        /// Picks the smallest granularity for the bit rate: 32 up to 1.35e9, doubling the
        /// granularity each time the rate exceeds the doubled limit. Example: 5e9 exceeds 1.35e9
        /// and 2.7e9 but not 5.4e9, giving 128. A rate above 21.6e9 reaches 1024, which the
        /// overload rejects; a rate of zero or below falls back to 512.
        /// </summary>
        public void LoadParBert7GConstraints(int dataChannels, double dataBitRate, ElectricalIdleMethodE electricalIdleMethod)
        {
            int granularity;
            if (dataBitRate > 0)
            {
                // Select the minimum granularity depending on bit rate
                double maxRateAtStep = 1.35e9;
                granularity = 32;
                while (dataBitRate > maxRateAtStep)
                {
                    maxRateAtStep *= 2;
                    granularity *= 2;
                }
            }
            else
                granularity = 512;

            LoadParBert7GConstraints(dataChannels, electricalIdleMethod, granularity);
        }


        /// <summary>
        /// Only granularities 32, 64, 128, 256 and 512 are accepted; any other value throws before
        /// a field is touched.
        /// </summary>
        public void LoadParBert7GConstraints(int dataChannels, ElectricalIdleMethodE electricalIdleMethod, int granularity)
        {
            if (dataChannels < 1) throw new ArgumentException("Minimum of one channel is required");
            if (electricalIdleMethod == ElectricalIdleMethodE.M8000Idle) throw new ArgumentException("ParBERT has no electrical idle feature");

            switch (granularity)
            {
                case 32:
                case 64:
                case 128:
                case 256:
                case 512:
                    // The record length grows by 8388288 per 32 of granularity: 128 gives
                    // 33553152, while 512 would give 134212608 and is capped at 67108864. The
                    // product is computed as long and fits in int after the cap.
                    long maxRecordLength = 8388288L * (granularity / 32L);
                    if (maxRecordLength > 67108864L)  // Hard limit to 512 MPatterns
                        maxRecordLength = 67108864L;

                    m_MaxLoopLevels = 5;
                    m_OuterInfiniteLoopCountsAsLoopLevel = true;
                    m_SequencedAnalyzer = false;
                    m_MaxLoopCount = 1024 * 1024;   // 1024 kPatterns is the max raw repetition count
                    m_MaxSequenceSteps = int.MaxValue;
                    m_MaxSequenceStepsPlusLoops = 60;
                    m_NumberOfChannels = dataChannels;
                    m_BlockLengthGranularity = granularity;
                    m_MinBlockLength = granularity;
                    // Here a looped block must be twice the granularity, while an unlooped one
                    // needs only one granularity step.
                    m_MinBlockLengthWithLoop = 2 * granularity;
                    m_ChannelMemorySize = (int)maxRecordLength;
                    m_GeneratorCanUnrollInfiniteLoops = false;  // ParBERT does not allow infinite batch counts in firmware
                    m_ElectricalIdleMethods.Clear();
                    for (int i = 0; i < m_NumberOfChannels; i++)
                        m_ElectricalIdleMethods.Add(electricalIdleMethod);
                    m_AllowM8000Macros = false;
                    m_UseRefClockBlock = false;
                    UpdateTotalNumberOfGenerators();
                    break;
                default:
                    throw new ArgumentException("Invalid ParBERT granularity (" + granularity + "b)");
            }
        }


        /// <summary>
        /// No idle method is refused here, including M8000Idle; only the channel count and the
        /// vector sizes 64, 80, 130 and 132 are checked, and any other size throws before a field
        /// changes. Unlike the ParBERT setup, a block with a loop needs one vector while one
        /// without needs two.
        /// </summary>
        public void LoadM8000Constraints(int dataChannels, ElectricalIdleMethodE electricalIdleMethod, int vectorGranularity)
        {
            if (dataChannels < 1) throw new ArgumentException("Minimum of one channel is required");

            switch (vectorGranularity)
            {
                case 64:
                case 80:
                case 130:
                case 132:
                    m_MaxLoopLevels = 4;
                    m_SequencedAnalyzer = false;
                    m_MaxLoopCount = int.MaxValue;
                    m_MaxSequenceSteps = 500;   // sequence packets of 4k size are used to communicate with M8000
                    m_MaxSequenceStepsPlusLoops = int.MaxValue;
                    m_NumberOfChannels = dataChannels;
                    m_BlockLengthGranularity = vectorGranularity;
                    m_MinBlockLength = 2 * vectorGranularity;
                    m_MinBlockLengthWithLoop = vectorGranularity;
                    // Example: for 80, 2^30 / 80 = 13421772.8, truncated to 13421772 vectors, so
                    // the memory is 1073741760. For 64 the division is exact and the result is
                    // 2^30, still within int range.
                    m_ChannelMemorySize = (int)Math.Truncate(Math.Pow(2, 30) / vectorGranularity) * vectorGranularity;  // 2^30 optimal master memory length rounded down to vector granularity
                    m_GeneratorCanUnrollInfiniteLoops = false;
                    m_ElectricalIdleMethods.Clear();
                    for (int i = 0; i < m_NumberOfChannels; i++)
                        m_ElectricalIdleMethods.Add(electricalIdleMethod);
                    // This is the only Load method that enables M8000 macros; the constructor and
                    // the other Load methods turn them off.
                    m_AllowM8000Macros = true;
                    m_UseRefClockBlock = false;
                    UpdateTotalNumberOfGenerators();
                    break;
                default:
                    throw new ArgumentException("Invalid vector granularity");
            }
        }
    }
}
