using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Log2;
using System;
using System.Collections;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// The VFWaveFormData class is a class, which can hold a waveform as either
    /// the data from an oscilloscope or a generator. This could then be used as support data for
    /// a pointset from where it can be presented. Developers are at liberty to make any supporting
    /// classes and only use this generel data-type as input or output data to other classes
    /// This is not a pointset but a sampled waveform. This means, that the waveform as such is
    /// actual voltage versus time
    /// </summary>
    public class VFWaveFormData : VFObjectList
    {
        /// <summary>
        /// One Random instance is shared by every call in this object, so repeated reductions vary
        /// from run to run.
        /// </summary>
        private Random m_random = new Random();

        private VFSignal m_expectedSignal = new VFSignal("Expected Signal");
        private VFValue m_startTime = new VFValue("Start Time", 0, UnitType.Time);
        private VFValue m_deltaTime = new VFValue("Delta Time", 1, UnitType.Time);
        private VFValue m_minLevel = new VFValue("Min Level", 0, UnitType.Voltage);
        private VFValue m_maxLevel = new VFValue("Max Level", 1, UnitType.Voltage);
        private VFNumberArray1D m_data = new VFNumberArray1D("Data");  // this is the direct sampled voltages

        /// <summary>
        /// Constructs an empty wave form data container not meant for direct use
        /// </summary>
        /// <param name="name">Name of wave form</param>
        public VFWaveFormData(string name)
            : base(name)
        {
            // The fields are registered as child items before any setter is used. The setters copy
            // into these instances and never replace them, so the registered objects stay the ones
            // in use.
            Add(m_expectedSignal);
            Add(m_startTime);
            Add(m_deltaTime);
            Add(m_minLevel);
            Add(m_maxLevel);
            Add(m_data);
        }

        /// <summary>
        /// Constructor from VFColorGradeData
        /// </summary>
        /// <param name="colorGrade">VFColorGradedData to be used.</param>
        public VFWaveFormData(VFColorGradeData colorGrade)
            : base(colorGrade.Name)
        {
            Add(m_expectedSignal);
            Add(m_startTime);
            Add(m_deltaTime);
            Add(m_minLevel);
            Add(m_maxLevel);
            Add(m_data);
            ExpectedSignal = colorGrade.ExpectedSignal;
            StartTime = colorGrade.StartTime;
            DeltaTime = colorGrade.DeltaTime;
            MinLevel.Value = colorGrade.StartLevel.Value;
            // MaxLevel is the top edge of the highest row. Example: a start level of 0 V, 256 rows
            // and a step of 0.01 V give 2.56 V.
            MaxLevel.Value = colorGrade.StartLevel.Value + colorGrade.Data.NumberOfRows * colorGrade.DeltaLevel.Value;
            Data.Clear();
            // simply recalculates to compact format, data is reduced to same number of points as raw time points
            for (int i = 0; i < colorGrade.Data.NumberOfColumns; i++)
            {
                double weightedLevel = 0;
                double totalCounts = 0;
                for (int j = 0; j < colorGrade.Data.NumberOfRows; j++)
                {
                    // This is the count-weighted mean row index for the column. Example: 3 hits in
                    // row 2 and 1 hit in row 6 give (6+6)/4 = 3.
                    weightedLevel += colorGrade.Data.Get(j, i) * j;
                    totalCounts += colorGrade.Data.Get(j, i);
                }
                if (totalCounts > 0)
                {
                    double value = colorGrade.StartLevel.Value + weightedLevel / totalCounts * colorGrade.DeltaLevel.Value;
                    // The sample is added with unit "unit", so CheckUnit rejects it unless the
                    // expected signal's amplitude also uses that unit.
                    AddTail(new VFValue(value, UnitType.NoUnit));
                }
                else
                {
                    // Columns with no hits get -1e+30 as a marker, so the sample count stays equal
                    // to the column count.
                    AddTail(new VFValue(-1e+30, UnitType.NoUnit));
                }
            }
        }

        /// <summary>
        /// Constructor from VFColorGradeData.
        /// The number of samples in the original data is reduced to a number given in the arguments.
        /// This is done to make wave forms that could be saved to the database and used for advanced
        /// post processing investigation. If not reduced, all raw data is used.
        /// </summary>
        /// <param name="colorGrade">The original data to be used.</param>
        /// <param name="numPoints">The number of points to reduce to.</param>
        public VFWaveFormData(VFColorGradeData colorGrade, int numPoints)
            : base(colorGrade.Name)
        {
            Add(m_expectedSignal);
            Add(m_startTime);
            Add(m_deltaTime);
            Add(m_minLevel);
            Add(m_maxLevel);
            Add(m_data);
            ExpectedSignal = colorGrade.ExpectedSignal;
            StartTime = colorGrade.StartTime;
            // This stretches the time step so the reduced samples still cover the same total time.
            // Example: 1000 columns reduced to 100 points gives ten times the step. A numPoints of
            // 0 divides by zero here.
            DeltaTime = colorGrade.DeltaTime * colorGrade.Data.NumberOfColumns / numPoints; // reduced DeltaTime
            MinLevel.Value = colorGrade.StartLevel.Value;
            MaxLevel.Value = colorGrade.StartLevel.Value + colorGrade.Data.NumberOfRows * colorGrade.DeltaLevel.Value;
            Data.Clear();
            ArrayList levels = new ArrayList();
            for (int i = 0; i < numPoints; i++)
            {
                // simply recalculates to compact format, data is reduced to the number of points selected
                // by the user in the correct relationship to the number of raw datapoints.
                int column = numPoints > 1 ? (int)((colorGrade.Data.NumberOfColumns - 1) / (double)(numPoints - 1) * i + 0.5) : 0;
                levels.Clear();
                for (int currentLevel = 0; currentLevel < colorGrade.Data.NumberOfRows; currentLevel++)
                {
                    // Each row contributes its level once per rounded hit count, so drawing
                    // uniformly from the list picks a level with probability proportional to its
                    // count.
                    int nrOfPoints = (int)(colorGrade.Data.Get(currentLevel, column) + 0.5);
                    for (int currentPoint = 0; currentPoint < nrOfPoints; currentPoint++)
                    {
                        levels.Add(colorGrade.StartLevel.Value + currentLevel * colorGrade.DeltaLevel.Value);
                    }
                }
                // The average would be to weak an average, it does not take into consideration the shape of the waveform
                // (pulse width variation).
                // Instead random is selected by statistics with high preference for the areas with many points. This ensures
                // that the resulting saved waveformdata is actually representatively statistical for a high resolution/high
                // nr of points.
                if (levels.Count > 0)
                {
                    // Adding 0.5 rounds to the nearest index within 0 to Count-1. This gives the
                    // first and last entries half the chance of the others.
                    int index = (int)((levels.Count - 1) * m_random.NextDouble() + 0.5);
                    AddTail(new VFValue((double)levels[index], UnitType.NoUnit));
                }
                else
                {
                    // Columns with no hits get the same -1e+30 marker as the averaging
                    // constructor.
                    AddTail(new VFValue(-1e+30, UnitType.NoUnit));
                }
            }
        }

        /// <summary>
        /// Handle to the expected VFSignal property
        /// </summary>
        public VFSignal ExpectedSignal
        {
            get { return m_expectedSignal; }
            set
            {
                // The incoming signal is copied into the registered instance and renamed, so the
                // child item keeps its identity and name.
                value.CopyTo( m_expectedSignal );
                m_expectedSignal.Name = "Expected Signal";
            }
        }

        /// <summary>
        /// Handle to the StartTime property. The start time specifies the time of the sample
        /// at index 0.
        /// </summary>
        public VFValue StartTime
        {
            get { return m_startTime; }
            // Only the number is copied. The unit stays seconds whatever the unit of the value
            // passed in.
            set { m_startTime.Value = value.Value; }
        }

        /// <summary>
        /// Handle to the DeltaTime, the time difference between samples
        /// </summary>
        public VFValue DeltaTime
        {
            get { return m_deltaTime; }
            set { m_deltaTime.Value = value.Value; }
        }

        /// <summary>
        /// Handle to the MinLevel; the amplitude minimum level
        /// </summary>
        public VFValue MinLevel
        {
            get { return m_minLevel; }
            set
            {
                m_minLevel.Value = value.Value; m_minLevel.Unit = value.Unit;
            }
        }

        /// <summary>
        /// Handle to the MaxLevel; the amplitude maximum level
        /// levels between MinLevel and MaxLevel are assumed to be at same distance
        /// when communication with instruments
        /// </summary>
        public VFValue MaxLevel
        {
            get { return m_maxLevel; }
            set
            {
                m_maxLevel.Value = value.Value; m_maxLevel.Unit = value.Unit;
            }
        }

        /// <summary>
        /// Provides handle to the actual samples
        /// </summary>
        public VFNumberArray1D Data
        {
            get { return m_data; }
        }

        /// <summary>
        /// Adds a sample at the end of the collection
        /// </summary>
        /// <param name="point">Sample to be added</param>
        /// <returns>True if success</returns>
        public bool AddTail(VFValue point)
        {
            // Samples are stored as bare numbers, so the amplitude unit of the expected signal is
            // the only check that they match.
            if (!CheckUnit(point.Unit))
            {
                return false;
            }
            Data.Add(point.Value);
            return true;
        }

        /// <summary>
        /// Adds a sample at the start of the collection
        /// </summary>
        /// <param name="point">Sample to be added</param>
        /// <returns>True if success</returns>
        public bool AddHead(VFValue point)
        {
            if (!CheckUnit(point.Unit))
            {
                return false;
            }
            Data.Insert(0, point.Value);
            // Adding a sample at the front moves the start time back one step, so index 0 keeps
            // matching StartTime.
            StartTime.Value -= DeltaTime.Value;
            return true;
        }

        /// <summary>
        /// Removes a sample from the end of the collection
        /// </summary>
        /// <returns>True if success</returns>
        public bool RemoveTail()
        {
            // This throws if Data is empty. It never returns false.
            Data.RemoveAt(Data.Count - 1);
            return true;
        }

        /// <summary>
        /// Removes a sample from the start of the collection
        /// </summary>
        /// <returns>True if success</returns>
        public bool RemoveHead()
        {
            Data.RemoveAt(0);
            // Dropping the first sample moves the start time forward one step, so the remaining
            // samples keep their times.
            StartTime.Value += DeltaTime.Value;
            return true;
        }

        /// <summary>
        /// Checks if a new point is in the right dimension
        /// </summary>
        /// <param name="unit">Unit to check</param>
        /// <returns>True if success</returns>
        private bool CheckUnit(UnitType unit)
        {
            if (unit != ExpectedSignal.Amplitude.Unit)
            {
                Log(VFLogSeverityTypeE.Critical, "Unit mismatch: Found {0} but expected {1}", VFValue.UnitText(unit), VFValue.UnitText(ExpectedSignal.Amplitude.Unit));
                return false;
            }
            return true;
        }
    }
}
