/*
 * A named property owner that stores a version. SetVersion with numbers stamps the version with
 * the link time read from an assembly file's header.
 */
using System;
using System.Reflection;
using System.IO;

namespace TelbeRen.ValiFrame.Base
{
	public class VFComponentClass : VFPropertyOwner, IVFComponentClass
	{		
		public VFComponentClass(string name) : base(name)
		{	
			
		}
		
		public virtual bool OnCreate()
		{
			return true;
		}

		public void SetVersion(uint major, uint minor, string customName)
		{
			this.vf = new VFVersion(major, minor, this.GetBuildDateTime(), customName);
		}

		public void SetVersion(VFVersion version)
		{
			this.vf = version;
		}

		/// <summary>
		/// Returns null until one of the SetVersion overloads has been called.
		/// </summary>
		public virtual VFVersion GetVersion()
		{
			return this.vf;		
		}

		public System.DateTime GetBuildDateTime()
		{
			// The calling assembly is read, not this one, so the result depends on who calls this
			// method; calls from within this library read the component's own assembly.
			Assembly callingAssembly = Assembly.GetCallingAssembly();
			if(callingAssembly == typeof(VFComponentClass).Assembly)
			{
				callingAssembly = this.GetType().Assembly;
			}
			string filePath = callingAssembly.Location;
			// Only the first 2048 bytes are read, so the header offset plus 12 must fall inside
			// them, or BitConverter throws.
			byte[] buffer = new byte[2048];
			Stream stream = null;
			
			try
			{
				stream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
				stream.Read(buffer, 0, 2048);
			}
			finally
			{
				if(stream != null)
				{
					stream.Close();
				}
			}			
			
			// The int at byte 60 gives the header position, and the int 8 bytes past it is the
			// link time in seconds since 1970.
			int headerOffset = System.BitConverter.ToInt32(buffer, 60); 
			int linkTimestamp = System.BitConverter.ToInt32(buffer, headerOffset + 8);
			DateTime time = new DateTime(1970, 1, 1, 0,0,0);
			time = time.AddSeconds(linkTimestamp);
			// Only the whole-hour part of the local UTC offset is added, so an offset of +5:30
			// adds 5 hours.
			time = time.AddHours(TimeZone.CurrentTimeZone.GetUtcOffset(time).Hours);
			return time;
		}

		private VFVersion vf;
	}
}
