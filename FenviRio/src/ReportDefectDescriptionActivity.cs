/*
 * Lets the user describe a defect for the first question of the pre-use check form held in
 * GlobalCache, attach a photo if they wish, and then move on to the mileage screen. OnCreate
 * resolves that shared form and either reopens its first issue, prefilling the description and
 * stored photo, or appends a fresh Open issue. DecodeDefectImage writes a captured photo into that
 * same issue as Base64, and SaveDefectDetails writes the description and, when allowed, the stored
 * location. All edits go straight into the cached object, so the back and cancel paths call
 * RevertChanges to clear the item's answer and issues. OnResume starts location updates and sends
 * a logged-out user to the login screen.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using AndroidX.Core.App;
using Android.Net;
using Android.OS;
using Android.Graphics;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Locations;

using FenviRio.Classes;
using Android.Util;
using ObviLio.Data;
using ObviLio.Cache;
using ObviLio.Utilities;

using System.Runtime;


namespace FenviRio
{
    /// <summary>
    /// Represents the activity used to report a defect during the pre-use check.
    /// </summary>
    /// <remarks>
    /// This activity allows users to take a photo of a defect, enter details about the defect, and then save the report.
    /// </remarks>
    [Activity(ParentActivity = typeof(ReportDefectActivity),
    ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.KeyboardHidden,
    Label = "SELRALIN GALMEREX", Theme = "@style/MyTheme", Icon = "@drawable/ic_launcher", WindowSoftInputMode = SoftInput.AdjustResize,
    LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "FenviRio.ReportDefectActivity")]
    public class ReportDefectDescriptionActivity : BaseGalmerexFragmentActivity
    {
        #region Instance Variables
        /// <summary>
        /// Bound in OnCreate; SaveButtonOnClick passes its text to SaveDefectDetails as the defect
        /// description.
        /// </summary>
        private EditText defectDetails; // EditText for entering defect details
        /// <summary>
        /// Holds the instruction of the first question reference; questionIdLabel_Click toggles its
        /// visibility.
        /// </summary>
        private TextView vosaRefText;   // TextView for showing VOSA reference
        /// <summary>
        /// Shows either a stored photo decoded from Base64 or a newly captured bitmap.
        /// </summary>
        private ImageView _imageView;   // ImageView for displaying the captured defect image
        /// <summary>
        /// The cached form resolved in OnCreate; CaptureDefectButtonClick reads its
        /// AllowedImageSize and does nothing while this is null.
        /// </summary>
        private PreUseCheckUserForm preUseCheckUserForm;
        #endregion

        #region onCreated Method
        /// <summary>
        /// Called when the activity is first created. Initializes the UI components and event handlers.
        /// </summary>
        /// <param name="savedInstanceState">Bundle containing the saved instance state.</param>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RequestWindowFeature(WindowFeatures.NoTitle);
            Window.SetSoftInputMode(SoftInput.AdjustPan);
            // The layout must be set before the FindViewById calls below, which otherwise find no
            // views.
            SetContentView(Resource.Layout.reportDefectPhotoUpload);

            //[ Finding all con tols in the UI
            TextView regNumberText = FindViewById<TextView>(Resource.Id.regNumber);
            TextView defectTitleText = FindViewById<TextView>(Resource.Id.defectTitle);
            TextView questionIdLabel = FindViewById<TextView>(Resource.Id.questionIdLabel);
            vosaRefText = FindViewById<TextView>(Resource.Id.vosaRefText);
            defectDetails = FindViewById<EditText>(Resource.Id.defectDetailEntry);
            Android.Widget.Button addDocumentButton = FindViewById<Android.Widget.Button>(Resource.Id.AddDocumentButton);
            Android.Widget.Button captureDefectButton = FindViewById<Android.Widget.Button>(Resource.Id.captureDefectButton);
            Android.Widget.Button cancelButton = FindViewById<Android.Widget.Button>(Resource.Id.cancelButton);
            Android.Widget.Button homeButton = FindViewById<Android.Widget.Button>(Resource.Id.homeButton);
            Android.Widget.Button logoutButton = FindViewById<Android.Widget.Button>(Resource.Id.logoutButton);
            _imageView = FindViewById<ImageView>(Resource.Id.imageView);

            //[ Adding event handelers
            addDocumentButton.Click += SaveButtonOnClick;
            // Cancel shares the back confirmation, which reverts the cached item before finishing.
            cancelButton.Click += backButton_Click;
            homeButton.Click += homeButton_Click;
            logoutButton.Click += logoutButton_Click;
            questionIdLabel.Click += questionIdLabel_Click;
            captureDefectButton.Click += CaptureDefectButtonClick;

            //[ Get the active form and set HTML text
            try
            {
                // The form is a shared cached instance, so every change below edits it directly
                // with no separate save step.
                preUseCheckUserForm = GlobalCache.Resolve<ObviLio.Data.PreUseCheckUserForm>();
                if (preUseCheckUserForm != null)
                {
                    // Appends the registration in brackets to the label's layout text, so a Reg of
                    // X gives "<label> (X)".
                    if (!string.IsNullOrWhiteSpace(preUseCheckUserForm.Reg))
                        regNumberText.Text = regNumberText.Text + " (" + preUseCheckUserForm.Reg + ")";
                    if (preUseCheckUserForm.UserFormItems != null
                        && preUseCheckUserForm.UserFormItems.Count > 0)
                    {
                        // Only the first item is handled on this screen; any other items in the
                        // form are left untouched.
                        PreUseCheckUserFormItem formItem = preUseCheckUserForm.UserFormItems[0];
                        defectTitleText.Text = formItem.Title;
                        // The question number and instruction are filled only when a first
                        // reference exists; otherwise the layout defaults stay.
                        if (formItem.References != null && formItem.References.Count() > 0 &&
                            formItem.References.ElementAt(0) != null)
                        {
                            // For an order of 7, the label reads "[ Q7]".
                            questionIdLabel.Text = "[ Q" + formItem.order.ToString() + "]";
                            vosaRefText.Text = formItem.References.ElementAt(0).Instruction;
                        }
                        // Both helpers are inherited from the base activity; the picture folder is
                        // created only when the check passes.
                        if (IsThereAnAppToTakePictures())
                        {
                            CreateDirectoryForPictures();
                        }

                        //[ Resolving the existing issues if any exist
                        if (formItem.Issues != null && formItem.Issues.Count() > 0 && formItem.Issues.ElementAt(0) != null)
                        {
                            PreUseCheckUserFormItemIssue previousIssue = formItem.Issues.ElementAt(0);
                            // Reopening an existing first issue marks it Rejected straight away,
                            // before the user saves; SaveDefectDetails later sets the same status
                            // again.
                            previousIssue.Status = (byte)PreUseUFItemIssueStatus.Rejected;  
                            defectDetails.Text = previousIssue.Description;              
                            // Photo holds a Base64 string, in the same form that DecodeDefectImage
                            // writes.
                            String storedPhoto = formItem.Issues.ElementAt(0).Photo;

                            if (!string.IsNullOrWhiteSpace(storedPhoto))
                            {
                                LoadPhotoIntoImageView(storedPhoto);
                                
                            }
                        }
                        else
                        {
                            // With no prior issue, an empty Open issue is appended so that later
                            // photo and description writes find it at position 0. Because it now
                            // exists, SaveDefectDetails takes its existing-issue branch and sets
                            // it to Rejected.
                            PreUseCheckUserFormItemIssue newIssue = new PreUseCheckUserFormItemIssue();
                            newIssue.Status = (byte)PreUseUFItemIssueStatus.Open;
                            if (formItem.Issues == null)
                                formItem.Issues = new System.Collections.Generic.List<PreUseCheckUserFormItemIssue>();
                            formItem.Issues.Add(newIssue);
                            
                        }
                    }
                }
            }
            catch (System.SystemException ex)
            {
                // Only SystemException is caught; it is written to the console, and the screen
                // keeps whatever was filled in before the failure.
                System.Console.Write(ex);
            }
        }

        /// <summary>
        /// Handles the result of the image capture activity and updates the defect image.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // _file is the capture target kept by the base activity; without one, nothing is
            // scanned or loaded. resultCode is not consulted here.
            if (this._file == null)
            {
                return;
            }

            // The media-scanner broadcast registers the captured file with the device's media
            // store.
            Intent mediaScanIntent = new Intent("android.intent.action.MEDIA_SCANNER_SCAN_FILE");
            Android.Net.Uri contentUri = Android.Net.Uri.FromFile(_file);
            mediaScanIntent.SetData(contentUri);
            SendBroadcast(mediaScanIntent);

            // LoadDefectImage is inherited from the base activity.
            LoadDefectImage();
        }

        /// <summary>
        /// Displays a message when the maximum image size allowed is reached.
        /// </summary>
        private void DisplayMaxImageSizeReached()
        {
            String OK = Resources.GetString(Resource.String.OK);
            String pleaeseChooseSmallerImage = Resources.GetString(Resource.String.pleaeseChooseSmallerImage);
            String imageTooLargeTitle = Resources.GetString(Resource.String.imageTooLargeTitle);

            // A purely informational dialog; its OK button only dismisses it.
            new AlertDialog.Builder(this)
            .SetIcon(Resource.Drawable.Icon)
            .SetNeutralButton(OK, delegate
            {
            })
            .SetMessage(pleaeseChooseSmallerImage)
            .SetTitle(imageTooLargeTitle)
            .Show();
        }
        #endregion



        /// <summary>
        /// Re-encodes the bitmap as PNG and Base64 and, if CalculateBitMapSize accepts the size,
        /// shows it and stores it in the cached form's first issue. A null bitmap or an empty
        /// encoding leaves the view and the form unchanged.
        /// </summary>
        protected override void DecodeDefectImage(Bitmap bitmap)
        {
            if (bitmap != null)
            {
                using (var os = new System.IO.MemoryStream())
                {
                    // PNG is lossless, so Android ignores the quality value of 70 here.
                    bitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Png, 70, os);
                    var photo = os.ToArray();

                    if (photo != null && photo.Length > 0)
                    {
                        var base64 = System.Convert.ToBase64String(photo);
                        // The size check uses the Base64 length, which is about four thirds of the
                        // PNG byte count; for example, 300,000 bytes encode to 400,000 characters.
                        // When the check fails, the bitmap is neither shown nor stored.
                        if (this.CalculateBitMapSize(base64.Length) == false)
                        {
                            this.DisplayMaxImageSizeReached();
                            return;
                        }
                        // The view is updated before the cache write, so if the cache write fails
                        // the image still appears.
                        this._imageView.SetImageBitmap(bitmap);
                        // ** IF A BITMAP IS LOCATED (THE PREVIOUSLY SAVED) REMOVE THE TEXT + REPLACE IT WITH THE IMAGE AND STORE
                        if (!string.IsNullOrWhiteSpace(base64))
                        {
                            try
                            {
                                // Resolved again rather than read from the field, so the photo
                                // goes to whichever form the cache holds now.
                                PreUseCheckUserForm currentForm = GlobalCache.Resolve<ObviLio.Data.PreUseCheckUserForm>();
                                if (currentForm != null && currentForm.UserFormItems != null
                                    && currentForm.UserFormItems.Count > 0)
                                {
                                    PreUseCheckUserFormItem question = currentForm.UserFormItems[0];
                                    // An existing first issue keeps its status and description and
                                    // only receives the new photo.
                                    if (question.Issues != null && question.Issues.Count() > 0 &&
                                        question.Issues.ElementAt(0) != null)
                                    {
                                        //[ Storing this to the cache as THIS MODIFIES A REFERENCE;
                                        question.Issues.ElementAt(0).Photo = base64;
                                    }
                                    else
                                    {
                                        PreUseCheckUserFormItemIssue issue = new ObviLio.Data.PreUseCheckUserFormItemIssue();
                                        // A new issue created here carries only the photo; its
                                        // description is added later by SaveDefectDetails.
                                        issue.Status = (Byte)PreUseUFItemIssueStatus.Open;
                                        issue.Photo = base64;
                                        if (question.Issues == null)
                                            question.Issues = new System.Collections.Generic.List<PreUseCheckUserFormItemIssue>();
                                        question.Issues.Add(issue);
                                        //[ IF NO ISSUE EVER EXISITED; IT WILL BE ISSUE.ElementAt(0)

                                    }
                                }
                            }
                            catch (SystemException ex)
                            {
                                // Cache failures are only logged, so the image stays displayed but
                                // is not stored.
                                System.Console.Write(ex);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens the capture only when the form's allowed size is at most 3,145,728 (3 × 1024 ×
        /// 1024); a larger value shows the too-large dialog instead, and a null form does nothing.
        /// </summary>
        private void CaptureDefectButtonClick(object sender, EventArgs e)
        {
            if (preUseCheckUserForm != null)
            {
                if (preUseCheckUserForm.AllowedImageSize <= 3145728)
                {
                    TakeAPicture(sender, e);
                }
                else
                {
                    this.DisplayMaxImageSizeReached();
                    return;
                }
            }
        }
        /// <summary>
        /// Shows a stored Base64 photo scaled to roughly the target size, using a two-pass decode:
        /// bounds first, then the real decode with a sample size.
        /// </summary>
        private void LoadPhotoIntoImageView(String image)
        {
            UTF8Encoding utfEncod = new UTF8Encoding();
            // When called from OnCreate, the view has not been laid out yet, so Height is 0 and
            // the 450-pixel fallback applies.
            int heightOfImageView = _imageView.Height;
            // The target width is the full screen width, not the view's own width.
            int imageViewWidth = this.Resources.DisplayMetrics.WidthPixels;
            if (heightOfImageView < 1)
            {
                heightOfImageView = 450;
            }
            //[ Convert the image from base64 to an byte array
            byte[] imageAsByteArray = Android.Util.Base64.Decode(image, Android.Util.Base64Flags.Default);
            //[ Resize the image to fit into the view
            BitmapFactory.Options options = new BitmapFactory.Options();
            // With InJustDecodeBounds set, decoding fills only OutWidth and OutHeight without
            // allocating pixels, which is what CalculateInSampleSize reads.
            options.InJustDecodeBounds = true;
            BitmapFactory.DecodeByteArray(imageAsByteArray, 0, imageAsByteArray.Length, options);
            // CalculateInSampleSize is inherited; the sample size makes the second decode produce
            // a smaller bitmap.
            options.InSampleSize = CalculateInSampleSize(options, imageViewWidth, heightOfImageView);
            options.InJustDecodeBounds = false;
            Bitmap decodedImage = BitmapFactory.DecodeByteArray(imageAsByteArray, 0, imageAsByteArray.Length, options);
            // Bytes that do not form a decodable image give null and leave the view as it was.
            if (decodedImage != null)
            {
                _imageView.SetImageBitmap(decodedImage);
            }
        }

        private void questionIdLabel_Click(object sender, EventArgs e)
        {
            // Switches between Gone and Visible; a view in the Invisible state is treated as shown
            // and becomes Gone.
            vosaRefText.Visibility = vosaRefText.Visibility == ViewStates.Gone ? ViewStates.Visible : ViewStates.Gone;
        }


        private void logoutButton_Click(object sender, EventArgs e)
        {
            LogoutAlert();
        }

        /// <summary>
        /// Going home keeps the cached edits, because unlike back and cancel it does not call
        /// RevertChanges.
        /// </summary>
        private void homeButton_Click(object sender, EventArgs e)
        {
            String progressComplete = Resources.GetString(Resource.String.progressComplete);
            String cancel = Resources.GetString(Resource.String.cancel);
            String homeMessage = Resources.GetString(Resource.String.HomeMessage);
            String homeText = Resources.GetString(Resource.String.Home);
            new AlertDialog.Builder(this)
            .SetIcon(Resource.Drawable.Icon)
            .SetNeutralButton(progressComplete, delegate
            {
                // NavigateUpTo returns to HomeActivity in this task and clears the activities
                // above it.
                NavUtils.NavigateUpTo(this, new Intent(this, typeof(HomeActivity)));
            })
            .SetNegativeButton(cancel, delegate
            {
            })
            .SetMessage(homeMessage)
            .SetTitle(homeText)
            .Show();
        }

        /// <summary>
        /// Asks for confirmation; confirming discards the item's answer and issues and then
        /// finishes this activity.
        /// </summary>
        private void backButton_Click(object sender, EventArgs e)
        {
            String progressComplete = Resources.GetString(Resource.String.progressComplete);
            String cancel = Resources.GetString(Resource.String.cancel);
            String back = Resources.GetString(Resource.String.BackMessage);
            String backText = Resources.GetString(Resource.String.back);
            new AlertDialog.Builder(this)
            .SetIcon(Resource.Drawable.Icon)
            .SetNeutralButton(progressComplete, delegate
            {
                RevertChanges();
                this.Finish();
            })
            .SetNegativeButton(cancel, delegate
            {
            })
            .SetMessage(Resources.GetString(Resource.String.backMessage))
            .SetTitle(backText).Show();
        }

        /// <summary>
        /// Undoes this screen's edits by clearing the first item's Answer and setting Issues to
        /// null. This also drops any issue that existed before the screen opened, and it edits the
        /// cached form in place.
        /// </summary>
        private void RevertChanges()
        {
            var primaryUserForm = GlobalCache.Resolve<ObviLio.Data.PreUseCheckUserForm>();
            if (primaryUserForm != null
                && primaryUserForm.UserFormItems != null
                && primaryUserForm.UserFormItems.Count > 0)
            {
                PreUseCheckUserFormItem formItem = primaryUserForm.UserFormItems[0];
                if (formItem != null)
                {
                    formItem.Answer = null;
                    if (formItem.Issues != null)
                    {
                        formItem.Issues = null;
                    }
                }
            }
        }



        /// <summary>
        /// Checks the description and writes it into the cached form's first issue, copying the
        /// stored location when allowed. Returns true only when a form with at least one item was
        /// found and updated; an empty description shows a dialog and returns false.
        /// </summary>
        private bool SaveDefectDetails(string defectDetails)
        {
            bool result = false;
            try
            {
                // Only null or empty text is refused; a description made only of whitespace
                // passes.
                if (defectDetails == null || defectDetails == "")
                {
                    String progressComplete = Resources.GetString(Resource.String.progressComplete);
                    String PleaseDescribeTheDefect = Resources.GetString(Resource.String.PleaseDescribeTheDefect);
                    String noDefectDetails = Resources.GetString(Resource.String.noDefectDetails);

                    new AlertDialog.Builder(this)
                    .SetIcon(Resource.Drawable.Icon)
                    .SetNeutralButton(progressComplete, delegate
                    {
                    })
                    .SetMessage(PleaseDescribeTheDefect)
                    .SetTitle(noDefectDetails)
                    .Show();

                    result = false;
                }
                else
                {
                    try
                    {
                        PreUseCheckUserForm currentForm = GlobalCache.Resolve<ObviLio.Data.PreUseCheckUserForm>();
                        if (currentForm != null)
                        {
                            // Location is copied when the preference is true or missing and the
                            // user has not cancelled location. Both coordinates must be non-zero,
                            // so a point on latitude 0 or longitude 0 is skipped as if unset.
                            if (SharedPreferences != null
                                && SharedPreferences.GetBoolean("PREF_LOCATION_ALLOWED", true)
                                && !ObviLioSettings.IsLocationCancelled)
                            {
                                float latitude = SharedPreferences.GetFloat("PREF_LOCATION_LAT", 0.0f);
                                float longitude = SharedPreferences.GetFloat("PREF_LOCATION_LONG", 0.0f);
                                if (latitude != 0.0f && longitude != 0.0f)
                                {
                                    currentForm.Latitude = latitude;
                                    currentForm.Longitude = longitude;
                                }
                            }
                            if (currentForm.UserFormItems != null && currentForm.UserFormItems.Count > 0)

                            {
                                //[ For now as this is the process of capturing a defect (Primary check):
                                PreUseCheckUserFormItem formItem = currentForm.UserFormItems[0];
                                if (formItem.Issues != null && formItem.Issues.Count() > 0 &&
                                        formItem.Issues.ElementAt(0) != null)
                                {
                                    // An existing first issue, including the one that OnCreate
                                    // appended, is marked Rejected and given the text.
                                    formItem.Issues.ElementAt(0).Status = (byte)PreUseUFItemIssueStatus.Rejected;
                                    formItem.Issues.ElementAt(0).Description = defectDetails;
                                }
                                else
                                {
                                    // This branch replaces Issues with a new one-element list
                                    // instead of appending to it.
                                    PreUseCheckUserFormItemIssue issue = new ObviLio.Data.PreUseCheckUserFormItemIssue();
                                    issue.Status = (byte)PreUseUFItemIssueStatus.Open;
                                    issue.Description = defectDetails;
                                    formItem.Issues = new System.Collections.Generic.List<PreUseCheckUserFormItemIssue>();
                                    formItem.Issues.Add(issue);
                                }
                                
                                // A form with no items leaves the result false, so
                                // SaveButtonOnClick does not move on.
                                result = true;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Any exception is swallowed and reported only as a false result.
                        result = false;
                    }
                }
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// The hardware back button uses the same confirmation as cancel, but leaves through
        /// base.OnBackPressed instead of Finish.
        /// </summary>
        public override void OnBackPressed()
        {
            String progressComplete = Resources.GetString(Resource.String.progressComplete);
            String cancel = Resources.GetString(Resource.String.cancel);
            String back = Resources.GetString(Resource.String.BackMessage);
            String backText = Resources.GetString(Resource.String.back);
            new AlertDialog.Builder(this)
            .SetIcon(Resource.Drawable.Icon)
            .SetNeutralButton(progressComplete, delegate
            {
                RevertChanges();
                base.OnBackPressed();
            })
            .SetNegativeButton(cancel, delegate
            {
            })
            .SetMessage(Resources.GetString(Resource.String.backMessage))
            .SetTitle(backText).Show();
        }
        /// <summary>
        /// Moves on to CaptureVehicleMileageActivity only after a successful save; this activity
        /// stays on the back stack.
        /// </summary>
        private void SaveButtonOnClick(object sender, EventArgs eventArgs)
        {
            //[ Save the description;
            if (SaveDefectDetails(defectDetails.Text))
            {
                Intent intent = new Intent(this, typeof(CaptureVehicleMileageActivity));
                this.StartActivity(intent);
            }
        }

        /// <summary>
        /// On confirmation, logs the user out through GALMEREXSettings.LogOutUser and returns to
        /// LoginActivity; the cached form is not reverted.
        /// </summary>
        private void LogoutAlert()
        {
            String ok = Resources.GetString(Resource.String.progressComplete);
            String cancel = Resources.GetString(Resource.String.cancel);
            String signOutMessage = Resources.GetString(Resource.String.signOutMessage);
            String signOut = Resources.GetString(Resource.String.signOut);
            new AlertDialog.Builder(this)
            .SetIcon(Resource.Drawable.Icon)
            .SetNeutralButton(ok, delegate
            {
                GALMEREXSettings.LogOutUser(SharedPreferences);
                NavUtils.NavigateUpTo(this, new Intent(this, typeof(LoginActivity)));
            })
            .SetNegativeButton(cancel, delegate
            {
            })
            .SetMessage(signOutMessage)
            .SetTitle(signOut).Show();
        }

        #region Instance Methods
        /// <summary>
        /// Resumes the activity and checks user login status.
        /// </summary>
        protected override async void OnResume()
        {
            base.OnResume();

            // InitializeLocationManager comes from the base activity and runs on every resume.
            InitializeLocationManager(1000, true);

            // The lambda returns a Task<bool>, so awaiting StartNew yields that inner task;
            // reading Result then waits for it if it has not finished yet.
            Task<bool> isLoggedIn = await Task.Factory.StartNew(() => FenviRio.Classes.GALMEREXSettings.IsUserLoggedIn(SharedPreferences));
            if (!isLoggedIn.Result)
            {
                // A logged-out user is sent back to LoginActivity.
                NavUtils.NavigateUpTo(this, new Intent(this, typeof(LoginActivity)));
            }
        }
        #endregion
    }
}
