/*
 * Shows the pre-use check summary screen, with buttons for going home and for a confirmed logout.
 * On each resume it sends the cached pre-use check form to the server when the form is flagged for
 * immediate sync. It then checks the login state in shared preferences and sends the user back to
 * LoginActivity if they are not logged in. The logout dialog and OnResume share one lazily opened
 * preferences field.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.App;
using AndroidX.Fragment.App;
using ObviLio.Cache;
using ObviLio.Services;
using ObviLio.Utilities;
using FenviRio.Classes;
using FenviRio.Fragments;
using ObviLio.ViewModels;

namespace FenviRio
{
    [Activity(Label = "SELRALIN GALMEREX", WindowSoftInputMode = SoftInput.AdjustResize, LaunchMode = LaunchMode.SingleTop, ParentActivity = typeof(FinalDeclarationAndSignatureActivity), Theme = "@style/MyTheme", Icon = "@drawable/ic_launcher", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.KeyboardHidden)]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "FenviRio.FinalDeclarationAndSignatureActivity")]
    public class FinalPreUseCheckActivity : Activity
    {
        #region Attributes

        /// <summary>
        /// Opened from the app's private preferences file by OnResume or the logout confirmation,
        /// whichever runs first.
        /// </summary>
        ISharedPreferences _preference;

        #endregion

        #region View Lifecycle Methods

        protected override void OnCreate(Bundle bundle)
        {
            // Android accepts a window feature request only before any content view is set, so
            // this comes ahead of SetContentView.
            this.RequestWindowFeature(WindowFeatures.NoTitle);
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.final_pre_check_summary);

			Button btnHome = FindViewById<Button>(Resource.Id.btnHomeButton);
			Button btnLogout = FindViewById<Button>(Resource.Id.btnLogout);

			btnHome.Click += homeButton_Click;
			btnLogout.Click += logoutButton_Click;
        }

		#endregion

		private void logoutButton_Click(object sender, EventArgs e)
		{
			LogoutAlert();
		}

		private void LogoutAlert()
		{
			string no = this.Resources.GetString(Resource.String.btn_no);
			string yes = this.Resources.GetString(Resource.String.btn_Yes);
			string logOutDialogMsg = this.Resources.GetString(Resource.String.logout_dialog_message);
			string logOutDialogTitle = this.Resources.GetString(Resource.String.logout_dialog_title);
			
				new AlertDialog.Builder(this)
					.SetIcon(Resource.Drawable.ic_logo)
						.SetNeutralButton(yes, (s, ea) =>
						{
							if (_preference == null)
							{
								_preference = this.ApplicationContext.GetSharedPreferences(ObviLioSettings.APP_NAME, FileCreationMode.Private);
							}

							// Logs the user out, then navigates up to LoginActivity, which
							// finishes this screen and clears any activities above LoginActivity
							// if it is already in the task.
							GALMEREXSettings.LogOutUser(_preference);
							NavUtils.NavigateUpTo(this, new Intent(this, typeof(LoginActivity)));
						})
						.SetNegativeButton(no, (s, ea) => { })
						.SetMessage(logOutDialogMsg)
						.SetTitle(logOutDialogTitle)
						.Show();
		}

		private void homeButton_Click(object sender, EventArgs e)
		{
			NavUtils.NavigateUpTo(this, new Intent(this, typeof(HomeActivity)));
		}


		public override void OnBackPressed()
		{
            // Runs the default back handling first, then also navigates up to HomeActivity.
            base.OnBackPressed();

			NavUtils.NavigateUpTo(this, new Intent(this, typeof(HomeActivity)));
		}

		protected override async void OnResume()
		{
			base.OnResume();

			Console.WriteLine("GALMEREXApp.Activities.FinalPreUseCheckActivity.OnResume");
			ObviLio.Data.PreUseCheckUserForm form;
			try
			{
				// A failed cache lookup is logged and treated like having no form, so the sync
				// step below is skipped.
				form = GlobalCache.Resolve<ObviLio.Data.PreUseCheckUserForm>();
			}
			catch (Exception exc)
			{
				form = null;
				ConsoleWriter.WriteException(exc);
			}

			IR2CLocalService service = ServiceContainer.Resolve<IR2CLocalService>();

			// Only a form flagged SyncNow is sent. The flag is set to Synced before the call, so
			// the form handed to SyncLocalToServer already carries it. If the upload throws, the
			// catch restores SyncNow and saves the cached form locally so it stays pending.
			if (form != null && service != null && form.IsSynced == (byte)ObviLio.Data.PreUseCheckUserForm.SyncType.SyncNow)
			{
				try
				{
					form.IsSynced = (byte)ObviLio.Data.PreUseCheckUserForm.SyncType.Synced;
					service.SyncLocalToServer(form, true);
				}
				catch (Exception e)
				{
					ConsoleWriter.WriteException(e);
					// reset to what it was before because server failed
					form.IsSynced = (byte)ObviLio.Data.PreUseCheckUserForm.SyncType.SyncNow;
					service.SaveNewUserFormLocallyFromCache();
				}
			}

			if (_preference == null)
			{
				_preference = this.ApplicationContext.GetSharedPreferences(ObviLioSettings.APP_NAME, FileCreationMode.Private);
			}

			// The outer task yields the inner login-check task. Awaiting the outer task and then
			// reading Result waits for the inner answer, and a false answer sends the user to
			// LoginActivity.
			Task<Task<bool>> isLoggedIn = Task.Factory.StartNew(() => GALMEREXSettings.IsUserLoggedIn(_preference));
			bool loggedIn = (await isLoggedIn).Result;
			if (!loggedIn)
			{
				NavUtils.NavigateUpTo(this, new Intent(this, typeof(LoginActivity)));
			}
		}
	}
}
