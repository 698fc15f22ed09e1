/*
 * Binds a list of pre-use check form items to list rows, one row per item, and lets the user edit
 * or remove the first defect (issue) of an item. GetView inflates or reuses a row and caches its
 * child views in a wrapper kept in the row's Tag. It then hides the defect sections and shows
 * again only those the item has data for, colours the row by whether it is the selected position,
 * and picks the answer icon. The defect labels carry their row position in Tag, and their click
 * handlers look the item up by it, change its first issue, and call NotifyDataSetChanged so rows
 * are rebound. Base64 photos are decoded twice, first for bounds only, to pick a power-of-two
 * sample size before the bitmap is built.
 */
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using ObviLio.Data;
using Java.Lang;
using System.Text;
using View = Android.Views.View;


// This is for pre use check
namespace FenviRio.Adapters
{
    /// <summary>
    /// Rows are addressed purely by list position: the indexer, GetItemId and the label Tags in
    /// GetView all use the same index into the item list.
    /// </summary>
    internal class PreUseCheckItemsAdapter : BaseAdapter<PreUseCheckUserFormItem>
    {
        /// <summary>
        /// Activity whose LayoutInflater creates new rows and which is the context of both dialogs.
        /// </summary>
        readonly CompleteNewPreUseCheckItemsActivity m_Context;
        /// <summary>
        /// GetView sets this to true when the selected row's next item has the Vehicle type; this
        /// adapter itself only ever assigns true.
        /// </summary>
        public bool isVehicleImage = false; // whether the next one image is vehicle wrap
        /// <summary>
        /// Position of the row drawn as selected, with the first defect section expanded and black
        /// text; -1 matches no row, so at first every row is collapsed with white text.
        /// </summary>
        int selectedPosition = -1;
        #region Public methods
        /// <summary>
        /// Stops at the first item whose Answer is null and returns false; otherwise returns true,
        /// which includes an empty list.
        /// </summary>
        public bool CheckAllAnswers()
        {
            bool allAnswered = true;
            foreach (PreUseCheckUserFormItem item in m_PreUseCheckUserFormItems)
            {
                if (item.Answer == null)
                {
                    allAnswered = false;
                    break;
                }
            }
            return allAnswered;
        }
        /// <summary>
        /// Only stores the position; rows show the change the next time GetView binds them.
        /// </summary>
        public void SetSelectedPosition(int position)
        {
            selectedPosition = position;
        }
        /// <summary>
        /// Points the cached form's UserFormItems at this adapter's list, so later changes to those
        /// item objects are seen on the form as well; a SystemException from the cache lookup is
        /// written to the console instead of propagating.
        /// </summary>
        public void SaveItemsValuesToCache()
        {
            try
            {
                PreUseCheckUserForm curForm = ObviLio.Cache.GlobalCache.Resolve<PreUseCheckUserForm>();
                if (curForm != null)
                {
                    curForm.UserFormItems = m_PreUseCheckUserFormItems;
                }
            }
            catch (System.SystemException ex)
            {
                System.Console.Write(ex);
            }
            PreUseCheckUserForm form = ObviLio.Cache.GlobalCache.Resolve<PreUseCheckUserForm>();
            if (form != null)
            {
                System.Console.Write(form.UserFormItems.Count());
            }
        }
        #endregion

        /// <summary>
        /// The constructor replaces this with the caller's list object itself, not a copy, so the
        /// click handlers below change the caller's items too.
        /// </summary>
        List<PreUseCheckUserFormItem> m_PreUseCheckUserFormItems = new List<PreUseCheckUserFormItem>();
        public PreUseCheckItemsAdapter(CompleteNewPreUseCheckItemsActivity context, List<PreUseCheckUserFormItem> itemsList)
            : base()
        {
            m_Context = context;
            m_PreUseCheckUserFormItems = itemsList;
        }
        /// <summary>
        /// A row is inflated only when there is no view to recycle; either way every visual
        /// property is set again below, because a recycled row still shows whatever the previous
        /// item left on it.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View v = convertView;
            if (v == null)
            {
                v = convertView ?? m_Context.LayoutInflater.Inflate(Resource.Layout.pre_use_check_items_list_item, null);
                if (v == null)
                {
                    return null;
                }
                PreUseCheckItemAdapterWrapper wrapper = new PreUseCheckItemAdapterWrapper()
                {
                    Position = position,
                    Title = v.FindViewById<TextView>(Resource.Id.itemTitle),
                    ItemId = v.FindViewById<TextView>(Resource.Id.itemId),
                    ItemIdText = v.FindViewById<TextView>(Resource.Id.ItemIdText),
                    SmallTitle = v.FindViewById<TextView>(Resource.Id.itemSmallTitle),
                    VosaRefText = v.FindViewById<TextView>(Resource.Id.itemVosaRefText),
                    DefectDescriptionText = v.FindViewById<TextView>(Resource.Id.defectDescription),
                    Answer = v.FindViewById<ImageButton>(Resource.Id.itemAnswer),
                    imageDefect = v.FindViewById<ImageButton>(Resource.Id.imageDefect), // defect problem 
                    labelDefectTextEdit = v.FindViewById<TextView>(Resource.Id.labelDefectTextEdit),
                    labelDefectTextDelete = v.FindViewById<TextView>(Resource.Id.labelDefectTextDelete),
                    labelDefectPhotoView = v.FindViewById<TextView>(Resource.Id.labelDefectPhotoView),
                    labelDefectPhotoDelete = v.FindViewById<TextView>(Resource.Id.labelDefectPhotoDelete),
                    headerDefectText = v.FindViewById<TextView>(Resource.Id.headerDefectText),
                    headerDefectPhoto = v.FindViewById<TextView>(Resource.Id.headerDefectPhoto),
                    imageTag = v.FindViewById<ImageView>(Resource.Id.imageTag)
                };
                // Keeping the wrapper in Tag lets later binds of this recycled row skip these
                // FindViewById lookups.
                v.Tag = wrapper;
            }
            var itemWrapper = v.Tag as PreUseCheckItemAdapterWrapper;
            // Reassigned on every bind so a recycled row's answer button carries the position it
            // now shows.
            itemWrapper.Answer.Id = position;
            // Unlike the wrapper's views, these sections are looked up again on every bind.
            var defectContent0 = v.FindViewById<LinearLayout>(Resource.Id.defectContent0); // first content
            var defectContent1 = v.FindViewById<LinearLayout>(Resource.Id.defectContent1); // secnd content
            var defectContent2 = v.FindViewById<LinearLayout>(Resource.Id.defectContent2);
            var defectContent3 = v.FindViewById<LinearLayout>(Resource.Id.defectContent3); // for view button
            var defectContent4 = v.FindViewById<LinearLayout>(Resource.Id.defectContent4);
            // Hide the tag icon and defect sections 1 to 4 first; the issue checks further down
            // turn on only those the current item needs, so none stays visible from a previously
            // bound item.
            if (itemWrapper.imageTag != null)
            {              
                itemWrapper.imageTag.Visibility = ViewStates.Gone;
            }

            if (defectContent1 != null)
                defectContent1.Visibility = ViewStates.Gone;
            if (defectContent2 != null)
                defectContent2.Visibility = ViewStates.Gone;
            if (defectContent3 != null)
                defectContent3.Visibility = ViewStates.Gone;
            if (defectContent4 != null)
                defectContent4.Visibility = ViewStates.Gone;

            // Clearing the thumbnail is needed because LoadPhotoIntoImageView leaves the old image
            // in place when the item has no photo or the decode yields null.
            if (itemWrapper.imageDefect != null)
            {
                itemWrapper.imageDefect.SetImageDrawable(null);

            }

            // The selected row shows section 0 and black text; every other row hides section 0 and
            // uses white text.
            if (selectedPosition == position)
            {
                // The position + 1 guard keeps ElementAt in range: for the last of 5 items
                // (position 4) the count 5 is not greater than 5, so the next-item check is
                // skipped.
                if(m_PreUseCheckUserFormItems.Count() > position + 1)
                {  // image case
                    if (m_PreUseCheckUserFormItems.ElementAt(position + 1).Type == (int)PreUseCheckUserFormItemTypeEnum.Vehicle)
                    {  // if the next one is vehicle wrap
                        isVehicleImage = true;
                    }
                }

                if (defectContent0 != null)
                    defectContent0.Visibility = ViewStates.Visible;
                itemWrapper.SmallTitle.SetTextColor(Color.Black);
                itemWrapper.VosaRefText.SetTextColor(Color.Black);
                itemWrapper.ItemIdText.SetTextColor(Color.Black);
                if (itemWrapper.DefectDescriptionText != null)
                {
                    itemWrapper.DefectDescriptionText.SetTextColor(Color.Black);

                }
                if (itemWrapper.headerDefectText != null)
                {
                    itemWrapper.headerDefectText.SetTextColor(Color.Black);

                }
                if (itemWrapper.headerDefectPhoto != null)
                {
                    itemWrapper.headerDefectPhoto.SetTextColor(Color.Black);

                }
            }
            else
            {
                if (defectContent0 != null)
                    defectContent0.Visibility = ViewStates.Gone;
                itemWrapper.SmallTitle.SetTextColor(Color.White);
                itemWrapper.VosaRefText.SetTextColor(Color.White);
                itemWrapper.ItemIdText.SetTextColor(Color.White);
                if (itemWrapper.DefectDescriptionText != null)
                {
                    itemWrapper.DefectDescriptionText.SetTextColor(Color.White);

                }

                if (itemWrapper.headerDefectText != null)
                {
                    itemWrapper.headerDefectText.SetTextColor(Color.White);

                }
                if (itemWrapper.headerDefectPhoto != null)
                {
                    itemWrapper.headerDefectPhoto.SetTextColor(Color.White);

                }
            }

            // A position past the end of the list leaves item null, and the row is returned with
            // only the reset and colouring applied.
            PreUseCheckUserFormItem item = null;
            if (m_PreUseCheckUserFormItems.Count() > position)
            {
                item = m_PreUseCheckUserFormItems.ElementAt(position);
            }
            if (item == null) return v;

            // Both title views show the same item title.
            itemWrapper.SmallTitle.Text = itemWrapper.Title.Text = item.Title;
            // For an item with order 3 the label reads "Q3: ".
            itemWrapper.ItemId.Text = "Q" + item.order.ToString() + ": ";

            // Set reference for VOSA 
            itemWrapper.VosaRefText.Text = itemWrapper.ItemIdText.Text = ""; // a reused row may still show another item's reference
            // Only the first reference's Instruction is shown, while the id text joins up to two
            // reference ids: ids A and B give "A/" and "B" on two lines, one reference gives its
            // id or an empty string when that id is null, and a third is ignored.
            if ((item.References != null))
            {
                if (item.References.Count() > 0 && item.References.ElementAt(0) != null)
                {
                    itemWrapper.VosaRefText.Text = item.References.ElementAt(0).Instruction;
                    itemWrapper.ItemIdText.Text = item.References.Count < 2 ? item.References.ElementAt(0).ReferenceId ?? "" : item.References.ElementAt(0).ReferenceId + "/\n" + item.References.ElementAt(1).ReferenceId;
                }
            }

            // Only the first issue is shown: a non-blank Description turns on sections 1 and 3
            // with the description text, and a non-blank Photo turns on sections 2 and 4, the tag
            // icon and a thumbnail sampled toward 50x50.
            if ((item.Issues != null))
            {  // For defect 
                if (item.Issues.Count() > 0 && item.Issues.ElementAt(0) != null)
                {
                    if (!string.IsNullOrWhiteSpace(item.Issues.ElementAt(0).Description))
                    {
                        if (defectContent3 != null)
                            defectContent3.Visibility = ViewStates.Visible;
                        if (defectContent1 != null)
                            defectContent1.Visibility = ViewStates.Visible;
                        if (itemWrapper.DefectDescriptionText != null)
                        {
                            itemWrapper.DefectDescriptionText.Text = item.Issues.ElementAt(0).Description;

                        }
                    }
                    string strPhoto = item.Issues.ElementAt(0).Photo;
                    if (!string.IsNullOrWhiteSpace(strPhoto))
                    {
                        if (defectContent2 != null)
                            defectContent2.Visibility = ViewStates.Visible;
                        if (defectContent4 != null && !string.IsNullOrWhiteSpace(strPhoto))
                            defectContent4.Visibility = ViewStates.Visible;
                        if (itemWrapper.imageTag != null)
                        {
                            itemWrapper.imageTag.Visibility = ViewStates.Visible;
                        }
                        LoadPhotoIntoImageView(itemWrapper.imageDefect, strPhoto);
                    }

                    // Handlers are wired whenever the item has a first issue; Tag holds the
                    // current position for the handler to find the item, and removing before
                    // adding keeps one subscription per label although recycled rows pass through
                    // here many times.
                    if (itemWrapper.labelDefectTextEdit != null)
                    {
                        itemWrapper.labelDefectTextEdit.Tag = position;
                        itemWrapper.labelDefectTextEdit.Click -= labelDefectTextEdit_Click;
                        itemWrapper.labelDefectTextEdit.Click += labelDefectTextEdit_Click;
                    }
                    if (itemWrapper.labelDefectTextDelete != null)
                    {
                        itemWrapper.labelDefectTextDelete.Tag = position;
                        itemWrapper.labelDefectTextDelete.Click -= labelDefectTextDelete_Click;
                        itemWrapper.labelDefectTextDelete.Click += labelDefectTextDelete_Click;
                    }

                    if (itemWrapper.labelDefectPhotoView != null)
                    {
                        itemWrapper.labelDefectPhotoView.Tag = position;
                        itemWrapper.labelDefectPhotoView.Click -= labelDefectPhotoView_Click;
                        itemWrapper.labelDefectPhotoView.Click += labelDefectPhotoView_Click;
                    }

                    if (itemWrapper.labelDefectPhotoDelete != null)
                    {
                        itemWrapper.labelDefectPhotoDelete.Tag = position;
                        itemWrapper.labelDefectPhotoDelete.Click -= labelDefectPhotoDelete_Click;
                        itemWrapper.labelDefectPhotoDelete.Click += labelDefectPhotoDelete_Click;
                    }                  
                }
            }

            // Starting from the question icon means an unanswered item, or an Answer matching none
            // of the three statuses, never keeps a recycled row's old icon.
            itemWrapper.Answer.SetImageResource(Resource.Drawable.around_circled_interface_question_icon);            
            if (item.Answer.HasValue)
            {
                if (item.Answer == (int)CheckStatus.PASS)
                    itemWrapper.Answer.SetImageResource(Resource.Drawable.pre_use_check_tickicon);
                else if (item.Answer == (int)CheckStatus.FAIL)
                    itemWrapper.Answer.SetImageResource(Resource.Drawable.pre_use_check_cross);
                else if (item.Answer == (int)CheckStatus.NODE)
                    itemWrapper.Answer.SetImageResource(Resource.Drawable.put_nan_icon);
            }
    
            return v;
        }

        /// <summary>
        /// Clears the photo of the item's first issue and drops the whole Issues collection when
        /// the description is also blank, so the rebind hides every defect section; nothing changes
        /// when the cached form cannot be resolved.
        /// </summary>
        private void labelDefectPhotoDelete_Click(object sender, EventArgs e)
        {
            PreUseCheckUserForm curForm = null;
            if (curForm == null)
            {
                try
                {
                    curForm = ObviLio.Cache.GlobalCache.Resolve<PreUseCheckUserForm>();
                }
                catch (System.Exception ex)
                {
                    ObviLio.Utilities.ConsoleWriter.WriteException(ex);
                }
            }
            if (curForm == null) return;

            TextView label = sender as TextView;
            if (label == null)
            {
                return;
            }

            // The Tag was set to the row position in GetView and indexes this adapter's list.
            int index = int.Parse(label.Tag?.ToString() ?? "");
            PreUseCheckUserFormItem puCurItem = m_PreUseCheckUserFormItems.ElementAt(index);
            if (puCurItem != null)
            {
                if (puCurItem.Issues != null)
                {
                    if (puCurItem.Issues.Count() > 0 && puCurItem.Issues.ElementAt(0) != null)
                    {
                        // AllowedImageSize is reduced by the character count of the base64 photo
                        // string, read before the string is emptied.
                        curForm.AllowedImageSize -= puCurItem.Issues.ElementAt(0).Photo.Length;
                        puCurItem.Issues.ElementAt(0).Photo = "";
                        if (string.IsNullOrWhiteSpace(puCurItem.Issues.ElementAt(0).Description))
                        {
                            puCurItem.Issues = null;
                        }
                    }
                }
            }
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Opens the larger image dialog for the item at the label's row position.
        /// </summary>
        private void labelDefectPhotoView_Click(object sender, EventArgs e)
        {
            TextView label = sender as TextView;
            if (label == null)
            {
                return;
            }

            int index = int.Parse(label.Tag?.ToString() ?? ""); ;

            PreUseCheckUserFormItem item = m_PreUseCheckUserFormItems.ElementAt(index);
            if (item != null)
            {
                ShowDefectImageDialog(item);
            }
        }

        /// <summary>
        /// Counterpart of the photo delete: blanks the description, drops Issues only when there is
        /// no photo either, and does not touch the cached form.
        /// </summary>
        private void labelDefectTextDelete_Click(object sender, EventArgs e)
        {
            TextView label = sender as TextView;
            if (label == null)
            {
                return;
            }

            int index = int.Parse(label.Tag?.ToString() ?? "");

            PreUseCheckUserFormItem item = m_PreUseCheckUserFormItems.ElementAt(index);
            if (item != null)
            {                
                if (item.Issues != null)
                {
                    if (item.Issues.Count() > 0 && item.Issues.ElementAt(0) != null)
                    {
                        item.Issues.ElementAt(0).Description = "";
                        if (string.IsNullOrWhiteSpace(item.Issues.ElementAt(0).Photo))
                        {
                            item.Issues = null;
                        }
                    }
                }
            }
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Opens the description editor for the item at the label's row position.
        /// </summary>
        private void labelDefectTextEdit_Click(object sender, EventArgs e)
        {
            TextView label = sender as TextView;
            if (label == null)
            {
                return;
            }

            int index = int.Parse(label.Tag?.ToString() ?? "");
            PreUseCheckUserFormItem puItem = m_PreUseCheckUserFormItems.ElementAt(index);
            if (puItem != null)
            {
                ShowEditDefectDialog(puItem);
            }
        }

        /// <summary>
        /// Works only on an existing first issue: the text box is filled from it, and Save writes
        /// back only if that issue is still there, so no issue is created here; each call builds a
        /// new dialog with its own handlers.
        /// </summary>
        private void ShowEditDefectDialog(PreUseCheckUserFormItem preUseCheckUserFormItem)
        {
            Dialog dialog = new Dialog(m_Context);
            dialog.SetContentView(Resource.Layout.defect_content_edit_dialog);
            dialog.SetTitle("Edit Defect Description");

            EditText descriptionEditText = dialog.FindViewById<EditText>(Resource.Id.editTextContent);
            if (preUseCheckUserFormItem.Issues != null)
            {
                if (preUseCheckUserFormItem.Issues.Count() > 0 && preUseCheckUserFormItem.Issues.ElementAt(0) != null)
                {
                    descriptionEditText.Text = preUseCheckUserFormItem.Issues.ElementAt(0).Description;
                }
            }
            dialog.FindViewById<Button>(Resource.Id.buttonSave).Click += (object sender, EventArgs e) =>
            {                
                if (preUseCheckUserFormItem != null)
                {
                    if (preUseCheckUserFormItem.Issues != null)
                    {
                        if (preUseCheckUserFormItem.Issues.Count() > 0 && preUseCheckUserFormItem.Issues.ElementAt(0) != null)
                        {
                            preUseCheckUserFormItem.Issues.ElementAt(0).Description = descriptionEditText.Text;
                        }
                    }
                }
                // Rebind before closing so the row shows the new description.
                NotifyDataSetChanged();

                if (dialog != null)
                {
                    dialog.Cancel();
                }
            };
            dialog.FindViewById<Button>(Resource.Id.buttonCancel).Click += (object sender, EventArgs e) =>
            {
                if (dialog != null)
                {
                    dialog.Cancel();
                }
            };
            dialog.Show();
        }

        /// <summary>
        /// Shows the first issue's photo sampled toward 400x400; with no issue or a blank photo the
        /// image view stays empty and only Cancel is wired.
        /// </summary>
        private void ShowDefectImageDialog(PreUseCheckUserFormItem preUseCheckUserFormItem)
        {
            Dialog dialog = new Dialog(m_Context);
            dialog.SetContentView(Resource.Layout.defect_content_image_dialog);
            dialog.SetTitle("View Defect Image");
            ImageView imageView = dialog.FindViewById<ImageView>(Resource.Id.imageViewPhoto);
            
            if (preUseCheckUserFormItem.Issues != null)
            {
                if (preUseCheckUserFormItem.Issues.Count() > 0 && preUseCheckUserFormItem.Issues.ElementAt(0) != null)
                {
                    LoadPhotoIntoDialogImageView(imageView, preUseCheckUserFormItem.Issues.ElementAt(0).Photo);
                }
            }
            dialog.FindViewById<Button>(Resource.Id.buttonCancel).Click += (object sender, EventArgs e) =>
            {
                if (dialog != null)
                {
                    dialog.Cancel();
                }
            };
            dialog.Show();
        }

        // Photo Load for defect
        private void LoadPhotoIntoImageView(ImageButton _imageView, string photo)
        {
            // The photo is base64 text: its UTF-8 bytes are decoded into image bytes, which are
            // then decoded as an image twice.
            int reqWidth = 50;
            int reqHeight = 50;

            if (!string.IsNullOrWhiteSpace(photo))
            {
                byte[] imgDecode = Android.Util.Base64.Decode(new UTF8Encoding().GetBytes(photo), Android.Util.Base64Flags.Default);
                BitmapFactory.Options options = new BitmapFactory.Options();
                // With InJustDecodeBounds set, the first decode only fills OutWidth and OutHeight
                // without allocating pixels, so the sample size can be chosen before the real
                // decode.
                options.InJustDecodeBounds = true;

                BitmapFactory.DecodeByteArray(imgDecode, 0, imgDecode.Length, options);
                options.InSampleSize = CalculateInSampleSize(options, reqWidth, reqHeight);

                options.InJustDecodeBounds = false;
                // A null bitmap leaves the button's current drawable, which GetView has already
                // cleared.
                Bitmap bitmap = BitmapFactory.DecodeByteArray(imgDecode, 0, imgDecode.Length, options);

                if (bitmap != null)
                {
                    _imageView.SetImageBitmap(bitmap);
                }

            }
        }

        /// <summary>
        /// Returns 1 when the image already fits; otherwise it doubles the factor while both
        /// half-dimensions divided by it stay above the request. A 400x300 image against 50x50
        /// halves to 200x150: both pass with 1, giving 2; 100 and 75 pass, giving 4; 50 is not
        /// above 50, so 4 is returned and the bitmap decodes near 100x75.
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

                while (halfHeight / inSampleSize > reqHeight
                        && halfWidth / inSampleSize > reqWidth)
                {
                    inSampleSize *= 2;
                }
            }

            return inSampleSize;
        }

        // dialog for image view
        private void LoadPhotoIntoDialogImageView(ImageView _imageView, string photo)
        {
            // The dialog uses a larger target than the 50x50 row thumbnail, so the shown image
            // keeps more detail.
            int reqWidth = 400;
            int reqHeight = 400;

            if (!string.IsNullOrWhiteSpace(photo))
            {
                byte[] imgDecode = Android.Util.Base64.Decode(new UTF8Encoding().GetBytes(photo), Android.Util.Base64Flags.Default);
                BitmapFactory.Options options = new BitmapFactory.Options();
                options.InJustDecodeBounds = true;

                BitmapFactory.DecodeByteArray(imgDecode, 0, imgDecode.Length, options);
                options.InSampleSize = CalculateInSampleSizeForDialog(options, reqWidth, reqHeight);

                options.InJustDecodeBounds = false;
                Bitmap bitmap = BitmapFactory.DecodeByteArray(imgDecode, 0, imgDecode.Length, options);

                if (bitmap != null)
                {
                    _imageView.SetImageBitmap(bitmap);
                }

            }
        }

        /// <summary>
        /// Same halving rule as CalculateInSampleSize: a 1600x1200 photo against 400x400 halves to
        /// 800x600, both exceed 400 so the factor becomes 2, then 400 is not above 400, so 2 is
        /// returned and the bitmap decodes near 800x600.
        /// </summary>
        public static int CalculateInSampleSizeForDialog(BitmapFactory.Options options, int reqWidth, int reqHeight)
        {
            int height = options.OutHeight;
            int width = options.OutWidth;
            int inSampleSize = 1;

            if (height > reqHeight || width > reqWidth)
            {
                int halfHeight = height / 2;
                int halfWidth = width / 2;

                while (halfHeight / inSampleSize > reqHeight
                        && halfWidth / inSampleSize > reqWidth)
                {
                    inSampleSize *= 2;
                }
            }

            return inSampleSize;
        }

        private void VosaRefClickHandler(object sender, EventArgs e)
        {
            TextView itemId = sender as TextView;
            RelativeLayout parent = null;
            if (itemId != null)
            {
                parent = itemId.Parent as RelativeLayout;
            }
            LinearLayout content = null;
            if (parent != null)
            {
                content = parent.Parent as LinearLayout;
            }
            if (content != null)
            {
                View vosaRef = content.GetChildAt(1) as TextView;
                vosaRef.Visibility = vosaRef.Visibility == ViewStates.Visible ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        #region BaseAdapter Overrides
        /// <summary>
        /// Count and the indexer read the same list GetView binds from, so list changes appear
        /// after NotifyDataSetChanged.
        /// </summary>
        public override int Count
        {
            get
            {
                return m_PreUseCheckUserFormItems.Count();
            }
        }
        public override PreUseCheckUserFormItem this[int position]
        {
            get
            {
                return m_PreUseCheckUserFormItems.ElementAt(position);
            }
        }
        /// <summary>
        /// The id is the position itself, and HasStableIds reports it as fixed for that position.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }
        public override bool HasStableIds
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Holds a row's child views between binds; it derives from Java.Lang.Object because
        /// View.Tag holds Java objects.
        /// </summary>
        internal class PreUseCheckItemAdapterWrapper : Java.Lang.Object
        {
            /// <summary>
            /// Set once when the row is created, so a recycled row keeps that first value; binding
            /// uses the position passed to GetView instead.
            /// </summary>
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
            public CheckBox SafetyRelated { get; set; }
        }
        #endregion
    }

    /// <summary>
    /// Holds a single title view and, like the row wrapper above, can be kept in a view's Tag.
    /// </summary>
    public class PreUseCheckTemplateAdapterWrapper : Java.Lang.Object
    {
        public TextView Title { get; set; }
    }
}
