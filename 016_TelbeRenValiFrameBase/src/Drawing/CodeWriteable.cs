#region Usings

#endregion

namespace TelbeRen.ValiFrame.Base.Drawing
{
  /// <summary>
  /// Implementers emit the code that recreates themselves through the CodeGenerator.
  /// </summary>
  public interface CodeWriteable
  {
    #region Methods
    // Generate the code that must be executed to initialize this object
    void WriteCode(CodeGenerator code);
    #endregion
  }
}
