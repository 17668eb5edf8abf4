namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// One term of an oscilloscope sequence trigger on channel GetTriggerSource(). The kind of
    /// term is told by the subclass (VFTriggerEdgeSetupClass, VFTriggerGlitchSetupClass).
    /// </summary>
    public abstract class VFTriggerSetup
    {
        protected int m_Source;
        protected double m_Level;
        protected DsoTriggerSlopeE m_Slope;
        protected double m_Width;

        protected VFTriggerSetup(int source, double level, DsoTriggerSlopeE slope, double width)
        {
            m_Source = source;
            m_Level = level;
            m_Slope = slope;
            m_Width = width;
        }

        public int GetTriggerSource()
        {
            return m_Source;
        }

        public double GetTriggerLevel()
        {
            return m_Level;
        }

        public DsoTriggerSlopeE GetSlope()
        {
            return m_Slope;
        }

        /// <summary>
        /// A glitch term keeps its polarity where an edge term keeps its slope.
        /// </summary>
        public DsoTriggerSlopeE GetGlitchPolarity()
        {
            return m_Slope;
        }

        public double GetGlitchWidth()
        {
            return m_Width;
        }
    }
}
