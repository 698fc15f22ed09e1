/*
 * The Android application entry point builds an AppConfig from compiled defaults, the device
 * language and values kept in private shared preferences. It registers that config in GlobalCache,
 * starts platform services and then builds the MAUI app and keeps it in a static property. The
 * config is registered before the services start and the app is built.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using ObviLio.Cache;
using ObviLio.Data;
using FenviRio.Services;
using ObviLio.Utilities;
using Microsoft.Maui;
using Microsoft.Maui.Hosting;
using System.Globalization;

namespace Driver.Maui.App
{
    [Application]
    public class MainApplication : MauiApplication
    {

        /// <summary>
        /// Null until CreateMauiApp has run, then holds the app it built.
        /// </summary>
        public static MauiApp? MauiApp { get; set; }

        public MainApplication(nint handle, JniHandleOwnership ownership) : base(handle, ownership)
        {

        }

        protected override MauiApp CreateMauiApp()
        {
            AppConfig config = new AppConfig();
            config.SiteID = "GLOBAL";
            config.ServerURL = ObviLioSettings.SERVER_DATA_URL;
            config.AuthServerURL = ObviLioSettings.SERVER_AUTH_URL;
            config.ServerPDFURL = ObviLioSettings.SERVER_PDF_URL;
            config.IsLocationAllowed = ObviLioSettings.IsLocationAllowed;
            // Only the language part is checked, so "es-MX" gives "es-ES", while any other
            // language, such as "fr", falls to "en-GB".
            switch (CultureInfo.CurrentCulture.TwoLetterISOLanguageName)
            {
                case "es":
                    config.Culture = "es-ES";
                    break;
                case "en":
                default:
                    config.Culture = "en-GB";
                    break;
            }
            // If there is no application context, prefs is null, the compiled defaults stay in
            // place and nothing is saved.
            ISharedPreferences? prefs = this.ApplicationContext?.GetSharedPreferences(ObviLioSettings.APP_NAME, FileCreationMode.Private);
            if (prefs != null)
            {
                // A stored non-blank URL overrides the default. An empty or whitespace value
                // counts as missing, and the default is written back so the key holds a value on
                // later launches.
                string? url = prefs.GetString("SERVER_DATA_URL", string.Empty);
                if(!string.IsNullOrWhiteSpace(url))
                {
                    config.ServerURL = url;
                }
                else
                { 
                    // If Edit returns null, the default is still used but not saved.
                    var edit = prefs.Edit();
                    if(edit != null)
                    {
                        //Save the default server URL
                        edit.PutString("SERVER_DATA_URL", config.ServerURL);
                        edit.Commit();
                    }
                }
                // The auth and PDF URLs follow the same read-or-save pattern as the data URL.
                string? authurl = prefs.GetString("SERVER_AUTH_URL", string.Empty);
                if(!string.IsNullOrWhiteSpace(authurl))
                {
                    config.AuthServerURL = authurl;
                }
                else
                {
                    var edit = prefs.Edit();
                    if (edit != null)
                    {
                        //Save the default Auth server URL
                        edit.PutString("SERVER_AUTH_URL", config.AuthServerURL);
                        edit.Commit();
                    }
                }
                string? pdfurl = prefs.GetString("SERVER_PDF_URL", string.Empty);
                if (!string.IsNullOrWhiteSpace(pdfurl))
                {
                    config.ServerPDFURL = pdfurl;
                }
                else
                {
                    var edit = prefs.Edit();
                    if (edit != null)
                    {
                        //Save the default PDF server URL
                        edit.PutString("SERVER_PDF_URL", config.ServerPDFURL);
                        edit.Commit();
                    }
                }
                //Initialize to default, but allow changes in settings
                bool isLocationAllowed = prefs.GetBoolean("PREF_LOCATION_ALLOWED", config.IsLocationAllowed);
                config.IsLocationAllowed = isLocationAllowed;
                var editLocation = prefs.Edit();
                if (editLocation != null)
                {
                    editLocation.PutBoolean("PREF_LOCATION_ALLOWED", config.IsLocationAllowed);
                    editLocation.Commit();
                }
            }
            // The config is registered before ServiceRegistrar.Startup and
            // MauiProgram.CreateMauiApp are called.
            GlobalCache.Register(config);
            //Register platform services.
            ServiceRegistrar.Startup();
            var mauiapp = MauiProgram.CreateMauiApp();
            MauiApp = mauiapp;
            return mauiapp;
        }
    }
}
