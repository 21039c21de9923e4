using System;
using System.IO;
using DockForms;
using DrawToolLib;

namespace HMark.Hepler
{
    public static class Preview
    {
        /// <summary>Deletes what the folder holds and keeps the folder.</summary>
        public static void DeleteDir(string dir)
        {
            foreach (string file in Directory.GetFiles(dir)) File.Delete(file);
            foreach (string subDir in Directory.GetDirectories(dir)) Directory.Delete(subDir, true);
        }

        /// <summary>
        /// Saves the document to its file, asking for a name when it has none yet. The record file
        /// that SaveDocument leaves becomes the file and the upload copy in the temp folder.
        /// </summary>
        public static bool Save(DocManager docManager, string fileName, string openFilePath, LabelDoc doc)
        {
            SaveType type = string.IsNullOrEmpty(openFilePath) ? SaveType.SaveNew : SaveType.Save;
            if (!docManager.SaveDocument(type, ref fileName))
            {
                return false;
            }
            string temp = AppDomain.CurrentDomain.BaseDirectory + "temp\\";
            string record = temp + DocManager.RecordFileName + MultiLingual.Default.Suffix;
            File.Copy(record, fileName, true);
            File.Copy(record, temp + Path.GetFileNameWithoutExtension(fileName) + ".HMark", true);
            File.Delete(record);
            doc.UpdateFileName(fileName);
            return true;
        }
    }
}
