using System;
using System.Configuration;
using System.IO;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Tests that talk to the stand-in server share its port, so they run one after another.
    /// </summary>
    [CollectionDefinition("stand-in server", DisableParallelization = true)]
    public class StandIn
    {
        public const int Port = 5123;

        public static StandInServer.Server Start(string version = "1.0.0", string storageDir = null)
        {
            var server = new StandInServer.Server(Port, version, null, storageDir ?? TempDir());
            server.Start();
            return server;
        }

        /// <summary>
        /// Points an application-scoped address of UpdateLib's settings at the stand-in, as the
        /// program's config file does.
        /// </summary>
        public static void PointUpdateSetting(string name, string route)
        {
            var type = typeof(UpdateLib.UpdateCtrl).Assembly.GetType("UpdateLib.Properties.Settings");
            var settings = (ApplicationSettingsBase)type.GetProperty("Default").GetValue(null);
            settings[name] = $"http://127.0.0.1:{Port}/{route}";
        }

        public static string TempDir()
        {
            var dir = Path.Combine(Path.GetTempPath(), "annotate-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
