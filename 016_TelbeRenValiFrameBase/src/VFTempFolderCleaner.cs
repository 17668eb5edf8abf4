/*
 * Prunes the directory that VFDirectories maps to the "Temp" alias. It works through one lazily
 * created shared instance, whose construction resolves that directory and creates it if missing.
 * CleanUpTempFolder caps the count and total size of several file families, keeping the newest,
 * then deletes image, XML and HTML files and removes matching working subfolders. A single file or
 * folder deletion that fails is ignored so the rest continue, while any other exception ends the
 * whole cleanup silently.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace TelbeRen.ValiFrame.Base
{
    public class VFTempFolderCleaner
    {
        #region private class DateCompareFileInfo : IComparer<FileInfo>

        /// <summary>
        /// Returns 1 when fi1 was created earlier, so Array.Sort orders the files newest first.
        /// </summary>
        private class DateCompareFileInfo : IComparer<FileInfo>
        {
            public int Compare(FileInfo fi1, FileInfo fi2)
            {
                int returnValue;

                if (fi1.CreationTime == fi2.CreationTime)
                    returnValue = 0;
                else if (fi1.CreationTime < fi2.CreationTime)
                    returnValue = 1;
                else
                    returnValue = -1;
                return returnValue;
            }
        }

        #endregion

        private const string m_tempDirectoryAlias = "Temp";
        private const int m_maxFileAgeInDays = 30;
        /// <summary>
        /// Created on the first GetInstance call and reused afterwards.
        /// </summary>
        private static VFTempFolderCleaner m_instance = null;
        private string m_tempDirectory;

        /// <summary>
        /// Creating the directory here means the constructor, and so the first GetInstance, throws
        /// if it cannot be created.
        /// </summary>
        private VFTempFolderCleaner()
        {
            m_tempDirectory = VFDirectories.GetDirectory(m_tempDirectoryAlias);
            this.CreateTempDirectoryIfNotExist();
        }

        public static VFTempFolderCleaner GetInstance()
        {
            if (m_instance == null)
            {
                m_instance = new VFTempFolderCleaner();
            }
            return m_instance;
        }

        private DirectoryInfo GetDirectoryInfoFromAlias(string directoryAlias)
        {
            string directoryName = VFDirectories.GetDirectory(directoryAlias);

            DirectoryInfo directoryInfo = new DirectoryInfo(directoryName);
            return directoryInfo;
        }

        /// <summary>
        /// Walks files newest first with a running count and byte total; once either passes its
        /// threshold, that file and every older one are deleted. Example with a 10 MB cap: sizes 4,
        /// 5 and 3 MB give totals 4, 9 and 12, so only the 3 MB file goes.
        /// </summary>
        private void LimitNumberAndSizeOfFiles(string pattern, int thresholdNumberOfLogfiles, int thresholdLogfileSizes)
        {
            // Always works in the Temp directory; if that directory is missing, nothing is done.
            string logfilesDirectory = VFDirectories.GetDirectory(m_tempDirectoryAlias);

            if (Directory.Exists(logfilesDirectory))
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(logfilesDirectory);
                FileInfo[] fileInfos = directoryInfo.GetFiles(pattern);

                DateCompareFileInfo fileCompare = new DateCompareFileInfo();
                Array.Sort(fileInfos, fileCompare);

                int numberOfLogfiles = 0;
                long sizeOfLogfiles = 0;

                foreach (FileInfo fileInfo in fileInfos)
                {
                    numberOfLogfiles++;
                    sizeOfLogfiles += fileInfo.Length;

                    if (numberOfLogfiles > thresholdNumberOfLogfiles)
                    {
                        try
                        {
                            File.Delete(fileInfo.FullName);
                        }
                        catch { }
                    }
                    if (sizeOfLogfiles > thresholdLogfileSizes)
                    {
                        try
                        {
                            File.Delete(fileInfo.FullName);
                        }
                        catch { }
                    }
                }
            }
        }

        public void CreateTempDirectoryIfNotExist()
        {
            if (!Directory.Exists(m_tempDirectory))
            {
                Directory.CreateDirectory(m_tempDirectory);
            }
        }

        /// <summary>
        /// GetFiles throws when the directory is missing, and that exception is not caught here.
        /// </summary>
        public void DeleteAllFiles(string directoryAlias, string filePattern)
        {
            DirectoryInfo directoryInfo = GetDirectoryInfoFromAlias(directoryAlias);

            FileInfo[] files = directoryInfo.GetFiles(filePattern);
            foreach (FileInfo file in files)
            {
                try
                {
                    file.Delete();
                }
                catch { }
            }
        }

        public void DeleteAllOlderFiles(string directoryAlias, int numberOfDays, string filePattern)
        {
            DirectoryInfo directoryInfo = GetDirectoryInfoFromAlias(directoryAlias);

            FileInfo[] files = directoryInfo.GetFiles(filePattern);
            files = directoryInfo.GetFiles();
            foreach (FileInfo file in files)
            {
                // A file qualifies when its last write lies more than numberOfDays before now:
                // with 30, a file last written 31 days ago is deleted.
                if (file.LastWriteTime < DateTime.Now - new TimeSpan(numberOfDays, 0, 0, 0))
                {
                    try
                    {
                        file.Delete();
                    }
                    catch { }
                }
            }
        }


        public void CleanUpTempFolder()
        {
            try
            {
                // 10 * 1024 * 1024 is 10,485,760 bytes; each call keeps at most 10 files of its
                // pattern.
                LimitNumberAndSizeOfFiles("*Logfile.txt", 10, 10 * 1024 * 1024);
                LimitNumberAndSizeOfFiles("Pcie3_Cal_JobNumber_*.bin", 10, 200 * 1024 * 1024);
                LimitNumberAndSizeOfFiles("Usb31_Cal_JobNumber_*.bin", 10, 200*1024*1024);
                LimitNumberAndSizeOfFiles("*_ResultDump.txt", 10, 1 * 1024 * 1024);
                LimitNumberAndSizeOfFiles("*_ParameterDump.txt", 10, 1 * 1024 * 1024);

                // These run after the caps, so an exception here still leaves the caps applied but
                // skips the folder removal below.
                DeleteAllFiles(m_tempDirectoryAlias, "*.png");
                DeleteAllFiles(m_tempDirectoryAlias, "*.xml");
                DeleteAllFiles(m_tempDirectoryAlias, "*.html");
                DeleteAllOlderFiles(m_tempDirectoryAlias, m_maxFileAgeInDays, "*.png");

                DeleteFolders(m_tempDirectoryAlias, "WorkerNo*WorkingDirectory");
                DeleteFolders(m_tempDirectoryAlias, "WaveformFiles");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Clears file attributes first because a recursive Directory.Delete fails on read-only
        /// files.
        /// </summary>
        private void DeleteFolders(string directoryAlias, string subFolderPattern)
        {
            DirectoryInfo directoryInfo = GetDirectoryInfoFromAlias(directoryAlias);

            DirectoryInfo[] directorys = directoryInfo.GetDirectories(subFolderPattern);
            foreach (DirectoryInfo directory in directorys)
            {
                try
                {
                    SetAttributesNormal(directory);
                    directory.Delete(true);
                }
                catch(Exception)
                {
                }
            }
        }

        /// <summary>
        /// Depth first, sets every file below dir to Normal; directory attributes are left as they
        /// are.
        /// </summary>
        private void SetAttributesNormal(DirectoryInfo dir)
        {
            foreach (DirectoryInfo subDir in dir.GetDirectories())
                SetAttributesNormal(subDir);
            foreach (FileInfo file in dir.GetFiles())
            {
                file.Attributes = FileAttributes.Normal;
            }
        }

        /// <summary>
        /// Returns at once when folder does not exist; any exception during the deletions is
        /// swallowed.
        /// </summary>
        public void CleanUpResults(string folder)
        {
            try
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(folder);
                if (!directoryInfo.Exists)
                    return;

                DeleteAllOlderFiles(m_tempDirectoryAlias, m_maxFileAgeInDays, "*.xls");
                DeleteAllOlderFiles(m_tempDirectoryAlias, m_maxFileAgeInDays, "*.html");
                DeleteAllOlderFiles(m_tempDirectoryAlias, m_maxFileAgeInDays, "*.png");
                DeleteAllOlderFiles(m_tempDirectoryAlias, m_maxFileAgeInDays, "*.xlsx");
            }
            catch (Exception)
            { 
            }
        }
    }
}
