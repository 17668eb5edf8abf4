using System;
using System.Collections.Generic;
using System.IO;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Holds the cal tables of one plug-in together with the root folder and subdirectory they are
    /// loaded from and saved to.
    /// </summary>
    public class CalData
    {
        /// <summary>
        /// List with all loaded cal data tables
        /// </summary>
        private IList<VFCalTable> m_Tables = new List<VFCalTable>();
        /// <summary>
        /// Root path of cal data tables
        /// </summary>
        private string m_RootPath;
        /// <summary>
        /// Subdirectory of currently used cal data
        /// </summary>
        private string m_Subdirectory;

        private bool m_SkipParameterChecks;


        /// <summary>
        /// Cal tables to be handled.
        /// </summary>
        /// <revision>$Rev: 52902 $</revision>
        public IList<VFCalTable> CalTables
        {
            get { return m_Tables; }
            set { m_Tables = value; }
        }

        /// <summary>
        /// Root path of cal data tables
        /// </summary>
        /// <revision>$Rev: 52902 $</revision>
        public string CalTablesRootPath
        {
            get { return m_RootPath; }
            set { m_RootPath = value; }
        }

        /// <summary>
        /// Subdirectory of currently used cal data
        /// </summary>
        /// <revision>$Rev: 52902 $</revision>
        public String CalTablesSubDirectory
        {
            get { return m_Subdirectory; }
            set { m_Subdirectory = value; }
        }

        /// <summary>
        /// Skip parameter checks when loading cal tables.
        /// </summary>
        /// <revision>$Rev: 52902 $</revision>
        public bool SkipCalTableParameterChecks
        {
            get { return m_SkipParameterChecks; }
            set { m_SkipParameterChecks = value; }
        }



        /// <summary>
        /// Constructor
        /// </summary>
        public CalData()
        {
            // Prepare the root path to the Calibrations directory
            m_RootPath = VFDirectories.GetDirectory("Calibrations");
            // An empty subdirectory makes Path.Combine return the root path unchanged, so tables
            // then sit directly in the Calibrations folder.
            m_Subdirectory = "";
        }


        /// <summary>
        /// Returns 'Offline' directory for given path.
        /// </summary>
        /// <param name="onlinePath">The online path.</param>
        /// <returns>'/Offline'-path for the given path</returns>
        /// <revision>$Rev: 52902 $</revision>
        public String GetOfflinePath(String onlinePath)
        {
            String offlinePath;

            // If an offline cal data set should be loaded instead of the online
            // one, the path has to be adjusted: 'Offline' path-element must be
            // inserted before the 'Calibrations' path-element
            if (onlinePath.Contains("Calibrations"))
            {
                // If the 'Calibrations' expression is found, the offline path
                // can be derived from the online path by replacing the expression
                // with the expression plus the additional 'Offline' directory
                offlinePath = onlinePath.Replace("Calibrations", Path.Combine("Calibrations", "Offline"));
            }
            else
            {
                // If the 'Calibrations' expression is not found, we just append
                // the 'Offline' directory at the end of the path
                offlinePath = Path.Combine(onlinePath, "Offline");
            }

            return offlinePath;
        }


        /// <summary>
        /// Loads in cal data tables.
        /// </summary>
        /// <revision>$Rev: 52902 $</revision>
        public Boolean LoadCalTables()
        {
            // Uses the current subdirectory and always allows the fallback to the offline folder.
            return LoadCalTables(CalTablesSubDirectory, true);
        }
        public Boolean LoadCalTables(String path, Boolean offline)
        {
            Boolean result = false;

            // With no table list nothing can be loaded, so the result is false.
            if (this.m_Tables == null)
                return result;

            // Every table is tried, even after a failure; the result is true if at least one table
            // loaded.
            foreach (VFCalTable theCalTable in this.CalTables)
            {
                if (LoadCalTable(theCalTable, path, offline))
                    result = true;
            }

            return result;
        }

        /// <summary>
        /// Loads in one cal data table using the CalData class' name property.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="path">The path.</param>
        /// <returns>TRUE on success</returns>
        public Boolean LoadCalTable(VFCalTable table, String path, Boolean offline)
        {
            // The table's own name is the only candidate file name, without the ".txt" extension.
            return LoadCalTableInternal(table, path, new List<string>() { table.Name }, offline, false);
        }
        public Boolean LoadAndAddCalTable(VFCalTable table, String path, Boolean offline)
        {
            return LoadCalTableInternal(table, path, new List<string>() { table.Name }, offline, true);
        }

        /// <summary>
        /// Loads in one cal data table using the name candidates provided.
        /// For each name candidate in order, it will be checked whether the file
        /// for this name exists in the cal table directory.
        /// As soon as one candidate is found, its candidate file will be loaded
        /// and the method will return immediately.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="path">The path.</param>
        /// <param name="nameCandidates">An ordered list of name candidates.</param>
        /// <revision>$Rev: 52902 $</revision>
        public Boolean LoadCalTable(VFCalTable table, String path, IEnumerable<string> nameCandidates, Boolean offline)
        {
            return LoadCalTableInternal(table, path, nameCandidates, offline, false);
        }

        /// <summary>
        /// Loads in one cal data table using the name candidates provided.
        /// For each name candidate in order, it will be checked whether the file
        /// for this name exists in the cal table directory.
        /// As soon as one candidate is found, its candidate file will be loaded
        /// and the method will return immediately.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="path">The path.</param>
        /// <param name="nameCandidates">An ordered list of name candidates.</param>
        /// <revision>$Rev: 52902 $</revision>
        private Boolean LoadCalTableInternal(VFCalTable table, String path, IEnumerable<string> nameCandidates, Boolean offline, Boolean addToCalTables)
        {
            Boolean loaded = false;

            // The finally block runs on success, on failure and after the catch, so the table is
            // added and gets the skip flag even when nothing was loaded.
            try
            {
                // Determine location of cal-tables; If Offline-mode is desired,
                // offline path modification have to be done
                string onlinePath = Path.Combine(CalTablesRootPath, path);
                // The online folder always wins; the offline folder is only read when offline is
                // requested and the online load did not succeed.
                loaded = this.LoadCalTableFinalPath(table, onlinePath, nameCandidates);
                if (offline && !loaded)
                {
                    // If loading cal tables from specified path fails, load cal tables
                    // from corresponding directory below Offline directory.
                    string offlinePath = GetOfflinePath(onlinePath);
                    loaded = this.LoadCalTableFinalPath(table, offlinePath, nameCandidates);
                }
            }
            catch (Exception e)
            {
                // Any exception ends the load with false; the table still keeps whatever data it
                // had before.
                VFLog2.Instance.Log(e);
                return false;
            }
            finally
            {
                if (addToCalTables)
                    m_Tables.Add(table);
                table.SkipParameterChecks = this.SkipCalTableParameterChecks;
            }

            return loaded;
        }


        /// <summary>
        /// Tries the candidates in order and stops at the first file that exists, whether or not
        /// its import succeeds; later candidates are never tried after a failed import.
        /// </summary>
        private Boolean LoadCalTableFinalPath(VFCalTable table, String path, IEnumerable<string> nameCandidates)
        {
            Boolean loaded = false;

            foreach (String currName in nameCandidates)
            {
                // Candidates are given without extension; the files on disk always end in ".txt".
                String extCurrName = currName + ".txt";

                String currFilePath = Path.Combine(path, extCurrName);
                if (File.Exists(currFilePath))
                {
                    // Import cal data from text file
                    VFLog2.Instance.Log(VFLogSeverityTypeE.Internal, "Loading calibration data file from \"" + currFilePath + "\".");
                    loaded = table.ImportFromTextFile(currFilePath);
                    if (loaded)
                        break;

                    VFLog2.Instance.Log(VFLogSeverityTypeE.Info, "Could not load calibration data. Please check calibration file + \"" + currFilePath + "\"!");
                    break;
                }
            }

            return loaded;
        }

        /// <summary>
        /// Saves in a cal data table.
        /// CalTablesSubDirectory is used as the actual subdirectory in the root
        /// path.
        /// If the cal data was set to offline mode, the offline path will be used
        /// automatically before saving the table file there.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="offline">Whether the offline path is used.</param>
        /// <revision>$Rev: 52902 $</revision>
        public void SaveCalTable(VFCalTable table, Boolean offline)
        {
            // The bool result of the save is dropped here, so callers of this overload cannot see
            // a failed save.
            SaveCalTable(table, CalTablesSubDirectory, offline);
        }

        public Boolean SaveCalTable(VFCalTable table, String subdirectory, Boolean offline)
        {
            // Determine location of cal-tables; If Offline-mode is desired,
            // offline path modification have to be done
            String path = Path.Combine(CalTablesRootPath, subdirectory);
            // Unlike loading, saving never writes to the online folder when offline is set.
            if (offline)
                path = GetOfflinePath(path);

            // Make sure that the target directory exists before trying to save
            // the cal table.
            if (!Directory.Exists(path))
            {
                try
                {
                    // CreateDirectory also creates any missing parent folders, such as "Offline"
                    // itself.
                    Directory.CreateDirectory(path);
                }
                catch
                {
                    // If directory can't be created, there is not much sense in
                    // keeping on with saving the cal table.
                    VFLog2.Instance.Log(VFLogSeverityTypeE.Info, "Could not create folder: " + path);
                    return false;
                }
            }

            // Save if the cal table contains offline data
            table.AddParameter("Offline", "'" + offline.ToString());


            // Create absolute path to file
            String combinedFileName = Path.Combine(path, table.Name + ".txt");

            // Save cal table to file
            Boolean result = table.ExportToTextFile(combinedFileName);

            // Reload cal table to get the data from the same source as all
            // other machines.
            if (offline)
            {
                // The reload uses the normal load order, so an existing online file for this name
                // is read in preference to the offline file just saved.
                if (!LoadCalTable(table, subdirectory, offline))
                    VFLog2.Instance.Log(VFLogSeverityTypeE.Warning, "Could not re-load calibration data after saving it.");
            }


            // Every list entry with the same name is replaced by this instance; a table not yet in
            // the list is not added.
            for (int i = 0; i < m_Tables.Count; i++)
            {
                if (m_Tables[i].Name == table.Name)
                {
                    m_Tables[i] = table;
                }
            }

            return result;
        }


        /// <summary>
        /// Delete cal table from file system.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="name">A single name to delete.</param>
        /// <revision>$Rev: 52902 $</revision>
        public void DeleteCalTable(String path, String name)
        {
            // The name is used as given, so it must include the ".txt" extension that loading
            // appends.
            DeleteCalTables(path, new List<string>() { name });
        }

        /// <summary>
        /// Delete cal table from file system.
        /// If files for multiple candidate names exist, all those files are deleted.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="names">A list of names to delete.</param>
        /// <revision>$Rev: 52902 $</revision>
        public void DeleteCalTables(String path, IEnumerable<string> names)
        {
            try
            {
                String combinedFileName;
                // Files that do not exist are skipped without error, so deleting the same names
                // twice is harmless.
                foreach (string currName in names)
                {
                    // Create absolute path to file to delete
                    combinedFileName = Path.Combine(path, currName);

                    //Check whether file exists at first
                    if (File.Exists(combinedFileName))
                        File.Delete(combinedFileName);
                }
            }
            catch (Exception e)
            {
                // Files deleted before the failing one stay deleted; the original exception is
                // kept as the inner exception.
                throw new Exception("Deleting old calibration data failed", e);
            }
        }


        /// <summary>
        /// Current cal data.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <revision>$Rev: 52902 $</revision>
        public VFCalTable GetCalTable(String name)
        {
            // Returns the first table whose name matches exactly (case sensitive), or null when
            // none matches or the list is null.
            if (m_Tables != null)
            {
                foreach (VFCalTable table in m_Tables)
                {
                    if (table.Name == name)
                    {
                        return table;
                    }
                }
            }

            return null;
        }


        /// <summary>
        /// Update directory that have instrument driver's name in the path name.
        /// </summary>
        /// <param name="oldInstrumentName">Name of the old instrument.</param>
        /// <param name="newInstrumentName">Name of the new instrument.</param>
        /// <revision>$Rev: 52902 $</revision>
        public void UpdateCalibrationDirectoriesInstrumentName(string standardName, string oldInstrumentName, string newInstrumentName)
        {
            // Uses the default Calibrations folder, not CalTablesRootPath, so a changed root path
            // is not renamed here.
            string calDataDirectoryRoot = VFDirectories.GetDirectory("Calibrations");
            string calDataDirectory = Path.Combine(calDataDirectoryRoot, standardName);
            UpdateDirectories(calDataDirectory, oldInstrumentName, newInstrumentName);

            // Mirrors the layout GetOfflinePath produces: Calibrations\Offline\<standard>.
            string calDataOfflineDirectoryRoot = Path.Combine(Path.Combine(calDataDirectoryRoot, "Offline"), standardName);
            UpdateDirectories(calDataOfflineDirectoryRoot, oldInstrumentName, newInstrumentName);
        }

        private void UpdateDirectories(string rootPath, string oldName, string newName)
        {
            // Only folders directly inside the standard's folder are searched.
            var directoryList = VFDirectories.GetDirectoriesContaining(rootPath, oldName, VFDirectories.DirectorySearchDepthE.FirstLevel);
            foreach (string fromDirectory in directoryList)
            {
                // Replace changes every occurrence in the full path, including parent folder names
                // that contain the old name.
                string toDirectory = fromDirectory.Replace(oldName, newName);
                // An existing target is left alone, so the old folder then stays under its old
                // name.
                if (Directory.Exists(toDirectory) == false)
                {
                    try
                    {
                        Directory.Move(fromDirectory, toDirectory);
                    }
                    catch (Exception e)
                    {
                        // A failed rename is only logged; the remaining folders are still
                        // processed.
                        VFLog2.Instance.Log(VFLogSeverityTypeE.Warning, "Exception while trying to rename a calibration data folder from '" + fromDirectory + "' to '" + toDirectory + "'. Exception details: " + e.Message);
                    }
                }
            }
        }

    }
}
