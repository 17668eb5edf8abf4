/*
 * A long-integer parameter built on VFParameter<long>, with conversion to and from strings and
 * support for serialization.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.Serialization;

using TelbeRen.ValiFrame.Log2;

namespace TelbeRen.ValiFrame.Base
{
  [Serializable]
  public class VFLongInteger : VFParameter<long>
  {  
    /// <summary>
    /// Deserialization rebuilds the parameter from the "Name" and "Value" entries.
    /// </summary>
    protected VFLongInteger(SerializationInfo info, StreamingContext context)
      : base(info.GetString("Name"), info.GetInt64("Value"))
    {
    }
    public VFLongInteger(string name, long value)
      : base(name, value)
    {
    }

    /// <summary>
    /// Unlike the name-and-value constructor, this one also copies the default and the description.
    /// </summary>
    public VFLongInteger(VFLongInteger longInteger)
      : base(longInteger.Name, longInteger.Value, longInteger.Default, longInteger.Description)
    {
    }
    public override void CopyTo(VFObject obj)
    {
      // obj must be a VFLongInteger or the cast throws.
      base.CopyTo(obj);
      ((VFLongInteger)obj).Value = this.Value;
    }
    
    protected override string ToString(long value)
    {
      return value.ToString();
    }

    public override bool FromString(string str)
    {
      try
      {
        // Convert.ToInt64 uses the current culture and returns 0 for null. On failure Value stays
        // as it was, both the exception and a Critical message are logged, and false is returned.
        this.Value = Convert.ToInt64(str);
      }
      catch (Exception ex)
      {
        this.Log(ex);
        this.Log(VFLogSeverityTypeE.Critical, "Could not convert string \"{0}\" into a long integer", str);
        return false;
      }
      return true;
    }
  }
}
