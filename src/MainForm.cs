/*
 * Hosts the main label-editor window. Loading opens a first label document in a dock panel and
 * builds a left navigation list of open labels. The menu and toolbar handlers save or upload the
 * active label. Loading also starts background work that never blocks the window: visitor
 * registration with a .NET version check, a fetch of the tool website link, an optional automatic
 * sign-in, analytics events posted to Google Analytics, and a thread that refreshes the active
 * drawing area's data sources every three seconds. currentDrawArea and docManager.DrawArea follow
 * the active document, and sign-in state is shared through Post.CloudUserid, m_UserId and
 * userName. Worker tasks change controls through Invoke, and WndProc lets the window be resized
 * from a thin edge band.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using DockForms;
using DrawToolLib;
using HMark.Hepler;
using Microsoft.Win32;
using MultiLingual;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PublicTool.Forms;
using PublicTool.HeplerClass;
using SignInHelper;
using Tools;
using WeifenLuo.WinFormsUI.Docking;
using XmlWorkShop;
using Panel = System.Windows.Forms.Panel;
using Button = System.Windows.Forms.Button;
using HeplerClass = PublicTool.HeplerClass;

namespace HMark
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Receives the active draw area in DockPanel_ActiveDocumentChanged and performs the save
        /// of the active label.
        /// </summary>
        private DocManager docManager;
        /// <summary>
        /// Draw area of the active LabelDoc, or null when there is none. It is written on the UI
        /// thread and read every three seconds by RefreshDataSourcesLoop.
        /// </summary>
        private DrawArea currentDrawArea;
        /// <summary>
        /// Set together with Post.CloudUserid whenever a sign-in succeeds.
        /// </summary>
        private string m_UserId = "";
        /// <summary>
        /// Display name of the signed-in user, which SetStateOfControl shows as the avatar button's
        /// tool tip.
        /// </summary>
        private string userName = "";
        /// <summary>
        /// Address opened by the OpenUrl methods; ToolWebsite_Click fills it from the button's Tag
        /// just before opening.
        /// </summary>
        private string url = "";
        /// <summary>
        /// Dock pane holding navigationList; both stay null until CreateNavigation runs.
        /// </summary>
        private DockContent navigation;
        private ListBox navigationList;

        /// <summary>
        /// Read on each access and passed to sign-in, upload, the update dialog and the Language
        /// request header.
        /// </summary>
        private string CurrentLanguage => MultiLingual.Default._DefaultLanguage;

        public MainForm()
        {
            InitializeComponent();
            docManager = new DocManager();
        }

        /// <summary>
        /// Order matters here. The first label is shown before the navigation is added, so
        /// SetExplorerForm lists it. CreateNavigation must run before AddNavigation, which uses the
        /// pane and list it builds. The refresh thread is a background thread, so it does not keep
        /// the process alive after the form closes.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            new LabelDoc("Label1" + MultiLingual.Default.Suffix).Show(dockPanel, DockState.Document);
            OnCreateNavigation();
            OnAddNavigation();
            VisitorLogin();
            BuryingPoint();
            new Thread(RefreshDataSourcesLoop) { IsBackground = true }.Start();
        }

        private void DockPanel_ActiveDocumentChanged(object sender, EventArgs e)
        {
            // The "as" cast yields null when there is no active document or it is not a LabelDoc,
            // so both fields become null rather than throwing.
            currentDrawArea = (dockPanel.ActiveDocument as LabelDoc)?.DrawArea;
            docManager.DrawArea = currentDrawArea;
        }

        #region 菜单种种

        private void MenuItemFileSave_Click(object sender, EventArgs e)
        {//另存为

            // The temp folder is created first, because DeleteDir and the record file copy below
            // both assume it exists.
            string temp = System.AppDomain.CurrentDomain.BaseDirectory + "temp\\";
            System.IO.Directory.CreateDirectory(temp);
            Hepler.Preview.DeleteDir(temp);
            LabelDoc activeDoc = (LabelDoc)dockPanel.ActiveDocument;
            string fileName = activeDoc.FileName;


            // SaveNew returns the chosen name through the ref parameter. A false result takes the
            // else branch, so neither the copy nor SaveFile runs.
            bool ret = docManager.SaveDocument(SaveType.SaveNew, ref fileName);
            if (ret)
            {
                // The new name is stored on the document before the navigation list is rebuilt, so
                // the list shows the new FileName.
                activeDoc.UpdateFileName(fileName);
                SetExplorerForm();


                // File.Copy without overwrite throws if the target exists, so any older file is
                // removed first. The copy followed by the delete acts as a move of the record file
                // from temp onto the chosen path.
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
                File.Copy(temp + DocManager.RecordFileName + MultiLingual.Default.Suffix, fileName);
                File.Delete(temp + DocManager.RecordFileName + MultiLingual.Default.Suffix);

            }
            else
            {
                return;
            }
            // Errors from the final write are logged rather than shown, so the menu handler always
            // returns normally.
            try
            {
                SaveFile();
            }
            catch (Exception ex)
            {
                SimpleLog.Log(ex);

            }
        }


        /// <summary>
        /// Saves the active document to its file.
        /// </summary>
        private void SaveFile()
        {
            LabelDoc doc = (LabelDoc)dockPanel.ActiveDocument;
            Hepler.Preview.Save(docManager, doc.FileName, doc.OpenFilePath, doc);
        }

        #endregion

        #region 导航

        /// <summary>
        /// DisplayMember "FileName" makes each item show the LabelDoc's FileName property. A
        /// double-click activates the selected label through OnGuideNavigation.
        /// </summary>
        private void CreateNavigation()
        {
            navigationList = new ListBox { Dock = DockStyle.Fill, DisplayMember = "FileName" };
            navigationList.DoubleClick += (s, e) => OnGuideNavigation();
            navigation = new DockContent { Text = "Labels" };
            navigation.Controls.Add(navigationList);
        }

        private void AddNavigation()
        {
            navigation.Show(dockPanel, DockState.DockLeft);
            // Under Mono the auto-hide strip is drawn over a side pane until the pane is brought
            // to the front.
            navigation.Pane.DockWindow.BringToFront();
            SetExplorerForm();
        }

        /// <summary>
        /// Refills the navigation list with every open label.
        /// </summary>
        private void SetExplorerForm()
        {
            // Clearing first keeps repeated calls from adding duplicates. This runs after loading
            // and after every successful Save As.
            navigationList.Items.Clear();
            navigationList.Items.AddRange(dockPanel.Documents.OfType<LabelDoc>().ToArray());
        }

        /// <summary>
        /// With no selection SelectedItem is null, so a double-click on empty space does nothing.
        /// </summary>
        private void GuideNavigation()
        {
            (navigationList.SelectedItem as LabelDoc)?.Activate();
        }

        #endregion


        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);

            switch (m.Msg)
            {
                case 0x0084:
                    // WM_NCHITTEST. The base handler runs first, and a result is replaced only
                    // when the cursor is within 5 pixels of an edge, so the borderless window can
                    // be resized from that band.
                    // Each coordinate is a signed 16-bit word, negative on a screen left of or above
                    // the primary one.
                    Point vPoint = new Point((short)((long)m.LParam & 0xFFFF),
                        (short)((long)m.LParam >> 16 & 0xFFFF));
                    // PointToClient turns the screen point into client coordinates so it can be
                    // compared with ClientSize.
                    vPoint = PointToClient(vPoint);
                    // Corners are tested inside each side, so they take precedence over plain
                    // edges. Example on an 800 by 600 client area: (798, 3) is both right and top
                    // and gives 14, the top-right corner; (400, 597) gives 15, the bottom edge. A
                    // point away from every edge keeps the base result.
                    if (vPoint.X <= 5)
                        if (vPoint.Y <= 5)
                            m.Result = (IntPtr)13;
                        else if (vPoint.Y >= ClientSize.Height - 5)
                            m.Result = (IntPtr)16;
                        else m.Result = (IntPtr)10;
                    else if (vPoint.X >= ClientSize.Width - 5)
                        if (vPoint.Y <= 5)
                            m.Result = (IntPtr)14;
                        else if (vPoint.Y >= ClientSize.Height - 5)
                            m.Result = (IntPtr)17;
                        else m.Result = (IntPtr)11;
                    else if (vPoint.Y <= 5)
                        m.Result = (IntPtr)12;
                    else if (vPoint.Y >= ClientSize.Height - 5)
                        m.Result = (IntPtr)15;
                    break;



                case 0xA1:
                    if (m.WParam.ToInt32() == 2) return;
                    break;
                case 0xA3:
                    break;
            }
        }


        #region 用户登录 功能

        private void BtnUserSetting_Click(object sender, EventArgs e)
        {
            // 登录或切换用户
            if (HMark.SignIn.LogIn.Signin(CurrentLanguage, BackColor, out _, out string userId, out _, out _, out _, out _, out string name))
            {
                // Success sets the shared user id that upload and the tool tip read. A false
                // result leaves the previous user in place.
                Post.CloudUserid = m_UserId = userId;
                userName = name;
                SwitchUserConfiguration(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The tool tip of the avatar button names who is signed in.
        /// </summary>
        private void SetStateOfControl()
        {
            toolTip.SetToolTip(BtnUserSetting, string.IsNullOrEmpty(Post.CloudUserid) ? "Sign in" : userName);
        }


        /// <summary>
        /// The three tasks run concurrently on the thread pool with no ordering between them. None
        /// is awaited, so loading continues at once.
        /// </summary>
        private void VisitorLogin()
        {
            // 访客登录
            Task visitorLoginTask = new Task(RegisterVisitor);

            visitorLoginTask.Start();

            Task toolWebsiteTask = new Task(LoadToolWebsite);

            toolWebsiteTask.Start();

            Task automaticLogonTask = new Task(TryAutomaticLogon);

            automaticLogonTask.Start();
        }



        /// <summary>
        /// The serialized shape is
        /// {"client_id":..,"user_id":..,"events":[{"name":"status","params":{"Results":pageTitle}}]}.
        /// The @ only allows params as a C# identifier, so the JSON key is "params". With default
        /// settings, a null userId is written as null.
        /// </summary>
        private static string BuildJsonData(string clientId, string pageTitle, string userId = null)
        {

            var postData = new
            {
                client_id = clientId,
                user_id = userId,
                events = new[]
                {
                         new {
                            name = "status",
                            @params = new {
                                  Results=pageTitle,
                            }
                         }
                     }
            };

            return Newtonsoft.Json.JsonConvert.SerializeObject(postData);
        }


        /// <summary>
        /// Unlike BuildJsonData, both ids are sent as MD5 hex digests. The params also carry Count
        /// 100 and, as Signature, the value returned by EncryptionAssistant.GetPassword.
        /// </summary>
        private static string BuildSignedStatusJsonData(string clientId, string pageTitle, string userId = null)
        {

            var postData = new
            {
                client_id = ComputeMD5Hash(clientId),
                user_id = ComputeMD5Hash(userId),
                events = new[]
                {
                         new {
                            name = "status",
                            @params = new {
                                  Results=pageTitle,
                                  Count= 100,
                                  Signature =HMark.Hepler.EncryptionAssistant.GetPassword(),
                            }
                         }
                     }
            };

            return Newtonsoft.Json.JsonConvert.SerializeObject(postData);
        }

        /// <summary>
        /// Uses the same hashed ids as the signed status payload, but the single event is named
        /// "create" and has no params.
        /// </summary>
        private static string BuildCreateJsonData(string clientId, string userId = null)
        {

            var postData = new
            {
                client_id = ComputeMD5Hash(clientId),
                user_id = ComputeMD5Hash(userId),
                events = new[]
                {
                         new {
                            name = "create",
                         }
                     }
            };

            return Newtonsoft.Json.JsonConvert.SerializeObject(postData);
        }


        /// <summary>
        /// Same as BuildCreateJsonData, except that the event is named "Using_time".
        /// </summary>
        private static string BuildUsingTimeJsonData(string clientId, string userId = null)
        {

            var postData = new
            {
                client_id = ComputeMD5Hash(clientId),
                user_id = ComputeMD5Hash(userId),
                events = new[]
                {
                         new {
                            name = "Using_time",
                         }
                     }
            };

            return Newtonsoft.Json.JsonConvert.SerializeObject(postData);
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of input and writes each of the 16 digest bytes as two lowercase
        /// hex digits, so the result is always 32 characters; a byte 0x0A becomes "0a". Input must
        /// not be null, because GetBytes throws on null.
        /// </summary>
        private static string ComputeMD5Hash(string input)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] bytes = md5.ComputeHash(Encoding.UTF8.GetBytes(input));

                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < bytes.Length; i++)
                {
                    builder.Append(bytes[i].ToString("x2"));
                }
                return builder.ToString();
            }
        }


        /// <summary>
        /// Disposing the writer closes the request stream, which must happen before GetResponse.
        /// GetResponse throws WebException for failed requests and error status codes, which is why
        /// callers catch WebException. The caller owns and disposes the returned response.
        /// </summary>
        private static HttpWebResponse PostData(string uri, string data)
        {
            var request = (HttpWebRequest)WebRequest.Create(uri);
            request.Method = "POST";
            request.ContentType = "application/json";

            using (var streamWriter = new StreamWriter(request.GetRequestStream()))
            {
                streamWriter.Write(data);
            }

            return (HttpWebResponse)request.GetResponse();

        }

        /// <summary>
        /// Scans the local NDP registry keys (an empty machine name opens the local registry) and
        /// keeps the greatest Version string. It then compares that string with version using
        /// string.Compare, not part by part as numbers. Example: "4.8.04084" shares the prefix
        /// "4.8" and is longer, so it sorts after it and the result is true; a maximum of exactly
        /// "4.8" gives false.
        /// </summary>
        private bool IsDotNetNewerThan(string version)
        {
            // Starting at "0" lets the first non-empty Version found compare greater.
            string maxVersion = "0";
            using (RegistryKey baseKey = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, ""))
            using (RegistryKey ndpKey = baseKey.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\"))
            {
                foreach (string versionKeyName in ndpKey.GetSubKeyNames())
                {
                    if (versionKeyName.StartsWith("v"))
                    {
                        RegistryKey versionKey = ndpKey.OpenSubKey(versionKeyName);
                        string name = (string)versionKey.GetValue("Version", "");
                        if (string.Compare(name, maxVersion) > 0)
                        {
                            maxVersion = name;
                        }
                        // A key with its own Version value is taken as is. Only keys without one
                        // are searched one level down, in their subkeys.
                        if (name != "")
                        {
                            versionKey.Close();
                            continue;
                        }
                        foreach (string subKeyName in versionKey.GetSubKeyNames())
                        {
                            RegistryKey subKey = versionKey.OpenSubKey(subKeyName);
                            name = (string)subKey.GetValue("Version", "");
                            subKey.Close();
                            if (string.Compare(name, maxVersion) > 0)
                            {
                                maxVersion = name;
                            }
                        }
                        versionKey.Close();
                    }
                }
            }
            return string.Compare(maxVersion, version) > 0;
        }

        /// <summary>
        /// 自动登录
        /// </summary>
        private void AutomaticLogon()
        {

            // When sign-in succeeds, the shared ids are set from SignInHelper.Public. An empty
            // user id stops before the avatar and first-time steps.
            if (HMark.SignIn.LogIn.AutomaticLogon())
            {
                Post.CloudUserid = m_UserId = SignInHelper.Public.userId;
                userName = SignInHelper.Public.userName;


                if (string.IsNullOrEmpty(Post.CloudUserid))
                {
                    return;
                }

                if (string.IsNullOrEmpty(SignInHelper.Public.head_pic))
                {


                    // This runs on a worker task, so the button is changed through Invoke on the
                    // UI thread.
                    Invoke((Action)(() => BtnUserSetting.BackgroundImage = Properties.Resources.HMark_Login));
                }
                else
                {
                    // The old avatar is removed before downloading, and the file from a failed
                    // download is removed too. As a result, only ok decides whether an image is
                    // loaded.
                    string tempImagePath = System.AppDomain.CurrentDomain.BaseDirectory + "temp\\touxiang.jpg";
                    if (File.Exists(tempImagePath))
                    {
                        File.Delete(tempImagePath);
                    }
                    bool ok = HttpDown.HttpDownload(SignInHelper.Public.head_pic, tempImagePath);
                    if (!ok)
                    {
                        File.Delete(tempImagePath);
                    }


                    if (ok)
                    {
                        // Image.FromFile keeps the file locked while the image lives. The picture
                        // is therefore copied into a new Bitmap and the loaded image is disposed,
                        // which frees the file for the next delete.
                        System.Drawing.Image preImage = System.Drawing.Image.FromFile(tempImagePath);
                        System.Drawing.Image resizeImage = new Bitmap(preImage);//转换
                        Invoke((Action)(() => BtnUserSetting.BackgroundImage = resizeImage));
                        preImage.Dispose();
                    }
                }
                // The first-time call runs on its own task, so the automatic logon does not wait
                // for it.
                if (MultiLingual.Default.Version == Versionenumeration.OfficialVersionen)
                {
                    Task firstTimeTask = new Task(() =>
                    {
                        HMark.SignIn.LogIn.FirstTime(SignInHelper.Public.token, SignInHelper.Public.userId);

                    });
                    firstTimeTask.Start();

                }

            }

        }

        /// <summary>
        /// Posts analytics events from two unawaited tasks. Every WebException is caught and
        /// ignored, so a network failure never reaches the user.
        /// </summary>
        private void BuryingPoint()
        {
            Task statusTask = new Task(() =>
            {
                // The visitor id is the machine code with a "tourist_" prefix.
                string clientId = "tourist_" + HMark.Hepler.ComputerInfo.GetMachineCode();
                //设置埋点名称
                string pageTitle = "Registration";
                //设置埋点链接
                string measurementId = MultiLingual.Default.MeasurementId;
                string apiSecret = MultiLingual.Default.ApiSecret;
                string url = "https://www.google-analytics.com/mp/collect" + "?measurement_id=" + measurementId + "&api_secret=" + apiSecret;
                // The user id comes from the UserSettingInfo/User node of the user settings XML.
                string storedValue = SignInHelper.LanguageAdmin.Read(System.Windows.Forms.Application.StartupPath + "\\" + XML._UserFileXML,
                    "UserSettingInfo/User", "");

                // Replace acts on the whole serialized JSON text, so it changes "currentstep"
                // wherever it appears, in keys and values alike.
                string postData = BuildJsonData(clientId, pageTitle, storedValue).Replace("currentstep", "running");
                try
                {
                    using (HttpWebResponse response = PostData(url, postData))
                    if (response.StatusCode == HttpStatusCode.NoContent)
                    {
                    }
                    else
                    {
                    }
                }
                catch (WebException)
                {
                }
            });

            statusTask.Start();

            Task eventsTask = new Task(() =>
            {
                // Each pass sends one event. Pass 0 always posts the signed status. Pass 1 posts
                // "create" only when Create is set. Pass 2 posts "Using_time" at most once per
                // calendar day. A continue skips a pass without posting.
                for (int i = 0; i < 3; i++)
                {

                    string clientId = "YOUR_CLIENT_ID";
                    string pageTitle = "Registration";
                    string measurementId = MultiLingual.Default.MeasurementId;
                    string apiSecret = MultiLingual.Default.ApiSecret;
                    string url = "https://www.google-analytics.com/mp/collect" + "?measurement_id=" + measurementId + "&api_secret=" + apiSecret;
                    // Here the machine-based id goes into user_id and is hashed, whereas the first
                    // task sends it unhashed as client_id.
                    string userId = "tourist_" + HMark.Hepler.ComputerInfo.GetMachineCode();
                    string postData = string.Empty;

                    if (i == 0)
                    {
                        postData = BuildSignedStatusJsonData(clientId, pageTitle, userId).Replace("currentstep", "running");
                    }
                    else if (i == 1)
                    {
                        if (!MultiLingual.Default.Create)
                        {
                            continue;
                        }

                        postData = BuildCreateJsonData(clientId, userId);
                    }
                    else
                    {
                        // Example: if RecentDate already holds today's date, pass 2 is skipped.
                        // Otherwise today's date is written before the post, so a second run on
                        // the same day skips this pass.
                        string recentDate = MultiLingual.Default.RecentDate;
                        // The date is compared in "yyyy/MM/dd" form, the same form written below
                        // into the node that RecentDate reads.
                        if (recentDate == DateTime.Now.ToString("yyyy/MM/dd"))
                        {
                            continue;
                        }

                        string uiFilePath = System.Windows.Forms.Application.StartupPath + @"\Lib\UI.xml";

                        // The date is written before the request, so a failed post still counts as
                        // the day's report.
                        XmlHelper<object>.Update(uiFilePath, "UI_InTerface/Data/Handle", "", DateTime.Now.Date.ToString("yyyy/MM/dd"));

                        postData = BuildUsingTimeJsonData(clientId, userId);

                    }

                    try
                    {
                        using (HttpWebResponse response = PostData(url, postData))
                        if (response.StatusCode == HttpStatusCode.NoContent)
                        {
                        }
                        else
                        {
                        }
                    }
                    catch (WebException)
                    {
                    }
                }
            });

            eventsTask.Start();
        }

        #endregion

        private void OnHideMain() => this.HideMain();

        private void HideMain() => this.WindowState = FormWindowState.Minimized;

        private void BtnMinimize_Click(object sender, EventArgs e) => OnHideMain();

        private void SwitchUserConfiguration(object o, EventArgs a)
        {
            SetStateOfControl();
        }

        private void OnAddNavigation() => this.AddNavigation();

        private void OnCreateNavigation() => this.CreateNavigation();

        /// <summary>
        /// Polls every three seconds for the whole life of the thread. The loop has no exit and
        /// stops only with the process. Each pass uses whichever draw area is active at that moment
        /// and does nothing when there is none.
        /// </summary>
        private void RefreshDataSourcesLoop()
        {
            while (true)
            {
                Thread.Sleep(3000);
                if (this.currentDrawArea != null) this.currentDrawArea.RefreshDataSourceList();
            }
        }

        /// <summary>
        /// Same as OnAddNavigation: shows the pane again and rebuilds the list.
        /// </summary>
        private void OnAddNavigationLater() => this.AddNavigation();

        /// <summary>
        /// All five OpenUrl methods open the same url field, whatever it holds at the time of the
        /// call.
        /// </summary>
        private void OpenUrl1() => Process.Start(url);

        private void OpenUrl2() => Process.Start(url);

        private void OpenUrl3() => Process.Start(url);

        private void OpenUrl4() => Process.Start(url);

        private void OpenUrl5() => Process.Start(url);
        private void OnUploadTemplate() => this.UploadTemplate();

        private void ToolBarButtonUploadTemplate_Click(object sender, EventArgs e) => OnUploadTemplate();

        /// <summary>
        /// Tag holds the link set by LoadToolWebsite: a fixed default chosen by version, replaced
        /// by the server's address when the request succeeds.
        /// </summary>
        private void ToolWebsite_Click(object sender, EventArgs e)
        {
            url = (string)ToolWebsite.Tag;
            OpenUrl1();
        }

        /// <summary>
        /// Nobody signed in is asked to sign in first.
        /// </summary>
        private void UploadTemplate()
        {
            if (string.IsNullOrEmpty(Post.CloudUserid))
            {
                BtnUserSetting_Click(this, EventArgs.Empty);
            }
            // Checked again because the sign-in dialog may end without a user, in which case
            // nothing is uploaded.
            if (!string.IsNullOrEmpty(Post.CloudUserid))
            {
                UploadActiveTemplate(Post.CloudUserid);
            }
        }


        /// <summary>
        /// The upload button stays disabled for the whole call and is re-enabled even when saving
        /// fails. The template is saved first, so the upload uses the current file.
        /// </summary>
        private void UploadActiveTemplate(string userId)
        {
            this.toolBarButtonUploadTemplate.Enabled = false;
            LabelDoc activeDoc = (LabelDoc)dockPanel.ActiveDocument;
            if (Hepler.Preview.Save(docManager, activeDoc.FileName, activeDoc.OpenFilePath, activeDoc))
            {
                // Renders the label onto a white canvas the size of the picture area, so areas no
                // card covers come out white rather than transparent.
                Bitmap imgCanvas = new Bitmap(
                                     currentDrawArea.pictureArea.AreaSize.Width,
                                     currentDrawArea.pictureArea.AreaSize.Height);
                Graphics g = Graphics.FromImage(imgCanvas);
                g.FillRectangle(Brushes.White,
                              new RectangleF(0, 0, imgCanvas.Width, imgCanvas.Height));
                currentDrawArea.GraphicsList.CardsDraw(g);
                g.Dispose();



                // path is temp\<name> without an extension. The preview is saved as <name>.bmp,
                // then ".HMark" is appended and that path goes to Upload.
                string path = AppDomain.CurrentDomain.BaseDirectory + "temp" + "\\" + Path.GetFileNameWithoutExtension(activeDoc.FileName);
                imgCanvas.Save(path + ".bmp");
                imgCanvas.Dispose();
                path += ".HMark";
                // Each side is AreaSize * 8 / Note / Dpi, computed in decimal and rounded by
                // Convert.ToInt32, which rounds ties to even. Example: a width of 960 with Note 8
                // and Dpi 96 gives 960 * 8 / 8 / 96 = 10. Note and Dpi must be non-zero, because
                // decimal division by zero throws.
                Size picSize = new Size(Convert.ToInt32(((decimal)currentDrawArea.pictureArea.AreaSize.Width * 8) / currentDrawArea.pictureArea.PageSetting.Note / XmlDocumentHelper.Dpi),
             Convert.ToInt32(((decimal)currentDrawArea.pictureArea.AreaSize.Height * 8) / currentDrawArea.pictureArea.PageSetting.Note / XmlDocumentHelper.Dpi));

                if (Hepler.UploadTemplate.Upload(this, CurrentLanguage, Post.CloudUserid, activeDoc.FileName,
                 picSize, path))
                    PublicTool.HeplerClass.MessageBoxEx.Show(this, PublicLanguage._UploadSucceeded);

            }
            this.toolBarButtonUploadTemplate.Enabled = true;
        }

        private void OnGuideNavigation()
        {
            this.GuideNavigation();
        }

        /// <summary>
        /// Registers this machine as a visitor, then checks the installed .NET version. Any failure
        /// in the registration is swallowed, so the version check still runs.
        /// </summary>
        private void RegisterVisitor()
        {
            try
            {
                SignInHelper.Struct.VisitorLogin form = new SignInHelper.Struct.VisitorLogin();
                form.signature = "";
                form.fun = "Registration";
                form.requestType = "POST";
                form.appId = "YOUR_APP_ID";
                form.timestamp = SignInHelper.Public.GettimeStamp(DateTime.Now);
                form.tourist_num = "tourist_" + HMark.Hepler.ComputerInfo.GetMachineCode();
                form.source = (int)SignInHelper.Struct.HMarkSystem.DrawMark;

                // 下面是上报服务器参考代码
                IDictionary<string, string> parameters = new SortedDictionary<string, string>();
                // Every public field of the form goes into a key-sorted dictionary for signing,
                // except signature, whose slot holds an appSecret entry instead. The secret takes
                // part in the hash but is never sent.
                foreach (FieldInfo field in form.GetType().GetFields())
                {
                    if (field.Name == "signature")
                    {
                        parameters.Add("appSecret", "YOUR_APP_SECRET");
                    }
                    else { parameters.Add(field.Name, field.GetValue(form).ToString()); }
                }
                // The signature is set before the second loop, so the submitted values include it.
                form.signature = SignInHelper.Public.SHA(SignInHelper.Public.GetSignContent(parameters));
                NameValueCollection nvc = new NameValueCollection();
                foreach (FieldInfo field in form.GetType().GetFields())
                {
                    nvc.Add(field.Name, field.GetValue(form).ToString());
                }
                // 上报服务器
                WebClient wSubmit = new WebClient();
                // These ServicePointManager settings are process-wide, so they also apply to every
                // later request the application makes, including the analytics posts.
                ServicePointManager.Expect100Continue = true;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                wSubmit.Headers.Add("Language", SignInHelper.LanguageAdmin.LanguageMappingTable(SignInHelper.LanguageAdmin._DefaultLanguage));
                byte[] responseArray = wSubmit.UploadValues(MultiLingual.Default.RegisterURL, "POST", nvc);
                string responseFromServer = System.Text.Encoding.UTF8.GetString(responseArray);
                SignInHelper.Json.RegistrationReturn registrationReturn = JsonConvert.DeserializeObject<SignInHelper.Json.RegistrationReturn>(responseFromServer);
                if (registrationReturn != null && Convert.ToBoolean(registrationReturn.Success)) { }
            }
            catch
            {
            }

            // This runs whether or not registration succeeded. A false result shows
            // UpdateNetFramework with the first two characters of the language, for example "en"
            // from a value starting with "en".
            bool dotNetIsNewer = IsDotNetNewerThan("4.8");

            if (dotNetIsNewer == false)
            {
                using (UpdateNetFramework fm = new UpdateNetFramework(CurrentLanguage.Substring(0, 2)))
                {
                    fm.StartPosition = FormStartPosition.CenterParent;
                    if (fm.ShowDialog() == DialogResult.OK) { }
                }
            }
        }

        /// <summary>
        /// The default Tag is set first, so the button has a link even if the request or the
        /// parsing fails. On success only the first entry of data is used.
        /// </summary>
        private void LoadToolWebsite()
        {
            try
            {
                if (MultiLingual.Default.Version == Versionenumeration.OfficialVersionzh)
                {
                    this.ToolWebsite.Tag = "https://www.labeltool.example/zh";
                }
                else { this.ToolWebsite.Tag = "https://www.labeltool.example/en"; }

                NameValueCollection nvc = new NameValueCollection();

                string timestamp = Post.GettimeStamp(DateTime.Now);
                nvc["timestamp"] = timestamp;
                // The signature is a SHA digest of the MD5 string built from app id, timestamp and
                // key. The same timestamp is both signed and sent.
                nvc["signature"] = Post.SHA(Post.GetStringMd5(Post.appID, timestamp, Post.appKey));
                nvc["appid"] = Post.appID;
                WebClient wSubmit = new WebClient();


                wSubmit.Headers.Add("Language", CurrentLanguage);
                byte[] responseArray = wSubmit.UploadValues(MultiLingual.Default.ToolWebsite, "POST", nvc);
                string responseFromServer = System.Text.Encoding.UTF8.GetString(responseArray);

                Post.ToolWebsite toolWebsiteReturn = JsonConvert.DeserializeObject<Post.ToolWebsite>(responseFromServer);

                if (toolWebsiteReturn != null && toolWebsiteReturn.data != null && toolWebsiteReturn.data.Count > 0)
                {
                    // Control text is changed through Invoke because this runs on a worker task.
                    Invoke((Action)(() =>
                    {
                        this.ToolWebsite.Text = toolWebsiteReturn.data[0].translate_name;
                        this.ToolWebsite.Tag = toolWebsiteReturn.data[0].address;
                    }));
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// bool.Parse throws on an empty or non-boolean setting. The catch turns that, and any
        /// failure inside AutomaticLogon, into no automatic logon.
        /// </summary>
        private void TryAutomaticLogon()
        {
            try
            {
                if (bool.Parse(LanguageAdmin.Read(System.Windows.Forms.Application.StartupPath + "\\" + XML._UserFileXML,
                                "UserSettingInfo/AutomaticLogon", "")))

                    AutomaticLogon();
            }
            catch
            {
            }
        }
    }
}
