/*
 * Writes log lines to a file, appending or overwriting as chosen, and calls
 * VFDirectories.ChangeFileRightsToEveryone on the path after opening it. Each line is flushed
 * right away, skipped if the stream cannot write, and Dispose flushes and closes the writer.
 */
using System;
using System.IO;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Log2
{
  public class VFLogFileWriter : IDisposable
  {
    StreamWriter m_Writer;
    
    public VFLogFileWriter(string filename, bool append)
    {
      Init(filename, append);
    }

    private void Init(string filename, bool append)
    {
      m_Writer = new StreamWriter(filename, append);
      VFDirectories.ChangeFileRightsToEveryone(filename);
    }

    public void WriterLine(string text)
    {
      if (m_Writer.BaseStream.CanWrite == true)
      {
        m_Writer.WriteLine(text);
        m_Writer.Flush();
      }
    }
    public void Dispose()
    {
      m_Writer.Flush();
      m_Writer.Close();
    }
  }
}
