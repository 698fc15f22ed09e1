/*
 * Tests the standalone defect report reached from the home menu's fourth row. It goes from
 * registration and date through description, photo, mileage and signature to the ReportDefect the
 * server stores, and it also checks that an oversized photo is refused. Photo writes random PNGs
 * of a chosen size for the camera to return.
 */
using SkiaSharp;
using Xunit;

namespace FenviRio.Tests;

public class ReportDefectTests : AppTest
{
    public ReportDefectTests(ServerFixture server) : base(server) { }

    /// <summary>
    /// A PNG of w x h random pixels (noise does not compress) in a temp folder.
    /// </summary>
    static string Photo(int w, int h)
    {
        // Fixed seed 7 gives the same pixels for the same size, and OR-ing in 0xFF000000 sets full
        // alpha so every colour is opaque.
        var rnd = new Random(7);
        using var bmp = new SKBitmap(w, h, SKColorType.Rgba8888, SKAlphaType.Opaque);
        bmp.Pixels = Enumerable.Range(0, w * h).Select(_ => new SKColor((uint)rnd.Next() | 0xFF000000)).ToArray();
        // Each call gets a fresh temp subdirectory, so one file never overwrites another.
        string file = Path.Combine(Directory.CreateTempSubdirectory("fenvirio-photo-").FullName, "defect.png");
        using (var f = File.Create(file)) bmp.Encode(f, SKEncodedImageFormat.Png, 100);
        return file;
    }

    [Fact]
    public void DefectIsReportedAndUploaded()
    {
        LogIn();
        Assert.Contains("== ReportDefectActivity", Phone.Item("appMenuItemList", 3));
        Assert.Contains("Please enter the vehicle registration number.", Phone.Tap("startButton"));
        Phone.Button("OK");
        Phone.Tap("dateButton");
        Phone.Type("date", "2026-11-02");
        Phone.Button("OK");
        // The trailing and inner spaces are dropped, so both the screen and the report use
        // AB12CDE.
        Phone.Type("reg", "AB12 CDE ");
        string s = Phone.Tap("startButton");
        Assert.Contains("regNumber TextView \"Report Defect (AB12CDE)\"", s);
        // The reference text stays hidden until the question label is tapped.
        Assert.DoesNotContain("vosaRefText", s);
        Assert.Contains("vosaRefText TextView \"Driver reported defect\"", Phone.Tap("questionIdLabel"));
        // Adding without a description is refused.
        Assert.Contains("Please describe the defect.", Phone.Tap("AddDocumentButton"));
        Phone.Button("OK");
        Phone.Tap("captureDefectButton");
        Assert.Contains("imageView ImageView image=bitmap 64x48", Phone.Camera(Photo(64, 48)));
        Phone.Type("defectDetailEntry", "Cracked nearside mirror");
        Assert.Contains("== CaptureVehicleMileageActivity", Phone.Tap("AddDocumentButton"));
        Phone.Type("odoReading", "48213");
        Phone.Item("odoUnit", 1);
        Phone.Tap("signGALMEREXBtn");
        Phone.Tap("RoadWorthyButton");
        Phone.Draw("SignatureLayout", (100, 100), (300, 200), (500, 120));
        Assert.Contains("== FinalPreUseCheckActivity", Phone.Tap("SubmitReportButton"));

        Steps.Until(() => Server.Store.ReportsFor("AB12CDE").Count > 0);
        var r = Assert.Single(Server.Store.ReportsFor("AB12CDE"));
        Assert.Equal("ReportDefect", r.Name.LocalName);
        Assert.Equal("Defect", (string)r.Element("Type"));
        Assert.StartsWith("2026-11-02", (string)r.Element("ReportDate"));
        Assert.Equal("48213", (string)r.Element("OdometerReading"));
        Assert.Equal("Miles", (string)r.Element("Unit"));
        Assert.Equal("Q1", (string)r.Element("ReferenceId"));
        Assert.NotEmpty((string)r.Element("Signature"));
        var issue = r.Descendants("ReportIssue").Single();
        Assert.Equal("Cracked nearside mirror", (string)issue.Element("Description"));
        // The 64 x 48 photo reaches the report at its full width.
        Assert.Equal(64, SKBitmap.Decode(Convert.FromBase64String((string)issue.Element("Photo"))).Width);
    }

    [Fact]
    public void PhotoOverThreeMegabytesIsRefused()
    {
        LogIn();
        Phone.Item("appMenuItemList", 3);
        Phone.Type("reg", "LM05 XYZ");
        Phone.Tap("startButton");
        Phone.Tap("captureDefectButton");
        // 3000 x 400 random pixels come to about 4.8 MB at 4 bytes a pixel, which is over the 3 MB
        // limit, so the image is refused and no bitmap stays on the screen.
        string s = Phone.Camera(Photo(3000, 400));
        Assert.Contains("Please choose a smaller image", s);
        Phone.Button("OK");
        Assert.DoesNotContain("image=bitmap", Phone.Screen());
    }
}
