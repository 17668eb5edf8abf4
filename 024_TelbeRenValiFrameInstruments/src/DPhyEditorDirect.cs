using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    internal class DPhyEditorDirect : VFVisaInstrument, IVFDPhyEditor
    {
        #region Variables

        private MipiPatternGenerator m_PatternGenerator;
        private bool m_Transaction;

        #endregion

        #region ValiFrame instrument methods

        /// <summary>
        /// Both constructors set the same model, company and a new generator; keep them in step.
        /// </summary>
        public DPhyEditorDirect() : base("DPhy PlugIn")
        {
            m_model.Value = "D-Phy Frame Generator";
            m_company.Value = "TelbeRen";

            m_PatternGenerator = new MipiPatternGenerator();
        }

        public DPhyEditorDirect(string name) : base(name)
        {
            m_model.Value = "D-Phy Frame Generator";
            m_company.Value = "TelbeRen";

            m_PatternGenerator = new MipiPatternGenerator();
        }

        
        #endregion

        #region IVFDPhyEditor methods

        /// <summary>
        /// Calls do not nest: a second start just sets the flag again, and one end clears it.
        /// </summary>
        public void StartTransaction()
        {
            m_Transaction = true;
        }

        public void EndTransaction()
        {
            m_Transaction = false;
        }

        /// <summary>
        /// Only clears the transaction flag; the pattern generator is left as is, and the method
        /// always returns true.
        /// </summary>
        public override bool Reset()
        {
            if (m_Transaction)
                m_Transaction = false;
            return true;
        }

        /// <summary>
        /// Always reports success; the result does not depend on how the deskew went, so callers
        /// cannot detect a failed deskew from it.
        /// </summary>
        public bool DeskewAWG()
        {
            m_PatternGenerator.DeskewAWGs();
            return true;
        }
        #endregion
    }
}
