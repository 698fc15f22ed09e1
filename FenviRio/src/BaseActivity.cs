/*
 * Sends the user back to the login screen when the login view model reports inactivity on resume.
 * The inactivity clock is reset on every pause and again after every resume, so each check on
 * resume measures from the last pause.
 */
using Android.App;
using Android.Content;
using ObviLio.Cache;
using ObviLio.Data;
using ObviLio.Utilities;
using ObviLio.ViewModels;

namespace FenviRio
{
    [Activity(Label = "SELRALIN GALMEREX",
        Icon = "@drawable/ic_launcher", WindowSoftInputMode = Android.Views.SoftInput.AdjustResize, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.KeyboardHidden)]
    public class BaseActivity : Activity
    {
        private readonly LoginViewModel loginViewModel = ServiceContainer.Resolve<LoginViewModel>();

        protected override void OnPause()
        {
            base.OnPause();
            loginViewModel.ResetInactiveTime();
        }

        protected override void OnResume()
        {
            base.OnResume();

            if (loginViewModel.IsInactive)
            {
                var intent = new Intent(this, typeof(LoginActivity));
                // ClearTop finishes any activities above an existing LoginActivity in the task
                // instead of stacking another copy on top.
                intent.SetFlags(ActivityFlags.ClearTop);
                StartActivity(intent);
            }

            loginViewModel.ResetInactiveTime();
        }
    }
}
