using Teldalia.TrafficLane.Client.Platform.Helper;
using Xunit;
using SharedSettings = Teldalia.TrafficLane.Settings.Properties.Settings;

namespace Teldalia.TrafficLane.Client.Tests
{
    public class SettingHelperTests
    {
        /// <summary>
        /// What the settings window leaves in the shared ClientSetting reaches the client's own
        /// settings (read by CheckService and the main screen), and is read back at the next start.
        /// </summary>
        [Fact]
        public void SettingsWindowValuesReachTheClientSettings()
        {
            SettingHelper.Initialize();
            var original = SharedSettings.Default.ClientSetting.Clone();
            try
            {
                var edited = SharedSettings.Default.ClientSetting;
                edited.GoodThreshold = original.GoodThreshold + 1;
                edited.ResultFolderPath = original.ResultFolderPath + "_edited";
                SettingHelper.Update();

                SharedSettings.Default.ClientSetting = null;
                SettingHelper.Initialize();

                Assert.Equal(original.GoodThreshold + 1, SharedSettings.Default.ClientSetting.GoodThreshold);
                Assert.Equal(original.ResultFolderPath + "_edited", SharedSettings.Default.ClientSetting.ResultFolderPath);
            }
            finally
            {
                SharedSettings.Default.ClientSetting = original;
                SettingHelper.Update();
            }
        }
    }
}
