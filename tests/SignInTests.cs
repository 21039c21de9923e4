/*
 * Tests automatic logon and the first-time sync check. SignInAs saves an account file, runs a
 * logon while Helpers.CloseDialogsWhile dismisses dialogs, and deletes the file afterwards.
 * Assertions read the static Public and Post state that each sign-in leaves, so their order
 * matters.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using HMark;
using HMark.SignIn;
using SignInHelper;
using Tools;
using Xunit;

public class SignInTests
{
    private static readonly string UserInfo = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UserInfo");

    /// <summary>Signs in as automatic logon does, from a saved account that is removed afterwards.</summary>
    private static bool SignInAs(string account, string password, Func<bool> logon = null)
    {
        new XElement("UserInfo", new XElement("AccountNumber", account), new XElement("Password", password)).Save(UserInfo);
        try
        {
            bool signedIn = false;
            // With no logon given, LogIn.AutomaticLogon runs. The result goes through a captured
            // local because the call happens inside the lambda.
            Helpers.CloseDialogsWhile(() => signedIn = (logon ?? LogIn.AutomaticLogon)());
            return signedIn;
        }
        finally
        {
            // The file is deleted even if the logon throws, so the bare AutomaticLogon call at the
            // end runs with no saved account and is expected to fail.
            File.Delete(UserInfo);
        }
    }

    [Fact]
    public void AutomaticLogonSignsInTheSavedAccount()
    {
        Assert.True(SignInAs("ada@example.com", "secret-ada"));
        Assert.Equal("1001", Public.userId);
        Assert.Matches("^[0-9a-f]{32}$", Public.token);

        Assert.True(SignInAs("13800000002", "secret-bob"));
        Assert.Equal("1002", Public.userId);
        Assert.Equal("Bobby", Public.userName);

        // The window signs in from a pool thread at start-up and shows the avatar from the service.
        MainForm form = new MainForm();
        Button avatar = Helpers.Field<Button>(form, "BtnUserSetting");
        // This logon always returns true, so the sign-in is checked through Post.CloudUserid and
        // the avatar pixel instead.
        Assert.True(SignInAs("ada@example.com", "secret-ada", () => { Helpers.CallOnPoolThread(form, avatar, "TryAutomaticLogon"); return true; }));
        Assert.Equal("1001", Post.CloudUserid);
        Assert.Equal(Color.FromArgb(255, 120, 160, 220), ((Bitmap)avatar.BackgroundImage).GetPixel(0, 0));
        // The first-time check and its sync follow the avatar.
        Assert.True(SpinWait.SpinUntil(() => File.ReadAllText(Path.Combine(Helpers.Store, "server.log")).Contains("user 1001 synchronised"), 5000));

        Assert.False(SignInAs("ada@example.com", "wrong-password"));
        Assert.False(LogIn.AutomaticLogon());
    }

    [Fact]
    public void FirstTimeSynchronisesOnce()
    {
        Assert.True(SignInAs("13800000002", "secret-bob"));
        // A wrong token gives 1. The real token gives 0 on the first call and 1 on a repeat, so
        // the sync runs once.
        Assert.Equal(1, LogIn.FirstTime("not-the-token", Public.userId));
        Assert.Equal(0, LogIn.FirstTime(Public.token, Public.userId));
        Assert.Equal(1, LogIn.FirstTime(Public.token, Public.userId));
    }
}
