/*
 * Walks pre-use checks from the home menu to the submitted report. It checks the refusals at each
 * step and, after submission, both the server's report XML and the rows left in the app's local
 * database. Start picks a template only when given one, Sign types the reading and opens the
 * declaration, and Selected reads which item is highlighted after an answer. The last test uses a
 * site with one stored template, opening the check offline and with the data service failing and
 * reusing a saved signature.
 */
using System.Xml.Linq;
using ObviLio.Cache;
using ObviLio.Data;
using ObviLio.DB;
using ObviLio.Utilities;
using Xunit;

namespace FenviRio.Tests;

public class PreUseCheckTests : AppTest
{
    public PreUseCheckTests(ServerFixture server) : base(server) { }

    /// <summary>
    /// Expects a logged-in home screen. With template null no chooser is expected; otherwise the
    /// chooser must list two rows before the given row is picked.
    /// </summary>
    string Start(string reg, int? template = null)
    {
        string list = Phone.Item("appMenuItemList", 0);
        if (template != null)
        {
            Assert.Contains("templatesListView ListView 2 rows", list);
            Phone.Item("templatesListView", template.Value);
        }
        Phone.Type("pre_use_vehicle_reg_Input", reg);
        return Phone.Tap("pre_use_start_btn");
    }

    /// <summary>
    /// Types the reading and taps sign; returns the declaration screen or a refusal dialog.
    /// </summary>
    string Sign(string reading)
    {
        Phone.Type("odoReading", reading);
        return Phone.Tap("signGALMEREXBtn");
    }

    /// <summary>
    /// Takes the text inside the first pair of quotes after defectContent0, so a screen holding
    /// defectContent0 TextView "Lights" gives Lights; throws when the marker is absent.
    /// </summary>
    static string Selected(string screen) => screen.Split("defectContent0")[1].Split('"')[1];
    /// <summary>
    /// Reads every saved check form from the app's database, blocking on the async query.
    /// </summary>
    List<PreUseCheckUserForm> Forms() => Database.GetConnection().Table<PreUseCheckUserForm>().ToListAsync().Result;

    [Fact]
    public void CheckRunsFromHomeToTheServersReport()
    {
        LogIn();
        Start("VN 26 ABC", 0);
        // Each pass moves the highlight to the next item, first Lights and then Tail lift.
        Assert.Equal("Lights", Selected(Phone.Tap("passButton")));
        Assert.Equal("Tail lift", Selected(Phone.Tap("passButton")));
        // N/A moves on to the vehicle item, which opens its drawing; saving it empty passes it.
        Assert.Contains("== VehicleDrawingActivity", Phone.Tap("naButton"));
        Assert.Equal("Mirrors", Selected(Phone.Tap("saveButton")));
        // The answer after the vehicle item fails nothing and opens no capture screen.
        Assert.Contains("continueBtn Button", Phone.Tap("passButton"));
        Phone.Tap("continueBtn");
        Phone.Item("odoUnit", 1);
        Sign("48213");
        Assert.Contains("\"I declare this vehicle roadworthy.\"", Phone.Tap("RoadWorthyButton"));
        Phone.Type("SecondSigName", "Sam Supervisor");
        Phone.Draw("SigLayout2", (100, 100), (300, 200), (500, 120));
        Phone.Draw("SignatureLayout", (100, 100), (300, 250), (600, 150));
        Assert.Contains("== FinalPreUseCheckActivity", Phone.Tap("SubmitReportButton"));

        XElement report = Assert.Single(Server.Store.ReportsFor("VN26ABC"));
        // Five answers in list order: two passes, N/A on Tail lift, the empty drawing saved as a
        // pass for the vehicle item, and the last pass.
        Assert.Equal(new[] { "PASS", "PASS", "NA", "PASS", "PASS" }, report.Descendants("Answer").Select(a => a.Value));
        Assert.Equal(("48213", "Miles", "true", "Sam Supervisor"), ((string)report.Element("OdometerReading"),
            (string)report.Element("Unit"), (string)report.Element("IsRoadWorthy"), (string)report.Element("SecondSignatureName")));
        Assert.StartsWith("iVBORw0KGgo", (string)report.Element("Signature"));
        Assert.StartsWith("iVBORw0KGgo", (string)report.Element("SecondSignature"));
        var form = Forms().Single(f => f.Reg == "VN26ABC");
        // The saved form is marked synced and dated today, its ServerId finds the same report
        // object in the store, and five item rows sit under it.
        Assert.Equal(((int)SyncStatus.SYNCED, DateTime.Today), (form.IsSynced, form.ReportDate.Date));
        Assert.Same(report, Server.Store.Report(form.ServerId));
        Assert.Equal(5, Database.GetConnection().Table<PreUseCheckUserFormItem>().Where(i => i.UserFormId == form.Id).CountAsync().Result);
    }

    [Fact]
    public void EachStepRefusesWhatIsMissingAndTheDefectGoesWithTheCheck()
    {
        LogIn();
        // An empty registration is refused; after Back, Stay keeps the start screen.
        Assert.Contains("\"Please enter the vehicle registration number.\"", Start("", 1));
        Phone.Button("OK");
        Phone.Back();
        Assert.Contains("== StartNewPreUseCheckActivity \"", Phone.Button("Stay"));
        Phone.Type("pre_use_vehicle_reg_Input", "CR 1");
        Phone.Tap("pre_use_start_btn");
        Phone.Tap("failButton");
        Phone.Type("defectDetails", "Handbrake slips");
        Phone.Tap("saveDefectButton");
        // A failed item whose defect is cancelled is left unanswered: Check all passes the others only.
        Phone.Tap("failButton");
        Phone.Back();
        Phone.Button("OK");
        Phone.Tap("btnCheckAll");
        // Only the cancelled item is left unanswered, so Continue warns of an incomplete check
        // until row 1 is passed by hand.
        Assert.Contains("\"Incomplete Check\"", Phone.Tap("continueBtn"));
        Phone.Button("OK");
        Phone.Item("preusecheckitemsListView", 1);
        Phone.Tap("passButton");
        Phone.Tap("continueBtn");
        // On the mileage screen, Cancel in the Back, Home and Logout dialogs stays there.
        foreach (string button in new[] { "backBtn", "homeBtn", "logoutBtn" })
        {
            Phone.Tap(button);
            Assert.Contains("== CaptureVehicleMileageActivity \"", Phone.Button("Cancel"));
        }
        Phone.Back();
        Assert.Contains("== CaptureVehicleMileageActivity \"", Phone.Button("Cancel"));
        // An empty reading is refused with Mileage Required.
        Assert.Contains("\"Mileage Required\"", Sign(""));
        Phone.Button("OK");
        Sign("900");
        // Submit is refused until a declaration is chosen, and again until the signature box is
        // drawn in; nothing is uploaded before then.
        Assert.Contains("Please select Roadworthy or Unroadworthy", Phone.Tap("SubmitReportButton"));
        Phone.Button("OK");
        Assert.Contains("\"I declare this car NOT roadworthy.\"", Phone.Tap("UnRoadWorthyButton"));
        Assert.Contains("\"Please sign in the signature box first.\"", Phone.Tap("SubmitReportButton"));
        Phone.Button("Cancel");
        Assert.Empty(Server.Store.ReportsFor("CR1"));
        Phone.Draw("SignatureLayout", (100, 100), (300, 250));
        Phone.Tap("SubmitReportButton");

        XElement report = Assert.Single(Server.Store.ReportsFor("CR1"));
        // The report keeps the one defect, and the local issue table holds its single row.
        Assert.Equal(new[] { "FAIL", "PASS", "PASS" }, report.Descendants("Answer").Select(a => a.Value));
        Assert.Equal("Handbrake slips", Assert.Single(report.Descendants("ReportIssue")).Element("Description").Value);
        Assert.Equal("Handbrake slips", Assert.Single(Database.GetConnection().Table<PreUseCheckUserFormItemIssue>().ToListAsync().Result).Description);
    }

    [Fact]
    public void OneTemplateOpensTheCheckAndTheSavedSignatureSignsTheNext()
    {
        // kim's site YARD2 has one template, so Start expects no chooser.
        LogIn("kim", "Solo-2026", "YARD2");
        Start("FL 7");
        Phone.Tap("btnCheckAll");
        Phone.Tap("continueBtn");
        Sign("310");
        Phone.Tap("RoadWorthyButton");
        Phone.Draw("SignatureLayout", (100, 100), (300, 250), (600, 150));
        // Saving the drawn signature stores it on the local app user, where the next check picks
        // it up.
        Assert.Contains("\"Your signature has been saved.\"", Phone.Tap("saveCanvasLabel"));
        Phone.Button("OK");
        Phone.Tap("SubmitReportButton");
        string saved = Database.GetConnection().Table<AppUser>().FirstAsync().Result.Signature;
        Assert.StartsWith("iVBORw0KGgo", saved);

        // Offline the stored template opens the check again, already signed.
        Phone.Tap("btnHomeButton");
        // The network is off only while the check starts, so the items come from the template
        // already on the device.
        Phone.Network("off");
        string check = Start("FL 8");
        Phone.Network("wifi");
        Assert.Contains("== CompleteNewPreUseCheckItemsActivity", check);
        Phone.Tap("passButton");
        Phone.Tap("continueBtn");
        // The declaration opens showing the saved signature, and the form for FL8 carries it
        // unchanged.
        Assert.Contains("SignatureImage ImageView image=bitmap", Sign("311"));
        Phone.Tap("RoadWorthyButton");
        Phone.Tap("SubmitReportButton");
        Assert.Equal(saved, Forms().Single(f => f.Reg == "FL8").Signature);

        Phone.Tap("btnHomeButton");
        // Online with the data service failing, the stored template opens as well.
        GlobalCache.Resolve<AppConfig>().ServerURL = "https://127.0.0.1:1/Data.asmx";
        Assert.Contains("== CompleteNewPreUseCheckItemsActivity", Start("FL 9"));
        Phone.Tap("passButton");
        Phone.Tap("continueBtn");
        Sign("312");
        // Clearing the canvas shows the empty signature layout and removes the stored signature
        // from the user.
        Assert.Contains("SignatureLayout LinearLayout", Phone.Tap("clearCanvasLabel"));
        Assert.Null(Database.GetConnection().Table<AppUser>().FirstAsync().Result.Signature);
    }
}
