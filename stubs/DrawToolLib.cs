// A plain stand-in for the maker's label renderer (DrawToolLib): an empty label page of a fixed
// size, drawn as its outline, and saved as its page setting in XML.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml.Linq;
using XmlWorkShop;

namespace DrawToolLib
{
    public enum SaveType { Save, SaveNew }

    public class DocManager
    {
        public static string RecordFileName = "Record";

        public DrawArea DrawArea;

        /// <summary>Writes the document to the record file in the temp folder; SaveNew asks for fileName first.</summary>
        public bool SaveDocument(SaveType type, ref string fileName)
        {
            string suffix = MultiLingual.Default.Suffix;
            if (type == SaveType.SaveNew)
                using (SaveFileDialog dialog = new SaveFileDialog { Filter = "Label (*" + suffix + ")|*" + suffix, FileName = fileName })
                {
                    if (dialog.ShowDialog() != DialogResult.OK) return false;
                    fileName = dialog.FileName;
                }
            string record = AppDomain.CurrentDomain.BaseDirectory + "temp\\" + RecordFileName + suffix;
            Directory.CreateDirectory(Path.GetDirectoryName(record));
            PageSetting page = DrawArea.pictureArea.PageSetting;
            new XElement("Label", new XElement("PageSetting", new XAttribute("Width", page.Width),
                new XAttribute("Height", page.Height), new XAttribute("Note", page.Note))).Save(record);
            return true;
        }
    }

    public class PageSetting
    {
        public int Note = 8, Width = 100, Height = 50;
    }

    public class PictureArea
    {
        public PageSetting PageSetting = new PageSetting();

        public Size AreaSize => new Size(PageSetting.Width * XmlDocumentHelper.Dpi * PageSetting.Note / 8,
            PageSetting.Height * XmlDocumentHelper.Dpi * PageSetting.Note / 8);
    }

    public class GraphicsList
    {
        private readonly PictureArea area;

        public GraphicsList(PictureArea area) => this.area = area;

        public void CardsDraw(Graphics g) => g.DrawRectangle(Pens.Black, 0, 0, area.AreaSize.Width - 1, area.AreaSize.Height - 1);
    }

    public class DrawArea : Control
    {
        public PictureArea pictureArea = new PictureArea();
        public GraphicsList GraphicsList;

        public DrawArea()
        {
            GraphicsList = new GraphicsList(pictureArea);
            BackColor = Color.White;
        }

        protected override void OnPaint(PaintEventArgs e) => GraphicsList.CardsDraw(e.Graphics);

        public void RefreshDataSourceList()
        {
            if (IsHandleCreated) BeginInvoke((Action)Invalidate);
        }
    }
}
