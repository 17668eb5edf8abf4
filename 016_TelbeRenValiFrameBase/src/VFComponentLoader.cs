namespace TelbeRen.ValiFrame.Base
{
	using System;
	using System.IO;
	using System.Reflection;

	/// <summary>
	/// Loads component from .NET Assembly and creates new component.
	/// </summary>
	public class VFComponentLoader : VFObject
	{
		/// <summary>
		/// ctor
		/// </summary>
		public VFComponentLoader()
			: base()
		{
			this.Name =	"Component Loader";
		}

		/// <summary>
		/// Path of DLL folder, may be overridden by developer
		/// </summary>
		private static string m_DllFolder;
		/// <summary>
		/// Path of DLL folder, may be overridden by developer
		/// </summary>
		public static string DllFolder
		{
			get
			{
				if (m_DllFolder == null || m_DllFolder == "")
				{
					System.Reflection.Assembly ass =  System.Reflection.Assembly.GetExecutingAssembly();
					string path = new Uri(ass.CodeBase).LocalPath;
					return new FileInfo(path).DirectoryName;
				}               
				else
					return m_DllFolder;
			}
			set
			{
				m_DllFolder = value;
			}
		}		

		/// <summary>
		/// Load instrument without throwing possible exception.
		/// </summary>
		/// <param name="name">Filename</param>
		/// <param name="component">Loaded component instrance</param>
		/// <returns>Returns true if component was loaded</returns>
		public bool TryLoad(string name, out VFComponent component)
		{
			try
			{
                // The ref lets LoadInternal widen a bare file name to a full path; any exception
                // becomes a false return and component is always null then.
                component = LoadInternal(ref name);
			}
			catch (Exception)
			{
                component = null;
				return false;
			}
			return true;
		}


		/// <summary>
		/// Load instrument and log a possible exception.
		/// </summary>
		/// <param name="name">Filename</param>
		/// <param name="component">Loaded component instrance</param>
		/// <returns>Returns true if component was loaded</returns>
		public bool Load(string name, out VFComponent component)
		{
            try
            {
                component = LoadInternal(ref name);
            }
            catch (Exception exception)
            {
                component = null;
                // Same as TryLoad, except the exception is logged before false is returned.
                this.Log(exception);
				return false;
            }
			return true;
		}

        private VFComponent LoadInternal(ref string name)
        {
            // in case there is just a filename do an additional search to find the instrument
            // in the binary folder
            if (!name.Contains(@"\"))
            {
                // A name with no backslash is taken as a bare file name and resolved against
                // DllFolder; any name containing a backslash is used as given.
                name = System.IO.Path.Combine(VFComponentLoader.DllFolder, name);
            }

            this.Log(Log2.VFLogSeverityTypeE.Internal, "Load assembly from: " + name);            
            // try loading the assembly
            Assembly assembly = Assembly.LoadFrom(name);

            // Now look for .* .VFInstanceCreator and create them
            Type[] types = assembly.GetTypes();
            Type instanceCreatorType = null;                        
            foreach (Type type in types)
            {
                // Matches by substring of the full type name, so a type like
                // "MyVFInstanceCreatorHelper" also counts. When several types match, the last one
                // found wins.
                if (type.ToString().IndexOf("VFInstanceCreator") > -1)
                {
                    instanceCreatorType = type;
                    this.Log(Log2.VFLogSeverityTypeE.Internal, "Found instance creator {0}", instanceCreatorType);
                }
            }

            if (instanceCreatorType == null)
            {
                throw new ApplicationException("No instance creator found");
            }

            // initialize the component            
            VFComponent component = (VFComponent)assembly.CreateInstance(instanceCreatorType.ToString());
            if (component == null)
            {
                throw new ApplicationException(string.Format("Could not create component from {0}", instanceCreatorType));
            }

            this.Log(Log2.VFLogSeverityTypeE.Internal, "Component {0} successfully loaded", component);

            return component;
        }

    } // class VFComponentLoader
} // namespace TelbeRen.ValiFrame.Base
