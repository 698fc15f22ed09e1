/*
 * Exercises the login screen and its configuration dialog: stored logins, offline login with a
 * user learned from the server, refused passwords and URLs, the location switch, the diagnostics
 * upload and the about dialogs. Tests reach the screen through LogIn or Launch and type into it
 * with TypeLogin. They read the saved preferences with Steps.Prefs to see what was or was not
 * stored.
 */
using AndroidStandIn;
using ObviLio.Cache;
using ObviLio.Utilities;
using Xunit;

namespace FenviRio.Tests;

public class LoginTests : AppTest, IDisposable
{
    public LoginTests(ServerFixture server) : base(server) { }

    /// <summary>
    /// xUnit creates and disposes an instance for each test, so this sets the network back to wifi
    /// after the tests that turn it off.
    /// </summary>
    public void Dispose() => Inputs.Network("wifi");

    /// <summary>
    /// Fills in user, password and site DEPOT1, taps Login and returns the next screen.
    /// </summary>
    string TypeLogin(string user, string password)
    {
        Phone.Type("txtUsername", user);
        Phone.Type("txtPassword", password);
        Phone.Type("txtSiteID", "DEPOT1");
        return Phone.Tap("btnLogin");
    }

    [Fact]
    public void StoredLoginResumesAtHomeWithItsSite()
    {
        LogIn();
        // The password must not reach the preferences, even after a successful login.
        Assert.DoesNotContain("Drive-2026", Steps.Prefs(Data));
        // Relaunching skips login: the splash leads straight to home, with the site restored in
        // the cached AppConfig.
        Launch();
        Assert.Contains("SplashActivity", Phone.FirstScreen);
        Assert.Contains("== HomeActivity", Phone.Screen());
        Assert.Equal("DEPOT1", GlobalCache.Resolve<AppConfig>().SiteID);
        Assert.Contains("Car weekly check", Phone.Item("appMenuItemList", 0));
    }

    [Fact]
    public void ServerUserIsStoredForALaterLoginOffline()
    {
        // The server knows sam, so this online login stores the user on the device.
        Assert.Contains("== HomeActivity", LogIn("sam", "Check-2026"));
        Phone.Tap("button_Logout");
        Phone.Button("OK");
        // Switching location alone keeps the stored user.
        Phone.Tap("btn_configuration");
        Phone.Tap("togglebutton");
        Phone.Tap("btnSaveConfig");
        // With the network off, the next login can only succeed against the stored user.
        Phone.Network("off");
        Assert.Contains("== HomeActivity", TypeLogin("sam", "Check-2026"));
    }

    [Fact]
    public void WrongPasswordShowsFailureThenTheLoginButton()
    {
        // This password is wrong for alex; OK on the failure dialog returns to the login form.
        string failed = LogIn("alex", "Drive-2025");
        Assert.Contains("title TextView \"Login Failed\"", failed);
        string login = Phone.Button("OK");
        Assert.Contains("== LoginActivity", login);
        Assert.Contains("btnLogin Button \"Login\"", login);
    }

    [Fact]
    public void ConfigurationSavesUrlsAndLocationSwitch()
    {
        Launch();
        Configure();
        Phone.Tap("btn_configuration");
        // Toggling location and saving returns to login; reopening the dialog shows both URLs
        // built from Server.Root and shows location off.
        Phone.Tap("togglebutton");
        Assert.Contains("== LoginActivity \"", Phone.Tap("btnSaveConfig"));
        string dialog = Phone.Tap("btn_configuration");
        Assert.Contains($"txtServerAuthUrl EditText \"{Server.Root}Authentication.asmx\"", dialog);
        Assert.Contains($"txtServerPDFUrl EditText \"{Server.Root}Report.aspx\"", dialog);
        Assert.Contains("togglebutton ToggleButton \"Location off\"", dialog);
        Phone.Tap("btnCancelConfig");

        Assert.Contains("== HomeActivity", TypeLogin("alex", "Drive-2026"));
        // With location off, a GPS fix after login leaves no stored latitude in the preferences.
        Phone.Gps(51.5, -0.12);
        Assert.DoesNotContain("PREF_LOCATION_LAT", Steps.Prefs(Data));
    }

    [Fact]
    public void InvalidUrlIsRefused()
    {
        Launch();
        Phone.Tap("btn_configuration");
        Phone.Type("txtServerAuthUrl", "not a url");
        // Save refuses text that is not a URL. OK returns to the dialog, which is still open, and
        // nothing reaches the preferences.
        string refused = Phone.Tap("btnSaveConfig");
        Assert.Contains("message TextView \"Please enter a valid URL.\"", refused);
        Assert.Contains("dialog \"Configuration\"", Phone.Button("OK"));
        Assert.DoesNotContain("not a url", Steps.Prefs(Data));
    }

    [Fact]
    public void DiagnosticsSendTheUnsentCheck()
    {
        LogIn("sam", "Check-2026");
        // An unsent check for DIAG1 is stored before logout, so the diagnostics send has a check
        // to carry.
        Phone.SaveUnsentCheck("DIAG1");
        Phone.Tap("btnLogout");
        Phone.Button("Yes");
        Phone.Tap("btn_configuration");
        // The count is taken first, so the wait below detects the new debug report rather than an
        // earlier one.
        int sent = Server.Store.DebugReports.Count;
        Phone.Network("wifi");
        Assert.Contains("Diagnostic information has been sent.", Phone.Tap("btnDebugInformation"));
        Steps.Until(() => Server.Store.DebugReports.Count > sent);

        // The check reaches the server exactly once.
        Assert.Single(Server.Store.ReportsFor("DIAG1"));
        // The batch upload reaches the Android service, which files the check's PDF in Download.
        Steps.Until(() => Directory.GetFiles(Path.Combine(Data, "sdcard", "Download"), "*.pdf").Length > 0);
        Assert.Single(Directory.GetFiles(Path.Combine(Data, "sdcard", "Download"), "*.pdf"));
        var debug = Server.Store.DebugReports.Last();
        // The latest debug report holds a fixed name at index 1 and sam's login with site DEPOT1
        // at index 2.
        Assert.Equal("DriverPreUseCheck", debug[1]);
        Assert.Equal("Login: sam SiteID: DEPOT1", debug[2]);
    }

    [Fact]
    public void DiagnosticsOfflineSayNoConnection()
    {
        Launch();
        Phone.Tap("btn_configuration");
        Phone.Network("off");
        // Offline, the diagnostics button reports that there is no connection instead of sending.
        Assert.Contains("No internet connection.", Phone.Tap("btnDebugInformation"));
    }

    [Fact]
    public void AboutDeviceStatusAndProductPage()
    {
        Launch();
        // Each OK closes one dialog before the next label is tapped; the version label then shows
        // storage details and the product page address.
        Assert.Contains("title TextView \"Version Details\"", Phone.Tap("txtAbout"));
        Phone.Button("OK");
        Assert.Contains("title TextView \"Device Status\"", Phone.Tap("txtInternalUseDetails"));
        Phone.Button("OK");
        Assert.Contains("external: ", Phone.Tap("lbVersionDetails"));
        Assert.Contains("https://www.example.com/", Phone.Screen());
    }
}
