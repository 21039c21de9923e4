// Stand-in for the maker's settings and language-strings library (MultiLingual): the settings are
// read from the program's Lib/UI.xml each time they are asked for.
using System;
using SignInHelper;

namespace MultiLingual
{
    public enum Versionenumeration { OfficialVersionzh, OfficialVersionen }

    public static class Default
    {
        private static string Read(string name) => LanguageAdmin.Read(@"Lib\UI.xml", "Data/" + name, "");

        public static string _DefaultLanguage => Read("Language");
        public static Versionenumeration Version => (Versionenumeration)Enum.Parse(typeof(Versionenumeration), Read("Version"));
        public static string Suffix => Read("Suffix");
        public static bool Create => bool.Parse(Read("Create"));
        public static string RecentDate => Read("Handle");
        public static string MeasurementId => Read("MeasurementId");
        public static string ApiSecret => Read("ApiSecret");
        public static string RegisterURL => Read("RegisterURL");
        public static string ToolWebsite => Read("ToolWebsite");
        public static string FirstTime => Read("FirstTime");
        public static string Synchronous => Read("Synchronous");
        public static string UploadTemplate => Read("UploadTemplate");
    }

    public static class PublicLanguage
    {
        public static string _Plsbb = "The password must have 6 to 16 characters.";
        public static string _UploadSucceeded = "Upload succeeded.";
    }
}
