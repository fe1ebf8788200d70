using System.IO;
using UpdateLib.Updater;
using Xunit;

namespace Tests
{
    [Collection("stand-in server")]
    public class UpdateLibTests
    {
        public UpdateLibTests()
        {
            // The test assembly's version 1.0.0.0 is the one compared.
            UpdateUtils.MainAssembly = typeof(UpdateLibTests).Assembly;
            StandIn.PointUpdateSetting("VersionUrl", "version/annotate");
        }

        [Fact]
        public void CanUpdate_OnlyToANewerVersionThatIsNotIgnored()
        {
            UpdateUtils.ResetVersionList();
            Assert.True(UpdateUtils.CanUpdate("1.0.1"));
            Assert.True(UpdateUtils.CanUpdate("2.0"));
            Assert.False(UpdateUtils.CanUpdate("0.9.9"));
            Assert.False(UpdateUtils.CanUpdate("1.0.0"));

            UpdateUtils.AddVersionToIgnoreList("1.0.1");
            Assert.False(UpdateUtils.CanUpdate("1.0.1"));
            Assert.True(UpdateUtils.CanUpdate("1.0.2"));
            UpdateUtils.ResetVersionList();
        }

        [Fact]
        public void GetCurrentVersion_ReadsTheServiceAndFallsBackWhenNothingListens()
        {
            using (StandIn.Start("3.1.4"))
            {
                Assert.Equal("3.1.4", UpdateUtils.GetCurrentVersion());
                Assert.True(UpdateLib.UpdateCtrl.IsNewVersionAvailable());
            }
            Assert.Equal("0.0", UpdateUtils.GetCurrentVersion());
        }

        [Fact]
        public void EnsureCleanDownloadFolder_WorksOnAFreshProfileAndEmptiesTheFolder()
        {
            var saved = UpdateUtils.UpdateFolderPath;
            UpdateUtils.UpdateFolderPath = StandIn.TempDir();
            try
            {
                UpdateUtils.EnsureCleanDownloadFolder();
                var leftOver = Path.Combine(UpdateUtils.UpdateFolderPath, "Fendelix Annotate", "old.msi");
                File.WriteAllText(leftOver, "old");
                UpdateUtils.EnsureCleanDownloadFolder();
                Assert.False(File.Exists(leftOver));
            }
            finally
            {
                UpdateUtils.UpdateFolderPath = saved;
            }
        }
    }
}
