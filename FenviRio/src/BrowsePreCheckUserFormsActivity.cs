/*
 * An Android screen for looking up pre-use check forms by registration number and date, and
 * listing the matches. The registration can be typed or scanned. Scanning replaces the whole
 * content view with the scanner view, and a captured barcode rebuilds the search form and fills in
 * the field. Searches run on a background thread against the resolved IR2CLocalService, then
 * switch to the UI thread to store the results in ObviLioSettings.PreUseCheckUserForms, which is
 * reused whenever the form is rebuilt. Leaving through home, back or logout, or being found logged
 * out on resume, clears that stored list first.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Text.RegularExpressions;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Android.OS;
using Android.Content.PM;
using AndroidX.Core.App;
using Microsoft.Maui.Platform;

using ObviLio.Utilities;
using ObviLio.Services;
using ObviLio.Data;
using FenviRio.Adapters;

namespace FenviRio
{
	/// <summary>
	/// Because these configuration changes are declared as handled, Android does not recreate the
	/// activity on rotation, screen-size or keyboard changes, so the current view and field values
	/// survive them.
	/// </summary>
	[Activity (Label = "SELRALIN GALMEREX", LaunchMode = LaunchMode.SingleTop, Theme = "@style/MyTheme", Icon = "@drawable/ic_launcher", ParentActivity = typeof(HomeActivity), WindowSoftInputMode=SoftInput.AdjustResize, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.KeyboardHidden )]
	[MetaData("android.support.PARENT_ACTIVITY", Value="FenviRio.HomeActivity")]

	public class BrowsePreCheckUserFormsActivity : BaseGalmerexFragmentActivity, View.IOnTouchListener
	{
		private EditText searchRegNumber;
		private EditText dateDisplay;
		private ListView searchPreCheckUserForms;
		private LinearLayout searchMainLayout;
		/// <summary>
		/// Resolved on the first search and reused for every later one.
		/// </summary>
		private IR2CLocalService service;
		/// <summary>
		/// The selected search date. It starts as today, is changed by the date picker, and is
		/// shown in dateDisplay through UpdateDisplay.
		/// </summary>
		private DateTime date;

		/// <summary>
		/// Passed to ShowDialog by the choose-date button and matched in OnCreateDialog.
		/// </summary>
		const int DATE_DIALOG_ID = 0;

		private Android.Content.ISharedPreferences _preference = null;

		protected override void OnCreate (Bundle bundle)
		{
			RequestWindowFeature(WindowFeatures.NoTitle); 
			base.OnCreate (bundle);
			InitialiseActivity ();
		}

		/// <summary>
		/// A single scanner instance is reused across scans, so its event subscription is managed
		/// in the scan button handler rather than here.
		/// </summary>
		private BarcodeScanner _scanner = new BarcodeScanner();

		/// <summary>
		/// Runs from OnCreate and again after every barcode capture. Each run inflates the layout
		/// again, rebinds every view field, wires handlers to the new buttons and resets date to
		/// today, so a date picked before scanning is lost.
		/// </summary>
		private void InitialiseActivity()
		{
			SetContentView(Resource.Layout.BrowsePreCheckuserFormsLayout);

			//Mapping variables to view variables
			searchMainLayout = FindViewById<LinearLayout>(Resource.Id.searchMain);
			searchRegNumber = FindViewById<EditText>(Resource.Id.searchRegNumber);
			dateDisplay = FindViewById<EditText>(Resource.Id.dateDisplay);

			Button chooseDate = FindViewById<Button>(Resource.Id.chooseDate);
			Button homeButton = FindViewById<Button>(Resource.Id.homeButton);
			Button logoutButton = FindViewById<Button>(Resource.Id.logoutButton);
			Button searchButton = FindViewById<Button> (Resource.Id.search);
			Button barcodeScanButton = FindViewById<Button> (Resource.Id.barcodeScanButton);

			searchPreCheckUserForms = FindViewById<ListView>(Resource.Id.searchPreCheckUserForms);

			//Keyboard previously showed as soon as the activity is displayed, don't want this, so hiding keyboard as soon as it shows.
			var inputManager = (InputMethodManager)GetSystemService(Context.InputMethodService);
			inputManager.HideSoftInputFromWindow(searchRegNumber.WindowToken, HideSoftInputFlags.NotAlways);
			Window.SetSoftInputMode (SoftInput.StateHidden);

			searchPreCheckUserForms.SetOnTouchListener (this);

			// The stored list outlives a rebuild of the layout, so results found before a scan are
			// shown again when the form returns.
			if (ObviLioSettings.PreUseCheckUserForms != null)
			{
				SearchPreCheckuserFormsAdapter searchAdapter = new SearchPreCheckuserFormsAdapter (this, ObviLioSettings.PreUseCheckUserForms);
				searchPreCheckUserForms.Adapter = searchAdapter;
				searchAdapter.NotifyDataSetChanged();
			}

			//Event methods for buttons
			searchButton.Click += SearchButtonClickEventHandler;
			logoutButton.Click += LogoutButtonOnClick;
			homeButton.Click += HomeButtonOnClick;

			// Removing the handler before adding it keeps exactly one subscription, however many
			// times the scan button is tapped.
			barcodeScanButton.Click += async (sender, e) => 
			{
				//Adding event handler for barcode event
				_scanner.BarcodeCapturedEvent -= _scanner_BarcodeCapturedEvent;
				_scanner.BarcodeCapturedEvent += _scanner_BarcodeCapturedEvent;

				var mauiContext = new Microsoft.Maui.MauiContext(Driver.Maui.App.MainApplication.MauiApp.Services, this);
				View barcodeScanner = _scanner.ToPlatform(mauiContext);
				// This replaces the search form entirely. Its views stay detached until the
				// capture handler calls InitialiseActivity.
				SetContentView(barcodeScanner);
			};
			chooseDate.Click += (sender, e) => ShowDialog(DATE_DIALOG_ID);

			//Setting Date to today and updating display.
			date = DateTime.Today;
			UpdateDisplay();
		}

		/// <summary>
		/// Barcode scanner event method for when barcode is captured
		/// </summary>
		private void _scanner_BarcodeCapturedEvent(object sender, BarcodeCapturedEventArgs e)
		{
			// View changes must happen on the UI thread, so all of this work is posted there.
			RunOnUiThread(() =>
				{
					//Turning off Torchlight.
					_scanner.TurnOffTorch();

					//Setting view back to search form.
					InitialiseActivity();

					//Displaying Barcode on search form
					string scanBarcode = Resources.GetString(Resource.String.GALMEREXRule6_ScanBarcodeToast) + e.BarcodeCaptured;
					// This is set after InitialiseActivity because that call rebinds
					// searchRegNumber to a newly inflated EditText.
					searchRegNumber.Text = e.BarcodeCaptured;
					Toast.MakeText(this, scanBarcode, ToastLength.Long).Show();

				});    
		}

		private void SearchButtonClickEventHandler(object sender, EventArgs e)
		{
			//Helps hide the keyboard
			var inputManager = (InputMethodManager)GetSystemService(Context.InputMethodService);
			inputManager.HideSoftInputFromWindow(searchRegNumber.WindowToken, HideSoftInputFlags.NotAlways);

			//Error message on missing search criteria
			if (String.IsNullOrWhiteSpace(searchRegNumber.Text) || String.IsNullOrWhiteSpace(dateDisplay.Text))
			{
				string OK = Resources.GetString(Resource.String.OK);
				string missingInformation = Resources.GetString(Resource.String.MissingInformation);
				string missingInformationTitle = Resources.GetString(Resource.String.MissingInformationTitle);

				new AlertDialog.Builder(this).SetIcon(Resource.Drawable.warning).SetNeutralButton(OK, delegate { }).SetMessage(missingInformation).SetTitle(missingInformationTitle).Show();
			}
			else
			{
				try
				{
					DateTime searchDate = DateTime.Now;
					// If dateDisplay cannot be parsed, the search falls back to today instead of
					// failing.
					if (!DateTime.TryParse(dateDisplay.Text, out searchDate))
						searchDate = DateTime.Today;
					SearchPreCheckUserForms(searchDate);
				}
				catch(Exception ex)
				{
					ConsoleWriter.WriteException (ex);
				}

			}
		}

		private void SearchPreCheckUserForms(DateTime date)
		{
			//Running Search on background thread
			Thread thread = new Thread(async ()=> 
				{

					if(service == null)
					{
						service = ServiceContainer.Resolve<IR2CLocalService>();
					}

					// All whitespace is removed, so "AB 12 CD" is searched as "AB12CD".
					var vrfRegNumber = Regex.Replace(searchRegNumber.Text, @"\s+", "");

					// The parameter shadows the date field, so only the value passed to the
					// service changes. A picked day at midnight plus a current time of 14:30 gives
					// that day at 14:30.
					date = date + DateTime.Now.TimeOfDay;

					// A failed search is logged and shows nothing, like a null result.
					System.Collections.Generic.List<PreUseCheckUserForm> result = null;
					try { result = await service.GetPreUseCheckUserFormsByRegistrationNDateAsync(vrfRegNumber, date); }
					catch (Exception ex) { ConsoleWriter.WriteException(ex); }

					// A null result, including one from a failed call, produces no UI change. An
					// empty list produces the no-records dialog instead.
					if(result != null)
					{
					RunOnUiThread(() =>
						{
							if(result.Count > 0)
							{
								// Only a non-empty result replaces the stored list, so an empty
								// search leaves the earlier results on screen.
								ObviLioSettings.PreUseCheckUserForms = result;

								SearchPreCheckuserFormsAdapter searchAdapter = new SearchPreCheckuserFormsAdapter (this, ObviLioSettings.PreUseCheckUserForms);
								searchPreCheckUserForms.Adapter = searchAdapter;
								searchAdapter.NotifyDataSetChanged();
								// Resizes the ListView to the combined height of its rows.
								GALMEREXHelper.SetListViewHeightBasedOnChildren (searchPreCheckUserForms, true);
							}
							else
							{
								new AlertDialog.Builder(this).SetIcon(Resource.Drawable.warning).SetNeutralButton(Resources.GetString(Resource.String.OK), delegate { }).SetMessage(Resources.GetString(Resource.String.NoRecords)).SetTitle(Resources.GetString(Resource.String.NoResultsTitle)).Show();
							}
						});
					}

				});

			thread.Start();

		}

		private void LogoutButtonOnClick(object sender, EventArgs e)
		{
			//Log User Out
			LogoutAlert();
		}

		private void HomeButtonOnClick(object sender, EventArgs e)
		{
			//Back to Home Activity
			string cancel = Resources.GetString(Resource.String.askcancel);
			string backtohome = Resources.GetString(Resource.String.backtohome);
			string backtohometitle = Resources.GetString(Resource.String.backtohometitle);
			string yes = Resources.GetString(Resource.String.yes);

			new AlertDialog.Builder (this).SetIcon (Resource.Drawable.warning).SetNeutralButton (yes, (s, ea) => 
				{ 
					ObviLioSettings.DisposePreUseCheckUserForms();
					NavUtils.NavigateUpTo(this, new Android.Content.Intent (this, typeof(HomeActivity))); 
				}).SetNegativeButton (cancel, delegate { }).SetMessage (backtohome).SetTitle (backtohometitle).Show ();
		}

		/********************** DATE METHODS *********************/

		protected override Dialog OnCreateDialog (int id)
		{
			// DatePickerDialog counts months from zero while DateTime counts them from one, hence
			// the -1. Any other id gives no dialog.
			if (id == DATE_DIALOG_ID)
				return new DatePickerDialog (this, OnDateSet, date.Year, date.Month - 1, date.Day);
			return null;
		}

		void OnDateSet (object sender, DatePickerDialog.DateSetEventArgs e)
		{
			date = e.Date;
			UpdateDisplay ();
		}

		void UpdateDisplay ()
		{
			// "d" is the current culture's short date pattern. DateTime.TryParse in the search
			// handler reads it back using the same culture.
			dateDisplay.Text = date.ToString ("d");
		}

		/// <summary>
		/// On Down, the list asks its grandparent not to intercept touches, so the list can scroll
		/// inside an outer scrolling container. On Up it hands interception back. The event is
		/// still passed to the list itself, and true marks it as consumed.
		/// </summary>
		public bool OnTouch(View v, MotionEvent e)
		{

			switch (e.Action) {

			case MotionEventActions.Down:
				v.Parent.Parent.RequestDisallowInterceptTouchEvent (true);
				break;

			case MotionEventActions.Up:
				v.Parent.Parent.RequestDisallowInterceptTouchEvent (false);
				break;
			}

			v.OnTouchEvent (e);
			return true;
		}

		public override void OnBackPressed()
		{

			// Build Dialogue
			string cancel = Resources.GetString(Resource.String.askcancel);
			string yes = Resources.GetString(Resource.String.yes);
			string message = Resources.GetString(Resource.String.cancelmessage);
			string title = Resources.GetString(Resource.String.canceltitle);

			// The default back navigation runs only after the user confirms, and the stored
			// results are cleared first.
			new AlertDialog.Builder(this).SetIcon(Resource.Drawable.warning).SetNeutralButton(yes, 
				delegate {
					ObviLioSettings.DisposePreUseCheckUserForms();
					base.OnBackPressed(); 
				}).SetNegativeButton(cancel, delegate {}).SetMessage(message).SetTitle(title).Show();

		}

		private void LogoutAlert()
		{
			string cancel = Resources.GetString(Resource.String.askcancel);
			string yes = Resources.GetString(Resource.String.yes);
			string message = Resources.GetString(Resource.String.logoutmessage);
			string title = Resources.GetString(Resource.String.logout);

			new AlertDialog.Builder(this).SetIcon(Resource.Drawable.warning).SetNeutralButton(yes, delegate { 
					ObviLioSettings.DisposePreUseCheckUserForms();

					// The preferences are loaded on first use and shared with OnResume.
					if(_preference == null)
					{
						_preference = ApplicationContext.GetSharedPreferences(ObviLioSettings.APP_NAME, FileCreationMode.Private);
					}

					Classes.GALMEREXSettings.LogOutUser(_preference);
					NavUtils.NavigateUpTo(this, new Android.Content.Intent (this, typeof(LoginActivity))); 
				}).SetNegativeButton(cancel, delegate {}).SetMessage(message).SetTitle(title).Show();
		}

		/// <summary>
		/// The login state is checked on every resume, including the first one after OnCreate.
		/// </summary>
		protected async override void OnResume()
		{
			base.OnResume ();

			if(_preference == null)
			{
				_preference = ApplicationContext.GetSharedPreferences(ObviLioSettings.APP_NAME, FileCreationMode.Private);
			}

			//check if user still logged in
			if ((await Task.Factory.StartNew(() => {return ( Classes.GALMEREXSettings.IsUserLoggedIn(_preference));})).Result == false) 
			{
				// The user is no longer logged in, so the stored results are discarded before
				// returning to the login screen.
				ObviLioSettings.DisposePreUseCheckUserForms();
				NavUtils.NavigateUpTo(this, new Android.Content.Intent (this, typeof(LoginActivity))); 
			}
		}


		protected override void OnSaveInstanceState (Bundle outState)
		{
			base.OnSaveInstanceState(outState);

			if (searchPreCheckUserForms != null)
			{
				// Re-measures the list height when the activity saves its state.
				GALMEREXHelper.SetListViewHeightBasedOnChildren (searchPreCheckUserForms, true);
			}
		}


	}
}
