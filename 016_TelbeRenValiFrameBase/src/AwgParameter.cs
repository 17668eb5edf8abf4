/*
 * Plain value record of an instrument's sampling-rate, memory-size, DAC-value, amplitude and
 * granularity limits plus current settings; being a struct, it is copied on assignment, so edits
 * to a copy stay local.
 */
using System;

namespace TelbeRen.ValiFrame.Instruments
{
    public struct AwgParameter
    {
        public double MaxSamplingRate;
        public double MinSamplingRate;
        public long MaxMemorySize;
        public int MinMemorySize;
        public double SamplingRate;
        public int MinDacValue;

        public int MaxDacValue;

        public double DacVoltageRatio;

        public bool FixedSampleRate;

        public int MinGranularity;

        public double MinOutputAmplitude;

        public double MaxOutputAmplitude;

        public int SampleRateDivider;

        public int SubsegmentGranularity;
    }
}
