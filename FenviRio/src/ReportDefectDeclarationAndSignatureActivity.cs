/*
 * Drives the last step of reporting a vehicle defect: the user marks the vehicle roadworthy or
 * defective, signs, and submits. State is shared through a PreUseCheckUserForm and an AppUser
 * taken from GlobalCache, which the handlers resolve lazily and fill in. A signature goes from the
 * drawing canvas to a temporary PNG, then to a Base64 string kept on the form (and on the user
 * when saved explicitly), then back to a bitmap for display. Submitting needs a roadworthiness
 * choice and a signature; it stamps the report with the current time and location, marks the first
 * form item failed, saves the form locally on a background task and moves on to
 * ReportedDefectActivity. On resume the login flag is checked again, and if it is not set the user
 * is sent to the login screen.
 */
namespace FenviRio
{
	using System;
	using System.IO;
	using System.Text;
	using Android;
	using Android.App;
	using Android.Content;
	using Android.Content.PM;
	using Android.Graphics;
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
	using FenviRio.Classes;
	using FenviRio.Helpers;
	using Java.Lang;

	/// <summary>
	/// Orientation, screen size and keyboard changes are declared as handled, so Android does not
	/// recreate the activity on rotation and strokes on the signature canvas survive it; SingleTask
	/// keeps a single instance in its task.
	/// </summary>
	[Activity(Label = "SELRALIN GALMEREX", LaunchMode = LaunchMode.SingleTask, Theme = "@style/MyTheme", Icon = "@drawable/ic_launcher"
	  , ParentActivity = typeof(ReportDefectDescriptionActivity), WindowSoftInputMode = SoftInput.AdjustResize
	  , ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
	[MetaData("android.support.PARENT_ACTIVITY", Value = "FenviRio.ReportDefectDescriptionActivity")]
	public class ReportDefectDeclarationAndSignatureActivity : BaseGalmerexFragmentActivity
	{
		/// <summary>
		/// Created lazily, only when a signature has to be drawn (no stored signature, or after
		/// clearing); it stays null while a stored signature image is shown.
		/// </summary>
		private CaptureSignatureView signatureView;
		private Button roadWorthyButton;
		private Button unRoadWorthyButton;
		private TextView checkedByText;
		private TextView clearCanvasLabel;
		private TextView saveCanvasLabel;
		private TextView termsConditionText;
		private LinearLayout signatureContainer;
		private ImageView signatureImage;
		/// <summary>
		/// Set by CreateDirectoryForSignature; the save paths rebuild the same folder through
		/// GetDirectoryForSignaturesPath instead of reading this field.
		/// </summary>
		private Java.IO.File _dir;
		private Android.Content.Res.Resources resource;
		/// <summary>
		/// Resolved on first use in UpdatePreCheckUserFormItemIssue.
		/// </summary>
		private IR2CLocalService service;
		/// <summary>
		/// Filled by SaveSignature and clearCanvasLabel_Click; LoadSignatureView works with its own
		/// local variable and leaves this field unset.
		/// </summary>
		private AppUser user;
		/// <summary>
		/// The report being built, shared through GlobalCache with the earlier screens; each
		/// handler resolves it again while it is still null.
		/// </summary>
		private PreUseCheckUserForm preUseCheckUserForm;

		protected override void OnCreate(Bundle bundle)
		{
			// Must run before SetContentView, since Android rejects window features requested
			// after the content is set.
			RequestWindowFeature(WindowFeatures.NoTitle);
			base.OnCreate(bundle);
			SetContentView(Resource.Layout.ReportDefectDeclarationAndSignatureLayout);
			checkedByText = FindViewById<TextView>(Resource.Id.checkedByText);
			termsConditionText = FindViewById<TextView>(Resource.Id.termsConditionText);
			clearCanvasLabel = FindViewById<TextView>(Resource.Id.clearCanvasLabel);
			saveCanvasLabel = FindViewById<TextView>(Resource.Id.saveCanvasLabel);
			roadWorthyButton = FindViewById<Button>(Resource.Id.roadWorthyButton);
			unRoadWorthyButton = FindViewById<Button>(Resource.Id.unRoadWorthyButton);
			Button homeButton = FindViewById<Button>(Resource.Id.homeButton);
			Button logoutButton = FindViewById<Button>(Resource.Id.logoutButton);
			Button submitButton = FindViewById<Button>(Resource.Id.submitButton);
			signatureImage = FindViewById<ImageView>(Resource.Id.signatureImage);
			clearCanvasLabel.Click += clearCanvasLabel_Click;
			saveCanvasLabel.Click += saveCanvasLabel_Click;
			roadWorthyButton.Click += roadWorthyButton_Click;
			unRoadWorthyButton.Click += unRoadWorthyButton_Click;
			homeButton.Click += homeButton_Click;
			logoutButton.Click += logoutButton_Click;
			submitButton.Click += SubmitButtonOnClick;

			resource = Resources;

			// The container and the signature folder must exist before LoadSignatureView, which
			// may add the drawing canvas to this container.
			signatureContainer = FindViewById<LinearLayout>(Resource.Id.signatureContainer);
			CreateDirectoryForSignature();
			LoadSignatureView();
		}

		/// <summary>
		/// Fills the form's user fields and the checked-by line, then shows either the stored
		/// signature image or an empty canvas. A user found in GlobalCache is applied at once;
		/// otherwise the user is fetched with the login view model's credentials on a new thread,
		/// and the views are updated through RunOnUiThread because they may only be touched on the
		/// UI thread.
		/// </summary>
		private void LoadSignatureView()
		{
			// This local shadows the user field of the same name.
			AppUser user = null;
			try
			{
				if (preUseCheckUserForm == null)
				{
					preUseCheckUserForm = GlobalCache.Resolve<PreUseCheckUserForm>();
				}
				if (preUseCheckUserForm != null)
				{
					try
					{
						user = GlobalCache.Resolve<AppUser>();
					}
					catch (System.Exception ex)
					{
						ConsoleWriter.WriteException(ex);
					}
					if (user != null)
					{
						preUseCheckUserForm.UserID = user.UserId;
						preUseCheckUserForm.DisplayName = user.Name;
						preUseCheckUserForm.UserName = user.Username;
						preUseCheckUserForm.AutoLoginID = user.AutoLoginID;
						preUseCheckUserForm.SiteID = user.SiteID;
						// A report date still at DateTime.MinValue counts as unset, so today's
						// date is shown instead; "d" is the current culture's short date pattern.
						if (preUseCheckUserForm.ReportDate > DateTime.MinValue)
						{
							checkedByText.Text = user.Name + " [" + preUseCheckUserForm.ReportDate.ToString("d") + "] ";
						}
						else
						{
							checkedByText.Text = user.Name + " [" + DateTime.Now.ToString("d") + "] ";
						}
						// A blank or whitespace-only stored signature counts as none; the form's
						// Signature is emptied so that submit will take one from the canvas.
						if (string.IsNullOrWhiteSpace(user.Signature))
						{
							preUseCheckUserForm.Signature = string.Empty;
							signatureContainer.Visibility = ViewStates.Visible;
							signatureImage.Visibility = ViewStates.Gone;
							// An existing canvas is reused rather than creating a second one.
							if (signatureView == null)
							{
								signatureView = new CaptureSignatureView(this);
							}
							signatureContainer.AddView(signatureView, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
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
						var loginViewModel = ServiceContainer.Resolve<LoginViewModel>();
						// Unlike the cache path, this path always shows today's date and does not
						// copy SiteID onto the form.
						new System.Threading.Thread(async () =>
						{
							// A failed lookup is logged and counts as no user.
							try { user = await ObviLioSettings.GetAppUserAsync(loginViewModel.Username, loginViewModel.Password, loginViewModel.SiteID); }
							catch (System.Exception ex) { ConsoleWriter.WriteException(ex); }
							if (user != null)
							{
								RunOnUiThread(() =>
								{
									preUseCheckUserForm.UserID = user.UserId;
									preUseCheckUserForm.DisplayName = user.Name;
									preUseCheckUserForm.UserName = user.Username;
									preUseCheckUserForm.AutoLoginID = user.AutoLoginID;
									checkedByText.Text = user.Name + " [" + DateTime.Now.ToString("d") + "] ";
									if (string.IsNullOrWhiteSpace(user.Signature))
									{
										preUseCheckUserForm.Signature = string.Empty;
										signatureContainer.Visibility = ViewStates.Visible;
										signatureImage.Visibility = ViewStates.Gone;
										if (signatureView == null)
										{
											signatureView = new CaptureSignatureView(this);
										}
										signatureContainer.AddView(signatureView, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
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
						}).Start();
					}
				}
			}
			catch (System.SystemException exc)
			{
				System.Console.Write(exc);
			}
		}

		/// <summary>
		/// Reverses the encoding used when saving: the Base64 text is turned into bytes, decoded to
		/// PNG data and then to a bitmap. If BitmapFactory returns null, the image view keeps
		/// whatever it showed and is not resized.
		/// </summary>
		private void LoadSignature(string Signature)
		{
			byte[] byteData;
			UTF8Encoding encoding = new UTF8Encoding();
			byteData = encoding.GetBytes(Signature);
			byte[] data = Base64.Decode(byteData, Base64Flags.Default);
			Bitmap signatureBitmap = BitmapFactory.DecodeByteArray(data, 0, data.Length);
			if (signatureBitmap != null)
			{
				signatureImage.SetImageBitmap(signatureBitmap);
				ResizeSignatureImage();
			}
		}

		/// <summary>
		/// Fixes the image view to the helper's tablet or phone size, so a bitmap of any resolution
		/// is shown in the same box.
		/// </summary>
		private void ResizeSignatureImage()
		{
			if (signatureImage != null)
			{
				ViewGroup.LayoutParams mParam = signatureImage.LayoutParameters;
				var isTablet = GALMEREXHelper.DetectDeviceIsTablet(Resources);
				if (isTablet)
				{
					mParam.Width = GALMEREXHelper.TABLET_WIDTH;
					mParam.Height = GALMEREXHelper.TABLET_HEIGHT;
				}
				else
				{
					mParam.Width = GALMEREXHelper.PHONE_WIDTH;
					mParam.Height = GALMEREXHelper.PHONE_HEIGHT;
				}
				signatureImage.LayoutParameters = mParam;
			}
		}

		private void CreateDirectoryForSignature()
		{
			// Signatures go to a "GALMEREX_Signature" folder under the shared public Pictures
			// directory, which is created on demand.
			_dir = new Java.IO.File(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures)
				, "GALMEREX_Signature");
			if (!_dir.Exists())
			{
				_dir.Mkdirs();
			}
		}

		/// <summary>
		/// Same folder as CreateDirectoryForSignature, created again here if it has been removed
		/// since OnCreate; returns its path as the place for the temporary PNG files.
		/// </summary>
		public string GetDirectoryForSignaturesPath()
		{
			var fileDir = new Java.IO.File(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures), "GALMEREX_Signature");
			if (!fileDir.Exists())
			{
				fileDir.Mkdirs();
			}
			return fileDir.Path;
		}

		/// <summary>
		/// Records the choice on the form; IsRoadWorthy is nullable, and SubmitButtonOnClick will
		/// not go on while it has no value. The terms text follows the choice, and a defective
		/// report switches both buttons to their bold backgrounds.
		/// </summary>
		private void UpdateRoadWorthyLayout(bool IsRoadWorthy)
		{
			if (preUseCheckUserForm == null)
			{
				try
				{
					preUseCheckUserForm = GlobalCache.Resolve<PreUseCheckUserForm>();
				}
				catch (System.Exception ex)
				{
					ConsoleWriter.WriteException(ex);
				}
			}
			if (preUseCheckUserForm != null)
			{
				preUseCheckUserForm.IsRoadWorthy = IsRoadWorthy;
			}
			if (IsRoadWorthy)
			{
				termsConditionText.Text = resource.GetString(Resource.String.ReportDefectTermsCondition);
				roadWorthyButton.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.roadworthy_button_bg_selector));
				unRoadWorthyButton.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.defective_button_bg_selector));
			}
			else
			{
				termsConditionText.Text = resource.GetString(Resource.String.ReportDefectTermsRDT);
				roadWorthyButton.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.roadworthy_button_bg_selector_bold));
				unRoadWorthyButton.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.defective_button_bg_selector_bold));
			}
		}

		private void logoutButton_Click(object sender, EventArgs e)
		{
			LogoutAlert();
		}

		/// <summary>
		/// Confirming logs the user out through SharedPreferences and navigates up to
		/// LoginActivity; Cancel only closes the dialog.
		/// </summary>
		private void LogoutAlert()
		{
			var yes = Resources.GetString(Resource.String.Yes);
			var no = Resources.GetString(Resource.String.Cancel);
			var confirmLogout = Resources.GetString(Resource.String.ConfirmLogout);
			var logout = Resources.GetString(Resource.String.Logout);

			new AlertDialog.Builder(this)
				.SetIcon(Resource.Drawable.GALMEREXAlphaIcon)
				.SetNeutralButton(yes, (s, ea) =>
				{
					GALMEREXSettings.LogOutUser(SharedPreferences);
					NavUtils.NavigateUpTo(this, new Intent(this, typeof(LoginActivity)));
				})
				.SetNegativeButton(no, (s, ea) => { /*already canceled if Cancel is clicked*/ })
				.SetMessage(confirmLogout)
				.SetTitle(logout)
				.Show();
		}

		/// <summary>
		/// Confirming navigates up to HomeActivity and leaves the form as it is.
		/// </summary>
		private void homeButton_Click(object sender, EventArgs e)
		{
			var yes = Resources.GetString(Resource.String.Yes);
			var no = Resources.GetString(Resource.String.Cancel);

			var confirmhomeScreen = Resources.GetString(Resource.String.ConfirmUserToHomeScreen);
			var homeScreen = Resources.GetString(Resource.String.HomeScreen);
			new AlertDialog.Builder(this)
				.SetIcon(Resource.Drawable.GALMEREXAlphaIcon)
				.SetNeutralButton(yes, (s, ea) =>
				{
					NavUtils.NavigateUpTo(this, new Intent(this, typeof(HomeActivity)));
				})
				.SetNegativeButton(no, (s, ea) => { /*already canceled if Cancel is clicked*/ })
				.SetMessage(confirmhomeScreen)
				.SetTitle(homeScreen)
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

		/// <summary>
		/// Turns the drawn canvas into a Base64 signature and stores it both on the user record,
		/// persisted through the local service, and on the form. Nothing happens when there is no
		/// canvas, that is, while a stored signature image is shown.
		/// </summary>
		private void SaveSignature()
		{
			if (signatureView != null)
			{
				if (signatureView.IsCanvasEmpty())
				{
					var ok = Resources.GetString(Resource.String.Ok);
					var msgEmptyCanvas = Resources.GetString(Resource.String.MsgEmptyCanvas);
					var alert = Resources.GetString(Resource.String.Alert);
					new AlertDialog.Builder(this)
						  .SetIcon(Resource.Drawable.GALMEREXAlphaIcon)
						  .SetNeutralButton(ok, (s, ea) => { /*already canceled if Ok is clicked*/ })
						  .SetMessage(msgEmptyCanvas)
						  .SetTitle(alert)
						  .Show();
				}
				else
				{
					// Resolved once, then reused by later saves and clears.
					if (user == null)
					{
						try
						{
							user = GlobalCache.Resolve<AppUser>();
						}
						catch (System.Exception ex)
						{
							ConsoleWriter.WriteException(ex);
						}
					}
					string imagePath;
					if (user != null)
					{
						// The name is month_day_year_hour_minute_second with "hh" giving a 12-hour
						// hour; when a user is known, the username and an underscore come first.
						imagePath = user.Username + "_" + DateTime.Now.ToString("MM_dd_yyyy_hh_mm_ss") + ".png";
					}
					else
					{
						imagePath = DateTime.Now.ToString("MM_dd_yyyy_hh_mm_ss") + ".png";
					}
					var folderPath = GetDirectoryForSignaturesPath();
					imagePath = System.IO.Path.Combine(folderPath, imagePath);
					signatureView.SaveSignature(imagePath);
					// The Base64 of the file just written; the file only carries the image and is
					// deleted below once the string is held.
					string signature = GALMEREXSettings.ConvertSignaturesToBase64(imagePath);
					if (user != null)
					{
						user.Signature = signature;
						user.ImageUrl = imagePath;
						var selralinLocalService = ServiceContainer.Resolve<IR2CLocalService>();
						if (selralinLocalService != null)
						{
							selralinLocalService.UpdateLoggedInUser(user);
						}
					}
					// Shows the saved signature in the image view; visibility is left unchanged
					// here, so the canvas stays on screen.
					LoadSignature(signature);
					if (preUseCheckUserForm == null)
					{
						try
						{
							preUseCheckUserForm = GlobalCache.Resolve<PreUseCheckUserForm>();
						}
						catch (System.Exception ex)
						{
							ConsoleWriter.WriteException(ex);
						}
					}
					if (preUseCheckUserForm != null)
					{
						preUseCheckUserForm.Signature = signature;
						preUseCheckUserForm.ImageUrl = imagePath;
						preUseCheckUserForm.SavedSignature = true;
					}
					try
					{
						// Errors while deleting are ignored, because the Base64 string already
						// holds the image.
						System.IO.File.Delete(imagePath);
					}
					catch
					{
					}
				}
			}
		}

		/// <summary>
		/// The "saved" dialog appears only when a drawn signature was saved; an empty canvas gets
		/// SaveSignature's alert alone.
		/// </summary>
		private void saveCanvasLabel_Click(object sender, EventArgs e)
		{
			// Read before saving, so the confirmation reflects the canvas as it was at the moment
			// of the tap.
			bool drawn = signatureView != null && !signatureView.IsCanvasEmpty();
			SaveSignature();
			if (!drawn)
				return;
			var ok = Resources.GetString(Resource.String.Ok);
			var msgSaveSignatureMobile = Resources.GetString(Resource.String.MsgSaveSignatureMobile);
			var save = Resources.GetString(Resource.String.Save);
			new AlertDialog.Builder(this)
				.SetIcon(Resource.Drawable.GALMEREXAlphaIcon)
				.SetNeutralButton(ok, (s, ea) => { /*already canceled if Ok is clicked*/ })
				.SetMessage(msgSaveSignatureMobile)
				.SetTitle(save)
				.Show();
		}

		/// <summary>
		/// Switches back to drawing and drops the stored signature everywhere: the canvas is
		/// cleared or created, the user's Signature and ImageUrl are nulled and persisted, and the
		/// form's Signature is emptied, so that submit needs a new drawing.
		/// </summary>
		private void clearCanvasLabel_Click(object sender, EventArgs e)
		{
			signatureContainer.Visibility = ViewStates.Visible;
			signatureImage.Visibility = ViewStates.Gone;
			if (signatureView != null)
			{
				signatureView.ClearCanvas();
			}
			else
			{
				signatureView = new CaptureSignatureView(this);
				signatureContainer.AddView(signatureView, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
			}

			if (user == null)
			{
				try
				{
					user = GlobalCache.Resolve<AppUser>();
				}
				catch (System.Exception ex)
				{
					ConsoleWriter.WriteException(ex);
				}
			}
			if (user != null)
			{
				user.Signature = null;
				user.ImageUrl = null;
				var selralinLocalService = ServiceContainer.Resolve<IR2CLocalService>();
				if (selralinLocalService != null)
				{
					selralinLocalService.UpdateLoggedInUser(user);
				}
			}
			if (preUseCheckUserForm == null)
			{
				try
				{
					preUseCheckUserForm = GlobalCache.Resolve<PreUseCheckUserForm>();
				}
				catch (System.Exception ex)
				{
					ConsoleWriter.WriteException(ex);
				}
			}
			if (preUseCheckUserForm != null)
			{
				preUseCheckUserForm.Signature = string.Empty;
			}
		}

		/// <summary>
		/// Guards run in order: with no form nothing happens, and with no roadworthiness choice an
		/// alert is shown and submission stops. After that, location and time are stamped, a
		/// signature is captured from the canvas if the form has none, and the form is saved only
		/// if a signature is now present; an empty canvas leaves it unsaved and shows
		/// CaptureSignature's alert.
		/// </summary>
		private void SubmitButtonOnClick(object sender, EventArgs eventArgs)
		{
			try
			{
				if (preUseCheckUserForm == null)
				{
					return;
				}
				bool roadWorthyChosen = preUseCheckUserForm.IsRoadWorthy.HasValue;
				if (!roadWorthyChosen)
				{
					var ok = Resources.GetString(Resource.String.Ok);
					var msgSelectReportType = Resources.GetString(Resource.String.MsgSelectReportType);
					var selectReportType = Resources.GetString(Resource.String.SelectReportType);
					new AlertDialog.Builder(this)
					  .SetIcon(Resource.Drawable.GALMEREXAlphaIcon)
					  .SetNeutralButton(ok, (s, e) => { /*already canceled if Ok is clicked*/ })
					  .SetMessage(msgSelectReportType)
					  .SetTitle(selectReportType)
					  .Show();
					return;
				}
				// Location is used only when preferences allow it (the default is true) and it has
				// not been cancelled. A missing preference reads as 0, so if either coordinate is
				// 0 the form keeps its earlier coordinates.
				if (SharedPreferences != null && SharedPreferences.GetBoolean("PREF_LOCATION_ALLOWED", true)
					  && !ObviLioSettings.IsLocationCancelled)
				{
					var Lat = SharedPreferences.GetFloat("PREF_LOCATION_LAT", 0);
					var Long = SharedPreferences.GetFloat("PREF_LOCATION_LONG", 0);
					if (Lat != 0 && Long != 0)
					{
						preUseCheckUserForm.Latitude = Lat;
						preUseCheckUserForm.Longitude = Long;
					}
				}
				var dateSave = DateTime.Now;
				// Keeps the form's year, month and day and takes the current time of day: a
				// ReportDate at 00:00:00 that is submitted at 14:05:09 becomes the same day at
				// 14:05:09. TimeStamp is handled the same way.
				preUseCheckUserForm.ReportDate = new DateTime(preUseCheckUserForm.ReportDate.Year, preUseCheckUserForm.ReportDate.Month, preUseCheckUserForm.ReportDate.Day,
					dateSave.Hour, dateSave.Minute, dateSave.Second);
				preUseCheckUserForm.TimeStamp = new DateTime(preUseCheckUserForm.TimeStamp.Year, preUseCheckUserForm.TimeStamp.Month, preUseCheckUserForm.TimeStamp.Day,
					dateSave.Hour, dateSave.Minute, dateSave.Second);
				if (string.IsNullOrWhiteSpace(preUseCheckUserForm.Signature))
				{
					CaptureSignature();
				}
				if (!string.IsNullOrWhiteSpace(preUseCheckUserForm.Signature))
				{
					UpdatePreCheckUserFormItemIssue();
				}
			}
			catch (System.SystemException exc)
			{
				System.Console.Write(exc);
			}
		}

		/// <summary>
		/// Like SaveSignature, but the file name has no username and the user record is left alone;
		/// the result is stored only on the form.
		/// </summary>
		private void CaptureSignature()
		{
			if (signatureView != null)
			{
				if (signatureView.IsCanvasEmpty())
				{
					var ok = Resources.GetString(Resource.String.Ok);
					var msgEmptyCanvas = Resources.GetString(Resource.String.MsgEmptyCanvas);
					var alert = Resources.GetString(Resource.String.Alert);
					new AlertDialog.Builder(this)
						.SetIcon(Resource.Drawable.GALMEREXAlphaIcon)
						.SetNeutralButton(ok, (s, ea) => { /*already canceled if Ok is clicked*/ })
						.SetMessage(msgEmptyCanvas)
						.SetTitle(alert)
						.Show();

				}
				else
				{
					string imagePath = DateTime.Now.ToString("MM_dd_yyyy_hh_mm_ss") + ".png";
					var folderPath = GetDirectoryForSignaturesPath();
					imagePath = System.IO.Path.Combine(folderPath, imagePath);
					signatureView.SaveSignature(imagePath);
					string signature = GALMEREXSettings.ConvertSignaturesToBase64(imagePath);
					LoadSignature(signature);
					if (preUseCheckUserForm == null)
					{
						preUseCheckUserForm = GlobalCache.Resolve<PreUseCheckUserForm>();
					}
					if (preUseCheckUserForm != null)
					{
						preUseCheckUserForm.Signature = signature;
						preUseCheckUserForm.ImageUrl = imagePath;
						preUseCheckUserForm.SavedSignature = true;
					}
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
		/// Marks the first form item as failed with status 2 and stamps its modification time,
		/// saves the cached report form on a thread-pool task, then opens ReportedDefectActivity
		/// and finishes this one. With no items, or a null first item, nothing is saved and the
		/// screen stays open. Because the method is async void, its exceptions never reach
		/// SubmitButtonOnClick's try block.
		/// </summary>
		private async void UpdatePreCheckUserFormItemIssue()
		{
			if (service == null)
			{
				service = ServiceContainer.Resolve<IR2CLocalService>();
			}
			if (preUseCheckUserForm.UserFormItems != null && preUseCheckUserForm.UserFormItems.Count > 0)
			{
				PreUseCheckUserFormItem preUseCheckUserFormItem = preUseCheckUserForm.UserFormItems[0];
				if (preUseCheckUserFormItem != null)
				{
					preUseCheckUserFormItem.Answer = (int)CheckStatus.FAIL;
					preUseCheckUserFormItem.Status = 2;
					preUseCheckUserFormItem.LastModifiedDate = DateTime.Now;
					if (service != null)
					{
						await System.Threading.Tasks.Task.Factory.StartNew(() =>
						{
							service.SaveReportDefectFormLocallyFromCache();
						});
					}
					var reportedDefect = new Intent(this, typeof(ReportedDefectActivity));
					StartActivity(reportedDefect);
					this.Finish();
				}
			}
		}

		/// <summary>
		/// Lets a view take a drawing gesture without a scrolling ancestor stealing it: on down,
		/// hover move and move, the ancestor four levels up is told not to intercept touches, and
		/// on up interception is allowed again. The event is then handed to the view itself and
		/// reported as consumed.
		/// </summary>
		public bool OnTouch(View v, MotionEvent e)
		{
			var action = e.Action;
			switch (action)
			{
				case MotionEventActions.Down:
					{
						v.Parent.Parent.Parent.Parent.RequestDisallowInterceptTouchEvent(true);
						break;
					}
				case MotionEventActions.Up:
					{
						v.Parent.Parent.Parent.Parent.RequestDisallowInterceptTouchEvent(false);
						break;
					}
				case MotionEventActions.HoverMove:
					{
						v.Parent.Parent.Parent.Parent.RequestDisallowInterceptTouchEvent(true);
						break;
					}
				case MotionEventActions.Move:
					{
						v.Parent.Parent.Parent.Parent.RequestDisallowInterceptTouchEvent(true);
						break;
					}
			}
			// Handle touch surface from user, then share with the signature surface.
			v.OnTouchEvent(e);
			return true;
		}

		protected override async void OnResume()
		{
			base.OnResume();
			InitializeLocationManager(1000L, true);
			// The login check runs off the UI thread; if it reports no logged-in user, navigation
			// goes up to LoginActivity.
			var result = await System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				return GALMEREXSettings.IsUserLoggedIn(SharedPreferences);
			});
			if (!result.Result)
			{
				NavUtils.NavigateUpTo(this, new Intent(this, typeof(LoginActivity)));
			}
		}

		protected override void OnPause()
		{
			base.OnPause();
		}

		/// <summary>
		/// Back asks for confirmation first, and only Yes runs the default back handling.
		/// </summary>
		public override void OnBackPressed()
		{
			var yes = Resources.GetString(Resource.String.Yes);
			var no = Resources.GetString(Resource.String.Cancel);
			var confirmExit = Resources.GetString(Resource.String.ConfirmExitingGALMEREX);
			var exitTitle = Resources.GetString(Resource.String.ExitingGALMEREX);

			new AlertDialog.Builder(this)
				.SetIcon(Resource.Drawable.GALMEREXAlphaIcon)
				.SetNeutralButton(yes, (s, ea) =>
				{
					base.OnBackPressed();
				})
				.SetNegativeButton(no, (s, ea) => { /*already canceled if Cancel is clicked*/ })
				.SetMessage(confirmExit)
				.SetTitle(exitTitle)
				.Show();
		}
	}
}
