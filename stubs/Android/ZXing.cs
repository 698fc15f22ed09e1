// Stand-in for ZXing.Net.Maui: the camera barcode reader view (fed by the device's `scan`), its event args and builder hook.
using System;
namespace ZXing.Net.Maui
{
    public class BarcodeResult
    {
        internal BarcodeResult(string value) => Value = value;
        public string Value { get; }
    }
    public class BarcodeDetectionEventArgs : EventArgs
    {
        public BarcodeDetectionEventArgs(BarcodeResult[] results) => Results = results;
        public BarcodeResult[] Results { get; }
    }
}
namespace ZXing.Net.Maui.Controls
{
    public class CameraBarcodeReaderView : Microsoft.Maui.Controls.View
    {
        public bool IsTorchOn { get; set; }
        public bool IsDetecting { get; set; } = true;
        public event EventHandler<ZXing.Net.Maui.BarcodeDetectionEventArgs> BarcodesDetected;
        // What the camera saw: raised only while detecting, as the real reader does.
        internal bool Detect(string[] values)
        {
            if (!IsDetecting) return false;
            BarcodesDetected?.Invoke(this, new ZXing.Net.Maui.BarcodeDetectionEventArgs(Array.ConvertAll(values, v => new ZXing.Net.Maui.BarcodeResult(v))));
            return true;
        }
        internal override string StandInDescribe() => "camera torch=" + (IsTorchOn ? "on" : "off") + (IsDetecting ? "" : " detecting=false");
    }
    public static class AppBuilderExtensions
    {
        public static Microsoft.Maui.Hosting.MauiAppBuilder UseBarcodeReader(this Microsoft.Maui.Hosting.MauiAppBuilder builder)
        {
            builder.Handlers.Add(typeof(CameraBarcodeReaderView));
            return builder;
        }
    }
}
