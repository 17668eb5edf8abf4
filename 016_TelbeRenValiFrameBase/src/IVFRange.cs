/*
 * Walks the steps of a range: each Get call reports success as a bool and returns the step as an
 * out object.
 */
#region Usings
#endregion

namespace TelbeRen.ValiFrame.Base
{
	public interface IVFRange
	{
		#region Methods

		bool GetFirst(out object step);
		bool GetNext(out object step);
		bool GetLast(out object step);
		bool GetPrevious(out object step);

		#endregion

		#region Indexer
        int CurrentIndex { get; set; }
		#endregion
	}
}
