/*
 * Adapter for the items of one pre-use check. Each item is shown as a row with its question
 * number, title, reference text and answer icon and, when the item has an issue, the defect text
 * and a photo thumbnail. SetSelectedPosition picks one row to show expanded with black text; every
 * other row is collapsed with white text. Each bind first resets the optional layouts to Gone and
 * clears the thumbnail, because rows are recycled, then shows only what the current item has.
 * Photos are Base64 strings decoded in two passes with a power-of-two sample size, small for the
 * row thumbnail and larger for a dialog opened from the photo label.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using FenviRio.Activities;
using FenviRio.Classes;
using FenviRio.Helpers;
using Android.Graphics;
using ObviLio.Data;
using Android.Util;
using System.Text;
using Android.App;
using Android.Graphics.Drawables;

namespace FenviRio.Adapters
{
	public class ViewPreUseCheckUserFormAdapter : BaseAdapter<PreUseCheckUserFormItem>
	{
        private readonly ViewPreUseCheckUserFormItemsActivity m_Context;
		List<PreUseCheckUserFormItem> m_PreUseCheckUserFormItems;
		/// <summary>
		/// -1 matches no position, so every row starts collapsed.
		/// </summary>
		private int selectedPosition = -1;

        public ViewPreUseCheckUserFormAdapter(ViewPreUseCheckUserFormItemsActivity context, List<PreUseCheckUserFormItem> itemsList) :
			base()
		{
			m_Context = context;
			m_PreUseCheckUserFormItems = itemsList;
		}

		/// <summary>
		/// Only stores the position; the rows change when the caller next refreshes the adapter,
		/// for example with NotifyDataSetChanged.
		/// </summary>
		public void SetSelectedPosition(int position)
		{
			selectedPosition = position;
		}

		public override int Count => m_PreUseCheckUserFormItems.Count;

		public override PreUseCheckUserFormItem this[int position] => m_PreUseCheckUserFormItems[position];

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			View row = convertView;

			if (row is null)
			{
				row = convertView ?? m_Context.LayoutInflater.Inflate(Resource.Layout.listview_item_defectanswer, null);

				if (row is null)
				{
					return null;
				}

				// The holder caches these child views once per inflated row; the detail layouts
				// below are still looked up on each bind.
				var holder = new ViewPreUseCheckItemAdapterWrapper()
				{
					Position = position,
					Title = row.FindViewById<TextView>(Resource.Id.listview_item_defectanswer_title),
					ItemId = row.FindViewById<TextView>(Resource.Id.listview_item_defectanswer_q),
					ItemIdText = row.FindViewById<TextView>(Resource.Id.listview_item_defectanswer_q_text),
					SmallTitle = row.FindViewById<TextView>(Resource.Id.listview_item_defectanswer_title_small),
					VosaRefText = row.FindViewById<TextView>(Resource.Id.listview_item_defectanswer_vosaref_text),
					DefectDescriptionText = row.FindViewById<TextView>(Resource.Id.listview_item_defectanswer_defectreport_text),
					Answer = row.FindViewById<ImageButton>(Resource.Id.listview_item_defectanswer_predefect_image),
					imageDefect = row.FindViewById<ImageButton>(Resource.Id.listview_item_defectanswer_defect_image),
					labelDefectTextEdit = row.FindViewById<TextView>(Resource.Id.listview_item_defectanswer_defect_textedit),
					labelDefectTextDelete = row.FindViewById<TextView>(Resource.Id.listview_item_defectanswer_defect_textdelete),
					labelDefectPhotoView = row.FindViewById<TextView>(Resource.Id.listview_item_defectanswer_defect_imageview),
					labelDefectPhotoDelete = row.FindViewById<TextView>(Resource.Id.listview_item_defectanswer_defect_imagedelete),
					headerDefectText = row.FindViewById<TextView>(Resource.Id.defecttext),
					headerDefectPhoto = row.FindViewById<TextView>(Resource.Id.defectphoto),
					imageTag = row.FindViewById<ImageView>(Resource.Id.preusecheckitemform_image_Camera)
				};
				row.Tag = holder;
			}

			ViewPreUseCheckItemAdapterWrapper viewHolder = row.Tag as ViewPreUseCheckItemAdapterWrapper;
			viewHolder.Answer.Id = position;

            var checkItemContainer = row.FindViewById<LinearLayout>(Resource.Id.listview_item_defectanswer_details_layout);
            var itemTitleLayout = row.FindViewById<LinearLayout>(Resource.Id.listview_item_title_row);
            var itemIdLayout = row.FindViewById<LinearLayout>(Resource.Id.listview_item_id_layout);
            var defectTextLayout = row.FindViewById<LinearLayout>(Resource.Id.listview_item_defectanswer_defect_text_layout);
            var defectImageLayout = row.FindViewById<LinearLayout>(Resource.Id.listview_item_defectanswer_defect_image_layout);

            // Everything optional is hidden and the old thumbnail cleared before this item is
            // bound, so a recycled row shows nothing from its previous item.
            if (viewHolder.imageTag != null)
			{
				viewHolder.imageTag.Visibility = ViewStates.Gone;
			}

			if (viewHolder.imageDefect != null)
			{
				viewHolder.imageDefect.SetImageDrawable(null);
			}

            if (defectTextLayout != null)
                defectTextLayout.Visibility = ViewStates.Gone;

            if (defectImageLayout != null)
                defectImageLayout.Visibility = ViewStates.Gone;

            if (itemTitleLayout != null)
                itemTitleLayout.Visibility = ViewStates.Gone;

            if (itemIdLayout != null)
                itemIdLayout.Visibility = ViewStates.Gone;

            // Text colour is set on every bind, not only on change, because a recycled row may
            // still carry the other state.
            if (selectedPosition == position)
			{
				if (checkItemContainer != null)
					checkItemContainer.Visibility = ViewStates.Visible;

				viewHolder.SmallTitle.SetTextColor(Color.Black);
				viewHolder.VosaRefText.SetTextColor(Color.Black);
				viewHolder.ItemIdText.SetTextColor(Color.Black);
				if (viewHolder.DefectDescriptionText != null)
				{
					viewHolder.DefectDescriptionText.SetTextColor(Color.Black);
				}

				if (viewHolder.headerDefectText != null)
				{
					viewHolder.headerDefectText.SetTextColor(Color.Black);
				}

				if (viewHolder.headerDefectPhoto != null)
				{
					viewHolder.headerDefectPhoto.SetTextColor(Color.Black);
				}
			}
			else
			{
				if (checkItemContainer != null)
					checkItemContainer.Visibility = ViewStates.Gone;

				viewHolder.SmallTitle.SetTextColor(Color.White);
				viewHolder.VosaRefText.SetTextColor(Color.White);
				viewHolder.ItemIdText.SetTextColor(Color.White);
				if (viewHolder.DefectDescriptionText != null)
				{
					viewHolder.DefectDescriptionText.SetTextColor(Color.White);
				}

				if (viewHolder.headerDefectText != null)
				{
					viewHolder.headerDefectText.SetTextColor(Color.White);
				}

				if (viewHolder.headerDefectPhoto != null)
				{
					viewHolder.headerDefectPhoto.SetTextColor(Color.White);
				}
			}

			PreUseCheckUserFormItem preUseCheckFormItem = null;
			// An out-of-range position or a null item returns the row in its reset state.
			if (m_PreUseCheckUserFormItems.Count > position)
			{
				preUseCheckFormItem = m_PreUseCheckUserFormItems[position];
			}

			if (preUseCheckFormItem == null)
			{
				return row;
			}

			// Prefill 
			viewHolder.SmallTitle.Text = viewHolder.Title.Text = preUseCheckFormItem.Title;
			// An item with order 3 shows Q3: in front of its question.
			viewHolder.ItemId.Text = "Q" + preUseCheckFormItem.order.ToString() + ": ";

			// A reused row is emptied first for an item without references.
			viewHolder.VosaRefText.Text = viewHolder.ItemIdText.Text = "";
			if (preUseCheckFormItem.References != null && preUseCheckFormItem.References.Count > 0 &&
				preUseCheckFormItem.References[0] != null)
			{
				viewHolder.VosaRefText.Text = preUseCheckFormItem.References[0].Instruction;
				// With one reference its id is shown alone, or an empty string if it is null; with
				// two or more, only the first two are joined by a slash and a line break, so ids
				// A1 and B2 show as A1/ on one line and B2 on the next.
				viewHolder.ItemIdText.Text = preUseCheckFormItem.References.Count < 2
					? preUseCheckFormItem.References[0].ReferenceId ?? ""
					: preUseCheckFormItem.References[0].ReferenceId + "/\n" +
					  preUseCheckFormItem.References[1].ReferenceId;
			}

			// Only the first issue is shown; its text layout opens only when the description has
			// non-whitespace text.
			if (preUseCheckFormItem.Issues != null && preUseCheckFormItem.Issues.Count > 0 &&
				preUseCheckFormItem.Issues[0] != null)
			{
				if (!string.IsNullOrWhiteSpace(preUseCheckFormItem.Issues[0].Description))
				{
					if (defectTextLayout != null)
						defectTextLayout.Visibility = ViewStates.Visible;

					if (viewHolder.DefectDescriptionText != null)
					{
						viewHolder.DefectDescriptionText.Text = preUseCheckFormItem.Issues[0].Description;
					}
				}

				if (viewHolder.labelDefectPhotoView != null)
				{
					// The label's Tag carries the position that labelDefectPhotoView_Click parses
					// back; the handler is removed first so recycled rows do not collect
					// duplicates.
					viewHolder.labelDefectPhotoView.Tag = position;
					viewHolder.labelDefectPhotoView.Click -= labelDefectPhotoView_Click;
					viewHolder.labelDefectPhotoView.Click += labelDefectPhotoView_Click;
				}

				string photo = preUseCheckFormItem.Issues[0].Photo;
				// A photo opens the item id row and the image row, hides the delete label, loads
				// the thumbnail and shows the imageTag view.
				if (!string.IsNullOrWhiteSpace(photo))
				{
					if (itemIdLayout != null)
						itemIdLayout.Visibility = ViewStates.Visible;

					if (defectImageLayout != null)
						defectImageLayout.Visibility = ViewStates.Visible;

					if (viewHolder.labelDefectPhotoDelete != null)
					{
						viewHolder.labelDefectPhotoDelete.Visibility = ViewStates.Gone;
					}

					LoadPhotoIntoImageView(viewHolder.imageDefect, photo);

					if (viewHolder.imageTag != null)
					{
						viewHolder.imageTag.Visibility = ViewStates.Visible;
					}
				}
			}

            // The answer icon follows CheckStatus PASS, FAIL and NODE; any other value shows the
            // thinner drawable.
            if (preUseCheckFormItem.Answer == (int)CheckStatus.PASS)
            {
                viewHolder.Answer.SetImageResource(Resource.Drawable.defectedgreen);
            }
            else if (preUseCheckFormItem.Answer == (int)CheckStatus.FAIL)
            {
                viewHolder.Answer.SetImageResource(Resource.Drawable.defected);
            }
            else if (preUseCheckFormItem.Answer == (int)CheckStatus.NODE)
            {
                viewHolder.Answer.SetImageResource(Resource.Drawable.predefected);
            }
            else
            {
                viewHolder.Answer.SetImageResource(Resource.Drawable.thinner);
            }

            return row;
		}

        private void labelDefectPhotoView_Click(object sender, EventArgs e)
        {
            TextView textView = sender as TextView;
            if (textView == null) return;
            // The position comes from the Tag set in GetView and indexes the adapter's list
            // directly.
            int position = int.Parse(textView?.Tag?.ToString() ?? "");
            var item = m_PreUseCheckUserFormItems[position];

            if (item != null)
            {
                ShowDefectImageDialog(item);
            }
        }

        private void ShowDefectImageDialog(PreUseCheckUserFormItem preUseCheckUserFormItem)
        {
            // Each tap builds a new dialog on the activity; its cancel button closes it.
            Dialog dialog = new Dialog(m_Context);
            dialog.SetContentView(Resource.Layout.dialog_viewimage);
            dialog.SetTitle("View Defect Image");

            ImageView dialogImageView = dialog.FindViewById<ImageView>(Resource.Id.preusecheckmileagesignatureform_signature_image);

            // Only the first issue's photo is loaded; with no issue the dialog shows an empty
            // image view.
            if (preUseCheckUserFormItem.Issues != null && preUseCheckUserFormItem.Issues.Count > 0 && preUseCheckUserFormItem.Issues[0] != null)
            {
                LoadPhotoIntoDialogImageView(dialogImageView, preUseCheckUserFormItem.Issues[0].Photo);
            }

            var cancelButton = dialog.FindViewById<Button>(Resource.Id.action_cancel);
            cancelButton.Click += (sender, e) =>
            {
                if (dialog != null)
                    dialog.Cancel();
            };
            dialog.Show();
        }

        private void LoadPhotoIntoDialogImageView(ImageView _imageView, string photo)
        {
            // The dialog targets 400 by 400 pixels, against 50 by 50 for the row thumbnail.
            int reqWidth = 400;
            int reqHeight = 400;
            if (!string.IsNullOrWhiteSpace(photo))
            {
                // The Base64 text is decoded from its UTF-8 bytes, with default flags, into the
                // compressed image bytes.
                byte[] decodedString = Base64.Decode(new UTF8Encoding().GetBytes(photo), Base64Flags.Default);
                BitmapFactory.Options options = new BitmapFactory.Options();
                // First pass: with InJustDecodeBounds set, BitmapFactory only fills OutWidth and
                // OutHeight and allocates no bitmap, so the sample size can be chosen before the
                // real decode.
                options.InJustDecodeBounds = true;
                BitmapFactory.DecodeByteArray(decodedString, 0, decodedString.Length, options);
                options.InSampleSize = CalculateInSampleSizeForDialog(options, reqWidth, reqHeight);
                options.InJustDecodeBounds = false;
                // The second pass decodes the pixels at 1/InSampleSize of each dimension; if the
                // bytes are not a valid image the bitmap is null and the image view keeps what it
                // had.
                Bitmap bitmap = BitmapFactory.DecodeByteArray(decodedString, 0, decodedString.Length, options);

                if (bitmap != null)
                {
                    _imageView.SetImageBitmap(bitmap);
                }
            }
        }

        /// <summary>
        /// Same calculation as CalculateInSampleSize. For a 1600 by 1200 photo and a 400 target,
        /// the halves are 800 and 600; the loop doubles once to 2 and stops because 800/2 is not
        /// above 400, so the decode is 800 by 600.
        /// </summary>
        private static int CalculateInSampleSizeForDialog(BitmapFactory.Options options, int reqWidth, int reqHeight)
        {
            int height = options.OutHeight;
            int width = options.OutWidth;
            int inSampleSize = 1;

            if (height > reqHeight || width > reqWidth)
            {
                int halfHeight = height / 2;
                int halfWidth = width / 2;

                while ((halfHeight / inSampleSize) > reqHeight
                        && (halfWidth / inSampleSize) > reqWidth)
                {
                    inSampleSize *= 2;
                }
            }
            return inSampleSize;
        }

        /// <summary>
        /// Same two-pass decode as the dialog loader, aimed at a 50 by 50 thumbnail on the row's
        /// defect button.
        /// </summary>
        private void LoadPhotoIntoImageView(ImageButton _imageView, string photo)
		{
            int reqWidth = 50;
            int reqHeight = 50;

            if (!string.IsNullOrWhiteSpace(photo))
			{
				byte[] decodedString = Base64.Decode(new UTF8Encoding().GetBytes(photo), Base64Flags.Default);
				BitmapFactory.Options options = new BitmapFactory.Options();
				options.InJustDecodeBounds = true;
				BitmapFactory.DecodeByteArray(decodedString, 0, decodedString.Length, options);
				options.InSampleSize = CalculateInSampleSize(options, reqWidth, reqHeight);
				options.InJustDecodeBounds = false;
				Bitmap bitmap = BitmapFactory.DecodeByteArray(decodedString, 0, decodedString.Length, options);

				if (bitmap != null)
				{
					_imageView.SetImageBitmap(bitmap);
				}
			}
		}

		/// <summary>
		/// Returns the largest power of two that keeps both halved dimensions, divided by it, above
		/// the target, so the decoded image stays larger than requested in both directions. For
		/// 1600 by 1200 and a 50 by 50 target, the halves 800 and 600 pass at 1, 2, 4 and 8; at 16,
		/// 800/16 is 50, which is not above 50, so 16 is returned and the thumbnail decodes at 100
		/// by 75. Images no larger than the target in either dimension get 1.
		/// </summary>
		public static int CalculateInSampleSize(BitmapFactory.Options options, int reqWidth, int reqHeight)
		{
			int height = options.OutHeight;
			int width = options.OutWidth;
			int inSampleSize = 1;

			if (height > reqHeight || width > reqWidth)
			{
				int halfHeight = height / 2;
				int halfWidth = width / 2;

				while ((halfHeight / inSampleSize) > reqHeight
						&& (halfWidth / inSampleSize) > reqWidth)
				{
					inSampleSize *= 2;
				}
			}
			return inSampleSize;
		}

		public override long GetItemId(int position) => position;

		/// <summary>
		/// View holder stored in each row's Tag; Position is set only when the row is first
		/// inflated.
		/// </summary>
		internal class ViewPreUseCheckItemAdapterWrapper : Java.Lang.Object
		{
			public int Position { get; set; }
			public TextView ItemId { get; set; }
			public TextView VosaRef { get; set; }
			public TextView VosaRefText { get; set; }
			public TextView DefectDescriptionText { get; set; }
			public TextView Title { get; set; }
			public TextView SmallTitle { get; set; }
			public TextView ItemIdText { get; set; }
			public ImageButton Answer { get; set; }
			public ImageButton imageDefect { get; set; }
			public TextView labelDefectTextEdit { get; set; }
			public TextView labelDefectTextDelete { get; set; }
			public TextView labelDefectPhotoView { get; set; }
			public TextView labelDefectPhotoDelete { get; set; }
			public TextView headerDefectText { get; set; }
			public TextView headerDefectPhoto { get; set; }
			public ImageView imageTag { get; set; }
		}
	}
}
