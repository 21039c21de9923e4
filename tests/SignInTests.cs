using System;
using System.IO;
using System.Xml.Linq;
using HMark.SignIn;
using SignInHelper;
using Xunit;

public class SignInTests
{
    private static readonly string UserInfo = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UserInfo");

    /// <summary>Signs in as automatic logon does, from a saved account that is removed afterwards.</summary>
    private static bool SignInAs(string account, string password)
    {
        new XElement("UserInfo", new XElement("AccountNumber", account), new XElement("Password", password)).Save(UserInfo);
        try
        {
            bool signedIn = false;
            Helpers.CloseDialogsWhile(() => signedIn = LogIn.AutomaticLogon());
            return signedIn;
        }
        finally
        {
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

        Assert.False(SignInAs("ada@example.com", "wrong-password"));
        Assert.False(LogIn.AutomaticLogon());
    }

    [Fact]
    public void FirstTimeSynchronisesOnce()
    {
        Assert.True(SignInAs("13800000002", "secret-bob"));
        Assert.Equal(1, LogIn.FirstTime("not-the-token", Public.userId));
        Assert.Equal(0, LogIn.FirstTime(Public.token, Public.userId));
        Assert.Equal(1, LogIn.FirstTime(Public.token, Public.userId));
    }
}
