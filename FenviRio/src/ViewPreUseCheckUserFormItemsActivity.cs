/*
 * Shows the items of the form in ObviLioSettings.PreUseCheckUserForm in one list and the items
 * answered FAIL in a second list, both backed by ViewPreUseCheckUserFormAdapter. Tapping a row
 * toggles the detail pane inside it and records its position. OnSaveInstanceState stores that
 * position and OnCreate hands it back to the adapters. When one list has nothing to show, its
 * section is hidden and the other section gets weight 2 with zero height; when both show,
 * GALMEREXHelper sizes them to their rows. Home, logout and the hardware back key drop the stored
 * form before leaving.
 */
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using AndroidX.Core.App;
using ObviLio.Utilities;
using FenviRio.Adapters;
using System.Collections.Generic;
using System.Linq;
using FenviRio.Classes;
using System.Threading.Tasks;

namespace FenviRio
{
    /// <summary>
    /// ScreenSize is not among the handled changes, so a screen-size change recreates the activity
    /// and the saved row positions are restored in OnCreate.
    /// </summary>
    [Activity(Label = "SELRALIN GALMEREX", WindowSoftInputMode = Android.Views.SoftInput.AdjustResize, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.KeyboardHidden, Icon = "@drawable/ic_launcher", ParentActivity = typeof(BrowsePreCheckUserFormsActivity), Theme = "@style/MyTheme", LaunchMode = Android.Content.PM.LaunchMode.SingleTop), MetaData(@"android.support.PARENT_ACTIVITY", Value = "FenviRio.BrowsePreCheckUserFormsActivity")]
    public class ViewPreUseCheckUserFormItemsActivity : Activity, View.IOnTouchListener
    {
        ListView preUseCheckUserFormListView;
        ListView preUseCheckUserFormDefectListView;
        /// <summary>
        /// Adapter for the full list; it stays null when the form has no items, which the click
        /// handler checks.
        /// </summary>
        ViewPreUseCheckUserFormAdapter _viewPreUseCheckUserFormAdapter;
        /// <summary>
        /// Adapter for the FAIL items; it stays null when there are none.
        /// </summary>
        ViewPreUseCheckUserFormAdapter _viewPreUseCheckUserFormDefectAdapter;
        /// <summary>
        /// Items of the current form whose Answer equals CheckStatus.FAIL; they back the defect
        /// list, and the field is null until the form has an item list.
        /// </summary>
        List<ObviLio.Data.PreUseCheckUserFormItem> preUseCheckUserFormItemDefectList;
        LinearLayout preUseCheckDefectMainLayout;
        LinearLayout preUseCheckMainLayout;

        ISharedPreferences _preference;
        /// <summary>
        /// Position of the expanded row in the main list, or -1 when none; saved under INDEX.
        /// </summary>
        private int index = -1;
        /// <summary>
        /// Same for the defect list, saved under DEFECTINDEX.
        /// </summary>
        private int defectIndex = -1;

        protected override void OnCreate(Bundle bundle)
        {
            // Window features must be requested before any content is set, so this comes ahead of
            // SetContentView.
            RequestWindowFeature(Android.Views.WindowFeatures.NoTitle);
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.ViewPreUseCheckUserFormItemsLayout);

            TextView heading = FindViewById<TextView>(Resource.Id.ViewPreUseCheckUserFormHeading);
            Android.Widget.Button homeButton = FindViewById<Android.Widget.Button>(Resource.Id.home);
            Android.Widget.Button logoutButton = FindViewById<Android.Widget.Button>(Resource.Id.logout);
            Android.Widget.Button backButton = FindViewById<Android.Widget.Button>(Resource.Id.back);
            Android.Widget.Button nextButton = FindViewById<Android.Widget.Button>(Resource.Id.next);
            preUseCheckDefectMainLayout = FindViewById<LinearLayout>(Resource.Id.layoutPreUseCheckUserFormDefectList);
            preUseCheckMainLayout = FindViewById<LinearLayout>(Resource.Id.layoutPreUseCheckUserFormList);
            RelativeLayout defectLayout = FindViewById<RelativeLayout>(Resource.Id.layoutDefects);
            preUseCheckUserFormListView = FindViewById<ListView>(Resource.Id.ListView_PreUse);
            preUseCheckUserFormDefectListView = FindViewById<ListView>(Resource.Id.ListView_PreUseDefect);
            TextView defectText = FindViewById<TextView>(Resource.Id.textDefect);

            // Default heading, replaced below when the current form has an item list.
            heading.Text = Resources.GetString(Resource.String.AckItemHeading);
            preUseCheckUserFormListView.SetOnTouchListener(this);
            preUseCheckUserFormListView.ItemClick += preUseCheckUserFormListView_ItemClick;
            preUseCheckUserFormDefectListView.SetOnTouchListener(this);
            preUseCheckUserFormDefectListView.ItemClick += preUseCheckUserFormDefectListView_ItemClick;
            homeButton.Click += homeButton_Click;
            logoutButton.Click += logoutButton_Click;
            backButton.Click += backButton_Click;
            nextButton.Click += nextButton_Click;

            // Without a current form nothing below runs, and headings, adapters and list sizes
            // stay at their layout defaults apart from the heading set above.
            if (ObviLioSettings.PreUseCheckUserForm != null)
            {
                // The label reads the display name, then in brackets the short date and the
                // 24-hour time of ReportDate.
                defectText.Text = ObviLioSettings.PreUseCheckUserForm.DisplayName + " [" +
                  ObviLioSettings.PreUseCheckUserForm.ReportDate.ToShortDateString() + " " +
                  ObviLioSettings.PreUseCheckUserForm.ReportDate.ToString("HH:mm:ss") + "]";

                if (ObviLioSettings.PreUseCheckUserForm.UserFormItems != null)
                {
                    // Type is lowered before comparing, so both Defect and DEFECT choose the
                    // defect heading; any other type shows the item count, for example 12 followed
                    // by the UFItemHeading text.
                    if (ObviLioSettings.PreUseCheckUserForm.Type.ToLower() == "defect")
                    {
                        heading.Text = this.Resources.GetString(Resource.String.DefectItemHeading);
                    }
                    else
                    {
                        int count = ObviLioSettings.PreUseCheckUserForm.UserFormItems.Count;
                        heading.Text = count.ToString() + " " + this.Resources.GetString(Resource.String.UFItemHeading);
                    }

                    // Built before the empty check below, so an empty form gives an empty defect
                    // list and the defect section is hidden too.
                    preUseCheckUserFormItemDefectList = ObviLioSettings.PreUseCheckUserForm.UserFormItems.Where(u => u.Answer == (int)ObviLio.Data.CheckStatus.FAIL).ToList();

                    if (ObviLioSettings.PreUseCheckUserForm.UserFormItems != null && ObviLioSettings.PreUseCheckUserForm.UserFormItems.Count > 0)
                    {
                        _viewPreUseCheckUserFormAdapter = new ViewPreUseCheckUserFormAdapter(this, ObviLioSettings.PreUseCheckUserForm.UserFormItems);
                        preUseCheckUserFormListView.Adapter = _viewPreUseCheckUserFormAdapter;
                        _viewPreUseCheckUserFormAdapter.NotifyDataSetChanged();
                    }
                    else
                    {
                        // With no items, the main list and the defects header are hidden, and the
                        // defect section gets weight 2 with height 0 so that weight alone sets its
                        // height.
                        defectLayout.Visibility = ViewStates.Gone;
                        preUseCheckUserFormListView.Visibility = ViewStates.Gone;
                        LinearLayout.LayoutParams defectListLayoutParams = (LinearLayout.LayoutParams)preUseCheckDefectMainLayout.LayoutParameters;
                        defectListLayoutParams.Weight = 2;
                        defectListLayoutParams.Height = 0;
                        preUseCheckDefectMainLayout.LayoutParameters = defectListLayoutParams;
                    }

                    if (preUseCheckUserFormItemDefectList != null && preUseCheckUserFormItemDefectList.Count > 0)
                    {
                        _viewPreUseCheckUserFormDefectAdapter = new ViewPreUseCheckUserFormAdapter(this, preUseCheckUserFormItemDefectList);
                        preUseCheckUserFormDefectListView.Adapter = _viewPreUseCheckUserFormDefectAdapter;
                        _viewPreUseCheckUserFormDefectAdapter.NotifyDataSetChanged();

                        // Sized after the adapter is attached, because the helper returns early
                        // when the list has no adapter.
                        GALMEREXHelper.SetListViewHeightBasedOnChildren(preUseCheckUserFormDefectListView);
                    }
                    else
                    {
                        preUseCheckDefectMainLayout.Visibility = ViewStates.Gone;
                    }

                    // When the defect section is hidden, the main section takes the weight
                    // instead; otherwise the main list is sized to its rows so both share the
                    // screen.
                    if (preUseCheckDefectMainLayout.Visibility == ViewStates.Gone)
                    {
                        LinearLayout.LayoutParams mainListLayoutParams = (LinearLayout.LayoutParams)preUseCheckMainLayout.LayoutParameters;
                        mainListLayoutParams.Weight = 2;
                        mainListLayoutParams.Height = 0;
                        preUseCheckMainLayout.LayoutParameters = mainListLayoutParams;
                    }
                    else
                    {
                        GALMEREXHelper.SetListViewHeightBasedOnChildren(preUseCheckUserFormListView);
                    }

                    // Positions saved by OnSaveInstanceState go back to the adapters, so the same
                    // rows are selected after the activity is recreated.
                    if (bundle != null)
                    {
                        index = bundle.GetInt("INDEX", -1);
                        if (index >= 0)
                        {
                            _viewPreUseCheckUserFormAdapter.SetSelectedPosition(index);
                        }

                        defectIndex = bundle.GetInt("DEFECTINDEX", -1);
                        if (defectIndex >= 0)
                        {
                            _viewPreUseCheckUserFormDefectAdapter.SetSelectedPosition(defectIndex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each row is expected to be a LinearLayout whose second child is the detail pane. A tap
        /// opens a closed pane and selects the row, or closes an open one and resets the selection
        /// to -1.
        /// </summary>
        void preUseCheckUserFormDefectListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            if (_viewPreUseCheckUserFormDefectAdapter != null)
            {
                if (preUseCheckUserFormItemDefectList == null)
                    return;

                if (e == null || e.Parent == null)
                    return;

                var view = e.View as LinearLayout;
                LinearLayout detailLayout = null;

                if (view != null)
                {
                    detailLayout = view.GetChildAt(1) as LinearLayout;

                    var item = view.GetChildAt(0);
                }

                // Rows of another shape change nothing, but the list is still refreshed below.
                if (detailLayout != null)
                {
                    if (detailLayout.Visibility == ViewStates.Gone)
                    {
                        detailLayout.Visibility = ViewStates.Visible;
                        _viewPreUseCheckUserFormDefectAdapter.SetSelectedPosition(e.Position);
                        defectIndex = e.Position;
                    }
                    else
                    {
                        detailLayout.Visibility = ViewStates.Gone;
                        _viewPreUseCheckUserFormDefectAdapter.SetSelectedPosition(-1);
                        defectIndex = -1;
                    }
                }

                // Makes the list rebind its rows after the selection changed.
                _viewPreUseCheckUserFormDefectAdapter.NotifyDataSetChanged();
            }
        }

        private void nextButton_Click(object sender, EventArgs e)
        {
            // Opens the mileage-and-signature screen on top of this one without clearing the
            // stored form.
            Intent intent = new Intent(this, typeof(ViewPreUseCheckMileageAndSignature));
            StartActivity(intent);
        }

        private void backButton_Click(object sender, EventArgs e)
        {
            string strNeutralButton = this.Resources.GetString(Resource.String.YesButtonText);
            string strNegButton = this.Resources.GetString(Resource.String.NoButtonText);
            string Message = this.Resources.GetString(Resource.String.ConfirmBackMessage);
            string Title = this.Resources.GetString(Resource.String.ConfirmBackTitle);

            new AlertDialog.Builder(this)
                .SetIcon(Resource.Drawable.ic_launcher)
                .SetNeutralButton(strNeutralButton, delegate
                {
                    // The on-screen back button finishes the activity without calling
                    // DisposePreUseCheckUserForm, unlike the hardware back key.
                    Finish();
                })
                .SetNegativeButton(strNegButton, delegate { })
                .SetMessage(Message)
                .SetTitle(Title)
                .Show();
        }

        private void logoutButton_Click(object sender, EventArgs e)
        {
            LogoutAlert();
        }

        void LogoutAlert()
        {
            string YesButton = this.Resources.GetString(Resource.String.YesButtonText);
            string NoButton = this.Resources.GetString(Resource.String.NoButtonText);
            string Message = this.Resources.GetString(Resource.String.LogoutMessage);
            string Title = this.Resources.GetString(Resource.String.LogoutTitle);

            new AlertDialog.Builder(this)
                .SetIcon(Resource.Drawable.ic_launcher)
                .SetNeutralButton(YesButton, (s, ea) =>
                {
                    if (_preference == null)
                    {
                        _preference = ApplicationContext.GetSharedPreferences(ObviLioSettings.APP_NAME, FileCreationMode.Private);
                    }
                    // Login state is cleared first, then the current form and the list of forms,
                    // so the login screen starts with neither held in ObviLioSettings.
                    FenviRio.Classes.GALMEREXSettings.LogOutUser(_preference);
                    ObviLioSettings.DisposePreUseCheckUserForm();
                    ObviLioSettings.DisposePreUseCheckUserForms();
                    NavUtils.NavigateUpTo(this, new Intent(this, typeof(LoginActivity)));
                })
                .SetNegativeButton(NoButton, delegate { })
                .SetMessage(Message)
                .SetTitle(Title)
                .Show();
        }

        private void homeButton_Click(object sender, EventArgs e)
        {
            string YesButton = this.Resources.GetString(Resource.String.YesButtonText);
            string NoButton = this.Resources.GetString(Resource.String.NoButtonText);
            string Message = this.Resources.GetString(Resource.String.HomeMessage);
            string Title = this.Resources.GetString(Resource.String.HomeTitle);

            new AlertDialog.Builder(this)
                .SetIcon(Resource.Drawable.ic_launcher)
                .SetNeutralButton(YesButton, (s, ea) =>
                {
                    // The current form and the list of forms are dropped before moving up to
                    // HomeActivity.
                    ObviLioSettings.DisposePreUseCheckUserForm();
                    ObviLioSettings.DisposePreUseCheckUserForms();
                    NavUtils.NavigateUpTo(this, new Intent(this, typeof(HomeActivity)));
                })
                .SetNegativeButton(NoButton, delegate { })
                .SetMessage(Message)
                .SetTitle(Title)
                .Show();
        }

        void preUseCheckUserFormListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            if (_viewPreUseCheckUserFormAdapter != null)
            {
                if (ObviLioSettings.PreUseCheckUserForm.UserFormItems == null)
                    return;

                if (e == null || e.Parent == null)
                    return;

                // Same toggle as the defect list, recorded in index instead of defectIndex.
                var view = e.View as LinearLayout;
                LinearLayout detailLayout = null;

                if (view != null)
                {
                    detailLayout = view.GetChildAt(1) as LinearLayout;
                }

                if (detailLayout != null)
                {
                    if (detailLayout.Visibility == ViewStates.Gone)
                    {
                        detailLayout.Visibility = ViewStates.Visible;
                        _viewPreUseCheckUserFormAdapter.SetSelectedPosition(e.Position);
                        index = e.Position;
                    }
                    else
                    {
                        detailLayout.Visibility = ViewStates.Gone;
                        _viewPreUseCheckUserFormAdapter.SetSelectedPosition(-1);
                        index = -1;
                    }
                }

                _viewPreUseCheckUserFormAdapter.NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// While a finger is down on a list, the list's grandparent is told not to intercept the
        /// gesture, so the list scrolls instead of the outer container; lifting the finger allows
        /// interception again. The layout must keep each list two levels below that container.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    v.Parent.Parent.RequestDisallowInterceptTouchEvent(true);
                    break;
                case MotionEventActions.Up:
                    v.Parent.Parent.RequestDisallowInterceptTouchEvent(false);
                    break;
            }

            // The event is still passed to the list itself so scrolling and item clicks work, and
            // returning true stops it from going any further.
            v.OnTouchEvent(e);
            return true;
        }

        public override void OnBackPressed()
        {
            string YesButton = this.Resources.GetString(Resource.String.YesButtonText);
            string NoButton = this.Resources.GetString(Resource.String.NoButtonText);
            string Message = this.Resources.GetString(Resource.String.ConfirmBackMessage);
            string Title = this.Resources.GetString(Resource.String.ConfirmBackTitle);

            new AlertDialog.Builder(this)
                .SetIcon(Resource.Drawable.ic_launcher)
                .SetNeutralButton(YesButton, (s, ea) =>
                {
                    // The current form is dropped and the default back handling runs only when the
                    // user confirms.
                    ObviLioSettings.DisposePreUseCheckUserForm();
                    base.OnBackPressed();
                })
                .SetNegativeButton(NoButton, delegate { })
                .SetMessage(Message)
                .SetTitle(Title)
                .Show();
        }

        protected override async void OnResume()
        {
            base.OnResume();
            if (_preference == null)
            {
                _preference = ApplicationContext.GetSharedPreferences(ObviLioSettings.APP_NAME, FileCreationMode.Private);
            }

            // The login check runs in a task, and a false result navigates up to the login screen
            // each time the activity resumes.
            bool isLoggedIn = (await Task.Factory.StartNew(() => GALMEREXSettings.IsUserLoggedIn(_preference))).Result;

            if (!isLoggedIn)
            {
                NavUtils.NavigateUpTo(this, new Intent(this, typeof(LoginActivity)));
            }
        }

        /// <summary>
        /// Both expanded positions are saved for OnCreate to restore. Each list is also resized
        /// here, and the helper returns early for a list without an adapter.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            outState.PutInt("INDEX", index);
            outState.PutInt("DEFECTINDEX", defectIndex);

            if (preUseCheckUserFormListView != null)
            {
                GALMEREXHelper.SetListViewHeightBasedOnChildren(preUseCheckUserFormListView);
            }

            if (preUseCheckUserFormDefectListView != null)
            {
                GALMEREXHelper.SetListViewHeightBasedOnChildren(preUseCheckUserFormDefectListView);
            }
        }
    }
}
