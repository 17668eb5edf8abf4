/*
 * Builds lists of test values for threshold searches and walks them by test result. A SweepRange
 * computes rounded linear or logarithmic points between a start and a stop, and keeps a cursor
 * over them. The Sweep subclasses walk such a range. The caller initializes a sweep, tests at
 * Current, and passes the outcome to MoveNext. MoveNext records passing values in LastPassedValue
 * and returns false when the search is over. The two-layer and hysteresis sweeps replace m_Range
 * partway through, first with a backward or finer range, and report that switch through
 * recoverRequired.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TelbeRen.ValiFrame.Base;

using static System.Math;

namespace TelbeRen.ValiFrame.Sequence
{
    #region Sweep
    /// <summary>
    /// Base for the searches; each subclass must assign m_Range in Initialize, because Current and
    /// MoveNext both read it.
    /// </summary>
    public abstract class Sweep
    {
        /// <summary>
        /// The range being walked; its Current is the value the caller should test next, even after
        /// a subclass has swapped in a new range.
        /// </summary>
        protected SweepRange m_Range;

        /// <summary>
        /// Stays NaN until a test passes; the subclasses use that NaN to end the search when the
        /// very first point fails.
        /// </summary>
        private double m_LastPassedValue;
        
        public abstract void Initialize(double startValue, double stopValue, double step);

        public abstract void Initialize(double startValue, double stopValue, uint numberOfSteps);

        /// <summary>
        /// Receives the outcome of the test at Current; true means Current now holds the next value
        /// to test, and false means the search has ended.
        /// </summary>
        public abstract bool MoveNext(bool lastTestResult, out bool recoverRequired);

        public double LastPassedValue
        {
            get { return this.m_LastPassedValue; }
            set { this.m_LastPassedValue = value; }
        }

        /// <summary>
        /// Reads the range cursor, so it is valid right after Initialize and after any MoveNext
        /// that returned true.
        /// </summary>
        public double Current
        {
            get { return m_Range.Current; }
        }
    }
    #endregion

    #region Sweep Linear Up
    /// <summary>
    /// Single-pass search that steps through the range while tests pass and stops at the first
    /// failure.
    /// </summary>
    public class SweepLinearUp : Sweep
    {
        public override void Initialize(double startValue, 
                                        double stopValue, 
                                        double step)
        {
            this.m_Range = SweepRange.FromLinearStepSize(startValue, 
                                                         stopValue, 
                                                         step);

            // Cleared so a re-initialized sweep carries no passed value over from an earlier run.
            this.LastPassedValue = double.NaN;
        }

        public override void Initialize(double startValue,
                                        double stopValue,
                                        uint numberOfSteps)
        {
            this.m_Range = SweepRange.FromNumberOfSteps(startValue,
                                                        stopValue,
                                                        numberOfSteps,
                                                        ScaleType.Linear);

            this.LastPassedValue = double.NaN;
        }

        public override bool MoveNext(bool lastTestResult,
                                      out bool recoverRequired)
        {
            // This sweep never changes range, so it never asks for recovery.
            recoverRequired = false;

            if (lastTestResult)
            {
                // Recorded before advancing, because MoveNext moves Current on; if the range runs
                // out, the search ends with its last point as the passed value.
                this.LastPassedValue = this.m_Range.Current;

                return this.m_Range.MoveNext();
            }

            // A failure ends the search at once; LastPassedValue keeps the prior pass, or NaN if
            // the first point failed.
            return false;
        }
    }
    #endregion

    #region Sweep Linear Up 2 Layer
    /// <summary>
    /// Coarse-then-fine search: it walks the range with a large step, and on the first failure
    /// after a pass it re-walks the gap between the last passing and first failing coarse values
    /// with the fine step.
    /// </summary>
    public class SweepLinearUp2Layer : Sweep
    {
        /// <summary>
        /// Records which Initialize overload ran, so the inner range is built in the same mode as
        /// the outer one.
        /// </summary>
        private StepParameterE m_StepParameterType;

        /// <summary>
        /// A step size in the size overload; in the count overload, the number of points in the
        /// inner range.
        /// </summary>
        private double m_FineStep;

        private double m_CoarseStep;

        private bool m_InnerLoopStarted;

        public override void Initialize(double startValue,
                                        double stopValue,
                                        double step)
        {
            this.m_StepParameterType = StepParameterE.StepSizeOrFactor;

            this.m_FineStep = step;
            // The coarse step is the geometric mean of the fine step and the span, so the coarse
            // pass and one fine gap each take about sqrt(span / fine) tests; e.g. 0 to 100 with
            // fine step 1 gives a coarse step of 10.
            this.m_CoarseStep = VFMath.Round(this.m_FineStep * Sqrt(Abs((stopValue - startValue) / this.m_FineStep)), 5, MidpointRounding.AwayFromZero);

            this.m_Range = SweepRange.FromLinearStepSize(startValue,
                                                         stopValue,
                                                         this.m_CoarseStep);

            this.LastPassedValue = double.NaN;
            this.m_InnerLoopStarted = false;
        }

        public override void Initialize(double startValue,
                                        double stopValue,
                                        uint numberOfSteps)
        {
            this.m_StepParameterType = StepParameterE.NumberOfSteps;

            // With a step count, the fine pass takes the lower half but at least one, and the coarse
            // pass the rest of the count; e.g. 7 steps give 3 fine and 4 coarse.
            this.m_FineStep = (int) Max(1u, numberOfSteps / 2u);
            this.m_CoarseStep = numberOfSteps - numberOfSteps / 2u;

            this.m_Range = SweepRange.FromNumberOfSteps(startValue,
                                                        stopValue,
                                                        (uint) this.m_CoarseStep,
                                                        ScaleType.Linear);

            this.LastPassedValue = double.NaN;
            this.m_InnerLoopStarted = false;
        }

        public override bool MoveNext(bool lastTestResult,
                                      out bool recoverRequired)
        {
            recoverRequired = false;

            if (lastTestResult)
            {
                // A pass in either stage only records the value, and the shared MoveNext below
                // advances whichever range is active; if every coarse point passes, the search
                // ends without a fine pass.
                this.LastPassedValue = this.m_Range.Current;
            }
            else if (!this.m_InnerLoopStarted)
            {
                // A failure at the first coarse point leaves no passing value to refine from, so
                // the search ends.
                if (double.IsNaN(this.LastPassedValue))
                    return false;

                // Set only here, marking the single switch from the coarse range to the fine
                // range.
                this.m_InnerLoopStarted = true;
                recoverRequired = true;
                
                // CreateInnerLoopRange reads the failing coarse value from the old m_Range, so it
                // must run before this assignment replaces that range.
                this.m_Range = this.CreateInnerLoopRange();
            }
            else
                return false;

            // For a fresh inner range this skips its first point, which equals the value that
            // already passed; e.g. a pass at 10, a failure at 20 and fine step 1 make 11 the next
            // test. A failure inside the fine range takes the else branch and ends the search.
            return this.m_Range.MoveNext();
        }

        /// <summary>
        /// Builds the fine range from LastPassedValue up to the failing coarse value in the mode
        /// chosen by Initialize; in count mode with 3 points, 10 and 20 give 10, 15, 20.
        /// </summary>
        private SweepRange CreateInnerLoopRange()
        {
            switch (this.m_StepParameterType)
            {
                case StepParameterE.StepSizeOrFactor:
                    return SweepRange.FromLinearStepSize(this.LastPassedValue,
                                                         this.m_Range.Current,
                                                         this.m_FineStep);

                case StepParameterE.NumberOfSteps:
                    return SweepRange.FromNumberOfSteps(this.LastPassedValue,
                                                        this.m_Range.Current,
                                                        (uint)this.m_FineStep,
                                                        ScaleType.Linear);

                default:
                    return null;
            }
        }
    }
    #endregion

    #region Sweep Linear Up Hysteresis
    /// <summary>
    /// Search with a backward recovery stage. It first walks up with a coarse step. After a failure
    /// it steps back from the last passing value toward the start until a test passes again. It
    /// then walks up from that value to the first failing value with the fine step.
    /// </summary>
    public class SweepLinearUpHysteresis : Sweep
    {     
        private StepParameterE m_StepParameterType;

        private double m_FineStep;

        private double m_CoarseStep;

        /// <summary>
        /// Step used while moving back toward the start value; in count mode, the number of points
        /// in that range.
        /// </summary>
        private double m_RecoverStep;

        private bool m_InnerLoopStarted;

        private bool m_RecoveryStarted;

        /// <summary>
        /// Lower end of the backward recovery range.
        /// </summary>
        private double m_StartValue;

        /// <summary>
        /// The coarse value that failed first; it becomes the top end of the fine range.
        /// </summary>
        private double m_FirstFailedValue;

        /// <summary>
        /// The value at which the backward walk passed again; it becomes the bottom end of the fine
        /// range.
        /// </summary>
        private double m_PassedRecoveryValue;

        public override void Initialize(double startValue, 
                                        double stopValue, 
                                        double step)
        {
            this.m_StepParameterType = StepParameterE.StepSizeOrFactor;

            this.m_FineStep = step;
            this.m_CoarseStep = VFMath.Round(this.m_FineStep * Sqrt(Abs((stopValue - startValue) / this.m_FineStep)), 5, MidpointRounding.AwayFromZero);
            // The recovery step is the geometric mean of the fine and coarse steps, so it lies
            // between them; e.g. fine 1 and coarse 10 give about 3.16.
            this.m_RecoverStep = VFMath.Round(this.m_FineStep * Sqrt(this.m_CoarseStep / this.m_FineStep), 5, MidpointRounding.AwayFromZero);

            this.m_Range = SweepRange.FromLinearStepSize(startValue, 
                                                         stopValue, 
                                                         this.m_CoarseStep);

            this.LastPassedValue = double.NaN;

            this.m_StartValue = startValue;

            this.m_InnerLoopStarted = false;
            this.m_RecoveryStarted = false;
        }

        public override void Initialize(double startValue,
                                        double stopValue,
                                        uint numberOfSteps)
        {
            this.m_StepParameterType = StepParameterE.NumberOfSteps;

            // With a step count, fine and recovery each take a third rounded down but at least one,
            // the coarse pass the rest of the count; e.g. 10 steps give 3, 3 and 4.
            this.m_FineStep = (int)Max(1u, numberOfSteps / 3u);
            this.m_RecoverStep = (int)Max(1u, numberOfSteps / 3u);
            this.m_CoarseStep = numberOfSteps - 2u * (numberOfSteps / 3u);

            this.m_Range = SweepRange.FromNumberOfSteps(startValue,
                                                        stopValue,
                                                        (uint) this.m_CoarseStep,
                                                        ScaleType.Linear);

            this.LastPassedValue = double.NaN;

            this.m_StartValue = startValue;

            this.m_InnerLoopStarted = false;
            this.m_RecoveryStarted = false;
        }

        public override bool MoveNext(bool lastTestResult, 
                                      out bool recoverRequired)
        {
            recoverRequired = false;
            
            // outer loop
            if (!this.m_RecoveryStarted)
            {
                // Coarse stage: passes advance the coarse range, and the first failure switches to
                // the backward range.
                if (lastTestResult)
                {
                    this.LastPassedValue = this.m_Range.Current;

                    return this.m_Range.MoveNext();
                }
                else
                {
                    // Saved before m_Range is replaced, since the fine range later runs up to this
                    // value.
                    this.m_FirstFailedValue = this.m_Range.Current;

                    // No earlier pass means there is nothing to recover from, so the search ends.
                    if (double.IsNaN(this.LastPassedValue))
                        return false;
                    
                    this.m_RecoveryStarted = true;
                    recoverRequired = true;

                    // Backward range from LastPassedValue toward m_StartValue; e.g. a start of 0,
                    // a last pass at 30 and recovery step 3.16 give about 30, 26.8, 23.7 and so
                    // on.
                    this.m_Range = this.CreateNextRange(this.LastPassedValue, 
                                                        this.m_StartValue,
                                                        this.m_RecoverStep);
                    
                    // Returns without advancing, so the first recovery test re-tests
                    // LastPassedValue, which is index 0 of the new range.
                    return true;
                }
            }
            // recovery loop
            else
            {
                // Backward stage: each failure steps further toward the start and asks for
                // recovery again, and the first pass starts the fine stage.
                if (!this.m_InnerLoopStarted)
                {
                    if (lastTestResult)
                    {
                        // A backward pass does not update LastPassedValue; only the fine stage
                        // does.
                        this.m_PassedRecoveryValue = this.m_Range.Current;
                        
                        this.m_InnerLoopStarted = true;
                        
                        // Fine range from the recovered value up to the first failed coarse value;
                        // the MoveNext below skips its first point, which has just passed.
                        this.m_Range = this.CreateNextRange(this.m_PassedRecoveryValue, 
                                                            this.m_FirstFailedValue, 
                                                            this.m_FineStep);
                    }
                    else
                        recoverRequired = true;
                    
                    // If the backward range runs out without a pass, this returns false and the
                    // search ends with the LastPassedValue from the coarse stage.
                    return this.m_Range.MoveNext();
                }
                // inner loop
                else
                {
                    // Fine stage: it acts like a single-pass sweep, so the last pass before the
                    // first failure ends up in LastPassedValue.
                    if (lastTestResult)
                    {
                        this.LastPassedValue = this.m_Range.Current;

                        return this.m_Range.MoveNext();
                    }

                    return false;
                }
            }
        }

        /// <summary>
        /// Shared builder for the backward and fine ranges; in count mode the step argument is a
        /// point count and is cast to uint.
        /// </summary>
        private SweepRange CreateNextRange(double startValue, double stopValue, double step)
        {
            switch (this.m_StepParameterType)
            {
                case StepParameterE.StepSizeOrFactor:
                    return SweepRange.FromLinearStepSize(startValue,
                                                         stopValue,
                                                         step);

                case StepParameterE.NumberOfSteps:
                    return SweepRange.FromNumberOfSteps(startValue,
                                                        stopValue,
                                                        (uint) step,
                                                        ScaleType.Linear);

                default:
                    return null;
            }
        }
    }
    #endregion
    
    #region Sweep Logarithmic Up
    /// <summary>
    /// Single-pass search like SweepLinearUp, but over a multiplicative range whose step is a
    /// factor.
    /// </summary>
    public class SweepLogarithmicUp : Sweep
    {
        public override void Initialize(double startValue, 
                                        double stopValue, 
                                        double step)
        {
            // The factor is checked by CheckLogarithmicParameters: above 1 for an ascending range,
            // between 0 and 1 for a descending one.
            this.m_Range = SweepRange.FromLogarithmicStepFactor(startValue, 
                                                                stopValue, 
                                                                step);

            this.LastPassedValue = double.NaN;
        }

        public override void Initialize(double startValue,
                                        double stopValue,
                                        uint numberOfSteps)
        {
            this.m_Range = SweepRange.FromNumberOfSteps(startValue,
                                                        stopValue,
                                                        numberOfSteps,
                                                        ScaleType.Logarithmic);

            this.LastPassedValue = double.NaN;
        }

        public override bool MoveNext(bool lastTestResult, out bool recoverRequired)
        {
            recoverRequired = false;

            if (lastTestResult)
            {
                this.LastPassedValue = this.m_Range.Current;

                return this.m_Range.MoveNext();
            }

            return false;
        }
    }
    #endregion

    #region Sweep Range
    /// <summary>
    /// A computed list of sweep points with a cursor. The cursor starts at index 0, so Current is
    /// the first point as soon as a factory returns.
    /// </summary>
    public class SweepRange : IEnumerable<double>
    {
        #region Private Fields
        /// <summary>
        /// Precision passed to VFMath.Round for every point; it also sets the minimum gap of 10^-4
        /// that CheckSteps allows.
        /// </summary>
        private const int MaxSignificantDigits = 5;

        private List<double> m_StepValues = new List<double>();

        /// <summary>
        /// Index of Current. MoveNext and MovePrevious may push it outside the list, and Current
        /// then throws until the cursor is moved back or Reset.
        /// </summary>
        private int m_CurrentIndex;
        #endregion

        #region Private Constructors
        /// <summary>
        /// Private, so instances come only from the static factories.
        /// </summary>
        private SweepRange()
        {
        }
        #endregion

        #region Public Static Methods
        /// <summary>
        /// Inclusive at both ends and independent of direction; AlmostEqual lets a value a rounding
        /// error outside a bound still count, so a sweep can end on stop itself.
        /// </summary>
        public static bool IsValueInRange(double value, double start, double stop)
        {
            double min = Min(start, stop);
            double max = Max(start, stop);

            return ((min <= value) || (VFMath.AlmostEqual(min, value))) &&
                   ((value <= max) || (VFMath.AlmostEqual(max, value)));
        }
        #endregion

        #region Public Static Factory Methods
        /// <summary>
        /// Copies the values as given: no sorting, step check or rounding.
        /// </summary>
        public static SweepRange FromCustomValues(List<double> customValues)
        {
            var rangeValues = new SweepRange();
            rangeValues.m_StepValues.AddRange(customValues);
            
            return rangeValues;
        }

        public static SweepRange FromLinearStepSize(double start, double stop, double stepSize)
        {
            // Direction comes from start and stop, so the step is given as a magnitude; e.g. 10 to
            // 0 with step 2 walks down by 2.
            if (stepSize < 0)
            {
                throw new Exception("Step size must be defined as a positive number");
            }

            double step = stepSize;

            if (start > stop)
            {
                step *= -1;
            }
            
            var rangeValues = new SweepRange();
            rangeValues.AddValuesInRange(start, stop, step, ScaleType.Linear);
            // The step check runs on the unrounded values, before RoundStepValues.
            rangeValues.CheckSteps();
            rangeValues.RoundStepValues();
            
            return rangeValues;
        }

        public static SweepRange FromLogarithmicStepFactor(double start, double stop, double stepFactor)
        {
            // All inputs are validated before any point is generated.
            CheckLogarithmicParameters(start, stop, stepFactor);

            var rangeValues = new SweepRange();
            rangeValues.AddValuesInRange(start, stop, stepFactor, ScaleType.Logarithmic);
            rangeValues.CheckSteps();
            rangeValues.RoundStepValues();
            
            return rangeValues;
        }

        public static SweepRange FromNumberOfSteps(double start, 
                                                   double stop, 
                                                   uint numberOfSteps, 
                                                   ScaleType scaleType)
        {
            var rangeValues = new SweepRange();

            // A single point is accepted here only when start and stop coincide. Two points are
            // exactly start and stop, without a computed step or CheckSteps.
            if (numberOfSteps == 1 && VFMath.AlmostEqual(start, stop))
            {
                rangeValues.m_StepValues.Add(start);
            }
            else if (numberOfSteps == 2)
            {
                rangeValues.m_StepValues.Add(start);
                rangeValues.m_StepValues.Add(stop);
            }
            else
            {
                double stepParameter;

                switch (scaleType)
                {
                    case ScaleType.Linear:
                        // Linear example: 0 to 10 with 5 points gives step 2.5 and points 0, 2.5,
                        // 5, 7.5, 10.
                        stepParameter = (stop - start) / (numberOfSteps - 1);
                        break;
                       
                    case ScaleType.Logarithmic:
                        if (VFMath.AlmostEqual(start, 0)) 
                            throw new ArgumentException("In the logarithmic case 'start' can not be 0.");

                        if (VFMath.AlmostEqual(stop, 0)) 
                            throw new ArgumentException("In the logarithmic case 'stop' can not be 0.");

                        if (Sign(start) != Sign(stop)) 
                            throw new ArgumentException("In the logarithmic case 'start' & 'stop' need to have the same sign.");

                        // Logarithmic example: 1 to 1000 with 4 points gives a factor of 10 and
                        // points 1, 10, 100, 1000, where the last point is snapped to stop.
                        stepParameter = Pow(stop / start, 1.0 / (numberOfSteps - 1));

                        break;

                    default:
                        throw new Exception();
                }
                
                rangeValues.AddValuesInRange(start, 
                                             stop, 
                                             stepParameter, 
                                             scaleType);
                
                rangeValues.CheckSteps();
            }

            // Rounding applies in every branch, including the one- and two-point cases.
            rangeValues.RoundStepValues();

            return rangeValues;
        }
        #endregion
        
        #region Public Static Methods
        /// <summary>
        /// Any scale other than Linear is treated as multiplicative.
        /// </summary>
        public static void CalculateNextValue(ref double value, 
                                              double stepSizeOrFactor, 
                                              double start, 
                                              double stop, 
                                              ScaleType scaleType)
        {
            if (scaleType == ScaleType.Linear)
            {
                CalculateNextValueAdditive(ref value, stepSizeOrFactor, start, stop);
            }
            else
            {
                CalculateNextValueMultiplicative(ref value, stepSizeOrFactor, stop);
            }
        }

        /// <summary>
        /// Moves toward stop without leaving a tiny last step. It takes a full step while two more
        /// still fit, jumps to stop when one step stretched by 1.2 reaches it, and otherwise moves
        /// half the remaining gap; e.g. 0 to 10 with step 4 gives 0, 4, 7, 10. At or past stop it
        /// adds a full step, which leaves the range and ends AddValuesInRange.
        /// </summary>
        public static void CalculateNextValueAdditive(ref double value, 
                                                      double stepSize, 
                                                      double start, 
                                                      double stop)
        {
            const double recExtendStop = 1.2;
            
            // Working in distances from start lets the same tests serve both ascending and
            // descending ranges, the latter with a negative step.
            double currentValueNormalized = value - start;
            double stopNormalized         = stop  - start;
            
            if ((Abs(currentValueNormalized + 2d * stepSize) <= Abs(stopNormalized)) ||
                (Abs(currentValueNormalized) >= Abs(stopNormalized)))
            {
                currentValueNormalized += stepSize;
            }
            else if (Abs(currentValueNormalized + stepSize * recExtendStop) >= Abs(stopNormalized))
            {
                currentValueNormalized = stopNormalized;
            }
            else
            {
                currentValueNormalized += (stopNormalized - currentValueNormalized) / 2.0;
            }

            value = start + currentValueNormalized;
        }

        /// <summary>
        /// Multiplies by the factor, or jumps to stop when the product would land just short of it.
        /// At or past stop it keeps multiplying, which leaves the range and ends the build loop.
        /// </summary>
        public static void CalculateNextValueMultiplicative(ref double value, 
                                                            double stepFactor, 
                                                            double stop)
        {
            double nextValue = value * stepFactor;
            double snapLimit = stop / Pow(stepFactor, 0.2);

            // Snaps to stop if the next value would come within the fifth root of the factor short
            // of it; e.g. factor 2 and stop 100 snaps once the next value reaches about 87.
            if ((stepFactor < 1)
                    ? ((nextValue > snapLimit) || (value <= stop))
                    : ((nextValue < snapLimit) || (value >= stop)))
            {
                value = nextValue;
            }
            else
            {
                value = stop;
            }
        }
        #endregion

        #region Public Methods
        public double Current => this.m_StepValues[this.m_CurrentIndex];

        /// <summary>
        /// Advances even past the end and reports whether the cursor still points into the list.
        /// </summary>
        public bool MoveNext()
        {
            this.m_CurrentIndex++;

            return (this.m_CurrentIndex < this.m_StepValues.Count);
        }

        /// <summary>
        /// Moves back even past the start and reports whether the cursor is still at index 0 or
        /// above.
        /// </summary>
        public bool MovePrevious()
        {
            this.m_CurrentIndex--;

            return (this.m_CurrentIndex >= 0);
        }

        /// <summary>
        /// Returns NaN at the end instead of throwing, but the cursor is still left past the end.
        /// </summary>
        public double GetNext()
        {
            if (this.MoveNext())
            {
                return this.Current;
            }

            return double.NaN;
        }

        public double GetPrevious()
        {
            if (this.MovePrevious())
            {
                return this.Current;
            }

            return double.NaN;
        }

        /// <summary>
        /// Returns to the first point, unlike SweepRangeEnumerator.Reset, which goes to -1 as
        /// foreach expects.
        /// </summary>
        public void Reset()
        {
            this.m_CurrentIndex = 0;
        }

        public int Count => this.m_StepValues.Count;

        public double this[int index] => this.m_StepValues[index];
        
        /// <summary>
        /// Merges extra points into the range in order. Values that AlmostEqual a point already
        /// present collapse into one entry. Without forceInclusion, values outside the
        /// first-to-last span are skipped; e.g. range 0, 5, 10 with 2.5 and 12 gives 0, 2.5, 5, 10,
        /// or adds 12 when forced. The list must not be empty, and the cursor is left where it was.
        /// </summary>
        public void AddCustomValues(List<double> customValues, bool forceInclusion)
        {
            var sortedValues = new SortedDictionary<double, object>(new DoubleComparer());

            // add values of the sweep range to sorted dictionary
            foreach (double value in this.m_StepValues)
            {
                sortedValues[value] = null;
            }
            
            // Taken before the list is cleared; start and stop also give the direction used for
            // the reverse at the end.
            var start = this.m_StepValues[0];
            var stop  = this.m_StepValues[this.Count - 1];

            // add only values within the sweep range into the sorted dictionary
            foreach (double value in customValues)
            {
                if (forceInclusion || IsValueInRange(value, start, stop))
                {
                    sortedValues[value] = null;
                }
            }

            // set common step values with custom values
            this.m_StepValues.Clear();
            // The keys come out ascending under DoubleComparer, so a descending range is reversed
            // below.
            this.m_StepValues.AddRange(sortedValues.Keys);

            // if step values are descending, reverse m_StepValues order
            if (start > stop)
            {
                this.m_StepValues.Reverse();
            }
        }
        #endregion

        #region IEnumerable
        public IEnumerator<double> GetEnumerator()
        {
            // The enumerator reads this same list with its own index, so a foreach does not move
            // Current.
            return new SweepRangeEnumerator(this.m_StepValues);
        }
        
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
        #endregion

        #region Private Methods
        private void AddValuesInRange(double start, 
                                      double stop, 
                                      double stepSizeOrFactor, 
                                      ScaleType scaleType)
        {
            var value = start;

            // A do-while loop, so start is always the first point; the loop stops at the first
            // computed value outside start..stop, and that value is not added.
            do
            {
                this.m_StepValues.Add(value);

                CalculateNextValue(ref value, stepSizeOrFactor, start, stop, scaleType);
            }
            while (IsValueInRange(value, start, stop));
        }

        private static void CheckLogarithmicParameters(double start, double stop, double stepFactor)
        {
            if (VFMath.AlmostEqual(start, 0)) 
                throw new ArgumentException("In the logarithmic case 'start' can not be 0.");

            if (VFMath.AlmostEqual(stop, 0)) 
                throw new ArgumentException("In the logarithmic case 'stop' can not be 0.");

            if (VFMath.AlmostEqual(stepFactor, 1)) 
                throw new ArgumentException("'stepFactor' is too close to 1.");

            if (Sign(start) != Sign(stop)) 
                throw new ArgumentException("In the logarithmic case 'start' & 'stop' need to have the same sign.");

            // The factor must move toward stop: above 1 going up, and between 0 and 1 going down.
            if ((start < stop) && (stepFactor <= 1)) 
                throw new ArgumentOutOfRangeException("step", stepFactor, "In the logarithmic case for an ascending range 'step' is a factor that needs to be bigger than 1.0.");

            if ((start > stop) && ((stepFactor <= 0) || (stepFactor >= 1))) 
                throw new ArgumentOutOfRangeException("step", stepFactor, "In the logarithmic case for a descending range 'step' is a factor that needs to be bigger than 0.0 and smaller than 1.0.");
        }

        private void CheckSteps()
        {
            double minDifference = Pow(10, -MaxSignificantDigits + 1);

            for (int i = 0; i < this.m_StepValues.Count - 1; ++i)
            {
                // Adjacent points that AlmostEqual judges equal within 10^-4 make the range
                // invalid.
                if (VFMath.AlmostEqual(this.m_StepValues[i], this.m_StepValues[i + 1], minDifference))
                {
                    throw new ArgumentException("Steps are too small.");
                }
            }
        }

        private void RoundStepValues()
        {
            for (int i = 0; i < this.m_StepValues.Count; i++)
            {
                this.m_StepValues[i] = VFMath.Round(this.m_StepValues[i], MaxSignificantDigits, MidpointRounding.AwayFromZero);
            }
        }
        #endregion

        #region DoubleComparer Class
        /// <summary>
        /// Lets the sorted dictionary in AddCustomValues treat near-equal doubles as one key.
        /// </summary>
        internal class DoubleComparer : IComparer<double>
        {
            public int Compare(double x, double y)
            {
                if (VFMath.AlmostEqual(x, y))
                {
                    return 0;
                }

                return x.CompareTo(y);
            }
        }
        #endregion
    }
    #endregion

    #region Sweep Range Enumerator
    /// <summary>
    /// foreach cursor over a SweepRange's list; it starts before the first element, so the first
    /// MoveNext reaches index 0.
    /// </summary>
    public class SweepRangeEnumerator : IEnumerator<double>
    {
        private List<double> m_StepValues;

        private int m_CurrentIndex;

        public SweepRangeEnumerator(List<double> stepValues)
        {
            this.m_StepValues = stepValues;
            
            this.Reset();
        }
        
        #region IEnumerator
        public double Current => this.m_StepValues[this.m_CurrentIndex];

        object System.Collections.IEnumerator.Current => this.Current;

        public bool MoveNext()
        {
            this.m_CurrentIndex++;

            return 0 <= this.m_CurrentIndex &&
                                this.m_CurrentIndex < this.m_StepValues.Count;
        }

        public void Reset()
        {
            this.m_CurrentIndex = -1;
        }
        #endregion
        
        #region IDisposable
        public void Dispose()
        {
        }
        #endregion
    }
    #endregion
}
