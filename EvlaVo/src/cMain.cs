using System;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Diagnostics;
using System.IO;

namespace EvlaVo
{
    /// <summary>
    /// Main C# Dll Class
    /// </summary>
    public class cMain
    {
        // shared variables
        private string verInfo = "EvlaVo v1.0 (C)2012 Sam Carter";

        /// <summary>
        /// Return the version info of this library
        /// </summary>
        /// <returns>string version info</returns>
        public string getVersion()
        {
            // return string version info
            return this.verInfo;
        }

        /// <summary>
        /// Selects from a specified folder using the wildcard filter specified
        /// The return is an array of strings containing the fully qualified filenames
        /// </summary>
        /// <param name="folderLocation">string fully qualified folder name</param>
        /// <param name="filter">string wildcarded search filter</param>
        /// <returns>array of string fully qualified filenames</returns>
        public string[] getFiles(string folderLocation, string filter)
        {
            // This is not recursive and the filter uses * and ? wildcards. A missing folder throws
            // instead of returning an empty array.
            return Directory.GetFiles(folderLocation, filter);
        }

        /// <summary>
        /// Help the user to select a folder to work with
        /// Started from the specified special folder
        /// Returns the fully qualified folder name as a string
        /// </summary>
        /// <param name="text">Text to display on dialog</param>
        /// <param name="rootLocation">Start browse from this location</param>
        /// <returns>string fully qualified folder name</returns>
        public string browseForFolder(string text, Environment.SpecialFolder rootLocation)
        {
            FolderBrowserDialog folder = new FolderBrowserDialog();
            folder.Description = text;
            folder.ShowNewFolderButton = false;
            folder.RootFolder = rootLocation;
            if (folder.ShowDialog() == DialogResult.OK)
            {
                return folder.SelectedPath;
            }
            // Cancelling returns the literal text "null", not a null reference, so callers must
            // compare against that string.
            return "null";
        }
        /// <summary>
        /// Help the user to select a folder to work with
        /// Started from the specified root location - fully qualified location
        /// Returns the fully qualified folder name as a string
        /// </summary>
        /// <param name="text">Text to display on dialog</param>
        /// <param name="rootLocation">Start browse from this location</param>
        /// <returns>string fully qualified folder name</returns>
        public string browseForFolder(string text, string rootLocation)
        {
            FolderBrowserDialog folder = new FolderBrowserDialog();
            folder.Description = text;
            folder.ShowNewFolderButton = false;
            // Setting SelectedPath opens the dialog at this folder while RootFolder keeps its
            // default, so the user can still browse above it.
            folder.SelectedPath = rootLocation;
            if (folder.ShowDialog() == DialogResult.OK)
            {
                return folder.SelectedPath;
            }
            return "null";
        }

        /// <summary>
        /// Help the user to select a file to work with
        /// Started from the specified root location
        /// Returns the fully qualified filename as a string
        /// </summary>
        /// <param name="text">text to display on dialog</param>
        /// <param name="rootLocation">start browse from here</param>
        /// <returns>string fully qualified filename</returns>
        public string browseForFile(string text, Environment.SpecialFolder rootLocation)
        {
            OpenFileDialog file = new OpenFileDialog();
            file.Title = text;
            // The special folder is resolved to a real path because InitialDirectory needs a path,
            // not an enum value.
            file.InitialDirectory = Environment.GetFolderPath(rootLocation);
            if (file.ShowDialog() == DialogResult.OK)
            {
                return file.FileName;
            }
            return "null";
        }

        /// <summary>
        /// Help the user to select a file to work with
        /// Started from the specified root location
        /// Returns the fully qualified filename as a string
        /// </summary>
        /// <param name="text">text to display on dialog</param>
        /// <param name="rootLocation">start browse from here</param>
        /// <param name="filter">Filter to apply to search</param>
        /// <returns>string fully qualified filename</returns>
        public string browseForFile(string text, Environment.SpecialFolder rootLocation, string filter)
        {
            OpenFileDialog file = new OpenFileDialog();
            file.Title = text;
            file.InitialDirectory = Environment.GetFolderPath(rootLocation);
            // The filter uses the "Description|*.ext" pair format; a badly formed string makes the
            // setter throw before the dialog is shown.
            file.Filter = filter;
            if (file.ShowDialog() == DialogResult.OK)
            {
                return file.FileName;
            }
            return "null";
        }

        /// <summary>
        /// Help the user to select a file to work with
        /// Started from the specified root location folder - fully qualified
        /// Returns the fully qualified filename as a string
        /// </summary>
        /// <param name="text">text to display on dialog</param>
        /// <param name="rootLocation">start browse from here</param>
        /// <param name="filter">Filter to apply to search</param>
        /// <returns>string fully qualified filename</returns>
        public string browseForFile(string text, string rootLocation, string filter)
        {
            OpenFileDialog file = new OpenFileDialog();
            file.Title = text;
            file.InitialDirectory = rootLocation;
            file.Filter = filter;
            if (file.ShowDialog() == DialogResult.OK)
            {
                return file.FileName;
            }
            return "null";
        }

        /// <summary>
        /// Rename a file 
        /// returns True if successful False if not
        /// </summary>
        /// <param name="oldname">string fully qualified existing filename</param>
        /// <param name="newname">string fully qualified new filename</param>
        /// <param name="overwrite">bool - overwrite if already existing</param>
        /// <returns>bool</returns>
        public bool renameFile(string oldname, string newname, bool overwrite)
        {
            // The comparison is ordinal and case-sensitive, so "C:\a.txt" and "c:\A.TXT" pass this
            // check even though they name the same file on Windows.
            if (string.Compare(oldname, newname) == 0)
            {
                return false;
            }
            // A null name is not caught by these checks; it reaches File.Copy, throws, and is
            // reported as false.
            if (String.Empty == oldname)
            {
                return false;
            }
            if (String.Empty == newname)
            {
                return false;
            }
            try
            {
                // Rename is done as copy then delete, so it works across volumes; if the delete
                // fails after the copy, the file exists at both paths and false is returned.
                System.IO.File.Copy(oldname, newname, overwrite);
                System.IO.File.Delete(oldname);
                return true;
            }
            catch (Exception ex)
            {
                // Every failure is swallowed here and only reported on the console, so callers see
                // false with no reason.
                Console.WriteLine("Couldn't rename file!   " + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Write current registry values to a file 
        /// Always pass the full path of files
        /// </summary>
        /// <param name="SavePath">string fully qualified filename to save to</param>
        /// <param name="RegKey">string fully qualified regkey</param>
        /// <returns></returns>
        public bool registryExportPart(string SavePath, string RegKey)
        {
            RegKey = '"' + RegKey + '"';
            Process regProcess = new Process();
            try
            {
                regProcess.StartInfo.FileName = "regedit.exe";
                regProcess.StartInfo.UseShellExecute = false;
                // Process.Start returns a new Process, so the StartInfo settings made above are
                // not used by this call. Quotes are added so paths and keys with spaces stay one
                // argument each.
                regProcess = Process.Start("regedit.exe", "/e " + '"' + SavePath + '"' + " " + RegKey);
                // Waiting makes sure the export file is complete before this method returns.
                // Regedit's exit code is non-zero when the export failed, and false is returned.
                if (regProcess != null) regProcess.WaitForExit();
                if (regProcess != null && regProcess.ExitCode != 0) return false;
            }
            finally
            {
                if (regProcess != null) regProcess.Dispose();
            }
            return true;
        }


        /// <summary>
        /// Load in the registry settings from the specified file 
        /// The path to the file is first arg 
        /// </summary>
        /// <param name="LoadPath">string fully qualified filename to load from</param>
        /// <returns>bool</returns>
        public bool registryImport(string LoadPath)
        {
            Process regProcess = new Process();
            try
            {
                regProcess.StartInfo.FileName = "regedit.exe";
                regProcess.StartInfo.UseShellExecute = false;
                // The /s switch imports without a confirmation prompt. Like the export, a non-zero
                // exit code from regedit returns false.
                regProcess = Process.Start("regedit.exe", "/s " + '"' + LoadPath + '"');
                if (regProcess != null) regProcess.WaitForExit();
                if (regProcess != null && regProcess.ExitCode != 0) return false;
            }
            finally
            {
                // Only the object from Process.Start is disposed; the Process created at the top
                // is replaced and never disposed.
                if (regProcess != null) regProcess.Dispose();
            }
            return true;
        }

        /// <summary>
        /// Copy an entire directory structure from one directory to another
        /// Non destructive - an exception is thrown if a file already exists at the destination
        /// </summary>
        /// <param name="sourceDirName">string fully qualified source folder</param>
        /// <param name="destDirName">string fully qualified destination folder</param>
        /// <param name="copySubDirs">Copy subdirectories also</param>
        public void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            // Get the subdirectories for the specified directory.
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);

            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException(
                    "Source directory does not exist or could not be found: "
                    + sourceDirName);
            }
            DirectoryInfo[] dirs = dir.GetDirectories();

            // If the destination directory doesn't exist, create it. 
            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }

            // Get the files in the directory and copy them to the new location. 
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                string temppath = Path.Combine(destDirName, file.Name);
                // Overwrite is false, so an existing file at the destination throws and stops the
                // copy partway, leaving the files already copied in place.
                file.CopyTo(temppath, false);
            }

            // If copying subdirectories, copy them and their contents to new location. 
            if (copySubDirs)
            {
                // The list of subfolders was taken before the copy began, so a destination nested
                // inside the source is not picked up in this pass.
                foreach (DirectoryInfo subdir in dirs)
                {
                    string temppath = Path.Combine(destDirName, subdir.Name);
                    // Each level recurses with the same flag, so the whole tree is copied one
                    // level at a time.
                    DirectoryCopy(subdir.FullName, temppath, copySubDirs);
                }
            }
        }

        /// <summary>
        /// Copy all files from one folder to another
        /// </summary>
        /// <param name="source">string fully qualified source folder</param>
        /// <param name="dest">string fully qualified destination folder</param>
        public void CopyAllFilesInFolder(string source, string dest)
        {
            try
            {
                DirectoryInfo dir = new DirectoryInfo(source);
                FileInfo[] files = dir.GetFiles();
                foreach (FileInfo file in files)
                {
                    string temppath = Path.Combine(dest, file.Name);
                    // Unlike DirectoryCopy, existing files here are overwritten and subfolders are
                    // skipped.
                    file.CopyTo(temppath, true);
                }
            }
            catch (Exception)
            {
                // Every error, including access denied or a file in use, is rethrown as it was
                // thrown, and files copied before the error stay in place.
                throw;
            }
        }

    }
}
