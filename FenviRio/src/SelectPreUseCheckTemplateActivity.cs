/*
 * Shows a list of pre-use check templates taken from the global cache; when one is tapped, it
 * builds a new user form from that template and passes it to the next screen through the same
 * cache. OnCreate wires the buttons and binds the cached template list to the ListView.
 * ListOnItemClick maps the tapped row to a template ID and calls StartNewPreUseUserForm. That
 * method asks the local service for the form and its items, stamps them with the cached user,
 * registers the form and starts StartNewPreUseCheckActivity. OnResume checks login state each time
 * the screen returns and sends the user to LoginActivity when the check fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

using AndroidX.Core.App;
using AndroidX.Fragment.App;

using ObviLio;
using ObviLio.Data;
using ObviLio.Cache;
using ObviLio.Utilities;
using ObviLio.Services;

using FenviRio.Classes;
using FenviRio.Adapters;

using AndroidNavUtils = AndroidX.Core.App.NavUtils;

namespace FenviRio
{
    /// <summary>
    /// The listed configuration changes are handled by the activity itself, so rotation or keyboard
    /// changes do not recreate it and OnCreate binds the list once per instance; SingleTop reuses
    /// an instance already on top of the stack.
    /// </summary>
    [Activity(Label = "SELRALIN GALMEREX", LaunchMode = Android.Content.PM.LaunchMode.SingleTop, Theme = "@style/MyTheme", Icon = "@drawable/ic_launcher", ParentActivity = typeof(HomeActivity), WindowSoftInputMode = SoftInput.AdjustResize, ConfigurationChanges = Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "FenviRio.HomeActivity")]
    public class SelectPreUseCheckTemplateActivity : FragmentActivity
    {
        /// <summary>
        /// Created in OnCreate only when templates were found in the cache; otherwise it stays null
        /// and the list gets no adapter.
        /// </summary>
        PreUseCheckTemplateAdapter templatesAdapter;

        /// <summary>
        /// Resolved lazily in OnResume; StartNewPreUseUserForm resolves its own local copy instead
        /// of using this field.
        /// </summary>
        IR2CLocalService service;

        /// <summary>
        /// Row positions index straight into this list, so its order must match the data the
        /// adapter was built with.
        /// </summary>
        List<PreUseCheckTemplateForm> Templates;

        ListView templatesListView;

        ProgressBar _progress;

        Button logoutButton;
        Button homeButton;

        /// <summary>
        /// Filled from the cache in StartNewPreUseUserForm; while null, the new form gets no user
        /// details.
        /// </summary>
        AppUser loggedInUser;

        /// <summary>
        /// Opened by whichever of OnResume or the logout confirmation needs it first, then reused.
        /// </summary>
        ISharedPreferences _preference;

        private void Logout()
        {
            LogoutAlert();
        }

        /// <summary>
        /// The neutral button acts as the confirming choice: it clears the stored login and
        /// navigates up to LoginActivity. The negative button only closes the dialog.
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
                if (_preference == null)
                    _preference = ApplicationContext.GetSharedPreferences(ObviLioSettings.APP_NAME, FileCreationMode.Private);

                GALMEREXSettings.LogOutUser(_preference);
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

        /// <summary>
        /// Confirming finishes this activity, returning to the screen that launched it, rather than
        /// navigating to a named activity.
        /// </summary>
        private void ShowHome()
        {
            string BUTTON_YES = Resources.GetString(Resource.String.buttonYes);
            string BUTTON_NO = Resources.GetString(Resource.String.buttonNo);
            string BODY = Resources.GetString(Resource.String.MessageDialogHomeBody);
            string TITLE = Resources.GetString(Resource.String.MessageDialogHomeTitle);

            new AlertDialog.Builder(this)
            .SetIcon(Resource.Drawable.ic_alert)
            .SetNeutralButton(BUTTON_YES, (s, ea) =>
            {
                this.Finish();
            })
            .SetNegativeButton(BUTTON_NO, (s, ea) =>
            {
                return;
            })
            .SetMessage(BODY)
            .SetTitle(TITLE)
            .Show();
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Must run before base.OnCreate and SetContentView, because window features cannot be
            // requested once content exists.
            RequestWindowFeature(WindowFeatures.NoTitle);

            base.OnCreate(savedInstanceState);

            //ListView View Template
            SetContentView(Resource.Layout.viewtemplateslist);

            logoutButton = FindViewById<Button>(Resource.Id.logoutButton);
            logoutButton.Click += delegate
            {
                Logout();
            };

            homeButton = FindViewById<Button>(Resource.Id.homeButton);
            homeButton.Click += delegate
            {
                ShowHome();
            };

            _progress = FindViewById<ProgressBar>(Resource.Id.progress);
            templatesListView = FindViewById<ListView>(Resource.Id.templatesListView);
            templatesListView.ItemClick += ListOnItemClick;

            // The progress bar is hidden at once because the templates come synchronously from the
            // cache.
            if (_progress != null)
                _progress.Visibility = ViewStates.Gone;

            // A resolve failure is written to the console and leaves Templates null, so the list
            // simply stays empty.
            try
            {
                Templates = GlobalCache.Resolve<System.Collections.Generic.List<PreUseCheckTemplateForm>>();
            }
            catch (SystemException exc)
            {
                System.Console.Write(exc);
            }

            if (Templates != null)
            {
                // Duplicates are removed by the element type's equality, and the result is a new
                // list that replaces the cached reference in this field.
                Templates = Templates.Distinct().ToList();
                if (templatesListView.Adapter == null)
                {
                    //listview is not initialized.
                    templatesAdapter = new PreUseCheckTemplateAdapter(this, Templates);
                }

                // Assigning the adapter and then notifying it makes the ListView draw the rows
                // straight away.
                if (templatesAdapter != null)
                {
                    templatesListView.Adapter = templatesAdapter;
                    templatesAdapter.NotifyDataSetChanged();
                }
            }

        }

        /// <summary>
        /// Runs each time the activity comes to the foreground, so a logout made elsewhere is
        /// noticed here.
        /// </summary>
        protected override async void OnResume()
        {
            base.OnResume();

            if (service == null)
                service = ServiceContainer.Resolve<IR2CLocalService>();

            if (_preference == null)
                _preference = ApplicationContext.GetSharedPreferences(ObviLioSettings.APP_NAME, FileCreationMode.Private);

            // StartNew yields a task whose result is the Task<bool> returned by IsUserLoggedIn;
            // awaiting the outer task gives that inner task, and Result waits for its value.
            Task<Task<bool>> loginCheck = Task.Factory.StartNew<Task<bool>>(() =>
              {
                  return GALMEREXSettings.IsUserLoggedIn(_preference);
              });

            if ((await loginCheck).Result == false)
            {
                // user is not logged in , 
                // open login window.
                AndroidNavUtils.NavigateUpTo(this, new Intent(this, typeof(LoginActivity)));
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == global::Android.Resource.Id.Home)
            {
                Finish();
            }

            return base.OnOptionsItemSelected(item);
        }

        public void StartNewPreUseUserForm(long usingTemplateID)
        {
            PreUseCheckUserForm userForm = null;

            IR2CLocalService service = ServiceContainer.Resolve<IR2CLocalService>();
            // Without the local service no form can be built, so the user sees a generic error
            // dialog and nothing is registered.
            if (service == null)
            {

                new AlertDialog.Builder(this)
                .SetIcon(Resource.Drawable.ic_alert)
                .SetNeutralButton(Resources.GetString(Resource.String.buttonOk), (s, ea) =>
                {
                    return;
                })
                .SetMessage(Resources.GetString(Resource.String.MessageDialogUserFormGenericIssue))
                .SetTitle(Resources.GetString(Resource.String.MessageDialogTitleGenericIssue))
                .Show();

                return;
            }


            // check if there is new form already registered
            try
            {
                userForm = GlobalCache.Resolve<PreUseCheckUserForm>();
                // Any form already in the cache is dropped from this local; the form registered
                // further down takes its place in the cache.
                if (userForm != null)
                    userForm = null;
            }
            catch (SystemException exc)
            {
                System.Console.Write(exc);
            }

            // check if user is logged in and register user form stamp.
            try
            {
                loggedInUser = GlobalCache.Resolve<AppUser>();
            }
            catch (SystemException exc)
            {
                System.Console.Write(exc);
            }

            // If the service returns null for this template ID, nothing is registered and no
            // activity starts, with no message shown.
            userForm = service.CreateUserFormUsingTemplate(usingTemplateID);

            if (userForm != null)
            {
                if (loggedInUser != null)
                {
                    userForm.UserID = loggedInUser.UserId;
                    userForm.DisplayName = loggedInUser.Name;
                    userForm.UserName = loggedInUser.Username;
                    userForm.AutoLoginID = loggedInUser.AutoLoginID;

                    // A blank signature leaves whatever signature the service put on the form.
                    if (!string.IsNullOrWhiteSpace(loggedInUser.Signature))
                        userForm.Signature = loggedInUser.Signature;
                }

                // Registration and odometer start blank, and the form starts as incomplete and
                // pending sync.
                userForm.OdometerReading = "";
                userForm.Reg = "";
                userForm.Status = (int)Status.InComplete;
                userForm.IsSynced = (byte)UserFormSyncStatus.PendingSync;

                // Items are created from the form's own Id and TemplateFormId, so this must follow
                // form creation.
                userForm.UserFormItems = service.CreateUserFormItemsUsingTemplate(userForm.Id, userForm.TemplateFormId);

                // The intent carries only a title, not the form; the form is registered here
                // before the next activity starts.
                GlobalCache.Register<PreUseCheckUserForm>(userForm);

                Intent intent = new Intent(BaseContext, typeof(StartNewPreUseCheckActivity));
                intent.PutExtra("Title", "New PreUse Check");
                this.StartActivity(intent);
            }

        }

        void ListOnItemClick(object sender, AdapterView.ItemClickEventArgs itemClickEventArgs)
        {
            long templateID = 0;

            // Positions are checked against the list, so an out-of-range row shows an error dialog
            // instead of indexing past the end. For example, three templates give positions 0 to
            // 2, and position 3 goes to the dialog.
            if (itemClickEventArgs.Position < Templates.Count())
            {

                templateID = Templates.ElementAt(itemClickEventArgs.Position).TemplateFormId;

                StartNewPreUseUserForm(templateID);
            }
            else
            {

                new AlertDialog.Builder(this)
                .SetIcon(Resource.Drawable.ic_alert)
                .SetNeutralButton(Resources.GetString(Resource.String.buttonOk), (s, ea) =>
                {
                    return;
                })
                .SetMessage(Resources.GetString(Resource.String.MessageDialogUserFormIssueSelectingTemplate))
                .SetTitle(Resources.GetString(Resource.String.MessageDialogTitleGenericIssue))
                .Show();

            }
        }

        /// <summary>
        /// Back asks first; only the yes choice runs the base handling, which finishes the
        /// activity.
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

    }
}
