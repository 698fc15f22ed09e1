/*
 * Drives the app through screen taps and typing on a phone object from the AppTest base class,
 * then checks screen text, the preference XML and the server's stored reports. Steps holds shared
 * helpers: reading the preference file, polling a condition, and walking a pre-use check through
 * to submission with the network off. Each test ends by setting the network back to wifi, so one
 * test's offline state does not reach the next.
 */
using System.Reflection;
using AndroidStandIn;
using ObviLio.SyncManager;
using StandInDevice;
using Xunit;

namespace FenviRio.Tests;

public static class Steps
{
    /// <summary>
    /// Reads the GALMEREX.xml preference file under the app's data folder as raw text, so tests can
    /// match exact entries.
    /// </summary>
    public static string Prefs(string data) => File.ReadAllText(Path.Combine(data, "prefs", "GALMEREX.xml"));

    /// <summary>
    /// Polls up to 100 times at 100 ms, about 10 s, and returns quietly on timeout, leaving the
    /// caller's assertion to report the failure.
    /// </summary>
    public static void Until(Func<bool> done) { for (int i = 0; i < 100 && !done(); i++) Thread.Sleep(100); }

    // From Home: a pre-use check of the car, submitted with the network off, so it stays saved and unsent.
    public static string SaveUnsentCheck(this Phone p, string reg)
    {
        // Opens the first menu row, then the second row of the templates list.
        p.Item("appMenuItemList", 0);
        p.Item("templatesListView", 1);
        p.Type("pre_use_vehicle_reg_Input", reg);
        p.Tap("pre_use_start_btn");
        p.Tap("btnCheckAll");
        p.Tap("continueBtn");
        p.Type("odoReading", "12345");
        p.Tap("signGALMEREXBtn");
        p.Tap("RoadWorthyButton");
        p.Draw("SignatureLayout", (100, 100), (300, 200), (500, 150));
        // The network goes off just before submit, so the check is saved locally and not sent; the
        // screen after submit is returned.
        p.Network("off");
        return p.Tap("SubmitReportButton");
    }
}

public class SessionTests : AppTest, IDisposable
{
    public SessionTests(ServerFixture server) : base(server) { }

    /// <summary>
    /// Runs after every test, turning the network back on whatever state the test left.
    /// </summary>
    public void Dispose() => Inputs.Network("wifi");

    [Fact]
    public void HomeShowsMenuAsksPermissionsAndTracksLocation()
    {
        string home = LogIn();
        Assert.Contains("appMenuItemList ListView 4 rows", home);
        foreach (var entry in new[] { "Pre-Use Check", "Inspections", "Update Mileage", "Report Defect" }) Assert.Contains(entry, home);
        // Logging in reaches Home, which asks for camera and fine location permission in one
        // request.
        Assert.Contains("external: permission request: android.permission.CAMERA, android.permission.ACCESS_FINE_LOCATION", home);

        Phone.Gps(51.5072, -0.1276);
        // A GPS fix is written to preferences as float entries for latitude and longitude.
        Assert.Contains("<float name=\"PREF_LOCATION_LAT\" value=\"51.5072\" />", Steps.Prefs(Data));
        Assert.Contains("<float name=\"PREF_LOCATION_LONG\" value=\"-0.1276\" />", Steps.Prefs(Data));

        // The receiver hears the network come and go while Home shows.
        Phone.Network("off");
        // Turning the network off and back on while Home shows must leave Home open without a
        // crash.
        string screen = Phone.Network("data");
        Assert.Contains("== HomeActivity", screen);
        Assert.DoesNotContain("crash:", screen);
    }

    [Fact]
    public void SyncManagerUploadsASavedCheckOnItsOwn()
    {
        LogIn("sam", "Check-2026");
        Phone.Gps(52.25, 1.5);
        Assert.Contains("== FinalPreUseCheckActivity", Phone.SaveUnsentCheck("SYNC1"));
        Assert.Contains("== HomeActivity", Phone.Tap("btnHomeButton"));
        Assert.Empty(Server.Store.ReportsFor("SYNC1"));

        Phone.Network("wifi");
        // The manager's timer ticks once a minute: the test brings its next tick forward instead of waiting.
        var timer = (Timer)typeof(GALMEREXSyncManager).GetField("timer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GALMEREXSyncManager.Instance);
        timer.Change(TimeSpan.Zero, TimeSpan.FromMinutes(1));
        // Waits up to about 10 s for the upload to reach the server.
        Steps.Until(() => Server.Store.ReportsFor("SYNC1").Count > 0);

        var report = Assert.Single(Server.Store.ReportsFor("SYNC1"));
        Assert.Equal("sam", (string)report.Element("UserName"));
        // The latitude from the earlier GPS fix travels with the uploaded check.
        Assert.Equal(52.25, (double)report.Element("Latitude"));
    }

    [Fact]
    public void LogoutFromMenuAndFromBackRemembersUserAndSite()
    {
        LogIn();
        Phone.Tap("button_Logout");
        string login = Phone.Button("OK");
        Assert.Contains("== LoginActivity", login);
        Assert.Contains("txtUsername EditText \"alex\"", login);
        Assert.Contains("txtSiteID EditText \"DEPOT1\"", login);
        // Logging out keeps user and site in the login form but clears the password.
        Assert.Contains("txtPassword EditText \"\"", login);

        Phone.Type("txtPassword", "Drive-2026");
        Phone.Tap("btnLogin");
        Assert.Contains("== HomeActivity", Launch().Screen());
        // Back on Home asks to log out; No stays on Home, and Yes on the second Back closes the
        // app.
        Assert.Contains("Are you sure you want to log out?", Phone.Back());
        Assert.Contains("== HomeActivity", Phone.Button("No"));
        Phone.Back();
        Assert.Contains("(no activity: the app is closed)", Phone.Button("Yes"));

        // A fresh launch after closing still shows the remembered user and site.
        login = Launch().Screen();
        Assert.Contains("== LoginActivity", login);
        Assert.Contains("txtUsername EditText \"alex\"", login);
        Assert.Contains("txtSiteID EditText \"DEPOT1\"", login);
    }
}
