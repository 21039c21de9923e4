using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace HMark.Hepler
{
    public static class ComputerInfo
    {
        /// <summary>The same code on every run on one machine: 16 upper-case hex digits of the MD5 of its name.</summary>
        public static string GetMachineCode()
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName));
                return string.Concat(hash.Select(b => b.ToString("X2"))).Substring(0, 16);
            }
        }
    }
}
