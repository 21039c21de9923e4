/*
 * Drives the main window through reflection on its private members: visitor registration and the
 * tool-website link, upload and save of a label, the resize edges and the usage-event JSON.
 * Results are read from the folder that HMARK_STORE names, and the tests run one at a time as
 * Helpers sets.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using HMark;
using HMark.Hepler;
using Newtonsoft.Json.Linq;
using Tools;
using Xunit;
using static Helpers;

public class MainFormTests
{
    [Fact]
    public void RegistersTheVisitorAndLinksTheToolWebsite()
    {
        MainForm form = new MainForm();
        // Mono has no remote registry: the .NET check after the registration ends the task.
        Exception end = Assert.Throws<TargetInvocationException>(() => Call(form, "RegisterVisitor")).InnerException;
        Assert.IsType<NotImplementedException>(end);
        Assert.Contains("tourist_" + ComputerInfo.GetMachineCode(), File.ReadAllLines(Path.Combine(Store, "visitors.txt")));

        Button toolWebsite = Field<Button>(form, "ToolWebsite");
        // Cross-thread checks are on here, so the button text and tag can only pass if the pool
        // thread did not change the button directly.
        CallOnPoolThread(form, toolWebsite, "LoadToolWebsite");
        Assert.Equal("Label tools", toolWebsite.Text);
        Assert.Equal("https://www.labeltool.example/en/tools", toolWebsite.Tag);
    }

    [Fact]
    public void UploadsTheActiveLabelWithItsPreviewAndSize()
    {
        MainForm form = WithLabel(Path.Combine(Path.GetTempPath(), "upload-test.HMark"));
        Post.CloudUserid = "1001";
        ToolStripButton upload = Field<ToolStripButton>(form, "toolBarButtonUploadTemplate");
        CloseDialogsWhile(upload.PerformClick);

        string stored = Path.Combine(Store, "1001", "upload-test");
        Assert.StartsWith("<?xml", File.ReadAllText(stored + ".HMark").TrimStart('\uFEFF'));
        Assert.True(new FileInfo(stored + ".bmp").Length > 0);
        // 100 and 50 are the stub PageSetting's default Width and Height, so the size sent is the
        // page size, not AreaSize, which at Dpi 8 and Note 8 would be 800 by 400.
        Assert.Equal("{\"width\": 100, \"height\": 50}", File.ReadAllText(stored + ".json"));
        Assert.True(upload.Enabled);
    }

    [Fact]
    public void SaveWritesTheLabelToItsFile()
    {
        string file = Path.Combine(Path.GetTempPath(), "save-test.HMark");
        File.Delete(file);
        MainForm form = WithLabel(file);
        Call(form, "SaveFile");

        Assert.Equal("100", XDocument.Load(file).Root.Element("PageSetting").Attribute("Width").Value);
        // The path hard-codes .HMark, so this check assumes the settings' Suffix is .HMark.
        Assert.False(File.Exists(AppDomain.CurrentDomain.BaseDirectory + "temp\\" + DrawToolLib.DocManager.RecordFileName + ".HMark"));
    }

    [Fact]
    public void EdgeBandGivesTheResizeCodes()
    {
        MainForm form = new MainForm { ClientSize = new Size(400, 300), Location = new Point(50, 50) };
        // Each row is x, y and the expected Win32 hit-test code near the 400 by 300 client's
        // edges: 13 and 14 for the top corners, 16 and 17 for the bottom ones, 10 and 11 for the
        // left and right sides, 12 for the top and 15 for the bottom.
        int[,] cases = { { 2, 2, 13 }, { 397, 2, 14 }, { 2, 297, 16 }, { 397, 297, 17 }, { 2, 150, 10 }, { 397, 150, 11 }, { 200, 2, 12 }, { 200, 297, 15 } };
        for (int i = 0; i < cases.GetLength(0); i++)
            Assert.Equal(cases[i, 2], HitTest(form, cases[i, 0], cases[i, 1]));
        Assert.DoesNotContain(HitTest(form, 200, 150), Enumerable.Range(10, 8));
    }

    private static int HitTest(MainForm form, int x, int y)
    {
        Point screen = form.PointToScreen(new Point(x, y));
        // 0x0084 is WM_NCHITTEST, and lParam packs the screen point with y high and x low: (60,
        // 70) becomes 70 << 16 | 60 = 4587580.
        object[] message = { Message.Create(form.Handle, 0x0084, IntPtr.Zero, (IntPtr)(screen.Y << 16 | screen.X)) };
        // WndProc takes the message by ref, so reflection copies the changed struct back into
        // message[0], where Result is read.
        typeof(MainForm).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, message);
        return ((Message)message[0]).Result.ToInt32();
    }

    [Fact]
    public void UsageEventsCarryHashedIds()
    {
        JObject status = JObject.Parse((string)Call(null, "BuildSignedStatusJsonData", "client", "Registration", "tourist_1"));
        JObject usingTime = JObject.Parse((string)Call(null, "BuildUsingTimeJsonData", "client", "tourist_1"));
        foreach (JObject body in new[] { status, usingTime })
        {
            Assert.Equal("62608e08adc29a8d6dbc9754e659f125", (string)body["client_id"]);
            Assert.Equal("1b8ffae4b0613a372d1dc0c3e54a0023", (string)body["user_id"]);
        }
        Assert.Equal("status", (string)status["events"][0]["name"]);
        Assert.Equal("Registration", (string)status["events"][0]["params"]["Results"]);
        // GetPassword includes today's date, so this holds only when both values are built on the
        // same day.
        Assert.Equal(EncryptionAssistant.GetPassword(), (string)status["events"][0]["params"]["Signature"]);
        Assert.Equal("Using_time", (string)usingTime["events"][0]["name"]);
    }
}
