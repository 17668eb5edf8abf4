/*
 * A name paired with a double value, held as a value type.
 */
namespace TelbeRen.ValiFrame.Instruments
{
    public struct Parameter
    {
        public string Name;
        public double Value;

        public Parameter(string name, double value)
        {
            Name = name;
            Value = value;
        }
    }
}
