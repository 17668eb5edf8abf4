using System.Drawing;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Data
{
  /// <summary>
  /// One table with its graph inside a viewer. VFTableData forwards every change of an attached
  /// table to its view; columns and plots are addressed by their IDs.
  /// </summary>
  public interface IVFGraphTableView
  {
    bool Init(VFTableData table, bool importColumnData);
    Rectangle WindowPosition { get; set; }
    DataTransferModeType DataTransferMode { get; set; }
    bool Print(bool printGraph, bool printTable);
    bool AddEntry(long columnID, string entry);
    bool AddEntry(long columnID, string entry, int Red, int Green, int Blue);
    bool AddEntry(long columnID, VFValue entry);
    bool SetEntry(long columnID, int rowNumber, string entry);
    bool SetEntry(long columnID, int rowNumber, VFValue entry);
    bool SetX(VFValue x);
    bool AddY(long plotID, VFValue y);
    bool AddYdY(long plotID, VFUncertainValue y);
    bool AddXY(long plotID, VFValue x, VFValue y);
    bool AddXYdY(long plotID, VFValue x, VFUncertainValue y);
    bool SetParameter(string parameterName, string parameterValue);
  }
}
