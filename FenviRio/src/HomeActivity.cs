/*
 * Hosts the main menu fragment and asks for camera, location, and storage or media permissions
 * when it is created. At each start it begins or stops location tracking, depending on the stored
 * location flag. Back press asks the user to confirm logout before leaving. Each resume checks the
 * login state in shared preferences and returns to LoginActivity if the user is not logged in.
 * Tracking is stopped through the base activity's CancelTracking flag.
 */
using System;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.Core.App;
using ObviLio.Utilities;

namespace FenviRio
{
    [Activity(Label = "SELRALIN GALMEREX", WindowSoftInputMode = SoftInput.AdjustResize, LaunchMode = LaunchMode.SingleTop, Theme = "@style/MyTheme", Icon = "@drawable/ic_launcher", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.KeyboardHidden )]
    public class HomeActivity : BaseGalmerexFragmentActivity
    {
        private const int intervalInMinutes = 1;

		/// <summary>
		/// This class never assigns any of these request codes, so each one stays 0.
		/// </summary>
		public int REQUEST_LOCATION { get; private set; }
        public int REQUEST_STORAGE { get; private set; }
        public int REQUEST_CAMERA { get; private set; }
        protected override void OnCreate(Bundle savedInstanceState)
        {
            this.RequestWindowFeature(WindowFeatures.NoTitle);
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.home);

            AndroidX.Fragment.App.Fragment menuFragment = new Fragments.AppMenuItemsFragment();
            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.fragmentContainer, menuFragment).Commit();

            string[] permissions = null;
            // From Android 13 (Tiramisu) onward, the media-images permission takes the place of
            // the read and write external storage permissions in the request.
            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu)
            {
                permissions = new string[] { Manifest.Permission.Camera, Manifest.Permission.AccessFineLocation, Manifest.Permission.ReadMediaImages };
            }
            else
            {
                permissions = new string[] { Manifest.Permission.Camera, Manifest.Permission.AccessFineLocation, Manifest.Permission.ReadExternalStorage, Manifest.Permission.WriteExternalStorage };
            }
            ActivityCompat.RequestPermissions(this, permissions, REQUEST_STORAGE);
        }

        public override void OnBackPressed()
        {
            string no = this.Resources.GetString(Resource.String.btn_no);
            string yes = this.Resources.GetString(Resource.String.btn_Yes);
            string logOutDialogMsg = this.Resources.GetString(Resource.String.logout_dialog_message);
            string logOutDialogTitle = this.Resources.GetString(Resource.String.logout_dialog_title);

            new AlertDialog.Builder(this)
                .SetIcon(Resource.Drawable.ic_logo)
                    .SetNeutralButton(yes, (s, ea) =>
                    {
                        // Only the Yes button logs out, after which the default back handling
                        // leaves the screen; No dismisses the dialog and keeps the user here.
                        Classes.GALMEREXSettings.LogOutUser(SharedPreferences);
                        base.OnBackPressed();
                    })
                    .SetNegativeButton(no, (s, ea) => { })
                    .SetMessage(logOutDialogMsg)
                    .SetTitle(logOutDialogTitle)
                    .Show();
        }

        protected override async void OnResume()
        {
            base.OnResume();

            Task<Task<bool>> isLoggedIn = Task.Factory.StartNew(() => Classes.GALMEREXSettings.IsUserLoggedIn(SharedPreferences));
            bool loggedIn = (await isLoggedIn).Result;
            if (!loggedIn)
            {
                NavUtils.NavigateUpTo(this, new Intent(this, typeof(LoginActivity)));
            }
		}

		protected override void OnStart()
		{
			base.OnStart();

            // The flag defaults to true, so tracking starts unless false has been stored for it.
            if (SharedPreferences.GetBoolean("PREF_LOCATION_ALLOWED", true) == false)
            {
                StopLocationTracking();
            }
            else
            {
                StartTrackingLocation();
            }
		}

		private void StartTrackingLocation()
		{
			// Starts the base class's location manager with 60000 and false, then stops again
			// straight away if ObviLioSettings marks tracking as cancelled. LoginActivity resets
			// that flag to false on each of its resumes.
			InitializeLocationManager(60000, false);

			if (ObviLioSettings.IsLocationCancelled) // if location tracking is cancelled then stop the service.
			{
				StopLocationTracking();
			}
		}

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Finish();
            StopLocationTracking();
        }

        /// <summary>
        /// Stopping consists only of setting CancelTracking to true; nothing in this class sets it
        /// back to false.
        /// </summary>
        private void StopLocationTracking()
		{
			CancelTracking = true;
		}


	}
}
