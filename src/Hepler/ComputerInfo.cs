using System;
using Tools;

namespace HMark.Hepler
{
    public static class ComputerInfo
    {
        /// <summary>The same code on every run on one machine: 16 upper-case hex digits of the MD5 of its name.</summary>
        public static string GetMachineCode() => Post.GetStringMd5(Environment.MachineName).ToUpperInvariant().Substring(0, 16);
    }
}
