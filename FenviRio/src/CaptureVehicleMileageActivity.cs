/*
 * Collects a vehicle's odometer reading and unit for a pre-use check. It stores them, with the
 * last saved location, in a `PreUseCheckUserForm` shared through `GlobalCache`, then opens
 * `FinalDeclarationAndSignatureActivity`. `OnCreate` builds the unit spinner and pre-fills both
 * inputs from any cached form. The sign button checks the inputs, writes them into the form and
 * moves on. The home, logout and back actions each ask for confirmation in a dialog first, and
 * `OnResume` sends the user to login if no one is logged in.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using FenviRio.Classes;
using System;
using System.Threading.Tasks;
using AndroidX.Core.App;
using ObviLio.Utilities;
using ObviLio.Data;
using ObviLio.Cache;
using ObviLio.Operational_Data;

namespace FenviRio
{
	/// <summary>
	/// Because of `ConfigurationChanges`, rotation, screen-size and keyboard changes don't recreate
	/// the activity, so the typed reading and the fields are kept. With `SingleTop`, a new launch
	/// reuses an instance already at the top of the stack instead of stacking a second one.
	/// </summary>
	[Activity(Label = "SELRALIN GALMEREX", ParentActivity = typeof(CompleteNewPreUseCheckItemsActivity), LaunchMode = Android.Content.PM.LaunchMode.SingleTop, WindowSoftInputMode = Android.Views.SoftInput.AdjustResize, Icon = "@drawable/ic_launcher", Theme = "@style/MyTheme", ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize | global::Android.Content.PM.ConfigChanges.KeyboardHidden)]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "FenviRio.CompleteNewPreUseCheckItemsActivity")]
	public class CaptureVehicleMileageActivity : BaseGalmerexFragmentActivity
	{
        string Tag = "CaptureVehicleMileageActivity";
        private EditText odoReading;
		private Spinner odoUnit;
        /// <summary>
        /// Set in `OnCreate`, or re-resolved in `SignButtonOnClick` if still null. This screen
        /// writes the reading, unit and location into it, but it is not the sole owner of that
        /// object.
        /// </summary>
        private PreUseCheckUserForm preUseCheckUserForm = null;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			// Android requires window features to be requested before `SetContentView`, which is
			// why this line comes first.
			RequestWindowFeature(WindowFeatures.NoTitle);
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.PreUseCheckEnterOdometerReadingView);

			odoReading = FindViewById<EditText>(Resource.Id.odoReading);
			odoUnit = FindViewById<Spinner>(Resource.Id.odoUnit);

			// The spinner's entries are the `ObviLioSettings.odoMeterUnits` strings.
			// `SignButtonOnClick` later parses the selected string as a `Units` member name.
			ArrayAdapter<string> typeAdapter = new ArrayAdapter<string>(this,Android.Resource.Layout.SimpleSpinnerDropDownItem, ObviLioSettings.odoMeterUnits);

			odoUnit.Adapter = typeAdapter;

			Button signButton = FindViewById<Button>(Resource.Id.signGALMEREXBtn);
			Button homeButton = FindViewById<Button>(Resource.Id.homeBtn);
			Button logoutButton = FindViewById<Button>(Resource.Id.logoutBtn);
			Button backButton = FindViewById<Button>(Resource.Id.backBtn);

			signButton.Click += SignButtonOnClick;
			homeButton.Click += homeButton_Click;
			logoutButton.Click += logoutButton_Click;
			backButton.Click += backButton_Click;

            try
            {
                // Pre-filling from the cached form shows the values entered earlier when the user
                // comes back to this screen.
                preUseCheckUserForm = GlobalCache.Resolve<PreUseCheckUserForm>();
                if (preUseCheckUserForm != null)
                {
                    odoReading.Text = preUseCheckUserForm.OdometerReading;
                    if (preUseCheckUserForm.Unit != null)
                    {
                        // The stored Units value is used directly as the spinner position. This
                        // only picks the right entry while ObviLioSettings.odoMeterUnits lists
                        // units in the same order as the Units enum values.
                        int pos = (int)preUseCheckUserForm.Unit;
                        odoUnit.SetSelection(pos);
                    }
                }
            }
            catch (SystemException e)
            {
                // Every button handler is attached before this block, so the screen still works
                // after a failure here, just without pre-filled values.
                Console.Write(e);
                return;
            }
        }
		
		/// <summary>
		/// Confirming with OK calls `Finish`, which closes this screen and returns to the previous
		/// activity on the stack.
		/// </summary>
		private void backButton_Click(object sender, System.EventArgs e)
		{
			string NeutralButtonTxt = Resources.GetString(Resource.String.dialog_alert_btn_ok);
			string NegativeButtonTxt = Resources.GetString(Resource.String.dialog_alert_cancel);
			string dialogMessage = Resources.GetString(Resource.String.navigateUpPreUseGalmerex);
			string dialogTitle = Resources.GetString(Resource.String.dialog_default_title);

			// The neutral button (OK) carries the leaving action and the negative button (Cancel)
			// only dismisses. The same layout is used in every dialog here.
			new AlertDialog.Builder(this)
				.SetIcon(Resource.Drawable.alert)
				.SetNeutralButton(NeutralButtonTxt, (s, ea) =>
				{
					Finish();
					return;
				}
				)
				.SetNegativeButton(NegativeButtonTxt, (s, ea) =>
				{
					return;
				}
				)
				.SetMessage(dialogMessage)
				.SetTitle(dialogTitle)
				.Show();
		}

		private void logoutButton_Click(object sender, System.EventArgs e)
		{
			LogoutAlert();
		}

		private void LogoutAlert()
		{
			string NeutralButtonTxt = Resources.GetString(Resource.String.dialog_alert_btn_ok);
			string NegativeButtonTxt = Resources.GetString(Resource.String.dialog_alert_cancel);
			string dialogMessage = Resources.GetString(Resource.String.logoutMessage);
			string dialogTitle = Resources.GetString(Resource.String.login_alert_dialog_title);

			new AlertDialog.Builder(this)
				.SetIcon(Resource.Drawable.alert)
				.SetNeutralButton(NeutralButtonTxt, (s, ea) =>
				{
					// The user is logged out before navigating, so the login screen opens with the
					// session already cleared.
					GALMEREXSettings.LogOutUser(SharedPreferences);
					NavUtils.NavigateUpTo(this, new Intent(this, typeof(LoginActivity)));
				}
				)
				.SetNegativeButton(NegativeButtonTxt, (s, ea) =>
				{
					return;
				}
				)
				.SetMessage(dialogMessage)
				.SetTitle(dialogTitle)
				.Show();
		}

		private void homeButton_Click(object sender, System.EventArgs e)
		{
			string NeutralButtonTxt = Resources.GetString(Resource.String.dialog_alert_btn_ok);
			string NegativeButtonTxt = Resources.GetString(Resource.String.dialog_alert_cancel);
			string dialogMessage = Resources.GetString(Resource.String.goHomeMessage);
			string dialogTitle = Resources.GetString(Resource.String.home_alert_dialog_title);

			new AlertDialog.Builder(this)
				.SetIcon(Resource.Drawable.alert)
				.SetNeutralButton(NeutralButtonTxt, (s, ea) =>
				{
					// Goes up the stack to `HomeActivity`, closing the activities in between.
					NavUtils.NavigateUpTo(this, new Intent(this, typeof(HomeActivity)));
				}
				)
				.SetNegativeButton(NegativeButtonTxt, (s, ea) =>
				{
					return;
				}
				)
				.SetMessage(dialogMessage)
				.SetTitle(dialogTitle)
				.Show();
		}

		private void SignButtonOnClick(object sender, System.EventArgs eventArgs)
		{
			string NeutralButtonTxt = Resources.GetString(Resource.String.dialog_alert_ok);
			string dialogMessage = Resources.GetString(Resource.String.mileDataValueRequired);
			string dialogTitle = Resources.GetString(Resource.String.mileage_alert_dialog_title);

			try
			{
				// Both inputs must be non-empty. Text of only spaces, or a value such as "0",
				// passes this check. If it fails, only the alert is shown and the user stays on
				// this screen.
				if (odoReading.Text == null || odoReading.Text == "" ||
					odoUnit.SelectedItem.ToString() == null || odoUnit.SelectedItem.ToString() == "")
				{
					new AlertDialog.Builder(this)
					.SetIcon(Resource.Drawable.alert)
					.SetNeutralButton(NeutralButtonTxt, (s, ea) =>
					{
						return;
					}
					)
					.SetMessage(dialogMessage)
					.SetTitle(dialogTitle)
					.Show();
				}
				else
				{
					int value = 0;
					int.TryParse(odoReading.Text, out value);
                    if (preUseCheckUserForm == null)
                    {
                        try
                        {
                            // A second lookup covers the case where `OnCreate` found no form. If
                            // it still can't be resolved, the click does nothing and no navigation
                            // happens.
                            preUseCheckUserForm = GlobalCache.Resolve<PreUseCheckUserForm>();
                        }
                        catch (Exception)
                        { }
                    }
                    if (preUseCheckUserForm != null)
					{
						// Location use defaults to allowed when the preference is unset.
						// Coordinates are copied only when both are non-zero, so a stored pair of
						// (0, 0), or any point with one coordinate exactly 0, is not written to
						// the form.
						if (SharedPreferences != null && SharedPreferences.GetBoolean("PREF_LOCATION_ALLOWED", true) && !ObviLioSettings.IsLocationCancelled)
						{
							float lat = SharedPreferences.GetFloat("PREF_LOCATION_LAT", 0);
							float lon = SharedPreferences.GetFloat("PREF_LOCATION_LONG", 0);
							if (lat != 0 && lon != 0)
							{
								preUseCheckUserForm.Latitude = lat;
								preUseCheckUserForm.Longitude = lon;
							}
						}

						// The reading is stored as the raw text typed in, not as a parsed number.
						preUseCheckUserForm.OdometerReading = odoReading.Text;
                        try
                        {
                            // The parse succeeds only when the spinner text is exactly a `Units`
                            // member name. Otherwise `Unit` becomes null, and `OnCreate` then
                            // leaves the spinner at its default entry.
                            preUseCheckUserForm.Unit = ((Units)Enum.Parse(typeof(Units), odoUnit.SelectedItem.ToString()));
                        }
                        catch
                        {
                            preUseCheckUserForm.Unit = null;
                        }
						
						// The next screen opens only when a form exists and its fields have been
						// filled in above.
						Intent finalDeclarationAndSignatureActivity = new Intent(this, typeof(FinalDeclarationAndSignatureActivity));
						StartActivity(finalDeclarationAndSignatureActivity);
					}
				}
			}
			catch (SystemException e)
			{
				Console.Write(e);
				return;
			}
		}

		protected override async void OnResume()
		{
			base.OnResume();
			// The location manager is started on every resume, before the login check runs, so the
			// location preferences read in `SignButtonOnClick` can be refreshed.
			InitializeLocationManager(1000, true);
			// The login check runs on a thread-pool task so the UI thread is not blocked. If it
			// reports no logged-in user, the app goes up to `LoginActivity`.
			if ((await Task.Factory.StartNew(() => GALMEREXSettings.IsUserLoggedIn(SharedPreferences))).Result == false)
			{
				NavUtils.NavigateUpTo(this, new Intent(this, typeof(LoginActivity)));
				return;
			}
        }

        protected override void OnPause()
        {
            base.OnPause();
        }

        /// <summary>
        /// The hardware back key shows the same confirmation as the on-screen back button, but
        /// choosing OK runs the default back behaviour through `base.OnBackPressed` instead of
        /// `Finish`.
        /// </summary>
        public override void OnBackPressed()
		{
			string NeutralButtonTxt = Resources.GetString(Resource.String.dialog_alert_btn_ok);
			string NegativeButtonTxt = Resources.GetString(Resource.String.dialog_alert_cancel);
			string dialogMessage = Resources.GetString(Resource.String.navigateUpPreUseGalmerex);
			string dialogTitle = Resources.GetString(Resource.String.dialog_default_title);

			new AlertDialog.Builder(this)
				.SetIcon(Resource.Drawable.alert)
				.SetNeutralButton(NeutralButtonTxt, (s, ea) =>
				{
					base.OnBackPressed();
				}
				)
				.SetNegativeButton(NegativeButtonTxt, (s, ea) =>
				{
					return;
				}
				)
				.SetMessage(dialogMessage)
				.SetTitle(dialogTitle)
				.Show();
		}
	}
}
