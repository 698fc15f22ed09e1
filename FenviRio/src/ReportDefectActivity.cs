/*
 * Shows a screen where a driver enters a vehicle registration, typed or read by a barcode scanner,
 * picks a report date and starts a defect report. On Start, a new PreUseCheckUserForm holding one
 * defect item is built from the entered registration, the picked date and any stored coordinates,
 * then registered in GlobalCache, and ReportDefectDescriptionActivity is opened.
 * InitialiseActivity inflates the layout and wires every handler. It runs at creation and again
 * after each scan, because scanning swaps the whole content view for the scanner. Back, home and
 * logout each ask for confirmation first, and every resume sends the user to the login screen when
 * no login is recorded.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Views.InputMethods;
using AndroidX.Core.App;
using Android.Views;
using FenviRio.Classes;
using ObviLio.Data;
using ObviLio.Cache;
using ObviLio.Utilities;
using Android.Graphics.Drawables;
using Android.Graphics;
using AndroidX.ExifInterface.Media;
using AndroidX.Fragment.App;
using FenviRio.Fragments;
using ZXing.Net.Maui;
using System.Net.Mail;
using Microsoft.Maui.Platform;

namespace FenviRio
{
    /// <summary>
    /// SingleTop reuses an instance already on top instead of stacking a new one. The listed
    /// configuration changes are handled without recreating the activity, so a rotation or keyboard
    /// change keeps the fields, including the picked date.
    /// </summary>
    [Activity(Label = "SELRALIN GALMEREX", Theme = "@style/MyTheme", ParentActivity = typeof(HomeActivity), WindowSoftInputMode = SoftInput.AdjustResize, LaunchMode = Android.Content.PM.LaunchMode.SingleTop, ConfigurationChanges = (Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.KeyboardHidden), Icon = "@drawable/ic_launcher") ]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "FenviRio.HomeActivity")]
    public class ReportDefectActivity : BaseGalmerexFragmentActivity
    {
        /// <summary>
        /// Holds the form built by ReportDefect. The confirmation dialogs set it back to null
        /// before leaving the screen.
        /// </summary>
        private PreUseCheckUserForm preUseCheckUserForm;

        private Button startButton;
        private EditText searchRegNumber;
        private EditText dateDisplay;
        /// <summary>
        /// Id passed to ShowDialog and matched in OnCreateDialog to build the date picker.
        /// </summary>
        private const int DATE_DIALOG_ID = 0;
        /// <summary>
        /// Currently selected report date. It starts as today, is changed by OnDateSet and is shown
        /// in dateDisplay.
        /// </summary>
        private DateTime date;

        /// <summary>
        /// One scanner instance serves every scan tap, so its event subscription is managed by hand
        /// in the tap handler.
        /// </summary>
        private BarcodeScanner _scanner = new BarcodeScanner();

        protected override void OnCreate(Bundle bundle)
        {
            // A window feature must be requested before any content is set, so this comes before
            // base.OnCreate and InitialiseActivity.
            RequestWindowFeature(WindowFeatures.NoTitle);

            base.OnCreate(bundle);

            //Set up our variables
            InitialiseActivity();
        }

        private void InitialiseActivity()
        {
            //Establish UI elements in local variables
            SetContentView(Resource.Layout.ReportDefect);
            startButton = FindViewById<Button>(Resource.Id.startButton);
            dateDisplay = FindViewById<EditText>(Resource.Id.dateTextView);
            Button datePicker = FindViewById<Button>(Resource.Id.dateButton);
            Button backButton = FindViewById<Button>(Resource.Id.backButton);
            Button homeButton = FindViewById<Button>(Resource.Id.homebutton);
            searchRegNumber = FindViewById<EditText>(Resource.Id.reg);

            dateDisplay = FindViewById<EditText>(Resource.Id.dateTextView);

            // Clears focus and hides the keyboard so it does not pop up over a freshly inflated
            // form, including after returning from a scan.
            searchRegNumber.ClearFocus();
            var inputManager = (InputMethodManager)GetSystemService(Android.Content.Context.InputMethodService);
            inputManager.HideSoftInputFromWindow(searchRegNumber.WindowToken,
                                                HideSoftInputFlags.NotAlways);
            // StateUnchanged keeps the keyboard in whatever state the line above left it, instead
            // of letting the manifest mode reopen it.
            this.Window.SetSoftInputMode(SoftInput.StateUnchanged);

            //Set Click events for buttons
            startButton.Click += StartButtonClickEventHandler;
            // The button with id homebutton leads to the logout confirmation, not to home.
            homeButton.Click += LogoutButtonOnClick;


            // The back button opens the home-navigation confirmation.
            backButton.Click += HomeButtonOnClick;
            datePicker.Click += delegate
            {
                //Open date picker interface
                ShowDialog(DATE_DIALOG_ID);
            };

            // Runs on every call, so re-initialising after a scan resets the picked date to today.
            date = DateTime.Today;

            FindViewById<Button>(Resource.Id.barcodeScanBox).Click += async delegate
            {
                // Removing before adding keeps exactly one subscription, so repeated taps do not
                // make one capture fire the handler several times.
                _scanner.BarcodeCapturedEvent -= Scanner_BarcodeCaptured;
                _scanner.BarcodeCapturedEvent += Scanner_BarcodeCaptured;
                // Builds a MAUI context from the app's service provider and this activity, which
                // ToPlatform needs to turn the scanner into a native Android view.
                var mauiContext = new Microsoft.Maui.MauiContext(Driver.Maui.App.MainApplication.MauiApp.Services, this);
                var renderer = _scanner.ToPlatform(mauiContext);

                // Replaces the whole form layout with the scanner view. The form comes back only
                // when a capture calls InitialiseActivity.
                this.SetContentView(renderer);
            };

            UpdateDisplay();
        }

        private void Scanner_BarcodeCaptured(object sender, BarcodeCapturedEventArgs e)
        {
            // All view work is posted to the UI thread, since the capture event is not guaranteed
            // to arrive on it.
            RunOnUiThread(() =>
            {
                _scanner.TurnOffTorch();
                // Re-inflates the form in place of the scanner view and rewires all handlers.
                // searchRegNumber then points at the new EditText, which is why the text is set
                // after this call.
                InitialiseActivity();

                // The toast text is the localized capture prefix followed by the raw scanned
                // value.
                var registrationOCR = this.Resources.GetString(Resource.String.registration_ocr_capture) + e.BarcodeCaptured;

                
                searchRegNumber.Text = e.BarcodeCaptured;
                Toast.MakeText(this, registrationOCR, ToastLength.Long).Show();
            });
        }

        /// <summary>
        /// Starts the report only when a registration is present. Empty or whitespace-only input
        /// shows an alert instead.
        /// </summary>
        private void StartButtonClickEventHandler(object sender, EventArgs e)
        {
            //Hide keyboard if open and test
            var inputManager = (InputMethodManager)GetSystemService(Android.Content.Context.InputMethodService);
            inputManager.HideSoftInputFromWindow(searchRegNumber.WindowToken, HideSoftInputFlags.NotAlways);

            // A SystemException raised while checking or building the report is written to the
            // log, and the user stays on this screen.
            try
            {
                // If the registration number has been entered, report the defect
                if (string.IsNullOrWhiteSpace(searchRegNumber.Text))
                {
                    var ok = Resources.GetString(Resource.String.ok);
                    var errorMsgBody = Resources.GetString(Resource.String.registration_number_required);
                    var errorMsgTitle = Resources.GetString(Resource.String.required_field_missing);
                    
                    //Alert Dialog
                    new Android.App.AlertDialog.Builder(this)
                                .SetIcon(Resource.Drawable.icon)
                                .SetNeutralButton(ok, delegate
                                {
                                    //cancel button code here (does nothing)
                                })
                                .SetMessage(errorMsgBody)
                                .SetTitle(errorMsgTitle)
                                .Show();
                }
                else
                {
                    ReportDefect();
                }
            }
            catch (SystemException se)
            {
                ConsoleWriter.WriteException(se);
            }
        }

        /// <summary>
        /// Builds a fresh single-item defect form from the screen's inputs, caches it and opens the
        /// description screen.
        /// </summary>
        private void ReportDefect()
        {
            //Grab form we have already loaded on startup
            try
            {
                // Any form already in the cache is looked up here. The field is then replaced by
                // the new form built below.
                preUseCheckUserForm = GlobalCache.Resolve<PreUseCheckUserForm>();

                if (preUseCheckUserForm != null)
                {
                    preUseCheckUserForm = null;
                }
            }
            catch (SystemException se)
            {
                Console.Write(se);
            }

            //Generate a new form
            preUseCheckUserForm = new PreUseCheckUserForm();

            //Store GPS coordinates for entire form if appropriate
            if (SharedPreferences != null && SharedPreferences.GetBoolean("PREF_LOCATION_ALLOWED", true) && ObviLioSettings.IsLocationCancelled == false)
            {
                float latitude = SharedPreferences.GetFloat("PREF_LOCATION_LAT", 0.0f);
                float longitude = SharedPreferences.GetFloat("PREF_LOCATION_LONG", 0.0f);

                // Zero is the stored default, so a zero value on either axis is treated as no fix,
                // and both coordinates are left unset.
                if (latitude != 0 && longitude != 0)
                {
                    preUseCheckUserForm.Latitude = latitude;
                    preUseCheckUserForm.Longitude = longitude;
                }
            }

            preUseCheckUserForm.Status = (int)Status.InComplete;
            preUseCheckUserForm.IsSynced = (int)UserFormSyncStatus.PendingSync;
            preUseCheckUserForm.Reg = searchRegNumber.Text;

            // Strips all whitespace from the registration, for example "X 1 Y" becomes "X1Y".
            preUseCheckUserForm.Reg = System.Text.RegularExpressions.Regex.Replace(preUseCheckUserForm.Reg, @"\s+", "");

            preUseCheckUserForm.Type = "Defect";
            preUseCheckUserForm.ReportDate = DateTime.Now;
            preUseCheckUserForm.TimeStamp = DateTime.Now;

            DateTime date = DateTime.Now;

            // UpdateDisplay writes the date with the culture's short pattern, which TryParse reads
            // back under the same culture. Text the user edited into an unparseable value falls
            // back to the current time.
            if (!DateTime.TryParse(dateDisplay.Text, out date))
            {
                date = DateTime.Now;
            }

            // Overwrites the two values set to DateTime.Now a few lines above with the chosen
            // date.
            preUseCheckUserForm.ReportDate = date;
            preUseCheckUserForm.TimeStamp = date;

            //Listify for one item
            preUseCheckUserForm.UserFormItems = new System.Collections.Generic.List<PreUseCheckUserFormItem>();

            PreUseCheckUserFormItem userFormItem = new PreUseCheckUserFormItem();
            userFormItem.Title = "Driver reported defect";
            userFormItem.LastModifiedDate = DateTime.Now;
            // The form holds exactly one item, ordered first, with one reference with id Q1 and
            // template item id 0.
            userFormItem.order = 1;
            userFormItem.References = new System.Collections.Generic.List<PreUseCheckTemplateItemReference>();

            preUseCheckUserForm.UserFormItems.Add(userFormItem);

            PreUseCheckTemplateItemReference itemReference =
                new PreUseCheckTemplateItemReference();
            itemReference.ReferenceId = "Q1";
            itemReference.Instruction = "Driver reported defect";
            itemReference.TemplateItemId = 0;

            userFormItem.References.Add(itemReference);

            //Register the form in the cache
            GlobalCache.Register<PreUseCheckUserForm>(preUseCheckUserForm);

            Intent intent = new Intent(this, typeof(ReportDefectDescriptionActivity));
            this.StartActivity(intent);
        }

        private void LogoutButtonOnClick(object sender, EventArgs e)
        {
            LogoutAlert();
        }

        private void HomeButtonOnClick(object sender, EventArgs e)
        {
            var ok = Resources.GetString(Resource.String.ok);
            var cancel = Resources.GetString(Resource.String.cancel);
            var msg = Resources.GetString(Resource.String.nav_home_disclaimer);
            var title = Resources.GetString(Resource.String.navigate_home);

            //Alert Dialog
            new Android.App.AlertDialog.Builder(this)
                        .SetIcon(Resource.Drawable.icon)
                        .SetNeutralButton(ok, delegate
                        {
                            // Confirming drops the form being built and navigates up to
                            // HomeActivity. Cancel just closes the dialog.
                            preUseCheckUserForm = null;
                            NavUtils.NavigateUpTo(this, new Intent(this, typeof(HomeActivity)));
                        })
                        .SetNegativeButton(cancel, delegate
                        {
                            //cancel button code here (does nothing)
                        })
                        .SetMessage(msg)
                        .SetTitle(title)
                        .Show();
        }

        //Create the date picker dialog
        protected override Dialog OnCreateDialog(int id)
        {
            switch (id)
            {
                case DATE_DIALOG_ID:
                    // DatePickerDialog months are zero-based, so the month is passed minus one.
                    // For example, the third month is passed as 2.
                    return new DatePickerDialog(this, OnDateSet, date.Year, date.Month - 1, date.Day);
            }
            // Any other dialog id yields no dialog.
            return null;
        }

        private void OnDateSet(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            date = e.Date;
            UpdateDisplay();
        }

        private void UpdateDisplay()
        {
            // The "d" format is the current culture's short date pattern.
            dateDisplay.Text = date.ToString("d");
        }
        //Intercept touch action and stop the parent view from intercepting it
        public bool OnTouch(View v, MotionEvent e)
        {
            // On touch down, the grandparent view is told not to intercept later events, so a
            // scrolling container does not take the gesture. On touch up, interception is allowed
            // again.
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    v.Parent.Parent.RequestDisallowInterceptTouchEvent(true);
                    break;
                case MotionEventActions.Up:
                    v.Parent.Parent.RequestDisallowInterceptTouchEvent(false);
                    break;
            }
            // The event is still passed to the view itself, and returning true marks it as
            // consumed.
            v.OnTouchEvent(e);
            return true;
        }

        public override void OnBackPressed()
		{
			var ok = Resources.GetString(Resource.String.ok);
			var cancel = Resources.GetString(Resource.String.cancel);
			var msg = Resources.GetString(Resource.String.nav_back_disclaimer);
			var title = Resources.GetString(Resource.String.navigate_back);

			//Alert Dialog
			new Android.App.AlertDialog.Builder(this)
						.SetIcon(Resource.Drawable.icon)
						.SetNeutralButton(ok, delegate
						{
							// Confirming clears the form and runs the normal back behaviour.
							// Cancel keeps the user on this screen.
							preUseCheckUserForm = null;
							base.OnBackPressed();
						})
						.SetNegativeButton(cancel, delegate
						{
							//cancel button code here (does nothing)
						})
						.SetMessage(msg)
						.SetTitle(title)
						.Show();
		}

        private void LogoutAlert()
        {
            var ok = Resources.GetString(Resource.String.ok);
            var cancel = Resources.GetString(Resource.String.cancel);
            var msg = Resources.GetString(Resource.String.nav_logout_disclaimer);
            var title = Resources.GetString(Resource.String.app_logout);

            //Alert Dialog
            new Android.App.AlertDialog.Builder(this)
                        .SetIcon(Resource.Drawable.icon)
                        .SetNeutralButton(ok, delegate
                        {
                            // Confirming logs the user out through GALMEREXSettings with this
                            // activity's preferences, clears the form and navigates up to
                            // LoginActivity.
                            GALMEREXSettings.LogOutUser(this.SharedPreferences);
                            preUseCheckUserForm = null;
                            NavUtils.NavigateUpTo(this, new Intent(this, typeof(LoginActivity)));
                        })
                        .SetNegativeButton(cancel, delegate
                        {
                            //cancel button code here (does nothing)
                        })
                        .SetMessage(msg)
                        .SetTitle(title)
                        .Show();
        }

        protected async override void OnResume()
        {
            base.OnResume();

            // The location manager is started on every resume, so coordinates can be refreshed
            // while this screen is shown.
            InitializeLocationManager(1000, true);

            // The login check runs on a worker task. If it reports no logged-in user, the screen
            // navigates up to LoginActivity.
            if (!(await System.Threading.Tasks.Task.Factory.StartNew(() => { return GALMEREXSettings.IsUserLoggedIn(this.SharedPreferences); })).Result)
            {
                NavUtils.NavigateUpTo(this, new Intent(this, typeof(LoginActivity)));
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
        }
    }
}
