/*
 * Checks that a cold launch passes the splash screen and opens login filled in from the saved
 * preferences.
 */
using Xunit;

namespace FenviRio.Tests;

public class LaunchTests : AppTest
{
    public LaunchTests(ServerFixture server) : base(server) { }

    [Fact]
    public void SplashLeadsToLoginWithRememberedUserAndSite()
    {
        // The preferences file is written before Launch, in the Android shared-preferences map
        // format, so the app finds user alex and site DEPOT1 when it starts.
        Directory.CreateDirectory(Path.Combine(Data, "prefs"));
        File.WriteAllText(Path.Combine(Data, "prefs", "GALMEREX.xml"),
            "<map><string name=\"USERNAME\">alex</string><string name=\"SITEID\">DEPOT1</string></map>");

        Launch();

        Assert.Contains("SplashActivity", Phone.FirstScreen);
        string screen = Phone.Screen();
        Assert.Contains("== LoginActivity", screen);
        Assert.Contains("txtUsername EditText \"alex\"", screen);
        Assert.Contains("txtSiteID EditText \"DEPOT1\"", screen);
        Assert.Contains("txtPassword EditText \"\"", screen);
        Assert.Contains("btnLogin Button \"Login\"", screen);
    }
}
