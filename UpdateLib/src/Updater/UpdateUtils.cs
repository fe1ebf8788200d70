using System.Collections.Specialized;
using System;
using System.IO;
using System.Net;
using System.Reflection;
using Newtonsoft.Json;
using UpdateLib.Properties;

namespace UpdateLib.Updater
{
    public static class UpdateUtils
    {
        static UpdateUtils()
        {
            MakeUpdateFolder();
        }

        public static Assembly MainAssembly;

        public static bool Finalize;
        internal const string ProgName = "Fendelix Annotate";
        internal static string DOWNLOADURL => Settings.Default.DownloadUrl;
        public static bool CanUpdate(string version)
        {
            return IsNewer(version) && !IsIgnoredVersion(version);
        }

        private static bool IsNewer(string version)
        {
            var current = MyVersion().Split('.');
            var other = version.Split('.');

            var currentParts = PartsToInt(current);
            var otherParts = PartsToInt(other);

            if (otherParts[0] > currentParts[0])
            {
                return true;
            }
            else if (otherParts[0] < currentParts[0])
            {
                return false;
            }
            if (otherParts[1] > currentParts[1])
            {
                return true;
            }
            else if (otherParts[1] < currentParts[1])
            {
                return false;
            }
            if (otherParts[2] > currentParts[2])
            {
                return true;
            }
            return false;
        }

        private static int[] PartsToInt(string[] parts)
        {
            int[] result = new int[Math.Max(parts.Length, 3)];
            for (int i = 0; i < parts.Length; i++)
            {
                if (int.TryParse(parts[i], out int parsed))
                {
                    result[i] = parsed;
                }
                else
                {
                    result[i] = 0;
                }
            }
            return result;
        }

        private static bool IsIgnoredVersion(string version)
        {
            var ignored = Settings.Default.IgnoreList;
            if (ignored == null)
            {
                return false;
            }
            return ignored.Contains(version);
        }

        public static void ResetVersionList()
        {
            Settings.Default.IgnoreList = new StringCollection();
            Settings.Default.Save();
        }

        public static void AddVersionToIgnoreList(string version)
        {
            if (Settings.Default.IgnoreList == null)
            {
                Settings.Default.IgnoreList = new StringCollection();
            }
            Settings.Default.IgnoreList.Add(version);
            Settings.Default.Save();
        }

        public static string GetInstallPath()
        {
            var programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            return Path.Combine(programFiles, ProgName);
        }

        public static void MakeUpdateFolder()
        {
            var annotateFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Annotate");
            if (!Directory.Exists(annotateFolder))
            {
                Directory.CreateDirectory(annotateFolder);
            }
            var updaterFolder = Path.Combine(annotateFolder, "Updater");
            if (!Directory.Exists(updaterFolder))
            {
                Directory.CreateDirectory(updaterFolder);
            }
            UpdateFolderPath = updaterFolder;
        }

        public static string UpdateFolderPath { get; set; }

        public static void EnsureCleanDownloadFolder()
        {
            Directory.CreateDirectory(Path.Combine(UpdateFolderPath, ProgName));
            foreach (var file in Directory.EnumerateFiles(Path.Combine(UpdateFolderPath, ProgName)))
            {
                try
                {
                    File.Delete(file);
                }
                catch (Exception e)
                {
                    // ignored
                }
            }
        }

        public static string MyVersion()
        {
            var info = (MainAssembly ?? Assembly.GetExecutingAssembly()).GetName();
            var result = info.Version.ToString();
            result = result.Substring(0, result.LastIndexOf('.'));
            return result;
        }
        public static string GetPathFromEnvironment()
        {
            string programFiles = "C:\\Program Files";
            return Path.Combine(programFiles, ProgName);
        }

        public static string GetCurrentVersion()
        {
            try
            {
                WebClient webClient = new WebClient();
                return JsonConvert.DeserializeObject<AppVersion>(webClient.DownloadString(Settings.Default.VersionUrl)).version;
            }
            catch (WebException e)
            {
                return "0.0";
            }
        }


    }
}
