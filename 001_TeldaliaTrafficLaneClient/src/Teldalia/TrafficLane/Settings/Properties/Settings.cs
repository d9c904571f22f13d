/*
 * Application settings class with one synchronized shared instance. It exposes the client settings
 * object as a user-scoped value serialized as XML.
 */
using System.Configuration;

namespace Teldalia.TrafficLane.Settings.Properties
{
    /// <summary>
    /// 設定画面が編集する共有の設定です。ユーザー設定として保存されます。
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that reads and writes from several threads are
        /// serialized.
        /// </summary>
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default => defaultInstance;

        /// <summary>
        /// クライアントの設定（初回は null で、SettingHelper.Initialize が作ります）
        /// </summary>
        [UserScopedSetting]
        [SettingsSerializeAs(SettingsSerializeAs.Xml)]
        public Models.ClientSetting ClientSetting
        {
            get => (Models.ClientSetting)this[nameof(ClientSetting)];
            set => this[nameof(ClientSetting)] = value;
        }
    }
}
