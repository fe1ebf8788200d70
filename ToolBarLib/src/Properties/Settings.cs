using System.Configuration;

namespace ToolBarLib.Properties
{
    /// <summary>
    /// User-scoped settings: the ';'-separated camera list and the machine id, both empty until saved.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting, DefaultSettingValue("")]
        public string DefaultCamera { get => (string)this[nameof(DefaultCamera)]; set => this[nameof(DefaultCamera)] = value; }

        [UserScopedSetting, DefaultSettingValue("")]
        public string MachineId { get => (string)this[nameof(MachineId)]; set => this[nameof(MachineId)] = value; }
    }
}
