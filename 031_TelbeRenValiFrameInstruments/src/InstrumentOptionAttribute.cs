/*
 * Attribute that carries one option name, set through the constructor or the property and returned
 * by ToString.
 */
using System;

namespace TelbeRen.ValiFrame.Instruments
{
  public class InstrumentOptionAttribute : Attribute
  {
    /// <summary>
    /// Stays empty when the parameterless constructor is used.
    /// </summary>
    private string m_OptionName = "";
    public string OptionName { get { return m_OptionName; } set { m_OptionName = value; } }

    public InstrumentOptionAttribute() : base() { }

    public InstrumentOptionAttribute(string option) : base()
    {
      m_OptionName = option;
    }

    public override string ToString()
    {
      return OptionName;
    }
  }
}
