/*
 * Holds the serial port setup (port name, baud rate, data bits, parity and stop bits) as
 * user-scoped values that default to COM1, 9600, 8, None and One. Callers share one synchronized
 * instance through Default. Each property reads and writes the base indexer under its own name.
 */
namespace GarvaNex.Properties
{
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the shared instance so that calls from several threads are
        /// serialized; a separately constructed Settings would not be wrapped.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("COM1")]
        public string Port
        {
            // The indexer key must match the property name, and the stored object is cast back, so
            // a wrong key or type fails at run time.
            get { return ((string)(this["Port"])); }
            set { this["Port"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("9600")]
        public int Baudrate
        {
            get { return ((int)(this["Baudrate"])); }
            set { this["Baudrate"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("8")]
        public int DataBits
        {
            get { return ((int)(this["DataBits"])); }
            set { this["DataBits"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("None")]
        public global::System.IO.Ports.Parity Parity
        {
            // The settings provider converts the default text "None" into Parity, so the text must
            // name a member of that enum.
            get { return ((global::System.IO.Ports.Parity)(this["Parity"])); }
            set { this["Parity"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("One")]
        public global::System.IO.Ports.StopBits StopBits
        {
            get { return ((global::System.IO.Ports.StopBits)(this["StopBits"])); }
            set { this["StopBits"] = value; }
        }
    }
}
