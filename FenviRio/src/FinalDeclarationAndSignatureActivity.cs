/*
 * Runs the last step of a pre-use check form: the user picks roadworthy or unroadworthy, signs on
 * one or two drawing canvases, and submits the form held in the global cache. The cached
 * PreUseCheckUserForm and AppUser are shared by every handler, and each handler resolves them
 * again whenever its field is still null. A signature drawn on a CaptureSignatureView is written
 * to a temporary PNG in a folder under the shared Pictures directory, converted to Base64 and
 * stored on the form; the first signature is also stored on the user, and the file is then
 * deleted. OnCreate finds the views, creates that folder and sets up both signature areas. It also
 * switches the screen to the unroadworthy declaration when a safety-related issue was recorded.
 * Submit checks that a roadworthiness choice and any required second signature exist, stamps
 * location, times and duration, captures the first signature if none is stored, saves the form
 * locally and opens FinalPreUseCheckActivity.
 */
using System;
using System.Text;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

using AndroidX.Core.App;

using ZXing;
using ZXing.QrCode;

using FenviRio.Classes;

using Android.Locations;
using Android.Net;
using Android.Provider;
using System.IO;
using System.Diagnostics;
using Java.IO;
using ObviLio.Cache;
using Cache = ObviLio.Cache;
using ObviLio.Utilities;
using ObviLio.Data;
using ObviLio.Services;
using ObviLio.ViewModels;
using System.Threading;

using Exception = System.Exception;
using File = Java.IO.File;

using Console = System.Console;
using Environment = Android.OS.Environment;
using FenviRio;
using FenviRio.Helpers;

namespace FenviRio
{
    // https://stackoverflow.com/questions/26651602/signature-image-capture-and-export-using-android
    //  https://stackoverflow.com/questions/7134906/how-to-let-an-activity-have-multiple-instances
    [Activity(Label = "R2C GALMEREX",
        ParentActivity = typeof(CaptureVehicleMileageActivity),
        ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation,
        LaunchMode = LaunchMode.SingleTask,
        Theme = "@style/MyTheme",
        WindowSoftInputMode = SoftInput.AdjustPan,
        Icon = "@drawable/ic_launcher")]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "FenviRio.CaptureVehicleMileageActivity")]
    public class FinalDeclarationAndSignatureActivity : BaseGalmerexFragmentActivity
    {
        private String Tag = "FinalDeclarationAndSignatureActivity";
        // Signature Capture
        private EditText odoReading, odoUnit, secondSigName;
        /// <summary>
        /// First signature canvas. It stays null until LoadSignatureView or the clear-canvas
        /// handler creates it, and it is added to signatureContainer only once; after that it is
        /// just cleared.
        /// </summary>
        private CaptureSignatureView signatureView;
        /// <summary>
        /// Second signature canvas, created only for double-signature forms. SubmitButtonOnClick
        /// treats a non-null value as meaning a second name and signature are required.
        /// </summary>
        private CaptureSignatureView signatureView2;
        private Button roadWorthyButton, unRoadWorthyButton;
        private TextView checkedByText, clearCanvasLabel, saveCanvasLabel, termsConditionText, clearCanvasLabel2;
        private LinearLayout signatureContainer, signatureContainer2;
        private ImageView signatureImage;
        /// <summary>
        /// Signature folder set by CreateDirectoryForSignature. Later saves call
        /// GetDirectoryForSignaturesPath instead, which creates the folder again if it has gone.
        /// </summary>
        private File _dir;
        /// <summary>
        /// Form being completed, shared with other screens through GlobalCache. Each handler
        /// resolves it again when it is still null.
        /// </summary>
        private PreUseCheckUserForm preUseCheckUserForm;
        private Android.Content.Res.Resources resource;
        /// <summary>
        /// Logged-in user, taken from GlobalCache or, failing that, looked up on a background
        /// thread in LoadSignatureView with the login view model's credentials.
        /// </summary>
        private AppUser user;

        // private
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Window features must be requested before SetContentView adds the content, so this
            // call comes first.
            RequestWindowFeature(WindowFeatures.NoTitle);

            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.final_declaration_and_signature_activity);


            // All views are found before the loaders below run, because LoadSignatureView and
            // LoadSecondSignatureView write to checkedByText, the labels and the name field.
            odoReading = FindViewById<EditText>(Resource.Id.OdoReading);
            odoUnit = FindViewById<EditText>(Resource.Id.OdoUnit);
            secondSigName = FindViewById<EditText>(Resource.Id.SecondSigName);
            checkedByText = FindViewById<TextView>(Resource.Id.checkedByText);
            termsConditionText = FindViewById<TextView>(Resource.Id.termsConditionText);
            clearCanvasLabel = FindViewById<TextView>(Resource.Id.clearCanvasLabel);
            clearCanvasLabel2 = FindViewById<TextView>(Resource.Id.clearCanvasLabel2);
            saveCanvasLabel = FindViewById<TextView>(Resource.Id.saveCanvasLabel);
            roadWorthyButton = FindViewById<Button>(Resource.Id.RoadWorthyButton);
            unRoadWorthyButton = FindViewById<Button>(Resource.Id.UnRoadWorthyButton);
            var homeButton = FindViewById<Button>(Resource.Id.HomeButton);
            var logoutButton = FindViewById<Button>(Resource.Id.LogoutButton);
            var submitReportButton = FindViewById<Button>(Resource.Id.SubmitReportButton);
            signatureImage = FindViewById<ImageView>(Resource.Id.SignatureImage);

            clearCanvasLabel.Click += clearCanvasLabel_Click;
            // The two clear labels have separate handlers. The first resets the stored signature
            // on user and form; the second only clears the second canvas.
            clearCanvasLabel2.Click += clearCanvasLabel_Click2;
            saveCanvasLabel.Click += saveCanvasLabel_Click;
            roadWorthyButton.Click += roadWorthyButton_Click;
            unRoadWorthyButton.Click += unRoadWorthyButton_Click;
            homeButton.Click += homeButton_Click;
            logoutButton.Click += logoutButton_Click;
            submitReportButton.Click += SubmitButtonOnClick;

            // Resources is kept in a field for the string lookups in OnCreate and
            // UpdateRoadWorthyLayout.
            resource = Resources;

            signatureContainer = FindViewById<LinearLayout>(Resource.Id.SignatureLayout);
            // The containers must be found before the loaders add canvases into them.
            signatureContainer2 = FindViewById<LinearLayout>(Resource.Id.SigLayout2);

            // The folder is created before any save. The two loaders then decide whether each
            // signature area shows a canvas or the stored image.
            CreateDirectoryForSignature();
            LoadSignatureView();
            LoadSecondSignatureView();

            try
            {
                // Resolving here covers the case where the loaders above did not set the form. If
                // it throws, OnCreate ends and the safety check below is skipped.
                preUseCheckUserForm = Cache.GlobalCache.Resolve<PreUseCheckUserForm>();
            }
            catch (Exception e)
            {
                ConsoleWriter.WriteException(e);
                return;
            }

            // Any SafetyRelated issue on an item that auto-fails or shows the safety checkbox
            // switches to the unroadworthy text and colours and disables the roadworthy button.
            // This changes only the display; IsRoadWorthy is set by the buttons through
            // UpdateRoadWorthyLayout.
            foreach (PreUseCheckUserFormItem formItem in preUseCheckUserForm.UserFormItems)
            {
                if (formItem.AutoFail || formItem.ShowSafetyCheckbox)
                {
                    // Items with no issue list are skipped. The loop does not stop at the first
                    // match, so further matches only apply the same settings again.
                    if (formItem.Issues != null)
                    {
                        foreach (PreUseCheckUserFormItemIssue issue in formItem.Issues)
                        {
                            if (issue.SafetyRelated)
                            {
                                termsConditionText.Text = resource.GetString(Resource.String.unroadworthy_capture_signature_uk);
                                roadWorthyButton.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.greyBackground));
                                unRoadWorthyButton.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.redBorderedButtonDark));
                                roadWorthyButton.Enabled = false;
                            }
                        }
                    }
                }
            }
        }

        // private
        // Capture Signature
        private void LoadSignatureView()
        {
            // Copies the user's identity onto the form, then chooses between showing the stored
            // signature image and a canvas to draw on.
            try
            {
                if (preUseCheckUserForm == null)
                {
                    preUseCheckUserForm = Cache.GlobalCache.Resolve<PreUseCheckUserForm>();
                }

                if (preUseCheckUserForm != null)
                {
                    try
                    {
                        if (user == null)
                        {
                            // A failure to resolve the cached user is logged and leaves user null,
                            // which sends control to the background lookup below.
                            user = Cache.GlobalCache.Resolve<AppUser>();
                        }
                    }
                    catch (Exception ex)
                    {
                        ConsoleWriter.WriteException(ex);
                    }


                    if (user != null)
                    {
                        // The form takes the user's id, names, auto-login id and site, so the
                        // submitted report is tied to this user.
                        preUseCheckUserForm.UserID = user.UserId;
                        preUseCheckUserForm.DisplayName = user.Name;
                        preUseCheckUserForm.UserName = user.Username;
                        preUseCheckUserForm.AutoLoginID = user.AutoLoginID;
                        preUseCheckUserForm.SiteID = user.SiteID;

                        // A ReportDate above MinValue means a date was already set; otherwise
                        // today's date is shown. "d" is the current culture's short date pattern.
                        if (preUseCheckUserForm.ReportDate > DateTime.MinValue)
                        {
                            checkedByText.Text = user.Name + " [" + preUseCheckUserForm.ReportDate.ToString("d") + "] ";
                        }
                        else
                        {
                            checkedByText.Text = user.Name + " [" + DateTime.Now.ToString("d") + "] ";
                        }
                        

                        // Without a stored signature the canvas is shown. An existing canvas is
                        // cleared, otherwise one is created and stretched to fill the container.
                        if (string.IsNullOrWhiteSpace(user.Signature))
                        {
                            signatureContainer.Visibility = ViewStates.Visible;
                            if (signatureView != null)
                            {
                                signatureView.ClearCanvas();
                            }
                            else
                            {
                                signatureView = new CaptureSignatureView(this);
                                signatureContainer.AddView(signatureView, LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
                            }
                        }
                        else
                        {
                            // A stored signature is copied onto the form and shown as an image in
                            // place of the canvas, so submit does not ask for a new one.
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
                        // With no cached user, the user is fetched off the UI thread using the
                        // login view model's username, password and site id.
                        LoginViewModel loginViewModel = ServiceContainer.Resolve<LoginViewModel>();

                        // The lambda is async, so the new thread runs only up to its first await.
                        // The rest continues on whatever thread the awaited task resumes on, which
                        // is why view changes are posted through RunOnUiThread.
                        Thread t = new Thread(async () => {
                            // A failed lookup is logged and counts as no user.
                            AppUser result = null;
                            try { result = await ObviLioSettings.GetAppUserAsync(loginViewModel.Username, loginViewModel.Password, loginViewModel.SiteID); }
                            catch (Exception ex) { ConsoleWriter.WriteException(ex); }

                            // user is written from the background thread before the UI callback
                            // reads it.
                            user = result;
                            if (user != null)
                            {
                                RunOnUiThread(() =>
                                {
                                    preUseCheckUserForm.UserID = user.UserId;
                                    preUseCheckUserForm.DisplayName = user.Name;
                                    preUseCheckUserForm.UserName = user.Username;
                                    preUseCheckUserForm.AutoLoginID = user.AutoLoginID;

                                    // This branch shows the current date, not the form's
                                    // ReportDate.
                                    checkedByText.Text = user.Name + " [" + DateTime.Now.ToString("d") + "] ";

                                    if (string.IsNullOrWhiteSpace(user.Signature))
                                    {
                                        // Emptying the form signature makes submit capture a new
                                        // one from the canvas.
                                        preUseCheckUserForm.Signature = string.Empty;
                                        signatureContainer.Visibility = ViewStates.Visible;
                                        signatureImage.Visibility = ViewStates.Gone;
                                        // A canvas already added (clear canvas was pressed first) is not added again.
                                        if (signatureView == null)
                                        {
                                            signatureView = new CaptureSignatureView(this);
                                            signatureContainer.AddView(signatureView, LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
                                        }
                                    }
                                    else
                                    {
                                        // Same handling as the cached-user branch: the stored
                                        // signature goes on the form and the image replaces the
                                        // canvas.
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
                        // The thread is started and not waited on, so LoadSignatureView returns
                        // before the user is known.
                        t.Start();
                    }
                }
            }
            catch (SystemException ex)
            {
                // Only SystemException is caught here; lookup failures inside the thread are
                // handled there.
                Console.Write(ex);
            }
        }

        /// <summary>
        /// Shows the second canvas only when the form asks for a double signature. Otherwise it
        /// hides the container, the second name field and its clear label. In that case
        /// signatureView2 stays null and submit skips its second-signature checks.
        /// </summary>
        private async void LoadSecondSignatureView()
        {
            
            if (preUseCheckUserForm == null)
            {
                preUseCheckUserForm = Cache.GlobalCache.Resolve<PreUseCheckUserForm>();
            }

            if (preUseCheckUserForm.DoubleSignature)
            {
                try
                {
                   signatureContainer2.Visibility = ViewStates.Visible;
                    // On a repeat call the existing canvas is cleared instead of a second one
                    // being added to the container.
                    if (signatureView2 != null)
                    {
                        signatureView2.ClearCanvas();
                    }
                    else
                    {
                        signatureView2 = new CaptureSignatureView(this);
                        signatureContainer2.AddView(signatureView2, LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
                    }
                }
                catch (SystemException ex)
                {
                    Console.Write(ex);
                }
            }
            else
            {
                if (signatureContainer2 != null)
                {
                    signatureContainer2.Visibility = ViewStates.Gone;
                }
                secondSigName.Visibility = ViewStates.Gone;
                clearCanvasLabel2.Visibility = ViewStates.Gone;
            }
        }

        // private
        private void LoadSignature(string Signature)
        {
            // The signature is Base64 text: its UTF-8 bytes are decoded back to the bytes of the
            // saved image file.
            var imageBytes = Base64.Decode(new UTF8Encoding().GetBytes(Signature), Base64Flags.Default);

            // DecodeByteArray returns null for bytes it cannot decode as an image, and the view
            // then keeps what it showed before.
            var bitmap = BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);
            if (bitmap != null)
            {
                signatureImage.SetImageBitmap(bitmap);
                ResizeSignatureImage();
            }
        }

        // private
        private void ResizeSignatureImage()
        {
            // Gives the image view a fixed size from helper constants, one pair for tablets and
            // one for phones. The parameters are reassigned so the view lays out again.
            if (signatureImage != null)
            {
                var parms = signatureImage.LayoutParameters;

                // https://stackoverflow.com/questions/5509251/how-to-detect-a-tablet-programmatically/31173420#31173420
                if (GALMEREXHelper.DetectDeviceIsTablet(Resources))
                {
                    parms.Width = GALMEREXHelper.TABLET_WIDTH;
                    parms.Height = GALMEREXHelper.TABLET_HEIGHT;
                }
                else
                {
                    parms.Width = GALMEREXHelper.PHONE_WIDTH;
                    parms.Height = GALMEREXHelper.PHONE_HEIGHT;
                }

                signatureImage.LayoutParameters = parms;
            }
        }

        // Directory for Signature
        private void CreateDirectoryForSignature()
        {
            // Signatures are written to a "GALMEREX_Signature" folder under the shared Pictures
            // directory.
            _dir = new File(Android.OS.Environment.GetExternalStoragePublicDirectory(Environment.DirectoryPictures), "GALMEREX_Signature");
            if (!_dir.Exists())
            {
                // Mkdirs also creates any missing parent folders.
                _dir.Mkdirs();
            }
        }

        /// <summary>
        /// Builds the same folder path as CreateDirectoryForSignature and creates it again if it is
        /// missing, so a save always has a folder to write into; returns that folder's path.
        /// </summary>
        public String GetDirectoryForSignaturesPath()
        {
            File signatureDir = new File(Android.OS.Environment.GetExternalStoragePublicDirectory(Environment.DirectoryPictures), "GALMEREX_Signature");
            if (!signatureDir.Exists())
            {
                signatureDir.Mkdirs();
            }
            return signatureDir.Path;
        }

        void logoutButton_Click(Object sender, EventArgs e)
        {
            // Logout happens only after the user confirms in LogoutAlert.
            LogoutAlert();
        }

        // private
        void LogoutAlert()
        {
            var neutralButtonTitle = Resources.GetString(Resource.String.app_ok);
            var cancelButtonTitle = Resources.GetString(Resource.String.app_cancel);
            var messageString = Resources.GetString(Resource.String.prompt_logout);
            var titleString = Resources.GetString(Resource.String.prompt_confirm);

            // OK logs the user out through GALMEREXSettings and navigates up to LoginActivity;
            // Cancel closes the dialog with no effect.
            new AlertDialog.Builder(this).SetIcon(Android.Resource.Drawable.IcDialogInfo)
                                   .SetNeutralButton(neutralButtonTitle, delegate
                                   {
                                       GALMEREXSettings.LogOutUser(SharedPreferences);
                                       NavUtils.NavigateUpTo(this, new Intent(this, typeof(LoginActivity)));
                                   })
                                   .SetNegativeButton(cancelButtonTitle, delegate {})
                                   .SetMessage(messageString)
                                   .SetTitle(titleString)
                                   .Show();
        }

        /// <summary>
        /// Asks for confirmation before leaving the form: OK navigates up to HomeActivity, Cancel
        /// does nothing.
        /// </summary>
        void homeButton_Click(object sender, EventArgs e)
        {
            var neutralButtonTitle = Resources.GetString(Resource.String.app_ok);
            var cancelButtonTitle = Resources.GetString(Resource.String.app_cancel);
            var messageString = Resources.GetString(Resource.String.prompt_home);
            var titleString = Resources.GetString(Resource.String.prompt_confirm);


            //Instantiate builder variable
            new AlertDialog.Builder(this).SetIcon(Android.Resource.Drawable.IcDialogInfo)
                                   .SetNeutralButton(neutralButtonTitle, delegate
                                   {
                                        NavUtils.NavigateUpTo(this, new Intent(this, typeof(HomeActivity)));
                                   })
                                   .SetNegativeButton(cancelButtonTitle, delegate { })
                                   .SetMessage(messageString)
                                   .SetTitle(titleString)
                                   .Show();
        }

        void unRoadWorthyButton_Click(object sender, EventArgs e)
        {
            // Both choice buttons go through UpdateRoadWorthyLayout, which records the choice and
            // swaps the declaration text and button colours.
            UpdateRoadWorthyLayout(false);
        }

        private void UpdateRoadWorthyLayout(bool IsRoadWorthy)
        {
            try
            {
                // Without a local service this empty template is used, so its declaration fields
                // are shown as they are. The resource strings are used only when the service
                // returns null.
                PreUseCheckTemplateForm templateForm = new PreUseCheckTemplateForm();

                IR2CLocalService localService = ServiceContainer.Resolve<IR2CLocalService>();
                if (localService != null)
                {
                    // Result blocks until the template for the form's TemplateFormId has been read
                    // from the local database.
                    templateForm = localService.GetTemplateFromLocalDb(preUseCheckUserForm.TemplateFormId).Result;
                }

                if (preUseCheckUserForm == null)
                {
                    try
                    {
                        preUseCheckUserForm = Cache.GlobalCache.Resolve<PreUseCheckUserForm>();
                    }
                    catch (Exception e)
                    {
                        ConsoleWriter.WriteException(e);
                    }
                }

                if (preUseCheckUserForm != null)
                {
                    // IsRoadWorthy is nullable. Giving it a value here is what lets
                    // SubmitButtonOnClick pass its roadworthiness check.
                    preUseCheckUserForm.IsRoadWorthy = IsRoadWorthy;
                }


                // The dark variant of a button marks the selected choice. Roadworthy shows dark
                // green beside plain red; unroadworthy shows grey beside dark red.
                if (IsRoadWorthy)
                {
                    if (templateForm != null)
                    {
                        termsConditionText.Text = templateForm.RoadworthyDeclaration;
                    }
                    else
                    {
                        termsConditionText.Text = resource.GetString(Resource.String.roadworthy_capture_signature_uk);
                    }
                    
                    roadWorthyButton.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.greenBorderedButtonDark));
                    unRoadWorthyButton.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.redBorderedButton));
                }
                else
                {
                    if (templateForm != null)
                    {
                        termsConditionText.Text = templateForm.UnroadworthyDeclaration;
                    }
                    else
                    {
                        termsConditionText.Text = resource.GetString(Resource.String.unroadworthy_capture_signature_uk);
                    }

                    roadWorthyButton.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.greyBackground));
                    unRoadWorthyButton.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.redBorderedButtonDark));
                }
            }
            catch (Exception e)
            {
                // Any failure, including the template lookup, is logged and ends the update.
                ConsoleWriter.WriteException(e);
            }
        }

        void roadWorthyButton_Click(object sender, EventArgs e)
        {
            UpdateRoadWorthyLayout(true);
        }

        // private
        void SaveSignature()
        {
            // Does nothing when no canvas exists, for instance while a stored signature is shown
            // and clear canvas was never pressed.
            if (signatureView != null)
            {
                // An empty canvas gets an error alert and nothing is saved.
                if (signatureView.IsCanvasEmpty())
                {
                    var neutralButtonTitle = Resources.GetString(Resource.String.app_cancel);
                    var messageString = Resources.GetString(Resource.String.empty_canvas_error);
                    var titleString = Resources.GetString(Resource.String.app_error);

                    new AlertDialog.Builder(this).SetIcon(Android.Resource.Drawable.IcDialogInfo)
                               .SetNeutralButton(neutralButtonTitle, delegate
                               {
                               })
                               .SetMessage(messageString)
                               .SetTitle(titleString)
                               .Show();

                    return;
                }


                if (user == null)
                {
                    try
                    {
                        user = Cache.GlobalCache.Resolve<AppUser>();
                    }
                    catch (Exception e)
                    {
                        ConsoleWriter.WriteException(e);
                    }
                }

                string signaturePath;
                if (user != null)
                {
                    // The file name is the user name plus a timestamp. hh is the 12-hour clock, so
                    // at 14:05:09 the time part reads 02_05_09.
                    signaturePath = user.Username + "_" + DateTime.Now.ToString("MM_dd_yyyy_hh_mm_ss") + ".png";
                }
                else
                {
                    signaturePath = DateTime.Now.ToString("MM_dd_yyyy_hh_mm_ss") + ".png";
                }

                // The file is written into the signature folder and read back as Base64; that
                // string, not the file, is what is kept.
                signaturePath = System.IO.Path.Combine(GetDirectoryForSignaturesPath(), signaturePath);
                signatureView.SaveSignature(signaturePath);

                string Signature = GALMEREXSettings.ConvertSignaturesToBase64(signaturePath);

                // With a known user, the signature and its path are stored on the user and written
                // through the local service.
                if (user != null)
                {
                    user.Signature = Signature;
                    user.ImageUrl = signaturePath;

                    IR2CLocalService localService = ServiceContainer.Resolve<IR2CLocalService>();
                    if (localService != null)
                    {
                        localService.UpdateLoggedInUser(user);
                    }
                }


                // Puts the new signature into the image view and resizes it. This does not change
                // whether the canvas or the image is visible.
                LoadSignature(Signature);

                if (preUseCheckUserForm == null)
                {
                    preUseCheckUserForm = Cache.GlobalCache.Resolve<PreUseCheckUserForm>();
                }

                if (preUseCheckUserForm != null)
                {
                    preUseCheckUserForm.Signature = Signature;
                    preUseCheckUserForm.ImageUrl = signaturePath;
                    // SavedSignature marks that the form now holds a saved signature.
                    preUseCheckUserForm.SavedSignature = true;
                }

                try
                {
                    // The PNG is only a temporary file, so it is deleted once converted; any
                    // delete error is ignored.
                    System.IO.File.Delete(signaturePath);
                }
                catch
                {
                    // ignored
                }
            }
        }

        void saveCanvasLabel_Click(Object sender, EventArgs e)
        {
            // Only a drawn signature is saved; an empty canvas gets SaveSignature's error alone.
            bool drawn = signatureView != null && !signatureView.IsCanvasEmpty();
            SaveSignature();
            if (!drawn)
                return;

            // The confirmation comes after SaveSignature has stored the signature on the form and
            // user.
            new AlertDialog.Builder(this).SetIcon(Android.Resource.Drawable.IcDialogInfo)
                       .SetNeutralButton(Resources.GetString(Resource.String.app_ok), delegate
                       {
                       })
                       .SetMessage(Resources.GetString(Resource.String.capture_signature_saved))
                       .SetTitle(Resources.GetString(Resource.String.prompt_success))
                       .Show();
        }

        void clearCanvasLabel_Click(Object sender, EventArgs e)
        {
            // Clearing switches back to drawing: the canvas is shown and the stored image hidden,
            // and the canvas is cleared or created on first use.
            signatureContainer.Visibility = ViewStates.Visible;
            signatureImage.Visibility = ViewStates.Gone;
            if (signatureView != null)
            {
                signatureView.ClearCanvas();
            }
            else
            {
                signatureView = new CaptureSignatureView(this);
                signatureContainer.AddView(signatureView, LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
            }

            if (user == null)
            {
                try
                {
                    user = Cache.GlobalCache.Resolve<AppUser>();
                }
                catch (Exception ex)
                {
                    ConsoleWriter.WriteException(ex);
                }
            }

            // The stored signature is removed from the user and persisted, so the next load offers
            // a canvas instead of the image.
            if (user != null)
            {
                user.Signature = null;
                user.ImageUrl = null;

                IR2CLocalService localService = ServiceContainer.Resolve<IR2CLocalService>();
                if (localService != null)
                {
                    localService.UpdateLoggedInUser(user);
                }
            }


            if (preUseCheckUserForm == null)
            {
                try
                {
                    preUseCheckUserForm = Cache.GlobalCache.Resolve<PreUseCheckUserForm>();
                }
                catch (Exception ex)
                {
                    ConsoleWriter.WriteException(ex);
                }
            }

            if (preUseCheckUserForm != null)
            {
                // An empty form signature makes submit capture the signature from the canvas.
                preUseCheckUserForm.Signature = string.Empty;
            }
        }

        private void clearCanvasLabel_Click2(Object sender, EventArgs e)
        {
            // Only clears the second canvas; nothing already stored on the form is touched.
            if (signatureView2 != null)
            {
                signatureView2.ClearCanvas();
            }
        }

        async void SubmitButtonOnClick(object sender, EventArgs eventArgs)
        {
            // Stores the second signature first, then checks roadworthiness and the second
            // signature, stamps location and times, and captures the first signature if needed.
            // Only when a first signature is present is the form saved and the summary screen
            // opened.
            try
            {
                if (preUseCheckUserForm == null)
                {
                    preUseCheckUserForm = Cache.GlobalCache.Resolve<PreUseCheckUserForm>();
                }

                if (preUseCheckUserForm != null)
                {
                    // Save the second signature to the completed form first to ensure it does not get picked up by
                    // the time taken calc
                    if (signatureContainer2 != null && signatureView2 != null &&
                        signatureContainer2.Visibility == ViewStates.Visible &&
                        signatureView2.Visibility == ViewStates.Visible)
                    {
                        // The second canvas is saved only when it and its container are visible,
                        // which happens only on double-signature forms.
                        if (user == null)
                        {
                            try
                            {
                                user = Cache.GlobalCache.Resolve<AppUser>();
                            }
                            catch (Exception e)
                            {
                                ConsoleWriter.WriteException(e);
                            }
                        }

                        string signaturePath;
                        if (user != null)
                        {
                            // Same naming scheme as SaveSignature; the second file differs only by
                            // a suffix added below.
                            signaturePath = user.Username + "_" + DateTime.Now.ToString("MM_dd_yyyy_hh_mm_ss") + ".png";
                        }
                        else
                        {
                            signaturePath = DateTime.Now.ToString("MM_dd_yyyy_hh_mm_ss") + ".png";
                        }

                        signaturePath = System.IO.Path.Combine(GetDirectoryForSignaturesPath(), signaturePath);

                        string SecondSignature =  "";
                        // Substring drops the last four characters (".png") and appends
                        // "Second.png", so a name ending 02_05_09.png becomes one ending
                        // 02_05_09Second.png.
                        signatureView2.SaveSignature(signaturePath.Substring(0, signaturePath.Length - 4) + "Second.png");

                        SecondSignature = GALMEREXSettings.ConvertSignaturesToBase64(signaturePath.Substring(0, signaturePath.Length - 4) + "Second.png");

                        
                        // Only a non-empty Base64 result is stored, together with the typed second
                        // name and the SaveSecondSignature flag.
                        if (SecondSignature != "")
                        {
                            preUseCheckUserForm.SecondSignature = SecondSignature;
                            preUseCheckUserForm.SecondSignatureName = secondSigName.Text;
                            preUseCheckUserForm.SaveSecondSignature = true;
                        }

                        try
                        {
                            // As with the first signature, the temporary file is removed and
                            // delete errors are ignored.
                            System.IO.File.Delete(signaturePath.Substring(0, signaturePath.Length - 4) + "Second.png");
                        }
                        catch
                        {
                            // ignored
                        }
                    }


                    // Without a roadworthiness choice, submit stops with an error. Values already
                    // written to the form above stay there.
                    if (!preUseCheckUserForm.IsRoadWorthy.HasValue)
                    {
                        string neutralButtonTitle = Resources.GetString(Resource.String.app_ok);
                        string messageString = Resources.GetString(Resource.String.roadworthy_status_error);
                        string titleString = Resources.GetString(Resource.String.app_error);

                        new AlertDialog.Builder(this).SetIcon(Android.Resource.Drawable.IcDialogInfo)
                                   .SetNeutralButton(neutralButtonTitle, delegate
                                   {
                                   })
                                   .SetMessage(messageString)
                                   .SetTitle(titleString)
                                   .Show();

                        return;
                    }


                    // Added check to ensure second sig are cleared is not done
                    if (signatureView2 != null && secondSigName != null)
                    {
                        // Whenever a second canvas exists, an empty name or an empty second canvas
                        // stops the submit with an error.
                        if (secondSigName.Text == "" || signatureView2.IsCanvasEmpty())
                        {
                            string neutralButtonTitle = Resources.GetString(Resource.String.app_ok);
                            string messageString = Resources.GetString(Resource.String.second_sig_empty_error);
                            string titleString = Resources.GetString(Resource.String.app_error);

                            new AlertDialog.Builder(this).SetIcon(Android.Resource.Drawable.IcDialogInfo)
                                       .SetNeutralButton(neutralButtonTitle, delegate
                                       {
                                       })
                                       .SetMessage(messageString)
                                       .SetTitle(titleString)
                                       .Show();

                            return;
                        }
                    }

                    
                    // A missing location preference counts as allowed. A stored position is used
                    // only when location was not cancelled and both coordinates are non-zero,
                    // since 0 is the default when none was saved.
                    if (SharedPreferences != null && SharedPreferences.GetBoolean("PREF_LOCATION_ALLOWED", true))
                    {
                        if (!ObviLioSettings.IsLocationCancelled)
                        {
                            float latitude = SharedPreferences.GetFloat("PREF_LOCATION_LAT", 0);
                            float longitude = SharedPreferences.GetFloat("PREF_LOCATION_LONG", 0);

                            if (latitude != 0 && longitude != 0)
                            {
                                preUseCheckUserForm.Latitude = latitude;
                                preUseCheckUserForm.Longitude = longitude;
                            }
                        }
                    }

                    DateTime now = DateTime.Now;
                    // Keeps the date parts and replaces the time with now. A ReportDate at
                    // midnight, submitted at 14:05:09, becomes the same day at 14:05:09. TimeStamp
                    // is handled the same way.
                    preUseCheckUserForm.ReportDate = new DateTime(preUseCheckUserForm.ReportDate.Year, preUseCheckUserForm.ReportDate.Month, preUseCheckUserForm.ReportDate.Day, now.Hour, now.Minute, now.Second);
                    preUseCheckUserForm.TimeStamp = new DateTime(preUseCheckUserForm.TimeStamp.Year, preUseCheckUserForm.TimeStamp.Month, preUseCheckUserForm.TimeStamp.Day, now.Hour, now.Minute, now.Second);

                    // Calc time taken
                    try
                    {
                        // Seconds since the check began, rounded to the nearest integer by
                        // Convert.ToInt32 (95.6 s gives 96). A value too large for an int throws
                        // and leaves TimeTaken null. Nothing is set when no start time was
                        // recorded.
                        if (preUseCheckUserForm.CheckStartTime != DateTime.MinValue)
                        {
                            TimeSpan diff = DateTime.Now - preUseCheckUserForm.CheckStartTime;
                            preUseCheckUserForm.TimeTaken = Convert.ToInt32(diff.TotalSeconds);
                        }
                    }
                    catch
                    {
                        preUseCheckUserForm.TimeTaken = null;
                    }

                    // Save signature if not saved
                    if (string.IsNullOrWhiteSpace(preUseCheckUserForm.Signature))
                    {
                        // CaptureSignature fills the form signature from the canvas. If the canvas
                        // is empty or missing, the signature stays empty and the check below stops
                        // the submit without saving.
                        CaptureSignature();
                    }

                    if (!string.IsNullOrWhiteSpace(preUseCheckUserForm.Signature))
                    {
                        // Save completed form to local DB
                        IR2CLocalService localService = ServiceContainer.Resolve<IR2CLocalService>();
                        if (localService != null)
                        {
                            // Saving is called only after all the form updates above.
                            localService.SaveNewUserFormLocallyFromCache();
                        }

                        Intent intent = new Intent(this, typeof(FinalPreUseCheckActivity));
                        StartActivity(intent);
                    }
                }
            }
            catch (SystemException ex)
            {
                // Only SystemException is caught, and it is written to the console.
                Console.Write(ex);
            }
        }

        /// <summary>
        /// Works like SaveSignature, but names the file by timestamp alone and stores the signature
        /// on the form only, not on the user.
        /// </summary>
        void CaptureSignature()
        {
            if (signatureView != null)
            {
                if (signatureView.IsCanvasEmpty())
                {
                    var neutralButtonTitle = Resources.GetString(Resource.String.app_cancel);
                    var messageString = Resources.GetString(Resource.String.empty_canvas_error);
                    var titleString = Resources.GetString(Resource.String.app_error);

                    new AlertDialog.Builder(this).SetIcon(Android.Resource.Drawable.IcDialogInfo)
                               .SetNeutralButton(neutralButtonTitle, delegate
                               {
                               })
                               .SetMessage(messageString)
                               .SetTitle(titleString)
                               .Show();

                    return;
                }

                string signaturePath = DateTime.Now.ToString("MM_dd_yyyy_hh_mm_ss") + ".png";
                signaturePath = System.IO.Path.Combine(GetDirectoryForSignaturesPath(), signaturePath);
                signatureView.SaveSignature(signaturePath);

                string Signature = GALMEREXSettings.ConvertSignaturesToBase64(signaturePath);
                LoadSignature(Signature);

                if (preUseCheckUserForm == null)
                {
                    preUseCheckUserForm = Cache.GlobalCache.Resolve<PreUseCheckUserForm>();
                }

                if (preUseCheckUserForm != null)
                {
                    preUseCheckUserForm.Signature = Signature;
                    preUseCheckUserForm.ImageUrl = signaturePath;
                    preUseCheckUserForm.SavedSignature = true;
                }

                try
                {
                    System.IO.File.Delete(signaturePath);
                }
                catch
                {
                    // ignored
                }
            }
        }

        /// <summary>
        /// While a finger is down, moving or hovering in, the view's fourth ancestor is told not to
        /// intercept touches, and finger-up releases it, so a drag stays with this view. The event
        /// is then passed to the view and always reported as handled.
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
                case MotionEventActions.HoverEnter:
                    v.Parent.Parent.Parent.Parent.RequestDisallowInterceptTouchEvent(true);
                    break;
                case MotionEventActions.Move:
                    v.Parent.Parent.Parent.Parent.RequestDisallowInterceptTouchEvent(true);
                    break;
            }
            v.OnTouchEvent(e);
            return true;
        }

        protected override async void OnResume()
        {
            base.OnResume();

            // The base class restarts location updates on every resume.
            InitializeLocationManager(1000, true);

            // StartNew with a lambda that returns a task yields a task of a task. The first await
            // gets the inner task and the second gets its bool.
            bool HasAppUserLoggedIn = await (await Task.Factory.StartNew(() =>
            {
                return GALMEREXSettings.IsUserLoggedIn(SharedPreferences);
            }));

            // A user who is no longer logged in is sent up to the login screen.
            if (!HasAppUserLoggedIn)
            {
                NavUtils.NavigateUpTo(this, new Intent(this, typeof(LoginActivity)));
            }
        }

        protected override void OnPause()
        {
            // Nothing is stopped or saved here beyond what the base class does.
            base.OnPause();
        }

        /// <summary>
        /// Back leaves only after the user confirms; Cancel keeps the screen and the form as they
        /// are.
        /// </summary>
        public override void OnBackPressed()
        {
            var neutralButtonTitle = Resources.GetString(Resource.String.app_ok);
            var cancelButtonTitle = Resources.GetString(Resource.String.app_cancel);
            var messageString = Resources.GetString(Resource.String.prompt_back_finish_galmerex);
            var titleString = Resources.GetString(Resource.String.prompt_confirm);

            new AlertDialog.Builder(this).SetIcon(Android.Resource.Drawable.IcDialogInfo)
                       .SetNeutralButton(neutralButtonTitle, delegate
                       {
                           base.OnBackPressed();
                       })
                       .SetNegativeButton(cancelButtonTitle, delegate { })
                       .SetMessage(messageString)
                       .SetTitle(titleString)
                       .Show();
        }
    }
}
