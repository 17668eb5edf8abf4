namespace TelbeRen.ValiFrame.UserInterface
{
    /// <summary>
    /// Determines what window mode should be used at launch
    /// </summary>
    public enum ValiFrameStartParameterE
    {
        /// <summary>
        /// First member, so it is the default value of an uninitialised start parameter.
        /// </summary>
        AUTOMATIC,

        EXPLICIT_STATION,

        XML_SETTING_MODE,

        SELECTOR,

        COMPACT_WINDOW
    }
}
