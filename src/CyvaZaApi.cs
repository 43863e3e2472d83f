/*
 * Sends JSON requests to a web API and an update server and turns their replies into JSON objects.
 * Public methods build an endpoint with query parameters, serialize their payload with Json.NET,
 * and go through helpers that prepend the configured api_address setting before reaching one
 * shared GET or POST routine. Those routines set TLS 1.2 on the process-wide ServicePointManager
 * before each call and return null when the reply body doesn't parse as a JSON object. The account
 * lookup adds a key from CalculateKey, which changes with each ten-minute window of UTC time.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BrileVan
{
    internal class CyvaZaApi
    {
        /// <summary>
        /// Returns null when the version can't be read from the reply, but a failed HTTP fetch
        /// throws before the try and reaches the caller.
        /// </summary>
        public static async Task<Version> GetLatestVersion()
        {
            JObject jresult = await GetAsyncURL("https://updates.example/downloads/outlook-addon/version.json");
            try
            {

                // A missing "brilevan" or "version" entry, a malformed version string or a null
                // jresult all end in the catch and return null.
                return new Version(jresult["brilevan"]["version"].ToString());

            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// The body is a one-element JSON array, e.g. ["abc"] for phish_key "abc", while both
        /// arguments are also URL-escaped into the query string.
        /// </summary>
        public static async Task<JObject> logReportAction(string phish_key, string ip_address)
        {
            string json;
            List<string> list = new List<string>() { phish_key };
            json = JsonConvert.SerializeObject(list);
            return await PostAsync("receiver-com-add-in.php?phish_key=" + Uri.EscapeDataString(phish_key) + "&ip_address=" + Uri.EscapeDataString(ip_address), json);
        }
        /// <summary>
        /// The list is sent as a JSON array of strings, and the key in the query is recomputed on
        /// every call.
        /// </summary>
        public static async Task<JObject> getAccountIDFromEmails(List<string> data)
        {
            string json;
            json = JsonConvert.SerializeObject(data);
            return await PostAsync("account-from-email.php?key=" + CalculateKey(), json);
        }
        /// <summary>
        /// Gives the reply re-serialized as JSON text, or null when the reply wasn't a JSON object.
        /// </summary>
        public static async Task<string> Get(string address)
        {
            return (await GetAsync(address))?.ToString();
        }
        private static async Task<JObject> GetAsync(string uri)
        {
            return await GetAsyncURL(Properties.Settings.Default.api_address + uri);
        }
        private static async Task<JObject> GetAsyncAPI(string uri)
        {
            return await GetAsyncURL(Properties.Settings.Default.api_address + uri);
        }

        private static async Task<JObject> GetAsyncURL(string url)
        {
            // These ServicePointManager settings are global, so they hold for every later request
            // in the process, not only this one.
            ServicePointManager.Expect100Continue = true;
            ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
            string result;
            using (HttpClient client = new HttpClient())
            {
                // GetStringAsync throws on a non-success status, so only bodies of successful
                // replies reach the parse below.
                result = await client.GetStringAsync(url);
            }
            JObject jresult = null;
            try
            {
                jresult = JObject.Parse(result);
            }
            catch (Exception) { }
            return jresult;
        }
        private static async Task<JObject> PostAsync(string endpoint, string json)
        {
            return await PostAsyncURL(Properties.Settings.Default.api_address + endpoint, json);
        }
        private static async Task<JObject> PostAsyncAPI(string endpoint, string json)
        {
            return await PostAsyncURL(Properties.Settings.Default.api_address + endpoint, json);
        }
        private static async Task<JObject> PostAsyncURL( string url, string json)
        {
            ServicePointManager.Expect100Continue = true;
            ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
            using (HttpClient client = new HttpClient())
            {
                var string_content = new StringContent(json, Encoding.UTF8, "application/json");
                // The status code isn't checked here, so an error reply's body is parsed too, and
                // a non-JSON body gives null.
                using (var response = await client.PostAsync(url, string_content))
                {
                    JObject jresult = null;
                    try
                    {
                        jresult = JObject.Parse(await response.Content.ReadAsStringAsync());
                    }
                    catch (Exception)
                    {

                    }
                    return jresult;
                }
            }

        }
        public static String CalculateKey()
        {
            // Whole seconds since the Unix epoch in UTC.
            var timestamp = (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
            // Rounds down to a multiple of 600, e.g. 1234 becomes 1200, so the key stays the same
            // for a whole ten-minute window.
            var newtime = timestamp - timestamp % 600;
            var stringtomd5 = "API_KEY_SECRET_PLACEHOLDER" + newtime.ToString();

            using (var md5 = MD5.Create())
            {
                var asciiBytes = ASCIIEncoding.ASCII.GetBytes(stringtomd5);
                var hashedBytes = md5.ComputeHash(asciiBytes);
                var sb = new StringBuilder();
                for (var i = 0; i < hashedBytes.Length; i++)
                {
                    // "X2" writes two uppercase hex digits per byte, turning the 16-byte MD5
                    // digest into a 32-character string.
                    sb.Append(hashedBytes[i].ToString("X2"));
                }
                return sb.ToString();
            }

        }
    }
}
