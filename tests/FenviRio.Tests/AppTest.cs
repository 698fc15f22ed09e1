using ObviLio.Cache;
using ObviLio.Utilities;
using StandInDevice;
using Xunit;

namespace FenviRio.Tests;

/// <summary>
/// Drives the app on the stand-in device, each test on a phone of its own, against the stand-in server.
/// </summary>
public abstract class AppTest : IClassFixture<ServerFixture>
{
    protected readonly ServerFixture Server;
    protected Phone Phone;
    protected string Data = Directory.CreateTempSubdirectory("fenvirio-phone-").FullName;

    protected AppTest(ServerFixture server) => Server = server;

    /// <summary>
    /// Starts the app as a new process would: the core's process-wide state is dropped first.
    /// </summary>
    protected Phone Launch()
    {
        GlobalCache.ClearAllCache();
        ObviLioSettings.DisposePreUseCheckUserForm();
        ObviLioSettings.DisposePreUseCheckUserForms();
        return Phone = Phone.Start(Data);
    }

    /// <summary>
    /// Points the app at the stand-in server through the Configuration dialog of the login screen.
    /// </summary>
    protected string Configure()
    {
        Phone.Tap("btn_configuration");
        Phone.Type("txtServerDataURL", Server.Root + "Data.asmx");
        Phone.Type("txtServerAuthUrl", Server.Root + "Authentication.asmx");
        Phone.Type("txtServerPDFUrl", Server.Root + "Report.aspx");
        return Phone.Tap("btnSaveConfig");
    }

    /// <summary>
    /// Launches, configures and logs in with a seeded user; returns the Home screen.
    /// </summary>
    protected string LogIn(string user = "alex", string password = "Drive-2026", string site = "DEPOT1")
    {
        Launch();
        Configure();
        Phone.Type("txtUsername", user);
        Phone.Type("txtPassword", password);
        Phone.Type("txtSiteID", site);
        return Phone.Tap("btnLogin");
    }
}
