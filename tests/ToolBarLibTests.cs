using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using ToolBarLib.Properties;
using ToolBarLib.utils;
using Xunit;

namespace Tests
{
    [Collection("stand-in server")]
    public class ToolBarLibTests
    {
        [Fact]
        public void CameraList_ReadsBackWhatWasSaved_WithoutBlankPieces()
        {
            ConfigUtility.SaveUserCamera(new List<string> { "Cam A", " ", "", " B" });
            Assert.Equal(new[] { "Cam A", " B" }, ConfigUtility.GetUserCameraList());

            Settings.Default.DefaultCamera = "Solo";
            Assert.Equal(new[] { "Solo" }, ConfigUtility.GetUserCameraList());

            ConfigUtility.SaveUserCamera(new List<string>());
            Assert.Empty(ConfigUtility.GetUserCameraList());
        }

        [Fact]
        public void MachineId_IsMadeOnceAndKept()
        {
            var id = ConfigUtility.GetMachineId();
            Assert.True(Guid.TryParse(id, out _));
            Assert.Equal(id, ConfigUtility.GetMachineId());
            Settings.Default.Reload();
            Assert.Equal(id, Settings.Default.MachineId);
        }

        [Fact]
        public async Task DeleteFile_RemovesTheStoredFile_AndFailsWhenNothingListens()
        {
            var dir = StandIn.TempDir();
            var stored = Path.Combine(dir, "shot.png");
            File.WriteAllText(stored, "picture");
            using (StandIn.Start(storageDir: dir))
            {
                Assert.True(await FileUtility.DeleteFile("shot.png"));
            }
            Assert.False(File.Exists(stored));
            Assert.False(await FileUtility.DeleteFile("shot.png"));
        }
    }
}
