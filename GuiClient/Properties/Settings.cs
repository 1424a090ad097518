namespace GuiClient.Properties
{
    /// <summary>
    /// The admin client's settings (ClientEnvironment): Language, a two-letter code, or "default"
    /// for the UI culture's; read from the program's .config file.
    /// </summary>
    internal sealed class Settings : System.Configuration.ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [System.Configuration.ApplicationScopedSetting]
        [System.Configuration.DefaultSettingValue("default")]
        public string Language
        {
            get { return (string)this["Language"]; }
        }
    }
}
