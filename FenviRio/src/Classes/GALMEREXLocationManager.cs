/*
 * Wraps the system LocationManager for a context, reports whether location is switched on, and
 * asks the user to turn it on. The service is fetched once in the constructor, and both
 * IsLocationProviderEnabled and the prompt read it. The prompt is skipped while the shared
 * ObviLioSettings.IsLocationCancelled flag is set, and its two buttons clear or set that flag.
 */
using Android.App;
using Android.Content;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Application = Android.App.Application;
using Console = System.Console;
using R = FenviRio.Resource;

using System;
using System.Text;

using ObviLio.Utilities;

using String = FenviRio.Resource.String;

namespace FenviRio.Classes
{
	public class GALMEREXLocationManager
	{
		Context context;
		private LocationManager _currentLocationManager;
		public GALMEREXLocationManager(Context _context)
		{
			context = _context;
			InitLocation();
		}

		void InitLocation()
		{
			Current = (LocationManager)context.GetSystemService(Context.LocationService);
		}

		public bool IsLocationProviderEnabled
		{
			get
			{
				if (Current == null)
					return false;

				// From API 33 the fused provider is checked, and below it the GPS provider; having
				// no manager at all counts as off.
				if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu)
					return Current.IsProviderEnabled(LocationManager.FusedProvider);

				return Current.IsProviderEnabled(LocationManager.GpsProvider);
			}
		}

		public LocationManager Current
		{
			get => _currentLocationManager;
			set => _currentLocationManager = value;
		}

		public void BuildAlertMessageNoGps()
		{
			if (!ObviLioSettings.IsLocationCancelled)
			{
				var message = context.Resources.GetString(String.Settings_Location_Error_Message);
				var title = context.Resources.GetString(String.Settings_Location_Error_Title);

				var ok = context.Resources.GetString(String.cmd_ok);
				var cancel = context.Resources.GetString(String.cmd_cancel);

				// The dialog can't be dismissed by back or by an outside touch, so it is closed
				// through its buttons.
				new AlertDialog.Builder(context).SetIcon(Resource.Drawable.AppIcon).SetCancelable(false)
						.SetNeutralButton(ok, (s, ea) =>
						{
							ObviLioSettings.IsLocationCancelled = false;
							context.StartActivity(new Intent(Android.Provider.Settings.ActionLocationSourceSettings));
						})
						.SetNegativeButton(cancel, (s,ea) =>
						{
							ObviLioSettings.IsLocationCancelled = true;
						})
						.SetMessage(message).SetTitle(title)
						.Show();
			}
		}
	}
}
