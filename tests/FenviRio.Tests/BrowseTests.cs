/*
 * Runs the app's Browse flow end to end on a phone of each test's own. LogIn from AppTest reaches
 * Home, then PreUseCheck and MileageUpdate record checks and return to Home. Search then runs on
 * the Browse screen, which is menu entry 1. Phone.Tap, Item and Button return a text dump of the
 * screen they lead to, and the asserts search it for widget ids, texts, dialogs, toasts and
 * intents. Each test uses registrations of its own.
 */
using SkiaSharp;
using Xunit;

namespace FenviRio.Tests;

public class BrowseTests : AppTest
{
    public BrowseTests(ServerFixture server) : base(server) { }

    // From Home: a pre-use check of the first template, its first item failed with a description and a photo, the rest passed.
    void PreUseCheck(string reg, bool offline = false)
    {
        // BrowseAndViewPastChecks later asserts this 64x48 size in the defect image dialog.
        string photo = Path.Combine(Data, "photo.png");
        using (var bmp = new SKBitmap(64, 48)) { bmp.Erase(SKColors.Red); File.WriteAllBytes(photo, bmp.Encode(SKEncodedImageFormat.Png, 100).ToArray()); }
        Phone.Item("appMenuItemList", 0);
        Phone.Item("templatesListView", 0);
        Phone.Type("pre_use_vehicle_reg_Input", reg);
        Phone.Tap("pre_use_start_btn");
        // Failing the first item opens the defect entry that takes the description and the photo
        // fed to the camera. btnCheckAll then answers the remaining items.
        Phone.Tap("failButton");
        Phone.Type("defectDetails", "Tread worn");
        Phone.Tap("captureDefectButton");
        Phone.Camera(photo);
        Phone.Tap("saveDefectButton");
        Phone.Tap("btnCheckAll");
        Phone.Tap("continueBtn");
        Phone.Type("odoReading", "45210");
        Phone.Tap("signGALMEREXBtn");
        // The unroadworthy choice sets the declaration text that the check viewer shows later.
        Phone.Tap("UnRoadWorthyButton");
        Phone.Draw("SignatureLayout", (100, 100), (300, 200));
        Phone.Type("SecondSigName", "Sam Check");
        Phone.Draw("SigLayout2", (100, 100), (300, 250));
        // The network goes off only at this point, so the earlier steps stay online and the
        // submitted check is stored on the phone without reaching the server. The caller must turn
        // the network back on.
        if (offline) Phone.Network("off");
        // Submission must reach the final screen both online and offline.
        Assert.Contains("FinalPreUseCheckActivity", Phone.Tap("SubmitReportButton"));
        Phone.Tap("btnHomeButton");
    }

    // From Home: a mileage update, back to Home.
    void MileageUpdate(string reg, string reading)
    {
        // Menu entry 2 is the mileage update. Entry 1, used by the tests, is Browse.
        Phone.Item("appMenuItemList", 2);
        Phone.Type("searchRegNumber", reg);
        Phone.Tap("submitButton");
        Phone.Type("odoReading", reading);
        Phone.Tap("signButtonInModal");
        // Going back to Home lets the next helper open the menu again.
        Phone.Tap("home_header_back_btn");
    }

    // From the Browse screen's search form.
    string Search(string reg, string date = null)
    {
        // Without a date argument, the date field keeps its current value. Searches made right
        // after opening Browse find that day's checks, so the field starts filled in.
        Phone.Type("searchRegNumber", reg);
        if (date != null) { Phone.Tap("chooseDate"); Phone.Type("date", date); Phone.Button("OK"); }
        return Phone.Tap("search");
    }

    [Fact]
    public void BrowseAndViewPastChecks()
    {
        LogIn();
        PreUseCheck("AB12CDE");
        MileageUpdate("AB12CDE", "45300");
        Phone.Item("appMenuItemList", 1);

        // The space is typed on purpose. Both records were made as AB12CDE and are still found.
        string s = Search("AB12 CDE");
        Assert.Contains("searchPreCheckUserForms ListView 2 rows", s);
        Assert.Single(s.Split('\n'), l => l.Contains("button_search_pdf")); // none for the mileage row

        // The #n suffix picks the row. Row 0 is the pre-use check and row 1 is the mileage update,
        // matching the screens asserted below.
        s = Phone.Tap("button_search_report#0");
        Assert.Contains("ViewPreUseCheckUserFormItemsActivity", s);
        Assert.Contains("textDefect TextView \"Alex Driver [", s);
        // Only the failed item is listed as a defect.
        Assert.Contains("ListView_PreUseDefect ListView 1 rows", s);
        s = Phone.Item("ListView_PreUseDefect", 0);
        Assert.Contains("listview_item_defectanswer_defectreport_text TextView \"Tread worn\"", s);
        s = Phone.Tap("listview_item_defectanswer_defect_imageview");
        Assert.Contains("dialog \"View Defect Image\"", s);
        Assert.Contains("image=bitmap 64x48", s);
        Phone.Tap("action_cancel");
        // The viewer's second page shows the odometer reading and the signature, read-only.
        s = Phone.Tap("next");
        Assert.Contains("odoReading EditText \"45210\" enabled=false", s);
        Assert.Contains("checkedByText TextView \"Alex Driver [", s);
        Assert.Contains("TermsConditionText TextView \"I declare that the vehicle is not roadworthy.\"", s);
        Assert.Contains("signatureImage ImageView image=bitmap", s);

        // Each step back asks for confirmation. The Browse results are still there afterwards,
        // since row 1 is tapped without a new search.
        Phone.Tap("Backbutton");
        Phone.Button("OK");
        Phone.Tap("back");
        Phone.Button("Yes");
        s = Phone.Tap("button_search_report#1");
        Assert.Contains("ViewPreUseCheckMileageAndSignature", s);
        Assert.Contains("odoReading EditText \"45300\" enabled=false", s);
    }

    [Fact]
    public void DownloadAndOpenPdfReport()
    {
        LogIn();
        PreUseCheck("PDF1");
        Phone.Item("appMenuItemList", 1);
        Search("PDF1");

        // The first tap downloads the server's report into the phone's sdcard/Download folder and
        // opens it with a VIEW intent on a content URI.
        string s = Phone.Tap("button_search_pdf");
        Assert.Contains("toast: Please wait, we are downloading the pdf report.", s);
        var pdf = Directory.GetFiles(Path.Combine(Data, "sdcard", "Download")).Single();
        Assert.Matches(@"external: android.intent.action.VIEW content://\S+/" + Path.GetFileName(pdf) + " application/pdf", s);
        // The file is read as text to find the lines built from the submitted check.
        string text = File.ReadAllText(pdf);
        Assert.StartsWith("%PDF-", text);
        Assert.Contains("Reg: PDF1", text);
        Assert.Contains("Description: Tread worn", text);

        // A second tap shows no download toast and opens the same file name again.
        s = Phone.Tap("button_search_pdf");
        Assert.DoesNotContain("toast:", s);
        Assert.Contains(Path.GetFileName(pdf) + " application/pdf", s);
    }

    [Fact]
    public void SecondSearchRowOpensOnlyItsOwnCheck()
    {
        LogIn();
        PreUseCheck("TWO2");
        MileageUpdate("ONE1", "1111");
        Phone.Item("appMenuItemList", 1);
        // Two searches run in a row on one Browse screen. Only the rows of the second search must
        // be live.
        Search("ONE1");
        Search("TWO2");

        // The first search's row would open its mileage screen under this check.
        Assert.Contains("== ViewPreUseCheckUserFormItemsActivity", Phone.Tap("button_search_report"));
        Phone.Tap("back");
        Assert.Contains("== BrowsePreCheckUserFormsActivity", Phone.Button("Yes"));
    }

    [Fact]
    public void SearchRulesAndCheckNotUploaded()
    {
        LogIn();
        // The finally block turns the network back on before another user logs in, and also when
        // an assertion inside fails.
        try
        {
            PreUseCheck("OFF1", offline: true);
            Phone.Item("appMenuItemList", 1);

            // Tapping search with an empty registration is refused with this message.
            Assert.Contains("Please enter a registration number and a date.", Phone.Tap("search"));
            Phone.Button("OK");
            // Clearing the pre-filled date makes a search by registration alone fail as well.
            Phone.Type("dateDisplay", "");
            Assert.Contains("Please enter a registration number and a date.", Search("OFF1"));
            Phone.Button("OK");

            // A yyyy-MM-dd date finds the offline check on the day it was made. Yesterday's date
            // finds nothing.
            Assert.Contains("1 rows", Search("OFF1", DateTime.Today.ToString("yyyy-MM-dd")));
            // A check stored only on the phone has no server report, so the PDF button gives a
            // toast instead of a download.
            Assert.Contains("toast: This check has not been sent to the server yet, so there is no report.", Phone.Tap("button_search_pdf"));
            Assert.Contains("No checks were found for this registration and date.", Search("OFF1", DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd")));
            Phone.Button("OK");
        }
        finally { Phone.Network("wifi"); }

        // Another user on this phone finds none of them.
        Phone.Tap("homeButton");
        Phone.Button("Yes");
        // The second login types only the credentials. The server URLs set by Configure are not
        // entered again.
        Phone.Tap("button_Logout");
        Phone.Button("OK");
        Phone.Type("txtUsername", "sam");
        Phone.Type("txtPassword", "Check-2026");
        Phone.Tap("btnLogin");
        Phone.Item("appMenuItemList", 1);
        // This search passes no date and relies on the pre-filled date field.
        Assert.Contains("No checks were found", Search("OFF1"));
    }
}
