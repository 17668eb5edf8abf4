using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Sequence;

namespace TelbeRen.ValiFrame.ReportCreator
{
	/// <summary>
	/// Entry point that VFProduct finds in VFReportCreator.dll; it hands out the report creator
	/// component.
	/// </summary>
	public class VFInstanceCreator : VFComponent
	{
		public VFInstanceCreator()
		{
		}

		public override bool CreateInstance(out IVFComponentClass instance)
		{
			instance = new VFReportCreatorComponent(new VFReportCreator());
			instance.OnCreate();
			return true;
		}
	}
}
