// Stand-in for the phishing-awareness web service that src/CyvaZaApi.cs talks to: it answers
// from accounts.json and records the reports of simulated phishing messages.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Server
{
    public class Program
    {
        private static readonly string[] Fields = { "account_id", "company", "paid_through", "reporter_email_address", "inbox_addon_delete", "inbox_addon_confirmation", "inbox_addon_non_test_emails" };

        public static JObject Data;
        public static readonly List<string> Reports = new List<string>();

        public static void Main(string[] args)
        {
            Start(args.Length > 0 ? int.Parse(args[0]) : 8085, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "accounts.json"));
            Thread.Sleep(Timeout.Infinite);
        }

        public static void Start(int port, string accountsFile)
        {
            Data = JObject.Parse(File.ReadAllText(accountsFile));
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("Listening on 127.0.0.1:" + port);
            Task.Run(() => { while (true) Handle(listener.GetContext()); });
        }

        private static void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            Console.WriteLine(request.HttpMethod + " " + request.Url.PathAndQuery);
            string body = new StreamReader(request.InputStream).ReadToEnd();
            JObject answer;
            lock (Reports)
            {
                answer = Answer(request.Url.AbsolutePath.TrimStart('/'), request.QueryString, body);
            }
            byte[] bytes = Encoding.UTF8.GetBytes(answer.ToString());
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static JObject Answer(string page, System.Collections.Specialized.NameValueCollection query, string body)
        {
            if (page == "receiver-com-add-in.php")
            {
                string key = query["phish_key"];
                if (!Data["simulation_keys"].Values<string>().Contains(key))
                    return new JObject { ["success"] = "false", ["error_message"] = "Unknown phish key." };
                string report = key + " " + query["ip_address"] + " " + DateTime.UtcNow.ToString("o");
                Reports.Add(report);
                Console.WriteLine("Report: " + report);
                return new JObject { ["success"] = "true" };
            }
            if (query["key"] != CurrentKey())
                return new JObject { ["error_message"] = "Invalid key." };
            var accounts = Data["accounts"].Children<JObject>();
            if (page == "account-from-email.php")
            {
                foreach (string email in JArray.Parse(body).Values<string>())
                {
                    var account = accounts.FirstOrDefault(a => email.EndsWith("@" + (string)a["domain"], StringComparison.OrdinalIgnoreCase));
                    if (account != null) return Account(account, email);
                }
                return Account(null, "");
            }
            if (page == "account-settings.php")
            {
                var account = accounts.FirstOrDefault(a => (string)a["account_id"] == query["account_id"]);
                if (account != null) return Account(account, "");
                return new JObject { ["error_message"] = "Unknown account." };
            }
            return new JObject { ["error_message"] = "Unknown page." };
        }

        private static JObject Account(JObject account, string email)
        {
            var answer = new JObject { ["email"] = email };
            foreach (string field in Fields)
            {
                answer[field] = account == null ? "" : account[field];
            }
            return answer;
        }

        private static string CurrentKey()
        {
            int seconds = (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
            using (var md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.ASCII.GetBytes((string)Data["secret"] + (seconds - seconds % 600)));
                return BitConverter.ToString(hash).Replace("-", "");
            }
        }
    }
}
