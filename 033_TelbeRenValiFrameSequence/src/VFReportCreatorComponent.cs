/*
 * Exposes a report creator as a named component. Both report operations are forwarded unchanged to
 * the creator passed to the constructor, and its results are returned as given.
 */
namespace TelbeRen.ValiFrame.Sequence
{
	using TelbeRen.ValiFrame.Base;

	public class VFReportCreatorComponent : VFComponentClass, IVFReportCreator
	{
        /// <summary>
        /// Set once in the constructor and used for every report call.
        /// </summary>
        IVFReportCreator m_reportCreator;
        public VFReportCreatorComponent(IVFReportCreator reportCreator) : base("Report Creator")
        {
            m_reportCreator = reportCreator;
        } 

        /// <summary>
		///	Returns the version of the PlugIn.
		/// </summary>
		/// <returns>The version of the PlugIn.</returns>
		public override VFVersion GetVersion()
		{
			// The version is fixed at 1.0 plus the build time, with an empty string as the last
			// argument.
			return new VFVersion(1, 0, GetBuildDateTime(), "");
		}


        public bool ShowReportPrintPreview(VFProductInfo productInfo, VFProcedureResult[] procedureResultList, VFReportHeaderData reportHeader)
        {
            return m_reportCreator.ShowReportPrintPreview(productInfo, procedureResultList, reportHeader);
        }

        public bool PrintReport(VFProductInfo productInfo, VFProcedureResult[] procedureResultList, VFReportHeaderData reportHeader)
        {
            return m_reportCreator.PrintReport(productInfo, procedureResultList, reportHeader);
        }
	}
}
