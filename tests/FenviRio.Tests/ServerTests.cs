/*
 * Tests the core's login, template download, check upload and report PDF download against web
 * services served from the fixture's root URL. xUnit builds a new class instance for each test, so
 * every test gets its own temporary folder and service object while sharing one ServerFixture. The
 * constructor points XDG_DOCUMENTS_DIR at that folder, registers an AppConfig whose three URLs sit
 * under the fixture's root, and registers services in ServiceContainer. SavedCheck and SyncedCheck
 * build the check the upload and PDF tests use. SyncedCheck polls the database because the sync
 * finishes after the call returns.
 */
using ObviLio.API;
using ObviLio.Cache;
using ObviLio.Data;
using ObviLio.DB;
using ObviLio.Services;
using ObviLio.Utilities;
using Xunit;

namespace FenviRio.Tests;

/// <summary>
/// The core's login, template download, upload and PDF download against the stand-in web services,
/// each test on its own SQLite folder.
/// </summary>
public class ServerTests : IClassFixture<ServerFixture>
{
    readonly ServerFixture server;
    readonly SELRALINLocalCoreService service = new SELRALINLocalCoreService();
    /// <summary>
    /// Each instance gets a fresh folder with a recognisable prefix, which keeps one test's stored
    /// data out of the next.
    /// </summary>
    readonly string folder = Directory.CreateTempSubdirectory("obvilio-server-").FullName;

    public ServerTests(ServerFixture server)
    {
        this.server = server;
        // Set before the config and services are registered, so code that reads the documents
        // folder from this variable finds this test's folder.
        Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", folder);
        GlobalCache.Register(new AppConfig
        {
            SiteID = "DEPOT1", Culture = "en-GB", ServerURL = server.Root + "Data.asmx",
            AuthServerURL = server.Root + "Authentication.asmx", ServerPDFURL = server.Root + "Report.aspx",
        });
        // The lambda returns the field, so code that resolves IR2CLocalService gets the same
        // instance these tests call directly.
        ServiceContainer.Register<IR2CLocalService>(() => service);
        ServiceContainer.Register<ILoginService>(() => new LoginService());
    }

    [Fact]
    public async Task ServerLoginStoresTheUserForTheNextLogin()
    {
        var login = new LoginService();
        // The wrong password fails before any user is stored; the right one then succeeds against
        // the server and stores sam.
        Assert.False(await login.LoginWithDatabaseThenServerAsync("sam", "wrong", "DEPOT1"));
        Assert.True(await login.LoginWithDatabaseThenServerAsync("sam", "Check-2026", "DEPOT1"));

        var user = await login.GetAppUserAsync("sam", "DEPOT1");
        Assert.Equal(1002, user.UserId);
        Assert.Equal("Sam Supervisor", user.Name);
        Assert.True(user.IsBulkPassAllowed);
        Assert.Equal(1002, GlobalCache.Resolve<AppUser>().UserId);

        // No server now: the stored user logs in alone, a wrong password still fails.
        GlobalCache.Resolve<AppConfig>().AuthServerURL = "https://127.0.0.1:1/Authentication.asmx";
        Assert.True(await login.LoginWithDatabaseThenServerAsync("sam", "Check-2026", "DEPOT1"));
        Assert.False(await login.LoginWithDatabaseThenServerAsync("sam", "wrong", "DEPOT1"));
        // However many logins ran, one row remains, so a repeat login does not add a second user.
        Assert.Single(await Database.GetConnection().Table<AppUser>().ToListAsync());
    }

    [Fact]
    public async Task TemplatesAreStoredWithItemsReferencesAndPicture()
    {
        Assert.True(await service.DownloadTemplatesFromServer("DEPOT1"));

        var db = Database.GetConnection();
        List<PreUseCheckTemplateItemReference> references = null;
        // The null check makes the first pass run. The loop waits up to 100 × 50 ms, about 5 s,
        // for all five references, because the download returns before they are all written.
        for (int i = 0; i < 100 && references?.Count != 5; i++)
        {
            await Task.Delay(50);
            references = await db.Table<PreUseCheckTemplateItemReference>().ToListAsync();
        }
        // Sorting by TemplateFormId puts 101, the van check, before 102, so both lists below
        // compare in a fixed order.
        var forms = (await service.GetPreUseCheckTemplateFormsAsync("DEPOT1")).OrderBy(f => f.TemplateFormId).ToList();
        Assert.Equal(new[] { "Van daily check", "Car weekly check" }, forms.Select(f => f.Title));
        Assert.Equal(new[] { true, false }, forms.Select(f => f.DoubleSignature));
        Assert.All(forms, f => Assert.Equal(server.Store.DefaultPicture(f.TemplateFormId), f.VehicleImage));
        Assert.Equal("PNG", System.Text.Encoding.ASCII.GetString(Convert.FromBase64String(forms[0].VehicleImage), 1, 3));

        // Items come from template 101 and are sorted by order; index 3 is Bodywork, the one
        // vehicle-type item.
        var items = service.CreateUserFormItemsUsingTemplate(1, 101).OrderBy(i => i.order).ToList();
        Assert.Equal(new[] { "Tyres", "Lights", "Tail lift", "Bodywork", "Mirrors" }, items.Select(i => i.Title));
        Assert.Equal((int)PreUseCheckUserFormItemTypeEnum.Vehicle, items[3].Type);
        Assert.True(items[0].AutoFail && items[0].ShowSafetyCheckbox && items[2].NAStatus);
        Assert.Equal(new[] { "T1", "T2" }, items[0].References.Select(r => r.ReferenceId));
        Assert.Equal("No cuts or bulges", items[0].References[1].Instruction);
        // Template 102, the car check, has three items against the van's five.
        Assert.Equal(3, (await service.GetPreUseCheckTemplateFormItemsAsync(102)).Count);
    }

    [Fact]
    public async Task SavedCheckIsSubmittedAndMarkedSynced()
    {
        var form = await SyncedCheck("VN12ABC");

        // The report is looked up by the ServerId that SyncedCheck read back from the stored form.
        var report = server.Store.Report(form.ServerId);
        Assert.Equal("ReportCheck", report.Name.LocalName);
        Assert.Equal("VN12ABC", (string)report.Element("Reg"));
        // Only the two items SavedCheck added are sent, in their saved order.
        Assert.Equal(new[] { "Tyres", "Bodywork" }, report.Descendants("ReportItem").Select(i => (string)i.Element("Title")));

        // A sync asked for while one runs waits for a later pass, and the running form is sent once.
        var running = await SavedCheck("VN56GHI");
        var waiting = await SavedCheck("VN78JKL");
        // Not awaited, so this sync is still running when the next two calls arrive.
        var first = service.SyncLocalToServer(running);
        await service.SyncLocalToServer(waiting);
        await service.SyncLocalToServer(running);
        // Awaited last, so the counts below are read only after the running sync has finished.
        await first;
        Assert.Single(server.Store.ReportsFor("VN56GHI"));
        Assert.Empty(server.Store.ReportsFor("VN78JKL"));
    }

    [Fact]
    public async Task ReportPdfIsWrittenToTheFolder()
    {
        var form = await SyncedCheck("VN34DEF");
        // The PDF goes into a Download subfolder of this test's folder.
        string pdfs = Directory.CreateDirectory(Path.Combine(folder, "Download")).FullName;

        Assert.Equal(1, await service.DownLoadReportPDF(form, pdfs));

        // The name starts with the form's local Id and "_Report_"; the wildcard covers the rest,
        // and Single requires exactly one match.
        var text = File.ReadAllText(Directory.GetFiles(pdfs, $"{form.Id}_Report_*.pdf").Single());
        Assert.StartsWith("%PDF-", text);
        Assert.Contains("Reg: VN34DEF", text);
        Assert.Contains("Description: Dent on the side door", text);
    }

    /// <summary>
    /// Logs alex in through the server and saves a finished check, not yet synced.
    /// </summary>
    async Task<PreUseCheckUserForm> SavedCheck(string reg)
    {
        // Each call logs alex in through the server before the form that carries his user details
        // is saved.
        Assert.True(await new LoginService().LoginWithDatabaseThenServerAsync("alex", "Drive-2026", "DEPOT1"));
        var now = DateTime.Now;
        var form = new PreUseCheckUserForm
        {
            Type = "DriverPreUseCheck", TemplateFormId = 101, Title = "Van daily check", Reg = reg, Status = (int)Status.InComplete, IsSynced = (int)SyncStatus.NOT_SYNCED,
            UserID = 1001, UserName = "alex", DisplayName = "Alex Driver", SiteID = "DEPOT1", Signature = "c2ln",
            ReportDate = now, TimeStamp = now, CheckStartTime = now, IsRoadWorthy = true,
        };
        // The form is saved before its items so that form.Id holds the key each item's UserFormId
        // copies.
        await service.SaveAnyObjectToDatabase(form);
        form.UserFormItems.Add(new PreUseCheckUserFormItem { UserFormId = form.Id, UserFormItemId = 1101, Title = "Tyres", order = 1, Type = 1, Answer = (int)CheckStatus.PASS });
        form.UserFormItems.Add(new PreUseCheckUserFormItem
        {
            UserFormId = form.Id, UserFormItemId = 1104, Title = "Bodywork", order = 2, Type = (int)PreUseCheckUserFormItemTypeEnum.Vehicle, Answer = (int)CheckStatus.FAIL,
            Issues = new List<PreUseCheckUserFormItemIssue> { new PreUseCheckUserFormItemIssue { Description = "Dent on the side door", Photo = "iVBORw0KGgo=" } },
        });
        // Items are saved one at a time after being added, each with the form's key already set.
        foreach (var item in form.UserFormItems) await service.SaveAnyObjectToDatabase(item);
        return form;
    }

    /// <summary>
    /// A saved check, synced; returns it as stored.
    /// </summary>
    async Task<PreUseCheckUserForm> SyncedCheck(string reg)
    {
        var form = await SavedCheck(reg);
        await service.SyncLocalToServer(form);

        PreUseCheckUserForm stored = null;
        // As with the template poll, stored starts null so the loop runs, and it stops at SYNCED
        // or after about 5 s.
        for (int i = 0; i < 100 && stored?.IsSynced != (int)SyncStatus.SYNCED; i++)
        {
            await Task.Delay(50);
            stored = await Database.GetConnection().GetAsync<PreUseCheckUserForm>(form.Id);
        }
        // If polling timed out, the test fails here instead of returning an unsynced form.
        Assert.Equal((int)SyncStatus.SYNCED, stored.IsSynced);
        Assert.True(stored.ServerId > 0);
        return stored;
    }
}
