// Stand-in for the phone's sensors and radios: GPS fixes, the network state and the barcode camera, fed by the device.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Locations;
using Android.Net;
using SkiaSharp;
namespace AndroidStandIn
{
    public static class Inputs
    {
        public static LocationManager Location { get; } = new LocationManager();
        public static ConnectivityManager Connectivity { get; } = new ConnectivityManager();

        // A fix reaches every registered listener on the UI thread.
        public static void Gps(double lat, double lon) => Location.Deliver(new Location { Latitude = lat, Longitude = lon });

        // wifi | data | off, then the CONNECTIVITY_CHANGE broadcast. Off, the app's HTTP requests reach no server.
        public static void Network(string state)
        {
            if (!(System.Net.Http.HttpClient.DefaultProxy is Radio)) System.Net.WebRequest.DefaultWebProxy = System.Net.Http.HttpClient.DefaultProxy = new Radio();
            Connectivity.Active = state switch
            {
                "wifi" => new NetworkInfo(ConnectivityType.Wifi),
                "data" => new NetworkInfo(ConnectivityType.Mobile),
                "off" => null,
                _ => throw new ArgumentException("network wifi|data|off")
            };
            DeviceState.Application?.SendBroadcast(new Android.Content.Intent("android.net.conn.CONNECTIVITY_CHANGE"));
        }

        // With no network the app's requests go to a closed port (the connection is refused), as a phone without a radio fails them.
        sealed class Radio : System.Net.IWebProxy
        {
            public System.Net.ICredentials Credentials { get; set; }
            public System.Uri GetProxy(System.Uri destination) => new System.Uri("http://127.0.0.1:9");
            public bool IsBypassed(System.Uri host) => Connectivity.Active != null || !UiThread.InApp.Value;
        }

        // The camera of the shown barcode reader sees the picture: false when it holds no code (or the reader has stopped detecting).
        public static bool Scan(string imageFile)
        {
            var codes = Decode(imageFile);
            if (codes.Length == 0) return false;
            return UiThread.Invoke(() =>
            {
                var reader = ShownReader() ?? throw new InvalidOperationException("no barcode reader is shown");
                return reader.Detect(codes);
            });
        }

        static string[] Decode(string imageFile)
        {
            using var bmp = SKBitmap.Decode(imageFile) ?? throw new ArgumentException("not a picture: " + imageFile);
            using var rgba = bmp.Copy(SKColorType.Rgba8888) ?? throw new ArgumentException("not a picture: " + imageFile);
            var source = new ZXing.RGBLuminanceSource(rgba.Bytes, rgba.Width, rgba.Height, ZXing.RGBLuminanceSource.BitmapFormat.RGBA32);
            var reader = new ZXing.BarcodeReaderGeneric { AutoRotate = true };
            reader.Options.TryHarder = true;
            return reader.DecodeMultiple(source)?.Select(r => r.Text).ToArray() ?? new string[0];
        }

        static ZXing.Net.Maui.Controls.CameraBarcodeReaderView ShownReader()
        {
            var root = DeviceState.TopDialog == null ? DeviceState.TopActivity?.Win.Content : null;
            var stack = new Stack<Android.Views.View>();
            if (root != null) stack.Push(root);
            while (stack.Count > 0)
            {
                var v = stack.Pop();
                if (v.Visibility != Android.Views.ViewStates.Visible) continue;
                if (v is MauiView m && m.Element is ZXing.Net.Maui.Controls.CameraBarcodeReaderView r) return r;
                if (v is Android.Views.ViewGroup g) foreach (var c in g.StandInChildren) stack.Push(c);
            }
            return null;
        }
    }
}
