/*
 * Defines eleven pattern data kinds with implicit values 0 to 10 in declaration order, so
 * inserting or reordering members changes the number of every later member.
 */
#region Usings

using System.Management;
using TelbeRen.ValiFrame.Log2;
using Microsoft.Win32;
using DataFormats = System.Windows.Forms.DataFormats;
using MessageBox = System.Windows.Forms.MessageBox;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;

#endregion

namespace TelbeRen.ValiFrame.Base
{
  public enum PatternDataTypeE
  {
    HsData,
    HsFile,
    LsData,
    Prbs,
    Pause0,
    Pause1,
    HsStart,
    LsStart,
    LsStall,
    Squelch,
    GuardBand,
  }
}
