// Stand-in for the maker's XML settings library (XmlWorkShop): the user settings file and the
// printer resolution.
namespace XmlWorkShop
{
    public static class XML
    {
        public static string _UserFileXML = @"Lib\UserFile.xml";
    }

    public static class XmlDocumentHelper
    {
        /// <summary>Dots per millimetre of a 203-dpi label printer.</summary>
        public static int Dpi = 8;
    }
}
