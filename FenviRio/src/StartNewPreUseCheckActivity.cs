/*
 * Android screen where the user enters a vehicle registration, either typed or scanned from a
 * barcode, and starts a pre-use check for the current date. It prefills the registration from a
 * form held in GlobalCache. On start it writes the space-free registration, the dates and, when
 * allowed, stored coordinates onto that form, then opens the items activity. The barcode button
 * replaces the whole content view with a scanner page. The capture handler restores the layout by
 * calling InitialiseActivity again, so every view field is bound afresh after each scan. Home,
 * logout and back each ask for confirmation, and OnResume sends a logged-out user to login.
 */
using System;
using ObviLio.Cache;
using ObviLio.Data;
using ObviLio.Utilities;
using FenviRio.Classes;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Console = System.Console;
using String = System.String;
using Microsoft.Maui.Platform;
using System.Threading.Tasks;
using System.Text.RegularExpressions;

namespace FenviRio
{
    /// <summary>
    /// SingleTop reuses an instance already on top of the stack, and declaring the keyboard,
    /// orientation and screen-size changes means rotation does not recreate the activity, so a
    /// scanner page or typed registration is kept.
    /// </summary>
    [Activity(Label = "SELRALIN GALMEREX", ParentActivity = typeof(SelectPreUseCheckTemplateActivity), MainLauncher = false, Icon = "@drawable/ic_launcher", LaunchMode = LaunchMode.SingleTop, Theme = "@style/MyTheme", WindowSoftInputMode = SoftInput.AdjustResize, ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "FenviRio.SelectPreUseCheckTemplateActivity")]
    public class StartNewPreUseCheckActivity : BaseGalmerexFragmentActivity
    {
        private TextView dateDisplay;
        private TextView regNumber;
        private Button pickDate;
        /// <summary>
        /// Backs the date text; reset to today by InitialiseActivity and replaced by OnDateSet.
        /// </summary>
        private DateTime date;
        /// <summary>
        /// Dialog id matched in OnCreateDialog to build the date picker.
        /// </summary>
        private const int DATE_DIALOG_ID = 0;
        /// <summary>
        /// Resolved from GlobalCache on the first start press that finds it null, then reused on
        /// later presses.
        /// </summary>
        private PreUseCheckUserForm preUseCheckUserForm;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Must run before any content view is set, which happens in InitialiseActivity.
            RequestWindowFeature(WindowFeatures.NoTitle);
            base.OnCreate(savedInstanceState);
            InitialiseActivity();
        }

        /// <summary>
        /// A single scanner lives as long as the activity, so its capture handler can be detached
        /// and reattached on every scan.
        /// </summary>
        private BarcodeScanner _scanner = new BarcodeScanner();

        /// <summary>
        /// Runs from OnCreate and again after each barcode capture; SetContentView inflates new
        /// views each time, so handlers attach to the new buttons and the view fields are rebound.
        /// </summary>
        void InitialiseActivity()
        {
            SetContentView(Resource.Layout.StartNewPreUseCheck);

            FindViewById<Button>(Resource.Id.pre_use_start_btn).Click += (sender, e) => { startButtonOnClick(); };
            FindViewById<Button>(Resource.Id.home_header_back_btn).Click += (sender, e) => { homeButtonOnClick(); };
            FindViewById<Button>(Resource.Id.logout_header_back_btn).Click += (sender, e) => { logoutButtonOnClick(); };
            regNumber = FindViewById<TextView>(Resource.Id.pre_use_vehicle_reg_Input);
            dateDisplay = FindViewById<TextView>(Resource.Id.dateDisplay);
            pickDate = FindViewById<Button>(Resource.Id.pickDate);
            // Both are disabled, so the date shown is the one UpdateDisplay writes.
            pickDate.Enabled = false;
            dateDisplay.Enabled = false;

            // Keeps the keyboard hidden when the screen opens or is rebuilt after a scan.
            var imm = (InputMethodManager)GetSystemService(Context.InputMethodService);
            imm.HideSoftInputFromWindow(regNumber.WindowToken, HideSoftInputFlags.NotAlways);
            Window.SetSoftInputMode(SoftInput.StateHidden);

            FindViewById<Button>(Resource.Id.barcode_btn).Click += async (sender, e) =>
            {
                // Removing first leaves exactly one subscription however often the button is
                // tapped; removing a handler that is not attached does nothing in C#.
                _scanner.BarcodeCapturedEvent -= Scanner_BarcodeCaptured;
                _scanner.BarcodeCapturedEvent += Scanner_BarcodeCaptured;
                // A MAUI context built from the app's services and this activity lets the scanner
                // view become a native view, which replaces the whole layout until a barcode is
                // captured.
                var context = new Microsoft.Maui.MauiContext(Driver.Maui.App.MainApplication.MauiApp.Services, this);
                var page = _scanner.ToPlatform(context);
                SetContentView(page);
            };
            regNumber.ClearFocus();
            date = DateTime.Today;
            try
            {
                // A cached form prefills the registration. If resolving throws a SystemException,
                // it is written to the console and the fields stay empty.
                var cachedForm = GlobalCache.Resolve<PreUseCheckUserForm>();
                if (cachedForm != null)
                {
                    regNumber.Text = cachedForm.Reg;
                    dateDisplay.Text = DateTime.Now.ToShortDateString();
                }
            }
            catch (SystemException ex)
            {
                Console.Write(ex);
            }
            // Writes date in the culture's short pattern, the same pattern ToShortDateString
            // produces above.
            UpdateDisplay();
        }

        /// <summary>
        /// Works on the UI thread because it touches views. InitialiseActivity must run first to
        /// restore the layout and rebind regNumber; the scanned text then overwrites any cached
        /// registration.
        /// </summary>
        void Scanner_BarcodeCaptured(object sender, BarcodeCapturedEventArgs e)
        {
            RunOnUiThread(() =>
            {
                _scanner.TurnOffTorch();
                InitialiseActivity();
                string msg = Resources.GetString(Resource.String.pre_use_ocr_toast_1_barcode) + e.BarcodeCaptured;
                regNumber.Text = e.BarcodeCaptured;
                Toast.MakeText(this, msg, ToastLength.Long).Show();
            });
        }

        /// <summary>
        /// The picker takes a zero-based month while DateTime.Month runs from 1 to 12, so March (3)
        /// is passed as 2; any other id yields no dialog.
        /// </summary>
        [Obsolete("deprecated")]
        protected override Dialog OnCreateDialog(int id)
        {
            switch (id)
            {
                case DATE_DIALOG_ID:
                    return new DatePickerDialog(this,
                                                OnDateSet,
                                                date.Year,
                                                date.Month - 1,
                                                date.Day);
            }
            return null;
        }

        /// <summary>
        /// Leave navigates up to HomeActivity; Stay only dismisses the dialog.
        /// </summary>
        public void homeButtonOnClick()
        {
            string alertStay = Resources.GetString(Resource.String.alert_button_stay);
            string alertLeave = Resources.GetString(Resource.String.alert_button_leave);
            string alertConfirmMessage = Resources.GetString(Resource.String.home_confirm_message);
            string alertConfirmTitle = Resources.GetString(Resource.String.home_confirm_title);

            var alert = new Android.App.AlertDialog.Builder(this);
            alert.SetIcon(Resource.Drawable.ic_launcher);
            alert.SetNeutralButton(alertLeave, (s, ea) => { AndroidX.Core.App.NavUtils.NavigateUpTo(this, new Intent(this, typeof(HomeActivity))); });
            alert.SetNegativeButton(alertStay, (s, ea) => { });
            alert.SetMessage(alertConfirmMessage);
            alert.SetTitle(alertConfirmTitle);
            alert.Show();
        }

        public void logoutButtonOnClick()
        {
            LogoutAlert();
        }

        /// <summary>
        /// Leave logs the user out through the shared preferences and then navigates up to the
        /// login screen.
        /// </summary>
        private void LogoutAlert()
        {
            string alertStay = Resources.GetString(Resource.String.alert_button_stay);
            string alertLeave = Resources.GetString(Resource.String.alert_button_leave);
            string alertConfirmMessage = Resources.GetString(Resource.String.alert_logout_confirm_message);
            string alertConfirmTitle = Resources.GetString(Resource.String.alert_logout_confirm_title);

            var alert = new Android.App.AlertDialog.Builder(this);
            alert.SetIcon(Resource.Drawable.ic_launcher);
            alert.SetNeutralButton(alertLeave, (s, ea) =>
            {
                GALMEREXSettings.LogOutUser(SharedPreferences);
                AndroidX.Core.App.NavUtils.NavigateUpTo(this, new Intent(this, typeof(LoginActivity)));
            });
            alert.SetNegativeButton(alertStay, (s, ea) => { });
            alert.SetMessage(alertConfirmMessage);
            alert.SetTitle(alertConfirmTitle);
            alert.Show();
        }



        /// <summary>
        /// Blank or whitespace-only registration or date shows a validation alert. If no form can
        /// be resolved, nothing happens and no message is shown; exceptions are only logged.
        /// </summary>
        public void startButtonOnClick()
        {
            var imm = (InputMethodManager)GetSystemService(Context.InputMethodService);
            imm.HideSoftInputFromWindow(regNumber.WindowToken, HideSoftInputFlags.NotAlways);
            if (String.IsNullOrWhiteSpace(regNumber.Text) || String.IsNullOrWhiteSpace(dateDisplay.Text))
            {
                string alertOk = Resources.GetString(Resource.String.alert_button_ok);
                string alertMessage = Resources.GetString(Resource.String.pre_use_alert_message_required);
                string alertTitle = Resources.GetString(Resource.String.alert_title_validation);

                var alert = new Android.App.AlertDialog.Builder(this);
                alert.SetIcon(Resource.Drawable.ic_launcher);
                alert.SetNeutralButton(alertOk, (s, ea) => { });
                alert.SetMessage(alertMessage);
                alert.SetTitle(alertTitle);
                alert.Show();
            }
            else
            {
                try
                {
                    if (preUseCheckUserForm == null)
                    {
                        try
                        {
                            preUseCheckUserForm = GlobalCache.Resolve<PreUseCheckUserForm>();
                        }
                        catch (Exception ex)
                        {
                            ConsoleWriter.WriteException(ex);
                        }
                    }
                    if (preUseCheckUserForm != null)
                    {
                        // A missing location preference counts as allowed. Coordinates are copied
                        // only when both stored values are non-zero, and 0 is also what a missing
                        // key returns, so otherwise the form keeps its earlier coordinates.
                        if (SharedPreferences != null &&
                            SharedPreferences.GetBoolean("PREF_LOCATION_ALLOWED", true) &&
                            !ObviLioSettings.IsLocationCancelled)
                        {
                            float latitude = SharedPreferences.GetFloat("PREF_LOCATION_LAT",0);
                            float longitude = SharedPreferences.GetFloat("PREF_LOCATION_LONG",0);

                            if (latitude != 0 && longitude != 0)
                            {
                                preUseCheckUserForm.Latitude = latitude;
                                preUseCheckUserForm.Longitude = longitude;
                            }
                        }

                        preUseCheckUserForm.Reg = regNumber.Text;
                        // Strips all whitespace, so "AB12 CDE" becomes "AB12CDE"; the intent extra
                        // below still carries the text as typed.
                        preUseCheckUserForm.Reg =  Regex.Replace(preUseCheckUserForm.Reg, @"\s+", "");
                        preUseCheckUserForm.ReportDate = DateTime.Now;
                        preUseCheckUserForm.TimeStamp = DateTime.Now;
                        // CheckStartTime keeps the actual current time, while ReportDate and
                        // TimeStamp are replaced below by the displayed date.
                        preUseCheckUserForm.CheckStartTime = DateTime.Now;

                        DateTime reportDate = DateTime.Now;
                        // The displayed text holds only a date, so the parsed value is midnight of
                        // that day.
                        DateTime.TryParse(dateDisplay.Text, out reportDate);
                        preUseCheckUserForm.ReportDate = reportDate;
                        preUseCheckUserForm.TimeStamp = reportDate;


                        // The form itself is not placed in the intent; only the title and the
                        // registration travel as extras.
                        var intent = new Intent(this.BaseContext, typeof(CompleteNewPreUseCheckItemsActivity));
                        intent.PutExtra("Title", "Select Pre-Use Template");
                        intent.PutExtra("VEHICLE_REG_NUM", regNumber.Text);
                        StartActivity(intent);
                    }
                }
                catch (Exception ex)
                {
                    ConsoleWriter.WriteException(ex);
                }
            }
        }

        /// <summary>
        /// Stores the picked date and refreshes the text that startButtonOnClick later parses.
        /// </summary>
        private void OnDateSet(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            date = e.Date;
            UpdateDisplay();
        }
        private void UpdateDisplay()
        {
            dateDisplay.Text =
                date.ToString("d")
                ;
        }

        /// <summary>
        /// Only Leave runs the default back behaviour; Stay keeps the screen open.
        /// </summary>
        public override void OnBackPressed()
        {
            string alertStay = Resources.GetString(Resource.String.alert_button_stay);
            string alertLeave = Resources.GetString(Resource.String.alert_button_leave);
            string alertConfirmMessage = Resources.GetString(Resource.String.back_confirm_message);
            string alertConfirmTitle = Resources.GetString(Resource.String.back_confirm_title);

            var alert = new Android.App.AlertDialog.Builder(this);
            alert.SetIcon(Resource.Drawable.ic_launcher);
            alert.SetNeutralButton(alertLeave, (s, ea) =>
            {
                base.OnBackPressed();
            });
            alert.SetNegativeButton(alertStay, (s, ea) => { });
            alert.SetMessage(alertConfirmMessage);
            alert.SetTitle(alertConfirmTitle);
            alert.Show();
        }

        /// <summary>
        /// Location handling is set up on every resume. The login check runs on a worker thread,
        /// and its outcome is read through Result; when it is false, the user is sent up to
        /// LoginActivity.
        /// </summary>
        protected override async void OnResume()
        {
            base.OnResume();
            InitializeLocationManager(1000L, true);

            if (!(await Task.Factory.StartNew(() => GALMEREXSettings.IsUserLoggedIn(SharedPreferences))).Result)
            {
                AndroidX.Core.App.NavUtils.NavigateUpTo(this, new Intent(this, typeof(LoginActivity)));
            }
        }
    }
}
