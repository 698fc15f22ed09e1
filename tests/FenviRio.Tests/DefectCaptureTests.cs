/*
 * Drives the pre-use check's defect screens end to end through the phone and then reads what the
 * server received. Each test logs in and starts a check through Start, then answers items. Most
 * tests finish with ToDeclaration and Submit, after which Issue and Png pull one item's defect and
 * its picture out of the stored report XML. Photo writes JPEG files into the test's data folder
 * for the camera to return, and Dark lets the sketch test compare pixels. Screens are asserted as
 * the text that each Phone call returns.
 */
using System.Runtime.InteropServices;
using System.Xml.Linq;
using SkiaSharp;
using Xunit;

namespace FenviRio.Tests;

public class DefectCaptureTests : AppTest
{
    /// <summary>
    /// Id of the list of check items; the tests pick rows in it by index.
    /// </summary>
    const string List = "preusecheckitemsListView";

    public DefectCaptureTests(ServerFixture server) : base(server) { }

    /// <summary>
    /// Logs in, opens the first home menu row, picks the template row at index template and starts
    /// a check for reg; returns the first item screen.
    /// </summary>
    string Start(string reg, int template = 0)
    {
        LogIn();
        Phone.Item("appMenuItemList", 0);
        Phone.Item("templatesListView", template);
        Phone.Type("pre_use_vehicle_reg_Input", reg);
        return Phone.Tap("pre_use_start_btn");
    }

    // A camera picture (noise, so its PNG is about 4 bytes a pixel) with an EXIF orientation.
    string Photo(int w, int h, byte orientation = 1)
    {
        // The bitmap is opaque RGBA, so every pixel takes four random bytes. Seeding Random with w
        // gives the same noise for a given size, so repeated calls for one size write identical
        // files under the same name.
        using var bmp = new SKBitmap(new SKImageInfo(w, h, SKColorType.Rgba8888, SKAlphaType.Opaque));
        var px = new byte[w * h * 4];
        new Random(w).NextBytes(px);
        Marshal.Copy(px, 0, bmp.GetPixels(), px.Length);
        var jpg = bmp.Encode(SKEncodedImageFormat.Jpeg, 95).ToArray();
        byte[] exif = [0xFF, 0xE1, 0, 34, .. "Exif\0\0"u8, 0x4D, 0x4D, 0, 42, 0, 0, 0, 8, 0, 1, 0x01, 0x12, 0, 3, 0, 0, 0, 1, 0, orientation, 0, 0, 0, 0, 0, 0];
        string file = Path.Combine(Data, $"photo{w}x{h}.jpg");
        // The segment goes right after the first two bytes, the JPEG start marker, so it comes
        // before the encoder's own segments; the orientation argument is the only byte in it that
        // varies.
        File.WriteAllBytes(file, [.. jpg[..2], .. exif, .. jpg[2..]]);
        return file;
    }

    /// <summary>
    /// Taps the capture button, hands the camera file and returns the screen once the picture comes
    /// back.
    /// </summary>
    string TakePhoto(string file)
    {
        Phone.Tap("captureDefectButton");
        return Phone.Camera(file);
    }

    // Check all, mileage, then the declaration screen.
    string ToDeclaration()
    {
        Phone.Tap("btnCheckAll");
        Phone.Tap("continueBtn");
        Phone.Type("odoReading", "12345");
        return Phone.Tap("signGALMEREXBtn");
    }

    /// <summary>
    /// Taps the declaration button named by declaration, draws both signatures and names the second
    /// signer, then asserts the final screen. Returns the one report the server holds for reg;
    /// Single fails the test if the check arrived twice or not at all.
    /// </summary>
    XElement Submit(string reg, string declaration)
    {
        Phone.Tap(declaration);
        Phone.Draw("SignatureLayout", (100, 100), (300, 200));
        Phone.Type("SecondSigName", "Sam Supervisor");
        Phone.Draw("SigLayout2", (100, 100), (300, 200));
        Assert.Contains("FinalPreUseCheckActivity", Phone.Tap("SubmitReportButton"));
        return Server.Store.ReportsFor(reg).Single();
    }

    /// <summary>
    /// Finds the report item whose Title equals title and returns its single ReportIssue; Single
    /// throws when no item matches or the item has zero or several issues.
    /// </summary>
    static XElement Issue(XElement report, string title) =>
        report.Descendants("ReportItem").Single(i => (string)i.Element("Title") == title).Descendants("ReportIssue").Single();

    /// <summary>
    /// Decodes the issue's base64 Photo element into a bitmap, which the caller disposes.
    /// </summary>
    static SKBitmap Png(XElement issue) => SKBitmap.Decode(Convert.FromBase64String((string)issue.Element("Photo")));

    /// <summary>
    /// A pixel counts as dark when its red channel is below 100, so drawn strokes and outlines pass
    /// and a white background does not.
    /// </summary>
    static bool Dark(SKBitmap b, int x, int y) => b.GetPixel(x, y).Red < 100;

    [Fact]
    public void FailedItemTakesDescriptionSafetyFlagAndTurnedPhotoToTheReport()
    {
        Start("DF01AAA");
        // In template 0, Q1 Tyres opens the capture screen with the safety box ticked and locked.
        string screen = Phone.Tap("failButton");
        Assert.Contains("questionInfoLabel TextView \"[ Q1]:  Tyres\"", screen);
        Assert.Contains("SafetyRelated CheckBox \"Safety related\" enabled=false checked=true", screen);
        // Saving without a description is refused with a dialog that OK closes.
        Assert.Contains("Please enter a description of the defect.", Phone.Tap("saveDefectButton"));
        Phone.Button("OK");
        Phone.Type("defectDetails", "Cut in the front left tyre");
        // The 400 x 200 photo with orientation 6 shows turned, as 200 x 400, and the report's
        // picture keeps that turned size.
        Assert.Contains("imageView ImageView image=bitmap 200x400", TakePhoto(Photo(400, 200, 6)));
        Assert.Contains("image=pre_use_check_cross", Phone.Tap("saveDefectButton"));

        // A safety-related fail disables Roadworthy, so this check is submitted as unroadworthy.
        Assert.Contains("RoadWorthyButton Button \"Roadworthy\" enabled=false", ToDeclaration());
        var issue = Issue(Submit("DF01AAA", "UnRoadWorthyButton"), "Tyres");
        Assert.Equal("Cut in the front left tyre", (string)issue.Element("Description"));
        Assert.Equal("true", (string)issue.Element("SafetyRelated"));
        using var photo = Png(issue);
        Assert.Equal((200, 400), (photo.Width, photo.Height));
    }

    [Fact]
    public void VehicleItemSketchIsDrawnOverTheTemplatePicture()
    {
        Start("DF02BBB");
        // Row 3 is the vehicle item and opens a 1030 x 515 drawing view; the stroke runs along y =
        // 250 from x = 500 to x = 900.
        Assert.Contains("CaptureVehicleView 1030x515", Phone.Item(List, 3));
        Phone.Draw("CaptureVehicleView", (500, 250), (700, 250), (900, 250));
        Assert.Matches("Bodywork\"\\s+imageTag ImageView\\s+- ImageButton image=pre_use_check_cross", Phone.Tap("saveButton"));

        ToDeclaration();
        var issue = Issue(Submit("DF02BBB", "RoadWorthyButton"), "Bodywork");
        Assert.Equal("Vehicle Image", (string)issue.Element("Description"));
        using var sketch = Png(issue);
        Assert.Equal((1030, 515), (sketch.Width, sketch.Height));
        // Points 600 and 850 lie on the stroke, so both must be dark in the saved sketch.
        Assert.True(Dark(sketch, 600, 250) && Dark(sketch, 850, 250));
        using var seed = SKBitmap.Decode(Convert.FromBase64String(Server.Store.DefaultPicture(101)));
        // Nearest sampling scales the template picture to the sketch size, so the same x, y means
        // the same spot in both images.
        using var picture = seed.Resize(new SKSizeI(1030, 515), new SKSamplingOptions(SKFilterMode.Nearest));
        int lines = 0, kept = 0;
        // Samples every third pixel each way, 344 x 172 points. A point dark in the template
        // counts in lines, and also in kept when the sketch is dark there too. With lines = 1000,
        // kept must exceed 900, so at least nine in ten template strokes must survive under the
        // sketch.
        for (int y = 0; y < 515; y += 3)
            for (int x = 0; x < 1030; x += 3)
                if (Dark(picture, x, y)) { lines++; if (Dark(sketch, x, y)) kept++; }
        Assert.True(lines > 500 && kept > lines * 9 / 10, $"{kept} of {lines}");
    }

    [Fact]
    public void ExpandedFailedRowEditsViewsAndDeletesItsDefect()
    {
        Start("DF03CCC");
        Phone.Tap("failButton");
        Phone.Type("defectDetails", "Cut");
        TakePhoto(Photo(400, 200));
        Phone.Tap("saveDefectButton");
        // Picking row 0 shows the saved defect's text and a photo thumbnail in the row.
        string row = Phone.Item(List, 0);
        Assert.Contains("defectDescription TextView \"Cut\"", row);
        Assert.Contains("imageDefect ImageButton image=bitmap", row);

        // Edit opens a text box holding the current text, and Save writes the new text back into
        // the row.
        Assert.Contains("editTextContent EditText \"Cut\"", Phone.Tap("labelDefectTextEdit"));
        Phone.Type("editTextContent", "Deep cut");
        Assert.Contains("defectDescription TextView \"Deep cut\"", Phone.Tap("buttonSave"));
        // The viewer shows the picture at 400 x 200, because orientation 1 leaves it unturned.
        Assert.Contains("imageViewPhoto ImageView image=bitmap 400x200", Phone.Tap("labelDefectPhotoView"));
        Phone.Tap("buttonCancel");
        // Deleting the photo keeps the description; deleting the text afterwards removes the
        // defect from the row.
        row = Phone.Tap("labelDefectPhotoDelete");
        Assert.DoesNotContain("imageDefect", row);
        Assert.Contains("defectDescription TextView \"Deep cut\"", row);
        Assert.DoesNotContain("defectDescription", Phone.Tap("labelDefectTextDelete"));
    }

    [Fact]
    public void PhotoOverTheAllowanceIsRefusedUntilAnotherIsDeleted()
    {
        // This one 1000 x 480 file is used for every capture. At about 4 bytes a pixel its PNG
        // comes to roughly 1.9 MB, so one copy fits the 3 MB allowance and a second does not.
        string big = Photo(1000, 480);
        Start("DF04DDD");
        Phone.Tap("failButton");
        Phone.Type("defectDetails", "Worn");
        TakePhoto(big);
        Phone.Tap("saveDefectButton");
        Phone.Tap("failButton");
        Phone.Type("defectDetails", "Dim");
        // The first item's photo still counts against the allowance, so the second photo is
        // refused and this defect is saved with its text only.
        Assert.Contains("The photo is too large (3 MB maximum).", TakePhoto(big));
        Phone.Button("OK");
        Phone.Tap("saveDefectButton");

        // Deleting row 0's photo frees the allowance. Failing row 1 again shows its saved text and
        // now takes the same photo.
        Phone.Item(List, 0);
        Phone.Tap("labelDefectPhotoDelete");
        Phone.Item(List, 1);
        Assert.Contains("defectDetails EditText \"Dim\"", Phone.Tap("failButton"));
        Assert.Contains("imageView ImageView image=bitmap 1000x480", TakePhoto(big));
    }

    [Fact]
    public void CancelAndBackRevertTheItemAndSafetyBoxFollowsTheItem()
    {
        // Template 1 is used here; the safety box on its failed item shows unticked.
        Start("DF05EEE", 1);
        Phone.Tap("failButton");
        Phone.Type("defectDetails", "Soft pedal");
        // Cancel asks whether to abandon changes, and OK leaves the item without a fail cross.
        Assert.Contains("Abandon Changes", Phone.Tap("cancelButton"));
        Assert.DoesNotContain("pre_use_check_cross", Phone.Button("OK"));

        Assert.Contains("SafetyRelated CheckBox \"Safety related\" checked=false", Phone.Tap("failButton"));
        // Back asks the same question and reverts the item in the same way.
        Assert.Contains("Abandon Changes", Phone.Back());
        Assert.DoesNotContain("pre_use_check_cross", Phone.Button("OK"));

        // This time the capture screen shows no safety box, and Back followed by OK again leaves
        // the item unfailed.
        Assert.DoesNotContain("SafetyRelated", Phone.Tap("failButton"));
        Phone.Back();
        Assert.DoesNotContain("pre_use_check_cross", Phone.Button("OK"));
    }

    [Fact]
    public void FailOnTheItemBeforeTheVehicleItemKeepsItsDefect()
    {
        Start("DF06FFF");
        // Two passes move the selection to the third item, the one just before the vehicle item;
        // failing it opens the capture screen, not the drawing.
        Phone.Tap("passButton");
        Phone.Tap("passButton");
        Assert.Contains("== CaptureDefectActivity", Phone.Tap("failButton"));
        Phone.Type("defectDetails", "Leak");
        // After saving, Bodywork keeps the question icon, and row 2 keeps both its cross and the
        // Leak description.
        Assert.Matches("Bodywork\"\\s+- ImageButton image=around_circled_interface_question_icon", Phone.Tap("saveDefectButton"));
        Assert.Matches("Tail lift\"\\s+- ImageButton image=pre_use_check_cross(.|\\n)*defectDescription TextView \"Leak\"", Phone.Item(List, 2));
    }
}
