/*
 * Describes MIPI signal blocks. Each MipiBlockDescription is one segment with its type, timing,
 * data and channel. Each MipiBlock gathers an array of them with per-channel pre-LP and pre-HS
 * strings and transmitted flags.
 */
namespace TelbeRen.ValiFrame.Instruments
{
    public struct MipiBlockDescription
    {
        public MipiDataTypeE DescriptionType;
        public int Number;
        public MipiLpCodingE LpCoding;
        public double Time;
        public byte[] Data;
        public string LpStates;
        public int TotalHsBlockLength;
        public bool ContinousClock;
        public string Filename;
        public MipiChannelE Channel;
           
        /// <summary>
        /// True for HS files, PRBS, HS blanking packets and both skew-calibration types; every
        /// other type counts as non-HS.
        /// </summary>
        public bool IsHs
        {
            get
            {
                if (DescriptionType == MipiDataTypeE.HsFile ||
                    DescriptionType == MipiDataTypeE.PRBS ||
                    DescriptionType == MipiDataTypeE.HsBlankingPacket ||
                    DescriptionType == MipiDataTypeE.InitialSkewCal ||
                    DescriptionType == MipiDataTypeE.PeriodicSkewCal
                    ) return true;
                return false;

            }
        }
    }
    
    public struct MipiBlock
    {
        public string Name;

        public int TotalLength;

        public bool PureHs;

        public MipiBlockDescription[] Descriptions;

        public string[] PreLpPosData;

        public string[] PreLpNegData;

        public string[] PreHsPosData;
        
        public string[] PreHsNegData;

        public int AwgBlockStartPoint;

        public bool[] Transmitted;

        /// <summary>
        /// The per-channel arrays get channels + 1 entries, so indices 0 through channels are
        /// valid, and Descriptions stays null until a caller assigns it.
        /// </summary>
        public MipiBlock(int channels)
        {
            Name = "";
            TotalLength = 0;
            PureHs = false;
            Descriptions = null;
            PreLpNegData = new string[channels + 1];
            PreLpPosData = new string[channels + 1];
            PreHsNegData = new string[channels + 1];
            PreHsPosData = new string[channels + 1];
            AwgBlockStartPoint = 0;
            Transmitted = new bool[channels + 1];
        }
    }

}
