/*
 * Provides the log list view icons, each drawn on first access and then cached in a static field.
 * Draw paints a 16 by 16 bitmap with a disc in the given colour and a white centred sign, then
 * turns it into an Icon. newWarning and newError share the sign '!' and differ only in colour.
 */
using System.Drawing;

namespace TelbeRen.ValiFrame.Log2
{
  /// <summary>
  /// The icons of the log list view. No icon files were shipped, so each one is drawn once as a
  /// coloured disc with a sign.
  /// </summary>
  internal class Icons
  {
    private static Icon m_newInfo, m_newProgress2, m_newWarning, m_newCritical, m_newError, m_showLog, m_LogFilter, m_ClearLog;

    /// <summary>
    /// The ?? calls Draw only while the field is null, so later reads return the same Icon object.
    /// </summary>
    internal static Icon newInfo { get { return m_newInfo ?? (m_newInfo = Draw(Color.RoyalBlue, "i")); } }
    internal static Icon newProgress2 { get { return m_newProgress2 ?? (m_newProgress2 = Draw(Color.SeaGreen, ">")); } }
    internal static Icon newWarning { get { return m_newWarning ?? (m_newWarning = Draw(Color.Orange, "!")); } }
    internal static Icon newCritical { get { return m_newCritical ?? (m_newCritical = Draw(Color.Red, "x")); } }
    internal static Icon newError { get { return m_newError ?? (m_newError = Draw(Color.DarkRed, "!")); } }
    internal static Icon showLog { get { return m_showLog ?? (m_showLog = Draw(Color.SlateGray, "L")); } }
    internal static Icon LogFilter { get { return m_LogFilter ?? (m_LogFilter = Draw(Color.Teal, "F")); } }
    internal static Icon ClearLog { get { return m_ClearLog ?? (m_ClearLog = Draw(Color.Gray, "C")); } }

    private static Icon Draw(Color color, string sign)
    {
      Bitmap bitmap = new Bitmap(16, 16);
      using (Graphics g = Graphics.FromImage(bitmap))
      using (Font font = new Font(FontFamily.GenericSansSerif, 8, FontStyle.Bold))
      using (StringFormat format = new StringFormat())
      {
        format.Alignment = StringAlignment.Center;
        format.LineAlignment = StringAlignment.Center;
        // Clearing to transparent keeps the corners outside the disc see-through.
        g.Clear(Color.Transparent);
        using (SolidBrush brush = new SolidBrush(color))
        {
          // Width and height 15 keep the disc's right and bottom edges inside the 16-pixel bitmap.
          g.FillEllipse(brush, 0, 0, 15, 15);
        }
        g.DrawString(sign, font, Brushes.White, new RectangleF(0, 0, 16, 16), format);
      }
      return Icon.FromHandle(bitmap.GetHicon());
    }
  }
}
