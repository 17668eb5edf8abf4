using System;
using TelbeRen.ValiFrame.Base;
using System.Data;

namespace TelbeRen.ValiFrame.Data
{
  /// <summary>
  /// Parameter container of the ValiFrame2 data package.
  /// </summary>
  [Serializable]
  public class VFParameterBunchData : VFObjectList
  {
    //==============
    // Constructors
    //==============
    /// <summary>
    /// Creates an instance of the VFParameterBunchData class.
    /// </summary>
    /// <param name="name">Name of the parameter bunch.</param>
    public VFParameterBunchData(string name) : base(name)
    {
      // Only VFString items are allowed in this list.
      AllowedObjectTypes.Add(typeof(VFString));
    }
    //==============
    // Deserializing constructor
    //==============
    public VFParameterBunchData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base("Deserialized Object") { }

    /// <summary>
    /// Adds a parameter with the defined name only. The value of the parameter is left empty.
    /// </summary>
    /// <param name="parameterName">Parameter name in the GUI</param>
    public void AddParameter(string parameterName)
    {
      // The generated name uses the current Count, so with three parameters the next is "Parameter
      // 3". After removals, names can repeat.
      Add(new VFString(string.Format("Parameter {0}", Count), parameterName));
    }

    public override bool FromDataTable(DataTable dataTable, ref int index)
    {
      // Cleared first so loading replaces the existing parameters instead of appending to them; on
      // failure the list stays empty or partly filled.
      Clear();
      // call base implementation
      if (base.FromDataTable(dataTable, ref index) == false)
        return false;
      return true;
    }

  }
}
