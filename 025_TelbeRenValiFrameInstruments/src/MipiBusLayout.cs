/*
 * Models a MIPI bus layout as one lane count and one active flag per bus, read from
 * comma-separated text by Parse and written back by ToString. Lanes are numbered globally across
 * the buses in order, and the lane lookups find a bus by subtracting each bus's lane count in
 * turn. Channel names such as "Clock", "Clock1", "Data", "Data3" and "Data1.2" are resolved to bus
 * and lane indices. From those indices a calibration index is built, with the clock lines placed
 * first and the data lanes after them.
 */
using System;

namespace TelbeRen.ValiFrame.Instruments
{
	public class MipiBusLayout
	{
		public int[] NumberOfLanes;
        public bool[] Active;

        public MipiBusLayout()
        {
            NumberOfLanes = new int[]{1};
            Active = new bool[] { true };
        }

        /// <summary>
        /// Each piece is one bus's lane count, and a trailing n marks that bus inactive, e.g.
        /// "2,1n,4" gives lanes 2, 1, 4 with the middle bus inactive. A piece that is not a number
        /// makes Int32.Parse throw.
        /// </summary>
        public void Parse(string busLayout)
        {
            string[] split = busLayout.Split(',');
            NumberOfLanes = new int[split.Length];
            Active = new bool[split.Length];
            for (int i = 0; i < split.Length; i++)
            {
                if (split[i].EndsWith("n"))
                {
                    Active[i] = false;
                    split[i] = split[i].Substring(0, split[i].Length - 1);
                }
                else Active[i] = true;
                NumberOfLanes[i] = Int32.Parse(split[i]);
            }            
        }

        /// <summary>
        /// A null Active array counts as one active bus.
        /// </summary>
        public int ActiveBusses
        {
            get
            {
                if (Active == null) return 1;
                int n = 0; 
                for (int i = 0; i < Active.Length; i++) if (Active[i]) n++;
                return n;
            }
        }

        /// <summary>
        /// With lanes 2,1,4, lane 3 passes the first two buses and lands in the third, whose Active
        /// flag is returned. A lane past the total reports false.
        /// </summary>
        public bool LaneIsActive(int lane)
        {
            for (int i = 0; i < Length; i++)
            {
                if (lane < NumberOfLanes[i]) return Active[i];
                lane -= NumberOfLanes[i];
            }
            return false;
        }

        /// <summary>
        /// With several active buses, or with convertSingleBus set, the global index is split into
        /// bus and lane. With lanes 2,1,4, index 2 gives "Data1.0", and an index past the total
        /// throws.
        /// </summary>
        public string GetChannelFromIndex(int dataChannel, bool convertSingleBus)
        {
            if (ActiveBusses == 1 && !convertSingleBus)
                return "Data" + dataChannel;
 
            for (int i = 0; i < Length; i++)
            {
                if (dataChannel < NumberOfLanes[i]) return "Data" + i + "." + dataChannel;
                dataChannel -= NumberOfLanes[i];
            }
            throw new Exception("Channel lindex mismatch");
        }

        /// <summary>
        /// Clock lines take indices 0 to Length - 1, one per bus, and data lanes follow in global
        /// order. With lanes 2,1,4, "Data2.1" gives 2 + 1 + 1 + 3 = 7 and "Clock1" gives 1. Plain
        /// "Clock" resolves only when at most one bus is active.
        /// </summary>
        public int GetCalibrationIndex(string channel)
        {
            int cIndex = 0;

            if (channel == "All")
                throw new Exception("no common calibration index available (All).");

            if (channel.StartsWith("Clock"))
            {
                if (channel == "Clock")
                {
                    if (ActiveBusses > 1)
                        throw new Exception("no common calibration index available (Clock).");
                    for (int n = 0; n < Length; n++)
                    {
                        if (Active[n])
                        {
                            cIndex = n;
                            break;
                        }
                    }
                }
                else
                {
                    cIndex = Int32.Parse(channel.Substring(5));
                }
            }
            else if (channel.StartsWith("Data"))
            {
                if (channel == "Data") 
                    throw new Exception("no common calibration index available (Data).");

                int busIndex, channelIndex;
                GetBusChannelIndex(channel, out busIndex, out channelIndex);
                // This fails, for example, for "Data1" when several buses are active and bus 1 has
                // more than one lane.
                if (busIndex == -1 || channelIndex == -1)
                    throw new Exception("no common calibration index available in case of multibus: " + channel);
                for (int b = 0; b < busIndex; b++) cIndex += NumberOfLanes[b];
                cIndex += channelIndex;
                cIndex += Length;   // For each bus a clock line is available
            }
            else
                throw new Exception("Invalid channel name: " + channel);
            return cIndex;
        }

        /// <summary>
        /// Unresolved indices stay -1. Clock names set only the bus, and plain "Data" sets only the
        /// bus and only when exactly one bus is active.
        /// </summary>
        public void GetBusChannelIndex(string channel, out int busIndex, out int channelIndex)
        {
            busIndex = -1;
            channelIndex = -1;
            if (channel.StartsWith("Clock"))
            {
                if (channel == "Clock")
                {
                    if (ActiveBusses == 1)
                    {
                        busIndex = 0;
                        // Skips the leading inactive buses to reach the single active one.
                        for (int b = 0; b < Active.Length && !Active[b]; b++)
                            busIndex++;
                    }
                }
                else
                {
                    busIndex = Int32.Parse(channel.Substring(5));
                }
            }
            else if (channel.StartsWith("Data"))
            {
                if (channel == "Data")
                {
                    if (ActiveBusses == 1)
                    {
                        busIndex = 0;
                        for (int b = 0; b < Active.Length && !Active[b]; b++)
                            busIndex++;
                    }
                }
                else
                {
                    // The text between "Data" and the dot is the bus, e.g. "Data1.3" gives bus 1,
                    // lane 3.
                    int i = channel.IndexOf(".");
                    if (i > 0)
                    {
                        busIndex = Int32.Parse(channel.Substring(4, i - 4));
                        channelIndex = Int32.Parse(channel.Substring(i + 1));
                    }
                    else
                    {
                        // Without a dot, the number is a lane of the single active bus. When
                        // several buses are active it is a bus index instead, and the lane is set
                        // only if that bus has exactly one lane.
                        if (ActiveBusses == 1)
                        {
                            busIndex = 0;
                            for (int b = 0; b < Length && !Active[b]; b++)
                                busIndex++;
                            channelIndex = Int32.Parse(channel.Substring(4));
                        }
                        else
                        {
                            busIndex = Int32.Parse(channel.Substring(4));
                            if (NumberOfLanes[busIndex] == 1) channelIndex = 0;
                        }
                    }
                }
            }
        }

		/// <summary>
		/// Writes the Parse format back, so lanes 2,1,4 with the middle bus inactive give "2,1n,4".
		/// </summary>
		public override String ToString()
		{
			string s = "";
            for (int i = 0; i < NumberOfLanes.Length; i++)
            {
                s += NumberOfLanes[i].ToString();
                if (!Active[i]) s += "n";
                if (i < NumberOfLanes.Length - 1) s += ",";
            }
            return s;
		}

        /// <summary>
        /// This is the number of buses, not lanes, and it is 0 when no layout is set.
        /// </summary>
        public int Length
        {
            get
            {
                if (NumberOfLanes == null) 
                    return 0;
                return NumberOfLanes.Length;
            }
        }

        public int TotalLength
        {
            get
            {
                int n = 0;
                if (NumberOfLanes == null)
                    return 0;
                for (int i = 0; i < NumberOfLanes.Length; i++)
                    n += NumberOfLanes[i];
                return n;
            }
        }

        /// <summary>
        /// Converts the global lane to a lane within its bus, so with lanes 2,1,4, lane 2 is the
        /// first lane of bus 1 and returns true.
        /// </summary>
        internal bool IsFirstChannelOfBus(int lane)
        {
            for (int i = 0; i < Length; i++)
            {
                if (lane < NumberOfLanes[i]) return lane == 0;
                lane -= NumberOfLanes[i];
            }
            return false;
        }
	}
}
