/*
 * Collects an odometer reading and unit for a pre-use check form held in GlobalCache. It adds
 * location, the current time and user details to the form, saves it through the local service, and
 * then opens the confirmation screen. OnCreate fills the fields from the resolved form, and
 * SubmitPreUseCheckForm writes into that same object, resolving it again if OnCreate got none. The
 * sign button checks the input before submitting, while home, logout, back button and system back
 * each ask for confirmation. When no AppUser is cached, the user is fetched on a separate thread
 * with the login view model's credentials, and navigation is posted back to the UI thread.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Core.App;
using ObviLio.Cache;
using ObviLio.Data;
using ObviLio.Services;
using ObviLio.Utilities;
using ObviLio.ViewModels;
using FenviRio.Classes;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace FenviRio
{
    /// <summary>
    /// SingleTop reuses an instance that is already on top of the stack. The listed configuration
    /// changes are handled without recreating the activity, so a rotation or keyboard change keeps
    /// the typed reading and the fields. The parent declared here and in the meta-data is the
    /// target of Up navigation.
    /// </summary>
    [Activity(Label = "SELRALIN GALMEREX", LaunchMode = Android.Content.PM.LaunchMode.SingleTop, Theme = "@style/MyTheme", Icon = "@drawable/ic_launcher", ParentActivity = typeof(SendMileageUpdateActivity), ConfigurationChanges = Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize, WindowSoftInputMode = SoftInput.AdjustResize)]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "FenviRio.SendMileageUpdateActivity")]
    public class UpdateVehicleMileageActivity : BaseGalmerexFragmentActivity
    {
        /// <summary>
        /// The form being filled, resolved from GlobalCache in OnCreate and again on submit if
        /// still null. It stays null when the cache has none or the lookup throws, and then
        /// submitting saves nothing.
        /// </summary>
        private PreUseCheckUserForm preUseCheckUserForm;
        private EditText odoReading;
        private Spinner odoUnit;
        /// <summary>
        /// Either the cached user or the one fetched by the background login; its ids and names are
        /// copied onto the form before saving.
        /// </summary>
        private AppUser user;
        /// <summary>
        /// Resolved from ServiceContainer on the first submit and reused after that.
        /// </summary>
        private IR2CLocalService service;

        protected override void OnCreate(Bundle bundle)
        {
            // A window feature must be requested before SetContentView adds content, so this call
            // comes first.
            RequestWindowFeature(WindowFeatures.NoTitle);
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.Updated_Vehicle_Odo);
            odoReading = FindViewById<EditText>(Resource.Id.odoReading);
            odoUnit = FindViewById<Spinner>(Resource.Id.odoUnit);
            // The spinner positions follow the order of ObviLioSettings.odoMeterUnits, and the
            // saved Unit is restored by casting it to that position, so this list and the Units
            // enum must keep the same order.
            var spinnerAdapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem, ObviLioSettings.odoMeterUnits);
            odoUnit.Adapter = spinnerAdapter;
            Button signButton = FindViewById<Button>(Resource.Id.signButtonInModal);
            Button homeButton = FindViewById<Button>(Resource.Id.HomeButton);
            Button logoutButton = FindViewById<Button>(Resource.Id.Logoutbutton);
            Button backButton = FindViewById<Button>(Resource.Id.Backbutton);
            signButton.Click += SignButtonOnClick;
            homeButton.Click += homeButton_Click;
            logoutButton.Click += logoutButton_Click;
            backButton.Click += backButton_Click;
            // A failed cache lookup is only logged, and the screen opens with empty fields.
            try
            {
                preUseCheckUserForm = GlobalCache.Resolve<PreUseCheckUserForm>();
                if (preUseCheckUserForm != null)
                {
                    odoReading.Text = preUseCheckUserForm.OdometerReading;
                    // The adapter is attached above before this call, so the position exists. An
                    // unset Unit leaves the spinner on its first item.
                    if (preUseCheckUserForm.Unit.HasValue) odoUnit.SetSelection((int)preUseCheckUserForm.Unit.Value);
                }
            }
            catch(Exception ex)
            {
                ConsoleWriter.WriteException(ex);
            }
        }

        private void backButton_Click(object sender, EventArgs e)
        {
            string cancelButtonText = Resources.GetString(Resource.String.CancelButtonText);
            string OKButtonText = Resources.GetString(Resource.String.OKButtonText);
            string messageString = Resources.GetString(Resource.String.BackBottonMessage);
            string titleString = Resources.GetString(Resource.String.TitleString);
            // The neutral button (OK) performs the leave action, and the negative button (Cancel)
            // only closes the dialog; the same layout is used in every confirmation dialog on
            // these screens.
            new AlertDialog.Builder(this)
                .SetIcon(Resource.Drawable.ic_launcher)
                .SetNeutralButton(OKButtonText, delegate
                {
                    Finish();
                })
                .SetNegativeButton(cancelButtonText, delegate { })

                .SetMessage(messageString)
                .SetTitle(titleString)
                .Show();
        }

        private void logoutButton_Click(object sender, EventArgs e)
        {
            LogoutAlert();
        }

        private void LogoutAlert()
        {
            string cancelButtonText = Resources.GetString(Resource.String.CancelButtonText);
            string OKButtonText = Resources.GetString(Resource.String.OKButtonText);
            string messageString = Resources.GetString(Resource.String.LogoutConfirmMessage);
            string titleString = Resources.GetString(Resource.String.LogoutMessage);
            new AlertDialog.Builder(this)
                .SetIcon(Resource.Drawable.ic_launcher)
                .SetNeutralButton(OKButtonText, delegate 
                {
                    GALMEREXSettings.LogOutUser(SharedPreferences);
                    NavUtils.NavigateUpTo(this, new Intent(this, typeof(LoginActivity)));
                })
                .SetNegativeButton(cancelButtonText, delegate { })

                .SetMessage(messageString)
                .SetTitle(titleString)
                .Show();
        }

        /// <summary>
        /// On OK, NavUtils goes up to HomeActivity; nothing on the form is changed or saved.
        /// </summary>
        private void homeButton_Click(object sender, EventArgs e)
        {
            string cancelButtonText = Resources.GetString(Resource.String.CancelButtonText);
            string OKButtonText = Resources.GetString(Resource.String.OKButtonText);
            string messageString = Resources.GetString(Resource.String.HomeMessage);
            string titleString = Resources.GetString(Resource.String.ContinueString);
            new AlertDialog.Builder(this)
                .SetIcon(Resource.Drawable.ic_launcher)
                .SetNeutralButton(OKButtonText, delegate
                {
                    NavUtils.NavigateUpTo(this, new Intent(this, typeof(HomeActivity)));
                })
                .SetNegativeButton(cancelButtonText, delegate { })

                .SetMessage(messageString)
                .SetTitle(titleString)
                .Show();
        }

        /// <summary>
        /// Checks the reading and unit and, when both are present, hands off to
        /// SubmitPreUseCheckForm without awaiting it.
        /// </summary>
        private void SignButtonOnClick(object sender, EventArgs eventArgs)
        {
            string cancelButtonText = Resources.GetString(Resource.String.CloseButtonText);
            string messageString = Resources.GetString(Resource.String.IssueMessage);
            string titleString = Resources.GetString(Resource.String.Issues);

            InputMethodManager inputMethodManager = (InputMethodManager)GetSystemService(Context.InputMethodService);
            // The keyboard is hidden before the check, so it closes whether the issue dialog
            // appears or the form is submitted.
            inputMethodManager.HideSoftInputFromWindow(odoReading.WindowToken, HideSoftInputFlags.NotAlways);

            try
            {
                // An empty reading shows the issue dialog and stops here. A null selected unit
                // makes ToString throw a NullReferenceException, which the SystemException handler
                // below writes to the console without showing a dialog.
                if (odoReading.Text == null || odoReading.Text == "" || odoUnit.SelectedItem.ToString() == null || odoUnit.SelectedItem.ToString() == "")
                {
                    new AlertDialog.Builder(this)
                    .SetIcon(Resource.Drawable.ic_launcher)
                    .SetNeutralButton(cancelButtonText, delegate
                    {
                    })
                    .SetMessage(messageString)
                    .SetTitle(titleString)
                    .Show();
                    return;
                }
                else
                {
                    int mileage = 0;
                    int.TryParse(odoReading.Text, out mileage);
                    SubmitPreUseCheckForm();
                }
            }
            catch (SystemException se)
            {
                System.Console.Write(se);
            }
        }

        /// <summary>
        /// Runs as async void, so SignButtonOnClick returns at the first await while the save and
        /// navigation carry on afterwards.
        /// </summary>
        private async void SubmitPreUseCheckForm()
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

            // With no form available nothing is saved and the screen stays open.
            if(preUseCheckUserForm != null)
            {
                preUseCheckUserForm.Type = "Mileage";
                preUseCheckUserForm.OdometerReading = odoReading.Text;
                // Enum.Parse needs the spinner text to parse as a Units member. If it does not,
                // the error is logged and the unit is cleared, and the submit goes on.
                try { preUseCheckUserForm.Unit = (ObviLio.Operational_Data.Units)Enum.Parse(typeof(ObviLio.Operational_Data.Units), odoUnit.SelectedItem.ToString()); }
                catch (Exception ex)
                {
                    ConsoleWriter.WriteException(ex);
                    preUseCheckUserForm.Unit = null;
                }

                // Location is copied only when the preference allows it (a missing key counts as
                // allowed), the location was not cancelled, and both stored coordinates are
                // non-zero. A stored 0 counts as no fix, so latitude 51.5 with longitude 0 leaves
                // the form's coordinates unchanged.
                if (SharedPreferences != null && SharedPreferences.GetBoolean("PREF_LOCATION_ALLOWED", true))
                {
                    if(!ObviLioSettings.IsLocationCancelled)
                    {
                        var latitude = SharedPreferences.GetFloat("PREF_LOCATION_LAT", 0);
                        var longitude = SharedPreferences.GetFloat("PREF_LOCATION_LONG", 0);

                        if (latitude != 0 && longitude != 0)
                        {
                            preUseCheckUserForm.Latitude = latitude;
                            preUseCheckUserForm.Longitude = longitude;
                        }
                    }
                }

                // A single clock reading feeds both fields, so they share one time. Each keeps its
                // own date and takes the current time of day: a ReportDate at midnight submitted
                // at 14:05:09 becomes that same day at 14:05:09.
                var currentDateTime = DateTime.Now;
                preUseCheckUserForm.ReportDate = new DateTime(preUseCheckUserForm.ReportDate.Year, preUseCheckUserForm.ReportDate.Month, preUseCheckUserForm.ReportDate.Day, currentDateTime.Hour, currentDateTime.Minute, currentDateTime.Second);
                preUseCheckUserForm.TimeStamp = new DateTime(preUseCheckUserForm.TimeStamp.Year, preUseCheckUserForm.TimeStamp.Month, preUseCheckUserForm.TimeStamp.Day, currentDateTime.Hour, currentDateTime.Minute, currentDateTime.Second);

                // A failed lookup is logged and treated like no cached user, which leads to the
                // login branch below.
                try { user = GlobalCache.Resolve<AppUser>(); }
                catch(Exception ex)
                {
                    ConsoleWriter.WriteException(ex);
                }
                if(user != null)
                {
                    preUseCheckUserForm.UserID = user.UserId;
                    preUseCheckUserForm.DisplayName = user.Name;
                    preUseCheckUserForm.UserName = user.Username;
                    preUseCheckUserForm.AutoLoginID = user.AutoLoginID;
                    preUseCheckUserForm.SiteID = user.SiteID;

                    if (service == null) service = ServiceContainer.Resolve<IR2CLocalService>();
                    // The save runs on a pool thread. The await resumes on the UI thread, so the
                    // next screen opens only after the save has returned.
                    await Task.Factory.StartNew(() => {
                        service.SaveNewUserFormLocallyFromCache();
                    });

                    Intent intent = new Intent(this, typeof(UpdatedVehicleMileageActivity));
                    StartActivity(intent);
                    // Finish removes this screen, so going back from the confirmation screen does
                    // not land here.
                    Finish();
                }
                else
                {
                    // Without a cached user, the user is fetched again with the credentials still
                    // held by the login view model.
                    var loginViewModel = ServiceContainer.Resolve<LoginViewModel>();
                    // The lambda is async, so the new thread ends at its first await and the rest
                    // continues on pool threads. The form fields are set there, and only the
                    // navigation is posted to the UI thread.
                    Thread loginThread = new Thread(async () =>
                    {
                        // A failed lookup is logged and counts as no user.
                        AppUser appUser = null;
                        try { appUser = await ObviLioSettings.GetAppUserAsync(loginViewModel.Username, loginViewModel.Password, loginViewModel.SiteID); }
                        catch (Exception ex) { ConsoleWriter.WriteException(ex); }
                        user = appUser;
                        // If no user comes back, nothing more happens and the screen stays open
                        // with the form unsaved.
                        if (user != null)
                        {
                            preUseCheckUserForm.UserID = user.UserId;
                            preUseCheckUserForm.DisplayName = user.Name;
                            preUseCheckUserForm.UserName = user.Username;
                            preUseCheckUserForm.AutoLoginID = user.AutoLoginID;
                            preUseCheckUserForm.SiteID = user.SiteID;
                            if (service == null) service = ServiceContainer.Resolve<IR2CLocalService>();
                            await Task.Factory.StartNew(() => {
                                service.SaveNewUserFormLocallyFromCache();
                            });
                            // StartActivity and Finish are posted with RunOnUiThread because this
                            // code runs off the UI thread.
                            RunOnUiThread(() =>
                            {
                                Intent intent = new Intent(this, typeof(UpdatedVehicleMileageActivity));
                                StartActivity(intent);
                                Finish();
                            });
                        }
                    });
                    loginThread.Start();
                }
            }
        }

        protected override async void OnResume()
        {
            base.OnResume();

            InitializeLocationManager(1000, true);

            // IsUserLoggedIn returns a Task, so StartNew yields a nested task, and the inner one is
            // awaited too, so the UI thread does not wait for it.
            var result = await Task.Factory.StartNew(() =>
            {
                return GALMEREXSettings.IsUserLoggedIn(SharedPreferences);
            });

            // A failed login check sends Up navigation to the login screen.
            if (!await result)
            {
                NavUtils.NavigateUpTo(this, new Intent(this, typeof(LoginActivity)));
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
        }

        /// <summary>
        /// System back asks first as well. Only OK passes the press on to the base handling, and
        /// Cancel leaves the screen as it is.
        /// </summary>
        public override void OnBackPressed()
        {
            string cancelButtonText = Resources.GetString(Resource.String.CancelButtonText);
            string OKButtonText = Resources.GetString(Resource.String.OKButtonText);
            string messageString = Resources.GetString(Resource.String.BackBottonMessage);
            string titleString = Resources.GetString(Resource.String.TitleString);
            new AlertDialog.Builder(this)
                .SetIcon(Resource.Drawable.ic_launcher)
                .SetNeutralButton(OKButtonText, delegate
                {
                    base.OnBackPressed();
                }
                )
                .SetNegativeButton(cancelButtonText, delegate { })
                .SetMessage(messageString)
                .SetTitle(titleString)
                .Show();
        }
    }
}
