/*
 * Extracts the files of a Windows Installer package into the folder that holds the .msi, using the
 * WiX deployment library. A private helper copies a directory's files into a destination, creating
 * it when absent and overwriting existing files, and optionally recurses into subfolders.
 */
using System;
using System.IO;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Deployment.WindowsInstaller.Package;

namespace UpdateLib.Updater
{
    public static class CopyUpdater
    {
        public static void Update(string msiPath, string installPath)
        {
            using (var installPackage = new InstallPackage(msiPath, DatabaseOpenMode.ReadOnly))
            {
                // Set before ExtractFiles so the extracted files land beside the package; the
                // using block then closes the database.
                installPackage.WorkingDirectory = Path.GetDirectoryName(msiPath);
                installPackage.ExtractFiles();
            }
        }
        private static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            var dir = new DirectoryInfo(sourceDirName);
            if (!dir.Exists)
                throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirName);
            // Listed before the destination is created, so a destination nested inside the source
            // is not copied into itself.
            var dirs = dir.GetDirectories();
            if (!Directory.Exists(destDirName))
                Directory.CreateDirectory(destDirName);
            var files = dir.GetFiles();
            foreach (var file in files)
            {
                var temppath = Path.Combine(destDirName, file.Name);
                // Passing true replaces files already present in the destination.
                file.CopyTo(temppath, true);
            }
            if (copySubDirs)
            {
                // Copy the subdirectories of the specified directory.
                foreach (var subdir in dirs)
                {
                    var temppath = Path.Combine(destDirName, subdir.Name);
                    DirectoryCopy(subdir.FullName, temppath, true);
                }
            }
        }
    }
}
