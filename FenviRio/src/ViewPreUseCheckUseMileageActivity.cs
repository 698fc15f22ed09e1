/*
 * Shows the odometer reading and unit of the form held in ObviLioSettings.PreUseCheckUserForm in
 * disabled controls, so the screen is view-only. Next opens the mileage-and-signature screen
 * without asking. Back, home, logout and the hardware back key each show a yes/no dialog whose
 * neutral button performs the action. OnResume opens the shared preferences if needed and asks
 * GALMEREXSettings.IsUserLoggedIn through Task.Factory.StartNew. It navigates up to the login
 * screen when the answer is false.
 */
using System;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Content;
using AndroidX.Core.App;
using ObviLio.Utilities;
using FenviRio.Classes;
using System.Threading.Tasks;

namespace FenviRio
{
    /// <summary>
    /// ScreenSize is among the handled configuration changes, so rotation keeps this activity
    /// instead of recreating it.
    /// </summary>
    [Activity(Label = "SELRALIN GALMEREX", WindowSoftInputMode = Android.Views.SoftInput.AdjustResize, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.ScreenSize, Icon = "@drawable/ic_launcher", ParentActivity = typeof(BrowsePreCheckUserFormsActivity), Theme = "@style/MyTheme", LaunchMode = Android.Content.PM.LaunchMode.SingleTop), MetaData(@"android.support.PARENT_ACTIVITY", Value = "FenviRio.BrowsePreCheckUserFormsActivity")]
    public class ViewPreUseCheckUseMileageActivity : AndroidX.Fragment.App.FragmentActivity
    {
        EditText odoReading;
        Spinner odoUnit;
        /// <summary>
        /// Opened by OnResume or the logout dialog, whichever runs first, and reused afterwards.
        /// </summary>
        ISharedPreferences _preference;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Window features must be requested before any content is set, so this comes ahead of
            // SetContentView.
            RequestWindowFeature(Android.Views.WindowFeatures.NoTitle);
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.ViewPreUseCheckUserMileageLayout);

            odoReading = FindViewById<EditText>(Resource.Id.txtOdoReading);
            odoReading.Enabled = false;
            odoUnit = FindViewById<Spinner>(Resource.Id.spnOdoUnit);
            odoUnit.Enabled = false;

            // The spinner lists ObviLioSettings.odoMeterUnits in order, and the stored unit is
            // later used as a position into this list.
            ArrayAdapter<string> odoMeterUnitAdapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerDropDownItem, ObviLioSettings.odoMeterUnits);
            odoUnit.Adapter = odoMeterUnitAdapter;

            Button homeButton = FindViewById<Button>(Resource.Id.home);
            Button logoutButton = FindViewById<Button>(Resource.Id.logout);
            Button backButton = FindViewById<Button>(Resource.Id.back);
            Button nextButton = FindViewById<Button>(Resource.Id.next);

            homeButton.Click += homeButton_Click;
            logoutButton.Click += logoutButton_Click;
            backButton.Click += backButton_Click;
            nextButton.Click += nextButton_Click;

            try
            {
                // With no current form the reading stays empty and the spinner keeps its first
                // entry.
                if (ObviLioSettings.PreUseCheckUserForm != null)
                {
                    odoReading.Text = ObviLioSettings.PreUseCheckUserForm.OdometerReading;

                    if (ObviLioSettings.PreUseCheckUserForm.Unit.HasValue)
                    {
                        // The unit's numeric value is the spinner position, so value 1 selects the
                        // second entry of odoMeterUnits; the list order must match those values.
                        odoUnit.SetSelection((int)ObviLioSettings.PreUseCheckUserForm.Unit.Value);
                    }
                }
            }
            catch (SystemException ex)
            {
                // A SystemException while filling the fields is only written to the console, and
                // the screen still opens with whatever was set before the failure.
                System.Console.Write(ex);
            }
        }

        private void nextButton_Click(object sender, EventArgs e)
        {
            // Starts the next screen on top of this one; this activity is not finished, so back
            // returns here.
            Intent intent = new Intent(this, typeof(ViewPreUseCheckMileageAndSignature));
            StartActivity(intent);
        }

        private void backButton_Click(object sender, EventArgs e)
        {
            string strNeutralButton = this.Resources.GetString(Resource.String.YesButtonText);
            string strNegButton = this.Resources.GetString(Resource.String.NoButtonText);
            string Message = this.Resources.GetString(Resource.String.ConfirmBackMessage);
            string Title = this.Resources.GetString(Resource.String.ConfirmBackTitle);

            // The neutral button acts as Yes and finishes the activity, while the negative button
            // only closes the dialog.
            new AlertDialog.Builder(this)
                .SetIcon(Resource.Drawable.ic_launcher)
                .SetNeutralButton(strNeutralButton, delegate
                {
                    Finish();
                })
                .SetNegativeButton(strNegButton, delegate { })
                .SetMessage(Message)
                .SetTitle(Title)
                .Show();
        }

        private void logoutButton_Click(object sender, EventArgs e)
        {
            LogoutAlert();
        }

        void LogoutAlert()
        {
            string YesButton = this.Resources.GetString(Resource.String.YesButtonText);
            string NoButton = this.Resources.GetString(Resource.String.NoButtonText);
            string Message = this.Resources.GetString(Resource.String.LogoutMessage);
            string Title = this.Resources.GetString(Resource.String.LogoutTitle);

            new AlertDialog.Builder(this)
                .SetIcon(Resource.Drawable.ic_launcher)
                .SetNeutralButton(YesButton, (s, ea) =>
                {
                    if (_preference == null)
                    {
                        _preference = ApplicationContext.GetSharedPreferences(ObviLioSettings.APP_NAME, FileCreationMode.Private);
                    }
                    // The login state kept in these preferences is cleared before moving to the
                    // login screen.
                    GALMEREXSettings.LogOutUser(_preference);
                    // NavUtils.NavigateUpTo clears the activities above the target on the task and
                    // finishes this one.
                    NavUtils.NavigateUpTo(this, new Intent(this, typeof(LoginActivity)));
                })
                .SetNegativeButton(NoButton, delegate { })
                .SetMessage(Message)
                .SetTitle(Title)
                .Show();
        }

        private void homeButton_Click(object sender, EventArgs e)
        {
            string YesButton = this.Resources.GetString(Resource.String.YesButtonText);
            string NoButton = this.Resources.GetString(Resource.String.NoButtonText);
            string Message = this.Resources.GetString(Resource.String.HomeMessage);
            string Title = this.Resources.GetString(Resource.String.HomeTitle);

            new AlertDialog.Builder(this)
                .SetIcon(Resource.Drawable.ic_launcher)
                .SetNeutralButton(YesButton, (s, ea) =>
                {
                    // Home only navigates up; the stored form is left in ObviLioSettings.
                    NavUtils.NavigateUpTo(this, new Intent(this, typeof(HomeActivity)));
                })
                .SetNegativeButton(NoButton, delegate { })
                .SetMessage(Message)
                .SetTitle(Title)
                .Show();
        }

        protected override async void OnResume()
        {
            base.OnResume();
            if (_preference == null)
            {
                _preference = ApplicationContext.GetSharedPreferences(ObviLioSettings.APP_NAME, FileCreationMode.Private);
            }

            // The login check runs in a task, and the screen stays visible until the awaited
            // result arrives.
            bool isLoggedIn = (await Task.Factory.StartNew(() => GALMEREXSettings.IsUserLoggedIn(_preference))).Result;

            if (!isLoggedIn)
            {
                // A logged-out state found at any resume, including a return to this screen, sends
                // the user to the login screen.
                NavUtils.NavigateUpTo(this, new Intent(this, typeof(LoginActivity)));
            }
        }

        public override void OnBackPressed()
        {
            string YesButton = this.Resources.GetString(Resource.String.YesButtonText);
            string NoButton = this.Resources.GetString(Resource.String.NoButtonText);
            string Message = this.Resources.GetString(Resource.String.ConfirmBackMessage);
            string Title = this.Resources.GetString(Resource.String.ConfirmBackTitle);

            new AlertDialog.Builder(this)
                .SetIcon(Resource.Drawable.ic_launcher)
                .SetNeutralButton(YesButton, (s, ea) =>
                {
                    // The default back handling runs only after the user confirms, so the key
                    // alone never leaves the screen.
                    base.OnBackPressed();
                })
                .SetNegativeButton(NoButton, delegate { })
                .SetMessage(Message)
                .SetTitle(Title)
                .Show();
        }
    }
}
