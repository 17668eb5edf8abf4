using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Management;
using System.Text;

using TelbeRen.ValiFrame.Log2;

namespace TelbeRen.ValiFrame.Base
{
    /// <summary>
    /// This class is a collection of mathematics functions. It contains functions for solving linear
    /// and non-linear problems, etc.
    /// </summary>
    public class VFMath
    {
        #region Member variables
        public static bool AbortCalculation = false;
        #endregion: Member variables

        #region Constructor
        public VFMath()
        {
        }
        #endregion

        #region Linear interpolation and extrapolation
        /// <summary>
        /// This method performs a linear interpolation
        /// </summary>
        /// <param name="xa">X value at point a</param>
        /// <param name="xb">X value at point b</param>
        /// <param name="xc">X value at which the interpolation is done</param>
        /// <param name="ya">Y value at point a</param>
        /// <param name="yb">Y value at point b</param>
        /// <param name="yc">Interpolated y value at xc</param>
        /// <returns>TRUE if successful</returns>
        public static bool LinearInterpolation(
            double xa, 
            double xb,
            double xc, 
            double ya, 
            double yb, 
            out double yc)
        {
            yc = 0.0;

            // Equal x values give an infinite slope; the method returns false with yc left at 0.
            if(xa == xb)
            {
                // slope is infinite
                VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Infinite slope");
                return false;
            }

            // calculate slope
            double dydx = (yb-ya)/(xb-xa);

            // calculate y value of xc:
            if(LinearExtrapolation(dydx, xa, xc, ya, out yc) == false)
            {
                VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Could not interpolate");
                return false;
            }

            return true;
        }

        /// <summary>
        /// This method performs a linear extrapolation
        /// </summary>
        /// <param name="dydx">Slope</param>
        /// <param name="xa">X value at point a</param>
        /// <param name="xb">X value at point b</param>
        /// <param name="ya">Y value at point a</param>
        /// <param name="yb">Y value at point b</param>
        /// <returns>TRUE if successful</returns>
        public static bool LinearExtrapolation(
            double dydx, 
            double xa, 
            double xb, 
            double ya, 
            out double yb)
        {
            // Point-slope form; this method always returns true.
            yb = ya + ((xb-xa)*dydx);
            return true;
        }
        #endregion

        #region Linear interpolation and extrapolation in two dimensions
        /// <summary>
        /// This method performs a linear interpolation in two dimensions. It calculates zcc
        /// from the coordinates xc and yc. zcc = f(xc, yc)
        /// </summary>
        /// <param name="xa">X coordinate a</param>
        /// <param name="xb">X coordinate b</param>
        /// <param name="xc">X coordinate at which the interpolation is done</param>
        /// <param name="ya">Y coordinate a</param>
        /// <param name="yb">Y coordinate b</param>
        /// <param name="yc">Y coordinate at which the interpolation is done</param>
        /// <param name="zaa">Value at (xa, ya)</param>
        /// <param name="zab">Value at (xa, yb)</param>
        /// <param name="zba">Value at (xb, ya)</param>
        /// <param name="zbb">Value at (xb, yb)</param>
        /// <param name="zcc">Interpolated value at (xc, yc)</param>
        /// <returns>TRUE if successful</returns>
        public static bool LinearInterpolation(
            double xa, 
            double xb, 
            double xc, 
            double ya, 
            double yb,
            double yc,
            double zaa, 
            double zab, 
            double zba, 
            double zbb, 
            out double zcc)
        {
            zcc = 0.0;

            // Either axis span being zero prevents the bilinear interpolation.
            if(xa == xb || ya == yb)
            {
                // slope is infinite => cannot interpolate!
                VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Infinite slope");
                return false;
            }

            // calculate slope in x-direction, temporary and permanent result
            double dzdx = (zba-zaa)/(xb-xa);
            double zca;
            if(LinearExtrapolation(dzdx, xa, xc, zaa, out zca) == false)
            {
                VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Could not interpolate");
                return false;
            }
            
            // calculate slope in x-direction, temporary and permanent result
            dzdx = (zbb-zab)/(xb-xa);
            double zcb;
            if(LinearExtrapolation(dzdx, xa, xc, zab, out zcb) == false)
            {
                VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Could not interpolate");
                return false;
            }

            // calculate and apply y-axis slope:
            double dzdy = (zcb-zca)/(yb-ya);
            if(LinearExtrapolation(dzdy, ya, yc, zca, out zcc) == false)
            {
                VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Could not interpolate");
                return false;
            }

            return true;
        }
        #endregion

        #region Resampling of data
        /// <summary>
        /// Resamples an array by interpolation
        /// </summary>
        /// <param name="sampleFactor">The sampling rate expressed in samples per interval</param>
        /// <param name="transitionTime">Possibility to bandwidth limit the resampling operation by specifying the 20%-80%
        /// time of the input signal</param>
        /// <param name="skewUI">The sampling is skewed with this value in UI</param>
        /// <param name="data">The array to be resampled</param>
        /// <param name="preData">If resampling points lying slightly before time zero is needed, load a number of data points
        /// in this array from the end of the pattern</param>
        /// <returns></returns>
        public static double ResampleData(double sampleFactor, double transitionTime, double skewUI, List<double> data, double[] preData)
        {
            // this method defines a normalized gaussian 2-sigma density function around each
            // resample point. the resampled value is calculated as a weighed average of the 
            // density function. 

            // it would have been more exact to integrate the density function over the interval
            // around each sampling point, but that is computationally very expensive.

            // calculate sigma-parameter

            int newLength = (int)(Math.Round(sampleFactor * data.Count));
            // The input is copied before the list is cleared, because the results are appended to
            // the same list object.
            double[] originalData = (double[])data.ToArray();
            data.Clear();

            // The shared abort flag is reset at the start. Setting it during the run makes the
            // method return early, leaving the list holding only the points produced so far.
            AbortCalculation = false;

            // span    
            double sigma = 0.5/sampleFactor;
            // A transition time of zero or less keeps the narrowest kernel, 0.5 / sampleFactor.
            if (transitionTime > 0.0)  // Discrete PRBS filter is not resampled!
            {
                // Sigma never drops below half an output sample spacing. A 20%-80% transition time
                // widens the Gaussian and low-pass filters the resampled data; dividing by the
                // square root of 2 converts that time to sigma.
                sigma = Math.Max(transitionTime/(Math.Sqrt(2.0)), 0.5/sampleFactor);
            }

            // Kernel half-width in input samples, rounded up. With sampleFactor 4 and no
            // transition time, sigma is 0.125 and 5 * 0.125 = 0.625, which rounds up to 1.
            int iwidth = (int)Math.Ceiling(5*sigma);

            double sigma2 = 2*sigma*sigma;
            // Phase offset of the first output sample, in input-sample units. With sampleFactor 4,
            // 4 % 2 is 0, so the offset is -0.125. With sampleFactor 3 it is -1/6 + 0.5 = 0.333.
            // Odd and even factors therefore centre the output grid differently.
            double offsetInSampleUnits = (-0.5 / sampleFactor) + ((double)(sampleFactor % 2) * 0.5);
            for (int n = 0; n < newLength; n++)
            {
                double Sn = 0.0;
                double valueOfSampledPoint = 0.0;

                //Take data around desired point
                double centerSampleIndex = ((double)n / sampleFactor) - skewUI - offsetInSampleUnits;
                // The scan starts 2 * iwidth samples before the integer part of the centre.
                // distanceToPoint is the fractional part of the centre, in [0,1).
                int startIndex = (int)((Math.Floor(centerSampleIndex)) - 2 * iwidth);
                double distanceToPoint = ((centerSampleIndex) - 2 * iwidth) - startIndex;

                // Tracks the tap nearest to the centre, used only in the fallback branch when all
                // weights underflow to zero.
                double minDistance = iwidth;
                int indexOfMinimumDistance = startIndex;

                // check abort condition
                if (AbortCalculation)
                {
                    // exit
                    return sigma;
                }

                // Runs 2 * iwidth + 2 taps, one input sample per step, because startIndex is
                // incremented at the end of each pass.
                for (int j = -iwidth; j <= ((iwidth + 1)); j++)
                {
                    // Calculate weighing factor
                    double arg = distanceToPoint - j;
                    if (Math.Abs(arg) < minDistance)
                    {
                        indexOfMinimumDistance = startIndex;
                        minDistance = Math.Abs(arg);
                    }

                    // Unnormalised Gaussian weight exp(-d² / (2·sigma²)). The sum Sn divides it
                    // out later, so the weights need no normalising constant.
                    double sample = Math.Exp(-(arg * arg) / sigma2);

                    Sn += sample;

                    // now retrieve the data pointed to
                    if(startIndex >= originalData.Length)
                    {
                        int ind = startIndex - originalData.Length;
                        if (preData != null && preData.Length > ind)
                        {
                            valueOfSampledPoint += (sample * preData[ind]);
                        }
                        else
                        {
                            valueOfSampledPoint += (sample * originalData[ind]);
                        }
                    }
                    else
                    {
                        if (startIndex >= 0)
                        {
                            valueOfSampledPoint += (sample * originalData[startIndex]);
                        }
                        else
                        {
                            // Negative indices read backwards from the end of preData, which holds
                            // the samples that precede time zero. Without preData, the index is
                            // wrapped repeatedly until it lands in the input, treating the data as
                            // periodic.
                            if (preData != null && preData.Length > (-startIndex))
                            {
                                valueOfSampledPoint += (sample * preData[preData.Length + startIndex]);
                            }
                            else
                            {
                                int sampleStart = startIndex;
                                while (sampleStart < 0)
                                {
                                    sampleStart += originalData.Length;
                                }
                                valueOfSampledPoint += (sample * originalData[sampleStart]);
                            }
                        }
                    }
                    startIndex++;
                }

                // Sn is a sum of positive exponentials, so it is zero only when every weight
                // underflows. In that case the nearest sample is used instead, wrapped into range.
                if (Sn > 0.0)
                {
                    valueOfSampledPoint = valueOfSampledPoint / Sn;
                }
                else
                {
                    // use value of nearest sample point
                    startIndex = indexOfMinimumDistance;
                    while (startIndex >= originalData.Length)
                    {
                        startIndex -= originalData.Length;
                    }
                    while (startIndex < 0)
                    {
                        startIndex += originalData.Length;
                    }
                    valueOfSampledPoint = originalData[startIndex];
                }
                data.Add(valueOfSampledPoint);
            }
            // Sigma is returned so the caller knows the effective kernel width, including on an
            // early abort.
            return sigma;
        }

        /// <summary>
        /// Resamples an array by interpolation 
        /// </summary>
        /// <param name="sampleFactor">The sampling rate expressed in samples per interval</param>
        /// <param name="transitionTime">Possibility to bandwidth limit the resampling operation by specifying the 20%-80%
        /// time of the input signal</param>
        /// <param name="skewUI">The sampling is skewed with this value in UI</param>
        /// <param name="data">The array to be resampled</param>
        /// <param name="preData">If resampling points lying slightly before time zero is needed, load a number of data points
        /// in this array from the end of the pattern</param>
        /// <returns></returns>
        public static double ResampleData(double sampleFactor, double transitionTime, double skewUI, List<float> data, float[] preData)
        {
            // this method defines a normalized gaussian 2-sigma density function around each
            // resample point. the resampled value is calculated as a weighed average of the 
            // density function. 

            // it would have been more exact to integrate the density function over the interval
            // around each sampling point, but that is computationally very expensive.

            // calculate sigma-parameter

            int newLength = (int)(Math.Round(sampleFactor * data.Count));
            float[] originalData = (float[])data.ToArray();
            data.Clear();

            // The shared abort flag is reset here too, so an abort request made before the call
            // starts has no effect.
            AbortCalculation = false;

            // span    
            double sigma = 0.5 / sampleFactor;
            // A transition time of zero or less keeps the narrowest kernel.
            if (transitionTime > 0.0)  // Discrete PRBS filter is not resampled!
            {
                sigma = Math.Max(transitionTime / (Math.Sqrt(2.0)), 0.5 / sampleFactor);
            }

            int iwidth = (int)Math.Ceiling(5 * sigma);

            double sigma2 = 2 * sigma * sigma;
            // Same phase offset as the double variant: -0.125 for sampleFactor 4.
            double offsetInSampleUnits = (-0.5 / sampleFactor) + ((double)(sampleFactor % 2) * 0.5);
            for (int n = 0; n < newLength; n++)
            {
                double Sn = 0.0;
                double valueOfSampledPoint = 0.0;

                //Take data around desired point
                double centerSampleIndex = ((double)n / sampleFactor) - skewUI - offsetInSampleUnits;
                // The scan starts 2 * iwidth samples before the integer part of the centre.
                int startIndex = (int)((Math.Floor(centerSampleIndex)) - 2 * iwidth);
                double distanceToPoint = ((centerSampleIndex) - 2 * iwidth) - startIndex;

                double minDistance = iwidth;
                int indexOfMinimumDistance = startIndex;

                // check abort condition
                if (AbortCalculation)
                {
                    // exit
                    return sigma;
                }

                // Runs 2 * iwidth + 2 taps.
                for (int j = -iwidth; j <= ((iwidth + 1)); j++)
                {
                    // Calculate weighing factor
                    double arg = distanceToPoint - j;
                    if (Math.Abs(arg) < minDistance)
                    {
                        indexOfMinimumDistance = startIndex;
                        minDistance = Math.Abs(arg);
                    }

                    double sample = Math.Exp(-(arg * arg) / sigma2);

                    Sn += sample;

                    // now retrieve the data pointed to
                    if (startIndex >= originalData.Length)
                    {
                        int ind = startIndex - originalData.Length;
                        if (preData != null && preData.Length > ind)
                        {
                            valueOfSampledPoint += (sample * preData[ind]);
                        }
                        else
                        {
                            valueOfSampledPoint += (sample * originalData[ind]);
                        }
                    }
                    else
                    {
                        if (startIndex >= 0)
                        {
                            valueOfSampledPoint += (sample * originalData[startIndex]);
                        }
                        else
                        {
                            // Before the start, reads the tail of preData, otherwise wraps
                            // periodically.
                            if (preData != null && preData.Length > (-startIndex))
                            {
                                valueOfSampledPoint += (sample * preData[preData.Length + startIndex]);
                            }
                            else
                            {
                                int sampleStart = startIndex;
                                while (sampleStart < 0)
                                {
                                    sampleStart += originalData.Length;
                                }
                                valueOfSampledPoint += (sample * originalData[sampleStart]);
                            }
                        }
                    }
                    startIndex++;
                }

                // A zero weight sum only happens on underflow; the nearest sample is used then.
                if (Sn > 0.0)
                {
                    valueOfSampledPoint = valueOfSampledPoint / Sn;
                }
                else
                {
                    // use value of nearest sample point
                    startIndex = indexOfMinimumDistance;
                    while (startIndex >= originalData.Length)
                    {
                        startIndex -= originalData.Length;
                    }
                    while (startIndex < 0)
                    {
                        startIndex += originalData.Length;
                    }
                    valueOfSampledPoint = originalData[startIndex];
                }
                data.Add((float)valueOfSampledPoint);
            }
            return sigma;
        }
        #endregion

        #region Find prime factors
        /// <summary>
        /// Poisson probability of n events for the mean value mu
        /// </summary>
        /// <param name="n"></param>
        /// <returns></returns>
        public static Double Poisson(int n, Double mu)
        {
            // Poisson pmf mu^n·e^-mu / n!. For example, n = 0 and mu = 2 give e^-2 ≈ 0.135. For n
            // > 170 the factorial is infinite and the result is 0 (or NaN if mu^n also overflows).
            return Math.Pow(mu,n) * Math.Exp(-mu) / Factorial(n);
        }

        /// <summary>
        /// 阶层
        /// </summary>
        ///<remarks>
        /// Factorial
        /// 超过 170  返回 Double.PositiveInfinity 
        /// </remarks>
        public static Double Factorial(int n)
        {
            int i = 0;
            Double result = 1;
            // 170! ≈ 7.3e306 is the largest factorial that fits in a double. Beyond it, infinity
            // is returned directly instead of looping. n ≤ 0 returns 1.
            if (n > 170)
            {
                return double.PositiveInfinity ;
            }
            for ( i = 1; i <= n; i++)
            {
                result *= i;
            }
            return result;
        }

        /// <summary>
        /// 最小公倍数
        /// n1 = 155 = 5 * 31 
        /// n2 = 775 = 5 * 5 * 31
        /// kgV n1 n2 = 775
        /// </summary>
        ///<remarks>
        /// kgV n1 n2 = n1 * n2 /ggT n1 n2
        /// </remarks>
        public static int kgV(int n1, int n2)
        {
            // Evaluated in 64-bit under checked arithmetic; the narrowing cast back to int happens
            // outside that checked block.
            return (int) kgV((Int64)n1, (Int64) n2);
        }

        /// <summary>
        /// 最小公倍数
        /// n1 = 155 = 5 * 31 
        /// n2 = 775 = 5 * 5 * 31
        /// kgV n1 n2 = 775
        /// </summary>
        ///<remarks>
        /// kgV n1 n2 = n1 * n2 /ggT n1 n2
        /// </remarks>
        public static Int64 kgV(Int64 n1, Int64 n2)
        {
            checked
            {
                // lcm = n1·n2 / gcd. For example, 155 · 775 / 155 = 775. The product is formed
                // first under checked, so an intermediate above Int64.MaxValue throws
                // OverflowException even when the lcm itself would fit.
                return (n1 * n2) / ggT(n1, n2);
            }
        }

        /// <summary>
        /// GCD，Greatest common divisor
        /// 两个整数的最大公约数。
        /// n1 = 155 = 5 * 31 
        /// n2 = 775 = 5 * 5 * 31
        /// ggT n1 n2 = 155
        /// </summary>
        /// <remarks>
        /// 基于素数分解
        /// </remarks>  
        public static int ggT(int n1, int n2)
        {
            // The gcd comes from prime factorisation. Both factor lists are ascending, which the
            // merge below relies on.
            int[] pfactor1 = GetPrimeFactors(n1);
            int[] pfactor2 = GetPrimeFactors(n2);

            int p, q, retVal;
            p = q = 0;
            retVal = 1;

            // Merge of two sorted multisets; each common prime is multiplied in once per shared
            // occurrence. For 155 = 5·31 and 775 = 5·5·31, the shared primes are 5 and 31, giving
            // 155. If either input has no factors (0 or 1), the result is 1.
            while (p < pfactor1.Length && q < pfactor2.Length)
            {
                if (pfactor1[p] == pfactor2[q])
                {
                    retVal *= pfactor1[p];
                    ++p;
                    ++q;
                }
                else if (pfactor1[p] > pfactor2[q])
                {
                    ++q;
                }
                else if (pfactor1[p] < pfactor2[q])
                {
                    ++p;
                }
            }
            return retVal;
        }

        /// <summary>
        /// GCD，Greatest common divisor
        /// 两个整数的最大公约数。
        /// n1 = 155 = 5 * 31 
        /// n2 = 775 = 5 * 5 * 31
        /// ggT n1 n2 = 155
        /// </summary>
        /// <remarks>
        /// 基于素数分解
        /// </remarks>  
        public static Int64 ggT(Int64 n1, Int64 n2)
        {
            // 64-bit gcd, with the same merge over ascending prime lists.
            Int64[] pfactor1 = GetPrimeFactors(n1);
            Int64[] pfactor2 = GetPrimeFactors(n2);

            Int64 p, q, retVal;
            p = q = 0;
            retVal = 1;

            // Each common prime is counted once per shared occurrence; an empty list gives 1.
            while (p < pfactor1.Length && q < pfactor2.Length)
            {
                if (pfactor1[p] == pfactor2[q])
                {
                    retVal *= pfactor1[p];
                    ++p;
                    ++q;
                }
                else if (pfactor1[p] > pfactor2[q])
                {
                    ++q;
                }
                else if (pfactor1[p] < pfactor2[q])
                {
                    ++p;
                }
            }
            return retVal;
        }

        /// <summary>
        /// 获取质因数
        /// </summary>
        /// <remarks>
        /// 根据质因子分解的定义，质因子与底数可以相等，要把底数本身考虑进去。
        /// 根据整数因子分解的基本定理，结果一定可以分解成不能再分解的质数的乘积。
        /// </remarks>
        public static int[] GetPrimeFactors(int n)
        {
            // 当前半径 
            int rad = (int)Math.Sqrt(n);
            // Trial division upward from 2, so the factors come out ascending. For example, 775
            // gives {5, 5, 31}.
            List<int> pfactorList = new List<int>();
            int p = 2;

            while (p <= rad)
            {
                while (n % p == 0)
                {
                    n = n / p;
                    pfactorList.Add(p);
                    // The bound is recomputed after each division, so the search stops at the
                    // square root of the remaining cofactor rather than the original value.
                    rad = (int)Math.Sqrt(n);
                }
                p++;
            }

            // Whatever remains above 1 has no divisor up to its square root, so it is itself prime
            // and is added last. This keeps the list ascending. Inputs 0 and 1 give an empty list.
            if (n > 1)
            {
                pfactorList.Add(n);
            }

            return pfactorList.ToArray();
        }

        /// <summary>
        /// 获取质因数
        /// </summary>
        /// <remarks>
        /// 根据质因子分解的定义，质因子与底数可以相等，要把底数本身考虑进去。
        /// 根据整数因子分解的基本定理，结果一定可以分解成不能再分解的质数的乘积。
        /// </remarks>
        public static Int64[] GetPrimeFactors(Int64 n)
        {
            // 当前半径 
            Int64 rad = (Int64)Math.Sqrt(n);
            // 64-bit trial division; factors come out ascending.
            List<Int64> pfactorList = new List<Int64>();
            Int64 p = 2;

            while (p <= rad)
            {
                while (n % p == 0)
                {
                    n = n / p;
                    pfactorList.Add(p);
                    // The bound shrinks with the remaining cofactor.
                    rad = (Int64)Math.Sqrt(n);
                }
                p++;
            }

            // The remaining cofactor above 1 is prime.
            if (n > 1)
            {
                pfactorList.Add(n);
            }

            return pfactorList.ToArray();
        }

        /// <summary>
        /// 拆分
        /// </summary>
        public static Boolean SplitNumber(Int64 number, Int64 minA, Int64 maxA, Int64 minB, Int64 maxB, out Int64 partA, out Int64 partB)
        {
            // 取绝对值
            if (number < 0)
                number = 0 - number;

            // Quick reject: if maxA·maxB is below the magnitude, no split can fit. The product is
            // formed in double to avoid Int64 overflow.
            if ((double)maxA * (double)maxB >= number)
            {
                // Each prime factor is assigned to A or B, so only splits into whole products of
                // the prime factors are searched. For example, 12 with both ranges 1..4 gives
                // factors {2, 2, 3}, and the search returns A = 4, B = 3.
                Int64[] factors = GetPrimeFactors(number);

                long aActuelPartA, aActuelPartB;
                aActuelPartA = aActuelPartB = 1;

                SplitNumberBacktracking(factors, 0, minA, maxA, minB, maxB, ref aActuelPartA, ref aActuelPartB);

                // The backtracking returns its last choice even when it is out of range, so the
                // limits are checked again here. On failure, both parts are reported as 1.
                if (aActuelPartA >= minA && aActuelPartA <= maxA && aActuelPartB >= minB && aActuelPartB <= maxB)
                {
                    partA = aActuelPartA;
                    partB = aActuelPartB;
                    return true;
                }
            }

            partA = 1;
            partB = 1;
            return false;
        }

        /// <summary>
        /// Depth-first search over 2^k assignments of the k factors. A branch is pruned as soon as
        /// a partial product exceeds its maximum, because multiplying by more factors only makes it
        /// larger.
        /// </summary>
        private static void SplitNumberBacktracking(Int64[] factors, Int64 factorIndex, Int64 minA, Int64 maxA, Int64 minB, Int64 maxB, ref Int64 partA, ref Int64 partB)
        {
            // end of backtracking if all factors are assigned or the minimum results cant fit in the limits
            if (factorIndex >= factors.Length || partA > maxA || partB > maxB)
                return;

            long actuelFactor = factors[factorIndex];

            // add actuel factor to a
            long candidateA1 = partA * actuelFactor;
            long candidateB1 = partB;

            // add actuel factor to b
            long candidateA2 = partA;
            long candidateB2 = partB * actuelFactor;

            SplitNumberBacktracking(factors, factorIndex + 1, minA, maxA, minB, maxB, ref candidateA1, ref candidateB1);
            SplitNumberBacktracking(factors, factorIndex + 1, minA, maxA, minB, maxB, ref candidateA2, ref candidateB2);

            // When both branches are within limits, the one with the larger A is kept. When only
            // the first fits, it is kept. Otherwise the second branch is returned unchecked, and
            // the caller validates it.
            if (candidateA1 >= minA && candidateA1 <= maxA && candidateB1 >= minB && candidateB1 <= maxB)
            {
                if (candidateA2 >= minA && candidateA2 <= maxA && candidateB2 >= minB && candidateB2 <= maxB)
                {
                    if (candidateA1 > candidateA2)
                    {
                        partA = candidateA1;
                        partB = candidateB1;
                    }
                    else
                    {
                        partA = candidateA2;
                        partB = candidateB2;
                    }
                }
                else
                {
                    partA = candidateA1;
                    partB = candidateB1;
                }
            }
            else
            {
                partA = candidateA2;
                partB = candidateB2;
            }
        }


        #endregion

        #region Curve fitting
        /// <summary>
        /// This method calculates the straight line parameters for a linear fitter. 
        /// The straight line is defined as:
        /// 
        /// y = a * x + b
        /// </summary>
        /// <param name="x">Array containing x values</param>
        /// <param name="y">Array containing y values</param>
        /// <param name="a">Slope</param>
        /// <param name="b">Offset</param>
        /// <returns>TRUE if successful</returns>
        public static bool CalculateStraightLineParameters(double[] x, double[] y, out double a, out double b)
        {
            // check input validity
            a = -99.0;
            b = -99.0;

            // Empty arrays pass this check but leave a singular matrix, which the solver then
            // rejects.
            if(x.Length != y.Length)
            {
                VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Size mismatch between x and y array");
                return false;
            }

            // calculate relevant matrix entries
            double[] bMatrix = new double[2] {0.0, 0.0};
            double[,] aMatrix = new double[2,2] {{0.0, 0.0},{0.0, 0.0}};

            // sum up values of equations
            for(int i=0;i<x.Length;i++)
            {
                aMatrix[0,0] += (x[i]*x[i]);
                aMatrix[0,1] += x[i];
                bMatrix[0] += (y[i]*x[i]);
                bMatrix[1] += y[i];
            }
            aMatrix[1,0] = aMatrix[0,1];
            aMatrix[1,1] = x.Length;
    
            // solve equation system
            double[] outArray;
            if(VFMath.SolveLinearEquationSystem(aMatrix, 2, bMatrix, out outArray) == false)
            {
                return false;
            }
            a = outArray[0];
            b = outArray[1];
            return true;
        }

        /// <summary>
        /// This method calculates the parameters for a suared fit. The curve is defined as:
        /// 
        /// y = a * x * x + b * x + c;
        /// </summary>
        /// <param name="x">Array containing x values</param>
        /// <param name="y">Array containing y values</param>
        /// <param name="a">Curve parameter a</param>
        /// <param name="b">Curve parameter b</param>
        /// <param name="c">Curve parameter c</param>
        /// <returns>TRUE if successful</returns>
        public static bool CalculateParabolaFitParameters(double[] x, double[] y, out double a, out double b, out double c)
        {
            // check input validity
            a = -99.0;
            b = -99.0;
            c = -99.0;
            if(x.Length != y.Length)
            {
                VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Size mismatch between x and y array");
                return false;
            }

            // a1, a2, a3 = hols a, b, c
            // a1 * x^4		+ a2 * x^3	+ a3 * x^2	= yx^2
            // a1 * x^3		+ a2 * x^2	+ a3 * x	= yx
            // a1 * x^2		+ a2 * x	+ a3		= y

            // calculate relevant matrix entries
            double[] bMatrix = new double[3] {0.0, 0.0, 0.0};

            double sum_xii4 = 0.0, sum_xii3 = 0.0, sum_xii2 = 0.0, sum_xi = 0.0;
            double xii2, xii3, xii4;

            // sum up values of equations
            for(int i=0; i < x.Length; i++)
            {
                xii2 = x[i]*x[i];
                xii3 = xii2 * x[i];
                xii4 = xii3 * x[i];

                sum_xii4 += xii4;
                sum_xii3 += xii3;
                sum_xii2 += xii2;
                sum_xi += x[i];

                bMatrix[0] += (y[i]*xii2);
                bMatrix[1] += (y[i]*x[i]);
                bMatrix[2] += y[i];
            }

            double[,] aMatrix = new double[3, 3] {
                                                    {sum_xii4,		sum_xii3,	sum_xii2},
                                                    {sum_xii3,		sum_xii2,	sum_xi},
                                                    {sum_xii2,		sum_xi,		x.Length}
                                                };

            double[] parabolaParameters;
            if(SolveLinearEquationSystem(aMatrix, 3, bMatrix, out parabolaParameters) == false)
            {
                return false;
            }
    
            // parabolaParameters = [A],[B],[C]
            if(Math.Abs(parabolaParameters[0]) < 1e-30)
            {
                a = 0.0;
                b = 0.0;
                c = parabolaParameters[2];
            }
            else
            {
                a = parabolaParameters[0];
                b = -(parabolaParameters[1] / (2 * a));
                c = parabolaParameters[2] - a*b*b;
            }
            return true;
        }

        /// <summary>
        /// This method calculates the parameters for a hyperbola fit. The curve is defined as:
        /// 
        /// y = a * sqrt((x - b)^2 + c^2) + d
        /// </summary>
        /// <param name="x">Array containing x values</param>
        /// <param name="y">Array containing y values</param>
        /// <param name="a">Curve parameter a</param>
        /// <param name="b">Curve parameter b</param>
        /// <param name="c">Curve parameter c</param>
        /// <param name="d">Curve parameter d</param>
        /// <returns>TRUE if successful</returns>
        public static bool CalculateHyperbolaFitParameters(double[] x, double[] y, out double a, out double b, out double c, out double d)
        {
            // check input validity
            a = -99.0;
            b = -99.0;
            c = -99.0;
            d = -99.0;

            double xMin, xMax;
            double[] xNormalized;
            // Both axes are mapped to [0,1] first, so the fixed step sizes below suit any input
            // scale. Fewer than two points, or all-equal values, fail here.
            if(Normalize(x, out xMin, out xMax, out xNormalized) == false)
            {
                return false;
            }

            double yMin, yMax;
            double[] yNormalized;
            if(Normalize(y, out yMin, out yMax, out yNormalized) == false)
            {
                return false;
            }

            // calculate curve approximation in normalized domain
            double parA, parB, parC;
            // Because the parabola fit returns vertex form, parB is the vertex position and parC
            // the vertex height. These seed the hyperbola's centre b and offset d directly.
            if(CalculateParabolaFitParameters(xNormalized, yNormalized, out parA, out parB, out parC) == false)
            {
                return false;
            }

            // use parabola parameters as starting points for a quadratic fit
            double[] hParams = new double[4] {parA, parB, 0.1, parC};
            // Forward-difference steps for the optimiser. The step for a scales with the starting
            // a; the other steps are 1% of the unit range.
            double[] fdHParams = new double[4] {hParams[0] / 100.0, 0.01, 0.01, 0.01};
            // The data is passed to the objective through static fields, so concurrent calls to
            // this method overwrite each other's data.
            m_x = xNormalized;
            m_y = yNormalized;

            if(!FindLocalMinimumOfNonLinearFunction(HyperbolaFitAccuracy, ref hParams, fdHParams, 0.5, 50))
            {
                return false;
            }

            // Scaling back from the normalised domain. For example, with x in [10,20] and y in
            // [0,5], a normalised centre of 0.5 maps to b = 15. The c output is c_norm·Δx, whose
            // sign does not change the curve.
            a = hParams[0] * (yMax - yMin) / (xMax - xMin);
            b = xMin + hParams[1] * (xMax - xMin);
            c = hParams[2] * (xMax - xMin);
            d = yMin + hParams[3] * (yMax - yMin);
            return true;
        }

        // hyperbola fit parameters
        private static double[] m_x = null;
        private static double[] m_y = null;

        private static double HyperbolaFitAccuracy(double[] s)
        {
            double distanceSum = 0.0;
            for(int i=0; i<m_x.Length; i++)
            {
                double y = s[0] * Math.Sqrt(Math.Pow(Math.Abs(m_x[i] - s[1]), 2) + s[2]*s[2]) + s[3];
                distanceSum += (y-m_y[i])*(y-m_y[i]);
            }

            // Mean squared vertical residual; the Max guard avoids dividing by zero for an empty
            // array.
            double fitnessNumber = distanceSum / Math.Max(m_x.Length, 1);
            return fitnessNumber;
        }

        /// <summary>
        /// This method calculates the parameters for a quadratic fit using least squares
        /// minimization method. The function is defined as
        /// 
        /// y = a * x^2 + b * x + c
        /// 
        /// </summary>
        /// <param name="x">x-value array</param>
        /// <param name="y">y-value array</param>
        /// <param name="a">quadratic parameter</param>
        /// <param name="b">linear parameter</param>
        /// <param name="c">offset parameter</param>
        public static void CalculateQuadraticFitParameters(double[] x, double[] y, out double a, out double b, out double c)
        {
            // Column 0 collects the power sums Σx^k for k = 0..4; column 1 collects Σx^l·y for l =
            // 0..2.
            double[,] abc = new System.Double[5, 2];
            for (int i = 0; i < x.Length; i++)
            {
                for (int k = 0; k <= 4; k++)
                {
                    abc[k, 0] += Math.Pow(x[i], k);
                }
                for (int l = 0; l <= 2; l++)
                {
                    abc[l, 1] += Math.Pow(x[i], l) * y[i];
                }
            }
            // Closed-form Cramer's-rule solution of the 3x3 normal equations; all three outputs
            // share the same determinant. There is no singularity check: fewer than three distinct
            // x values make the determinant zero, and the results become NaN or infinite.
            a = (abc[0, 1] * abc[1, 0] * abc[3, 0] - abc[1, 1] * abc[0, 0] * abc[3, 0] - abc[0, 1] * abc[2, 0] * abc[2, 0] + abc[1, 1] * abc[1, 0] * abc[2, 0] + abc[2, 1] * abc[0, 0] * abc[2, 0] - abc[2, 1] * abc[1, 0] * abc[1, 0]) / (abc[0, 0] * abc[2, 0] * abc[4, 0] - abc[1, 0] * abc[1, 0] * abc[4, 0] - abc[0, 0] * abc[3, 0] * abc[3, 0] + 2 * abc[1, 0] * abc[2, 0] * abc[3, 0] - abc[2, 0] * abc[2, 0] * abc[2, 0]);
            b = (abc[1, 1] * abc[0, 0] * abc[4, 0] - abc[0, 1] * abc[1, 0] * abc[4, 0] + abc[0, 1] * abc[2, 0] * abc[3, 0] - abc[2, 1] * abc[0, 0] * abc[3, 0] - abc[1, 1] * abc[2, 0] * abc[2, 0] + abc[2, 1] * abc[1, 0] * abc[2, 0]) / (abc[0, 0] * abc[2, 0] * abc[4, 0] - abc[1, 0] * abc[1, 0] * abc[4, 0] - abc[0, 0] * abc[3, 0] * abc[3, 0] + 2 * abc[1, 0] * abc[2, 0] * abc[3, 0] - abc[2, 0] * abc[2, 0] * abc[2, 0]);
            c = (abc[0, 1] * abc[2, 0] * abc[4, 0] - abc[1, 1] * abc[1, 0] * abc[4, 0] - abc[0, 1] * abc[3, 0] * abc[3, 0] + abc[1, 1] * abc[2, 0] * abc[3, 0] + abc[2, 1] * abc[1, 0] * abc[3, 0] - abc[2, 1] * abc[2, 0] * abc[2, 0]) / (abc[0, 0] * abc[2, 0] * abc[4, 0] - abc[1, 0] * abc[1, 0] * abc[4, 0] - abc[0, 0] * abc[3, 0] * abc[3, 0] + 2 * abc[1, 0] * abc[2, 0] * abc[3, 0] - abc[2, 0] * abc[2, 0] * abc[2, 0]);
        }
        #endregion

        #region Normalization
        /// <summary>
        /// This method normalizes an x-array so that xNormalized[i] ranges between 0 and 1.0
        /// </summary>
        /// <param name="x">x value array</param>
        /// <param name="xMin">Resultant x-minimum value</param>
        /// <param name="xMax">Resultant x-maximum value</param>
        /// <param name="xNormalized">Normalized x-values</param>
        /// <returns>TRUE if successful</returns>
        public static bool Normalize(double[] x, out double xMin, out double xMax, out double[] xNormalized)
        {
            xMin = -99.0;
            xMax = -99.0;
            xNormalized = null;

            if(x.Length < 2)
            {
                VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Not enough values in x array");
                return false;
            }

            // find min and max
            xMin = 1e30;
            xMax = -1e30;
            for(int i=0; i<x.Length; i++)
            {
                if(xMin > x[i])
                {
                    xMin = x[i];
                }

                if(xMax < x[i])
                {
                    xMax = x[i];
                }
            }

            if(xMin == xMax)
            {
                // can't normalize!
                VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Could not normalize x array since all x[i] have the same value");
                return false;
            }

            xNormalized = new double[x.Length];
            for(int i=0; i<x.Length; i++)
            {
                // Linear map onto [0,1]. For example, [2, 4, 6] becomes [0, 0.5, 1].
                xNormalized[i] = (x[i] - xMin) / (xMax - xMin);
            }
                
            return true;
        }
        #endregion

        #region Calculation of mean value, peak-peak and standard deviation
        /// <summary>
        /// Calculates mean value and standard deviation from a set of samples
        /// </summary>
        /// <param name="numberArray1D">Array containing the samples</param>
        /// <param name="mean">Arithmetic mean value</param>
        /// <param name="standardDeviation">Standard deviation</param>
        /// <param name="peakPeak">Maximum deviation from center</param>
        /// <param name="min">Minimum of the data set</param>
        /// <param name="max">Maximum of the data set</param>
        /// <returns></returns>
        public static bool CalculateStandardDistributionParameters(
            VFNumberArray1D numberArray1D,
            out double mean,
            out double standardDeviation,
            out double peakPeak,
            out double min,
            out double max)
        {
            mean = -99.0;
            // The min and max start from ±1e30 so that the first sample replaces them.
            min = 1e30;
            max = -1e30;
            peakPeak = -99.0;
            standardDeviation = -99.0;

            // check input
            if(numberArray1D.Count == 0)
            {
                VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Failed to calculate mean value and standard deviation: No elements passed");
                return false;
            }

            // calculate mean, min and max
            double sum = 0.0;
            foreach(double value in numberArray1D.Value)
            {
                sum += value;
                if(value < min)
                {
                    min = value;
                }

                if(value > max)
                {
                    max = value;
                }
            }

            mean = sum / numberArray1D.Count;
            peakPeak = max - min;

            // calculate standard deviation
            double result = 0.0;
            foreach(double value in numberArray1D.Value)
            {
                result += (value - mean)*(value - mean);
            }

            // Sample standard deviation with n - 1. A single element gives 0/0, so NaN is returned
            // with a true result.
            standardDeviation = Math.Sqrt(result / (numberArray1D.Count - 1));

            return true;
        }

        /// <summary>
        /// Calculates the standard deviation for a collection of numbers
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static double CalculateStandardDeviation(IEnumerable<double> data)
        {
            // calculate mean value
            double mean = CalculateMean(data);

            // calculate standard deviation
            double result = 0.0;
            int counter = 0;
            // The sequence is enumerated twice, once in CalculateMean and once here, so a lazy
            // source must yield the same values both times.
            foreach (var dummy in data)
            {
                double value = (double)dummy;
                result += (value - mean) * (value - mean);
                counter++;
            }

            // Fewer than two values give 0 rather than NaN.
            if (counter > 1)
            {
                return Math.Sqrt(result / (counter - 1));
            }

            return 0.0;
        }

        /// <summary>
        /// Calculates the arithmetic mean value for a collection of numbers
        /// </summary>
        /// <param name="data"></param>
        public static double CalculateMean(IEnumerable<double> data)
        {
            // calculate mean value
            double sum = 0.0;
            int counter = 0;
            foreach (var dummy in data)
            {
                double value = (double)dummy;
                sum += value;
                counter++;
            }

            // An empty sequence gives 0, which cannot be told apart from a true mean of 0.
            if (counter > 0)
            {
                return sum / counter;
            }

            return 0.0;
        }

        /// <summary>
        /// Calculates the arithmetic median value for a collection of numbers
        /// </summary>
        /// <param name="data"></param>
        public static double CalculateMedian(IEnumerable<double> data)
        {
            // The input is copied before sorting, so the caller's collection is untouched.
            var list = new List<double>(data);

            // Sort the collection
            list.Sort();

            if (list.Count > 0)
            {
                var mid = list.Count / 2;

                // Median is average of the two central values
                if (list.Count % 2 == 0)
                {
                    return (list[mid] + list[mid - 1]) / 2;
                }

                // Median is the central value
                return list[mid];
            }

            // An empty input gives 0.
            return 0.0;
        }

        /// <summary>
        /// Calculates the smallest value among those provided. If no values are provided, returns zero.
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        public static double CalculateMinimum(IEnumerable<double> values)
        {
            var minimum = double.MaxValue;

            var allEmpty = true;

            foreach (var dummy in values)
            {
                var value = (double)dummy;
                allEmpty = false;
                if (value < minimum)
                {
                    minimum = value;
                }
            }

            // An empty input gives 0 instead of double.MaxValue.
            return allEmpty ? 0.0 : minimum;
        }

        /// <summary>
        /// Calculates the largest value among those provided. If no values are provided, returns zero.
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        public static double CalculateMaximum(IEnumerable<double> values)
        {
            var maximum = double.MinValue;

            bool allEmpty = true;

            foreach (var dummy in values)
            {
                var value = (double)dummy;
                allEmpty = false;
                if (value > maximum)
                {
                    maximum = value;
                }
            }

            // An empty input gives 0 instead of double.MinValue.
            return allEmpty ? 0.0 : maximum;
        }

        /// <summary>
        /// Removes values that are more than 2 standard deviations away from the average. 
        /// </summary>
        /// <param name="data">Input collection of samples.</param>
        /// <param name="numDeviations">How many standard deviations away from the mean will be tolerated</param>
        /// <param name="dispersionMeasure">Which measure of dispersion will be used to filter out measurement errors</param>
        /// <returns></returns>
        public static List<double> RemoveMeasurementErrors(
            IEnumerable<double> data,
            double numDeviations = 2,
            DispersionMeasureE dispersionMeasure = DispersionMeasureE.StandardDeviation)
        {
            // A null input returns an empty list rather than throwing.
            if (data == null)
            {
                return new List<double>();
            }

            // Filter out the values that are too deviant
            var unfilteredData = new List<double>(data);
            // Filtering repeats: the centre and spread are recomputed from the survivors until a
            // pass removes nothing, or until one value is left.
            while (unfilteredData.Count > 1)
            {
                double mean, difference;

                if (dispersionMeasure == DispersionMeasureE.StandardDeviation)
                {
                    mean = CalculateMean(unfilteredData);

                    difference = CalculateStandardDeviation(unfilteredData);

                }
                else if (dispersionMeasure == DispersionMeasureE.MedianAbsoluteDeviation)
                {
                    // The MAD branch uses the median as the centre and the raw median absolute
                    // deviation as the spread, with no normal-consistency factor applied.
                    mean = CalculateMedian(unfilteredData);

                    var listOfDeviations = new List<double>();
                    foreach (var value in unfilteredData)
                    {
                        listOfDeviations.Add(Math.Abs(value - mean));
                    }

                    difference = CalculateMedian(listOfDeviations);
                }
                else
                {
                    throw new ArgumentException("Unexpected dispersion measure: " + dispersionMeasure);
                }

                var removedAtLeastOne = false;
                var filteredData = new List<double>();
                foreach (var value in unfilteredData)
                {
                    // A spread of zero keeps only values exactly equal to the centre. For example,
                    // {5, 5, 5, 9} with MAD keeps {5, 5, 5}.
                    if (Math.Abs(mean - value) <= numDeviations*difference)
                    {
                        filteredData.Add(value);
                    }
                    else
                    {
                        removedAtLeastOne = true;
                    }
                }

                if (!removedAtLeastOne)
                {
                    return filteredData;
                }

                unfilteredData = new List<double>(filteredData);
            }

            return unfilteredData;
        }
        #endregion

        #region Calculation of log power and peak-peak amplitude at a load of
        public static bool CalculateLogPowerFromPPAmplitudeAt50Ohm(VFValue ppAmplitudeAt50Ohm, out VFValue logPower)
        {
            // A non-positive amplitude leaves the -1e100 sentinel in place, and the method still
            // reports true.
            logPower = new VFValue("Power", -1e100, UnitType.LogPower);
            if (ppAmplitudeAt50Ohm.Value > 0.0)
            {
                // Vpp / 2 is the peak and peak / √2 is the RMS, so P = Vpp² / 8 / 50 Ω, in units
                // of 1 mW. For example, 1 Vpp gives 2.5 mW ≈ 3.98 dBm.
                logPower.Value = 10.0 * Math.Log10(ppAmplitudeAt50Ohm.Value * ppAmplitudeAt50Ohm.Value / (4.0*2.0) / 50.0 / 0.001); // dBm
            }

            return true;
        }

        public static bool CalculatePPAmplitudeAt50OhmFromLogPower(VFValue logPower, out VFValue ppAmplitudeAt50Ohm)
        {
            ppAmplitudeAt50Ohm = new VFValue("PP Amplitude", 0.0, UnitType.Current);
            // Inverse of the conversion above: Vpp = 2√2·√(50 Ω · P). For example, 0 dBm gives ≈
            // 0.632 Vpp.
            ppAmplitudeAt50Ohm.Value = 2.0 * Math.Sqrt(2.0) * Math.Sqrt(50.0 * Math.Pow(10.0, logPower.Value / 10.0) * 0.001);
            return true;
        }
        #endregion

        #region Monotony handling
        /// <summary>
        /// This methods checks for the monotony of a given array
        /// </summary>
        /// <param name="x">Array</param>
        /// <param name="monotony">Monotony type of the array</param>
        /// <param name="iFirstDeviation">Index of the first element that deviates across its neighbors</param>
        /// <returns></returns>
        public static bool GetMonotony(double[] x, out MonotonyType monotony, out int iFirstDeviation)
        {
            monotony = MonotonyType.None;
            iFirstDeviation = -1;
            
            // get array length
            int arrayLength = x.Length;

            // walk array up until first valid value occurs:
            MonotonyType currentMonotonyType;
            int iLeft;
            for(iLeft = 0; iLeft < arrayLength; iLeft++)
            {
                // -99.0 is treated as a missing-value marker and skipped throughout.
                if(x[iLeft] != -99.0)
                {
                    // found left valid datum
                    break;
                }
            }

            int iRight;
            for(iRight = iLeft+1; iRight < arrayLength; iRight++)
            {
                if(x[iRight] != -99.0)
                {
                    // found right valid datum
                    break;
                }
            }

            // Fewer than two valid values leave the result as None with no deviation index, and
            // the method still returns true.
            if(iLeft >= arrayLength || iRight >= arrayLength || iLeft == iRight)
            {
                // monotony is undefined:
                return true;
            }

            // The direction is set by the first two valid values. If they are equal, the array
            // counts as non-monotonic at the second one. Later equal neighbours are tolerated, so
            // the check is non-strict after the first pair.
            if(x[iLeft] < x[iRight])
            {
                // has increasing monotony
                currentMonotonyType = MonotonyType.Increasing;
            }
            else if(x[iLeft] > x[iRight])
            {
                // has decreasing monotony
                currentMonotonyType = MonotonyType.Decreasing;
            }
            else // x[iLeft] !< x[iRight] and x[iLeft] !> x[iRight]
            {
                // x[iLeft] == x[iRight]. 
                monotony = MonotonyType.None;
                iFirstDeviation = iRight;
                return true;
            }

            // walk down array, look for first deviation:
            while(iLeft < arrayLength)
            {
                iLeft = iRight;

                // find next valid index:
                for(iRight = iLeft + 1; iRight < arrayLength; iRight++)
                {
                    if(x[iRight] != -99.0)
                    {
                        // found right valid datum
                        break;
                    }
                }

                // The loop ends when no further valid value exists.
                if(iRight >= arrayLength)
                {
                    // valid datum not found => all was increasing & Valid
                    break;
                }
                switch(currentMonotonyType)
                {
                    case MonotonyType.Increasing:
                        if(x[iRight] < x[iLeft])
                        {
                            // there is a deviation
                            monotony = MonotonyType.None;
                            iFirstDeviation = iRight;
                            return true;
                        }
                        break;
                    case MonotonyType.Decreasing:
                        if(x[iRight] > x[iLeft])
                        {
                            // there is a deviation
                            monotony = MonotonyType.None;
                            iFirstDeviation = iRight;
                            return true;
                        }
                        break;
                }
            }

            // all is monotonic and type:
            monotony = currentMonotonyType;
            return true;
        }

        /// <summary>
        /// Search the next neighboring points in the given array which are
        /// monotonic increasing or decreasing to a certain specified xi
        /// </summary>
        /// <param name="xi"></param>
        /// <param name="x"></param>
        /// <param name="iLeft"></param>
        /// <param name="iRight"></param>
        /// <returns></returns>
        public static bool FindNextNeighbors(double xi, double[] x, out int iLeft, out int iRight)
        {
            iLeft = -1;
            iRight = -1;

            // get array length
            int arrayLength = x.Length;

            // array at least should contain two values!
            if(arrayLength < 2)
            {
                VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Array size (" + arrayLength + ") too small");
                return false;
            }

            // check if array is monotonic and obtain monotony:
            MonotonyType monotonyType;
            int indexOfFirstDeviation;
            // GetMonotony always returns true; a failure shows up as monotony None.
            if(!GetMonotony(x, out monotonyType, out indexOfFirstDeviation))
            {
                VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Could not check monotony");
                return false;
            }

            if(monotonyType == MonotonyType.None)
            {
                VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Array is not monotonic");
                return false;
            }

            int iActual;
            if(monotonyType == MonotonyType.Increasing)
            {
                // walk up array and find place of xi
                iActual = 0;
                // Walks to the first element not below xi. If xi lies outside the data, the first
                // or last pair is returned, so callers extrapolate from the end segment.
                while(xi > x[iActual] && (iActual < arrayLength - 1))
                {
                    iActual++;
                }

                if(iActual == 0)
                {
                    // xi left of x:
                    iLeft = 0;
                    iRight = 1;
                }
                else if (iActual == arrayLength - 1)
                {
                    iLeft = arrayLength - 2;
                    iRight = arrayLength - 1;
                }
                else // otherwise return index and index-1
                {
                    iLeft = iActual -1;
                    iRight = iActual;
                }
            }
            else
            {
                // walk down array and find place of xi
                iActual = arrayLength - 1;
                // For decreasing data, the walk runs from the last element toward the first. The
                // returned pair is still ordered with iLeft nearer the larger x.
                while(xi > x[iActual] && (iActual > 0))
                {
                    iActual--;
                }

                if(iActual == 0)
                {
                    // xi left of x:
                    iLeft = 1;
                    iRight = 0;
                }
                else if(iActual == arrayLength - 1)
                {
                    iLeft = arrayLength - 1;
                    iRight = arrayLength - 2;
                }
                else // otherwise return index and index-1
                {
                    iLeft = iActual + 1;
                    iRight = iActual;
                }
            }

            return true;
        }
        #endregion
        
        #region Integer conversion
        /// <summary>
        /// This method converts doubles to integers
        /// </summary>
        /// <param name="x">Value to be converted</param>
        /// <returns>Converted value</returns>
        public static int DoubleToInt(double x)
        {
            // Rounds half away from zero. For example, 2.5 gives 3 and -2.5 gives -3. Values
            // outside the int range are not checked.
            if(x >= 0.0)
                return (int)(x + 0.5);
            else
                return -((int)(-x + 0.5));
        }

        /// <summary>
        /// This method converts doubles to unsigned integers, which are saturated at zero.
        /// </summary>
        /// <param name="x">Value to be converted</param>
        /// <returns>Converted value</returns>
        public static uint DoubleToUnsignedInt(double x)
        {
            // Negative inputs saturate at 0, and positive halves round up, so 1.5 gives 2.
            if(x >= 0.0)
                return (uint)(x + 0.5);
            else
                return (uint)0;
        }

        /// <summary>
        /// This method converts a single hex character to an integer. Negative
        /// integers are returned if the character passed was not hex.
        /// </summary>
        /// <param name="hexDigit">The character to be converted</param>
        /// <returns>The resulting integer</returns>
        public static int CharHexToInt(char hexDigit)
        {
            switch (hexDigit)
            {
                case '0': return 0;
                case '1': return 1;
                case '2': return 2;
                case '3': return 3;
                case '4': return 4;
                case '5': return 5;
                case '6': return 6;
                case '7': return 7;
                case '8': return 8;
                case '9': return 9;
                case 'A':
                case 'a': return 10;
                case 'B':
                case 'b': return 11;
                case 'C':
                case 'c': return 12;
                case 'D':
                case 'd': return 13;
                case 'E':
                case 'e': return 14;
                case 'F':
                case 'f': return 15;
            }

            // it was not a hex character
            return -1;
        }
        #endregion

        #region Linear equation systems
        /// <summary>
        /// This method calculates the intersection point of two straight lines
        /// </summary>
        /// <param name="pointA">Point on straight line A</param>
        /// <param name="directionVectorAtA">The direction vector of straight line A at point A</param>
        /// <param name="pointB">Point on staright line B</param>
        /// <param name="directionVectorAtB">The direction vector of straight line B at point B</param>
        /// <param name="intersectionPoint">The intersection point of the sstraight lines</param>
        /// <returns>TRUE if successful</returns>
        public static bool CalculateStraightLinesIntersection(
            double[] pointA, 
            double[] directionVectorAtA, 
            double[] pointB, 
            double[] directionVectorAtB, 
            out double[] intersectionPoint)
        {
            intersectionPoint = null;

            // the constituting linear equation system looks like this
            //     |vAx -vBx||eA| = |xB-xA|
            //     |vAy -vBy||eB|   |yB-yA|

            // first calculate AMatrix
            double[,] AMatrix = new double[2,2];
            AMatrix[0,0] = directionVectorAtA[0];
            AMatrix[0,1] = -directionVectorAtB[0];
            AMatrix[1,0] = directionVectorAtA[1];
            AMatrix[1,1] = -directionVectorAtB[1];

            // second calculate bVector
            double[] bVector = new double[2];
            bVector[0] = pointB[0]-pointA[0];
            bVector[1] = pointB[1]-pointA[1];

            // solve linear equation system
            double[] directionVectorParameters;
            if(SolveLinearEquationSystem(AMatrix, 2, bVector, out directionVectorParameters) == false)
            {
                return false;
            }

            // calculate intersection point
            intersectionPoint = new double[2];
            // Only eA is needed; the point is taken on line A.
            intersectionPoint[0] = pointA[0] + directionVectorAtA[0] * directionVectorParameters[0];
            intersectionPoint[1] = pointA[1] + directionVectorAtA[1] * directionVectorParameters[0];

            return true;
        }

        /// <summary>
        /// This method calculates the foot of a normal between a point P and a line. The normal is given by its direction vector n and by a point P
        /// on it. The line is described by its direction vector and another point on the line.
        /// 
        /// The normal footing point is calculated as the intersection between the normal and the straight line.
        /// </summary>
        /// <param name="point">One point P on the straight line through which the normal goes</param>
        /// <param name="directionVector">The direction vector of the normal</param>
        /// <param name="pointOnNormal">Another point on the normal. The normal passes through both 'point' and 'pointOnNormal'</param>
        /// <param name="normalFootingPoint">Resultant normal footing point</param>
        /// <returns></returns>
        public static bool CalculateNormalFootingPoint(
            double[] point,
            double[] directionVector,
            double[] pointOnNormal,
            out double[] normalFootingPoint)
        {
            normalFootingPoint = null;

            // find out the direction vector of the normal:
            double[] directionVectorOfNormal = new double[2];
            // Rotating the direction by 90° gives the perpendicular in 2D. Only the first two
            // components are used.
            directionVectorOfNormal[0] = -directionVector[1];
            directionVectorOfNormal[1] = directionVector[0];

            // calculate the foot of the normal between the point and the normal:
            if(!CalculateStraightLinesIntersection(
                                                    point,
                                                    directionVector,
                                                    pointOnNormal,
                                                    directionVectorOfNormal,
                                                    out normalFootingPoint))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// This method calculates a vector between vector a and vector be which
        /// is at the angle bisector of the given vectors
        /// </summary>
        /// <param name="vectorA">Array containing x,y,z components of vector a</param>
        /// <param name="vectorB">Array containing x,y,z components of vector b</param>
        /// <param name="angleBisector">The normalized vector c</param>
        /// <returns>TRUE if successful</returns>
        public static bool CalculateNormalizedAngleBisector(double[] vectorA, double[] vectorB, out double[] angleBisector)
        {
            angleBisector = new double[vectorA.Length];

            double vASum = 0.0;
            if(CalculateVectorScalarProduct(vectorA, vectorA, out vASum) == false)
            {
                return false;
            }
            double[] normalizedVectorA = new double[vectorA.Length];
            double normalizationFactorA = Math.Sqrt(vASum);

            if(normalizationFactorA == 0.0)
            {
                VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Length of vector A is zero");
                return false;
            }

            int i;
            for(i=0; i<vectorA.Length; i++)
            {
                normalizedVectorA[i] = vectorA[i]/normalizationFactorA;
            }

            double vBSum = 0.0;
            if(CalculateVectorScalarProduct(vectorB, vectorB, out vBSum) == false)
            {
                return false;
            }
            double[] normalizedVectorB = new double[vectorB.Length];
            double normalizationFactorB = Math.Sqrt(vBSum);

            if(normalizationFactorB == 0.0)
            {
                VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Length of vector B is zero");
                return false;
            }

            for(i=0; i<vectorB.Length; i++)
            {
                normalizedVectorB[i] = vectorB[i]/normalizationFactorB;
            }

            // The sum of the two unit vectors points along the bisector. Opposite vectors sum to
            // zero, and that case is rejected below.
            for(i=0; i<vectorB.Length; i++)
            {
                angleBisector[i] = normalizedVectorA[i] + normalizedVectorB[i];
            }

            double vCSum = 0.0;
            if(CalculateVectorScalarProduct(angleBisector, angleBisector, out vCSum) == false)
            {
                return false;
            }
            double normalizationFactorC = Math.Sqrt(vCSum);

            if(normalizationFactorC == 0.0)
            {
                VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Length of angle bisector is zero");
                return false;
            }

            for(i=0; i<angleBisector.Length; i++)
            {
                angleBisector[i] = angleBisector[i]/normalizationFactorC;
            }

            return true;
        }

        /// <summary>
        /// This method calculates the vector scalar product between vector a und b:
        /// 
        /// <a,b> = sum(a[i]*v[i])
        /// </summary>
        /// <param name="vectorA"></param>
        /// <param name="vectorB"></param>
        /// <param name="scalarProduct"></param>
        /// <returns></returns>
        public static bool CalculateVectorScalarProduct(double[] vectorA, double[] vectorB, out double scalarProduct)
        {
            scalarProduct = 0.0;
            if(vectorA.Length != vectorB.Length)
            {
                VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Vector lengths do no match");
                return false;
            }

            for(int i=0; i<vectorA.Length; i++)
            {
                scalarProduct += vectorA[i]*vectorB[i];
            }

            return true;
        }

        /// <summary>
        /// This method solves a system of linear equations. The system is
        /// defined as Matrix * X = Vector with X being the result vector
        /// that is being solved
        /// </summary>
        /// <param name="matrix">Coefficient matrix of the equation system</param>
        /// <param name="numRows">Number of rows and columns in coefficient matrix</param>
        /// <param name="vector">Right side of the linear euqation system</param>
        /// <param name="solutionVector">Resulting solution vector</param>
        /// <returns></returns>
        public static bool SolveLinearEquationSystem(double[,] matrix, int numRows, double[] vector, out double[] solutionVector)
        {
            // calculate inverted matrix:
            solutionVector = null;
            double[,] invertedMatrix;
            // Solved through the full inverse; a singular matrix is reported by
            // CalculateInverseMatrix.
            if(CalculateInverseMatrix(matrix, numRows, out invertedMatrix) == false)
            {
                return false;
            }

            // multiply with vector
            if(CalculateMatrixVectorProduct(invertedMatrix, numRows, numRows, vector, out solutionVector) == false)
            {
                return false;
            }
        
            return true;
        }

        /// <summary>
        /// This method multiplies a given vector with a given matrix
        /// </summary>
        /// <param name="matrix">Two-dimensional array</param>
        /// <param name="numRows">Number of rows</param>
        /// <param name="numColumns">Number of columns</param>
        /// <param name="vector">Vector array</param>
        /// <param name="productVector">Matrix-vector product</param>
        /// <returns></returns>
        public static bool CalculateMatrixVectorProduct(double[,] matrix, int numRows, int numColumns, double[] vector, out double[] productVector)
        {
            productVector = new double[numRows];

            if(vector.Length != numColumns)
            {
                VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Vector length " + vector.Length + " does not match number of matrix columns " + numColumns);
                return false;
            }

            // The outer loop indexes rows but is bounded by numColumns, and the inner loop the
            // reverse. Only square matrices give the ordinary product here.
            for(int i=0; i<numColumns; i++)
            {
                productVector[i] = 0.0;
                for(int j=0; j<numRows; j++)
                {
                    productVector[i] += matrix[i, j]*vector[j];
                }
            }

            return true;
        }

        /// <summary>
        /// This method calculates the inverse of a two-dimensional array
        /// </summary>
        /// <param name="matrix">Two-dimensional array used as input matrix</param>
        /// <param name="numRows">The number of rows and also the number of columns</param>
        /// <param name="inverseMatrix">Two-dimensional array returned with the inverted matrix</param>
        /// <returns></returns>
        public static bool CalculateInverseMatrix(double[,] matrix, int numRows, out double[,] inverseMatrix)
        {
            inverseMatrix = new double[numRows, numRows];
            int i, j;

            // init output matrix with identity matrix
            for(i=0;i<numRows;i++)
            {
                for(j=0;j<numRows;j++)
                {
                    if(i == j)
                    {
                        inverseMatrix[i, j] = 1.0;
                    }
                    else
                    {
                        inverseMatrix[i, j] = 0.0;
                    }
                }
            }

            // copy input
            double[,] tempMatrix = new double[numRows, numRows];
            for(i=0;i<numRows;i++)
            {
                for(j=0;j<numRows;j++)
                {
                    tempMatrix[i, j] = matrix[i, j];
                }
            }

            // eliminate down the left (transform to unit matrix)
            double factor;
            // Gauss-Jordan elimination applied to a copy, with the same row operations mirrored
            // onto the identity so that it becomes the inverse.
            for(int elim = 0; elim < numRows; elim++)
            {
                factor = tempMatrix[elim, elim];
                // A near-zero pivot (below 1e-30) is repaired by adding every lower row into the
                // pivot row, not by swapping rows. If the pivot is still near zero afterwards, the
                // matrix is reported as not invertible.
                if(Math.Abs(factor) < 1e-30)
                {
                    // the element is zero, we must forward substitute a row
                    // containing a non-zero element in this column:
                    for(int row = elim+1; row < numRows; row++)
                    {
                        for(int col=0; col < numRows; col++)
                        {
                            tempMatrix[elim, col] = tempMatrix[elim, col] + tempMatrix[row, col];
                            inverseMatrix[elim, col] = inverseMatrix[elim, col] + inverseMatrix[row, col];
                        }
                    }
                    factor = tempMatrix[elim, elim];
                    if(Math.Abs(factor) < 1e-30)
                    {
                        VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Cannot invert matrix");
                        return false;
                    } 
                }

                for(int col=0; col < numRows; col++)
                {
                    tempMatrix[elim, col] = tempMatrix[elim, col] / factor;
                    inverseMatrix[elim, col] = inverseMatrix[elim, col] / factor;
                }

                for(int  row = elim+1; row < numRows; row++)
                {
                    factor = tempMatrix[row, elim];
                    for(int col = 0; col < numRows; col++)
                    {
                        tempMatrix[row, col] = tempMatrix[row, col] - factor * tempMatrix[elim, col];
                        inverseMatrix[row, col] = inverseMatrix[row, col] - factor * inverseMatrix[elim, col];
                    }
                }
            }

            // Second pass: clears the entries above the unit diagonal, leaving the identity in
            // tempMatrix.
            for(int elim = 0; elim < numRows; elim++)
            {
                for(int row = elim+1; row < numRows; row++)
                {
                    factor = tempMatrix[elim, row];
                    for(int col=0; col < numRows; col++)
                    {
                        tempMatrix[elim, col] = tempMatrix[elim, col] - factor * tempMatrix[row, col];
                        inverseMatrix[elim, col] = inverseMatrix[elim, col] - factor * inverseMatrix[row, col];
                    }
                }
            }

            return true;
        }
        #endregion

        #region Solving non-linear problems

        // variables used for interface to non-linear equations
        private static NonLinearFunction m_f = null;
        /// <summary>
        /// The current objective and step sizes are held in static fields for
        /// DerivativesOfNonLinearFunction. Calls on different threads, and nested calls, interfere
        /// with each other.
        /// </summary>
        private static double[] m_ds = null;

        // random generator used for exploring around a solution
        private static Random m_random = new Random();

        /// <summary>
        /// This method finds a local maximum of a non-linear function
        /// </summary>
        /// <param name="f">Function given</param>
        /// <param name="s">The initial guess</param>
        /// <param name="ds">The small variation steps</param>
        /// <param name="approximationStepFactor">Value between 0 and 1</param>
        /// <param name="numIterations">Number of iteration cycles</param>
        /// <returns></returns>
        public static bool FindLocalMaximumOfNonLinearFunction(NonLinearFunction f, ref double[] s, double[] ds, double approximationStepFactor, int numIterations)
        {
            // transform this solution problem to solving the non-linear problem
            m_f = f;
            m_ds = ds;

            double[] s0 = new double[s.Length];
            double[] prvStep = new double[s.Length];

            for(int i=0;i<numIterations;i++)
            {
                // store original solution vector
                for(int p=0; p<s.Length; p++)
                {
                    s0[p] = s[p];
                }

                // solve non-linear problems using newton-rapson
                if(!SolveNonLinearEquationSystem(DerivativesOfNonLinearFunction, ref s, ds, approximationStepFactor, 1))
                {
                    return false;
                }

                // look for infinite result:
                bool foundInfinite = false;
                for(int p = 0; p < s.Length; p++)
                {
                    if(double.IsInfinity(s[p]) || double.IsNaN(s[p]))
                    {
                        foundInfinite = true;
                    }
                }
                // A NaN or infinite step is discarded, and the previous point is kept.
                if(foundInfinite)
                {
                    // don't move:
                    for(int p = 0; p < s.Length; p++)
                    {
                        s[p] = s0[p];
                    }
                }

                // check the solution we found
                double fValueBeforeMove = f(s0);
                double fValueAfterMove = f(s);

                if(fValueAfterMove < fValueBeforeMove)
                {
                    // try to find a point which is better than the one we have already
                    for(int p=0; p<s.Length; p++)
                    {
                        prvStep[p] = s[p] - s0[p];
                    }
                    
                    // restart
                    for(int p = 0; p < s.Length; p++)
                    {
                        s[p] = s0[p];
                    }

                    // try up to 1000 times to find a better point:
                    int counter = 0;

                    do
                    {
                        // explore around this point:
                        for(int p = 0; p < s.Length; p++)
                        {
                            // A random retry along the rejected step, scaled by a factor in
                            // [-0.75, 0.25). Mostly this moves backwards from the Newton step. For
                            // example, a step of +4 explores from -3 to +1 around s0. After 1000
                            // tries, the last point is kept even if it is worse.
                            s[p] = s0[p] + prvStep[p] * (m_random.NextDouble() - 0.75);
                        }

                        fValueAfterMove = f(s);
                        counter++;
                    }
                    while(fValueAfterMove < fValueBeforeMove && counter < 1000);
                }
            }

            // restore values
            m_f = null;

            return true;
        }

        /// <summary>
        /// This method finds a local minimum of a non-linear function
        /// </summary>
        /// <param name="f">Function given</param>
        /// <param name="s">The initial guess</param>
        /// <param name="ds">The small variation steps</param>
        /// <param name="approximationStepFactor">Value between 0 and 1</param>
        /// <param name="numIterations">Number of iteration cycles</param>
        /// <returns></returns>
        public static bool FindLocalMinimumOfNonLinearFunction(NonLinearFunction f, ref double[] s, double[] ds, double approximationStepFactor, int numIterations)
        {
            // transform this solution problem to solving the non-linear problem
            m_f = f;
            m_ds = ds;

            double[] s0 = new double[s.Length];
            double[] prvStep = new double[s.Length];

            for(int i=0;i<numIterations;i++)
            {
                // store original solution vector
                for(int p=0; p < s.Length; p++)
                {
                    s0[p] = s[p];
                }

                // solve non-linear problems using newton-rapson => try to find local minimum / maximum
                if(!SolveNonLinearEquationSystem(DerivativesOfNonLinearFunction, ref s, ds, approximationStepFactor, 1))
                {
                    return false;
                }

                // look for infinite result:
                bool foundInfinite = false;
                for(int p = 0; p < s.Length; p++)
                {
                    if(double.IsInfinity(s[p]) || double.IsNaN(s[p]))
                    {
                        foundInfinite = true;
                    }
                }
                // A non-finite step is discarded.
                if(foundInfinite)
                {
                    // don't move:
                    for(int p = 0; p < s.Length; p++)
                    {
                        s[p] = s0[p];
                    }
                }

                // check the solution we found
                double fValueBeforeMove = f(s0);
                double fValueAfterMove = f(s);

                if(fValueAfterMove > fValueBeforeMove)
                {
                    // try to find a point which is better than the one we have already
                    for(int p=0; p<s.Length; p++)
                    {
                        prvStep[p] = s[p] - s0[p];
                    }
                    
                    // restart
                    for(int p = 0; p < s.Length; p++)
                    {
                        s[p] = s0[p];
                    }

                    // try up to 1000 times to find a better point:
                    int counter = 0;
                    do
                    {
                        // explore around this point:
                        for(int p = 0; p < s.Length; p++)
                        {
                            // Random retry in [-0.75, 0.25) of the rejected step; up to 1000
                            // tries, and the last point is kept regardless.
                            s[p] = s0[p] + prvStep[p] * (m_random.NextDouble() - 0.75);
                        }

                        fValueAfterMove = f(s);
                        counter++;
                    }
                    while(fValueAfterMove > fValueBeforeMove && counter < 1000);

                }
            }

            // restore values
            m_f = null;

            return true;
        }

        /// <summary>
        /// This method finds either a local minimum or a local maximum of a given non-linear function
        /// </summary>
        /// <param name="f">non-linear function</param>
        /// <param name="s">function parameter</param>
        /// <param name="ds">step size</param>
        /// <param name="approximationStepFactor">newton approximation step factor</param>
        /// <param name="numIterations">number of newton approximation method steps</param>
        public static bool FindLocalExtremumOfNonLinearFunction(NonLinearFunction f, ref double[] s, double[] ds, double approximationStepFactor, int numIterations)
        {
            // transform this solution problem to solving the non-linear problem
            m_f = f;
            m_ds = ds;

            // solve non-linear problem using newton-raphson => try to find local minimum / maximum
            if(SolveNonLinearEquationSystem(DerivativesOfNonLinearFunction, ref s, ds, approximationStepFactor, numIterations) == false)
            {
                return false;
            }

            // restore values
            m_f = null;
            return true;

        }

        /// <summary>
        /// This is the method which calculates the derivative for a given dimension i
        /// at the given position s
        /// </summary>
        /// <param name="i"></param>
        /// <param name="s"></param>
        /// <returns></returns>
        private static double DerivativesOfNonLinearFunction(int i, double[] s)
        {
            // ((f(si + hi) - f(si))/hi
            double s0 = m_f.Invoke(s);
            // Forward difference of the objective along dimension i. s is perturbed in place and
            // restored, so the objective must not keep a reference to s.
            s[i] += m_ds[i];
            double s1 = m_f.Invoke(s);
            s[i] -= m_ds[i];
            double Fi = (s1-s0) / m_ds[i];
            return Fi;
        }

        /// <summary>
        /// This is a delegate method for passing a non-linear equation system
        /// to a solver.
        /// </summary>
        /// <param name="i">Number of the equation to be solved</param>
        /// <param name="s">Vector containing the solution parameters</param>
        public delegate double NonLinearEquationSystem(int i, double[] s);

        /// <summary>
        /// This is a delegate method for passing a normal non linear function
        /// s the problem handed over to the maximum solver should obviously be
        /// a single dimensional function
        /// </summary>
        /// <param name="s"></param>
        public delegate double NonLinearFunction(double[] s);

        /// <summary>
        /// This method solves a system of non-linear equations by using
        /// Newton approximation:
        /// 
        /// Without
        /// If the derivatives of F(s) aren't available, this method approximates
        /// them by evaluating F in neighborhood and evaluating the i'th function for
        /// the j'th derivative in point i
        /// </summary>
        /// <param name="F">The equation system to be solved</param>
        /// <param name="s">Position vector at which the equation system is to be solved</param>
        /// <param name="ds">Step vector which is used for approximation</param>
        /// <param name="approximationStepFactor">This value is the factor with which each approximation step is taken. 
        /// Normally it is set to 1.0. If problems occur during approximation, this factor can be lowered to get better results</param>
        /// <param name="numIterations">The number of iterations done for solving</param>
        /// <returns></returns>
        public static bool SolveNonLinearEquationSystem(NonLinearEquationSystem F, ref double[] s, double[] ds, double approximationStepFactor, int numIterations)
        {
            // solve non-linear equation system with newton approximation:
            int n = s.Length;

            // Each iteration computes s -= k·J⁻¹·F. With k below 1, the step is damped for
            // problems that overshoot.
            for(int it=0; it < numIterations; it++)
            {
                // calculate all dFi_dsj's
                double[,] dFi_dsj;
                double[] Fi;

                // Failure means F threw for some input.
                if(Calc_dFi_dsj(F, s, ds, out dFi_dsj, out Fi) == false)
                {
                    VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Equation system not solvable");
                    return false;
                }

                // invert dFi_dsj
                double[,] invertedMatrix;
                if(CalculateInverseMatrix(dFi_dsj, n, out invertedMatrix) == false)
                {
                    VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Equation system not solvable");
                    return false;
                }

                // multiply the result with the result of the non linear functions
                double[] productVector;
                if(CalculateMatrixVectorProduct(invertedMatrix, n, n, Fi, out productVector) == false)
                {
                    return false;
                }

                // calculate s1, see wiki newton explanation
                for(int i=0; i<n; i++)
                {
                    s[i] -= approximationStepFactor * productVector[i];
                }
            }

            return true;
        }

        /// <summary>
        /// This method calculates F(s) and also all dFi_dsj's of a non-linear equation
        /// system at position s using the step ds.
        /// </summary>
        /// <param name="F"></param>
        /// <param name="s"></param>
        /// <param name="ds"></param>
        /// <param name="dFi_dsj"></param>
        /// <param name="F_s"></param>
        /// <returns></returns>
        private static bool Calc_dFi_dsj(NonLinearEquationSystem F, double[] s, double[] ds, out double[,] dFi_dsj, out double[] F_s)
        {
            int n = s.Length;
            dFi_dsj = new double[n, n];
            F_s = new double[n];

            try
            {
                // calculate derivatives using
                // dFi/dsj = (Fi(s + ej*dj) - Fi(s))/dj
                for(int i=0; i<n; i++)
                {
                    // Column j of the Jacobian uses the forward difference (F_i(s + ds_j·e_j) -
                    // F_i(s)) / ds_j. s is modified in place and restored after each evaluation. A
                    // zero ds_j makes the column infinite or NaN.
                    F_s[i] = F(i, s);
                    for(int j=0; j<n; j++)
                    {
                        s[j] += ds[j];
                        double Fi = F(i, s);
                        s[j] -= ds[j];
                        dFi_dsj[i, j] = (Fi - F_s[i])/ds[j];
                    }
                }
            }
            catch
            {
                return false;
            }

            return true;
        }
        #endregion

        #region Solve global maximum with a genetic algorithm

        // variables used by the genetic optimizer
        private static double m_fFactor = 1.0;
        private static double m_fOffset = 0.0;
        private static double[] m_sFactor = null;
        private static double[] m_sOffset = null;
        private static double[] m_s = null;
        private static double[] m_selectionProbability = null;

        /// <summary>
        /// This method finds the global maximum of a multi-dimensional non-linear function
        /// with non-differentiable points using a genetic algorithm
        /// </summary>
        /// <param name="f">Function given</param>
        /// <param name="fLowerLimit">The function is known to be above this value</param>
        /// <param name="fUpperLimit">The function is known to be below this value</param>
        /// <param name="s">Resulting solution coordinates</param>
        /// <param name="sMin">Lower limit of the solution coordinates</param>
        /// <param name="sMax">Upper limit of the solution coordinates</param>
        /// <param name="populationSize">The number of individuals used</param>
        /// <param name="numGenerations">The number of cycles done for optimizing</param>
        public static bool FindGlobalMaximumOfNonLinearFunction(NonLinearFunction f, double fLowerLimit, double fUpperLimit, out double[] s, double[] sMin, double[] sMax, int populationSize, int numGenerations)
        {
            // initialize arrays:
            int n = sMax.Length;
            s = new double[n];

            // reset state variables
            if((populationSize % 2) == 1)
            {
                ++populationSize;
            }

            m_f = f;
            m_s = new double[n];

            // Fitness and coordinates are quantised to 32-bit unsigned integers. Coordinate = sMin
            // + gene·(sMax - sMin) / (2³² - 1), so gene 0 maps to sMin and 0xFFFFFFFF maps to
            // sMax.
            m_fFactor = (fUpperLimit - fLowerLimit) / 4294967295.0; // 4294967295 = (2^32)-1
            m_fOffset = fLowerLimit;
            m_sFactor = new double[n];
            m_sOffset = new double[n];

            int i;
            for(i=0; i<n; i++)
            {
                m_sFactor[i] = (sMax[i] - sMin[i]) / 4294967295.0;
                m_sOffset[i] = sMin[i];
            }

            uint[][] chromosomes = new uint[populationSize][];
            // generate the population at random
            for (int p = 0; p < populationSize; p++)
            {
                uint[] ss = new uint[n];
                int tries = 0;
                // Each starting individual is redrawn until its fitness is non-zero. Roulette
                // selection needs a positive fitness sum. After 10000 failed draws, the method
                // gives up.
                do
                {
                    for (i = 0; i < n; i++)
                    {
                        ss[i] = (uint)(m_random.NextDouble() * 4294967295.0);
                    }
                    if (tries++ > 10000)
                    {
                        VFLog2.Instance.Log("Could not find a chromosome with non-zero fitness");
                        return false;
                    }
                } while (FitnessFunction(ss) == 0);

                chromosomes[p] = ss;
            }

            int[,] pairs = new int[populationSize / 2, 2];

            m_selectionProbability = new double[populationSize];
            uint[] fitnesses = new uint[populationSize];
            ArrayList candidateList = new ArrayList();

            // do optimization iterations:
            uint bestFitness = 0;
            uint[] bestSolution = null;

            // Runs numGenerations + 1 evaluations; the last one only records the best individual
            // and then stops.
            for (int iter = 0; iter <= numGenerations; iter++)
            {
                // find bestSolution and fitness of best solution
                ulong sum = 0L;
                for (int p = 0; p < populationSize; p++)
                {
                    uint[] ss = chromosomes[p];
                    fitnesses[p] = FitnessFunction(ss);
                    sum += fitnesses[p];

                    // Uses <=, so among tied fitnesses the most recent individual becomes the
                    // best.
                    if (bestFitness <= fitnesses[p])
                    {
                        bestFitness = fitnesses[p];
                        bestSolution = ss;
                    }
                }

                if (iter == numGenerations)
                {
                    // end program
                    break;
                }

                // calculate probability of selection
                for (int p = 0; p < populationSize; p++)
                {
                    // Roulette weights, each individual's share of the total fitness.
                    m_selectionProbability[p] = (double)fitnesses[p] / (double)sum;
                }

                // selection:
                // build new array of size like population
                uint[][] newChromosomes = new uint[populationSize][];
                for(int p=0; p < populationSize; p++)
                {
                    // select p-th individual
                    newChromosomes[p] = (uint[])chromosomes[SelectIndividual()].Clone();
                }
                chromosomes = newChromosomes;

                // crossover operator:
                // build all pairs
                candidateList.Clear();
                for(int p=0; p<populationSize; p++)
                {
                    candidateList.Add(p);
                }

                for(int p=0; p<(populationSize/2); p++)
                {
                    // select one candidate
                    pairs[p, 0] = (int)candidateList[0];
                    candidateList.RemoveAt(0);
                    int next = m_random.Next(candidateList.Count - 1);
                    pairs[p, 1] = (int)candidateList[next];
                    candidateList.RemoveAt(next);
                }

                for(int p=0; p<(populationSize/2); p++)
                {
                    uint[] chromosome0 = chromosomes[pairs[p, 0]];
                    uint[] chromosome1 = chromosomes[pairs[p, 1]];
                    uint[] daughter1 = new uint[n];
                    uint[] daughter2 = new uint[n];

                    // generate crossover index
                    int crossIndex = m_random.Next(n*32 - 2);
                    int actualbit = crossIndex % 32;
                    int actualParam = crossIndex / 32;

                    for(int d=0; d < n; d++)
                    {
                        if(d <= actualParam)
                        {
                            if(actualbit == 31)
                            {
                                daughter1[d] = chromosome0[d];
                                daughter2[d] = chromosome1[d];
                            }
                            else
                            {
                                if(d < actualParam)
                                {
                                    daughter1[d] = chromosome0[d];
                                    daughter2[d] = chromosome1[d];
                                }
                                else
                                {
                                    // interchange bits
                                    uint oneBits = (0xFFFFFFFF << (actualbit+1));
                                    uint zeroBits = ~oneBits;

                                    uint param0 = chromosome0[d];
                                    uint param1 = chromosome1[d];
                                    uint param0upper = param0 & oneBits;
                                    uint param0lower = param0 & zeroBits;
                                    uint param1upper = param1 & oneBits;
                                    uint param1lower = param1 & zeroBits;

                                    daughter1[d] = param0upper | param1lower;
                                    daughter2[d] = param1upper | param0lower;
                                }
                            }
                        }
                        else
                        {
                            daughter1[d] = chromosome1[d];
                            daughter2[d] = chromosome0[d];
                        }
                    }

                    chromosomes[pairs[p, 0]] = daughter1;
                    chromosomes[pairs[p, 1]] = daughter2;
                }

                // mutation:
                for(int p=0; p < populationSize; p++)
                {
                    uint[] chromosome = chromosomes[p];
                    for(int d=0; d < n; d++)
                    {
                        double val = m_random.NextDouble();
                        // Each gene has a 10% chance per generation of having one bit in positions
                        // 0..30 changed.
                        if(val < 0.1)
                        {
                            // mutating one bit
                            int bit = m_random.Next(31);
                            uint mask = ~(uint)(1 << bit);
                            bool state = (chromosome[d] & ~mask) != 0;
                            if(state)
                            {
                                chromosome[d] = chromosome[d] & mask;
                            }
                            else
                            {
                                chromosome[d] = chromosome[d] | ~mask;
                            }
                        }
                    }
                }
            }

            for(i=0; i<n; i++)
            {
                // The best genes are mapped back to coordinates with the same linear scaling used
                // by FitnessFunction.
                s[i] = m_sFactor[i] * bestSolution[i] + m_sOffset[i];
            }

            m_f = null;
            return true;
        }

        /// <summary>
        /// Fitness of a chromosome
        /// </summary>
        /// <param name="chromosome"></param>
        /// <returns></returns>
        private static uint FitnessFunction(uint[] chromosome)
        {
            // this is the function which rates the performance of the given chromosome

            // first arrange it so that it gets into a normal distributed thing
            int i;
            for(i=0; i<chromosome.Length; i++)
            {
                m_s[i] = m_sFactor[i] * chromosome[i] + m_sOffset[i];
            }

            double fValue = m_f(m_s);
            // f is rescaled so that fLowerLimit maps to 0 and fUpperLimit maps to 2³² - 1,
            // rounding to the nearest integer. Values of f outside the limits do not fit the uint
            // range.
            uint fitness = (uint)(((fValue - m_fOffset) / m_fFactor) + 0.5);
            return fitness;
        }

        /// <summary>
        /// Selects an individual
        /// </summary>
        /// <returns>Index of individual</returns>
        private static int SelectIndividual()
        {
            double pRnd = m_random.NextDouble();
            double left = 0.0;
            double right = m_selectionProbability[0];
            int index = 0;
            // Roulette-wheel walk over the cumulative probabilities. If rounding leaves the sum
            // just under 1, the last individual is returned.
            while(true)
            {
                if(pRnd >= left && pRnd < right)
                {
                    return index;
                }
                else
                {
                    index++;
                    if(index == m_selectionProbability.Length)
                    {
                        return index-1;
                    }

                    left = right;
                    right += m_selectionProbability[index];
                }
            }
        }
        #endregion

        #region Polynomial base functions for PRBS
        public static string GeneratePrbs(int order, ref uint polynomial, uint seed = 0x1)
        {
            StringBuilder sequence;

            // Sequences grow as 2^order characters, so order 23 gives about 8.4 million
            // characters. Larger orders are refused before any work is done.
            if (order > 23)
                throw new System.Exception("PRBS result will not fit into memory");

            // The polynomial is passed by ref. When the caller passes 0, the default tap mask for
            // the order is written back, so the caller learns which polynomial was used.
            if(polynomial==0)
            {   // default tab settings:
                switch(order)
                {
                    case 3:
                        polynomial = 0x6;		//  3bit (tab: 2,3)
                        break;
                    case 4:
                        polynomial = 0xc;		//  4bit (tab: 3,4)
                        break;
                    case 5:
                        polynomial = 0x14;		//  5bit (tab: 3,5)
                        break;
                    case 6:
                        polynomial = 0x30;		//  6bit (tab: 5,6)
                        break;
                    case 7:
                        polynomial = 0x60;		//  7bit (tab: 6,7)
                        break;
                    case 8:
                        polynomial = 0xb8;		//  8bit (tab: 4,5,6,8)
                        break;
                    case 9:
                        polynomial = 0x110;		//  9bit (tab: 5,9)
                        break;
                    case 10:
                        polynomial = 0x240;		// 10bit (tab: 7,10)
                        break;
                    case 11:
                        polynomial = 0x500;		// 11bit (tab: 9,11)
                        break;
                    case 12:
                        polynomial = 0xE08;		// 12bit (tab: 4,10,11,12)
                        break;
                    case 13:
                        polynomial = 0x1c80;	// 13bit (tab: 8,11,12,13)
                        break;
                    case 14:
                        polynomial = 0x3802;	// 14bit (tab: 2,12,13,14)
                        break;
                    case 15:
                        polynomial = 0x6000;	// 15bit (tab: 14,15)
                        break;
                    case 16:
                        polynomial = 0xb400;	// 16bit (tab: 11,13,14,16)
                        break;
                    case 17:
                        polynomial = 0x12000;	// 17bit (tab: 14,17)
                        break;
                    case 18:
                        polynomial = 0x20400;	// 18bit (tab: 11,18)
                        break;
                    case 19:
                        polynomial = 0x72000;	// 19bit (tab: 14,17,18,19)
                        break;
                    case 20:
                        polynomial = 0x90000;	// 20bit (tab: 17,20)
                        break;
                    case 21:
                        polynomial = 0x140000;	// 21bit (tab: 19,21)
                        break;
                    case 22:
                        polynomial = 0x300000;	// 22bit (tab: 21,22)
                        break;
                    case 23:
                        polynomial = 0x420000;	// 23bit (tab: 18,23)
                        break;
                    // Orders outside 3..23 have no default and must be given an explicit
                    // polynomial.
                    default:
                        throw new System.Exception("No polynomial available.");
                }
            }

            // initial conditions:
            sequence = new StringBuilder(2 ^ order);
            uint xorregister = seed;
            // Upper bound on the steps. If the register has not returned to the seed within
            // 2^order steps, the taps do not form a cycle through the seed, and the method throws
            // below.
            uint times = (uint)System.Math.Pow(2, order);
            do
            {
                // Galois-style LFSR step that shifts right and XORs in the polynomial only when
                // the outgoing LSB was 1. ((r & 1) - 1) is 0 for LSB 1 and 0xFFFFFFFF for LSB 0,
                // so its complement is an all-ones mask or zero. For example, with r = 0b101 and
                // polynomial 0x6: LSB is 1, so 0b10 ^ 0b110 = 0b100.
                xorregister = ((xorregister >> 1) ^ (~((xorregister & 0x1) - 1) & polynomial));
                if((xorregister & 0x1) == 0)
                {
                    sequence.Append("0");
                }
                else
                {
                    sequence.Append("1");
                }

                // The sequence ends when the register returns to the seed. A maximal-length
                // polynomial therefore yields 2^order - 1 bits, for example 7 bits for order 3. A
                // zero seed never leaves zero, so it returns "0" after one step.
                if(xorregister == seed)
                {
                    return sequence.ToString();
                }
                times--;
            }
            while(times > 0);

            throw new System.Exception("Tabs are not suitable for the polynomial 0x" + polynomial.ToString("X") + ".");
        }

        public static uint Scramble(uint tabs, uint seed, byte data, StringBuilder buffer)
        {
            StringBuilder temp = new StringBuilder(8);
            uint register = seed;
            byte dat = data;

            for (int i = 0; i < 8; i++)
            {
                // Scrambling is LSB first: each data bit is inverted when the register LSB is 1.
                // Characters '0' or '1' are appended to the buffer in bit order.
                if ((((register) >> (0 % 32)) & 0x1) == 1)
                {
                    if ((((dat) >> (i % 32)) & 0x1) == 1)
                    {
                        temp.Append("0");
                    }
                    else
                    {
                        temp.Append("1");
                    }
                }
                else
                {
                    if ((((dat) >> (i % 32)) & 0x1) == 1)
                    {
                        temp.Append("1");
                    }
                    else
                    {
                        temp.Append("0");
                    }
                }
                // Same right-shifting LFSR step as GeneratePrbs. The register is stepped after
                // every bit, whatever the data bit was.
                register = ((register >> 1) ^ ((~((register & 0x1) - 1)) & tabs));
            }

            if (buffer != null)
            {
                buffer.Append(temp.ToString());
            }

            // The returned register is the seed for the next byte, so a stream is scrambled by
            // chaining calls.
            return register;
        }

        public static uint Scramble(uint tabs, uint seed, byte data, out byte scrambledData)
        {
            scrambledData = 0;
            uint reg = seed;
            byte dat = data;

            for (int i = 0; i < 8; i++)
            {
                // Output bit i is register LSB XOR data bit i, so a register bit of 1 flips the
                // data bit.
                if (((((reg) >> (0 % 32)) & 0x1) ^ ((((dat) >> (i)) % 32) & 0x1)) != 0)
                {
                    scrambledData |= (byte)(1 << i);
                }

                reg = ((reg >> 1) ^ ((~((reg & 0x1) - 1)) & tabs));
            }

            // Returns the advanced register for chaining to the next byte.
            return reg;
        }

        public static uint Scramble2(uint tabs, uint seed, byte data, out byte scrambledData)
        {
            scrambledData = 0;
            uint reg = seed;
            byte dat = data;

            for (int i = 0; i < 8; i++)
            {
                if (((reg ^ dat) & 0x1) != 0)
                {
                    scrambledData |= (byte)(1 << i);
                }

                // Left-shifting 16-bit register: when a 1 shifts out into bit 16, the taps are
                // XORed in, and the register is masked back to 16 bits. Data is consumed LSB
                // first.
                reg <<= 1;
                reg ^= (((reg & 0x010000) != 0x0000) ? tabs : 0);
                reg &= 0xFFFF;
                dat >>= 1;
            }

            return reg;
        }
        #endregion

        #region Calculation of CRC (spin a dataword using a tabs)
        /// <summary>
        /// CRC Calculation via Tabs of the DataStream
        /// </summary>
        /// <param name="pcDataStream"></param>
        /// <returns></returns>
        public static ushort CalculateCRC16(byte[] pcDataStream)
        {
            int iLength = pcDataStream.Length;
            // Initial value 0xFFFF, with no final XOR applied.
            ushort wXorRegister = 0xffff;

            if (iLength > 0)
            {
                for (int i = 0; i < iLength; i++)
                {
                    wXorRegister = CalculateCRC16(wXorRegister, pcDataStream[i]);
                }
            }
            return wXorRegister;
        }

        /// <summary>
        /// This method calculates the CRC which contains TABs in the polynominal entry
        /// of the wXorRegister. The pcDataStream is added to the final CRC
        /// </summary>
        /// <param name="previousCrc"></param>
        /// <param name="pcDataStream"></param>
        /// <returns></returns>
        public static ushort CalculateCRC16(ushort previousCrc, byte pcDataStream)
        {
            // sendet LSB als erstes
            ushort wPolynom = (ushort)0x8408;
            ushort wXorRegister = (ushort)previousCrc;
            for (int i = 0; i < 8; i++)
            {
                if (((wXorRegister & 0x1) ^ (pcDataStream & 0x1)) > 0)
                {
                    wXorRegister = (ushort)(((wXorRegister >> 1) & 0x7FFF) ^ wPolynom);
                }
                else
                {
                    wXorRegister = (ushort)((wXorRegister >> 1) & 0x7FFF);
                }
                // The data bits are consumed LSB first, one per pass.
                pcDataStream = (byte)((pcDataStream >> 1) & 0x7FFF);
            }

            return wXorRegister;
        }

        /// <summary>
        /// This method calculates the CRC which contains TABs in the polynominal entry
        /// of the wXorRegister. The pcDataStream is added to the final CRC
        /// </summary>
        /// <param name="previousCrc"></param>
        /// <param name="binaryDataStream"></param>
        /// <returns></returns>
        public static ushort CalculateCRC16(ushort previousCrc, string binaryDataStream)
        {
            // sendet LSB als erstes
            ushort wPolynom = (ushort)0x8408;
            ushort wXorRegister = (ushort)previousCrc;

            for (int i = 0; i < binaryDataStream.Length; i++)
            {
                char cChar = binaryDataStream[i];
                // Only '0' and '1' characters feed the CRC; any other character, such as a space,
                // is skipped.
                if (cChar == '1' || cChar == '0')
                {
                    // Feedback is applied when the register LSB differs from the input bit, as in
                    // the byte variant.
                    if ((((wXorRegister) & 0x1) == 1 && cChar == '0') || ((wXorRegister & 0x1) == 0 && cChar == '1'))
                    {
                        wXorRegister = (ushort)(((wXorRegister >> 1) & 0x7FFF) ^ wPolynom);
                    }
                    else
                    {
                        wXorRegister = (ushort)((wXorRegister >> 1) & 0x7FFF);
                    }
                }
            }

            return wXorRegister;
        }

        /// <summary>
        /// CRC Calculation for RapidIO Messages
        /// </summary>
        /// <param name="previousCrc"></param>
        /// <param name="binaryDataStream"></param>
        /// <returns></returns>
        public static byte CalculateCRC8(byte previousCrc, string binaryDataStream)
        {
            // 0xE0 is the bit-reversed form of polynomial 0x07, processed LSB first; characters
            // other than '0' or '1' are skipped.
            byte wPolynom = 0xE0;
            byte wXorRegister = previousCrc;

            for (int i = 0; i < binaryDataStream.Length; i++)
            {
                char cChar = binaryDataStream[i];
                if (cChar == '1' || cChar == '0')
                {
                    if ((((wXorRegister) & 0x1) == 1 && cChar == '0') || ((wXorRegister & 0x1) == 0 && cChar == '1'))
                    {
                        wXorRegister = (byte)(((wXorRegister >> 1) & 0x7F) ^ wPolynom);
                    }
                    else
                    {
                        wXorRegister = (byte)((wXorRegister >> 1) & 0x7F);
                    }
                }
            }

            return wXorRegister;
        }
        #endregion

        #region Bit Manipulation
        /// <summary>
        /// This method reverts the bits within a 32bit word (LSB becomes MSB)
        /// </summary>
        /// <param name="word">The word to be reverted</param>
        /// <returns></returns>
        public static uint Revert(uint word)
        {
            return Revert(word, 32);
        }

        /// <summary>
        /// Revert a word with given length
        /// </summary>
        /// <param name="word"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static uint Revert(uint word, int length)
        {
            uint swap = 0;

            // Only the low 'length' bits are reversed, and higher bits are dropped. For example,
            // 0b0011 with length 4 gives 0b1100.
            for (int i = 0; i < length; i++)
            {
                swap <<= 1;
                if ((word & 0x1) == 0x1)
                    swap |= 0x1;

                word >>= 1;
            }

            return swap;
        }
        #endregion

        #region roundUp - roundDown - round
        /// <summary>
        /// Rounds the value to the given significant digits
        /// </summary>
        /// <param name="value"></param>
        /// <param name="significantDigits"></param>
        /// <param name="mode">rounding mode for ties, default away from zero</param>
        /// <returns></returns>
        public static double Round(double value, int significantDigits, MidpointRounding mode = MidpointRounding.AwayFromZero)
        {
            if (value == 0)
                return 0;

            double result;

            // Determine the number of digits before the decimal point
            var digitsBeforeDecimal = (int)Math.Floor(Math.Log10(Math.Abs(value)));

            // Count of decimals to keep. For 0.012345 with 2 significant digits, -2 gives 3
            // decimals, so the result is 0.012.
            var rightSignificantDigits = significantDigits - digitsBeforeDecimal - 1;

            if (rightSignificantDigits >= 0)
            {
                // Math.Round accepts at most 15 decimals, so the count is capped at 15.
                var actualRightSignificantDigits = Math.Min(rightSignificantDigits, 15);

                result = Math.Round(value, actualRightSignificantDigits, mode);
            }
            else
            {
                // Factor that can be used to shift the decimal point before rounding and then shift the decimal
                // point back to its original position.
                var decimalFactor = Math.Pow(10, rightSignificantDigits);

                result = value*decimalFactor;
                result = Math.Round(result, 0, mode);
                result /= decimalFactor;
                result = Math.Round(result, 0, mode);
            }

            return result;
        }

        public static double Round(double value, int significantDigits, RoundingE mode)
        {
            if (value == 0)
                return 0;

            double result;

            // Determine the number of digits before the decimal point
            var digitsBeforeDecimal = (int)Math.Floor(Math.Log10(Math.Abs(value)));

            var rightSignificantDigits = significantDigits - digitsBeforeDecimal - 1;

            // Factor that can be used to shift the decimal point before rounding and then shift the decimal
            // point back to its original position.
            var decimalFactor = Math.Pow(10, rightSignificantDigits);

            result = value * decimalFactor;

            // Up is the ceiling toward +∞, so 1234 becomes 1300 and -1234 becomes -1200. Down is
            // the floor. Any other mode truncates toward zero.
            if (mode == RoundingE.Up)
            {
                result = Math.Ceiling(result);
            }
            else if (mode == RoundingE.Down)
            {
                result = Math.Floor(result);
            }
            else
            {
                result = Math.Truncate(result);
            }

            result /= decimalFactor;

            return result;
        }
        #endregion

        #region Helper methodes (converting decibels to linear values)
        /// <summary>
        /// This method converts a dB-value into a factor between 0.0 and 1.0
        /// </summary>
        /// <param name="dB">The decibel value</param>
        /// <param name="signalType">Converts the decibell value using 20* or 10* based 
        /// upon the signal tpye (power / amplitude)</param>
        public static double DecibelToFactor(double dB, SignalTypeE signalType)
        {
            double factor = 20.0;
            // Power uses 10·log and amplitude uses 20·log. For example, 3 dB of power and 6 dB of
            // amplitude both give a factor of about 2. Negative dB values give factors below 1.
            if (signalType == SignalTypeE.Power)
            {
                factor = 10.0;
            }
            else
            {
                factor = 20.0;
            }
            return Math.Pow(10.0, (dB / factor));
        }

        /// <summary>
        /// This method converts a factor between 0.0 and 1.0 into a decibel value
        /// </summary>
        /// <param name="factor">The factor to be converted</param>
        /// <param name="signalType">Converts the factor using 20* or 10* based 
        /// upon the signal tpye (power / amplitude)</param>
        public static double FactorToDecibel(double factor, SignalTypeE signalType)
        {
            double decibel = 20.0;
            // Same 10 or 20 convention. A factor of 0 gives -∞, and a negative factor gives NaN.
            if (signalType == SignalTypeE.Power)
            {
                decibel = 10.0;
            }
            else
            {
                decibel = 20.0;
            }
            return (Math.Log10(factor) * decibel);
        }
        #endregion

        #region Helper methodes for maximum and minimum values
        /// <summary>
        /// Calculates the Minimum value in the array
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public static double Min(IList<double> p)
        {
            // Null or empty inputs throw here, unlike CalculateMinimum, which returns 0.
            if (p == null || p.Count == 0)
            {
                throw new Exception("Min value not defined. Array is empty or null");
            }

            var minimum = p[0];
            foreach (var dummy in p)
            {
                var value = (double) dummy;

                if (value < minimum)
                {
                    minimum = value;
                }
            }

            return minimum;
        }

        /// <summary>
        /// Maximum value of the array
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public static double Max(IList<double> p)
        {
            // Null or empty inputs throw.
            if (p == null || p.Count == 0)
            {
                throw new Exception("Max value not defined. Array is empty or null");
            }

            var max = p[0];
            foreach (var dummy in p)
            {
                var value = (double) dummy;
                if (value > max)
                {
                    max = value;
                }
            }

            return max;

        }
        #endregion

        #region Two tone sinus
        /// <summary>
        /// The method calculates the parameters for the awg to generate a sinus signal with the two frequencies.
        /// The signal consists of the superposition of both frequencies with totalPeriod duration.
        /// </summary>
        /// <param name="frequency1">First frequency to be generated.</param>
        /// <param name="frequency2">Second frequency to be generated.</param>
        /// <param name="maxSamplingRate">Maximal sampling rate of the AWG.</param>
        /// <param name="maxMemoryPoints">Maximum number of memory points.</param>
        /// <param name="nPoints">Number of points of one total period.</param>
        /// <param name="totalPeriod">Total duration of the signal.</param>
        /// <param name="pointsPerPeriod1">Number of points that one period of the first sinus consists of.</param>
        /// <param name="pointsPerPeriod2">Number of points that one period of the second sinus consists of.</param>
        public static void CalculateTwoToneSinusParameters(double frequency1, double frequency2, double maxSamplingRate, int maxMemoryPoints, out int nPoints, out double totalPeriod, out double pointsPerPeriod1, out double pointsPerPeriod2)
        {
            // determine frequency expression
            if (frequency1 <= 0 || frequency2 <= 0)
            {
                throw new ArgumentException("AWG cannot generate a frequency of zero");
            }

            // round to four valid digits
            int freq1FreqExponent = (int)Math.Floor(Math.Log10(frequency1));
            int freq2FreqExponent = (int)Math.Floor(Math.Log10(frequency2));
            double roundingPrecision = Math.Pow(10, Math.Max(freq1FreqExponent, freq2FreqExponent) - 4);

            // round to the specified precision
            frequency1 = Math.Round(frequency1 / roundingPrecision) * roundingPrecision;
            frequency2 = Math.Round(frequency2 / roundingPrecision) * roundingPrecision;

            if (frequency1 <= 0 || frequency2 <= 0)
            {
                throw new ArgumentException("Frequency deviation is too large to be generated with AWG");
            }

            // determine total period length
            double fs = maxSamplingRate;  // Hz
            double totalTime = maxMemoryPoints/fs;               // s

            {// calculate least common period:
                // Integer Hz values are used for the gcd, so sub-hertz parts are dropped. The
                // combined signal repeats every 1/gcd seconds. For example, 1000 Hz and 1500 Hz
                // give a gcd of 500, a 2 ms period and 2 and 3 cycles respectively.
                int f1 = (int)Math.Round(frequency1);
                int f2 = (int)Math.Round(frequency2);
                int ggt = VFMath.ggT(f1, f2);
                int nenner1 = f1 / ggt;
                int nenner2 = f2 / ggt;

                totalPeriod = 1.0 / ggt;

                // check that at least one period fits into the awg memory:
                double numPeriods = totalTime / totalPeriod;
                if (numPeriods < 1)
                {
                    // reduce the sample rate so that one period fits into the memory
                    fs = fs * numPeriods * 0.999;           // Hz
                    totalTime = maxMemoryPoints / fs;           // s
                    numPeriods = totalTime / totalPeriod;   // period count
                }

                // Points per combined period. With the numbers above, this is 1e5 / 50 = 2000,
                // giving 1000 points per 1000 Hz cycle and about 666.7 points per 1500 Hz cycle.
                nPoints = (int)Math.Round(maxMemoryPoints/numPeriods);

                pointsPerPeriod1 = (double)nPoints / (double)nenner1;
                pointsPerPeriod2 = (double)nPoints / (double)nenner2;

                // At least 4 samples per cycle are required for each tone.
                if(pointsPerPeriod1 < 4 || pointsPerPeriod2 < 4)
                {
                    // less than 4 points can't constitute a sampled sinusoid:
                    throw new Exception ("AWG samplingate insufficient to generate " + frequency1 + "Hz and " + frequency2 + "Hz simultaneously");
                }
            }
        }
        #endregion

        #region Decimal places
        /// <summary>
        /// This method returns the fractional part of the given value
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public static double Frac(double p)
        {
            // The result is always in [0,1), so -0.25 gives 0.75.
            double d = p - Math.Floor(p);
            // Values within 1e-8 below the next integer count as whole. For example, 2.999999999
            // gives 0.
            if (d < 0.99999999)
                return d;
            return 0.0;
        }
        #endregion

        #region AlmostEqual validation methodes
        /// <summary>
        /// Validates if a and b a as close to each other as specified by the relative and absolute
        /// precision given
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <param name="maxRelativeError"></param>
        /// <param name="maxAbsoluteError"></param>
        /// <returns></returns>
        public static bool AlmostEqual(double a, double b, double maxRelativeError = 2.2E-15, double maxAbsoluteError = 5E-323)
        {
            // Handle finite precision.
            if (a == b) return true;

            // Handle imprecision around zero and denormalized numbers by calculating based upon the absolute error
            var absoluteError = Math.Abs(a - b);
            // Near zero, a relative test fails, so a tiny absolute tolerance is checked first. The
            // default is about ten of the smallest denormal doubles.
            if (absoluteError < maxAbsoluteError) return true;

            // Calculate based on relative error
            var maximum = Math.Max(Math.Abs(a), Math.Abs(b));
            // The default relative tolerance is about ten times double machine epsilon (2.2e-16),
            // scaled by the larger magnitude.
            var relativeError = maxRelativeError * maximum;

            return (absoluteError < relativeError);
        }

       
        /// <summary>
        /// Validates if a and b a as close to each other as specified by the relative and absolute
        /// precision given
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <param name="maxRelativeError"></param>
        /// <param name="maxAbsoluteError"></param>
        /// <returns></returns>
        public static bool AlmostEqual(float a, float b, float maxRelativeError = 1.2E-06f, float maxAbsoluteError = 1.4E-44f)
        {
            // Handle finite precision.
            if (a == b) return true;

            // Handle imprecision around zero and denormalized numbers by calculating based upon the absolute error
            var absoluteError = Math.Abs(a - b);
            // The float variant's absolute default is about ten of the smallest denormal floats.
            if (absoluteError < maxAbsoluteError) return true;

            // Calculate based on relative error
            var maximum = Math.Max(Math.Abs(a), Math.Abs(b));
            // The float variant's relative default is about ten times float epsilon (1.19e-7).
            var relativeError = maxRelativeError * maximum;

            return (absoluteError < relativeError);
        }
        #endregion
         

        #region Clamp
        /// <summary>
        /// Clamps the specified value within a range.
        /// </summary>
        /// <param name="value">The value to clamp.</param>
        /// <param name="min">The minimum value.</param>
        /// <param name="max">The maximum value.</param>
        /// <returns>If value is less than min, returns min; if value is greater than max, returns max; otherwise returns value.</returns>
        public static int Clamp(int value, int? min = null, int? max = null)
        {
            // The minimum is checked first, so if min > max, a value below min returns min. A null
            // bound leaves that side open.
            if (min != null && value < min)
            {
                return min.Value;
            }

            if (max != null && value > max)
            {
                return max.Value;
            }

            return value;
        }

        /// <summary>
        /// Clamps the specified value within a range.
        /// </summary>
        /// <param name="value">The value to clamp.</param>
        /// <param name="min">The minimum value.</param>
        /// <param name="max">The maximum value.</param>
        /// <returns>If value is less than min, returns min; if value is greater than max, returns max; otherwise returns value.</returns>
        public static double Clamp(double value, double? min = null, double? max = null)
        {
            // The minimum is checked first; null bounds are open. NaN fails both comparisons and
            // is returned unchanged.
            if (min != null && value < min)
            {
                return min.Value;
            }

            if (max != null && value > max)
            {
                return max.Value;
            }

            return value;
        }
        #endregion
    }
}
