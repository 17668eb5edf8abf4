using System;
using System.Runtime.Serialization;  
using System.ComponentModel;



namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Fields marked OptionalField may be missing from older serialized data and then come back as
    /// the type default (null, false, 0). DefaultValue only annotates a member and never sets it,
    /// so LsbFirst and LpBalancing read false in that case.
    /// </summary>
    [Serializable]
    public struct FrameGeneratorSetting
    {
        public MipiTimings Timing;
        /// <summary>
        /// Copies of this struct share one Levels array, so SetLevels on any copy changes the
        /// levels all copies see. The array is null until assigned.
        /// </summary>
        public MipiLevels[] Levels;
	    public Int32 SelectedLevelSetup;

        public Int32 LpHsAlignmentBits;
        
        public double LpHsAlignment;

        public double ClockDataAlignment;

		/// <summary>
		/// Low Power Data
		/// </summary>
        public string LpData;


        /// <summary>
        /// High Speed Data
        /// </summary>
        public string HsData;

        /// <summary>
        /// Sequence File
        /// </summary>
        [OptionalField]
        public string SequenceFileName;

        /// <summary>
        /// Byte value to use for sync in the high speed before data packages
        /// </summary>
        [OptionalField]
        [DefaultValue("0xB8")]
        public string SyncByte;

        /// <summary>
        /// LSB first for the HS packet
        /// </summary>
        [OptionalField]
        [DefaultValue(true)]
        public bool LsbFirst;

        /// <summary>
        /// Spike Escape 
        /// </summary>
        [OptionalField]
        public bool SpikeEscape;

        /// <summary>
        /// Number of spikes in the escape mode
        /// </summary>
        [OptionalField]
        public int SpikeCount;

        /// <summary>
        /// Width of spikes
        /// </summary>
        [OptionalField]
        public int SpikeWidth;

        /// <summary>
        /// Rise time of spikes
        /// </summary>
        [OptionalField]
        public double SpikeRiseTime;

        [DefaultValue(true)]
        [OptionalField]
        public bool LpBalancing;

	    /// <summary>
	    /// length of LP pulse
	    /// </summary>
        [DefaultValue(50e-9)]
        [OptionalField]
        public double LPPulseWidth;

        /// <summary>
        /// Lp Mode
        /// </summary>
        [OptionalField]
        public MipiLpModeE LpMode;

        /// <summary>
        /// Periodic Noise on the HS driver
        /// </summary>
        [OptionalField]
        public bool HsDisturbance;

        /// <summary>
        /// Channel on which the disturbance is aplied
        /// </summary>
        [OptionalField]
        public string DisturbanceChannel;

        /// <summary>
        /// Disturbance LP-11 --> LP-10 --> HS-0
        /// </summary>
        [OptionalField]
        public string InitDisturbance;

        /// <summary>
        /// Disturbance HS-0
        /// </summary>
        [OptionalField]
        public string ExitDisturbance;

        [OptionalField]
        public bool ManualFrameing;

        /// <summary>
        /// start of the sequence block.
        /// </summary>
        [OptionalField]
        public SequenceStartBlockE StartSequenceBlock;


        /// <summary>
        /// Calling through the array element updates the stored entry even if MipiLevels is a
        /// struct. i must lie within Levels.
        /// </summary>
        internal void SetLevels(int i, double vOL, double vOH, double vOD, double vCMTX)
        {
            Levels[i].SetLevels(vOL, vOH, vOD, vCMTX);
        }
    }
}
