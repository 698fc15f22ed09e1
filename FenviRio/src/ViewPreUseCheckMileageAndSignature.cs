/*
 * Displays a finished pre-use check read-only: the odometer reading and unit, the signature image,
 * who checked it and when, and the roadworthy answer. All of these come from
 * ObviLioSettings.PreUseCheckUserForm in OnCreate. The odometer row or the signature area is
 * hidden when the form has no reading or no roadworthy answer. Home and logout each ask first,
 * then dispose the cached form and the form list before navigating, while back keeps them. On
 * resume the stored login is checked, and a failed check returns to the login screen.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.App;
using ObviLio;
using ObviLio.Utilities;
using FenviRio.Classes;
using System;
using System.Text;
using System.Threading.Tasks;

namespace FenviRio
{
    /// <summary>
    /// The listed configuration changes are handled in place, so rotating the device does not rerun
    /// OnCreate and load the form again.
    /// </summary>
    [Activity(Label = "SELRALIN GALMEREX", LaunchMode = Android.Content.PM.LaunchMode.SingleTop, Theme = "@style/MyTheme", Icon = "@drawable/ic_launcher", ConfigurationChanges = Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize, WindowSoftInputMode = SoftInput.AdjustResize)]
    public class ViewPreUseCheckMileageAndSignature : Activity
    {
        private EditText odoReading;
        private Spinner odoUnit;
        private Button roadWorthyButton;
        private Button unRoadWorthyButton;
        private TextView checkedByText;
        private TextView termsConditionText;
        private ImageView signatureImage;
        private LinearLayout signatureLayout;
        /// <summary>
        /// Resources captured in OnCreate and used for the terms text.
        /// </summary>
        private Resources resource;
        /// <summary>
        /// Preferences opened lazily from the application context under APP_NAME in private mode,
        /// by OnResume or logout, whichever runs first.
        /// </summary>
        private ISharedPreferences _preference;

        protected override void OnCreate(Bundle bundle)
        {
            RequestWindowFeature(WindowFeatures.NoTitle);
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.ViewMileageAndSignature);
            odoReading = FindViewById<EditText>(Resource.Id.odoReading);
            odoUnit = FindViewById<Spinner>(Resource.Id.odoUnit);
            // Both inputs are disabled because this screen only shows saved values.
            odoReading.Enabled = false;
            odoUnit.Enabled = false;
            // The adapter must be attached before SetSelection below. Its order must match the
            // Units enum, because the saved unit is selected by its numeric value.
            var spinnerAdapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem, ObviLioSettings.odoMeterUnits);
            odoUnit.Adapter = spinnerAdapter;
            LinearLayout odoReadingLayout = FindViewById<LinearLayout>(Resource.Id.odoReadingLayout);
            signatureLayout = FindViewById<LinearLayout>(Resource.Id.signatureLayout);
            Button homeButton = FindViewById<Button>(Resource.Id.HomeButton);
            Button logoutButton = FindViewById<Button>(Resource.Id.Logoutbutton);
            Button backButton = FindViewById<Button>(Resource.Id.Backbutton);

            roadWorthyButton = FindViewById<Button>(Resource.Id.RoadworthyButton);
            unRoadWorthyButton = FindViewById<Button>(Resource.Id.UnroadworthyButton);
            checkedByText = FindViewById<TextView>(Resource.Id.checkedByText);
            termsConditionText = FindViewById<TextView>(Resource.Id.TermsConditionText);
            signatureImage = FindViewById<ImageView>(Resource.Id.signatureImage);
            resource = Resources;
            homeButton.Click += homeButton_Click;
            logoutButton.Click += logoutButton_Click;
            backButton.Click += backButton_Click;

            // A SystemException here is written to the console and skips the rest of the filling,
            // leaving the later fields empty.
            try
            {
                if (ObviLioSettings.PreUseCheckUserForm != null)
                {
                    if (string.IsNullOrWhiteSpace(ObviLioSettings.PreUseCheckUserForm.OdometerReading))
                    {
                        // A blank reading hides the whole odometer row instead of showing an empty
                        // field.
                        odoReadingLayout.Visibility = ViewStates.Gone;
                    }
                    if (!string.IsNullOrWhiteSpace(ObviLioSettings.PreUseCheckUserForm.Signature))
                    {
                        LoadSignature(ObviLioSettings.PreUseCheckUserForm.Signature);
                    }
                    // Shows the name with the report date and a 24-hour time, so a report made at
                    // 2:05:09 pm reads as DisplayName [short date 14:05:09].
                    checkedByText.Text = ObviLioSettings.PreUseCheckUserForm.DisplayName + " [" + ObviLioSettings.PreUseCheckUserForm.ReportDate.ToShortDateString() + " " + ObviLioSettings.PreUseCheckUserForm.ReportDate.ToString("HH:mm:ss") + "]";
                    UpdateRoadWorthyLayout(ObviLioSettings.PreUseCheckUserForm.IsRoadWorthy);
                    odoReading.Text = ObviLioSettings.PreUseCheckUserForm.OdometerReading;
                    if (ObviLioSettings.PreUseCheckUserForm.Unit.HasValue) odoUnit.SetSelection((int)ObviLioSettings.PreUseCheckUserForm.Unit.Value);
                }
                
            }
            catch (SystemException se)
            {
                System.Console.Write(se);
            }
        }

        private void LoadSignature(string Signature)
        {
            // The signature text is read as Base64: its UTF-8 bytes are decoded into image bytes
            // and then into a bitmap.
            byte[] bytesOfSignature = Base64.Decode(new UTF8Encoding().GetBytes(Signature), Base64Flags.Default);
            Bitmap bitmapSignature = BitmapFactory.DecodeByteArray(bytesOfSignature, 0, bytesOfSignature.Length);
            // DecodeByteArray returns null when the bytes are not an image it can read. In that
            // case the view keeps its layout image and size.
            if (bitmapSignature != null)
            {
                signatureImage.SetImageBitmap(bitmapSignature);
                ResizeSignatureImage();
            }
        }

        /// <summary>
        /// Fixed sizes replace the layout's own: tablet or phone dimensions from GALMEREXHelper,
        /// chosen by its device check.
        /// </summary>
        private void ResizeSignatureImage()
        {
            if (signatureImage != null)
            {
                var layout = signatureImage.LayoutParameters;
                if (GALMEREXHelper.DetectDeviceIsTablet(Resources))
                {
                    layout.Width = GALMEREXHelper.TABLET_WIDTH;
                    layout.Height = GALMEREXHelper.TABLET_HEIGHT;
                }
                else
                {
                    layout.Width = GALMEREXHelper.PHONE_WIDTH;
                    layout.Height = GALMEREXHelper.PHONE_HEIGHT;
                }
                // Assigning LayoutParameters back makes the view lay itself out again at the new
                // size. Changing the object alone does not request a new layout.
                signatureImage.LayoutParameters = layout;
            }
        }

        /// <summary>
        /// true shows the first terms statement and the roadworthy drawable pair, and false shows
        /// the second statement and the mirrored pair. No answer hides the whole signature layout,
        /// including any signature loaded earlier in OnCreate.
        /// </summary>
        private void UpdateRoadWorthyLayout(bool? IsRoadWorthy)
        {
            if (IsRoadWorthy.HasValue)
            {
                if (IsRoadWorthy.Value)
                {
                    termsConditionText.Text = resource.GetString(Resource.String.TermsConditionStatement1);
                    roadWorthyButton.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.roadworthy));
                    unRoadWorthyButton.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.unroadworthytop));
                }
                else
                {
                    termsConditionText.Text = resource.GetString(Resource.String.TermsConditionStatement2);
                    roadWorthyButton.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.roadworthytop));
                    unRoadWorthyButton.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.unroadworthy));
                }
            }
            else
            {
                signatureLayout.Visibility = ViewStates.Gone;
            }
        }
        private void logoutButton_Click(object sender, EventArgs e)
        {
            LogoutAlert();
        }

        private void LogoutAlert()
        {
            string cancelButtonText = Resources.GetString(Resource.String.CancelButtonText);
            string OKButtonText = Resources.GetString(Resource.String.OKButtonText);
            string messageString = Resources.GetString(Resource.String.LogoutConfirmMessage);
            string titleString = Resources.GetString(Resource.String.LogoutMessage);
            new AlertDialog.Builder(this)
                .SetIcon(Resource.Drawable.ic_launcher)
                .SetNeutralButton(OKButtonText, delegate
                {
                    // The preferences are opened here too, in case OnResume has not set them yet.
                    if(_preference == null) _preference = ApplicationContext.GetSharedPreferences(ObviLioSettings.APP_NAME, FileCreationMode.Private);
                    GALMEREXSettings.LogOutUser(_preference);
                    // The form shown here and the form list held by ObviLioSettings are both
                    // disposed before going to the login screen.
                    ObviLioSettings.DisposePreUseCheckUserForm();
                    ObviLioSettings.DisposePreUseCheckUserForms();
                    NavUtils.NavigateUpTo(this, new Intent(this, typeof(LoginActivity)));
                })
                .SetNegativeButton(cancelButtonText, delegate { })

                .SetMessage(messageString)
                .SetTitle(titleString)
                .Show();
        }

        /// <summary>
        /// Back only finishes this screen and leaves the cached forms in place, unlike home and
        /// logout.
        /// </summary>
        private void backButton_Click(object sender, EventArgs e)
        {
            string cancelButtonText = Resources.GetString(Resource.String.CancelButtonText);
            string OKButtonText = Resources.GetString(Resource.String.OKButtonText);
            string messageString = Resources.GetString(Resource.String.BackBottonMessage);
            string titleString = Resources.GetString(Resource.String.TitleString);
            new AlertDialog.Builder(this)
                .SetIcon(Resource.Drawable.ic_launcher)
                .SetNeutralButton(OKButtonText, delegate
                {
                    Finish();
                })
                .SetNegativeButton(cancelButtonText, delegate { })

                .SetMessage(messageString)
                .SetTitle(titleString)
                .Show();
        }

        private void homeButton_Click(object sender, EventArgs e)
        {
            string cancelButtonText = Resources.GetString(Resource.String.CancelButtonText);
            string OKButtonText = Resources.GetString(Resource.String.OKButtonText);
            string messageString = Resources.GetString(Resource.String.HomeMessage);
            string titleString = Resources.GetString(Resource.String.ContinueString);
            new AlertDialog.Builder(this)
                .SetIcon(Resource.Drawable.ic_launcher)
                .SetNeutralButton(OKButtonText, delegate 
                {
                    // As with logout, both cached forms are disposed before Up navigation to
                    // HomeActivity.
                    ObviLioSettings.DisposePreUseCheckUserForm();
                    ObviLioSettings.DisposePreUseCheckUserForms();
                    NavUtils.NavigateUpTo(this, new Intent(this, typeof(HomeActivity)));
                })
                .SetNegativeButton(cancelButtonText, delegate { })

                .SetMessage(messageString)
                .SetTitle(titleString)
                .Show();
        }

        
        protected override async void OnResume()
        {
            base.OnResume();
            if (_preference == null) _preference = ApplicationContext.GetSharedPreferences(ObviLioSettings.APP_NAME, FileCreationMode.Private);
            // StartNew wraps the Task returned by IsUserLoggedIn, so result is that inner task.
            // Reading Result blocks the UI thread until it completes.
            var result = await Task.Factory.StartNew(() =>
            {
                return GALMEREXSettings.IsUserLoggedIn(_preference);
            });

            if (!result.Result)
            {
                NavUtils.NavigateUpTo(this, new Intent(this, typeof(LoginActivity)));
            }
        }

        /// <summary>
        /// Only OK passes the press on to the base handling, and Cancel leaves the screen as it is.
        /// </summary>
        public override void OnBackPressed()
        {
            string cancelButtonText = Resources.GetString(Resource.String.CancelButtonText);
            string OKButtonText = Resources.GetString(Resource.String.OKButtonText);
            string messageString = Resources.GetString(Resource.String.BackBottonMessage);
            string titleString = Resources.GetString(Resource.String.TitleString);
            new AlertDialog.Builder(this)
                .SetIcon(Resource.Drawable.ic_launcher)
                .SetNeutralButton(OKButtonText, delegate
                {
                    base.OnBackPressed();
                }
                )
                .SetNegativeButton(cancelButtonText, delegate { })
                .SetMessage(messageString)
                .SetTitle(titleString)
                .Show();
        }

    }
}
