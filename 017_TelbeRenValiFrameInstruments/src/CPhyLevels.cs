/*
 * Holds a serializable set of voltage levels for the A, B and C groups plus two termination
 * resistances; SetLevels fills every field in one call.
 */
using System;
using System.Runtime.Serialization.Formatters.Soap;

namespace TelbeRen.ValiFrame.Instruments
{
    [Serializable]
    public struct CPhyLevels
    {
        public double V_LPHighA;
        public double V_LPLowA;
        public double V_LPHighB;
        public double V_LPLowB;
        public double V_LPHighC;
        public double V_LPLowC;

        public double V_AHigh;
        public double V_AMid;
        public double V_ALow;

        public double V_BHigh;
        public double V_BMid;
        public double V_BLow;

        public double V_CHigh;
        public double V_CMid;
        public double V_CLow;

        public double HSTermResistor;
        public double LPTermResistor;

        /// <summary>
        /// Takes a single low-power high/low pair for all three groups, while each group gets its
        /// own high, mid and low values; the two resistances are stored as given.
        /// </summary>
        public void SetLevels(double lpAHigh, double lpALow, double hsAHigh, double hsAMid, double hsALow, double hsBHigh, double hsBMid, double hsBLow, double hsCHigh, double hsCMid, double hsCLow, double hsTermRes, double lpTermRes)
        {
            V_LPHighA = lpAHigh;
            V_LPLowA = lpALow;
            // B and C reuse the A low-power values, so they can differ from A only if the fields
            // are written directly.
            V_LPHighB = lpAHigh;
            V_LPLowB = lpALow;
            V_LPHighC = lpAHigh;
            V_LPLowC = lpALow;

            V_AHigh = hsAHigh;
            V_AMid = hsAMid;
            V_ALow = hsALow;

            V_BHigh = hsBHigh;
            V_BMid = hsBMid;
            V_BLow = hsBLow;

            V_CHigh = hsCHigh;
            V_CMid = hsCMid;
            V_CLow = hsCLow;

            HSTermResistor = hsTermRes;
            LPTermResistor = lpTermRes;
        }
    }
}
