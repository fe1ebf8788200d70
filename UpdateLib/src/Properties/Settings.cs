using System.Collections.Specialized;
using System.Configuration;

namespace UpdateLib.Properties
{
    /// <summary>
    /// The versions the user chose to ignore, and the addresses of the update service; the
    /// addresses can be set in the program's config file under applicationSettings.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting]
        public StringCollection IgnoreList
        {
            get => (StringCollection)this[nameof(IgnoreList)];
            set => this[nameof(IgnoreList)] = value;
        }

        [ApplicationScopedSetting, DefaultSettingValue("https://updates.example/version/annotate")]
        public string VersionUrl => (string)this[nameof(VersionUrl)];

        [ApplicationScopedSetting, DefaultSettingValue("https://updates.example/download/annotate")]
        public string DownloadUrl => (string)this[nameof(DownloadUrl)];
    }
}
