/*
 * Declares small enums for rounding, signal type, evaluation limits, scale, settings storage, list
 * storage, license state and loop conditions. A member without an explicit value takes the
 * previous member's value plus one, and the first member starts at 0.
 */
#region Usings

using System.Xml.XPath;
using System.Windows.Forms;

using TelbeRen.ValiFrame.Log2;

#endregion

namespace TelbeRen.ValiFrame.Base
{
  public enum RoundingE
  {
    Up,
    Down,
    TowardsZero
  }

  public enum SignalTypeE
  {
    Voltage,
    Power,
  }

  public enum EvaluationLimitTypeE
  {
    Date,
    Days,
		Startups,
  }

  public enum ScaleType { Linear, Logarithmic };

  public enum SettingsModeE
  {
    XmlDocument = 0,
		Registry = 0x3039,
		XmlDocument2 = 0x303A,
		/// <summary>
		/// Stored like XmlDocument.
		/// </summary>
		Run,
		/// <summary>
		/// These values continue from XmlDocument2, so Run is 0x303B, Debug is 0x303C and
		/// Verification is 0x303D; moving XmlDocument2 would shift all three.
		/// </summary>
		Debug,
		Verification,
	}

  public enum ListStorageModeType
  {
    All,
    ExternalProperties,
    /// <summary>
    /// Stored like All.
    /// </summary>
    AllAsString
  }

  public enum LicenseTypeE
  {
    Available = 0,
    NotAvailable = 1,
    Evaluation = 2,
  }

  public enum LoopConditionE
  {
    Counted = 0,
    UntilEvent = 1,
    UntilRisingEdge = 2,
    UntilFallingEdge = 3,
    UntilHighLevel = 4,
    UntilLowLevel = 5,
  }
}
