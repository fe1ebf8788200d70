/*
 * Stores per-user settings through Settings.Default and an app-level first-launch flag in the
 * executable's config file. Cameras are kept as one semicolon-joined string: SaveUserCamera writes
 * it and GetUserCameraList splits it back. The first-launch flag is read once into a static cache,
 * and SetFirstLaunch updates that cache.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows;
using ToolBarLib.Properties;

namespace ToolBarLib.utils
{
    public class ConfigUtility
    {
        private static bool? _isFirstLaunch;

        public static IList<string> GetUserCameraList()
        {
            IList<string> cameraNames = new List<string>();
            string cameras = Settings.Default.DefaultCamera;
            // A value such as "a;b;" splits into "a", "b" and "", and entries blank after trimming
            // are skipped. Kept entries are added untrimmed.
            if (cameras.IndexOf(';') >= 0)
            {
                foreach (string camera in cameras.Split(';'))
                {
                    if (!String.IsNullOrEmpty(camera.Trim()))
                    {
                        cameraNames.Add(camera);
                    }
                }
            }
            else if (!String.IsNullOrEmpty(cameras))
            {
                cameraNames.Add(cameras);
            }

            return cameraNames;
        }

        public static void SaveUserCamera(IList<string> cameras)
        {
            string cameraStr = String.Empty;
            foreach (string s in cameras)
            {
                // Every name gets a trailing separator, so ["a","b"] becomes "a;b;". An empty list
                // saves an empty string.
                cameraStr += s + ";";
            }

            Settings.Default.DefaultCamera = cameraStr;
            Settings.Default.Save();
        }

        public static string GetMachineId()
        {
            string machineId = Settings.Default.MachineId;
            // The GUID is created on the first call and saved, so later calls return the same id.
            if (String.IsNullOrEmpty(machineId))
            {
                machineId = Guid.NewGuid().ToString();
                Settings.Default.MachineId = machineId;
                Settings.Default.Save();
            }

            return machineId;
        }

        public static bool IsFirstLaunch
        {
            get
            {
                if (!_isFirstLaunch.HasValue)
                {
                    // Convert.ToBoolean turns a missing key (null) into false.
                    _isFirstLaunch = Convert.ToBoolean(ConfigurationManager.AppSettings["isFirstLaunch"]);
                }

                return _isFirstLaunch ?? true;
            }
        }

        public static void SetFirstLaunch()
        {
            Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // The "isFirstLaunch" key must already exist in the config file, because the indexer
            // does not create it.
            configuration.AppSettings.Settings["isFirstLaunch"].Value = "false";
            configuration.Save(ConfigurationSaveMode.Modified);

            // The cache is set directly, so IsFirstLaunch returns false without reading the config
            // again.
            _isFirstLaunch = false;
        }
    }
}
