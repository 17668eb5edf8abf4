/*
 * Range holds a start, an end, a step count and a scale, and VFRange wraps it as a parameter that
 * can be walked with a cursor. GetFirst, GetNext, GetPrevious and GetLast move m_currentIndex, and
 * CalculateStep turns the index into a value on a linear or logarithmic scale. The overloads that
 * take VFValue or VFUncertainValue call the double versions and copy the result into step.Value.
 * The text form is "start; end; steps; scale".
 */
using System;

namespace TelbeRen.ValiFrame.Base
{
	public struct Range
	{
		public double Start;
		public double End;
		public int NumberOfSteps;
		public ScaleType Scale;

		public Range(double start, double end, int numberOfSteps, ScaleType scale)
		{
			Start = start;
			End = end;
			NumberOfSteps = numberOfSteps;
			Scale = scale;
		}
	}

	public class VFRange : VFParameter<Range>
	{
		/// <summary>
		/// A value of -1 means the cursor sits before the first step, and GetFirst moves it to 0.
		/// </summary>
		private int m_currentIndex = -1;

		public VFRange(string name, double start, double end, int numberOfSteps, ScaleType scale): base(name, new Range(start, end, numberOfSteps, scale))
		{
			
		}

		public VFRange(string name): base(name, new Range())
		{

		}

		public double Start
		{
			get { return Value.Start; } 
			// Range is a value type, so the setters write into the stored m_Value in place.
			set { m_Value.Start = value; }
		}

		public double End
		{
			get { return Value.End; } 
			set { m_Value.End = value; }
		}

		public int NumberOfSteps
		{
			get { return Value.NumberOfSteps; }
			set { m_Value.NumberOfSteps = value; }
		}

        public ScaleType Scale
		{
			get { return Value.Scale; }
			set { m_Value.Scale = value; }
		}

		/// <summary>
		/// True when the range is a single point (Start equals End).
		/// </summary>
		public bool Equal
		{
			get { return Start == End; }
		}

		/// <summary>
		/// This always succeeds and returns Start, even when NumberOfSteps is zero or negative.
		/// </summary>
		public bool GetFirst(out double step)
		{
			step = -99;
			step = Start;
			m_currentIndex = 0;
			return true;

		}

		public bool GetFirst(VFValue step)
		{
			double vstep;
			if (!GetFirst(out vstep))
			{
				return false;
			}
			step.Value = vstep;
			return true;
		}

		public bool GetFirst(VFUncertainValue step)
		{
			double vstep;
			if (!GetFirst(out vstep))
			{
				return false;
			}
			step.Value = vstep;
			return true;
		}

		/// <summary>
		/// GetStep works the same way as GetNext.
		/// </summary>
		public bool GetStep(out double step)
		{
			step = -99;
			double vstep;
			if (!GetNext(out vstep))
			{
				return false;
			}
			step = vstep;
			return true;
		}

		public bool GetStep(VFValue step)
		{
			
			double vstep;
			if (!GetNext(out vstep))
			{
				return false;
			}
			step.Value = vstep;
			return true;
		}

		public bool GetStep(VFUncertainValue step)
		{
			
			double vstep;
			if (!GetNext(out vstep))
			{
				return false;
			}
			step.Value = vstep;
			return true;
		}

		/// <summary>
		/// With 3 steps: GetFirst sets index 0, then GetNext returns index 1, then index 2. The
		/// next call pushes the index to 3, which is not below 3, so it returns false. With 0 steps
		/// the first GetNext already returns false.
		/// </summary>
		public bool GetNext(out double step)
		{
			step = -99;
			//null stepping does not make sense
			if (NumberOfSteps < 0)
			{
				return false;
			}
			// The CurrentIndex setter caps the index at NumberOfSteps, so calling this past the
			// end leaves the index there.
			CurrentIndex++;
            if (CurrentIndex >= NumberOfSteps)
			{
				return false;
			}
			return CalculateStep(out step);
		}

		public bool GetNext(VFValue step)
        {
            double vstep;
			if (!GetNext(out vstep))
			{
				return false;
			}
			step.Value = vstep;
			return true;
		}

		public bool GetNext(VFUncertainValue step)
		{
			double vstep;
			if (!GetNext(out vstep))
			{
				return false;
			}
			step.Value = vstep;
			return true;
		}

		private bool GetLast(out object step)
		{
			//no step -> return null
			step = null;
			if (NumberOfSteps <=0)
			{
				return false;
			}
			if (NumberOfSteps > 1)
			{
				step = End;
			}
			else
			{
				step = Start;
			}
			CurrentIndex = NumberOfSteps - 1;
			return true;
		}

		/// <summary>
		/// With one step this returns Start, with more it returns End. Either way the cursor moves
		/// to the last index, so GetPrevious can then walk backward.
		/// </summary>
		public bool GetLast(out double step)
		{
			step = -99;
			if (NumberOfSteps <=0)
			{
				return false;
			}
			if (NumberOfSteps > 1)
			{
				step = End;
			}
			else
			{
				step = Start;
			}
			CurrentIndex = NumberOfSteps - 1;
			return true;
		}

		public bool GetLast(VFValue step)
		{
			double vstep;
			if (!GetLast(out vstep))
			{
				return false;
			}
			step.Value = vstep;
			return true;
		}

		public bool GetLast(VFUncertainValue step)
		{
			double vstep;
			if (!GetLast(out vstep))
			{
				return false;
			}
			step.Value = vstep;
			return true;
		}

		public bool GetPrevious(out double step)
		{
			step = -99;
			//uninitialized -> GetFirst(..)
			if (NumberOfSteps < 1 || CurrentIndex < 0)
			{
				return false;
			}
			CurrentIndex--;
			if (CurrentIndex < 0)
			{
				return false;
			}
			return CalculateStep(out step);
		}

		public bool GetPrevious(VFValue step)
		{
			
			double vstep;
			if (!GetPrevious(out vstep))
			{
				return false;
			}
			step.Value = (double)vstep;
			return true;
		}

		public bool GetPrevious(VFUncertainValue step)
		{
			
			double vstep;
			if (!GetPrevious(out vstep))
			{
				return false;
			}
			step.Value = (double)vstep;
			return true;
		}

		private bool CalculateStep(out double step)
		{
			step = -99;
			// With fewer than two steps the result is Start, which also avoids dividing by
			// NumberOfSteps - 1 = 0.
			if (NumberOfSteps < 2)
			{
				step = Value.Start;
				return true;
			}
			//linear step
			if (Scale == ScaleType.Linear)
			{

				// For example, Start 0, End 10 and 5 steps give a width of 10/4 = 2.5, so index 2
				// yields 5.
				step = Value.Start + (Value.End - Value.Start) / (Value.NumberOfSteps - 1) * CurrentIndex;
			}
			//logarithmic
			else
			{
				// A logarithmic scale needs both ends to be positive; otherwise the result is
				// false and step stays -99.
				if (Value.Start <= 0 || Value.End <= 0)
				{
					return false;
				}
				// For example, Start 1, End 1000 and 4 steps span logs 0 to 3 in widths of 1, so
				// index 2 yields 10^2 = 100.
				step = Math.Pow(10, Math.Log10(Value.Start) + (Math.Log10(Value.End) - Math.Log10(Value.Start)) / (Value.NumberOfSteps - 1) * CurrentIndex);
			}
			return true;
		}
		/// <summary>
		/// gets or sets the internal counter index.
		/// Set can be used to change the order of the Get(First, Last, Next, Previous)
		/// </summary>
		public int CurrentIndex
		{
			get { return m_currentIndex; }
			set 
			{
				// Values are clamped to the range -1..NumberOfSteps.
				if (value < -1)
				{
					m_currentIndex = -1;
				}
				else if (value > NumberOfSteps)
				{
					m_currentIndex = NumberOfSteps;
				}
				else
				{
					m_currentIndex = value; 
				}
				
			}
		}

	
		#region Parameter Stuff

		protected override string ToString(Range value)
		{
			// For example, this gives "0; 10; 5; Linear", with the doubles formatted in the
			// current culture.
			return value.Start.ToString()+"; "+value.End.ToString()+"; "+value.NumberOfSteps.ToString()+"; "+value.Scale.ToString();
		}

		public override bool FromString(string str)
		{
			// Fields are written one at a time, so a failure in a later part leaves the earlier
			// ones changed. TryParse accepts the space that ToString puts after each ';'.
			string[] valStrs = str.Split(new char[] { ';' });
			if (valStrs.Length < 3)
			{
				return false;
			}
			double dTemp;
			if (double.TryParse(valStrs[0], out dTemp))
			{
				m_Value.Start = dTemp;
			}
			else
			{
				return false;
			}

			if (double.TryParse(valStrs[1], out dTemp))
			{
				m_Value.End = dTemp;
			}
			else
			{
				return false;
			}

			int iTemp;
			if (int.TryParse(valStrs[2], out iTemp))
			{
				m_Value.NumberOfSteps = iTemp;
			}
			else
			{
				return false;
			}
			// Only exactly four parts set the scale; three parts, or five and more, give Linear.
			if (valStrs.Length == 4)
			{
				try
				{
                    m_Value.Scale = (ScaleType)Enum.Parse(typeof(ScaleType), valStrs[3]);
				}
				catch (Exception)
				{
					return false;
				}
			}
			else
			{
				m_Value.Scale = ScaleType.Linear;
			}
			return true;
		}

		public void ParseStringValue(string str)
		{
				// The success flag returned by FromString is discarded.
				FromString(str);
			
		}
		#endregion
	}

}
