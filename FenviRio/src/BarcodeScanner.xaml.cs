/*
 * A camera page reads barcodes and passes the first detected value to subscribers of
 * BarcodeCapturedEvent, while an image button toggles the torch. On detection it turns off both
 * detection and the torch before raising the event.
 */
using ZXing.Net.Maui;
using ZXing.Net.Maui.Controls;

namespace FenviRio
{
    public partial class BarcodeScanner : ContentPage
    {
        public delegate void BarcodeCapturedEventHandler(object sender, BarcodeCapturedEventArgs e);

        public BarcodeScanner()
        {
            InitializeComponent();
        }

        private void scanner_BarcodesDetected(object sender, BarcodeDetectionEventArgs e)
        {
            // Runs before the result is examined, so scanning and the torch are already stopped
            // when subscribers get the value.
            TurnOffTorch();

            // Results may be null or empty, and in that case no event is raised.
            var barcode = e.Results?.FirstOrDefault();

            if (barcode != null)
                BarcodeCapturedEvent?.Invoke(this, new BarcodeCapturedEventArgs(barcode.Value));
        }

        public event BarcodeCapturedEventHandler BarcodeCapturedEvent;

        private void ImageButton_Clicked(object sender, System.EventArgs e)
        {
            scanner.IsTorchOn = !scanner.IsTorchOn;

            // The icon follows the torch state read back after the toggle, not the old value.
            if (scanner.IsTorchOn)
                flashButton.Source = "flash_on.svg";
            else
                flashButton.Source = "flash_off.svg";
        }

        public void TurnOffTorch()
        {

            // Stop the barcode Reader
            scanner.IsDetecting = false;
            scanner.IsTorchOn = false;

        }
    }
}
