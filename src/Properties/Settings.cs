/*
 * Gives typed access to the add-in's stored settings through one shared instance, Default.
 * api_address is application-scoped and has only a getter, while the other values are per-user and
 * writable; writes stay in memory until Save, and Reload brings back the saved values. Each getter
 * casts the stored object to the property's type.
 */
namespace BrileVan.Properties
{
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized puts a lock around property access, so the shared instance can be read and
        /// written from more than one thread.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// There is only a getter, because application-scoped values can't be set through this
        /// property, so the tests set it through the indexer instead.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://api.example/")]
        public string api_address
        {
            get { return ((string)(this["api_address"])); }
        }

        /// <summary>
        /// Stays 0 until an account id is stored.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int account_id
        {
            get { return ((int)(this["account_id"])); }
            set { this["account_id"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string account_email
        {
            get { return ((string)(this["account_email"])); }
            set { this["account_email"] = value; }
        }

        /// <summary>
        /// Empty by default; the tests expect Report Now to show an error while it is empty.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string reporter_email_address
        {
            get { return ((string)(this["reporter_email_address"])); }
            set { this["reporter_email_address"] = value; }
        }

        /// <summary>
        /// Holds the list as a single string; the tests store a JSON array of addresses in it.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string inbox_addon_non_test_emails
        {
            get { return ((string)(this["inbox_addon_non_test_emails"])); }
            set { this["inbox_addon_non_test_emails"] = value; }
        }

        /// <summary>
        /// SettingsUtils fills this from the service's inbox_addon_confirmation field on every
        /// refresh.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string reported_confirmation_msg
        {
            get { return ((string)(this["reported_confirmation_msg"])); }
            set { this["reported_confirmation_msg"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string company
        {
            get { return ((string)(this["company"])); }
            set { this["company"] = value; }
        }

        /// <summary>
        /// While this is true, SettingsUtils.UpdateSettings also overwrites company, paid_through,
        /// reporter_email_address and automatic_email_delete from the service.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool sync_settings_with_account
        {
            get { return ((bool)(this["sync_settings_with_account"])); }
            set { this["sync_settings_with_account"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool automatic_email_delete
        {
            get { return ((bool)(this["automatic_email_delete"])); }
            set { this["automatic_email_delete"] = value; }
        }

        /// <summary>
        /// This is the same date SettingsUtils stores when the service sends an empty paid_through.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2100-01-01")]
        public global::System.DateTime paid_through
        {
            get { return ((global::System.DateTime)(this["paid_through"])); }
            set { this["paid_through"] = value; }
        }
    }
}
