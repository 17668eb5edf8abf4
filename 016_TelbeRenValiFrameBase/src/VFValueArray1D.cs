namespace TelbeRen.ValiFrame.Base
{
    using System;
    using System.Text;
    using System.Windows.Forms;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing.Imaging;

    /// <summary>
	/// Summary description for VFValueArray1D.
	/// </summary>
    public class VFValueArray1D : VFParameter<List<double>>, IVFRange
	{
        public char StringSeparatorChar
        {
            get
            {
                return this.m_StringSeparatorChar;
            }
            set
            {
                this.m_StringSeparatorChar = value;
            }
        }
        public UnitType Unit
        {
            get
            {
                return this.m_Unit;
            }
            set
            {
                this.m_Unit = value;
            }
        }
        /// <summary>
        /// Stored as a UnitType through the implicit conversion from int.
        /// </summary>
        protected UnitType m_Unit = UnitType.NoUnit;
        private char m_StringSeparatorChar = ';';

        public VFValueArray1D(string name, UnitType unit)
            : base(name, new List<double>())
        {
            this.Unit = unit;
            // The base constructor got a separate empty list, so Value and Default never share
            // storage.
            m_Default = new List<double>();
        }

        public VFValueArray1D(VFValueArray1D array1D)
            : base(array1D)
        {
            // The default list is rebuilt from the source's current Value, not from its Default.
            this.Unit = array1D.Unit;
            m_Default = new List<double>();
            foreach (double number in array1D.Value)
            {
                m_Default.Add(number);
            }
        }

        public VFValueArray1D(string name, int size, UnitType unit)
            : base(name, new List<double>())
        {
            this.Unit = unit;
            m_Default = new List<double>();
            for (int i = 0; i < size; i++)
            {
                Value.Add(0);
                m_Default.Add(0);
            }
        }

        public VFValueArray1D(string name, UnitType unit, params double[] array1D)
            : base(name, new List<double>())
        {
            this.Unit = unit;
            m_Default = new List<double>();
            foreach (double number in array1D)
            {
                Value.Add(number);
                m_Default.Add(number);
            }
        }

        public override bool IsDefaultValue
        {
            get
            {
                if (this.Value.Count != this.Default.Count)
                {
                    return false;
                }
                for (int i = 0; i < this.Value.Count; i++)
                {
                    // Tolerance is relative (1e-12 of the default) with a floor of 1e-15. For a
                    // default of 5, any difference up to 5e-12 still counts as default.
                    double minimumChangeValue = Math.Max(Math.Abs(Default[i] * 1e-12), 1e-15);
                    if (Math.Abs(Value[i] - Default[i]) > minimumChangeValue)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// The target must be a VFValueArray1D or the cast throws. Only Value is copied here, not
        /// Default.
        /// </summary>
        public override void CopyTo(VFObject obj)
        {
            // Copy base class properties
            base.CopyTo(obj);
            // Copy rest of the properties in this class
            ((VFValueArray1D)obj).Unit = this.Unit;
            ((VFValueArray1D)obj).Value.Clear();
            ((VFValueArray1D)obj).Value.AddRange(this.Value);
        }

        public double this[int index]
        {
            get
            {
                // Unlike Get and Set, the indexer throws on a bad index.
                return Value[index];
            }
            set
            {
                Value[index] = value;
            }
        }

        // This function returns the correct double value at a given index 
        // if it exists, or 0 if the index is outside the array boundaries
        public double Get(int index)
        {
            if (!CheckIndex(index)) return 0;
            return this[index];
        }

        // This function sets the value at a given index to a given value
        // Returns false if the index is outside the array boundaries
        public bool Set(int index, double number)
        {
            if (!CheckIndex(index)) return false;
            this[index] = number;
            return true;
        }

        // Add a new value to the end of the array
        public bool Add(double number)
        {
            Value.Add(number);
            return true;
        }

        // Add a new value on a specific index in the array
        public bool Insert(int index, double number)
        {
            // Inserting at Count is refused, so Insert cannot append; use Add for that.
            if (!CheckIndex(index)) return false;

            // Insert the number to the specific index
            Value.Insert(index, number);
            return true;
        }

        // This function removes a value from a given index
        public bool RemoveAt(int index)
        {
            // Check if index is valid
            if (!CheckIndex(index)) return false;

            // Remove the value at the specific index
            Value.RemoveAt(index);
            return true;
        }

        // Remove all elements in the array
        public void Clear()
        {
            Value.Clear();
        }

        // This function checks whether an index is valid or not, meaning within the boundaries of the array
        private bool CheckIndex(int index)
        {
            if (index >= 0 && index < Count)
            {
                return true;
            }
            return false;
        }

        // This function returns the number of elements in the array
        public int Count
        {
            get
            {
                return this.Value.Count;
            }
        }

        protected override string ToString(List<double> value)
        {
            if (value.Count > 0)
            {
                // Each element is formatted with the array's unit and joined by the separator,
                // e.g. "1 V;2 V".
                StringBuilder sb = new StringBuilder(new VFValue(value[0], this.Unit).ToString());
                for (int i = 1; i < value.Count; i++)
                {
                    sb.Append(StringSeparatorChar + new VFValue(value[i], this.Unit).ToString());
                }
                return sb.ToString();
            }
            return "";
        }

        public override bool FromString(string str)
        {
            try
            {
                Value.Clear();
               
                // An empty string leaves an empty array and returns true. A null string throws
                // inside the try and returns false.
                if (str.Length > 0)
                {
                    ArrayList idxList = new ArrayList();
                    // -1 stands for a separator before the start, so the first field begins at
                    // index 0.
                    idxList.Add(-1);
                    int sepIdx = str.IndexOf(this.StringSeparatorChar);
                    // The test is > 0, so a separator at index 0 ends the search and the whole
                    // string is parsed as one field.
                    while (sepIdx > 0)
                    {
                        idxList.Add(sepIdx);
                        sepIdx = str.IndexOf(this.StringSeparatorChar, ((int)idxList[idxList.Count - 1] + 1));
                    }
                    idxList.Add(str.Length);

                    VFValue tempVal = new VFValue(0, m_Unit);
                    while (idxList.Count > 1)
                    {
                        // Field i runs between separators i and i+1. Fields that fail to parse are
                        // dropped without any error.
                        if (tempVal.FromString(str.Substring((int)idxList[0] + 1, (int)idxList[1] - (int)idxList[0] - 1)))
                        {
                            Value.Add(tempVal.Value);
                        }
                        idxList.RemoveAt(0);
                    }
                }
            }
            catch (Exception excp)
            {
                Log(excp);
                Log(Log2.VFLogSeverityTypeE.Critical, "Could not convert string \"{0}\" into a value array", str);
                return false;
            }
            return true;
        }

        // Return the first step
        public bool GetFirst(out object step)
        {
            step = null;
            if (Count == 0)
            {
                return false;
            }
            else
            {
                // Setting CurrentIndex resets the position that GetNext and GetPrevious move from.
                CurrentIndex = 0;
                step = this[CurrentIndex];
                return true;
            }
        }

        // Return the next step, which the step after the current step
        public bool GetNext(out object step)
        {
            step = null;
            // The position moves even when the call fails, so after the end it rests at Count and
            // GetPrevious returns the last item.
            this.CurrentIndex++; // Go to next step

            if (!CheckIndex(CurrentIndex)) // If we have passed the end, return false
            {
                return false;
            }
            step = this[CurrentIndex]; // Else return the new position
            return true;
        }

        // Return the last step
        public bool GetLast(out object step)
        {
            step = null;
            if (Count == 0)
            {
                return false;
            }
            else
            {
                CurrentIndex = Count - 1;
                step = this[CurrentIndex];
                return true;
            }
        }

        // Return the previous step, which the step before the current step
        public bool GetPrevious(out object step)
        {
            step = null;
            this.CurrentIndex--; // Go to previous step

            if (!CheckIndex(CurrentIndex)) // If we have passed the beginning, return false
            {
                return false;
            }
            step = this[CurrentIndex]; // Else return the new position
            return true;
        }

        // Keep track of which step/position is the current used in the sequence
        int m_currentIndex;
        /// <summary>
        /// The range is clamped to -1..Count, one step outside each end, so stepping past an end
        /// and back works.
        /// </summary>
        public int CurrentIndex
        {
            get
            {
                return m_currentIndex;
            }
            set
            {
                if (value < -1)
                {
                    m_currentIndex = -1;
                }
                else if (value > Count)
                {
                    m_currentIndex = Count;
                }
                else
                {
                    m_currentIndex = value;
                }
            }
        }

        public void SetValueAndDefault(params double[] values)
        {
            // Both lists are replaced by the same values, so IsDefaultValue is true afterwards.
            m_Value.Clear();
            m_Value.AddRange(values);
            m_Default.Clear();
            m_Default.AddRange(values);
        }
    }
}
