/*
 * Shows and captures the photo attached to the defect on the pre-use check item held in
 * ObviLio.Cache.GlobalCache. OnCreate wires the take-picture button only when a camera app exists,
 * then displays the first issue's stored photo. OnActivityResult reads the captured file into
 * Base64, stores it on the first issue or a new one-issue list, deletes the file and shows the
 * result. _preference is loaded lazily and shared by LogoutAlert and OnResume, which sends the
 * user to LoginActivity when the login check fails. No exit here reverts the cached item the way
 * CaptureDefectActivity does.
 */
using System.Linq;
using System.Collections.Generic;
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Graphics;
using Android.Content;
using Android.Net;
using Java.IO;
using AndroidX.Core.App;
using Android.Views;
using ObviLio.Utilities;
using Console = System.Console;
using ObviLio.Data;
using FenviRio.Classes;
using System.Threading.Tasks;

namespace FenviRio
{
	/// <summary>
	/// ConfigurationChanges stops rotation from recreating the activity, and up navigation returns
	/// to CaptureDefectActivity.
	/// </summary>
	[Activity(Label = "SELRALIN GALMEREX", LaunchMode = Android.Content.PM.LaunchMode.SingleTop, Theme = "@style/MyTheme", Icon = "@drawable/ic_launcher", ParentActivity = typeof(CaptureDefectActivity), WindowSoftInputMode = SoftInput.AdjustResize, ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.KeyboardHidden)]
	[MetaData("android.support.PARENT_ACTIVITY", Value = "FenviRio.CaptureDefectActivity")]
	public class CaptureDefectPhotosActivity : BaseGalmerexFragmentActivity
	{
		/// <summary>
		/// Loaded on first use from the app-private preferences named ObviLioSettings.APP_NAME.
		/// </summary>
		private ISharedPreferences _preference;

		private File _file;
		private File _dir;
		private ImageView _imageView;

		protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);

			// Make sure the request was successful.
			if (_file == null)
			{
				return;
			}

			// requestCode and resultCode are ignored. The media-scanner broadcast announces the
			// new file before it is read and then deleted below.
			Intent mediaScanIntent = new Intent("android.intent.action.MEDIA_SCANNER_SCAN_FILE");
			Android.Net.Uri contentUri = Android.Net.Uri.FromFile(_file);
			mediaScanIntent.SetData(contentUri);
			this.SendBroadcast(mediaScanIntent);

			string photo = string.Empty;

			// Throw this into the database.
			try
			{
				PreUseCheckUserFormItem preUseCheckUserFormItem = ObviLio.Cache.GlobalCache.Resolve<PreUseCheckUserFormItem>();

				if (preUseCheckUserFormItem != null)
				{
					var issues = new List<PreUseCheckUserFormItemIssue>();

					if (preUseCheckUserFormItem.Issues != null && preUseCheckUserFormItem.Issues.Count() > 0 && preUseCheckUserFormItem.Issues.ElementAt(0) != null)
					{
						// The file is read into Base64 before the delete further down; in the
						// reverse order there would be nothing to store. An existing first issue
						// keeps its description and gets only the new photo.
						photo = GALMEREXSettings.ConvertSignaturesToBase64(_file.Path);
						preUseCheckUserFormItem.Issues.ElementAt(0).Photo = photo;
					}
					else
					{
						// create new issue.

						photo = GALMEREXSettings.ConvertSignaturesToBase64(_file.Path);
						var issue = new PreUseCheckUserFormItemIssue
						{
							Photo = photo,
							ItemId = preUseCheckUserFormItem.UserFormItemId
						};

						issues.Add(issue);
						// The new list holds one photo-only issue linked through UserFormItemId.
						// CaptureDefectActivity's save later fills the description of this same
						// first issue.
						preUseCheckUserFormItem.Issues = issues;
					}

					// delete pic now that it is saved in the database.
					try { System.IO.File.Delete(_file.Path); } catch { }
				}
			}
			catch (SystemException e)
			{
				Console.Write(e);
			}

			// photo stays empty when no item was cached or when the lookup or conversion threw,
			// and in those cases nothing is displayed.
			if (!string.IsNullOrWhiteSpace(photo))
			{
				LoadPhotoIntoImageView(photo);
			}
			
		}

		private void LoadPhotoIntoImageView(string image)
		{
			// Same two-pass decode as in CaptureDefectActivity: the bounds are read first, then a
			// downsampled bitmap is built for the screen width and view height.
			var bits = Android.Util.Base64.Decode(image, Android.Util.Base64Flags.Default);

			int height = _imageView.Height;
			int width = this.Resources.DisplayMetrics.WidthPixels;

			if (height < 1)
			{
				// Before layout the view's Height is 0, as it is during OnCreate, so 450 becomes
				// the target height.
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

		protected override void OnCreate(Bundle savedInstanceState)
		{
			// Requested before SetContentView, as Android requires for window features.
			this.RequestWindowFeature(WindowFeatures.NoTitle);

			base.OnCreate(savedInstanceState);
			// The layout's signatureButton serves as the take-picture button.
			SetContentView(Resource.Layout.signature_canvas_layout);

			Button takePictureButton = FindViewById<Button>(Resource.Id.signatureButton);
			Button backButton = FindViewById<Button>(Resource.Id.cancelButton);
			Button homeButton = FindViewById<Button>(Resource.Id.homeButton);
			Button logoutButton = FindViewById<Button>(Resource.Id.logoutButton);

			_imageView = FindViewById<ImageView>(Resource.Id.imageView);

			backButton.Click += backButton_Click;
			homeButton.Click += homeButton_Click;
			logoutButton.Click += logoutButton_Click;

			// Without a camera app, the button gets no handler and the stored photo is not
			// displayed either.
			if (IsThereAnAppToTakePictures())
			{
				CreateDirectoryForPictures();
				takePictureButton.Click += TakeAPicture;

				string photo = "";

				try
				{
					PreUseCheckUserFormItem preUseCheckUserFormItem = ObviLio.Cache.GlobalCache.Resolve<PreUseCheckUserFormItem>();

					if (preUseCheckUserFormItem != null)
					{
						if (preUseCheckUserFormItem.Issues != null && preUseCheckUserFormItem.Issues.Count() > 0 && preUseCheckUserFormItem.Issues.ElementAt(0) != null)
						{
							photo = preUseCheckUserFormItem.Issues.ElementAt(0).Photo;
							// An issue without a photo yet leaves the view empty.
							if (!string.IsNullOrWhiteSpace(photo))
								LoadPhotoIntoImageView(photo);
						}
					}
				}
				catch (SystemException e)
					{
					Console.Write(e);
					}
			}
		}

		/// <summary>
		/// User event for logout button click.
		/// </summary>
		private void logoutButton_Click(object sender, System.EventArgs e)
		{
			LogoutAlert();
		}

		/// <summary>
		/// Method called when showing modal popup to confirm logout.
		/// </summary>
		private void LogoutAlert()
		{
			new AlertDialog.Builder(this).SetIcon(Resource.Drawable.ic_launcher).SetNeutralButton(Resources.GetString(Resource.String.okText), (s, ea) =>
			{
				// Loaded here as well, so logout does not depend on OnResume having set the field.
				if (_preference == null)
				{
					_preference = ApplicationContext.GetSharedPreferences(ObviLioSettings.APP_NAME, FileCreationMode.Private);
				}
				// call logout.
				GALMEREXSettings.LogOutUser(_preference);

				AndroidX.Core.App.NavUtils.NavigateUpTo(this, new Intent(this, typeof(LoginActivity)));
			}).SetMessage(Resources.GetString(Resource.String.logoutBody)).SetTitle(Resources.GetString(Resource.String.changeUserText)).Show();
		}

		/// <summary>
		/// User event for home button click.
		/// </summary>
		private void homeButton_Click(object sender, System.EventArgs e)
		{
			// Leaves for HomeActivity without touching the cached item; the stayOnPageText button
			// only closes the dialog.
			new AlertDialog.Builder(this).SetIcon(Resource.Drawable.ic_launcher).SetNeutralButton(Resources.GetString(Resource.String.okText), (s, ea) =>
			{
				// go back to home screen.
				AndroidX.Core.App.NavUtils.NavigateUpTo(this, new Intent(this, typeof(HomeActivity)));

			}).SetNegativeButton(Resources.GetString(Resource.String.stayOnPageText), (s, ea) =>
			{
				// return to current activity.
				return;

			}).SetMessage(Resources.GetString(Resource.String.AbandonBodyText)).SetTitle(Resources.GetString(Resource.String.AbandonPreUseCheckText)).Show();
		}

		/// <summary>
		/// User event for back button click.
		/// </summary>
		private void backButton_Click(object sender, System.EventArgs e)
		{
			// Finishes at once with no confirmation, and the stored photo is kept.
			Finish();
		}

		/// <summary>
		/// Default action bar back button implementation.
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			// The action-bar up button finishes this screen, and the base handler still runs
			// afterwards.
			if (item.ItemId == Android.Resource.Id.Home)
			{
				Finish();
			}

			return base.OnOptionsItemSelected(item);
		}

		/// <summary>
		/// Activity Lifecycle events.
		/// </summary>
		protected override async void OnResume()
		{
			base.OnResume();
			
			if (_preference == null)
			{
				_preference = ApplicationContext.GetSharedPreferences(ObviLioSettings.APP_NAME, FileCreationMode.Private);
			}

			// IsUserLoggedIn runs on a worker thread with the lazily loaded preferences. The
			// awaited value has a Result property, and false sends the user to LoginActivity.
			var result = await Task.Factory.StartNew(() => GALMEREXSettings.IsUserLoggedIn(_preference));

			if (result.Result == false)
			{
				AndroidX.Core.App.NavUtils.NavigateUpTo(this, new Intent(this, typeof(LoginActivity)));
			}
		}
		
		/// <summary>
		/// Override for default Android functionality for when the phone back button is pressed.
		/// </summary>
		public override void OnBackPressed()
		{
			// Confirming runs the default back behaviour. Unlike CaptureDefectActivity no revert
			// happens, so a captured photo stays on the cached item.
			new AlertDialog.Builder(this).SetIcon(Resource.Drawable.ic_launcher).SetNeutralButton(Resources.GetString(Resource.String.HomeText), (s, ea) =>
			{
				base.OnBackPressed();

			}).SetNegativeButton(Resources.GetString(Resource.String.cancelText), (s, ea) =>
			{
				return;

			}).SetMessage(Resources.GetString(Resource.String.AbandonChangesText)).SetTitle(Resources.GetString(Resource.String.AbandonChangesTitle)).Show();
		}
	}
}
