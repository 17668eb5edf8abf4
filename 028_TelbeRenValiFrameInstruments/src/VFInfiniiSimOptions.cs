/*
 * Carries InfiniiSim settings independently of the two remote libraries, Agilent and Keysight, and
 * converts field by field to and from their InfiniiSimOptions types. The constructors read from a
 * remote object, and the CopyTo overloads create a new one; the compiler picks the overload by the
 * argument's type. InfiniiSimChannelSettings.Setup fills an instance through the parameterless
 * constructor and the property setters.
 */
using System;

namespace TelbeRen.ValiFrame.Instruments
{
    public class VFInfiniiSimOptions
    {

        public enum InfiniiSimState
        {
            Off = 0,
            TwoPort,
            FourPort,
            FourPortOneChannel,
        }
        public enum InfiniiSimPortExtraction
        {
            CommonMode = 0,
            Differential,
            Ports12,
            Ports14,
            Ports32,
            Ports34,
        }

        /// <summary>
        /// Leaves every property at its default: Off, CommonMode, zero numbers, false, a null path
        /// and the zero value of Delay.
        /// </summary>
        public VFInfiniiSimOptions()
        {
        }

        /// <summary>
        /// Builds the options from the Agilent remote type. The enums are converted by their
        /// numbers, so the State, PortExtraction and Delay enums of both must keep the same order.
        /// </summary>
        public VFInfiniiSimOptions(Agilent.Infiniium.AppFW.Remote.InfiniiSimOptions iso)
        {
            State = (InfiniiSimState)iso.State;
            PortExtraction = (InfiniiSimPortExtraction)iso.PortExtraction;
            BandwidthLimitEnabled = iso.BandwidthLimitEnabled;
            Bandwidth = iso.Bandwidth;
            Span = iso.Span;
            TransferFunction = iso.TransferFunction;
            Delay = (IVFInfiniiSimDelay)iso.Delay;
            ResponseCorrection = iso.ResponseCorrection;
        }

        /// <summary>
        /// Same field mapping as the Agilent constructor, so the Keysight enums must also keep the
        /// same member order as the ones here.
        /// </summary>
        public VFInfiniiSimOptions(Keysight.DigitalTestApps.Framework.Remote.InfiniiSimOptions iso)
        {
            State = (InfiniiSimState)iso.State;
            PortExtraction = (InfiniiSimPortExtraction)iso.PortExtraction;
            BandwidthLimitEnabled = iso.BandwidthLimitEnabled;
            Bandwidth = iso.Bandwidth;
            Span = iso.Span;
            TransferFunction = iso.TransferFunction;
            Delay = (IVFInfiniiSimDelay)iso.Delay;
            ResponseCorrection = iso.ResponseCorrection;
        }

        /// <summary>
        /// The out parameter always receives a fresh object, so nothing the caller held before is
        /// changed. An enum number with no matching remote member is carried over unnamed, without
        /// an error.
        /// </summary>
        public void CopyTo(out Agilent.Infiniium.AppFW.Remote.InfiniiSimOptions agIso)
        {
            agIso = new Agilent.Infiniium.AppFW.Remote.InfiniiSimOptions();
            agIso.State = (Agilent.Infiniium.AppFW.Remote.InfiniiSimOptions.InfiniiSimState)State;
            agIso.PortExtraction = (Agilent.Infiniium.AppFW.Remote.InfiniiSimOptions.InfiniiSimPortExtraction)PortExtraction;
            agIso.BandwidthLimitEnabled = BandwidthLimitEnabled;
            agIso.Bandwidth = Bandwidth;
            agIso.Span = Span;
            agIso.TransferFunction = TransferFunction;
            agIso.Delay = (Agilent.Infiniium.AppFW.Remote.InfiniiSimOptions.InfiniiSimDelay)Delay;
            agIso.ResponseCorrection = ResponseCorrection;
        }

        /// <summary>
        /// Same mapping as the Agilent overload, written into a new Keysight object.
        /// </summary>
        public void CopyTo(out Keysight.DigitalTestApps.Framework.Remote.InfiniiSimOptions ksIso)
        {
            ksIso = new Keysight.DigitalTestApps.Framework.Remote.InfiniiSimOptions();
            ksIso.State = (Keysight.DigitalTestApps.Framework.Remote.InfiniiSimOptions.InfiniiSimState)State;
            ksIso.PortExtraction = (Keysight.DigitalTestApps.Framework.Remote.InfiniiSimOptions.InfiniiSimPortExtraction)PortExtraction;
            ksIso.BandwidthLimitEnabled = BandwidthLimitEnabled;
            ksIso.Bandwidth = Bandwidth;
            ksIso.Span = Span;
            ksIso.TransferFunction = TransferFunction;
            ksIso.Delay = (Keysight.DigitalTestApps.Framework.Remote.InfiniiSimOptions.InfiniiSimDelay)Delay;
            ksIso.ResponseCorrection = ResponseCorrection;
        }

        /// <summary>
        /// Setup fills this only when BandwidthLimitEnabled is true; otherwise it stays 0.
        /// </summary>
        public double Bandwidth { get; set; }

        public bool BandwidthLimitEnabled { get; set; }

        public IVFInfiniiSimDelay Delay { get; set; }

        /// <summary>
        /// Setup sets this only in the FourPortOneChannel state.
        /// </summary>
        public InfiniiSimPortExtraction PortExtraction { get; set; }

        public int ResponseCorrection { get; set; }

        public double Span { get; set; }

        /// <summary>
        /// Setup fills this by casting StateE by number, so both enums must keep the same order.
        /// </summary>
        public InfiniiSimState State { get; set; }

        public string TransferFunction { get; set; }
    }
}
