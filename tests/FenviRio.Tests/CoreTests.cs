/*
 * Tests the core library without the UI. It covers local login against a stored user, building a
 * new check's items from a stored template, saving finished check and defect forms, and mapping
 * forms to the report XML. The tests call SELRALINLocalCoreService and LoginService directly and
 * read results back through the same service. All tests share one SQLite file under RunFolder for
 * the whole run, so their records are told apart by their own ids and registrations. The save
 * calls take no argument and work on the form registered in GlobalCache just before them.
 */
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using ObviLio.API;
using ObviLio.Cache;
using ObviLio.Data;
using ObviLio.Operational_Data;
using ObviLio.Utilities;
using Xunit;

// Tests share process-wide state (GlobalCache, environment, the SQLite file): run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FenviRio.Tests;

/// <summary>
/// The core library's rules, on a SQLite file in a temp folder made once per test run.
/// </summary>
public class CoreTests
{
    /// <summary>
    /// This field is static, so it is made once and every test instance points the documents folder
    /// at the same place. Records saved by one test remain for the next.
    /// </summary>
    static readonly string RunFolder = Directory.CreateTempSubdirectory("obvilio-core-").FullName;
    /// <summary>
    /// xUnit makes a new class instance for each test, so each test gets its own service object
    /// over the shared file.
    /// </summary>
    readonly SELRALINLocalCoreService service = new SELRALINLocalCoreService();

    /// <summary>
    /// The constructor runs before every test and sets the same folder each time.
    /// </summary>
    public CoreTests()
    {
        // Environment.SpecialFolder.Personal on Linux.
        Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", RunFolder);
        // Registers how ServiceContainer builds an ILoginService, for core code that resolves one
        // through it.
        ServiceContainer.Register<ObviLio.Services.ILoginService>(() => new LoginService());
    }

    [Fact]
    public async Task LocalLoginChecksPasswordAndSite()
    {
        // LoginAsync checks against this saved user, and no server is involved.
        await service.SaveLoggedInUser(new AppUser { UserId = 7, Name = "Dana Driver", Username = "dana", Password = "Pass-7", SiteID = "NORTH" });
        var login = new LoginService();

        Assert.True(await login.LoginAsync("dana", "Pass-7", "NORTH"));
        Assert.False(await login.LoginAsync("dana", "wrong", "NORTH"));
        // The password comparison is case-sensitive: pass-7 fails where Pass-7 passes. The next
        // line shows the site must match too.
        Assert.False(await login.LoginAsync("dana", "pass-7", "NORTH"));
        Assert.False(await login.LoginAsync("dana", "Pass-7", "SOUTH"));
    }

    [Fact]
    public async Task NewFormItemsComeFromStoredTemplate()
    {
        await service.SaveAnyObjectToDatabase(new PreUseCheckTemplateForm { TemplateFormId = 501, SiteID = "NORTH", Title = "Van check" });
        await service.SaveAnyObjectToDatabase(new PreUseCheckTemplateItem { ItemId = 9001, TemplateFormId = 501, order = 1, Title = "Tyres", Type = 1, NAStatus = true, AutoFail = true });
        await service.SaveAnyObjectToDatabase(new PreUseCheckTemplateItem { ItemId = 9002, TemplateFormId = 501, order = 2, Title = "Bodywork", Type = (int)PreUseCheckUserFormItemTypeEnum.Vehicle });
        // Item 9003 belongs to template 777 and must not appear among template 501's items.
        await service.SaveAnyObjectToDatabase(new PreUseCheckTemplateItem { ItemId = 9003, TemplateFormId = 777, order = 1, Title = "Other template" });
        await service.SaveAnyObjectToDatabase(new PreUseCheckTemplateItemReference { TemplateItemId = 9001, ReferenceId = "T1", Instruction = "Tread depth" });
        await service.SaveAnyObjectToDatabase(new PreUseCheckTemplateItemReference { TemplateItemId = 9001, ReferenceId = "T2", Instruction = "Pressure" });

        // The items are sorted by their order field so the asserts do not depend on the order the
        // call returns them in.
        var items = service.CreateUserFormItemsUsingTemplate(42, 501).OrderBy(i => i.order).ToList();

        Assert.Equal(new[] { "Tyres", "Bodywork" }, items.Select(i => i.Title));
        Assert.All(items, i => Assert.Equal(42, i.UserFormId));
        // Each new item takes its template ItemId as UserFormItemId, and every item gets user form
        // id 42.
        Assert.Equal(new long[] { 9001, 9002 }, items.Select(i => i.UserFormItemId));
        Assert.True(items[0].NAStatus && items[0].AutoFail);
        Assert.Equal((int)PreUseCheckUserFormItemTypeEnum.Vehicle, items[1].Type);
        // References are matched to items by TemplateItemId: item 9001 gets both T1 and T2, and
        // item 9002 gets none.
        Assert.Equal(new[] { "T1", "T2" }, items[0].References.Select(r => r.ReferenceId));
        Assert.Empty(items[1].References);
        // A new item starts with no answer and the UNANSWERED attempt status.
        Assert.Null(items[0].Answer);
        Assert.Equal((int)CheckStatus.UNANSWERED, items[0].AttemptStatus);
    }

    [Fact]
    public async Task FinishedFormIsStoredAndFoundByRegistrationAndDate()
    {
        var user = new AppUser { UserId = 8, Username = "sam", SiteID = "EAST" };
        // The user and the form are both registered in GlobalCache before the argument-less save
        // call.
        GlobalCache.Register(user);
        var day = new DateTime(2026, 3, 2);
        var form = new PreUseCheckUserForm { Type = "DriverPreUseCheck", Title = "Van check", Reg = "AB12CDE", ReportDate = day, TimeStamp = day, UserID = 8, UserName = "sam", SiteID = "EAST" };
        form.UserFormItems.Add(new PreUseCheckUserFormItem { UserFormItemId = 9001, Title = "Tyres", Answer = (int)CheckStatus.PASS });
        form.UserFormItems.Add(new PreUseCheckUserFormItem
        {
            UserFormItemId = 9002, Title = "Mirror", Answer = (int)CheckStatus.FAIL,
            Issues = new List<PreUseCheckUserFormItemIssue> { new PreUseCheckUserFormItemIssue { Description = "Cracked", SafetyRelated = true } },
        });
        GlobalCache.Register(form);

        service.SaveNewUserFormLocallyFromCache();

        List<PreUseCheckUserFormItem> items = null;
        // The loop polls up to 100 times at 50 ms, about five seconds, until the second stored
        // item has its one issue. This lets the save finish after the call returns. The query time
        // is noon of the form's day.
        for (int i = 0; i < 100 && items?.ElementAtOrDefault(1)?.Issues?.Count != 1; i++)
        {
            await Task.Delay(50);
            var stored = await service.GetPreUseCheckUserFormsByRegistrationNDateAsync("AB12CDE", day.AddHours(12));
            // Items are read only when exactly one form matches; otherwise the loop keeps waiting.
            if (stored?.Count == 1)
            {
                items = await service.GetPreUseCheckUserFormItemsAsync(stored[0].Id);
            }
        }

        // FinalPreUseCheckActivity starts the upload when the saved form reads SyncNow.
        Assert.Equal((int)PreUseCheckUserForm.SyncType.SyncNow, form.IsSynced);

        Assert.Equal(new[] { "Tyres", "Mirror" }, items.Select(i => i.Title));
        Assert.Equal("Cracked", items[1].Issues[0].Description);
        Assert.True(items[1].Issues[0].SafetyRelated);
        // The previous day, or another registration, gives an empty list rather than null.
        Assert.Empty(await service.GetPreUseCheckUserFormsByRegistrationNDateAsync("AB12CDE", day.AddDays(-1)));
        Assert.Empty(await service.GetPreUseCheckUserFormsByRegistrationNDateAsync("ZZ99ZZZ", day.AddHours(12)));
    }

    [Fact]
    public async Task DefectFormFromCacheKeepsItsItemAndIssueTogether()
    {
        // Another form first, so the defect's id is not 1.
        await service.SaveAnyObjectToDatabase(new PreUseCheckUserForm { Type = "Mileage", Reg = "OTHER1" });
        var form = new PreUseCheckUserForm { Type = "Defect", Reg = "DF77XYZ", ReportDate = new DateTime(2026, 4, 7) };
        form.UserFormItems.Add(new PreUseCheckUserFormItem
        {
            Title = "Driver reported defect",
            Issues = new List<PreUseCheckUserFormItemIssue> { new PreUseCheckUserFormItemIssue { Description = "Oil leak" } },
        });
        GlobalCache.Register(form);

        // The save gives the form an id, which the test then reads from the cached object itself.
        service.SaveReportDefectFormLocallyFromCache();

        List<PreUseCheckUserFormItem> items = null;
        // Polls the same way until the first item has its issue. The Single asserts then show the
        // item and issue are stored under this form's id, not the id of the form saved first.
        for (int i = 0; i < 100 && items?.FirstOrDefault()?.Issues?.Count != 1; i++)
        {
            await Task.Delay(50);
            items = await service.GetPreUseCheckUserFormItemsAsync(form.Id);
        }
        Assert.Equal("Oil leak", Assert.Single(Assert.Single(items).Issues).Description);
    }

    [Fact]
    public void ReportXmlCarriesWhatEachFlowCollected()
    {
        var check = NewForm("DriverPreUseCheck");
        check.TemplateFormId = 501;
        check.UserFormItems.Add(new PreUseCheckUserFormItem { UserFormItemId = 9001, Title = "Tyres", Answer = (int)CheckStatus.PASS });
        check.UserFormItems.Add(new PreUseCheckUserFormItem
        {
            UserFormItemId = 9002, Title = "Mirror", Answer = (int)CheckStatus.FAIL,
            Issues = new List<PreUseCheckUserFormItemIssue> { new PreUseCheckUserFormItemIssue { Description = "Cracked", Photo = "AAEC", SafetyRelated = true } },
        });
        check.UserFormItems.Add(new PreUseCheckUserFormItem { UserFormItemId = 9003, Title = "Horn" });
        var xml = Serialize(Mapper.MapReportCheck(check));
        Assert.Equal("ReportCheck", xml.Root.Name.LocalName);
        Assert.Equal("501", Value(xml, "TemplateFormId"));
        // An item with no answer, such as Horn, is written as NA. Answers and ids keep item order,
        // 9001 to 9003.
        Assert.Equal(new[] { "PASS", "FAIL", "NA" }, xml.Descendants("Answer").Select(a => a.Value));
        Assert.Equal(new[] { "9001", "9002", "9003" }, xml.Descendants("ItemId").Select(a => a.Value));
        Assert.Equal("Cracked", Value(xml, "Description"));
        Assert.Equal("AAEC", Value(xml, "Photo"));

        var defect = NewForm("Defect");
        defect.UserFormItems.Add(new PreUseCheckUserFormItem
        {
            Title = "Driver reported defect",
            References = new List<PreUseCheckTemplateItemReference> { new PreUseCheckTemplateItemReference { ReferenceId = "Q1" } },
            Issues = new List<PreUseCheckUserFormItemIssue> { new PreUseCheckUserFormItemIssue { Description = "Oil leak", Photo = "AQID" } },
        });
        // A defect report carries the item's reference ids as well as the issue's description and
        // photo.
        xml = Serialize(Mapper.MapReportDefect(defect));
        Assert.Equal("ReportDefect", xml.Root.Name.LocalName);
        Assert.Equal("Q1", Value(xml, "ReferenceId"));
        Assert.Equal("Oil leak", Value(xml, "Description"));
        Assert.Equal("AQID", Value(xml, "Photo"));

        xml = Serialize(Mapper.MapReportOdometer(NewForm("Mileage")));
        Assert.Equal("ReportOdometer", xml.Root.Name.LocalName);
        // The odometer report keeps the form's Type as it was given.
        Assert.Equal("Mileage", Value(xml, "Type"));

        // Maps the check and the defect again and appends the odometer report already in xml. All
        // three are then checked for the fields NewForm sets on every form.
        foreach (var report in new[] { check, defect }.Select(f => Serialize(f.Type == "Defect" ? Mapper.MapReportDefect(f) : Mapper.MapReportCheck(f))).Append(xml))
        {
            Assert.Equal("12345", Value(report, "OdometerReading"));
            // XmlSerializer writes the Units value by its name, the double as 51.5 and the bool as
            // lowercase true.
            Assert.Equal("Miles", Value(report, "Unit"));
            Assert.Equal("AB12CDE", Value(report, "Reg"));
            Assert.Equal("dana", Value(report, "UserName"));
            Assert.Equal("NORTH", Value(report, "SiteID"));
            Assert.Equal("51.5", Value(report, "Latitude"));
            Assert.Equal("c2ln", Value(report, "Signature"));
            Assert.Equal("true", Value(report, "IsRoadWorthy"));
        }
    }

    /// <summary>
    /// Field values shared by all three mappings; the loop's asserts compare against these.
    /// </summary>
    static PreUseCheckUserForm NewForm(string type) => new PreUseCheckUserForm
    {
        Type = type, Reg = "AB12CDE", UserID = 7, UserName = "dana", SiteID = "NORTH", DisplayName = "Dana Driver",
        OdometerReading = "12345", Unit = Units.Miles, Latitude = 51.5, Longitude = -0.1, Signature = "c2ln", IsRoadWorthy = true,
        ReportDate = new DateTime(2026, 3, 2), TimeStamp = new DateTime(2026, 3, 2, 8, 30, 0),
    };

    /// <summary>
    /// First throws when the element is absent, so a missing field fails the test instead of
    /// comparing against null.
    /// </summary>
    static string Value(XDocument xml, string name) => xml.Root.Descendants(name).First().Value;

    // The same serializer and settings SyncLocalToServer uses before SubmitForm.
    static XDocument Serialize(IReport report)
    {
        var settings = new XmlWriterSettings { Indent = true, IndentChars = "    ", Encoding = Encoding.UTF8 };
        using var text = new StringWriter();
        using (var writer = XmlWriter.Create(text, settings))
        {
            // The serializer is built from the runtime type rather than IReport, so it sees the
            // concrete report's members and root.
            new XmlSerializer(report.GetType()).Serialize(writer, report);
        }
        // The text is parsed back so the asserts work on elements rather than the raw text.
        return XDocument.Parse(text.ToString());
    }
}
