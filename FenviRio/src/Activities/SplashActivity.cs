/*
 * Launcher activity that shows the login layout as a splash, then on a background thread waits
 * three seconds and routes the user. It opens HomeActivity when GALMEREXSettings.IsUserLoggedIn
 * accepts the app's private preferences, and LoginActivity otherwise. Both routes start the next
 * activity and finish the splash on the UI thread.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using ObviLio.Utilities;
using ObviLio.SyncManager;
using System;
using System.Threading;
using Android.Views;
using Microsoft.Maui;
using FenviRio.Classes;

namespace FenviRio.Activities
{
	[Activity(Label = "SELRALIN GALMEREX", Theme = "@style/MyTheme", Icon = "@drawable/ic_launcher", MainLauncher = true, LaunchMode = LaunchMode.SingleTop,
		ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation | ConfigChanges.ScreenSize,
		WindowSoftInputMode = SoftInput.AdjustResize)]
	public class SplashActivity :
		Activity
	{
		private ISharedPreferences _preference;
		protected override void OnCreate(Bundle bundle)
        {
			base.OnCreate(bundle);
			RequestWindowFeature(WindowFeatures.NoTitle);
			SetContentView(Resource.Layout.activity_Login);

 			StartSELRALINActivity();
		}

        private void StartSELRALINActivity()
        {
			// The preferences are opened once, under ObviLioSettings.APP_NAME in private mode, and
			// kept in the field for later calls.
			if (_preference == null)
			{
				_preference = this.ApplicationContext.GetSharedPreferences(ObviLioSettings.APP_NAME, FileCreationMode.Private);
			}

			Thread thread = new Thread(async () =>
			{
				// The splash shows for 3 seconds before routing starts; the wait is off the UI thread.
				Thread.Sleep(3000);
                if (await Task.Factory.StartNew(() =>
                {
                    return GALMEREXSettings.IsUserLoggedIn(_preference);
                }).Result)
                {
                    // Reading the Instance property and discarding it makes its getter run before
                    // the home screen opens.
                    _ = GALMEREXSyncManager.Instance;
                    // StartActivity and Finish go through RunOnUiThread because this code runs on
                    // the worker thread; Finish removes the splash so Back does not return to it.
                    RunOnUiThread(() =>
                    {
                        this.StartActivity(new Intent(this, typeof(HomeActivity)));
                        Finish();
                    });
				}
                else
                {
                    RunOnUiThread(() =>
						{
							this.StartActivity(new Intent(this, typeof(LoginActivity)));
							Finish();
						}
                   );
                }
			});
			thread.Start();
		}
	}
}
