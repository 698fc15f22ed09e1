/*
 * Confirmation screen shown after a mileage update. It displays a success message and, on resume,
 * sends the cached pre-use form to the server when the form is flagged SyncNow. Home, back and
 * confirmed logout each discard the cached form through DisposePreUseCheckUserForm before
 * navigating. The shared preferences are opened lazily from the app's private store, both in the
 * logout handler and in OnResume, and a user who is not logged in is sent to login.
 */
using System;
using System.Threading.Tasks;
using ObviLio.Cache;
using ObviLio.Data;
using ObviLio.Services;
using ObviLio.Utilities;
using FenviRio.Classes;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace FenviRio
{
    [Activity(Label = "SELRALIN GALMEREX", ParentActivity = typeof(UpdateMileageDeclarationAndSignatureActivity), MainLauncher = false, Icon = "@drawable/ic_launcher", LaunchMode = LaunchMode.SingleTop, Theme = "@style/MyTheme", WindowSoftInputMode = SoftInput.AdjustResize, ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "FenviRio.UpdateVehicleMileageActivity")]
    public class UpdatedVehicleMileageActivity : Activity
    {
        private Resources resource;
        /// <summary>
        /// Opened from the application's private preferences on first need and then reused.
        /// </summary>
        private ISharedPreferences _preference;

        protected override void OnCreate(Bundle bundle)
        {
            RequestWindowFeature(WindowFeatures.NoTitle);
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.UpdateVehicleMileage);

            TextView txtStatusMessage = FindViewById<TextView>(Resource.Id.declaration_status_message);
            Button btnHome = FindViewById<Button>(Resource.Id.home_header_back_btn);
            Button btnlogout = FindViewById<Button>(Resource.Id.logout_header_back_btn);

            resource = Resources;

            // The success text is fixed; nothing here checks an outcome before showing it.
            txtStatusMessage.Text = resource.GetString(Resource.String.mileage_update_success_message);
                

            btnHome.Click += homeButton_Click;
            btnlogout.Click += logoutButton_Click;
        }

        private void logoutButton_Click(object sender, System.EventArgs e)
        {
            LogoutAlert();
        }

        private void LogoutAlert()
        {
            string alertStay = Resources.GetString(Resource.String.alert_button_stay);
            string alertLeave = Resources.GetString(Resource.String.alert_button_leave);
            string alertConfirmMessage = Resources.GetString(Resource.String.alert_logout_confirm_message);
            string alertConfirmTitle = Resources.GetString(Resource.String.alert_logout_confirm_title);

            var alert = new AlertDialog.Builder(this);
            alert.SetIcon(Resource.Drawable.ic_launcher);
            alert.SetNeutralButton(alertLeave, (s, ea) =>
            {
                // Opens the preferences here if OnResume has not already done so.
                if (_preference == null)
                {
                    _preference = ApplicationContext.GetSharedPreferences(ObviLioSettings.APP_NAME, FileCreationMode.Private);
                }
                GALMEREXSettings.LogOutUser(_preference);
                // Discards the cached form after logout so it is not reused.
                ObviLioSettings.DisposePreUseCheckUserForm();
                AndroidX.Core.App.NavUtils.NavigateUpTo(this, new Intent(this, typeof(LoginActivity)));
            });
            alert.SetNegativeButton(alertStay, (s, ea) => { });
            alert.SetMessage(alertConfirmMessage);
            alert.SetTitle(alertConfirmTitle);
            alert.Show();
        }

        private void homeButton_Click(object sender, System.EventArgs e)
        {
            // Discards the cached form before returning home.
            ObviLioSettings.DisposePreUseCheckUserForm();
            AndroidX.Core.App.NavUtils.NavigateUpTo(this, new Intent(this, typeof(HomeActivity)));
        }

        public override void OnBackPressed()
        {
            // Discards the form, runs the default back behaviour, and then also navigates up to
            // HomeActivity.
            ObviLioSettings.DisposePreUseCheckUserForm();
            base.OnBackPressed();
            AndroidX.Core.App.NavUtils.NavigateUpTo(this, new Intent(this, typeof(HomeActivity)));
        }

        /// <summary>
        /// If resolving the form or the service throws, the error is logged, both stay null and no
        /// sync is attempted.
        /// </summary>
        protected override async void OnResume()
        {
            base.OnResume();

            PreUseCheckUserForm preUseCheckUserForm = null;
            IR2CLocalService service = null;
            try
            {
                preUseCheckUserForm = GlobalCache.Resolve<PreUseCheckUserForm>();
                service = ServiceContainer.Resolve<IR2CLocalService>();
            }
            catch (Exception ex)
            {
                ConsoleWriter.WriteException(ex);
            }

            if (preUseCheckUserForm != null && service != null)
            {
                if (preUseCheckUserForm.IsSynced == (int)PreUseCheckUserForm.SyncType.SyncNow)
                {
                    try
                    {
                        // The flag is set to Synced before the sync starts, so a later resume does
                        // not send the same form again.
                        preUseCheckUserForm.IsSynced = (int)PreUseCheckUserForm.SyncType.Synced;
                        await Task.Factory.StartNew(() => service.SyncLocalToServer(preUseCheckUserForm, true, false, false, null));
                    }
                    catch (Exception ex)
                    {
                        ConsoleWriter.WriteException(ex);
                    }
                }
            }


            // Opened here if the logout handler has not already done so.
            if(_preference == null)
            {
                _preference = ApplicationContext.GetSharedPreferences(ObviLioSettings.APP_NAME, FileCreationMode.Private);
            }
            // The login check runs on a worker thread, and its outcome is read through Result; a
            // logged-out user is sent up to LoginActivity.
            if (!(await Task.Factory.StartNew(() => GALMEREXSettings.IsUserLoggedIn(_preference))).Result)
            {
                AndroidX.Core.App.NavUtils.NavigateUpTo(this, new Intent(this, typeof(LoginActivity)));
            }
        }
    }
}
