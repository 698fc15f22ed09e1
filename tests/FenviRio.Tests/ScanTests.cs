/*
 * Checks that each registration field reached from the home menu can be filled by scanning a QR
 * code. Picture renders the text as a QR image file, and Phone.Scan feeds that file to the open
 * scanner.
 */
using System.Runtime.InteropServices;
using SkiaSharp;
using Xunit;
using ZXing;

namespace FenviRio.Tests;

public class ScanTests : AppTest
{
    public ScanTests(ServerFixture server) : base(server) { }

    // A picture of a QR code holding text.
    string Picture(string text)
    {
        // ZXing draws a 300 x 300 QR code as raw pixels, which are copied as they are into a BGRA
        // bitmap and saved as a PNG named after the text.
        var data = new BarcodeWriterPixelData { Format = BarcodeFormat.QR_CODE, Options = new() { Width = 300, Height = 300 } }.Write(text);
        using var bmp = new SKBitmap(new SKImageInfo(data.Width, data.Height, SKColorType.Bgra8888));
        Marshal.Copy(data.Pixels, 0, bmp.GetPixels(), data.Pixels.Length);
        string file = Path.Combine(Data, text + ".png");
        using (var f = File.Create(file)) bmp.Encode(f, SKEncodedImageFormat.Png, 100);
        return file;
    }

    [Theory]
    [InlineData(0, "barcode_btn", "pre_use_vehicle_reg_Input")]
    [InlineData(1, "barcodeScanButton", "searchRegNumber")]
    [InlineData(2, "scannerButton", "searchRegNumber")]
    [InlineData(3, "barcodeScanBox", "reg")]
    public void ScanFillsTheRegistration(int menuRow, string scanButton, string regField)
    {
        LogIn();
        // With one template stored the chooser is skipped.
        if (Phone.Item("appMenuItemList", menuRow).Contains("templatesListView")) Phone.Item("templatesListView", 0);

        // The scanner opens with the torch off, and the flash button changes its icon.
        Assert.Contains("scanner CameraBarcodeReaderView camera torch=off", Phone.Tap(scanButton));
        Assert.Contains("flashButton ImageButton image=flash_on.svg", Phone.Tap("flashButton"));

        string screen = Phone.Scan(Picture("SC12 ANX"));
        Assert.Contains(regField + " EditText \"SC12 ANX\"", screen);
        // After the scan the field holds the text, a toast repeats it, and the scanner view is
        // closed.
        Assert.Matches("toast: .*: SC12 ANX", screen);
        Assert.DoesNotContain("CameraBarcodeReaderView", screen);
    }
}
