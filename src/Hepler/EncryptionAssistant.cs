using System;

namespace HMark.Hepler
{
    public static class EncryptionAssistant
    {
        /// <summary>A password that holds for one day on one machine.</summary>
        public static string GetPassword() => SignInHelper.Public.SHA(ComputerInfo.GetMachineCode() + DateTime.Today.ToString("yyyyMMdd"));
    }
}
