using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Locations;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;

using AndroidX.Core.App;

using ObviLio.Cache;
using ObviLio.Data;
using ObviLio.Services;
using ObviLio.Utilities;
using ObviLio.ViewModels;

using FenviRio.Helpers;

using Java.IO;
using Java.Util;

using static Android.Provider.Settings;

using File = Java.IO.File;
using Path = System.IO.Path;
using Resources = Android.Content.Res.Resources;

namespace FenviRio;

[Activity(
    Label = "SELRALIN GALMEREX",
    LaunchMode = LaunchMode.SingleTop,
    ParentActivity = typeof(UpdateVehicleMileageActivity),
    WindowSoftInputMode = SoftInput.AdjustResize,
    Theme = "@style/MyTheme",
    Icon = "@drawable/ic_launcher",
    ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.KeyboardHidden)]
[MetaData("android.support.PARENT_ACTIVITY", Value = "FenviRio.UpdateVehicleMileageActivity")]
public class UpdateMileageDeclarationAndSignatureActivity : Activity, ILocationListener
{
    private EditText odoReading;
    private EditText odoUnit;

    private CaptureSignatureView signatureView;

    private Button roadWorthyButton;
    private Button unRoadWorthyButton;
    private TextView checkedByText;
    private TextView clearCanvasLabel;
    private TextView saveCanvasLabel;
    private TextView termsConditionText;

    private LinearLayout signatureContainer;
    private ImageView signatureImage;

    /* Gobal fields - START */
    private Java.IO.File _dir;
    private Resources resource;

    private IR2CLocalService service;

    private PreUseCheckUserForm preUseCheckUserForm;

    private AppUser user;
    /* Gobal fields - END */

    /* Location fields START */
    private Location _currentLocation;
    private LocationManager _locationManager;
    private string _locationProvider;
    private ISharedPreferences _preference;
    /* Location fields END */

    protected override void OnCreate(Bundle bundle)
    {
        // The no-title feature must be requested before the content view is set.
        RequestWindowFeature(WindowFeatures.NoTitle); //Will hide the title
        base.OnCreate(bundle);
        SetContentView(Resource.Layout.activity_update_mileage_declaration_and_signature);

        odoReading = FindViewById<EditText>(Resource.Id.odoReading);
        odoUnit = FindViewById<EditText>(Resource.Id.odoUnit);

        checkedByText = FindViewById<TextView>(Resource.Id.checkedByText);
        termsConditionText = FindViewById<TextView>(Resource.Id.termsConditionText);
        clearCanvasLabel = FindViewById<TextView>(Resource.Id.clearCanvasLabel);
        saveCanvasLabel = FindViewById<TextView>(Resource.Id.saveCanvasLabel);

        roadWorthyButton = FindViewById<Button>(Resource.Id.roadWorthyButton);
        unRoadWorthyButton = FindViewById<Button>(Resource.Id.unRoadWorthyButton);
        var homeButton = FindViewById<Button>(Resource.Id.homeButton);
        var logoutButton = FindViewById<Button>(Resource.Id.logoutButton);
        var submitButton = FindViewById<Button>(Resource.Id.submitButton);

        signatureImage = FindViewById<ImageView>(Resource.Id.signatureImage); //Docket Old Signatures

        /* Register events */
        clearCanvasLabel.Click += clearCanvasLabel_Click;
        saveCanvasLabel.Click += saveCanvasLabel_Click;
        roadWorthyButton.Click += roadWorthyButton_Click;
        unRoadWorthyButton.Click += unRoadWorthyButton_Click;
        homeButton.Click += homeButton_Click;
        logoutButton.Click += logoutButton_Click;
        submitButton.Click += SubmitButtonOnClick;

        resource = Resources;
        signatureContainer = FindViewById<LinearLayout>(Resource.Id.signaturecontainer);

        // The folder is created before the signature view is loaded, so a save later on can write
        // into it.
        CreateDirectoryForSignature();
        LoadSignatureView();
        // OnResume asks this provider for updates, which fill the form's coordinates, unless the
        // user has turned location off.
        if (FenviRio.Classes.GALMEREXSettings.GetIsLocationAllowed())
            InitializeLocationManager();
    }

    #region Location

    public void OnLocationChanged(Location location)
    {
        // A null fix is stored before the check, so _currentLocation is always the latest value
        // received.
        _currentLocation = location;
        if (_currentLocation == null)
        {
            Toast.MakeText(this, "Unable to determine your location.", ToastLength.Short).Show();
            return;
        }

        try
        {
            //First try to get preusercheckform from cache
            if (preUseCheckUserForm == null)
            {
                preUseCheckUserForm = GlobalCache.Resolve<PreUseCheckUserForm>();
            }
        }
        catch (Exception e)
        {
            ConsoleWriter.WriteException(e);
        }

        // Coordinates are written to the form only once it can be found. Fixes that arrive before
        // that are dropped.
        if (preUseCheckUserForm != null)
        {
            try
            {
                preUseCheckUserForm.Latitude = location.Latitude;
                preUseCheckUserForm.Longitude = location.Longitude;
            }
            catch (Exception)
            {
                // ignored
            }
        }
    }

    public void OnProviderDisabled(string provider)
    {
    }

    public void OnProviderEnabled(string provider)
    {
    }

    public void OnStatusChanged(string provider, Availability status, Bundle extras)
    {
    }

    public void OnFlushComplete(int requestCode)
    {
    }

    private void InitializeLocationManager()
    {
        _locationManager = (LocationManager)GetSystemService(LocationService);

        // The only criterion is fine accuracy. Passing true limits the choice to providers that
        // are turned on, so the result can be null.
        var criteria = new Criteria { Accuracy = Accuracy.Fine };
        _locationProvider = _locationManager.GetBestProvider(criteria, true);
    }

    #endregion

    #region Signature

    /// <summary>
    /// Fills the form with identity fields from the logged-in user. It then shows the stored
    /// signature image, or a blank canvas when the user has none.
    /// </summary>
    private void LoadSignatureView()
    {
        try
        {
            if (preUseCheckUserForm == null)
            {
                //First try to get preusercheckform from cache
                preUseCheckUserForm = GlobalCache.Resolve<PreUseCheckUserForm>();
            }

            if (preUseCheckUserForm != null)
            {
                //Always load user records intially coz of the latest odo readings
                //The the Selected Docket will be updated for the odo readings
                try
                {
                    user = GlobalCache.Resolve<AppUser>();
                }
                catch (Exception e)
                {
                    ConsoleWriter.WriteException(e);
                }

                if (user != null)
                {
                    preUseCheckUserForm.UserID = user.UserId;
                    preUseCheckUserForm.DisplayName = user.Name;
                    preUseCheckUserForm.UserName = user.Username;
                    preUseCheckUserForm.AutoLoginID = user.AutoLoginID;
                    preUseCheckUserForm.SiteID = user.SiteID;

                    /* We want to show the server date as that was the last date that the odo reading was logged
                     * If no Server date is found we just put the current date i.e. only happens when no data exists locally on the system.
                     */
                    if (preUseCheckUserForm.ReportDate > DateTime.MinValue)
                    {
                        checkedByText.Text = $"{user.Name} [{preUseCheckUserForm.ReportDate.ToString("d")}] ";
                    }
                    else
                    {
                        checkedByText.Text = $"{user.Name} [{DateTime.Now.ToString("d")}] ";
                    }

                    /* Load Signatures */
                    if (string.IsNullOrWhiteSpace(user.Signature))
                    {
                        preUseCheckUserForm.Signature = string.Empty;

                        signatureContainer.Visibility = ViewStates.Visible;
                        signatureImage.Visibility = ViewStates.Gone;

                        // The canvas is reused if it already exists, so repeated loads do not
                        // create a second drawing surface.
                        if (signatureView == null)
                        {
                            signatureView = new CaptureSignatureView(this);
                        }

                        signatureContainer.AddView(signatureView, ViewGroup.LayoutParams.MatchParent,
                            ViewGroup.LayoutParams.MatchParent);
                    }
                    else
                    {
                        preUseCheckUserForm.Signature = user.Signature;

                        signatureContainer.Visibility = ViewStates.Gone;
                        signatureImage.Visibility = ViewStates.Visible;

                        if (!string.IsNullOrWhiteSpace(preUseCheckUserForm.Signature))
                        {
                            LoadSignature(user.Signature);
                        }
                    }
                }
                else
                {
                    // With no cached user, the user is fetched with the saved login details on a
                    // background thread. Views are only changed through RunOnUiThread.
                    var login = ServiceContainer.Resolve<LoginViewModel>();

                    var thread = new Thread(async () =>
                    {
                        // A failed fetch is logged and leaves the screen as it is.
                        AppUser usr = null;
                        try { usr = await ObviLioSettings.GetAppUserAsync(login.Username, login.Password, login.SiteID); }
                        catch (Exception ex) { ConsoleWriter.WriteException(ex); }
                        user = usr;

                        if (user != null)
                        {
                            RunOnUiThread(() =>
                            {
                                preUseCheckUserForm.UserID = user.UserId;
                                preUseCheckUserForm.DisplayName = user.Name;
                                preUseCheckUserForm.UserName = user.Username;
                                preUseCheckUserForm.AutoLoginID = user.AutoLoginID;

                                // On this path the label always shows today's date, and SiteID is
                                // not copied to the form.
                                checkedByText.Text = $"{user.Name} [{DateTime.Now.ToString("d")}] ";

                                /* Load Signatures */
                                if (string.IsNullOrWhiteSpace(user.Signature))
                                {
                                    preUseCheckUserForm.Signature = string.Empty;

                                    signatureContainer.Visibility = ViewStates.Visible;
                                    signatureImage.Visibility = ViewStates.Gone;

                                    if (signatureView == null)
                                    {
                                        signatureView = new CaptureSignatureView(this);
                                    }

                                    signatureContainer.AddView(signatureView, ViewGroup.LayoutParams.MatchParent,
                                        ViewGroup.LayoutParams.MatchParent);
                                }
                                else
                                {
                                    preUseCheckUserForm.Signature = user.Signature;

                                    signatureContainer.Visibility = ViewStates.Gone;
                                    signatureImage.Visibility = ViewStates.Visible;

                                    if (!string.IsNullOrWhiteSpace(preUseCheckUserForm.Signature))
                                    {
                                        LoadSignature(user.Signature);
                                    }
                                }
                            });
                        }
                    });

                    thread.Start();
                }
            }
        }
        catch (SystemException ie)
        {
            System.Console.Write(ie);
        }
    }

    private void LoadSignature(string Signature)
    {
        // The stored signature is a Base64 text of PNG bytes. It is turned into UTF-8 bytes before
        // decoding, and a string that does not decode to an image leaves the current bitmap in
        // place.
        var imageBytes = Android.Util.Base64.Decode(new UTF8Encoding().GetBytes(Signature), Base64Flags.Default);
        var imageBitmap = BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);

        // A null bitmap means the bytes are not a readable image, so the view and its size stay
        // unchanged.
        if (imageBitmap != null)
        {
            signatureImage.SetImageBitmap(imageBitmap);

            ResizeSignatureImage();
        }
    }

    /// <summary>
    /// The size is fixed in pixels, not dp: 600x400 on a tablet and 300x200 otherwise. The same
    /// signature therefore takes a different share of the screen on different densities.
    /// </summary>
    private void ResizeSignatureImage()
    {
        if (signatureImage != null)
        {
            // This expects the layout to have given the image layout parameters already, since
            // they are changed in place and then reassigned.
            var lp = signatureImage.LayoutParameters; // get current params
            if (GALMEREXHelper.DetectDeviceIsTablet(Resources))
            {
                lp.Width = GALMEREXHelper.TABLET_WIDTH; // set your width
                lp.Height = GALMEREXHelper.TABLET_HEIGHT; // set your height
            }
            else
            {
                lp.Width = GALMEREXHelper.PHONE_WIDTH;
                lp.Height = GALMEREXHelper.PHONE_HEIGHT;
            }

            signatureImage.LayoutParameters = lp; // assign
        }
    }

    /// <summary>
    /// Runs in OnCreate so the public Pictures folder "GALMEREX_Signature" exists before any save writes
    /// into it. Mkdirs also creates missing parent folders.
    /// </summary>
    private void CreateDirectoryForSignature()
    {
        _dir = new Java.IO.File(Android.OS.Environment
            .GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures), "GALMEREX_Signature");

        if (!_dir.Exists())
        {
            _dir.Mkdirs();
        }
    }

    /// <summary>
    /// Builds the same folder again and recreates it if it was removed after OnCreate. The save
    /// paths depend on this, not on the cached _dir.
    /// </summary>
    public string GetDirectoryForSignaturesPath()
    {
        File directory = new Java.IO.File(Android.OS.Environment
            .GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures), "GALMEREX_Signature");

        if (!directory.Exists())
        {
            directory.Mkdirs();
        }

        return directory.Path;
    }

    #endregion

    /// <summary>
    /// Records the roadworthy choice on the form and highlights the chosen button while fading the
    /// other. It also shows the matching declaration text.
    /// </summary>
    private void UpdateRoadWorthyLayout(bool IsRoadWorthy)
    {
        if (preUseCheckUserForm == null)
        {
            try
            {
                preUseCheckUserForm = GlobalCache.Resolve<PreUseCheckUserForm>();
            }
            catch (Exception e)
            {
                ConsoleWriter.WriteException(e);
            }
        }

        if (preUseCheckUserForm != null)
        {
            preUseCheckUserForm.IsRoadWorthy = IsRoadWorthy;
        }

        if (IsRoadWorthy)
        {
            termsConditionText.Text = resource.GetString(Resource.String.RoadWorthyDeclerationText);
            roadWorthyButton.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.rounded_border_button_green));
            unRoadWorthyButton.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable
                .rounded_border_button_red_transparent));
        }
        else
        {
            termsConditionText.Text = resource.GetString(Resource.String.UnRoadWorthyDeclerationText);
            roadWorthyButton.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable
                .rounded_border_button_green_transparent));
            unRoadWorthyButton.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable
                .rounded_border_button_red));
        }
    }

    private void logoutButton_Click(object sender, EventArgs e)
    {
        LogoutAlert();
    }

    private void LogoutAlert()
    {
        var alertYes = Resources.GetString(Resource.String.Yes);
        var alertNo = Resources.GetString(Resource.String.No);
        var alertMessage = Resources.GetString(Resource.String.logoutMessage);
        var alertTitle = Resources.GetString(Resource.String.logout);

        new AlertDialog.Builder(this)
            .SetIcon(Resource.Drawable.warning)
            .SetNeutralButton(alertYes, delegate
            {
                if (_preference == null)
                {
                    _preference = ApplicationContext.GetSharedPreferences(ObviLioSettings.APP_NAME,
                        FileCreationMode.Private);
                }

                FenviRio.Classes.GALMEREXSettings.LogOutUser(_preference);
                NavUtils.NavigateUpTo(this, new Intent(this, typeof(LoginActivity)));
            })
            .SetNegativeButton(alertNo, delegate { })
            .SetMessage(alertMessage)
            .SetTitle(alertTitle)
            .Show();
    }

    private void homeButton_Click(object sender, EventArgs e)
    {
        var alertYes = Resources.GetString(Resource.String.Yes);
        var alertNo = Resources.GetString(Resource.String.No);
        var alertMessage = Resources.GetString(Resource.String.LeaveAlert);
        var alertTitle = Resources.GetString(Resource.String.SuccessTitle);

        new AlertDialog.Builder(this)
            .SetIcon(Resource.Drawable.warning)
            .SetNeutralButton(alertYes, delegate
            {
                NavUtils.NavigateUpTo(this, new Intent(this, typeof(HomeActivity)));
            })
            .SetNegativeButton(alertNo, delegate { })
            .SetMessage(alertMessage)
            .SetTitle(alertTitle)
            .Show();
    }

    private void unRoadWorthyButton_Click(object sender, EventArgs e)
    {
        UpdateRoadWorthyLayout(false);
    }

    private void roadWorthyButton_Click(object sender, EventArgs e)
    {
        UpdateRoadWorthyLayout(true);
    }

    private void SaveSignature()
    {
        if (signatureView != null)
        {
            /* Save Signature */
            if (signatureView.IsCanvasEmpty())
            {
                /* Alert message because the user tried to save an empty signature */
                var btnOkResult = Resources.GetString(Resource.String.alert_btn_ok);
                var alertMessage = Resources.GetString(Resource.String.emptyCanvasMessage);
                var alertTitle = Resources.GetString(Resource.String.InformationTitle);

                new AlertDialog.Builder(this)
                    .SetIcon(Resource.Drawable.warning)
                    .SetNeutralButton(btnOkResult, delegate { })
                    .SetMessage(alertMessage)
                    .SetTitle(alertTitle)
                    .Show();
            }
            else //We start saving the signature first by writing to the dir then update the user form
            {
                if (user == null)
                {
                    try
                    {
                        user = GlobalCache.Resolve<AppUser>();
                    }
                    catch (Exception e)
                    {
                        ConsoleWriter.WriteException(e);
                    }
                }

                string imagePath;
                if (user != null)
                {
                    // The name uses a 12-hour clock ("hh") and has no AM/PM. Two saves in the same
                    // second, or at the same clock time twelve hours apart, get the same file
                    // name.
                    imagePath = $"{user.Username}_{DateTime.Now.ToString("MM_dd_yyyy_hh_mm_ss")}.png";
                }
                else
                {
                    imagePath = $"{DateTime.Now.ToString("MM_dd_yyyy_hh_mm_ss")}.png";
                }

                imagePath = Path.Combine(GetDirectoryForSignaturesPath(), imagePath);
                // The file must be written before the Base64 conversion below, because the
                // conversion reads it back from this path.
                signatureView.SaveSignature(imagePath);


                var base64String = FenviRio.Classes.GALMEREXSettings.ConvertSignaturesToBase64(imagePath);

                if (user != null)
                {
                    user.Signature = base64String;
                    user.ImageUrl = imagePath;

                    // Hands the changed user to the local service so later screens see the new
                    // signature. Without this, only this activity's reference would hold it.
                    var selraLinLocalService = ServiceContainer.Resolve<IR2CLocalService>();
                    if (selraLinLocalService != null)
                    {
                        //Let's assure that the auth user gets the latest saved signature - since no db update is done except only in memory
                        selraLinLocalService.UpdateLoggedInUser(user);
                    }
                }

                /* Load signature to view */
                LoadSignature(base64String);

                /* Valid time to now save this signature to the userpreusecheckform after we have the base 64 string and uir to file created stored
                   the view has been signed and not empty
                 */
                if (preUseCheckUserForm != null)
                {
                    preUseCheckUserForm.Signature = base64String;
                    preUseCheckUserForm.ImageUrl = imagePath;
                    // SavedSignature stays true from here on. Clearing the canvas empties
                    // Signature but does not reset this flag.
                    preUseCheckUserForm.SavedSignature = true; //Always flag as saved because user now has a new signature saved
                }

                /* Now delete the initial file created for the signature - we always use the latest signature field that is user.Signature or userpreusecheckform.Signature */
                try
                {
                    System.IO.File.Delete(imagePath);
                }
                catch
                {
                }
            }
        }
    }

    /// <summary>
    /// The success dialog shows only when a drawn signature was saved. On an empty canvas, the
    /// "empty" alert alone appears.
    /// </summary>
    private void saveCanvasLabel_Click(object sender, EventArgs e)
    {
        /* Save Signature */
        bool drawn = signatureView != null && !signatureView.IsCanvasEmpty();
        SaveSignature();
        if (!drawn)
            return;

        var btnOkResult = Resources.GetString(Resource.String.alert_btn_ok);
        var alertMessage = Resources.GetString(Resource.String.signatureSavedMessage);
        var alertTitle = Resources.GetString(Resource.String.success);

        new AlertDialog.Builder(this)
            .SetIcon(Resource.Drawable.warning)
            .SetNeutralButton(btnOkResult, delegate { })
            .SetMessage(alertMessage)
            .SetTitle(alertTitle)
            .Show();
    }

    /// <summary>
    /// Clearing always switches back to the drawing canvas. It creates the canvas on first use,
    /// since a user with a stored signature never had one added.
    /// </summary>
    private void clearCanvasLabel_Click(object sender, EventArgs e)
    {
        signatureContainer.Visibility = ViewStates.Visible;
        signatureImage.Visibility = ViewStates.Gone;

        /* Clear Signature */
        if (signatureView != null)
        {
            signatureView.ClearCanvas();
        }
        else
        {
            signatureView = new CaptureSignatureView(this);
            signatureContainer.AddView(signatureView, ViewGroup.LayoutParams.MatchParent,
                ViewGroup.LayoutParams.MatchParent);
        }

        if (user == null)
        {
            /* Update user cache with user form signature */
            try
            {
                user = GlobalCache.Resolve<AppUser>();
            }
            catch (Exception e1)
            {
                ConsoleWriter.WriteException(e1);
            }
        }

        if (user != null)
        {
            // Dropping the in-memory signature means the next load of this screen asks for a fresh
            // drawing, not the stored image.
            user.Signature = null;
            user.ImageUrl = null;

            var selraLinLocalService = ServiceContainer.Resolve<IR2CLocalService>();
            if (selraLinLocalService != null)
            {
                //Let's assure that the auth user gets the latest saved signature - since no db update is done except only in memory
                selraLinLocalService.UpdateLoggedInUser(user);
            }
        }

        if (preUseCheckUserForm == null)
        {
            try
            {
                preUseCheckUserForm = GlobalCache.Resolve<PreUseCheckUserForm>();
            }
            catch (Exception e1)
            {
                ConsoleWriter.WriteException(e1);
            }
        }

        if (preUseCheckUserForm != null)
        {
            // Setting Signature to an empty string makes submit capture from the canvas again
            // instead of reusing the old signature.
            preUseCheckUserForm.Signature = string.Empty;
        }
    }

    /// <summary>
    /// Submit does nothing until a form is held. The roadworthy choice must be made first, because
    /// IsRoadWorthy is null until a button is pressed.
    /// </summary>
    private void SubmitButtonOnClick(object sender, EventArgs eventArgs)
    {
        try
        {
            if (preUseCheckUserForm == null)
            {
                return;
            }

            if (preUseCheckUserForm.IsRoadWorthy == null)
            {
                var btnOkResult = Resources.GetString(Resource.String.alert_btn_ok);
                var alertMessage = Resources.GetString(Resource.String.emptyRoadWorthyInputMessage);
                var alertTitle = Resources.GetString(Resource.String.invalidPageInputTitle);

                new AlertDialog.Builder(this)
                    .SetIcon(Resource.Drawable.warning)
                    .SetNeutralButton(btnOkResult, delegate { })
                    .SetMessage(alertMessage)
                    .SetTitle(alertTitle)
                    .Show();
            }
            else
            {
                /* Update the time part of date to now */
                var now = DateTime.Now;

                /* Set Time Part of the saved date to now- this is to ensure that the time will be on all the report date
                   and the timestamp which is also the odoreadingdate
                 */
                preUseCheckUserForm.ReportDate = new DateTime(preUseCheckUserForm.ReportDate.Year,
                    preUseCheckUserForm.ReportDate.Month, preUseCheckUserForm.ReportDate.Day, now.Hour, now.Minute,
                    now.Second);
                preUseCheckUserForm.TimeStamp = new DateTime(preUseCheckUserForm.TimeStamp.Year,
                    preUseCheckUserForm.TimeStamp.Month, preUseCheckUserForm.TimeStamp.Day, now.Hour, now.Minute,
                    now.Second);

                // If the use has not specified a Signature save and store - don't block the user because they have
                // previously saved or the test might require them not to specify a signature
                if (string.IsNullOrWhiteSpace(preUseCheckUserForm.Signature))
                {
                    CaptureSignature();
                }

                // This is checked again because CaptureSignature may leave Signature empty. Saving
                // is only reached with a non-empty signature.
                if (!string.IsNullOrWhiteSpace(preUseCheckUserForm.Signature))
                {
                    UpdatePreCheckUserForm();
                }
            }
        }
        catch (SystemException ie)
        {
            System.Console.Write(ie);
        }
    }

    /// <summary>
    /// This method is used to only capture and update the record on the screening form. This is only triggered when the user forgets to click saves a signature.
    /// </summary>
    private void CaptureSignature()
    {
        if (signatureView != null)
        {
            /* Save Signature */
            if (signatureView.IsCanvasEmpty())
            {
                /* Alert message because the user tried to save an empty signature */
                var btnOkResult = Resources.GetString(Resource.String.alert_btn_ok);
                var alertMessage = Resources.GetString(Resource.String.emptyCanvasMessage);
                var alertTitle = Resources.GetString(Resource.String.InformationTitle);

                new AlertDialog.Builder(this)
                    .SetIcon(Resource.Drawable.warning)
                    .SetNeutralButton(btnOkResult, delegate { })
                    .SetMessage(alertMessage)
                    .SetTitle(alertTitle)
                    .Show();
            }
            else //We start saving the signature first by writing to the dir then update the user form
            {
                var imagePath = $"{DateTime.Now.ToString("MM_dd_yyyy_hh_mm_ss")}.png";
                imagePath = Path.Combine(GetDirectoryForSignaturesPath(), imagePath);
                signatureView.SaveSignature(imagePath);
                var base64String = FenviRio.Classes.GALMEREXSettings.ConvertSignaturesToBase64(imagePath);

                /*Load signature and display */
                LoadSignature(base64String);

                /* Valid time to now save this signature to the userpreusecheckform after we have the base 64 string and uir to file created stored
                   the view has been signed and not empty
                 */
                if (preUseCheckUserForm == null)
                {
                    // This lookup is not wrapped in a try, unlike the others. A throwing cache
                    // here falls through to the SystemException handler in the submit method.
                    preUseCheckUserForm = GlobalCache.Resolve<PreUseCheckUserForm>();
                }

                if (preUseCheckUserForm != null)
                {
                    preUseCheckUserForm.Signature = base64String;
                    preUseCheckUserForm.ImageUrl = imagePath;
                    preUseCheckUserForm.SavedSignature = true; //Always flag as saved because user now has a new signature saved
                }

                /* Now delete the initial file created for the signature - we always use the latest signature field that is user.Signature or userpreusecheckform.Signature */
                try
                {
                    System.IO.File.Delete(imagePath);
                }
                catch
                {
                }
            }
        }
    }

    /// <summary>
    /// The save runs off the UI thread. Navigation happens only after it completes, so the
    /// confirmation screen opens after the local save. Finish removes this screen from the back
    /// stack.
    /// </summary>
    private async void UpdatePreCheckUserForm()
    {
        if (service == null)
        {
            service = ServiceContainer.Resolve<IR2CLocalService>();
        }

        // An exception from the save is rethrown at this await inside an async void method. It is
        // not caught by the submit handler's try block.
        await Task.Factory.StartNew(() =>
        {
            service.SaveNewUserFormLocallyFromCache();
        });

        Intent intent = new Intent(this, typeof(UpdatedVehicleMileageActivity));
        StartActivity(intent);
        Finish(); //Finish this activity since the signature has been saved.
    }

    /// <summary>
    /// While a finger is down or moving, the fourth ancestor is told not to intercept touches, so a
    /// scrolling parent does not take drawing strokes. Releasing the finger lets it scroll again.
    /// This assumes at least four parent levels exist.
    /// </summary>
    public bool OnTouch(View v, MotionEvent e)
    {
        switch (e.Action)
        {
            case MotionEventActions.Down:
                v.Parent.Parent.Parent.Parent.RequestDisallowInterceptTouchEvent(true);
                break;

            case MotionEventActions.Up:
                v.Parent.Parent.Parent.Parent.RequestDisallowInterceptTouchEvent(false);
                break;

            case MotionEventActions.HoverMove:
                v.Parent.Parent.Parent.Parent.RequestDisallowInterceptTouchEvent(true);
                break;

            case MotionEventActions.Move:
                v.Parent.Parent.Parent.Parent.RequestDisallowInterceptTouchEvent(true);
                break;
        }

        // The event is passed on to the view and always reported as handled.
        v.OnTouchEvent(e);
        return true;
    }

    protected override async void OnResume()
    {
        base.OnResume();

        /* Check is User is Logged in*/
        if (_preference == null)
        {
            _preference = ApplicationContext.GetSharedPreferences(ObviLioSettings.APP_NAME,
                FileCreationMode.Private);
        }

        // IsUserLoggedIn yields a task, so the await returns that inner task, which is awaited
        // in turn.
        var isPrefLoggedIn = await Task.Factory.StartNew(() =>
        {
            return FenviRio.Classes.GALMEREXSettings.IsUserLoggedIn(_preference);
        });

        // A logged-out user is sent to login before any location updates are requested.
        if (!await isPrefLoggedIn)
        {
            NavUtils.NavigateUpTo(this, new Intent(this, typeof(LoginActivity)));
        }
        /* Check is User is Logged in*/
        if (_locationManager != null &&
            !string.IsNullOrWhiteSpace(_locationProvider))
        {
            // Zero minimum time and distance ask for every fix the provider gives. OnPause removes
            // them.
            _locationManager.RequestLocationUpdates(_locationProvider, 0, 0, this);
        }
    }

    protected override void OnPause()
    {
        base.OnPause();
        if (_locationManager != null)
            _locationManager.RemoveUpdates(this);
    }

    public override void OnBackPressed()
    {
        var alertYes = Resources.GetString(Resource.String.Yes);
        var alertNo = Resources.GetString(Resource.String.No);
        var alertMessage = Resources.GetString(Resource.String.windowTwoLeaveAlert);
        var alertTitle = Resources.GetString(Resource.String.windowTwoLeaveAlert);

        new AlertDialog.Builder(this)
            .SetIcon(Resource.Drawable.warning)
            .SetNeutralButton(alertYes, delegate { base.OnBackPressed(); })
            .SetNegativeButton(alertNo, delegate { })
            .SetMessage(alertMessage)
            .SetTitle(alertTitle)
            .Show();
    }
}
