/*
 * A number array filled from an IVFRange by calling GetFirst and then GetNext until it returns
 * false. Each value is either appended in the range's own order or inserted so that the array
 * stays ascending or descending. Each value arrives as an object and is unboxed to double, so a
 * range that returns another boxed type throws.
 */
namespace TelbeRen.ValiFrame.Base
{
	public class VFRangeContainer: VFNumberArray1D, IVFRange
	{
		public VFRangeContainer(string name): base(name)
		{

		}

		public void AppendRange(IVFRange range)
		{
			object val;
			if (range.GetFirst(out val))
			{
                Add((double)val);
				while (range.GetNext(out val))
				{
					Add((double)val);
				}
			}
		}

		public void InsertRangeAscending(IVFRange range)
		{
			object val;
			if (range.GetFirst(out val))
			{
                InsertAscending((double)val);
				while (range.GetNext(out val))
				{
					InsertAscending((double)val);
				}
			}
		}

		public void InsertRangeDescending(IVFRange range)
		{
			object val;
			if (range.GetFirst(out val))
			{
				InsertDescending((double)val);
				while (range.GetNext(out val))
				{
					InsertDescending((double)val);
				}
			}
		}

		public void InsertAscending(double number)
		{
			
			
			// A linear scan looks for the first element greater than number, so equal values go
			// after the existing ones. For example, inserting 3 into [1,3,5] finds index 2 and
			// gives [1,3,3,5]. Inserting 6 finds nothing greater and is appended.
			int idx = Count;
			//calc insertion index
			for (int i = 0; i < Count; i++)
			{
				if (Get(i) > number)
				{
					idx = i;
					break;
				}
			}
			//no insertion index -> simply append
			if (idx < Count)
			{
				Insert(idx, number);
				return;
			}
			Add(number);
			return;

		}

		public void InsertDescending(double number)
		{
			
			
			// This mirrors InsertAscending: the value goes before the first element smaller than
			// it. For example, inserting 4 into [5,3] gives [5,4,3].
			int idx = Count;
			//calc insertion index
			for (int i = 0; i < Count; i++)
			{
				if (Get(i) < number)
				{
					idx = i;
					break;
				}
			}
			//no insertion index -> simply append
			if (idx < Count)
			{
				Insert(idx, number);
				return;
			}
			Add(number);
			return;

		}
	}
}
