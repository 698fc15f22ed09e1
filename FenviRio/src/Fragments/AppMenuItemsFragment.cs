/*
 * Shows the app's main menu and runs the action for each row, and also handles logout and network
 * watching. Rows come from GALMEREXSettings.applicationMenus through MenuAdapter, and the position
 * of a click picks the action. The pre-use check runs from StartNewPreUseCheckActivity through an
 * optional server sync in DownloadTemplateForms to LoadPreUseCheckTemplateFormsAsync, then on to
 * StartNewPreUseUserForm or a template picker. Between OnStart and OnStop a connectivity receiver
 * keeps NetworkStatusMonitor.State current, and that state decides whether a sync is tried.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.App;
using AndroidX.Fragment.App;
using ObviLio.Cache;
using ObviLio.Data;
using ObviLio.Services;
using ObviLio.Utilities;
using FenviRio.Adapters;
using FenviRio.Classes;
using R = FenviRio.Resource;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace FenviRio.Fragments
{
	public class AppMenuItemsFragment : Fragment
	{
		private ListView menuListView;
		private Button logoutButton;
		ISharedPreferences _preference;
		private IR2CLocalService service;
		private ProgressBar activityIndicator;

		private NetworkStatusBroadcastReceiver _broadcastReceiver;
		private event EventHandler NetworkStatusChanged;

		private void Logout()
		{
			LogoutAlert();
		}

		private void LogoutAlert()
		{
			new AlertDialog.Builder(Activity).SetIcon(Resource.Drawable.AppIcon)
				.SetNeutralButton("OK", (s, ea) =>
				{

					// The preferences are opened on first use and kept in the field, so later
					// logouts reuse them.
					if (_preference == null)
					{
						_preference = Activity.ApplicationContext.GetSharedPreferences(ObviLioSettings.APP_NAME, FileCreationMode.Private);
					}

					GALMEREXSettings.LogOutUser(_preference);
					// Logging out clears the stored password and the cached user before going back
					// to the login screen.
					NavUtils.NavigateUpTo(Activity, new Intent(Activity, typeof(LoginActivity)));
				})
				.SetNegativeButton("Cancel", (s,ea) =>
				{

				})
				.SetMessage("Are you sure you want to logout?").SetTitle("Logout")
				.Show();
		}


		public void StartNewPreUseCheckActivity()
		{
			// The spinner stays visible until LoadPreUseCheckTemplateFormsAsync has the template
			// list.
			if (activityIndicator != null)
				activityIndicator.Visibility = ViewStates.Visible;

			// With no known connection the sync is skipped and the templates already stored are
			// used.
			if (NetworkStatusMonitor.State == NetworkState.Unknown || NetworkStatusMonitor.State == NetworkState.Disconnected)
			{
				LoadPreUseCheckTemplateFormsAsync(GlobalCache.Resolve<AppConfig>().SiteID);
			}
			else
			{
				try
				{
					// DownloadTemplateForms is async void and handles its own failures, so this
					// catch only sees exceptions thrown before its first await.
					DownloadTemplateForms();
				}
				catch
				{
					LoadPreUseCheckTemplateFormsAsync(GlobalCache.Resolve<AppConfig>().SiteID);
				}
			}
		}


		private async void DownloadTemplateForms()
		{
			if (service == null) service = ServiceContainer.Resolve<IR2CLocalService>();

			System.Console.WriteLine("GALMEREXApp.Fragments.AppMenuItemsFragments.DownloadTemplateForms");
			try
			{
				var synced = await Task.Factory.StartNew(() =>
				{
					return service.DoSyncWithServer();
				});

				// DoSyncWithServer returns a task, so StartNew yields a nested task; the inner one is
				// awaited too, so the UI thread does not wait for the sync.
				if (await synced)
				{
					LoadPreUseCheckTemplateFormsAsync(GlobalCache.Resolve<AppConfig>().SiteID);
				}
				else
				{
					// A failed sync is logged, and the templates already stored are opened.
					throw new Exception("Result from syncing with server is false");
				}
			}
			catch (Exception e)
			{
				Android.Util.Log.Error("DownloadTemplateForms", e?.ToString() ?? "");
				LoadPreUseCheckTemplateFormsAsync(GlobalCache.Resolve<AppConfig>().SiteID);
			}
		}
		public async void LoadPreUseCheckTemplateFormsAsync(string siteID)
		{
			if (service == null) service = ServiceContainer.Resolve<IR2CLocalService>();

			System.Console.WriteLine("GALMEREXApp.Fragments.AppMenuItemsFragments.LoadPreUseCheckTemplateFormsAsync");
			try
			{
				// StartNew wraps the task from GetPreUseCheckTemplateFormsAsync; .Result below
				// waits for that inner task's list.
				var selectedForms = await Task.Factory.StartNew(() =>
				{
					return service.GetPreUseCheckTemplateFormsAsync(siteID);
				});

				if (activityIndicator != null)
					activityIndicator.Visibility = ViewStates.Gone;

				// A null or empty list ends here without any screen, with the spinner already
				// hidden.
				if (selectedForms.Result != null && selectedForms.Result.Count > 0)
				{
					// Exactly one template skips the picker and opens a new form at once; two or
					// more are handed to the picker activity through GlobalCache.
					if (selectedForms.Result.Count == 1)
					{
						StartNewPreUseUserForm(selectedForms.Result[0].TemplateFormId);
					}
					else
					{
						try
						{
							GlobalCache.Resolve<List<PreUseCheckTemplateForm>>();
						}
						catch (System.SystemException ex)
						{
							Console.Write(ex);
						}
						GlobalCache.Register<List<PreUseCheckTemplateForm>>(selectedForms.Result);
						var intent = new Intent(Activity, typeof(SelectPreUseCheckTemplateActivity));
						intent.PutExtra("Title", "Select Pre-Use Check");
						StartActivity(intent);
					}
				}
			}
			catch (Exception e)
			{
				Android.Util.Log.Error("DownloadTemplateForms", e?.ToString() ?? "");
			}
		}

		public void StartNewPreUseUserForm(long usingTemplateID)
		{
			PreUseCheckUserForm userForm = null;
			// The service is looked up again here: this local shadows the field, and the method
			// returns early when no service is registered.
			IR2CLocalService service = ServiceContainer.Resolve<IR2CLocalService>();
			System.Console.WriteLine("GALMEREXApp.Fragments.AppMenuItemsFragments.StartNewPreUseUserForm");

			if (service == null)
				return;

			try
			{
				userForm = GlobalCache.Resolve<PreUseCheckUserForm>();
				if (userForm != null)
					userForm = null; // ALwASYS REQUIRED as PreUseChekUser.Forms are Cached and only cache is used otherwise.
			}
			catch (System.SystemException ex)
			{
				Console.Write(ex);
			}
			AppUser user = null;

			try
			{
				user = GlobalCache.Resolve<AppUser>();
			}
			catch (System.SystemException ex)
			{
				Console.Write(ex);
			}

			// Any form resolved above is replaced by the new one built from the template.
			userForm = service.CreateUserFormUsingTemplate(usingTemplateID);

			if (userForm != null)
			{
				// Without a cached user the form keeps whatever user fields the service set, and a
				// blank signature on the user leaves the form's signature as it was built.
				if (user != null)
				{
					userForm.UserID = user.UserId;
					userForm.DisplayName = user.Name;
					userForm.UserName = user.Username;
					userForm.AutoLoginID = user.AutoLoginID;
					if(!string.IsNullOrWhiteSpace(user.Signature))
						userForm.Signature = user.Signature;
				}
				// A new check starts with an empty odometer reading and registration, marked
				// incomplete and waiting for sync.
				userForm.OdometerReading = "";
				userForm.Reg = "";
				userForm.Status = (int)Status.InComplete;
				userForm.IsSynced = (int)UserFormSyncStatus.PendingSync;
				// The items are linked through the new form's Id and made from its TemplateFormId.
				userForm.UserFormItems = service.CreateUserFormItemsUsingTemplate(userForm.Id, userForm.TemplateFormId);

				// The form reaches the next activity through GlobalCache; the intent carries only
				// a title.
				GlobalCache.Register<PreUseCheckUserForm>(userForm);
				var intent = new Intent(Activity, typeof(StartNewPreUseCheckActivity));
				intent.PutExtra("Title", "New PreUse Check");
				StartActivity(intent);
			}
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
			Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);
			HasOptionsMenu = false;

			// The layout is inflated without a parent, so its root does not take layout params
			// from the container.
			var view = inflater.Inflate(R.Layout.appmenuitems_fragment, null);

			menuListView = view.FindViewById<ListView>(R.Id.appMenuItemList);
			logoutButton = view.FindViewById<Button>(R.Id.button_Logout);
			activityIndicator = view.FindViewById<ProgressBar>(R.Id.progress_bar);
			menuListView.ItemClick += ListOnItemClick;

			logoutButton.Click += (sender, e) =>
			{
				Logout();
			};

			var adapter = new MenuAdapter(this, GALMEREXSettings.applicationMenus);
			menuListView.Adapter = adapter;
			return view;
		}

		public string getDeviceName()
		{
			string manufacturer = Build.Manufacturer;
			string model = Build.Model;
			// For manufacturer "acme" and model "acme X1" the result is "Acme X1"; for model "X1"
			// it is also "Acme X1".
			if (model.StartsWith(manufacturer))
			{
				return capitalize(model);
			}
			return capitalize(manufacturer) + " " + model;
		}

		private string capitalize(string s)
		{
			// Null or empty input gives ""; only the first character changes, so "acme" becomes
			// "Acme".
			if (s == null || s.Length == 0)
			{
				return "";
			}
			char first = s[0];
			if (char.IsUpper(first))
			{
				return s;
			}
			return char.ToUpper(first) + s.Substring(1);
		}

		private void ListOnItemClick(object sender,
		AdapterView.ItemClickEventArgs itemClickEventArgs)
		{
			Fragment fragment = null;
			// Positions follow the order of GALMEREXSettings.applicationMenus; changing that array
			// changes what each row does.
			switch (itemClickEventArgs.Position)
			{
				case 0: // PreCheck
					StartNewPreUseCheckActivity();
					break;
				case 1: // Inspections
					StartSearchInspectionsActivity();
					break;
				case 2: // Mileage
					StartSendMileageUpdateActivity();
					break;
				case 3: // Report Defect
					StartReportDefectActivity();
					break;
				// Positions 4 and 5 show a coming-soon dialog, and any other position swaps the
				// content frame for UnderDevelopmentFragment.
				case 4:
					UnderDevelopment();
					break;
				case 5:
					UnderDevelopment();
					break;
				default:
					fragment = new UnderDevelopmentFragment();
					break;
			}

			// Only the default case sets a fragment; the cases that start activities leave it
			// null.
			if (fragment != null)
			{
				Activity.SupportFragmentManager.BeginTransaction().Replace(R.Id.content_frame, fragment).Commit();
			}
		}

		private void UnderDevelopment()
		{
			new AlertDialog.Builder(Activity).SetIcon(Resource.Drawable.AppIcon)
		   .SetNeutralButton("OK", (s, ea) =>
		   {
			   //DO NOTHING
		   })
		   .SetMessage("Coming soon....").SetTitle("R2C")
		   .Show();
		}
		private void StartSendMileageUpdateActivity()
		{
			var intent = new Intent(Activity, typeof(SendMileageUpdateActivity));
			StartActivity(intent);
		}

		private void StartSearchInspectionsActivity()
		{
			var intent = new Intent(Activity, typeof(BrowsePreCheckUserFormsActivity));
			StartActivity(intent);
		}

		private void StartReportDefectActivity()
		{
			var intent = new Intent(Activity, typeof(ReportDefectActivity));
			StartActivity(intent);
		}

		public AppMenuItemsFragment()
		{
			// A retained instance keeps its fields, such as the service and the preferences,
			// across configuration changes.
			RetainInstance = true;
		}

		public override void OnResume()
		{
			base.OnResume();
		}

		public override void OnStart()
		{
			base.OnStart();

			// A receiver left over from an earlier start is detached before a new one is made, so
			// the handler is attached only once.
			if (_broadcastReceiver != null)
			{
				_broadcastReceiver.ConnectionStatusChanged -= OnNetworkStatusChanged;
				_broadcastReceiver = null;
			}
			_broadcastReceiver = new NetworkStatusBroadcastReceiver();
			_broadcastReceiver.ConnectionStatusChanged += OnNetworkStatusChanged;

			// The state is refreshed before registering, so it is current even before the first
			// broadcast arrives.
			CheckNetworkStatus();

			Activity.RegisterReceiver(_broadcastReceiver, new IntentFilter("android.net.conn.CONNECTIVITY_CHANGE"));

		}

		public override void OnStop()
		{
			base.OnStop();
			// There is nothing to unregister when no receiver was set; calling UnregisterReceiver
			// with a receiver that was never registered would throw.
			if (_broadcastReceiver == null)
			{
				Android.Util.Log.Warn("", "Network status monitoring not active.");
				return;
			}
			Activity.UnregisterReceiver(_broadcastReceiver);
			_broadcastReceiver.ConnectionStatusChanged -= OnNetworkStatusChanged;
			_broadcastReceiver = null;
		}

		void OnNetworkStatusChanged(object sender, EventArgs e)
		{
			CheckNetworkStatus();
		}

		void CheckNetworkStatus()
		{
			NetworkState previousState = NetworkStatusMonitor.State;
			NetworkStatusMonitor.UpdateNetworkStatus();
			// The event is raised only when the refresh changed the state and something has
			// subscribed.
			if (previousState != NetworkStatusMonitor.State && NetworkStatusChanged != null)
			{
				NetworkStatusChanged(this, EventArgs.Empty);
			}
		}

	}
}
