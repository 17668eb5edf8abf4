using System;

namespace TelbeRen.ValiFrame.Base.Drawing
{
	/// <summary>
	/// One end of a VFConnection by name: the instrument and its connection point. The names
	/// are saved with the connection, which is rebuilt from them after loading.
	/// </summary>
	[Serializable()]
	public class VFConnectionStartEnd
	{
		private string m_InstIntName;
		private string m_ConnPtName;

		public VFConnectionStartEnd()
		{
		}

		public VFConnectionStartEnd(string instIntName, string connPtName)
		{
			m_InstIntName = instIntName;
			m_ConnPtName = connPtName;
		}

		public string InstIntName
		{
			get { return m_InstIntName; }
			set { m_InstIntName = value; }
		}

		public string ConnPtName
		{
			get { return m_ConnPtName; }
			set { m_ConnPtName = value; }
		}

		/// <summary>
		/// Equal when both names match, so a connection ending where it starts is found.
		/// </summary>
		public override bool Equals(object obj)
		{
			VFConnectionStartEnd other = obj as VFConnectionStartEnd;
			return other != null && other.m_InstIntName == m_InstIntName && other.m_ConnPtName == m_ConnPtName;
		}

		public override int GetHashCode()
		{
			return (m_InstIntName ?? "").GetHashCode() ^ (m_ConnPtName ?? "").GetHashCode();
		}
	}
}
