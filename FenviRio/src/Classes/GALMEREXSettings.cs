/*
 * Holds app-wide helpers on top of ObviLioSettings: the main menu titles, signature-to-Base64
 * conversion, location preferences and the login check. IsUserLoggedIn first looks for an AppUser
 * in GlobalCache. When there is none, it rebuilds the user from the USERNAME, SITEID and PASSWORD
 * preferences and checks PASSWORD against HashPassword of the password the login service returns.
 * LogOutUser removes PASSWORD and caches a null user, so the next check fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Widget;

using Java.IO;
using Application = Android.App.Application;
using Console = System.Console;
using R = FenviRio.Resource;

using ObviLio.Data;
using ObviLio.Utilities;
using ObviLio.Cache;

namespace FenviRio.Classes
{
	public class GALMEREXSettings : ObviLioSettings
	{
		/// <summary>
		/// These are read from resources once, when the class is first used; their order is the row
		/// order of the main menu and must match the position switch in AppMenuItemsFragment.
		/// </summary>
		public static string[] applicationMenus = {
				Application.Context.Resources.GetString(Resource.String.menu_PreCheck),
				Application.Context.Resources.GetString(Resource.String.menu_Inspections),
				Application.Context.Resources.GetString(Resource.String.menu_Mileage),
				Application.Context.Resources.GetString(Resource.String.menu_Defect),
			};

		public string search = Application.Context.Resources.GetString(Resource.String.word_search);

		#region "Converting signatures to Base64"
		/// <summary>
		/// Returns an empty string when the file does not exist or is empty, and otherwise the
		/// whole file's bytes as Base64.
		/// </summary>
		public static string ConvertSignaturesToBase64(string filePath)
		{
			string result = string.Empty;

			using (var imageFile = new Java.IO.File(filePath))
			{
				if (imageFile.Exists())
				{
					using (var fs = new FileStream(filePath, FileMode.Open))
					{
						int numBytesToRead = (int)fs.Length;
						if (numBytesToRead > 0)
						{
							byte[] bytes = new byte[numBytesToRead];

							fs.Read(bytes, 0, numBytesToRead);
							result = Convert.ToBase64String(bytes);
						}
					}
				}
			}
			return result;
		}
		#endregion

		public static bool GetIsLocationAllowed()
		{
			bool isLocationAllowed = false;

			var preferences = Application.Context.GetSharedPreferences(APP_NAME, FileCreationMode.Private);
			if (preferences != null)
				isLocationAllowed = preferences.GetBoolean("PREF_LOCATION_ALLOWED", true);

			// The preference defaults to true when unset, and a cancelled location dialog
			// (IsLocationCancelled) overrides it to false.
			return isLocationAllowed && !IsLocationCancelled;
		}

		public static float GetLastLatitude()
		{
			var preferences = Application.Context.GetSharedPreferences(APP_NAME, FileCreationMode.Private);
			if (preferences != null)
			{
				return preferences.GetFloat("PREF_LOCATION_LAT", 0);
			}

			return 0;
		}
		public static float GetLastLongitude()
		{
			var preferences = Application.Context.GetSharedPreferences(APP_NAME, FileCreationMode.Private);
			if (preferences != null)
			{
				return preferences.GetFloat("PREF_LOCATION_LONG", 0);
			}

			return 0;
		}
		public static async Task<bool> IsUserLoggedIn(ISharedPreferences preferences)
		{
			bool IsUserLogin = false;
			AppUser user = null;
			try
			{
				user = GlobalCache.Resolve<AppUser>();
				if (user != null)
					IsUserLogin = true;
			}
			catch (System.Exception ex)
			{
				Android.Util.Log.Debug("IsUserLoggedIn", "Exception" + ex.Message);
				IsUserLogin = false;
			}

			try
			{
				// Stored credentials are used only when the cache gave no user; a cached user
				// returns true without reading the preferences.
				if (user == null)
				{
					string UserName;
					string Password;
					string SiteId;
					if (preferences != null)
					{
						Password = preferences.GetString("PASSWORD", null);

						if (string.IsNullOrWhiteSpace(Password))
						{
							IsUserLogin = false;
						}
						else
						{
							UserName = preferences.GetString("USERNAME", null);
							SiteId = preferences.GetString("SITEID", null);

							if (string.IsNullOrWhiteSpace(UserName) || string.IsNullOrWhiteSpace(SiteId))
							{
								IsUserLogin = false;
							}
							else
							{
								// The awaited value is the task from GetAppUserAsync, and .Result
								// waits for its user.
								user = (await Task.Factory.StartNew(() =>
								{
									return ServiceContainer.Resolve<ObviLio.Services.ILoginService>().GetAppUserAsync(UserName, SiteId);
								})).Result;
								// The stored PASSWORD is a hash, so the fetched password is hashed
								// with the same user name and site before the comparison; a
								// mismatch is treated as no user.
								if (user != null && HashPassword(user.Password, UserName, SiteId) != Password)
									user = null;

								if (user == null)
								{
									IsUserLogin = false;
								}
								else
								{
									IsUserLogin = true;
									GlobalCache.Resolve<AppConfig>().SiteID = SiteId;
								}
								//Only ONE user can login per device and same is cached
								GlobalCache.Register<AppUser>(user);
							}
						}
					}
					else
					{
						IsUserLogin = false;
					}
				}

			}
			catch (System.Exception ex)
			{
				Android.Util.Log.Debug("IsUserLoggedIn", "Exception: " + ex.Message);
			}
			return IsUserLogin;
		}

		/// <summary>
		/// What the stored login keeps in place of the password: PBKDF2 (SHA-256) of the password,
		/// salted with the user name and site.
		/// </summary>
		public static string HashPassword(string password, string userName, string siteId)
		{
			// This uses 100,000 iterations and a 32-byte result, which encodes to 44 Base64
			// characters. A null password hashes like an empty one, and user "u1" on site "S2" is
			// salted with the bytes of "u1|S2".
			byte[] hash = System.Security.Cryptography.Rfc2898DeriveBytes.Pbkdf2(password ?? string.Empty,
				Encoding.UTF8.GetBytes(userName + "|" + siteId), 100000, System.Security.Cryptography.HashAlgorithmName.SHA256, 32);
			return Convert.ToBase64String(hash);
		}

		public static void LogOutUser(ISharedPreferences preferences)
		{
			try
			{
				if (preferences != null)
				{
					var edit = preferences.Edit();
					if (edit != null)
					{
						// Only the password is removed; the user name and site stay stored, and
						// without the password IsUserLoggedIn returns false when no user is
						// cached.
						edit.Remove("PASSWORD");
						edit.Commit();
					}
				}
				AppUser user = GlobalCache.Resolve<AppUser>();
				if (user != null)
					user = null;
				GlobalCache.Register<AppUser>(user);
			}
			catch (System.Exception ex)
			{
				ConsoleWriter.WriteException(ex);
			}
		}
	}
}
