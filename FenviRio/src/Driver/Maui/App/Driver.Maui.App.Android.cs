/*
 * Builds the MAUI app with compatibility support, embedding into a native host, the ZXing barcode
 * reader and two Open Sans font aliases. MainActivity is a MAUI compatibility activity whose
 * OnCreate only defers to the base implementation.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls.Compatibility.Hosting;
using Microsoft.Maui.Embedding;
using Microsoft.Maui.Hosting;
using ZXing.Net.Maui.Controls;

namespace Driver.Maui.App
{
    public static class MauiProgram
    {
		public static Microsoft.Maui.Hosting.MauiApp CreateMauiApp()
		{
			return Microsoft.Maui.Hosting.MauiApp.CreateBuilder(true)
						  .UseMauiCompatibility()
				.UseMauiEmbedding<Microsoft.Maui.Controls.Application>()
				.UseBarcodeReader()
				.ConfigureFonts(fonts =>
				{
					fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
					fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");
				})
					.Build();
		}
	}

	public class MainActivity : MauiAppCompatActivity
	{
		protected override void OnCreate(Android.OS.Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}
	}
}
