// Stand-in for the maker's account client library (SignInHelper): the signed-in user's state,
// request signing, the request structs, settings files, the sign-in dialog and the log.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using Newtonsoft.Json;

namespace SignInHelper
{
    public static class Public
    {
        public static string userId, userName, head_pic, token, phone, email;

        public static bool IsEmail(string text) => Regex.IsMatch(text, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        public static bool IsPhoneNumber(string text) => Regex.IsMatch(text, @"^\+?\d{6,15}$");

        public static string GettimeStamp(DateTime time) => ((long)(time.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalSeconds).ToString();

        public static string SHA(string text)
        {
            using (SHA1 sha = SHA1.Create())
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
        }

        public static string GetSignContent(IDictionary<string, string> parameters) => string.Join("&", parameters.Select(p => p.Key + "=" + p.Value));
    }

    public class Struct
    {
        public static string appKey, appId, accountNumber;
        public static Color BackgroundColor;

        public enum HMarkSystem { DrawMark }

        public struct SignInEmail { public string phone, signature, requestType, fun, appId, email, accountType, password, timestamp; }

        public struct SignIn { public string phone, signature, requestType, fun, appId, accountType, password, timestamp; }

        public struct GetUserInfo { public string fun, requestType, appId, timestamp, userId, signature; }

        public struct VisitorLogin
        {
            public string signature, fun, requestType, appId, timestamp, tourist_num;
            public int source;
        }
    }

    public static class LanguageAdmin
    {
        public static string _DefaultLanguage = "en_US";

        public static string LanguageMappingTable(string language) => language == "zh-cn" ? "zh_CN" : "en_US";

        /// <summary>A relative file lies in the program's folder; '\' in the name is a separator.</summary>
        internal static string FullPath(string file) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file.Replace('\\', Path.DirectorySeparatorChar));

        public static string Read(string file, string path, string defaultValue)
        {
            if (!File.Exists(FullPath(file))) return defaultValue;
            XmlDocument doc = new XmlDocument();
            doc.Load(FullPath(file));
            return doc.DocumentElement.SelectSingleNode(path)?.InnerText ?? defaultValue;
        }
    }

    public static class SimpleLog
    {
        public static void Log(object message) => File.AppendAllText(LanguageAdmin.FullPath("log.txt"), DateTime.Now + " " + message + Environment.NewLine);
    }

    /// <summary>A plain stand-in for the account service's own sign-in dialog.</summary>
    public class FormLogIn : Form
    {
        private readonly TextBox account = new TextBox { Left = 90, Top = 15, Width = 180 };
        private readonly TextBox password = new TextBox { Left = 90, Top = 45, Width = 180, UseSystemPasswordChar = true };
        private readonly CheckBox automatic = new CheckBox { Text = "Log in automatically", Left = 90, Top = 75, Width = 180 };

        public FormLogIn()
        {
            Text = "Log in";
            BackColor = Struct.BackgroundColor;
            ClientSize = new Size(290, 145);
            Button logIn = new Button { Text = "Log in", Left = 90, Top = 105 };
            logIn.Click += (s, e) => LogIn();
            AcceptButton = logIn;
            Controls.AddRange(new Control[] { new Label { Text = "Account", Left = 10, Top = 18 }, account,
                new Label { Text = "Password", Left = 10, Top = 48 }, password, automatic, logIn });
        }

        private void LogIn()
        {
            if (account.Text == "" || password.Text == "")
            {
                MessageBox.Show(this, "Enter the account and the password.");
                return;
            }
            string accountType = Public.IsEmail(account.Text) ? "email" : "mobile";
            NameValueCollection nvc = new NameValueCollection { { "fun", "Login" }, { "appId", Struct.appId },
                { "accountType", accountType }, { accountType == "email" ? "email" : "phone", account.Text }, { "password", password.Text } };
            try
            {
                byte[] answer = new WebClient().UploadValues(MultiLingual.Default.RegisterURL, "POST", nvc);
                Json.RegistrationReturn1 reply = JsonConvert.DeserializeObject<Json.RegistrationReturn1>(Encoding.UTF8.GetString(answer));
                if (reply.Success != "true")
                {
                    MessageBox.Show(this, reply.Reason);
                    return;
                }
                Public.userId = reply.data.userid;
                Public.head_pic = reply.data.head_pic;
                Public.token = reply.data.token;
                Public.phone = reply.data.phone;
                Public.email = reply.data.email;
                Public.userName = reply.data.username;
                Struct.accountNumber = account.Text;
                if (automatic.Checked)
                    new XElement("UserInfo", new XElement("AccountNumber", account.Text), new XElement("Password", password.Text)).Save(LanguageAdmin.FullPath("UserInfo"));
                DialogResult = DialogResult.OK;
            }
            catch (WebException ex)
            {
                MessageBox.Show(this, ex.Message);
            }
        }
    }
}

namespace SignInHelper.Json
{
    public class RegistrationReturn
    {
        public string Success, Reason;
    }

    public class RegistrationReturn1 : RegistrationReturn
    {
        public UserData data;
    }

    public class UserData
    {
        public string userid, head_pic, token, phone, email, username, nickname;
    }
}
