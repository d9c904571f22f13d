/*
 * Copies setting values by property name between the client application settings and the
 * ClientSetting object held in the shared settings store. Initialize fills ClientSetting from the
 * client settings, creating it when it is missing, and saves the shared store. Update copies the
 * values back the other way and saves the client settings. Only properties declared on
 * ClientSetting take part.
 */
using System.Reflection;
using Teldalia.TrafficLane.Settings.Properties;
using Settings = Teldalia.TrafficLane.Client.Properties.Settings;

namespace Teldalia.TrafficLane.Client.Platform.Helper
{
    public static class SettingHelper
    {
        private static readonly PropertyInfo[] SettingProperties =
            typeof(Teldalia.TrafficLane.Settings.Models.ClientSetting).GetProperties();

        public static void Initialize()
        {
            var settingProp = Teldalia.TrafficLane.Settings.Properties.Settings.Default;
            if (settingProp.ClientSetting == null)
            {
                settingProp.ClientSetting = new Teldalia.TrafficLane.Settings.Models.ClientSetting();
            }

            foreach (var p in SettingProperties)
            {
                // A ClientSetting property with no client setting of the same name is set from
                // null.
                var value = typeof(Teldalia.TrafficLane.Client.Properties.Settings).GetProperty(p.Name)
                    ?.GetValue(Teldalia.TrafficLane.Client.Properties.Settings.Default);
                p.SetValue(settingProp.ClientSetting, value);
            }

            settingProp.Save();
        }

        /// <summary>
        /// Needs ClientSetting to exist, as Initialize ensures. Names missing from the client
        /// settings are skipped.
        /// </summary>
        public static void Update()
        {
            foreach (var p in SettingProperties)
            {
                var value = p.GetValue(Teldalia.TrafficLane.Settings.Properties.Settings.Default.ClientSetting);
                typeof(Teldalia.TrafficLane.Client.Properties.Settings).GetProperty(p.Name)
                    ?.SetValue(Teldalia.TrafficLane.Client.Properties.Settings.Default, value);
            }

            Teldalia.TrafficLane.Client.Properties.Settings.Default.Save();
        }
    }
}
