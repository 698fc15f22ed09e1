/*
 * Collects a vehicle registration, typed or scanned, and a report date. It then starts a mileage
 * update by registering a new "Mileage" user form in the global cache and opening
 * UpdateVehicleMileageActivity. InitialiseActivity builds the whole layout and wires its buttons.
 * The scanner button swaps the content view for a barcode scanner, and a captured barcode calls
 * InitialiseActivity again to restore the form and fill in the registration. The date text is
 * written by UpdateDisplay from the date field, which the picker dialog sets, and
 * StartMileageUpdate parses that text back. OnResume starts location updates and checks login;
 * stored coordinates are copied onto the form when location is allowed.
 */
using System;
using System.Text;

using Android;
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Content;
using Android.Views;
using Android.Views.InputMethods;
using Android.Provider;
using Android.Locations;
using Microsoft.Maui.Platform;

using AndroidX.Core.App;

using ObviLio;
using ObviLio.Data;
using ObviLio.Utilities;
using ObviLio.Services;
using ObviLio.Cache;

using FenviRio.Classes;

using AndroidNavUtils = AndroidX.Core.App.NavUtils;
using static Android.Resource;
using System.Threading.Tasks;
using Driver.Maui.App;

namespace FenviRio
{
    [Activity(Label = "SELRALIN GALMEREX", LaunchMode = Android.Content.PM.LaunchMode.SingleTop, Theme = "@style/MyTheme", Icon = "@drawable/ic_launcher", ParentActivity = typeof(HomeActivity), WindowSoftInputMode = SoftInput.AdjustResize, ConfigurationChanges = Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "FenviRio.HomeActivity")]
    public class SendMileageUpdateActivity : BaseGalmerexFragmentActivity
    {

        /// <summary>
        /// Built fresh by StartMileageUpdate on each valid submit, then handed to the global cache.
        /// </summary>
        private PreUseCheckUserForm preUseCheckUserForm;

        private EditText searchRegNumber;
        private EditText dateDisplay;
        /// <summary>
        /// Holds the value the picker opens on; the text field shows its formatted copy but is an
        /// EditText, so the user can also type a date directly.
        /// </summary>
        private DateTime date;

        /// <summary>
        /// The only dialog id that OnCreateDialog handles.
        /// </summary>
        private const int DATE_DIALOG_ID = 0;
        /// <summary>
        /// One scanner per activity, kept across scans so its event subscription can be managed and
        /// its torch turned off after a capture.
        /// </summary>
        private BarcodeScanner _scanner = new BarcodeScanner();

        protected override void OnCreate(Bundle bundle)
        {
            this.RequestWindowFeature(WindowFeatures.NoTitle);
            base.OnCreate(bundle);
            InitialiseActivity();
        }

        /// <summary>
        /// Called from OnCreate and again after each scan. SetContentView creates new views, so
        /// every field is looked up again and every handler rewired. The date also resets to today,
        /// so a picked date does not survive a scan.
        /// </summary>
        private void InitialiseActivity()
        {
            SetContentView(Resource.Layout.updatemileage);

            searchRegNumber = FindViewById<EditText>(Resource.Id.searchRegNumber);
            dateDisplay = FindViewById<EditText>(Resource.Id.dateDisplay);

            Button dateButton = FindViewById<Button>(Resource.Id.dateButton);
            Button homeButton = FindViewById<Button>(Resource.Id.homeButton);
            Button logoutButton = FindViewById<Button>(Resource.Id.logoutButton);
            Button submitButton = FindViewById<Button>(Resource.Id.submitButton);
            Button scannerButton = FindViewById<Button>(Resource.Id.scannerButton);

            // Focus is cleared and the keyboard hidden so the soft keyboard does not open over the
            // form when the layout appears.
            searchRegNumber.ClearFocus();

            InputMethodManager input = (InputMethodManager)this.GetSystemService(Context.InputMethodService);
            input.HideSoftInputFromWindow(searchRegNumber.WindowToken, HideSoftInputFlags.NotAlways);
            this.Window.SetSoftInputMode(SoftInput.StateHidden);

            scannerButton.Click += async delegate
            {
                // Removing before adding keeps exactly one subscription, however many times the
                // scanner button is pressed.
                _scanner.BarcodeCapturedEvent -= Scanner_BarcodeCaptured;
                _scanner.BarcodeCapturedEvent += Scanner_BarcodeCaptured;

                var mauiContext = new MauiContext(MainApplication.MauiApp.Services, this);
                // The scanner is a MAUI view, so it is turned into a native view using a
                // MauiContext built from the app's services and this activity; that view then
                // replaces the whole layout.
                View platformView = _scanner.ToPlatform(mauiContext);

                SetContentView(platformView);
            };

            submitButton.Click += SubmitButtonClickEventHandler;
            logoutButton.Click += LogoutButtonOnClick;
            homeButton.Click += HomeButtonOnClick;
            dateButton.Click += delegate
            {
                ShowDialog(DATE_DIALOG_ID);
            };
            date = DateTime.Today;
            UpdateDisplay();
        }

        /// <summary>
        /// Handles a barcode captured by the scanner.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="BarcodeCapturedEventArgs"/> instance containing the captured barcode.</param>
        private void Scanner_BarcodeCaptured(object sender, BarcodeCapturedEventArgs e)
        {
            // The handler is invoked by the scanner, so all view work is marshalled onto the UI
            // thread.
            RunOnUiThread(() =>
            {
                _scanner.TurnOffTorch();

                //rebuild the UI panel
                InitialiseActivity();

                // The toast text is the resource string followed directly by the scanned value,
                // with nothing between them.
                string toastText = Resources.GetString(Resource.String.toasterBarcodedCaptured) + e.BarcodeCaptured;
                searchRegNumber.Text = e.BarcodeCaptured;
                Toast.MakeText(this, toastText, ToastLength.Long).Show();
            });
        }

        /// <summary>
        /// Handles the Click event of the searchButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void SubmitButtonClickEventHandler(Object sender, EventArgs e)
        {
            // Both fields need non-whitespace text; otherwise an error dialog is shown and no form
            // is created.
            if (string.IsNullOrWhiteSpace(searchRegNumber.Text) ||
                string.IsNullOrWhiteSpace(dateDisplay.Text))
            {

                string ok = Resources.GetString(Resource.String.buttonOk);
                string body = Resources.GetString(Resource.String.SearchErrorBody);
                string title = Resources.GetString(Resource.String.SearchErrorTitle);

                new AlertDialog.Builder(this)
                    .SetIcon(Resource.Drawable.ic_alert)
                    .SetNeutralButton(ok, (s, ea) =>
                    {
                        return;
                    })
                    .SetMessage(body)
                    .SetTitle(title)
                    .Show();

            }
            else
            {
                InputMethodManager input = (InputMethodManager)this.GetSystemService(Context.InputMethodService);
                input.HideSoftInputFromWindow(searchRegNumber.WindowToken, HideSoftInputFlags.NotAlways);

                StartMileageUpdate();
            }
        }

        /// <summary>
        /// Starts a mileage update: a new mileage form for the typed registration and date.
        /// </summary>
        private void StartMileageUpdate()
        {

            // check if there is new form already registered. 
            // remove the registered user form. We are starting new thing.
            try
            {
                // Any form already in the cache is dropped from this field; the new form
                // registered below replaces it in the cache.
                this.preUseCheckUserForm = GlobalCache.Resolve<PreUseCheckUserForm>();
                if (this.preUseCheckUserForm != null)
                    this.preUseCheckUserForm = null;
            }
            catch (SystemException exc)
            {
                System.Console.Write(exc);
            }

            // not created any new states recently.
            this.preUseCheckUserForm = new PreUseCheckUserForm();

            // Check location is avaialble. Only if the user has allowed it.
            if (this.SharedPreferences != null &&
                SharedPreferences.GetBoolean("PREF_LOCATION_ALLOWED", true) &&
                !ObviLioSettings.IsLocationCancelled)
            {

                float latitude = SharedPreferences.GetFloat("PREF_LOCATION_LAT", 0);
                float longitude = SharedPreferences.GetFloat("PREF_LOCATION_LONG", 0);

                // A zero value is read as no fix, and both values must be non-zero. For example,
                // latitude 51.5 with longitude 0 stores nothing.
                if (latitude != 0 && longitude != 0)
                {
                    preUseCheckUserForm.Latitude = latitude;
                    preUseCheckUserForm.Longitude = longitude;
                }
            }

            preUseCheckUserForm.Status = (int)Status.InComplete;
            preUseCheckUserForm.IsSynced = (byte)UserFormSyncStatus.PendingSync;
            preUseCheckUserForm.Reg = searchRegNumber.Text;
            // All whitespace is removed from the registration, so "AB12 CDE" becomes "AB12CDE".
            preUseCheckUserForm.Reg = System.Text.RegularExpressions.Regex.Replace(preUseCheckUserForm.Reg, @"\s+", "");
            preUseCheckUserForm.Type = "Mileage";

            preUseCheckUserForm.ReportDate = DateTime.Now;
            preUseCheckUserForm.TimeStamp = DateTime.Now;

            DateTime dateTime = DateTime.Now;

            // The text was written with the current culture's "d" pattern, and TryParse reads it
            // with the same culture. Typed text that does not parse falls back to now.
            if (!DateTime.TryParse(dateDisplay.Text, out dateTime))
                dateTime = DateTime.Now;
            // These replace the values set from DateTime.Now above with the parsed or fallback
            // date.
            preUseCheckUserForm.ReportDate = dateTime;
            preUseCheckUserForm.TimeStamp = dateTime;

            // The form is passed on through this cache entry; the intent below carries nothing.
            GlobalCache.Register<PreUseCheckUserForm>(this.preUseCheckUserForm);

            Intent intent = new Intent(this, typeof(UpdateVehicleMileageActivity));
            this.StartActivity(intent);
        }

        private void LogoutButtonOnClick(object sender, EventArgs e)
        {
            LogoutAlert();
        }

        private void HomeButtonOnClick(object sender, EventArgs e)
        {
            string BUTTON_YES = Resources.GetString(Resource.String.buttonYes);
            string BUTTON_NO = Resources.GetString(Resource.String.buttonNo);
            string BODY = Resources.GetString(Resource.String.MessageDialogHomeBody);
            string TITLE = Resources.GetString(Resource.String.MessageDialogHomeTitle);

            new AlertDialog.Builder(this)
            .SetIcon(Resource.Drawable.ic_alert)
            .SetNeutralButton(BUTTON_YES, (s, ea) =>
            {
                AndroidNavUtils.NavigateUpTo(this, new Intent(this, typeof(HomeActivity)));
            })
            .SetNegativeButton(BUTTON_NO, (s, ea) =>
            {
                return;
            })
            .SetMessage(BODY)
            .SetTitle(TITLE)
            .Show();

        }

        /// <summary>
        /// Any id other than DATE_DIALOG_ID returns null.
        /// </summary>
        protected override Dialog OnCreateDialog(int id)
        {
            switch (id)
            {
                case DATE_DIALOG_ID:
                    // Picker months are zero-based while DateTime months start at 1, so March (3)
                    // is passed as 2; year and day pass unchanged.
                    return new DatePickerDialog(this, OnDateSet, date.Year, date.Month - 1, date.Day);
            }
            return null;
        }

        private void OnDateSet(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            // The picked date becomes the new source for the text field and for the picker's next
            // opening.
            date = e.Date;
            UpdateDisplay();
        }

        private void UpdateDisplay()
        {
            // "d" is the current culture's short date pattern; the parse in
            // StartMileageUpdate depends on it.
            dateDisplay.Text = date.ToString("d");
        }

        /// <summary>
        /// On Down the view's grandparent is told not to intercept touches, so this view keeps the
        /// gesture; on Up interception is allowed again. The event is then passed to the view and
        /// always reported as handled.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {

            switch (e.Action)
            {
                case MotionEventActions.Down:
                    v.Parent.Parent.RequestDisallowInterceptTouchEvent(true);
                    break;
                case MotionEventActions.Up:
                    v.Parent.Parent.RequestDisallowInterceptTouchEvent(false);
                    break;
            }
            // Handle ListView touch events.
            v.OnTouchEvent(e);
            return true;
        }

        /// <summary>
        /// Back asks first; only the yes choice runs the base handling.
        /// </summary>
        public override void OnBackPressed()
        {

            string BUTTON_YES = Resources.GetString(Resource.String.buttonYes);
            string BUTTON_NO = Resources.GetString(Resource.String.buttonNo);
            string BODY = Resources.GetString(Resource.String.MessageDialogBackBody);
            string TITLE = Resources.GetString(Resource.String.MessageDialogBackTitle);

            new AlertDialog.Builder(this)
            .SetIcon(Resource.Drawable.ic_alert)
            .SetNeutralButton(BUTTON_YES, (s, ea) =>
            {
                base.OnBackPressed();
            })
            .SetNegativeButton(BUTTON_NO, (s, ea) =>
            {
                return;
            })
            .SetMessage(BODY)
            .SetTitle(TITLE)
            .Show();

        }

        /// <summary>
        /// The stored login is cleared through the base class's SharedPreferences before navigating
        /// up to LoginActivity; the negative button only closes the dialog.
        /// </summary>
        private void LogoutAlert()
        {
            string BUTTON_YES = Resources.GetString(Resource.String.buttonYes);
            string BUTTON_NO = Resources.GetString(Resource.String.buttonNo);
            string BODY = Resources.GetString(Resource.String.MessageDialogLogoutBody);
            string TITLE = Resources.GetString(Resource.String.MessageDialogLogoutTitle);

            new AlertDialog.Builder(this)
            .SetIcon(Resource.Drawable.ic_alert)
            .SetNeutralButton(BUTTON_YES, (s, ea) =>
            {
                GALMEREXSettings.LogOutUser(this.SharedPreferences);
                AndroidNavUtils.NavigateUpTo(this, new Intent(this, typeof(LoginActivity)));
            })
            .SetNegativeButton(BUTTON_NO, (s, ea) =>
            {
                return;
            })
            .SetMessage(BODY)
            .SetTitle(TITLE)
            .Show();
        }

        #region Events

        protected override async void OnResume()
        {
            base.OnResume();

            // start listen to the location updates. 
            // called at every 1 second
            InitializeLocationManager(1000, true);

            // StartNew yields a task whose result is the Task<bool> from IsUserLoggedIn; awaiting
            // gives that inner task, and Result waits for its value.
            Task<Task<bool>> loginCheck = Task.Factory.StartNew<Task<bool>>(() =>
            {
                return GALMEREXSettings.IsUserLoggedIn(this.SharedPreferences);
            });

            if ((await loginCheck).Result == false)
            {
                // user is not logged in , 
                // open login window.
                AndroidNavUtils.NavigateUpTo(this, new Intent(this, typeof(LoginActivity)));
            }
        }

        /// <summary>
        /// Adds nothing beyond the base pause handling.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
        }

        #endregion

    }
}
