/*
 * Lets the user describe a defect for the pre-use check question held in
 * ObviLio.Cache.GlobalCache, mark it as safety related and attach a photo. OnCreate reads the
 * cached PreUseCheckUserForm and PreUseCheckUserFormItem to fill the title, question, text box,
 * checkbox and image. The camera path (CaptureDefectButtonClick, OnActivityResult,
 * DecodeDefectImage) and the save path (SaveButtonOnClick, SaveDefectDetails) both write into the
 * first entry of the item's Issues, creating a one-element list when there is none. Cancel and
 * hardware back go through RevertChanges, which clears the item's answer and issues before
 * leaving. OnResume sends the user to LoginActivity when the login check fails.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Graphics;
using Android.Content;
using Android.Net;
using Android.Views;
using AndroidX.Core.App;
using Java.Util;
using Console = System.Console;
using ObviLio.Data;
using System.Threading.Tasks;
using ObviLio.Utilities;
using FenviRio.Classes;

namespace FenviRio
{
	/// <summary>
	/// SingleTop reuses an instance already on top of the stack. Listing ScreenSize, Orientation
	/// and KeyboardHidden in ConfigurationChanges stops Android from recreating the activity on
	/// rotation, so OnCreate does not rerun and the fields and the shown image stay as they are.
	/// </summary>
	[Activity(Label = "SELRALIN GALMEREX", LaunchMode = Android.Content.PM.LaunchMode.SingleTop, Theme = "@style/MyTheme", Icon = "@drawable/ic_launcher", ParentActivity = typeof(CompleteNewPreUseCheckItemsActivity), WindowSoftInputMode = SoftInput.AdjustResize, ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.KeyboardHidden)]
	[MetaData("android.support.PARENT_ACTIVITY", Value = "FenviRio.CompleteNewPreUseCheckItemsActivity")]
	public class CaptureDefectActivity : BaseGalmerexFragmentActivity
	{
		private string Tag = "CaptureDefectActivity";

		private TextView questionInfoLabel;
		private EditText defectDetails;

		private TextView SafetyRelatedLabel;
		private CheckBox SafetyRelated;

		private ImageView _imageView;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// Must come before SetContentView, because Android throws if a window feature is
			// requested after content has been set.
			this.RequestWindowFeature(WindowFeatures.NoTitle);

			// Replaces the AdjustResize declared in the Activity attribute, so at runtime the
			// window pans to keep the focused field visible instead of resizing.
			Window.SetSoftInputMode(SoftInput.AdjustPan);

			SetContentView(Resource.Layout.reportdefect);

			TextView titleLabel = FindViewById<TextView>(Resource.Id.title);
			questionInfoLabel = FindViewById<TextView>(Resource.Id.questionInfoLabel);
			defectDetails = FindViewById<EditText>(Resource.Id.defectDetails);

			SafetyRelated = (CheckBox)FindViewById(Resource.Id.SafetyRelated);

			Button saveDefectButton = FindViewById<Button>(Resource.Id.saveDefectButton);
			Button captureDefectButton = FindViewById<Button>(Resource.Id.captureDefectButton);
			Button cancelButton = FindViewById<Button>(Resource.Id.cancelButton);
			Button homeButton = FindViewById<Button>(Resource.Id.homeButton);
			Button logoutButton = FindViewById<Button>(Resource.Id.logoutButton);

			_imageView = FindViewById<ImageView>(Resource.Id.imageView);

			// Setup button click events.

			saveDefectButton.Click += SaveButtonOnClick;
			captureDefectButton.Click += CaptureDefectButtonClick;
			cancelButton.Click += BackButtonClick;
			homeButton.Click += HomeButtonClick;
			logoutButton.Click += LogoutButtonClick;

			// populate controls on form from cached state and item details.

			try
			{
				// Stored in the inherited preUseCheckUserForm field, which
				// CaptureDefectButtonClick and SaveDefectDetails read later. For Reg "AB12" the
				// title becomes its resource text followed by " (AB12)".
				preUseCheckUserForm = ObviLio.Cache.GlobalCache.Resolve<PreUseCheckUserForm>();
				if (preUseCheckUserForm != null && !string.IsNullOrWhiteSpace(preUseCheckUserForm.Reg))
				{
					titleLabel.Text += " (" + preUseCheckUserForm.Reg + ")";
				}

				PreUseCheckUserFormItem preUseCheckUserFormItem = ObviLio.Cache.GlobalCache.Resolve<PreUseCheckUserFormItem>();

				if (preUseCheckUserFormItem != null)
				{
					string question = "";

					// The question label is filled only when the item has a non-null first
					// reference; otherwise it stays empty. For order 3 and Title "Tyres" it reads
					// "[ Q3]:  Tyres".
					if (preUseCheckUserFormItem.References != null && preUseCheckUserFormItem.References.Count() > 0 && preUseCheckUserFormItem.References.ElementAt(0) != null)
					{
						question = "[ Q" + preUseCheckUserFormItem.order.ToString() + "]:  " + preUseCheckUserFormItem.Title;
					}

					// default this to yes for hard fails.
					if (preUseCheckUserFormItem.AutoFail)
					{
						// Locked on because SaveButtonOnClick reads Checked, so a hard-fail defect
						// is always saved with SafetyRelated true.
						SafetyRelated.Checked = true;
						SafetyRelated.Enabled = false;
					}

					// only show the safety related checkbox for items that can be a 'Fail' in the main result page and the question allows.
					if (!preUseCheckUserFormItem.AutoFail && !preUseCheckUserFormItem.ShowSafetyCheckbox)
					{
						// Invisible rather than Gone, so the checkbox keeps its layout space and
						// the rows around it do not shift. It stays visible when either AutoFail
						// or ShowSafetyCheckbox is set.
						SafetyRelated.Visibility = ViewStates.Invisible;
					}

					questionInfoLabel.Text = question;

					string photo = "";

					// The picture directory is prepared only when a camera app is present, but the
					// capture button is wired either way.
					if (IsThereAnAppToTakePictures())
					{
						CreateDirectoryForPictures();
					}

					// Restores the first issue left by an earlier save or capture, so reopening
					// the screen shows the stored text and photo.
					if (preUseCheckUserFormItem.Issues != null && preUseCheckUserFormItem.Issues.Count() > 0 && preUseCheckUserFormItem.Issues.ElementAt(0) != null)
					{
						defectDetails.Text = preUseCheckUserFormItem.Issues.ElementAt(0).Description;
						photo = preUseCheckUserFormItem.Issues.ElementAt(0).Photo;

						if (!string.IsNullOrWhiteSpace(photo))
						{
							LoadPhotoIntoImageView(photo);
						}
					}
				}
			}
			catch (SystemException e)
			{
				// Any SystemException is only written to the console, and the screen stays as far
				// as it was populated.
				Console.Write(e);
			}
		}

		/// <summary>
		/// >Logout.
		/// </summary>
		/// <param name="sender">sender.</param>
		/// <param name="e">Arguments.</param>
		private void LogoutButtonClick(object sender, EventArgs e)
		{
			// call logout.
			LogoutAlert();
		}

		/// <summary>
		/// >Home Button.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Arguments.</param>
		private void HomeButtonClick(object sender, EventArgs e)
		{
			// The neutral button, labelled with HomeText, leaves for HomeActivity without
			// RevertChanges, so whatever the cached item already holds is kept. The negative
			// button only closes the dialog.
			string homeText = this.Resources.GetString(Resource.String.HomeText);
			string cancelText = this.Resources.GetString(Resource.String.cancelText);

			string body = this.Resources.GetString(Resource.String.AbandonBodyText);
			string title = this.Resources.GetString(Resource.String.AbandonPreUseCheckText);

			new AlertDialog.Builder(this).SetIcon(Resource.Drawable.ic_launcher).SetNeutralButton(homeText, (s, ea) =>
			{
				// go back to home screen.
				AndroidX.Core.App.NavUtils.NavigateUpTo(this, new Intent(this, typeof(HomeActivity)));

			}).SetNegativeButton(cancelText, (s, ea) =>
			{
				// return to current activity.
				return;

			}).SetMessage(body).SetTitle(title).Show();
		}


		/// <summary>
		/// >Cancel.
		/// </summary>
		/// <param name="sender">sender.</param>
		/// <param name="e">Arguments.</param>
		private void BackButtonClick(object sender, EventArgs e)
		{
			// call back validation code.
			BackValidationModalPopup();
		}

		/// <summary>
		/// Following the rules I set out for this form so just a backup method to backvalidation in case I separate this out.
		/// </summary>
		private void BackValidationModalPopup()
		{

			// Confirming calls RevertChanges before Finish. The cached item then loses its answer
			// and all issues, not only the edits made on this visit, and the previous screen sees
			// them cleared.
			string homeText = this.Resources.GetString(Resource.String.HomeText);
			string cancelText = this.Resources.GetString(Resource.String.cancelText);

			string body = this.Resources.GetString(Resource.String.AbandonChangesText);
			string title = this.Resources.GetString(Resource.String.AbandonChangesTitle);

			new AlertDialog.Builder(this).SetIcon(Resource.Drawable.ic_launcher).SetNeutralButton(homeText, (s, ea) =>
			{

				// go back to last saved state of screen.
				RevertChanges();

				// destroy current screen, back to previous.
				Finish();

			}).SetNegativeButton(cancelText, (s, ea) =>
			{
				return;

			}).SetMessage(body).SetTitle(title).Show();
		}

		/// <summary>
		/// Capture defect image.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Arguments.</param>
		private void CaptureDefectButtonClick(object sender, EventArgs e)
		{

			// When the form was not found in the cache, the button does nothing.
			if (preUseCheckUserForm != null)
			{
				// 3145728 is 3 × 1024 × 1024. The test uses the form's configured
				// AllowedImageSize, not a captured image: 2097152 opens the camera, while 4194304
				// shows the size warning.
				if (preUseCheckUserForm.AllowedImageSize <= 3145728)
				{
					TakeAPicture(sender, e);
				}
				else
				{
					// display modal popup warning image provided is to big.
					DisplayMaxImageSizeReached();
				}
			}
		}

		protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);

			// Make sure the request was successful.
			if (_file == null)
			{
				return;
			}

			// requestCode and resultCode are not checked, so any return with _file set broadcasts
			// the media-scanner action and then runs LoadDefectImage.
			Intent mediaScanIntent = new Intent("android.intent.action.MEDIA_SCANNER_SCAN_FILE");
			Android.Net.Uri contentUri = Android.Net.Uri.FromFile(_file);
			mediaScanIntent.SetData(contentUri);
			this.SendBroadcast(mediaScanIntent);

			LoadDefectImage();
		}

		protected override void DecodeDefectImage(Bitmap bitmap)
		{
			if (bitmap != null)
			{
				// Convert the image to byte[].
				MemoryStream stream = new MemoryStream();
				// The bitmap is encoded as PNG and then as Base64, which grows it by a third. For
				// example, 3000 PNG bytes give a 4000-character string, and that length is what
				// CalculateBitMapSize receives.
				bitmap.Compress(Bitmap.CompressFormat.Png, 70, stream);

				var dataArray = stream.ToArray();
				if (dataArray != null && dataArray.Length != 0)
				{
					// Throw this into the database.
					string photo = System.Convert.ToBase64String(dataArray);
					// An oversize result is rejected before the view or cache is touched, so the
					// previous photo stays on screen and stored.
					if (CalculateBitMapSize(photo.Length) == false)
					{
						// Throw a modal alert
						DisplayMaxImageSizeReached();
						return;
					}

					// The view is updated before the cache write, so an exception below leaves the
					// new image displayed but not stored.
					_imageView.SetImageBitmap(bitmap);

					if (!string.IsNullOrWhiteSpace(photo))
					{
						try
						{
							var preUseCheckUserFormItem = ObviLio.Cache.GlobalCache.Resolve<PreUseCheckUserFormItem>();

							if (preUseCheckUserFormItem != null)
							{
								// An existing first issue gets only the new photo and keeps its
								// description. Otherwise a new list holding one photo-only issue
								// is created, linked through UserFormItemId.
								if (preUseCheckUserFormItem.Issues != null && preUseCheckUserFormItem.Issues.Count() > 0 && preUseCheckUserFormItem.Issues.ElementAt(0) != null)
								{
									preUseCheckUserFormItem.Issues.ElementAt(0).Photo = photo;
								}
								else
								{
									var issues = new List<PreUseCheckUserFormItemIssue>();

									var issue = new PreUseCheckUserFormItemIssue
									{
										Photo = photo,
										ItemId = preUseCheckUserFormItem.UserFormItemId
									};

									issues.Add(issue);
									preUseCheckUserFormItem.Issues = issues;
								}
							}
						}
						catch (SystemException e)
						{
							Console.Write(e);
						}
					}
				}
			}
		}

		private void LoadPhotoIntoImageView(string image)
		{
			// Decodes in two passes. The first, with InJustDecodeBounds, reads only the dimensions
			// so CalculateInSampleSize can pick a downscale factor for the screen width and view
			// height. The second builds the reduced bitmap, so no full-size bitmap is allocated.
			var bits = Android.Util.Base64.Decode(image, Android.Util.Base64Flags.Default);

			int height = _imageView.Height;
			int width = this.Resources.DisplayMetrics.WidthPixels;

			if (height < 1)
			{
				// The view's Height is 0 before layout, which is the case when OnCreate calls
				// this, so 450 is used as the target height.
				height = 450;
			}

			var options = new BitmapFactory.Options { InJustDecodeBounds = true };
			BitmapFactory.DecodeByteArray(bits, 0, bits.Length, options);
			options.InSampleSize = CalculateInSampleSize(options, width, height);
			options.InJustDecodeBounds = false;

			Bitmap bitmap = BitmapFactory.DecodeByteArray(bits, 0, bits.Length, options);

			if (bitmap != null)
			{
				_imageView.SetImageBitmap(bitmap);
			}
		}

		public bool SaveDefectDetails(string defectDetails, bool safetyRelated = false)
		{
			try
			{
				// Only null and "" are rejected, so text made only of spaces passes and is saved.
				// The dialog does not block anything; returning false is what keeps
				// SaveButtonOnClick from finishing.
				if (defectDetails == null || defectDetails == "")
				{
					string okText = this.Resources.GetString(Resource.String.HomeText);
					string body = this.Resources.GetString(Resource.String.enterDefectsValidation);
					string title = this.Resources.GetString(Resource.String.EmptyDefectValidationTitle);

					new AlertDialog.Builder(this).SetIcon(Resource.Drawable.ic_launcher).SetNeutralButton(okText, (s, ea) =>
					{

					}).SetMessage(body).SetTitle(title).Show();

					return false;
				}

				PreUseCheckUserFormItem preUseCheckUserFormItem = ObviLio.Cache.GlobalCache.Resolve<PreUseCheckUserFormItem>();

				// With no cached item nothing is written, but true is still returned and the
				// screen closes.
				if (preUseCheckUserFormItem != null)
				{
					// get location data if allowed and set.
					if (SharedPreferences != null && SharedPreferences.GetBoolean("PREF_LOCATION_ALLOWED", true) && !ObviLioSettings.IsLocationCancelled)
					{
						// capture users current location.
						var latitude = SharedPreferences.GetFloat("PREF_LOCATION_LAT", 0);
						var longitude = SharedPreferences.GetFloat("PREF_LOCATION_LONG", 0);

						// update cached object in memory.
						if (latitude != 0 && longitude != 0)
						{

							// GetBoolean defaults to true, so location is used unless the
							// preference was turned off or IsLocationCancelled is set. The
							// coordinates go on the form, not the item, and only when both are
							// non-zero: 51.5 with 0 is skipped. If the form was not cached, this
							// line throws and the catch returns false.
							this.preUseCheckUserForm.Latitude = latitude;
							this.preUseCheckUserForm.Longitude = longitude;
						}
					}

					var issues = new List<PreUseCheckUserFormItemIssue>();

					// Updating the first issue keeps any photo already attached by a capture.
					// Otherwise a new single-issue list is created with no photo.
					if (preUseCheckUserFormItem.Issues != null && preUseCheckUserFormItem.Issues.Count() > 0 && preUseCheckUserFormItem.Issues.ElementAt(0) != null)
					{
						preUseCheckUserFormItem.Issues.ElementAt(0).Description = defectDetails;
						preUseCheckUserFormItem.Issues.ElementAt(0).SafetyRelated = safetyRelated;
					}
					else
					{
						var issue = new PreUseCheckUserFormItemIssue
						{
							Description = defectDetails,
							ItemId = preUseCheckUserFormItem.UserFormItemId,
							SafetyRelated = safetyRelated
						};

						issues.Add(issue);

						preUseCheckUserFormItem.Issues = issues;
					}
				}

				return true;
			}
			catch (SystemException e)
			{
				Console.Write(e);
				return false;
			}
		}

		public override void OnBackPressed()
		{
			// Shows the same dialog as the cancel button. Confirming reverts the cached item and
			// then runs the default back behaviour, which finishes the activity.
			string homeText = this.Resources.GetString(Resource.String.HomeText);
			string cancelText = this.Resources.GetString(Resource.String.cancelText);

			string body = this.Resources.GetString(Resource.String.AbandonChangesText);
			string title = this.Resources.GetString(Resource.String.AbandonChangesTitle);

			new AlertDialog.Builder(this).SetIcon(Resource.Drawable.ic_launcher).SetNeutralButton(homeText, (s, ea) =>
			{
				// go back to last saved state of screen.
				RevertChanges();

				base.OnBackPressed();

			}).SetNegativeButton(cancelText, (s, ea) =>
			{
				return;
			}).SetMessage(body).SetTitle(title).Show();
		}

		private void RevertChanges()
		{
			// Sets Answer to null and drops the whole Issues list, including a description or
			// photo saved on an earlier visit. Both callers leave the screen right after this.
			PreUseCheckUserFormItem preUseCheckUserFormItem = ObviLio.Cache.GlobalCache.Resolve<PreUseCheckUserFormItem>();

			if (preUseCheckUserFormItem != null)
			{
				preUseCheckUserFormItem.Answer = null;
				if (preUseCheckUserFormItem.Issues != null)
				{
					preUseCheckUserFormItem.Issues = null;
				}
			}
		}

		#region event handlers.

		/// <summary>
		/// Saves current state of form.
		/// </summary>
		/// <param name="sender">sender.</param>
		/// <param name="eventArgs">Arguments.</param>
		private void SaveButtonOnClick(object sender, EventArgs eventArgs)
		{
			// SaveDefectDetails validates and writes. The screen closes only when it returns true,
			// so a failed validation or an exception keeps the user here.
			bool isSafetyRelated = false;

			if (SafetyRelated != null)
			{
				isSafetyRelated = SafetyRelated.Checked;
			}

			if (SaveDefectDetails(defectDetails.Text, isSafetyRelated))
			{
				Finish();
			}
		}

		/// <summary>
		/// Displays a warning to user when image provided to application is over the max size allowed.
		/// </summary>
		private void DisplayMaxImageSizeReached()
		{
			// Informational only: the OK handler does nothing, and CaptureDefectButtonClick and
			// DecodeDefectImage change neither the image nor the cache when they show it.
			string okText = this.Resources.GetString(Resource.String.okText);
			string body = this.Resources.GetString(Resource.String.maxImageSizeText);
			string title = this.Resources.GetString(Resource.String.ImageTooBigValidationTitle);

			new AlertDialog.Builder(this).SetIcon(Resource.Drawable.ic_launcher).SetNeutralButton(okText, (s, ea) =>
			{

			}).SetMessage(body).SetTitle(title).Show();
		}

		/// <summary>
		/// User event for logout button click.
		/// </summary>
		private void LogoutAlert()
		{
			// Confirming clears the login through GALMEREXSettings.LogOutUser with the inherited
			// SharedPreferences and then navigates up to LoginActivity. The cached item is not
			// touched here.
			string homeText = this.Resources.GetString(Resource.String.HomeText);
			string cancelText = this.Resources.GetString(Resource.String.cancelText);

			string body = this.Resources.GetString(Resource.String.logoutBody);
			string title = this.Resources.GetString(Resource.String.logoutTitle);

			new AlertDialog.Builder(this).SetIcon(Resource.Drawable.ic_launcher).SetNeutralButton(homeText, (s, ea) =>
			{
				// call logout.
				GALMEREXSettings.LogOutUser(SharedPreferences);

				AndroidX.Core.App.NavUtils.NavigateUpTo(this, new Intent(this, typeof(LoginActivity)));
			}).SetNegativeButton(cancelText, (s, ea) =>
			{
				return;
			}).SetMessage(body).SetTitle(title).Show();
		}

		#endregion

		/// <summary>
		/// Activity Lifecycle events.
		/// </summary>
		protected override async void OnResume()
		{
			// Starting the location listener as early as possible and cache value in memory when received if allowed for user.
			base.OnResume();
			InitializeLocationManager(1000, true);

			// IsUserLoggedIn runs on a worker thread. The awaited value still has a Result
			// property, and a false Result navigates up to LoginActivity.
			var result = await Task.Factory.StartNew(() => GALMEREXSettings.IsUserLoggedIn(SharedPreferences));

			if (result.Result == false)
			{
				AndroidX.Core.App.NavUtils.NavigateUpTo(this, new Intent(this, typeof(LoginActivity)));
			}
		}

		protected override void OnPause()
		{
			base.OnPause();
		}
	}
}
