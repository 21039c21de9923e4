// Stand-in for the maker's web helper library (Tools): the cloud user, request signing, the
// tool-website answer and a download.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace Tools
{
    public static class Post
    {
        public static string CloudUserid = "";
        public static string appID = "YOUR_APP_ID";
        public static string appKey = "YOUR_APP_KEY";

        public static string GettimeStamp(DateTime time) => SignInHelper.Public.GettimeStamp(time);

        public static string SHA(string text) => SignInHelper.Public.SHA(text);

        public static string GetStringMd5(params string[] texts)
        {
            using (MD5 md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(string.Concat(texts))).Select(b => b.ToString("x2")));
        }

        public class ToolWebsite
        {
            public List<Website> data;

            public class Website
            {
                public string translate_name, address;
            }
        }
    }

    public static class HttpDown
    {
        public static bool HttpDownload(string url, string path)
        {
            try
            {
                new WebClient().DownloadFile(url, path);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
