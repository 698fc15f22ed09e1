/*
 * Adapter for pre-use check search results; each row shows the check's report date and time with a
 * report button and a PDF button. Each button stores its row position in its Tag. A tap looks the
 * form up by that position and puts it in the shared ObviLioSettings.PreUseCheckUserForm before
 * acting. The report button opens the mileage-and-signature screen for mileage checks, or loads
 * the form's items on a worker thread and opens the item viewer. The PDF button downloads the
 * report into public Downloads if needed and opens it in an external viewer.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Net;
using ObviLio.Utilities;
using ObviLio.Localization;
using FenviRio.Activities;
using Android.OS;
using System.IO;
using AndroidX.Core.Content;
using ObviLio.Data;
using Android.Webkit;

namespace FenviRio.Adapters
{
	public class SearchPreCheckuserFormsAdapter : BaseAdapter<PreUseCheckUserForm>
	{
		BrowsePreCheckUserFormsActivity _context;
		List<PreUseCheckUserForm> _preUseCheckUserForms;

		public SearchPreCheckuserFormsAdapter(BrowsePreCheckUserFormsActivity context, List<PreUseCheckUserForm> preUseCheckUserForms) :
			base()
		{
			_context = context;
			_preUseCheckUserForms = preUseCheckUserForms;
		}

		public override PreUseCheckUserForm this[int position] => _preUseCheckUserForms[position];

		public override int Count => _preUseCheckUserForms.Count;

		/// <summary>
		/// Row ids are the forms' own Id values, not positions.
		/// </summary>
		public override long GetItemId(int position) => _preUseCheckUserForms[position].Id;

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			if (convertView == null)
			{
				convertView = _context.LayoutInflater.Inflate(Resource.Layout.listview_item_searchresultspuc, null, false);
				var wrapper = new SearchPreUseCheckItemAdapterWrapper()
				{
					Position = position,
					RegisterText = convertView.FindViewById<TextView>(Resource.Id.search_puc_register_text),
					reportButton = convertView.FindViewById<ImageButton>(Resource.Id.button_search_report),
					pdfButton = convertView.FindViewById<ImageButton>(Resource.Id.button_search_pdf)
				};

				convertView.Tag = wrapper;
			}

			var viewHolder = convertView.Tag as SearchPreUseCheckItemAdapterWrapper;
			var preUseCheckUserForm = this[position];

			// Both buttons share one Tag, the position boxed as an int, which the click handlers
			// turn back into an index with int.Parse(Tag.ToString()).
			viewHolder.reportButton.Tag = viewHolder.pdfButton.Tag = position;

			if (preUseCheckUserForm != null)
			{
				// For a mileage check the PDF button is hidden; Invisible keeps its space so the
				// row layout does not shift.
				if (preUseCheckUserForm.Type.ToLower() == "mileage")
				{
					viewHolder.pdfButton.Visibility = ViewStates.Invisible;
				}
				else
				{
					viewHolder.pdfButton.Visibility = ViewStates.Visible;
				}

				// Shows the report date in the device's short date format, followed by the
				// timestamp's 24-hour time.
				viewHolder.RegisterText.Text = preUseCheckUserForm.ReportDate.ToShortDateString() + " " + preUseCheckUserForm.TimeStamp.ToString("HH:mm:ss");
			}

			// Handlers are removed before being added because recycled rows keep their buttons;
			// without the removal each rebind would add another handler, and one tap would fire it
			// several times.
			viewHolder.reportButton.Click -= ReportButtonClickEventHandler;
			viewHolder.reportButton.Click += ReportButtonClickEventHandler;
			viewHolder.pdfButton.Click -= PdfButtonClickEventHandler;
			viewHolder.pdfButton.Click += PdfButtonClickEventHandler;

			return convertView;
		}

		void PdfButtonClickEventHandler(object sender, EventArgs e)
		{
			int position = int.Parse(((ImageButton)sender).Tag.ToString());
			ObviLioSettings.PreUseCheckUserForm = this[position];
			if (ObviLioSettings.PreUseCheckUserForm != null)
			{
				// A form without a positive ServerId gets a toast instead of a PDF.
				if (ObviLioSettings.PreUseCheckUserForm.ServerId <= 0)
				{
					Toast.MakeText(_context, Catalog.GetString("check_not_synced"), ToastLength.Long).Show();
				}
				else
				{
					ShowPDF();
				}
			}
		}

		async void ShowPDF()
		{
			string path = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).Path;
			// The name is the form Id, then _Report_, then the check start time as yyyyMMddHHmm,
			// so a form with Id 42 whose check started at 09:05 gets 42_Report_, eight date
			// digits, then 0905.pdf.
			string fileName = $"{ObviLio.Utilities.ObviLioSettings.PreUseCheckUserForm.Id}_Report_{ObviLio.Utilities.ObviLioSettings.PreUseCheckUserForm.CheckStartTime:yyyyMMddHHmm}.pdf";

			string filePath = System.IO.Path.Combine(path, fileName);

			var file = new Java.IO.File(filePath);

			if (!file.Exists())
			{
				var _service = ObviLio.Utilities.ServiceContainer.Resolve<ObviLio.Services.IR2CLocalService>();
				if (_service != null)
				{
					Toast.MakeText(_context, "Please wait, we are downloading the pdf report.", ToastLength.Long).Show();
					// After the await, the existence check below runs again; if the download did
					// not produce the file, nothing is opened.
					await _service.DownLoadReportPDF(ObviLio.Utilities.ObviLioSettings.PreUseCheckUserForm);
				}
			}

			if (file.Exists())
			{
				file.SetReadable(true);
				// Other apps are handed a content URI from the FileProvider registered under this
				// authority string rather than the raw file path.
				Android.Net.Uri uri = FileProvider.GetUriForFile(_context, "com.r2conline.galmerex.provider", file);

				try
				{
					var intent = new Intent(Intent.ActionView);
					string extension = MimeTypeMap.GetFileExtensionFromUrl(uri.ToString());
					var type = MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension);
					intent.AddFlags(ActivityFlags.NoHistory);
					// GrantReadUriPermission lets the receiving viewer read the content URI;
					// NoHistory keeps the viewer out of the back stack once the user leaves it.
					intent.AddFlags(ActivityFlags.GrantReadUriPermission);
					intent.SetDataAndType(uri, type);
					_context.StartActivity(intent);
				}
				catch (Exception ex)
				{
					Toast.MakeText(_context, "No Application Available to View PDF", ToastLength.Long).Show();
					ConsoleWriter.WriteException(ex);
				}
			}
		}

		void ReportButtonClickEventHandler(object sender, EventArgs e)
		{
			{
				int position = int.Parse(((ImageButton)sender).Tag.ToString());
				ObviLioSettings.PreUseCheckUserForm = this[position];
				if (ObviLioSettings.PreUseCheckUserForm != null)
				{
					if (ObviLioSettings.PreUseCheckUserForm.Type.ToLower() == "mileage")
					{
						Intent intent = new Intent(_context, typeof(ViewPreUseCheckMileageAndSignature));
						_context.StartActivity(intent);
					}
					else
					{
						var _service = ObviLio.Utilities.ServiceContainer.Resolve<ObviLio.Services.IR2CLocalService>();
						if (_service != null)
						{
							// The item lookup runs on a separate thread; StartActivity is called
							// from that thread without going back to the UI thread. The items go to
							// the form tapped here, even if another row is tapped meanwhile.
							var form = ObviLioSettings.PreUseCheckUserForm;
							Thread thread = new Thread(async () =>
							{
								var result =
									await _service.GetPreUseCheckUserFormItemsAsync(form.Id);
								// A null or empty item list opens nothing and gives no message.
								if (result != null && result.Count > 0)
								{
									form.UserFormItems = result;

									Intent intent =
										new Intent(_context, typeof(ViewPreUseCheckUserFormItemsActivity));
									_context.StartActivity(intent);
								}
							});

							thread.Start();
						}
					}
				}
			}
		}

		/// <summary>
		/// View holder stored in each row's Tag; Position is the position the row was first
		/// inflated for and is not updated on reuse.
		/// </summary>
		internal class SearchPreUseCheckItemAdapterWrapper : Java.Lang.Object
		{
			public int Position { get; set; }
			public TextView ItemId { get; set; }
			public TextView RegisterText { get; set; }
			public ImageButton reportButton { get; set; }
			public ImageButton pdfButton { get; set; }
		}
	}
}
