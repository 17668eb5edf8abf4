namespace TelbeRen.ValiFrame.Base
{
	using System;
	using System.Collections.Generic;
	using System.Security.AccessControl;
	using System.Security.Principal;
	using System.IO;
	using TelbeRen.ValiFrame.Log2;

	/// <summary>
	/// This class defines the directory structure and defines access methods.
	/// </summary>
	public static class VFDirectories
	{
		/// <summary>
		/// Retrieves the value of a system directory entry out of the system registry.
		/// If no registry key is present it will use the specified default value to create 
		/// a directory entry in the systems registry.
		/// </summary>
		/// <param name="name">Name of the system directory</param>
		/// <param name="defaultDirectoryPath">The default directory which is used in case the system registry does not exist.</param>
		/// <returns>The system directory.</returns>
		public static string GetDirectory(string name, string defaultDirectoryPath)
		{
			string directoryPath;
			VFObjectList lst = new VFObjectList("Directories");
			// The list holds one entry seeded with the default, so if loading fails, the default
			// path is what gets returned.
			lst.Add(new VFString(name, defaultDirectoryPath));
			if (!lst.Load())
				VFLog2.Instance.Log(VFLogSeverityTypeE.Warning, "Could not retrieve directory {0} from registry", name);
			directoryPath = ((VFString)lst[0]).Value;

			return ReplaceEnvironmentVariables(directoryPath);
		}

        private static string ReplaceEnvironmentVariables(string path)
        {
            // Only %APPDATA% and %COMMONAPPDATA% are replaced. Any other %...% token remains in
            // the returned path as literal text.
            if(!path.Contains("%"))
                return path;

            Dictionary<string, string> variables = new Dictionary<string, string>();
            variables.Add("%APPDATA%", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            variables.Add("%COMMONAPPDATA%", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));

            foreach (var variable in variables)
            {
                path = path.Replace(variable.Key, variable.Value);
            }
            return path;
        }

		/// <summary>
		/// Retrieves the value of a system directory entry out of the system registry.
		/// If no registry key is present it will use the specified default value to create 
		/// a directory entry in the systems registry.
		/// </summary>
		/// <param name="name">Name of the system directory</param>
		/// <returns>The system directory.</returns>
		public static string GetDirectory(string name)
		{				
			// Under Mono on Linux the common folder is /usr/share, which users cannot write; the
			// user's own data folder (~/.local/share) takes its place there.
			string shareDirectoryPath = Environment.GetFolderPath(Environment.OSVersion.Platform == PlatformID.Unix ?
				Environment.SpecialFolder.LocalApplicationData : Environment.SpecialFolder.CommonApplicationData);

			string bifeyeDirectoryPath = Path.Combine(shareDirectoryPath, "TelbeRen");
			string rootDirectoryPath = Path.Combine(bifeyeDirectoryPath, "ValiFrame");

			string directoryPath;
			// "root" matches in any case and maps to the ValiFrame folder under the common
			// application data folder. Other names become subfolders of it.
			if (name.ToLower() == "root")
				directoryPath = rootDirectoryPath;
			else
				directoryPath = Path.Combine(rootDirectoryPath, name);
			return GetDirectory(name, directoryPath);
		}

		/// <summary>
		/// Grants Everyone full control on the directory containing the file, not on the file
		/// itself, inherited by children. Failure is only logged.
		/// </summary>
		public static void ChangeFileRightsToEveryone(string filename)
		{
			try
			{
				FileInfo fi = new FileInfo(filename);
				DirectorySecurity ds = System.IO.Directory.GetAccessControl(fi.DirectoryName);

				SecurityIdentifier everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
				ds.AddAccessRule(new FileSystemAccessRule(everyone,
					FileSystemRights.FullControl,
					InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit,
					PropagationFlags.None,
					 AccessControlType.Allow)
				);

				System.IO.Directory.SetAccessControl(fi.DirectoryName, ds);
			}
			catch (Exception)
			{
				VFLog2.Instance.Log(VFLogSeverityTypeE.Warning, "Failed to change file rights for " + filename);
			}
		}

		/// <summary>
		/// Sets the value of a system directory entry out of the system registry.
		/// If no registry key is present it will use the specified default value to create 
		/// a directory entry in the systems registry.
		/// </summary>
		/// <param name="name">Name of the system directory</param>
		/// <param name="directoryPath">System directory.</param>
		/// <returns>False if operation failed.</returns>
		public static bool SetDirectory(string name, string directoryPath)
		{

			VFObjectList lst = new VFObjectList("Directories");
			lst.Add(new VFString(name, directoryPath));
			((VFString)lst[0]).SaveProperty = true;
			if (!lst.Save())
			{
				VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Could not save directory to registry");
				return false;
			}
			return true;
		}

		/// <summary>
		/// Builds the same entry as SetDirectory but never saves it, so nothing persists and this
		/// always returns true.
		/// </summary>
		public static bool SetDirectoryNoRegistryStorage(string name, string directoryPath)
		{

			VFObjectList lst = new VFObjectList("Directories");
			lst.Add(new VFString(name, directoryPath));
			((VFString)lst[0]).SaveProperty = true;
			
			// no call of Save file to store directory in registry

			return true;
		}

		/// <summary>
		/// Copies all files of the source directory to the destination directory using recursive algorithm if the
		/// subdirectories should be also copied.
		/// </summary>
		/// <param name="sourceDirName">Path of source directory</param>
		/// <param name="destDirName">Path of destination directory</param>
		/// <param name="copySubDirs">If true the subdirectories of the source directory are also copied</param>
		/// <param name="overwrite">If true the exiting files in the destination directory will be overwritten</param>
		public static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs, bool overwrite)
		{
			// Get the subdirectories for the specified directory.
			DirectoryInfo dir = new DirectoryInfo(sourceDirName);
			// GetDirectories already throws DirectoryNotFoundException for a missing source,
			// before the explicit check below runs.
			DirectoryInfo[] dirs = dir.GetDirectories();

			// If the source directory does not exist, throw an exception.
			if (!dir.Exists)
			{
				throw new DirectoryNotFoundException(
					"Source directory does not exist or could not be found: "
					+ sourceDirName);
			}

			// If the destination directory does not exist, create it.
			if (!Directory.Exists(destDirName))
			{
				Directory.CreateDirectory(destDirName);
			}


			// Get the files in the directory and copy them to the new location.
			FileInfo[] files = dir.GetFiles();
			foreach (FileInfo file in files)
			{
				string temppath = Path.Combine(destDirName, file.Name);
				// Clearing attributes first lets a read-only destination file be overwritten; a
				// failed copy is logged and the loop goes on.
				if (File.Exists(temppath))
					File.SetAttributes(temppath, FileAttributes.Normal);
				try
				{
					file.CopyTo(temppath, overwrite);
				}
				catch (Exception e)
				{
					VFLog2.Instance.Log(VFLogSeverityTypeE.Warning, "File Copy Failed with " + e);
				}
			}

			// If copying subdirectories, copy them and their contents to new location.
			if (copySubDirs)
			{
				foreach (DirectoryInfo subdir in dirs)
				{
					string temppath = Path.Combine(destDirName, subdir.Name);
					DirectoryCopy(subdir.FullName, temppath, copySubDirs, overwrite);
				}
			}
		}

		public enum DirectorySearchDepthE
		{
			FirstLevel,
			FirstMatch,
			AllLevels,
		}

		public static IEnumerable<string> GetDirectoriesExactMatch(string rootPath, string searchTerm, DirectorySearchDepthE searchDepth = DirectorySearchDepthE.FirstMatch)
		{
			return GetDirectories(rootPath, (string directoryName) => directoryName == searchTerm, searchDepth);
		}

		public static IEnumerable<string> GetDirectoriesContaining(string rootDirectoryPath, string searchTerm, DirectorySearchDepthE searchDepth = DirectorySearchDepthE.FirstMatch)
		{
			return GetDirectories(rootDirectoryPath, (string directoryName) => directoryName.Contains(searchTerm), searchDepth);
		}

		public static IEnumerable<string> GetDirectoriesStartingWith(string rootDirectoryPath, string searchTerm, DirectorySearchDepthE searchDepth = DirectorySearchDepthE.FirstMatch)
		{
			return GetDirectories(rootDirectoryPath, (string directoryName) => directoryName.StartsWith(searchTerm), searchDepth);
		}

		public static IEnumerable<string> GetDirectoriesEndingWith(string rootDirectoryPath, string searchTerm, DirectorySearchDepthE searchDepth = DirectorySearchDepthE.FirstMatch)
		{
			return GetDirectories(rootDirectoryPath, (string directoryName) => directoryName.EndsWith(searchTerm), searchDepth);
		}

		public static IEnumerable<string> GetDirectories(string rootPath, Predicate<string> isMatch, DirectorySearchDepthE searchDepth = DirectorySearchDepthE.FirstMatch)
		{
			try
			{
				List<string> result = new List<string>();
				if (Directory.Exists(rootPath))
				{
					foreach (string folderPath in Directory.GetDirectories(rootPath))
					{
						string folderName = (new DirectoryInfo(folderPath)).Name;
						bool match = isMatch(folderName);
						if (match)
						{
							result.Add(folderPath);
						}
						// FirstMatch searches below a folder only when it does not match.
						// AllLevels searches below every folder. FirstLevel never recurses.
						if ((searchDepth == DirectorySearchDepthE.FirstMatch && !match) ||
							 searchDepth == DirectorySearchDepthE.AllLevels)
						{
							IEnumerable<string> foundFolders = GetDirectories(folderPath, isMatch, searchDepth);
							result.AddRange(foundFolders);
						}
					}
				}

				return result;
			}
			catch (Exception e)
			{
				VFLog2.Instance.Log(VFLogSeverityTypeE.Warning, "Exception while searching for directories.");
				VFLog2.Instance.Log(e);
				throw;
			}
		}

		/// <summary>
		/// Returns the path to the "Program Files (x86)" folder, which might actually have been named differently.
		/// </summary>
		public static string ProgramFilesx86()
		{

			// A 64-bit process, or a 32-bit process on 64-bit Windows (PROCESSOR_ARCHITEW6432 is
			// set), reads ProgramFiles(x86). Otherwise ProgramFiles is already the x86 folder.
			if (8 == IntPtr.Size
				|| (!String.IsNullOrEmpty(Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432"))))
			{
				return Environment.GetEnvironmentVariable("ProgramFiles(x86)");
			}

			return Environment.GetEnvironmentVariable("ProgramFiles");
		}

	}
}
