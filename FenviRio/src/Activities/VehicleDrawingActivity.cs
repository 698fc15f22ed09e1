/*
 * Hosts a drawing surface where the user marks up a vehicle picture for the current pre-use check
 * item, then stores the drawing on that item as an issue. The form and item are not passed by
 * intent but resolved from ObviLio.Cache.GlobalCache, so every change lands on objects held in
 * that shared cache. OnCreate wires the buttons and adds the drawing view to its container. Saving
 * encodes the drawing as Base64 into the item's first issue, or marks the item as passed when
 * nothing was drawn. Back clears the item's answer and issues before closing, while home and
 * logout leave the item untouched.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using ObviLio.Data;
using ObviLio.Utilities;

namespace FenviRio.Activities;

/// <summary>
/// Declaring orientation, screen size and keyboard changes stops Android from recreating the
/// activity on rotation, so the CaptureVehicleView and anything drawn on it survive.
/// </summary>
[Activity(Label = "SELRALIN GALMEREX", Icon = "@drawable/ic_launcher", Theme = "@style/MyTheme", WindowSoftInputMode = SoftInput.AdjustResize, ParentActivity = typeof(CompleteNewPreUseCheckItemsActivity), LaunchMode = Android.Content.PM.LaunchMode.SingleTop, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.KeyboardHidden)]

[MetaData("android.support.PARENT_ACTIVITY", Value = "FenviRio.CompleteNewPreUseCheckItemsActivity")]
public class VehicleDrawingActivity : AndroidX.Fragment.App.FragmentActivity
{
    /// <summary>
    /// Private app preferences, created lazily here and in LogoutAlert and read in
    /// SaveDefectDetails for the stored location.
    /// </summary>
    private ISharedPreferences _preference;
    private ISharedPreferencesEditor _editor;
    private string Tag = "VehicleDrawingActivity";

    /// <summary>
    /// Form resolved from the global cache; SaveDefectDetails writes the stored coordinates onto
    /// it.
    /// </summary>
    PreUseCheckUserForm preUseCheckUserForm;
    Android.Widget.LinearLayout vehicleContainer;
    /// <summary>
    /// Drawing surface, created once in LoadVehicleView and reused on later calls;
    /// SaveDefectDetails reads its paths and bytes, so it must exist before saving.
    /// </summary>
    FenviRio.Helpers.CaptureVehicleView vehicleView;
    ImageView vehicleImage;

    protected override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        RequestWindowFeature(WindowFeatures.NoTitle);
        this.Window.SetSoftInputMode(SoftInput.AdjustPan);

        SetContentView(Resource.Layout.VehicleDrawing);

        if (_preference == null)
        {
            _preference = ApplicationContext.GetSharedPreferences(ObviLioSettings.APP_NAME, FileCreationMode.Private);
        }

        if (_preference != null)
        {
            _editor = _preference.Edit();
        }

        vehicleImage = FindViewById<ImageView>(Resource.Id.newVehicleImage);
        var saveButton = FindViewById<Button>(Resource.Id.saveButton);
        var toolbarBackButton = FindViewById<Button>(Resource.Id.toolbarBackButton);
        var toolbarHomeButton = FindViewById<Button>(Resource.Id.toolbarHomeButton);
        var toolbarLogoutButton = FindViewById<Button>(Resource.Id.toolbarLogoutButton);
        vehicleContainer = FindViewById<Android.Widget.LinearLayout>(Resource.Id.vehicleDrawingContainer);

        saveButton.Click += SaveButtonOnClick;
        toolbarBackButton.Click += backButton_Click;
        toolbarHomeButton.Click += homeButton_Click;
        toolbarLogoutButton.Click += logoutButton_Click;

        // LoadVehicleView runs before the try below, so it resolves preUseCheckUserForm itself
        // while the field is still null; if the cache has no form, the drawing view is never
        // added.
        LoadVehicleView();

        try
        {
            preUseCheckUserForm = ObviLio.Cache.GlobalCache.Resolve<PreUseCheckUserForm>();
            // The item resolved here is discarded; RevertChanges and SaveDefectDetails each
            // resolve it again from the cache.
            _ = ObviLio.Cache.GlobalCache.Resolve<PreUseCheckUserFormItem>();

        }
        catch (SystemException ex)
        {
            // A SystemException from resolving is only written to the console, and the screen
            // stays open.
            System.Console.Write(ex);
        }
    }

    private void logoutButton_Click(object sender, EventArgs e)
    {
        LogoutAlert();
    }

    private void homeButton_Click(object sender, EventArgs e)
    {
        string yes = Resources.GetString(Resource.String.Yes);
        string no = Resources.GetString(Resource.String.No);
        string title = Resources.GetString(Resource.String.homebuttonmessagetext);
        string message = Resources.GetString(Resource.String.homebuttontext);

        // Yes navigates up to HomeActivity without calling RevertChanges, so the cached item keeps
        // whatever answer and issues it already has.
        new Android.App.AlertDialog.Builder(this)
                                .SetIcon(Resource.Drawable.AppLogo)
                                .SetNeutralButton(yes, delegate (object s, DialogClickEventArgs ea)
                                {
                                    NavUtils.NavigateUpTo(this, new Intent(this, typeof(HomeActivity)));
                                })
                                .SetNegativeButton(no, delegate (object s, DialogClickEventArgs ea) { })
                        .SetMessage(message)
                        .SetTitle(title)
                        .Show();
    }

    private void backButton_Click(object sender, EventArgs e)
    {
        BackValidationModalPopup();
    }


    /// <summary>
    /// On yes, RevertChanges clears the item's answer and issues, and only then is this activity
    /// closed.
    /// </summary>
    private void BackValidationModalPopup()
    {
        string yes = Resources.GetString(Resource.String.Yes);
        string no = Resources.GetString(Resource.String.No);
        string homeMessageText = Resources.GetString(Resource.String.AreYouSureYouWantToGoOutOfEvent);
        string title = Resources.GetString(Resource.String.AreYouSure);

        new Android.App.AlertDialog.Builder(this)
                                .SetIcon(Resource.Drawable.AppLogo)
                                .SetNeutralButton(yes, delegate (object s, DialogClickEventArgs ea)
                                {
                                    RevertChanges();
                                    this.Finish();
                                })
                                .SetNegativeButton(no, delegate (object s, DialogClickEventArgs ea) { })
                        .SetMessage(Resources.GetString(Resource.String.ReturnedTooEarly))
                        .SetTitle(title)
                        .Show();
    }


    private void LoadVehicleView()
    {
        try
        {
            if (preUseCheckUserForm == null)
            {
                preUseCheckUserForm = ObviLio.Cache.GlobalCache.Resolve<PreUseCheckUserForm>();
            }

            if (preUseCheckUserForm != null)
            {
                // The drawing container is shown and the static vehicleImage hidden only when a
                // form was resolved.
                vehicleContainer.Visibility = ViewStates.Visible;
                vehicleImage.Visibility = ViewStates.Gone;

                if (vehicleView == null)
                {
                    vehicleView = new FenviRio.Helpers.CaptureVehicleView(this);
                }
                // Match-parent width and height make the drawing fill the container.
                vehicleContainer.AddView(vehicleView, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            }
        }
        catch (SystemException ex)
        {
            System.Console.Write(ex);
        }
    }

    /// <summary>
    /// Sets Answer and Issues to null on the cached item; nothing happens when the cache returns no
    /// item.
    /// </summary>
    private void RevertChanges()
    {
        ObviLio.Data.PreUseCheckUserFormItem preUseCheckUserFormItem = ObviLio.Cache.GlobalCache.Resolve<ObviLio.Data.PreUseCheckUserFormItem>();
        if (preUseCheckUserFormItem != null)
        {
            preUseCheckUserFormItem.Answer = null;
            if (preUseCheckUserFormItem.Issues != null)
            {
                preUseCheckUserFormItem.Issues = null;
            }
        }

    }

    /// <summary>
    /// Finish runs only on a true result, because the empty-drawing branch of SaveDefectDetails
    /// finishes the activity itself and returns false.
    /// </summary>
    private void SaveButtonOnClick(Object sender, EventArgs eventArgs)
    {
        if (SaveDefectDetails("Vehicle Image"))
        {
            this.Finish();
        }
    }

    private void LogoutAlert()
    {
        string yes = Resources.GetString(Resource.String.Yes);
        string no = Resources.GetString(Resource.String.No);
        string message = Resources.GetString(Resource.String.logoutconfirmationtext);
        string title = Resources.GetString(Resource.String.labelLogout);

        new Android.App.AlertDialog.Builder(this)
                                .SetIcon(Resource.Drawable.AppLogo)
                                .SetNeutralButton(yes, delegate (object s, DialogClickEventArgs ea)
                                {
                                    // Preferences are fetched again if they were not created in
                                    // OnCreate, so LogOutUser receives an instance.
                                    if (_preference == null)
                                    {
                                        _preference = ApplicationContext.GetSharedPreferences(ObviLioSettings.APP_NAME, FileCreationMode.Private);
                                    }

                                    FenviRio.Classes.GALMEREXSettings.LogOutUser(_preference);
                                    NavUtils.NavigateUpTo(this, new Intent(this, typeof(LoginActivity)));
                                })
                                .SetNegativeButton(no, delegate (object s, DialogClickEventArgs ea) { })
                        .SetMessage(message)
                        .SetTitle(title)
                        .Show();
    }

    /// <summary>
    /// Returns true only when the cached item exists and the drawing has at least one path. An
    /// exception in the inner try is logged and still yields true, while one in the outer try
    /// yields false. defectDetails becomes the issue description.
    /// </summary>
    public bool SaveDefectDetails(string defectDetails)
    {
        try
        {
            PreUseCheckUserFormItem preUseCheckUserFormItem = ObviLio.Cache.GlobalCache.Resolve<PreUseCheckUserFormItem>();

            if (preUseCheckUserFormItem != null)
            {
                // A drawing without paths counts as nothing wrong and goes to the else branch.
                if (vehicleView.paths.Count > 0)
                {
                    // The bytes from getBytes are kept as a Base64 string for the issue's Photo.
                    var base64String = Convert.ToBase64String(vehicleView.getBytes());

                    try
                    {
                        var item = ObviLio.Cache.GlobalCache.Resolve<PreUseCheckUserFormItem>();

                       
                        // Location is copied only when PREF_LOCATION_ALLOWED is true (a missing
                        // key counts as true) and ObviLioSettings.IsLocationCancelled is false.
                        if (_preference != null && _preference.GetBoolean("PREF_LOCATION_ALLOWED", true) == true && ObviLioSettings.IsLocationCancelled == false)
                        {
                            float locLat = _preference.GetFloat("PREF_LOCATION_LAT", 0);
                            float locLong = _preference.GetFloat("PREF_LOCATION_LONG", 0);

                            // Zero is the default for a missing value, so both must be non-zero;
                            // for example latitude 51.5 with longitude 0 leaves the form's
                            // coordinates unchanged.
                            if (locLat != 0 && locLong != 0)
                            {
                                preUseCheckUserForm.Latitude = locLat;
                                preUseCheckUserForm.Longitude = locLong;
                            }
                        }

                        if (item != null)
                        {
                            List<PreUseCheckUserFormItemIssue> userFormItemIssues = new List<PreUseCheckUserFormItemIssue>();

                            // An existing first issue is updated in place, keeping any further
                            // issues; otherwise Issues is replaced by a new list holding one
                            // issue.
                            if (item.Issues != null &&  item.Issues.Count() > 0 && item.Issues.ElementAt(0) != null)
                            {
                                item.Issues.ElementAt(0).Photo = base64String;
                                preUseCheckUserFormItem.Issues.ElementAt(0).Description = defectDetails;
                            }
                            else
                            {
                                // The new issue is tied to the item through the item's
                                // UserFormItemId.
                                var issue = new PreUseCheckUserFormItemIssue
                                {
                                    Photo = base64String,
                                    Description = defectDetails,
                                    ItemId = item.UserFormItemId
                                };

                                userFormItemIssues.Add(issue);
                                item.Issues = userFormItemIssues;
                            }
                        }
                    }
                    catch (SystemException ex)
                    {
                        System.Console.Write(ex);
                    }
                }
                else
                {
                    if (preUseCheckUserFormItem != null)
                    {
                        // With no drawing, the item is answered as CheckStatus.PASS and any issues
                        // are dropped.
                        preUseCheckUserFormItem.Answer = (int)CheckStatus.PASS;
                        if (preUseCheckUserFormItem.Issues != null)
                        {
                            preUseCheckUserFormItem.Issues = null;
                        }
                    }

                    // The activity finishes here, and returning false stops SaveButtonOnClick from
                    // calling Finish a second time.
                    this.Finish();
                    return false;
                }
                return true;
            }
            return false;
        }
        catch (SystemException ex)
        {
            System.Console.Write(ex);
            return false;
        }
    }
}
