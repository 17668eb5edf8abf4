/*
 * Gathers diagnostic material after an error into a staging folder and packs that folder into one
 * zip file. SaveInformationToFiles drives the process: it clears and recreates the staging folder,
 * then calls each writer method in turn. Those methods write screenshots, exception and system
 * text, module versions, log copies, a registry export and a nested calibration zip. Finally it
 * zips the whole folder. The class keeps no state; source folders come from VFDirectories by the
 * names "Temp" and "Calibrations".
 */
using TelbeRen.ValiFrame.Base;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Ionic.Zip;

namespace TelbeRen.ValiFrame.Base
{
    /// <summary>
    /// This class collects information in case of an error. So far only Exceptions are handled.
    /// All information is stored in a defined directory and zipped into one target file,
    /// so the customer just have to send a mail and attatch one file.
    /// </summary>
    public class VFInformationCollector
    {
        /// <summary>
        /// Make screenshots of all screens! This allows us to check if really the user did the right setting
        /// </summary>
        /// <param name="filePathWithoutEnding"></param>
        public void MakeScreenshots(string filePathWithoutEnding)
        {
            // One PNG per entry in Screen.AllScreens, numbered by its index in that array.
            for (int index = 0; index < Screen.AllScreens.Length; ++index )
            {
                Screen screen = Screen.AllScreens[index];
                Size screenSize = new Size(screen.Bounds.Width, screen.Bounds.Height);
                Bitmap screenshot = new Bitmap(screenSize.Width, screenSize.Height,
                                                System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                Graphics g = Graphics.FromImage(screenshot);
                // Copies from the screen's own top-left corner in virtual desktop coordinates to
                // the bitmap origin, so secondary screens at negative or offset positions are
                // captured correctly.
                g.CopyFromScreen(screen.Bounds.X, screen.Bounds.Y, 0, 0, screenSize);

                // The index is appended straight after the prefix: "…\Screen_" with index 1 gives
                // "…\Screen_1.png".
                string screenFilePath = filePathWithoutEnding + index + ".png";
                screenshot.Save(screenFilePath, System.Drawing.Imaging.ImageFormat.Png);
            }
        }

        public void CopyLogFiles(string targetDirectoryPath)
        {
            string tempDirPath = VFDirectories.GetDirectory("Temp");
            // Log files come from all Temp subfolders into one flat folder; files with the same
            // name overwrite each other, so the last one copied wins. The pattern is spelt as the
            // log files are named (*_Logfile.txt), because on Linux it is case-sensitive.
            string[] logFiles = Directory.GetFiles(tempDirPath, "*Logfile*", SearchOption.AllDirectories);
            // Only the file name is kept, so the target folder stays flat whatever depth the log
            // was found at.
            foreach (string logFile in logFiles)
            {
                string logFileName = Path.GetFileName(logFile);
                File.Copy(logFile, Path.Combine(targetDirectoryPath, logFileName), true);
            }
        }

        public void SaveVersionInformation(string targetFilePath)
        {
            VFVersions versions = VFVersions.GetInstance();
            StreamWriter sw = new StreamWriter(targetFilePath);
            
            // Produces lines of the form "name version", grouped under Modules and Instruments
            // headings, each group followed by a blank line.
            sw.WriteLine("ValiFrame: " + versions.ValiFrameVersion.VersionString);
            sw.WriteLine();
            sw.WriteLine("Modules:");
            foreach (IVFComponentClass module in versions.Modules)
            {
                sw.WriteLine(module.Name + " " + module.GetVersion().VersionString);
            }
            sw.WriteLine();
            sw.WriteLine("Instruments:");
            foreach (IVFComponentClass inst in versions.Instruments)
            {
                sw.WriteLine(inst.Name + " " + inst.GetVersion().VersionString);
            }
            
            
            sw.Close();
        }

        public void SaveExceptionInformation(string targetFilePath, object exceptionObject)
        {
            StreamWriter sw = new StreamWriter(targetFilePath);

            Exception exception = exceptionObject as Exception;

            // Anything that is not an Exception is written by type and ToString; a null
            // exceptionObject throws at GetType, which the caller's try block swallows.
            if(exception == null)
            {
                sw.WriteLine("Exception object of unexpected type: " + exceptionObject.GetType());
                sw.WriteLine("Details: " + exceptionObject.ToString());
            }
            else
            {
                // Exception.ToString already includes the message, stack trace and inner
                // exceptions; Source is added separately because ToString does not print it.
                sw.WriteLine(exception.ToString());
                sw.WriteLine("Source: " + exception.Source);
            }

            sw.Close();
        }

        public void ZipFiles(string sourceDirectoryPath, string targetFilePath)
        {
            // The old archive is removed first so the ZipFile constructor starts an empty archive
            // instead of opening and extending the existing one.
            if (File.Exists(targetFilePath))
                File.Delete(targetFilePath);
            ZipFile zipFile = new ZipFile(targetFilePath);
            // An empty directory-in-archive name puts the folder's contents at the zip root rather
            // than under a subfolder.
            zipFile.AddDirectory(sourceDirectoryPath, "");
            zipFile.Save();
        }

        public void SaveRegistry(string targetFilePath)
        {
            // Quotes are stripped because the path is wrapped in quotes on the regedit command
            // line; /e exports the ValiFrame key and /s suppresses prompts.
            string safeFilePath = targetFilePath.Replace("\"", "");
            Process.Start("regedit.exe", "/e /s \"" + safeFilePath + "\" \"HKEY_LOCAL_MACHINE\\SOFTWARE\\TelbeRen\\ValiFrame\\\"");
        }

        public void SaveCalibrationFiles(string targetFilePath)
        {
            string calDirectoryPath = VFDirectories.GetDirectory("Calibrations");
            // The result is a zip inside the staging folder, which then ends up nested inside the
            // final archive.
            ZipFiles(calDirectoryPath, targetFilePath);
        }

        public void SaveSystemInformation(string targetFilePath)
        {
            StreamWriter sw = new StreamWriter(targetFilePath);
            
            sw.WriteLine("Exception Information for TelbeRen Software");
            sw.WriteLine("-------------------------------------------");
            // The "s" format gives a sortable timestamp such as 2000-01-31T14:05:09.
            sw.WriteLine("Exception created: " + DateTime.Now.ToString("s"));
            sw.WriteLine("Current Directory: " + System.Environment.CurrentDirectory);
            sw.WriteLine("User: " + System.Environment.UserDomainName + "\\" + System.Environment.UserName); 
            sw.WriteLine("Computer name: " + System.Environment.MachineName);
            // TickCount is milliseconds since system start, so 90000 prints as 00:01:30.
            sw.WriteLine("System Uptime: " + TimeSpan.FromMilliseconds(System.Environment.TickCount));
            sw.WriteLine("Stack Trace: " + System.Environment.StackTrace);
            sw.WriteLine(".NET-Framework Version: " + System.Environment.Version.ToString());
            sw.WriteLine("Working Set (used memory): " + System.Environment.WorkingSet);
            sw.WriteLine("Exe path: " + System.Windows.Forms.Application.ExecutablePath);
            sw.WriteLine("Operating system: " + System.Environment.OSVersion.ToString());
            sw.WriteLine("Number of processors:" + System.Environment.ProcessorCount);

            sw.Close();
        }

        public void SaveInformationToFiles(string stagingDirectoryPath, object exceptionObject, string targetZipFilePath)
        {
            // clean directory
            try
            {
                // Clearing first keeps files from an earlier run out of the new archive; when the
                // folder does not exist, Delete throws and the exception is ignored.
                Directory.Delete(stagingDirectoryPath, true);
            }
            catch { }

            //(Re-)Create directory
            try
            {
                Directory.CreateDirectory(stagingDirectoryPath);
            }
            catch { }

            // Create desktop screenshots
            try
            {
                // Every step sits in its own empty catch, so a failing step leaves its file
                // missing but does not stop the later steps.
                MakeScreenshots(Path.Combine(stagingDirectoryPath, "Screen_"));
            }
            catch { }

            // Save exception object
            try
            {
                SaveExceptionInformation(Path.Combine(stagingDirectoryPath, "ExceptionInfo.txt"), exceptionObject);            
            }
            catch { }

            // Save system information
            try
            {
                SaveSystemInformation(Path.Combine(stagingDirectoryPath, "System_Information.txt"));                        
            }
            catch { }

            // Save version information
            try
            {
                SaveVersionInformation(Path.Combine(stagingDirectoryPath, "Version_Information.txt"));
            }
            catch { }

            // Copy log files
            try
            {
                CopyLogFiles(stagingDirectoryPath);
            }
            catch { }

            // Save registry
            try
            {
                SaveRegistry(Path.Combine(stagingDirectoryPath, "Registry.reg"));
                
            }
            catch { }

            // Save calibration files
            try
            {
                SaveCalibrationFiles(Path.Combine(stagingDirectoryPath, "Calibrations.zip"));
            }
            catch { }

            // Save zip file to target path
            try
            {
                // Zipping runs last so the archive holds everything the earlier steps managed to
                // write.
                ZipFiles(stagingDirectoryPath, targetZipFilePath);
            }
            catch { }
        }
    }
}
