using System;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Log2;
using System.IO;

namespace TelbeRen.ValiFrame.Data
{
  /// <summary>
  /// Marker of the ValiFrame2 data package.
  /// </summary>
  public class VFMarker : VFObject, IVFEnum
  {
    //========
    // Member
    //========
    MarkerType m_value;

    ///<summary>
    /// Creates an instance of the VFMarker class.
    /// </summary>
    /// <param name="marker">Initial marker value.</param>
    public VFMarker(MarkerType marker)
    {
      // Name is fixed; the constructor argument only sets Value.
      Name = "Marker";
      Value = marker;
    }
    /// <summary>
    /// Copies the instance to anouther empty object.
    /// </summary>
    /// <param name="obj">Variable the instance will be copied to.</param>
    public override void CopyTo(VFObject obj)
    {
      // Throws if obj is not a VFMarker.
      base.CopyTo(obj);
      ((VFMarker)obj).Value = Value;
    }

    public MarkerType Value
    {
      get { return m_value; }
      set { m_value = value; }
    }
    //=========================
    // Convertion to/from string
    //=========================
    public override string ToString()
    {
      return Value.ToString();
    }

    /// <summary>
    /// Matching is exact and case-sensitive on the enum member name; on no match Value is left
    /// unchanged.
    /// </summary>
    public override bool FromString(string str)
    {
      // find value
      foreach (MarkerType type in Enum.GetValues(typeof(MarkerType)))
      {
        if (str == type.ToString())
        {
          m_value = type;
          return true;
        }
      }
      // value not found
      return false;
    }
    //===========================
    // Convertion to/from binary
    //===========================
    public override void ToBinary(BinaryWriter binaryWriter)
    {
      // Written as a 16-bit value, so FromBinary must read Int16 to stay in step with the stream.
      binaryWriter.Write((Int16)Value);
    }
    public override bool FromBinary(BinaryReader binaryReader)
    {
      try
      {
        // The cast accepts any short, including values that name no MarkerType member.
        Value = (MarkerType)binaryReader.ReadInt16();
      }
      catch (Exception ex)
      {
        Log(ex);
        Log(VFLogSeverityTypeE.Critical, "Could not initialize enum from read short value");
        return false;
      }
      return true;
    }
    /// <summary>
    /// Shows all allowed values
    /// </summary>
    public string AllowedValues
    {
      get
      {
        string result = "Allowed values:";
        foreach (MarkerType type in Enum.GetValues(typeof(MarkerType)))
        {
          result += "\n" + type.ToString();
        }
        return result;
      }
    }


  }
}
