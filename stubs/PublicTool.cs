// Stand-in for the maker's form and XML helper library (PublicTool): a message box over its owner,
// an XML file update and the .NET Framework notice.
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using SignInHelper;

namespace PublicTool.HeplerClass
{
    public static class MessageBoxEx
    {
        public static DialogResult Show(IWin32Window owner, string text) => MessageBox.Show(owner, text);
    }

    public static class XmlHelper<T>
    {
        /// <summary>Sets the attribute of the node at path, or its inner text when attribute is empty, and saves the file.</summary>
        public static void Update(string file, string path, string attribute, string value)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(LanguageAdmin.FullPath(file));
            XmlElement node = (XmlElement)doc.SelectSingleNode(path);
            if (attribute == "") node.InnerText = value;
            else node.SetAttribute(attribute, value);
            doc.Save(LanguageAdmin.FullPath(file));
        }
    }
}

namespace PublicTool.Forms
{
    public class UpdateNetFramework : Form
    {
        public UpdateNetFramework(string language)
        {
            Text = ".NET Framework";
            ClientSize = new Size(320, 110);
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 120, Top = 70 };
            AcceptButton = ok;
            Controls.Add(new Label
            {
                Text = language == "zh" ? "本程序需要 .NET Framework 4.8，请先安装。" : "This program needs .NET Framework 4.8. Please install it first.",
                Left = 10, Top = 15, Width = 300, Height = 45
            });
            Controls.Add(ok);
        }
    }
}
