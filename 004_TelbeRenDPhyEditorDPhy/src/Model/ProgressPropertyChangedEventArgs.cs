/*
 * Event arguments that carry one progress value, set at construction and read-only afterwards.
 */
using System;

namespace TelbeRen.DPhyEditor.DPhy.Model
{
    public class ProgressPropertyChangedEventArgs : EventArgs
    {
        public double Value { get; private set; }  

        public ProgressPropertyChangedEventArgs(double value)
        {
            this.Value = value;
        }

    }
}
