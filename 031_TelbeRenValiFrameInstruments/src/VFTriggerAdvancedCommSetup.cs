/*
 * Holds the settings for a comm trigger; as a struct it is copied by value, and Pattern is null
 * until it is assigned.
 */
using System.Text;

namespace TelbeRen.ValiFrame.Instruments {
	public struct VFTriggerAdvancedCommSetup {
		public double BitWidth;
		public DsoTriggerCommWaveFormEncodingE Encoding;
		public double Level;
		public int ChannelNumber;
		public string Pattern;
		public DsoTriggerSlopeE Polarity;
		public DsoTriggerSourceE Source;
	}
}
