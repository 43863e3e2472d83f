/*
 * Fetches one account's record from the service with a blocking call, copies it into
 * Properties.Settings.Default and then saves. The confirmation message and the non-test address
 * list are taken on every call; the other fields are taken only while sync_settings_with_account
 * is true.
 */
using System;
using Newtonsoft.Json.Linq;

namespace BrileVan
{
    /// <summary>
    /// Refreshes the stored settings from the account's settings on the web service.
    /// </summary>
    internal class SettingsUtils
    {
        public static void UpdateSettings(int accountID)
        {
            var settings = Properties.Settings.Default;
            JObject response = JObject.Parse(CyvaZaApi.Get("account-settings.php?account_id=" + accountID + "&key=" + CyvaZaApi.CalculateKey()).Result);

            settings.reported_confirmation_msg = response["inbox_addon_confirmation"].ToString();
            settings.inbox_addon_non_test_emails = response["inbox_addon_non_test_emails"].ToString();
            if (settings.sync_settings_with_account)
            {
                string paid_through = response["paid_through"].ToString();
                settings.company = response["company"].ToString();
                // An empty date means no limit and stores 2100-01-01, the setting's default; any
                // other text goes through DateTime.Parse.
                settings.paid_through = paid_through.Equals("") ? new DateTime(2100, 1, 1) : DateTime.Parse(paid_through);
                settings.reporter_email_address = response["reporter_email_address"].ToString();
                string auto_delete = response["inbox_addon_delete"].ToString();
                // Only "1" or "0" change the flag; any other text leaves it as it was.
                if (auto_delete == "1" || auto_delete == "0")
                {
                    settings.automatic_email_delete = auto_delete == "1";
                }
            }
            settings.Save();
        }
    }
}
