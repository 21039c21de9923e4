using System.IO;
using System.Windows.Forms;
using DrawToolLib;
using WeifenLuo.WinFormsUI.Docking;

namespace DockForms
{
    /// <summary>A label document: one drawing area in a dock panel document.</summary>
    public class LabelDoc : DockContent
    {
        public DrawArea DrawArea { get; } = new DrawArea { Dock = DockStyle.Fill };

        /// <summary>The document's file; a new label has only its name.</summary>
        public string FileName { get; private set; }

        /// <summary>The file the document was saved to or opened from, empty for a new label.</summary>
        public string OpenFilePath { get; private set; } = "";

        public LabelDoc(string fileName)
        {
            FileName = Text = fileName;
            Controls.Add(DrawArea);
        }

        public void UpdateFileName(string fileName)
        {
            FileName = OpenFilePath = fileName;
            Text = Path.GetFileName(fileName);
        }
    }
}
