/*
 * Holds a macro argument that is either an integer or an option name; the two are told apart only
 * by whether OptionValue is null. ToString returns whichever form is held, and MacroInvoker stores
 * 0 as the integer for options.
 */
namespace TelbeRen.ValiFrame.Instruments
{
	public class IntegerOrOptionArgument
	{
	    private int m_IntegerValue;
	    private string m_OptionValue;
	    
		public int IntegerValue { get { return m_IntegerValue; } }
		public string OptionValue { get { return m_OptionValue; } }
		public bool IsInteger { get { return (m_OptionValue == null); } }
		public bool IsOption { get { return (m_OptionValue != null); } }
		
		public IntegerOrOptionArgument(int integerValue, string optionValue)
		{
			m_IntegerValue = integerValue;
			m_OptionValue = optionValue;
		}
		
		public override string ToString()
		{
			if (m_OptionValue == null)
			{
			    return m_IntegerValue.ToString();
			}
			else
			{
			    return m_OptionValue;
			}
		}
	}
}
