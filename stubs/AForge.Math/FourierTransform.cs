// Stands in for AForge.NET's AForge.Math (not served): the discrete Fourier transform that
// SparamFilter uses to turn an S-parameter spectrum into an impulse response.
namespace AForge.Math
{
    public static class FourierTransform
    {
        public enum Direction
        {
            Forward = 1,
            Backward = -1,
        }

        /// <summary>
        /// In-place O(n^2) DFT: dst[k] = sum_j data[j] * exp(-dir * 2 * pi * i * j * k / n).
        /// Forward divides by n; Backward is unscaled.
        /// </summary>
        public static void DFT(Complex[] data, Direction direction)
        {
            int n = data.Length;
            Complex[] dst = new Complex[n];
            double arg = -(int)direction * 2.0 * System.Math.PI / n;

            for (int k = 0; k < n; k++)
            {
                for (int j = 0; j < n; j++)
                {
                    // j * k taken modulo n keeps the angle small and exact
                    double angle = arg * ((long)j * k % n);
                    double cos = System.Math.Cos(angle);
                    double sin = System.Math.Sin(angle);
                    dst[k].Re += data[j].Re * cos - data[j].Im * sin;
                    dst[k].Im += data[j].Re * sin + data[j].Im * cos;
                }
                if (direction == Direction.Forward)
                {
                    dst[k].Re /= n;
                    dst[k].Im /= n;
                }
            }
            for (int k = 0; k < n; k++)
            {
                data[k] = dst[k];
            }
        }
    }
}
