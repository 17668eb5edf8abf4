namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// S-parameter matrix of one frequency point, real (sr) and imaginary (si) parts. A class:
    /// list entries are shared by reference, copies are made with the copy constructor.
    /// </summary>
    public class VFsParameter
    {
        public double frequency;
        public double[,] sr;
        public double[,] si;

        public VFsParameter()
            : this(2)
        {
        }

        public VFsParameter(int ports)
        {
            sr = new double[ports, ports];
            si = new double[ports, ports];
        }

        /// <summary>
        /// Deep copy, so the matrices of the copy can be written while the original is read.
        /// </summary>
        public VFsParameter(VFsParameter other)
        {
            frequency = other.frequency;
            sr = (double[,])other.sr.Clone();
            si = (double[,])other.si.Clone();
        }

        /// <summary>
        /// Real part of the differential transfer term SDD12. A 4-port has the pairs (1,2) and
        /// (3,4): 0.5 * (S13 - S14 - S23 + S24). A 2-port gives S12.
        /// </summary>
        public double SDD12r
        {
            get { return Sdd12(sr); }
        }

        /// <summary>
        /// Imaginary part of SDD12, see SDD12r.
        /// </summary>
        public double SDD12i
        {
            get { return Sdd12(si); }
        }

        /// <summary>
        /// Returns {re, im} of 1 / SDD12.
        /// </summary>
        public double[] InvertS12DD()
        {
            double re = SDD12r;
            double im = SDD12i;
            double norm = re * re + im * im;
            return new double[] { re / norm, -im / norm };
        }

        private static double Sdd12(double[,] s)
        {
            if (s.GetLength(0) < 4)
                return s[0, 1];
            return 0.5 * (s[0, 2] - s[0, 3] - s[1, 2] + s[1, 3]);
        }
    }
}
