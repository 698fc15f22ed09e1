/*
 * Drives the mileage update flow from the home menu's third row, through registration, date,
 * reading and signing, and checks the ReportOdometer the server receives. ToReading is the
 * shortcut to the reading screen. Uploads run in the background, so tests poll the store with
 * Steps.Until before reading it. Registrations are stored without their spaces, so MI 26 LES
 * becomes MI26LES.
 */
using Xunit;

namespace FenviRio.Tests;

public class MileageTests : AppTest
{
    public MileageTests(ServerFixture server) : base(server) { }

    // Home → Mileage, the registration typed, Next: the reading screen.
    string ToReading(string reg)
    {
        Phone.Item("appMenuItemList", 2);
        Phone.Type("searchRegNumber", reg);
        return Phone.Tap("submitButton");
    }

    [Fact]
    public void MileageUpdateIsUploadedWithItsReadingAndUnit()
    {
        LogIn();
        Phone.Item("appMenuItemList", 2);
        Phone.Type("searchRegNumber", "MI 26 LES");
        // The date picker takes a typed date, and the report's ReportDate starts with that day.
        Phone.Tap("dateButton");
        Phone.Type("date", "2026-11-02");
        Phone.Button("OK");
        Assert.Contains("== UpdateVehicleMileageActivity", Phone.Tap("submitButton"));
        // Unit row 1 is the one reported as Miles.
        Phone.Item("odoUnit", 1);
        Phone.Type("odoReading", "45678");

        Assert.Contains("The vehicle mileage has been updated.", Phone.Tap("signButtonInModal"));
        Steps.Until(() => Server.Store.ReportsFor("MI26LES").Count > 0);
        var report = Assert.Single(Server.Store.ReportsFor("MI26LES"));
        Assert.Equal("ReportOdometer", report.Name.LocalName);
        Assert.Equal("Mileage", (string)report.Element("Type"));
        Assert.Equal("45678", (string)report.Element("OdometerReading"));
        Assert.Equal("Miles", (string)report.Element("Unit"));
        Assert.StartsWith("2026-11-02T", (string)report.Element("ReportDate"));
        Assert.Equal("alex", (string)report.Element("UserName"));
        Assert.Contains("== HomeActivity", Phone.Back());
    }

    [Fact]
    public void UnreadableTypedDateIsTakenAsNow()
    {
        LogIn();
        Phone.Item("appMenuItemList", 2);
        Phone.Type("searchRegNumber", "DT 1");
        // A typed date that does not parse is still accepted, and the report is dated today.
        Phone.Type("dateDisplay", "not a date");
        Phone.Tap("submitButton");
        Phone.Type("odoReading", "100");
        Phone.Tap("signButtonInModal");
        Steps.Until(() => Server.Store.ReportsFor("DT1").Count > 0);
        Assert.Equal(DateTime.Today, DateTime.Parse((string)Assert.Single(Server.Store.ReportsFor("DT1")).Element("ReportDate")).Date);
    }

    [Fact]
    public void EmptyRegistrationDateOrReadingIsRefused()
    {
        LogIn();
        Phone.Item("appMenuItemList", 2);
        // Without a registration the form refuses, and with the date cleared it refuses again. OK
        // on the date picker fills in a date and lets the form through.
        Assert.Contains("Please enter a registration number and a date.", Phone.Tap("submitButton"));
        Phone.Button("OK");
        Phone.Type("searchRegNumber", "NO 1");
        Phone.Type("dateDisplay", "");
        Assert.Contains("Please enter a registration number and a date.", Phone.Tap("submitButton"));
        Phone.Button("OK");
        Phone.Tap("dateButton");
        Phone.Button("OK");
        Assert.Contains("== UpdateVehicleMileageActivity", Phone.Tap("submitButton"));

        // An empty reading is refused, Close keeps the reading screen, and nothing is uploaded for
        // NO1.
        Assert.Contains("Please enter the odometer reading", Phone.Tap("signButtonInModal"));
        Assert.Contains("== UpdateVehicleMileageActivity", Phone.Button("Close"));
        Assert.Empty(Server.Store.ReportsFor("NO1"));
    }

    [Fact]
    public void HomeBackAndLogoutLeaveTheMileageScreens()
    {
        LogIn();
        Phone.Item("appMenuItemList", 2);
        // Home asks for confirmation, and Yes returns to the home screen.
        Phone.Tap("homeButton");
        Assert.Contains("== HomeActivity", Phone.Button("Yes"));
        ToReading("HB1");
        // On the reading screen, Cancel in the Back dialog stays, and OK goes back to the
        // registration screen.
        Phone.Tap("Backbutton");
        Assert.Contains("== UpdateVehicleMileageActivity", Phone.Button("Cancel"));
        Phone.Tap("Backbutton");
        Assert.Contains("== SendMileageUpdateActivity", Phone.Button("OK"));
        Phone.Tap("submitButton");
        Phone.Type("odoReading", "10");
        // The two screens are joined, so the assertion finds home whichever tap produced it.
        Assert.Contains("== HomeActivity", Phone.Tap("signButtonInModal") + Phone.Tap("home_header_back_btn"));
        ToReading("HB1");
        Phone.Type("odoReading", "20");
        Phone.Tap("signButtonInModal");
        // Logout after a sent update asks first: Stay keeps the updated screen, and Leave goes to
        // login.
        Phone.Tap("logout_header_back_btn");
        Assert.Contains("== UpdatedVehicleMileageActivity", Phone.Button("Stay"));
        Phone.Tap("logout_header_back_btn");
        Assert.Contains("== LoginActivity", Phone.Button("Leave"));
    }
}
