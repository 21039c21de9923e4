/*
 * Sends one label template and its bitmap preview as a form POST to the upload address read from
 * the settings. The JSON reply becomes true, or a message box over the owner and false.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json;
using PublicTool.HeplerClass;
using SignInHelper.Json;

namespace HMark.Hepler
{
    public static class UploadTemplate
    {
        /// <summary>
        /// Posts the template at path and the BMP preview beside it to the cloud service. A refusal
        /// or a failure is shown over owner.
        /// </summary>
        public static bool Upload(IWin32Window owner, string language, string userId, string fileName, Size picSize, string path)
        {
            try
            {
                // Every field is sent as text: name comes from fileName, while both file contents
                // are read from path.
                NameValueCollection nvc = new NameValueCollection();
                nvc["userid"] = userId;
                nvc["name"] = Path.GetFileNameWithoutExtension(fileName);
                nvc["width"] = picSize.Width.ToString();
                nvc["height"] = picSize.Height.ToString();
                nvc["template"] = Convert.ToBase64String(File.ReadAllBytes(path));
                // The preview must lie beside the template under the same name, so
                // C:\temp\label.HMark is sent with C:\temp\label.bmp; a missing file throws into
                // the catch below.
                nvc["preview"] = Convert.ToBase64String(File.ReadAllBytes(Path.ChangeExtension(path, ".bmp")));
                WebClient wSubmit = new WebClient();
                wSubmit.Headers.Add("Language", language);
                byte[] responseArray = wSubmit.UploadValues(MultiLingual.Default.UploadTemplate, "POST", nvc);
                RegistrationReturn reformJson = JsonConvert.DeserializeObject<RegistrationReturn>(Encoding.UTF8.GetString(responseArray));
                // Only the exact string "true" counts as success.
                if (reformJson.Success == "true")
                {
                    return true;
                }
                MessageBoxEx.Show(owner, reformJson.Reason);
            }
            catch (Exception ex)
            {
                MessageBoxEx.Show(owner, ex.Message);
            }
            return false;
        }
    }
}
