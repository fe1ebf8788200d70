/*
 * Starts DpiChecker.exe from this assembly's own folder and stops it later by killing processes
 * with that name.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Policy;

namespace ToolBarLib.utils
{
    public class DpiCheckerUtility
    {
        private static string AssemblyDirectory
        {
            get
            {
                string codeBase = Assembly.GetExecutingAssembly().CodeBase;
                UriBuilder uri = new UriBuilder(codeBase);
                // CodeBase is a file URI, so unescaping turns sequences such as %20 back into
                // spaces.
                string path = Uri.UnescapeDataString(uri.Path);
                return Path.GetDirectoryName(path);
            }
        }

        public static void Start()
        {
            Process.Start(Path.Combine(AssemblyDirectory, "DpiChecker.exe"));
        }

        public static void Stop()
        {
            // This kills every process named DpiChecker, including ones that Start did not launch.
            foreach (Process process in Process.GetProcessesByName("DpiChecker"))
            {
                process.Kill();
            }
        }
    }
}
