/*
 * Final screen of a defect report: it shows a completion message and, on resume, marks an
 * in-progress cached pre-use form as approved and syncs it to the server in the background. It
 * then checks the login status, and its home and logout buttons both leave through NavigateUpTo.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using AndroidX.Core.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content.PM;
using FenviRio.Classes;
using ObviLio.Data;
using ObviLio.Cache;
using ObviLio.Utilities;
using ObviLio.Services;
using Android.Locations;

namespace FenviRio
{
    /// <summary>
    /// SingleTop means a repeat launch while this screen is on top reuses the same instance, which
    /// runs OnResume again rather than OnCreate.
    /// </summary>
    [Activity(ParentActivity = typeof(ReportDefectDeclarationAndSignatureActivity),
    ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.KeyboardHidden,
    Label = "SELRALIN GALMEREX",
    Theme = "@style/MyTheme",
    Icon = "@drawable/ic_launcher", WindowSoftInputMode = SoftInput.AdjustResize,
    LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "FenviRio.ReportDefectDeclarationAndSignatureActivity")]

    ///<summary>Report Defect Acive</summary>
    public class ReportedDefectActivity : Activity
    {
        /// <summary>
        /// Set in OnCreate and used only for the completion text.
        /// </summary>
        private Android.Content.Res.Resources resource;
        /// <summary>
        /// Created lazily from the app-private preferences named by ObviLioSettings.APP_NAME,
        /// either in OnResume or when logging out.
        /// </summary>
        private ISharedPreferences _preference;

        protected override void OnCreate(Bundle bundle)
        {
            RequestWindowFeature(WindowFeatures.NoTitle);
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.reportedDefect);
            TextView text = FindViewById<TextView>(Resource.Id.processCompleteText);
            Button homeButton = FindViewById<Button>(Resource.Id.homeButton);
            Button logoutButton = FindViewById<Button>(Resource.Id.logoutButton);
            resource = this.Resources;
            text.Text = resource.GetString(Resource.String.Reportdeftextcomplete);

            homeButton.Click += homeButton_Click;
            logoutButton.Click += logoutButton_Click;
            

        }

        private void logoutButton_Click(object sender, EventArgs e)
        {
            LogoutAlert();
        }

        private void LogoutAlert()
        {
            String progressComplete = Resources.GetString(Resource.String.progressComplete);
            String cancel = Resources.GetString(Resource.String.cancel);
            String signOutMessage = Resources.GetString(Resource.String.signOutMessage);
            String signOut = Resources.GetString(Resource.String.signOut);
            var alert = new AlertDialog.Builder(this);
            alert.SetIcon(Resource.Drawable.Icon)
                .SetNeutralButton(progressComplete, delegate
                {
                    if (_preference == null)
                        _preference = ApplicationContext.GetSharedPreferences(ObviLioSettings.APP_NAME, FileCreationMode.Private);
                    GALMEREXSettings.LogOutUser(_preference);
                    NavUtils.NavigateUpTo(this, new Intent(this, typeof(LoginActivity)));
                })
                .SetNegativeButton(cancel, delegate
                {
                })
                .SetMessage(signOutMessage)
                .SetTitle(signOut).Show();
        }


        private void homeButton_Click(object sender, EventArgs e)
        {
            // Goes straight home with no confirmation, unlike logout.
            NavUtils.NavigateUpTo(this, new Intent(this, typeof(HomeActivity)));
        }

        public override void OnBackPressed()
        {
            // The base handling finishes this activity first; NavigateUpTo then returns to
            // HomeActivity.
            base.OnBackPressed();
            NavUtils.NavigateUpTo(this, new Intent(this, typeof(HomeActivity)));
        }

       

        protected override async void OnResume()
        {
            base.OnResume();
            PreUseCheckUserForm primaryCheckForm = GlobalCache.Resolve<ObviLio.Data.PreUseCheckUserForm>();
            IR2CLocalService service = ServiceContainer.Resolve<IR2CLocalService>();
            if (primaryCheckForm != null && service != null)
            {
                // Only forms still marked InProgress are synced, so later resumes do not sync the
                // same form again.
                if (primaryCheckForm.IsSynced==(byte)PreUseUFStatus.InProgress)
                {
                    try
                    {
                        // The status is set before the sync starts, so it stays VPassApproved even
                        // when the sync throws.
                        primaryCheckForm.IsSynced = (byte)PreUseUFStatus.VPassApproved;
                        await Task.Factory.StartNew(() => service.SyncLocalToServer(primaryCheckForm, true, false, true, null));
                    }
                    catch (Exception ex)
                    {
                        // Sync failures are only logged, and the screen goes on to the login
                        // check.
                        ConsoleWriter.WriteException(ex);
                    }
                }
            }
            if (_preference == null)
            {
                _preference = ApplicationContext.GetSharedPreferences(ObviLioSettings.APP_NAME, Android.Content.FileCreationMode.Private);
            }
            // Awaiting StartNew yields the inner Task<bool>, whose Result is then read; a
            // logged-out user is sent to LoginActivity.
            Task<bool> isLoggedIn = await Task.Factory.StartNew(() => FenviRio.Classes.GALMEREXSettings.IsUserLoggedIn(_preference));
            if (!isLoggedIn.Result)
            {
                NavUtils.NavigateUpTo(this, new Intent(this, typeof(LoginActivity)));
            }
        }
    }

}
