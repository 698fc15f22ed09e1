/*
 * Signs a user in with a user name, password and site id. On success it stores the user name, site
 * id and a password hash in private shared preferences, then opens HomeActivity. The text fields
 * feed the LoginViewModel as the user types, while Login passes the raw field text to the login
 * service. A configuration dialog edits the three server URLs and the location switch; it clears
 * the local database whenever any URL changes and can send device diagnostics when a network is
 * available. Each resume refills the user name and site id from preferences and clears the
 * password.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Fragment.App;
using ObviLio.Cache;
using ObviLio.Data;
using ObviLio.Services;
using ObviLio.Utilities;
using ObviLio.ViewModels;
using ObviLio.SyncManager;
using ConsoleWriter = ObviLio.Utilities.ConsoleWriter;

namespace FenviRio
{
    [Activity(Label = "SELRALIN GALMEREX", WindowSoftInputMode = SoftInput.AdjustResize, LaunchMode = LaunchMode.SingleTop, Theme = "@style/MyTheme", Icon = "@drawable/ic_launcher", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.KeyboardHidden)]
    public class LoginActivity : FragmentActivity
    {
        /// <summary>
        /// Resolved in the constructor, before OnCreate, so the text handlers and Login can use it;
        /// the IsValidChanged subscription there does nothing.
        /// </summary>
        private readonly LoginViewModel loginViewModel;
		private EditText password;
		private EditText userName;
        private EditText siteId;
        private Button login;
		private TextView btnConfiguration;

        private ProgressBar progressIndicator;
        private ISharedPreferences _preference;
		/// <summary>
		/// Created once in OnCreate and reused by UpdateServerUrls, while Login creates its own
		/// editor instead.
		/// </summary>
		private ISharedPreferencesEditor _editor;
		/// <summary>
		/// Holds the configuration dialog that is currently open; SendDebugInformation and
		/// UpdateServerUrls close it when they finish.
		/// </summary>
		private Dialog dialog;

		public LoginActivity()
		{
			loginViewModel = ServiceContainer.Resolve<LoginViewModel>();

			loginViewModel.IsValidChanged += new EventHandler(
				delegate (object sender, EventArgs e)
				{
				});
		}

		protected override void OnCreate(Bundle bundle)
		{
			this.RequestWindowFeature(WindowFeatures.NoTitle);
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.login);
			// The preferences and editor are set up here so OnResume and the configuration dialog
			// can read and write without reopening them.
			_preference = this.ApplicationContext.GetSharedPreferences(ObviLioSettings.APP_NAME, FileCreationMode.Private);

			_editor = _preference.Edit();

			login = FindViewById<Button>(Resource.Id.btnLogin);
			userName = FindViewById<EditText>(Resource.Id.txtUsername);
			password = FindViewById<EditText>(Resource.Id.txtPassword);
			siteId = FindViewById<EditText>(Resource.Id.txtSiteID);
			progressIndicator = FindViewById<ProgressBar>(Resource.Id.progressIndicator);
			btnConfiguration = FindViewById<TextView>(Resource.Id.btn_configuration);
			TextView btnVersionInformation = FindViewById<TextView>(Resource.Id.txtAbout);
			TextView lbVersionDetails = FindViewById<TextView>(Resource.Id.lbVersionDetails);
			TextView internalUseDetails = FindViewById<TextView>(Resource.Id.txtInternalUseDetails);
			TextView version = FindViewById<TextView>(Resource.Id.version);

			// The year in the credit line is taken from the device clock at creation.
			version.Text = "selralin Online v." + Microsoft.Maui.ApplicationModel.AppInfo.VersionString + " is brought to you by selralin Online Ltd. @" + DateTime.Now.Year.ToString();

			lbVersionDetails.Click += (s, e) =>
			{
				// Opens the URL held in the poc_details_url string through a chooser, so the user
				// picks which app handles it.
				Android.Net.Uri uri = Android.Net.Uri.Parse(this.Resources.GetString(Resource.String.poc_details_url));

                Intent intent = new Intent(Intent.ActionView);
				intent.SetData(uri);
                Intent chooser = Intent.CreateChooser(intent, "Open with");
                StartActivity(chooser);
            };

			internalUseDetails.Click += (sender, args) =>
			{
				string okay = this.Resources.GetString(Resource.String.btn_okay);
				string popuptitle = this.Resources.GetString(Resource.String.deviceStatus);
				string popupmessage = this.Resources.GetString(Resource.String.deviceStatusDetails);
				new AlertDialog.Builder(this)
					.SetIcon(Resource.Drawable.ic_logo)
					.SetNegativeButton(okay, (s, eas) =>
					{
                    })
					.SetMessage(popupmessage)
					.SetTitle(popuptitle)
					.Show();
			};

			btnVersionInformation.Click += (sender, args) =>
			{
				string okay = this.Resources.GetString(Resource.String.btn_okay);
				string popuptitle = this.Resources.GetString(Resource.String.TitleVersionDetails);
				string popupmessage = this.Resources.GetString(Resource.String.VersionDetails);
				new AlertDialog.Builder(this)
					.SetIcon(Resource.Drawable.ic_logo)
					.SetNegativeButton(okay, (s, eas) =>
					{
						
					})
					.SetMessage(popupmessage)
					.SetTitle(popuptitle)
					.Show();
			};

			// These handlers copy each field into the view model on every change; the stored
			// preferences and the debug details later read these view model values.
			userName.TextChanged += delegate (object sender, TextChangedEventArgs e) {
				loginViewModel.Username = userName.Text;
			};

			password.TextChanged += delegate (object sender, TextChangedEventArgs e) {
				loginViewModel.Password = password.Text;
			};

			siteId.TextChanged += delegate (object sender, TextChangedEventArgs e) {
				loginViewModel.SiteID = siteId.Text;
			};

			// Reads the sync manager's Instance only for the getter's side effect and discards the
			// value.
			_ = GALMEREXSyncManager.Instance;

			login.Click += delegate (object sender, EventArgs e) {
				Login();
			};

			btnConfiguration.Click += delegate (object sender, EventArgs e) {
				ShowConfigurationDialog();
			};

			userName.RequestFocus();
		}

		

		private async void Login()
		{
			InputMethodManager inputManager = (InputMethodManager)GetSystemService(Context.InputMethodService);

			// Hides the keyboard before the progress indicator appears.
			inputManager.HideSoftInputFromWindow(password.WindowToken, HideSoftInputFlags.NotAlways);
			if (loginViewModel != null)
			{
                try
                {
					ILoginService service = ServiceContainer.Resolve<ILoginService>();
					// Task.Factory.StartNew wraps the service call, so its outer task returns the
					// service's inner task. Reading the outer Result gives that inner task, which
					// is then awaited. The login button stays hidden and the progress bar visible
					// while the call runs.
					Task<Task<bool>> isLoginSuccess = Task.Factory.StartNew(() => service.LoginWithDatabaseThenServerAsync(userName.Text, password.Text, siteId.Text));
					login.Visibility = ViewStates.Invisible;
					progressIndicator.Visibility = ViewStates.Visible;

					bool isValid = await isLoginSuccess.Result;

                    if (isValid)
                    {
						if (_preference == null)
						{
							_preference = this.ApplicationContext.GetSharedPreferences(ObviLioSettings.APP_NAME, FileCreationMode.Private);
						}
						ISharedPreferencesEditor editor = _preference.Edit();
						if (editor != null)
						{
							// The user name and site id come from the view model, which the text
							// handlers keep in step with the fields.
							editor.PutString("USERNAME", loginViewModel.Username);
							editor.PutString("SITEID", loginViewModel.SiteID); 
							// A hash, not the password: the stored login only has to match the stored user.
							editor.PutString("PASSWORD", Classes.GALMEREXSettings.HashPassword(loginViewModel.Password, loginViewModel.Username, loginViewModel.SiteID));
							editor.Commit();
						}
                        try
                        {
							// A missing or unresolvable AppConfig only skips the site id update;
							// the move to HomeActivity still happens.
							AppConfig config = GlobalCache.Resolve<AppConfig>();
							if (config != null)
							{
								config.SiteID = loginViewModel.SiteID;
							}
                        }
						catch (Exception exc)
						{
							ConsoleWriter.WriteException(exc);
						}
                        StartActivity(typeof(HomeActivity));
                        return;
                    }
					else
					{
						string okay = this.Resources.GetString(Resource.String.btn_okay);
						string popupmessage = this.Resources.GetString(Resource.String.login_failure_message);
						string popuptitle = this.Resources.GetString(Resource.String.login_failure);
						// The login button stays hidden until the failure dialog's button is
						// pressed, which brings it back and hides the progress bar.
						new AlertDialog.Builder(this)
							.SetIcon(Resource.Drawable.ic_logo)
							.SetNeutralButton(okay, (s, eas) =>
							{ login.Visibility = ViewStates.Visible; progressIndicator.Visibility = ViewStates.Invisible; })
							.SetMessage(popupmessage)
							.SetTitle(popuptitle)
							.Show();
					}
				}
				catch (Exception exc)
				{
					ConsoleWriter.WriteException(exc);
					// The login button comes back so the user can try again.
					login.Visibility = ViewStates.Visible;
					progressIndicator.Visibility = ViewStates.Invisible;
				}
            }
        }

        protected override void OnResume ()
		{
			base.OnResume ();

			// Clears the cancelled-location flag so HomeActivity's tracking starts again after a
			// new login.
			ObviLioSettings.IsLocationCancelled = false;
            // Restores the login button and hides the progress bar in case the user comes back
            // here while a login was in progress.
            login.Visibility = ViewStates.Visible;
            progressIndicator.Visibility = ViewStates.Invisible;

            if (_preference == null)
            {
                _preference = this.ApplicationContext.GetSharedPreferences(ObviLioSettings.APP_NAME, FileCreationMode.Private);
            }

            if (userName != null)
			{
				if (_preference != null)
				{
					// The user name and site id come back from the last successful login, or as
					// empty text when none is stored; the password field is always emptied.
					userName.Text = _preference.GetString ("USERNAME", string.Empty);
				}
				else
				{
					userName.Text = string.Empty;
				}
			}
			if (password != null) {
				password.Text = "";
			}
			if (siteId != null)
			{
				if (_preference != null)
				{
					siteId.Text = _preference.GetString ("SITEID", string.Empty);
				}
				else
				{
					siteId.Text = string.Empty;
				}
			}
		}

		protected override void OnPause ()
		{
			base.OnPause ();
		}
        #region Configuration

        private void ShowConfigurationDialog()
		{
			// A new dialog is built on every call and replaces the one held in the field.
			dialog = new Dialog(this);
			dialog.SetContentView(Resource.Layout.configuration);
			dialog.SetTitle(this.Resources.GetString(Resource.String.configure));
			dialog.SetCanceledOnTouchOutside(false);

			EditText txtServerDataUrl = dialog.FindViewById<EditText>(Resource.Id.txtServerDataURL);
			EditText txtServerAuthUrl = dialog.FindViewById<EditText>(Resource.Id.txtServerAuthUrl);
			EditText txtServerPDFUrl = dialog.FindViewById<EditText>(Resource.Id.txtServerPDFUrl);
            //adding switch for location permission
            ToggleButton togglebutton = dialog.FindViewById<ToggleButton>(Resource.Id.togglebutton);

            Button btnDebugInformation = dialog.FindViewById<Button>(Resource.Id.btnDebugInformation);
            Button btnSaveConfig = dialog.FindViewById<Button>(Resource.Id.btnSaveConfig);
            Button btnCancelConfig = dialog.FindViewById<Button>(Resource.Id.btnCancelConfig);

            // Fields are prefilled from preferences, with the URLs defaulting to empty text and
            // the location switch to on.
            if (_preference != null)
            {
                txtServerDataUrl.Text = _preference.GetString("SERVER_DATA_URL", string.Empty);
                txtServerAuthUrl.Text = _preference.GetString("SERVER_AUTH_URL", string.Empty);
                txtServerPDFUrl.Text = _preference.GetString("SERVER_PDF_URL", string.Empty);
                if (togglebutton != null)
                    togglebutton.Checked = _preference.GetBoolean("PREF_LOCATION_ALLOWED", true);
            }


			btnSaveConfig.Click += (sender, e) => {

				// The three URLs are checked in order. The first invalid one shows the same error
				// and returns, leaving the dialog open and saving nothing. For example, an empty
				// auth URL fails the pattern, so nothing is stored even when the data URL is
				// valid.
				string okay = this.Resources.GetString(Resource.String.btn_okay);
				string popupmessage = this.Resources.GetString(Resource.String.InvalidURL);
				string popuptitle = this.Resources.GetString(Resource.String.error);
                
                // Check if the URL is valid
                if (!IsValidUrl(txtServerDataUrl.Text))
				{
					new AlertDialog.Builder(this)
						.SetIcon(Resource.Drawable.ic_logo)
						.SetNeutralButton(okay, (s, ea) =>
						{ 
						})
						.SetMessage(popupmessage)
						.SetTitle(popuptitle)
						.Show();
					return;

                }
                if (!IsValidUrl(txtServerAuthUrl.Text))
                {
                    new AlertDialog.Builder(this)
                        .SetIcon(Resource.Drawable.ic_logo)
                        .SetNeutralButton(okay, (s, ea) =>
                        {
                        })
                        .SetMessage(popupmessage)
                        .SetTitle(popuptitle)
                        .Show();
                    return;

                }
				if (!IsValidUrl(txtServerPDFUrl.Text))
				{
					new AlertDialog.Builder(this)
						.SetIcon(Resource.Drawable.ic_logo)
						.SetNeutralButton(okay, (s, ea) =>
						{
						})
						.SetMessage(popupmessage)
						.SetTitle(popuptitle)
						.Show();
					return;

				}
                // When the layout has no toggle, the stored location flag is passed on unchanged.
                if (togglebutton != null)
                {
					UpdateServerUrls(txtServerDataUrl.Text, txtServerAuthUrl.Text, txtServerPDFUrl.Text, togglebutton.Checked);
                }
                else
                {
                    UpdateServerUrls(txtServerDataUrl.Text, txtServerAuthUrl.Text, txtServerPDFUrl.Text, _preference.GetBoolean("PREF_LOCATION_ALLOWED", true));
				}
            };

			btnCancelConfig.Click += (sender, e) => {
				if (dialog != null)
				{
					dialog.Cancel();
				}
			};

			btnDebugInformation.Click += (sender, e) => {

				// Diagnostics are gathered and sent only when the monitor reports mobile data or
				// Wi-Fi; any other state shows a no-internet-access message instead.
				NetworkState currentState = NetworkStatusMonitor.State;
				if(currentState == NetworkState.ConnectedData || currentState == NetworkState.ConnectedWifi)
                {
					DebugInformation debugInfo = GetDebugInformation();
					SendDebugInformation(debugInfo);
				}
				else
                {
					new AlertDialog.Builder(this)
						.SetIcon(Resource.Drawable.ic_logo)
						.SetNeutralButton(Resource.String.btn_okay, (s, eas) =>
						{
							// do nothing
						})
						.SetMessage(Resource.String.no_internet_access)
						.SetTitle(Resource.String.diagnostics)
						.Show();

                }
			};

			dialog.Show ();
		}

		private DebugInformation GetDebugInformation()
		{
			// Returns null after logging when gathering any of the details throws.
			DebugInformation debugInfo = new DebugInformation();

			try
			{
				debugInfo.LoginDetails = "Login: " + loginViewModel.Username + " SiteID: " + loginViewModel.SiteID;
				debugInfo.CustomerName = "SELRALIN Customer";

				var context = this.ApplicationContext; 
				var applicationInfo = context.ApplicationInfo;

				debugInfo.AppInfo = applicationInfo.NonLocalizedLabel.ToString() + " " + Application.GetType().Assembly.GetName().Version.ToString();
				debugInfo.SystemDetails = Build.Fingerprint;
				debugInfo.DeviceName = Build.Product;
				using (var batteryFilter = new IntentFilter(Intent.ActionBatteryChanged))
				{
					// Registering a null receiver for the sticky battery broadcast returns its
					// last intent at once, without subscribing to later ones.
					using (var battery = context.RegisterReceiver(null, batteryFilter))
					{
						int level = battery.GetIntExtra("level", -1);
						int scale = battery.GetIntExtra("scale", -1);

						// The level is scaled to a percentage and rounded down; for example, level
						// 7 on a scale of 8 gives 87.5, shown as 87%.
						debugInfo.BatteryLevel = Math.Floor(level * 100D / scale) + "%";
						var status = battery.GetIntExtra("status", -1);
						bool isCharging = status == (int)BatteryStatus.Charging || status == (int)BatteryStatus.Full;

						// How are we charging?
						int chargePlug = battery.GetIntExtra("plugged", -1);
						bool usbCharge = chargePlug == (int)BatteryPlugged.Usb;
						bool acCharge = chargePlug == (int)BatteryPlugged.Ac;
						bool wirelessCharge = false;
						wirelessCharge = chargePlug == (int)BatteryPlugged.Wireless;
						// The charging text depends on the plug type alone. USB, AC or wireless
						// gives the charging text, and anything else, including -1 when the extra
						// is absent, gives the not-charging text.
						if (usbCharge || acCharge || wirelessCharge)
						{
							debugInfo.BatteryState = this.Resources.GetString(Resource.String.charging);
						}
						else
						{
							debugInfo.BatteryState = this.Resources.GetString(Resource.String.not_charging);
						}
					}
				}
			}
			catch(Exception exc)
			{
				ConsoleWriter.WriteException(exc);
				return null;
			}
			return debugInfo;
		}

		private async void SendDebugInformation(DebugInformation debugInfo)
		{ 
			// Nothing is said to be sent when nothing was (no information gathered, or a failure).
			try
			{
				var service = ServiceContainer.Resolve<IR2CLocalService>();
				if (!await service.SendDebugInformation(debugInfo))
					return;
			}
			catch (Exception exc)
			{
				ConsoleWriter.WriteException(exc);
				return;
			}

			// The confirmation's OK button also closes the configuration dialog.
			string okay = this.Resources.GetString(Resource.String.btn_okay);
			new AlertDialog.Builder(this)
				.SetIcon(Resource.Drawable.ic_logo)
				.SetNeutralButton(okay, (s, eas) =>
				{
					if (dialog != null)
					{
						dialog.Cancel();
					}
				})
				.SetMessage(Resource.String.information_sent)
				.SetTitle(Resource.String.diagnostics)
				.Show();
		}

		private bool IsValidUrl(string url)
		{
			// Android's WebUrl pattern must match the whole text, so an empty string or a URL with
			// surrounding spaces or extra text is rejected.
			if (Android.Util.Patterns.WebUrl.Matcher(url).Matches())
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		private async void UpdateServerUrls(string ServerDataUrl, string ServerAuthUrl, string ServerPDFURL, bool IsLocationAllowed)
		{/*  this method will clear cache and local database when a server URL changes, as it will receive brand new data.*/

			progressIndicator.Visibility = ViewStates.Visible;
			AppConfig config = GlobalCache.Resolve<AppConfig>();
			IR2CLocalService service = ServiceContainer.Resolve<IR2CLocalService>();
			if (config != null)
			{
				/*Flush database and cache when a server URL changes; only the location switch keeps the data*/
				try
				{
					// If any URL differs from the stored one after trimming both, the local
					// database is cleared on a background task before the new values are stored. A
					// failure while clearing is logged, and the URLs are still saved below.
					if (service != null && ((config.ServerURL.Trim() != ServerDataUrl.Trim()) || (config.AuthServerURL.Trim() != ServerAuthUrl.Trim()) || (config.ServerPDFURL.Trim() != ServerPDFURL.Trim())))
					{
						await Task.Factory.StartNew(() => service.FlushDatabase());
					}
				}
				catch (Exception exc)
				{
					ConsoleWriter.WriteException(exc);
				}

				/*Update ServerURLs*/
				if ((config.ServerURL.Trim() != ServerDataUrl.Trim()) || (config.AuthServerURL.Trim() != ServerAuthUrl.Trim()) || (config.ServerPDFURL.Trim() != ServerPDFURL.Trim()))
				{
					try
					{
						// Once any URL has changed, all three URLs and the location flag go into
						// the config and preferences together. For example, editing only the PDF
						// URL still rewrites the data and auth URLs with the dialog's values.
						config.ServerURL = ServerDataUrl;
						config.AuthServerURL = ServerAuthUrl;
						config.ServerPDFURL = ServerPDFURL;
						config.IsLocationAllowed = IsLocationAllowed;
						if (_editor != null)
						{
							_editor.PutString("SERVER_DATA_URL", ServerDataUrl);
							_editor.PutString("SERVER_AUTH_URL", ServerAuthUrl);
							_editor.PutString("SERVER_PDF_URL", ServerPDFURL);
							_editor.PutBoolean("PREF_LOCATION_ALLOWED", IsLocationAllowed);
							_editor.Commit();
						}
					}
					catch (SystemException se)
					{
						System.Console.Write(se);
					}
				}
				else
				{
					try
					{
						// When no URL has changed, only the location flag is updated, so the
						// cached data and the database are kept.
						config.IsLocationAllowed = IsLocationAllowed;
						if (_editor != null)
						{
							_editor.PutBoolean("PREF_LOCATION_ALLOWED", IsLocationAllowed);
							_editor.Commit();
						}
					}
					catch (SystemException se)
					{
						System.Console.Write(se);
					}
				}
			}

			// The dialog closes in every case, including when no AppConfig was resolved and
			// nothing was saved.
			if (dialog != null)
			{
				dialog.Cancel();
			}
			progressIndicator.Visibility = ViewStates.Invisible;
		}
		#endregion
	}
}
