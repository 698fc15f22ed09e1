/*
 * Runs the screen where a user marks each item of a pre-use check form, already held in
 * GlobalCache, as pass, fail or not applicable (NODE), one selected item at a time. OnCreate loads
 * the form's items into a list adapter and selects a first item. The answer buttons feed
 * changeAnswer, which records the answer, moves the selection to the first unanswered item and
 * swaps between the in-progress and complete panels through CheckAllMarked. The fields
 * selectedIndex, selectedPreUseCheckUserFormItem and markedCount are shared by all handlers and
 * must move together. A fail hands the item to a capture screen through GlobalCache, and Continue
 * moves on to mileage capture once the adapter reports every answer present.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using ObviLio.Cache;
using ObviLio.Data;
using FenviRio.Activities;
using FenviRio.Adapters;
using FenviRio.Classes;
using System;
using AndroidX.Core.App;
using AndroidX.Fragment.App;
using System.Threading.Tasks;

namespace FenviRio
{
  [Activity(Label = "SELRALIN GALMEREX", Icon = "@drawable/ic_launcher", LaunchMode = LaunchMode.SingleTop, Theme = "@style/MyTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden, WindowSoftInputMode = SoftInput.AdjustResize, ParentActivity = typeof(StartNewPreUseCheckActivity))]
  [MetaData("android.support.PARENT_ACTIVITY", Value = "FenviRio.HomeActivity")]
  public class CompleteNewPreUseCheckItemsActivity : BaseGalmerexFragmentActivity, View.IOnTouchListener
  {
    /**
     * The adapter that gets the data and creates the views for each list item.
     */
    PreUseCheckItemsAdapter preusecheckitemsAdapter;
    /// <summary>
    /// Shows progress: "n of N items -" when IsTablet is true, otherwise just the item count.
    /// </summary>
    TextView questionCountLabel;

    /**
     * The view from which the views are retrieved.
     */
    ListView preusecheckitemsListView;

    /**
     * A list of PreUseCheckUserFormItem objects. *
     */
    private List<PreUseCheckUserFormItem> preUseCheckUserFormItems;

    /// <summary>
    /// The item the answer buttons act on; null means none is selected, and the pass, fail and N/A
    /// handlers then return without doing anything.
    /// </summary>
    private PreUseCheckUserFormItem selectedPreUseCheckUserFormItem;

    /// <summary>
    /// Shown while answers are still missing; checkCompleteLayout replaces it once all items are
    /// answered.
    /// </summary>
    LinearLayout checkInCompleteLayout;
    LinearLayout checkCompleteLayout;

    /// <summary>
    /// Position of the selected row in both the list and preUseCheckUserFormItems; -1 means no row
    /// is selected.
    /// </summary>
    private int selectedIndex = -1;
    /// <summary>
    /// Number of answers given, capped at questionCount. Re-answering an item still counts, so with
    /// 3 items, four answers leave it at 3.
    /// </summary>
    private int markedCount = 0;
    private int questionCount;
    /// <summary>
    /// Assigned only in OnResume from the isToolbarHidden boolean resource, so it keeps its default
    /// false during the first OnCreate.
    /// </summary>
    private bool IsTablet;
    private PreUseCheckUserForm preUseCheckUserForm;
    private Button failButton;
    private Button naButton;

    protected override void OnCreate(Bundle savedInstanceState)
    {
      // Window features must be requested before SetContentView adds content, so this precedes the
      // layout call.
      this.RequestWindowFeature(WindowFeatures.NoTitle);
      base.OnCreate(savedInstanceState);

      this.SetContentView(Resource.Layout.complete_new_pre_use_check_items);

      checkInCompleteLayout = FindViewById<LinearLayout>(Resource.Id.checkInCompleteLayout);
      checkCompleteLayout = FindViewById<LinearLayout>(Resource.Id.checkCompleteLayout);
      preusecheckitemsListView = FindViewById<ListView>(Resource.Id.preusecheckitemsListView);
      questionCountLabel = FindViewById<TextView>(Resource.Id.questionCountText);

      failButton = FindViewById<Button>(Resource.Id.failButton);
      naButton = FindViewById<Button>(Resource.Id.naButton);
      var passButton = FindViewById<Button>(Resource.Id.passButton);
      var continueButton = FindViewById<Button>(Resource.Id.continueBtn);
      var homeButton = FindViewById<Button>(Resource.Id.homeButton);
      var logoutButton = FindViewById<Button>(Resource.Id.logoutButton);
      var checkAllButton = FindViewById<Button>(Resource.Id.btnCheckAll);

      // Placeholder text, replaced below once the form's items are known.
      questionCountLabel.Text = Resources.GetString(Resource.String.n_of);

      // The list handles its own touches so scrolling keeps working inside the surrounding layout;
      // see OnTouch.
      preusecheckitemsListView.SetOnTouchListener(this);
      preusecheckitemsListView.ItemClick += new EventHandler<AdapterView.ItemClickEventArgs>(preusecheckitemsListView_ItemClick);

      passButton.Click += new EventHandler(passButton_Click);
      failButton.Click += new EventHandler(failButton_Click);
      naButton.Click += new EventHandler(naButton_Click);

      continueButton.Click += ContinueButtonOnClick;
      homeButton.Click += new EventHandler(homeButton_Click);
      logoutButton.Click += new EventHandler(logoutButton_Click);
      checkAllButton.Click += new EventHandler(checkAllButton_Click);

      try
      {
        // The form comes from GlobalCache rather than from the intent; when it is absent or has no
        // items, the list stays without an adapter.
        preUseCheckUserForm = GlobalCache.Resolve<PreUseCheckUserForm>();
        if (preUseCheckUserForm != null)
        {
          preUseCheckUserFormItems = preUseCheckUserForm.UserFormItems;
          
          if (preUseCheckUserFormItems != null && preUseCheckUserFormItems.Count > 0)
          {
            questionCount = preUseCheckUserFormItems.Count;

            if (IsTablet)
            {
              questionCountLabel.Text = markedCount.ToString()
                  + " " + this.Resources.GetString(Resource.String.of)
                  + " " + preUseCheckUserFormItems.Count.ToString() + " " + this.Resources.GetString(Resource.String.items) + " -";
            } else {
              questionCountLabel.Text = preUseCheckUserFormItems.Count.ToString() + " " + this.Resources.GetString(Resource.String.items);
            }
            preusecheckitemsAdapter = new PreUseCheckItemsAdapter(this, preUseCheckUserFormItems);
            preusecheckitemsListView.Adapter = preusecheckitemsAdapter;

            // A restored state brings back the row saved under "INDEX" by OnSaveInstanceState. A
            // saved -1 leaves nothing selected; a fresh start selects row 0.
            if (savedInstanceState != null)
            {
              selectedIndex = savedInstanceState.GetInt("INDEX", -1);
              if (selectedIndex >= 0)
              {
                selectedPreUseCheckUserFormItem = preUseCheckUserFormItems[selectedIndex];
                preusecheckitemsAdapter.SetSelectedPosition(selectedIndex);
                preusecheckitemsAdapter.NotifyDataSetChanged();
              }
            }
            else
            {
              selectedIndex = 0;
              selectedPreUseCheckUserFormItem = preUseCheckUserFormItems[selectedIndex];
              preusecheckitemsAdapter.SetSelectedPosition(selectedIndex);
              preusecheckitemsAdapter.NotifyDataSetChanged();
            }

            // N/A starts disabled, shown in the lighter colour, when the first item does not allow
            // it. changeAnswer and the item click handler later refresh this for the selected
            // item.
            if (!preUseCheckUserFormItems[0].NAStatus)
            {
              naButton.Enabled = false;
              naButton.SetBackgroundColor(new Color(160, 200, 250));
            }
          }
        }
      }
      catch (SystemException se)
      {
        // Only SystemException is caught; the screen then stays open with whatever was set up
        // before the failure.
        Console.Write(se);
      }
    }

    protected override void OnSaveInstanceState(Bundle outState)
    {
      base.OnSaveInstanceState(outState);
      // Stores only the selection; answers live on the form objects in GlobalCache.
      outState.PutInt("INDEX", selectedIndex);
    }

    /// <summary>
    /// Returns the position of the first item whose AttemptStatus is UNANSWERED, or 0 when none is
    /// left. Example: statuses [ANSWERED, UNANSWERED, UNANSWERED] give 1. When all are answered,
    /// FirstOrDefault yields null, IndexOf gives -1, and the result becomes 0.
    /// </summary>
    private int GetUncheckedIndex()
    {
      int index = -1;
      if (preUseCheckUserFormItems != null)
      {
        var unAnsweredItem = preUseCheckUserFormItems.Where(x => x.AttemptStatus == (int)CheckStatus.UNANSWERED).FirstOrDefault();

        index = preUseCheckUserFormItems.IndexOf(unAnsweredItem);
      }
      index = (index < 0) ? 0 : index;
      return index;
    }

    /// <summary>
    /// Toggled on each press of the check-all button; true means the last press filled in answers.
    /// </summary>
    private bool IsCheckedAll = false;
    /// <summary>
    /// First press: every item still UNANSWERED by AttemptStatus gets Answer PASS, and markedCount
    /// rises by one per item up to questionCount. Second press: those same items, whose
    /// AttemptStatus was never changed, get their Answer cleared, and the count falls by one each,
    /// not below 0. Example: 5 items with 2 answered go 2 → 5 → 2.
    /// </summary>
    void checkAllButton_Click(object sender, EventArgs e)
    {
      foreach (PreUseCheckUserFormItem item in preUseCheckUserFormItems)
      {
        if (!IsCheckedAll && item.AttemptStatus == (int)CheckStatus.UNANSWERED)
        {
          item.Answer = (int)CheckStatus.PASS;
          if (markedCount < questionCount)
          {
            markedCount++;
          }
        }
        else if (IsCheckedAll && item.AttemptStatus == (int)CheckStatus.UNANSWERED)
        {
          item.Answer = null;
          if (markedCount > 0)
          {
            markedCount--;
          }
        }
      }
      if (IsTablet)
      {
        questionCountLabel.Text = markedCount.ToString() + " " + this.Resources.GetString(Resource.String.of) + " " 
          + preUseCheckUserFormItems.Count.ToString() + " " + this.Resources.GetString(Resource.String.items) + " -";
      }

      // Flipped after the loop, so the loop above reads the state left by the previous press.
      IsCheckedAll = !IsCheckedAll;
      if (IsCheckedAll)
      {
        checkCompleteLayout.Visibility = ViewStates.Visible;
        checkInCompleteLayout.Visibility = ViewStates.Gone;

        // After checking all, nothing stays selected, so the answer buttons do nothing until a row
        // is tapped.
        if (selectedPreUseCheckUserFormItem != null)
        {
          selectedPreUseCheckUserFormItem = null;
        }
        selectedIndex = -1;
        if (preusecheckitemsAdapter != null)
        {
          preusecheckitemsAdapter.SetSelectedPosition(selectedIndex);
        }
      }
      else
      {
        checkInCompleteLayout.Visibility = ViewStates.Visible;
        checkCompleteLayout.Visibility = ViewStates.Gone;

        // Unchecking returns the selection to the first unanswered item, or to row 0 if none is
        // left.
        selectedIndex = GetUncheckedIndex();
        if (preUseCheckUserFormItems != null)
        {
          selectedPreUseCheckUserFormItem = preUseCheckUserFormItems[selectedIndex];
        }
        if (preusecheckitemsAdapter != null)
        {
          preusecheckitemsAdapter.SetSelectedPosition(selectedIndex);
        }
      }
      if (preusecheckitemsAdapter != null)
      {
        preusecheckitemsAdapter.NotifyDataSetChanged();
      }
    }

    void logoutButton_Click(object sender, EventArgs e)
    {
      LogoutAlert();
    }

    /// <summary>
    /// Asks for confirmation. Yes logs the user out through GALMEREXSettings and navigates up to
    /// LoginActivity; No just closes the dialog.
    /// </summary>
    private void LogoutAlert()
    {
      var resources = this.Resources;
      String yesText = resources.GetString(Resource.String.yes);
      String noText = resources.GetString(Resource.String.no);
      String message = resources.GetString(Resource.String.users_logout_message);
      String title = resources.GetString(Resource.String.users_logout_title);

      new AlertDialog.Builder(this)
      .SetIcon(Resource.Mipmap.ic_launcher)
      .SetNeutralButton(yesText, (s, ea) =>
      {
        GALMEREXSettings.LogOutUser(SharedPreferences);
        NavUtils.NavigateUpTo(this, new Intent(this, typeof(LoginActivity)));
      })
      .SetNegativeButton(noText, (s, ea) =>
      {
      })
      .SetMessage(message)
      .SetTitle(title)
      .Show();
    }

    /// <summary>
    /// Confirms leaving the check, then navigates up to HomeActivity; the answers given so far stay
    /// on the cached form objects.
    /// </summary>
    void homeButton_Click(object sender, EventArgs e)
    {
      var resources = this.Resources;
      String yesText = resources.GetString(Resource.String.yes);
      String noText = resources.GetString(Resource.String.no);
      String message = resources.GetString(Resource.String.cancel_pre_use_check_message);
      String title = resources.GetString(Resource.String.cancel_pre_use_check_title);

      new AlertDialog.Builder(this)
      .SetIcon(Resource.Mipmap.ic_launcher)
      .SetNeutralButton(yesText, (s, ea) =>
      {
        NavUtils.NavigateUpTo(this, new Intent(this, typeof(HomeActivity)));
      })
      .SetNegativeButton(noText, (s, ea) =>
      {
      })
      .SetMessage(message)
      .SetTitle(title)
      .Show();
    }

    /// <summary>
    /// Switching an item from FAIL to N/A needs confirmation through changeAnswerAlert; any other
    /// current answer is replaced directly.
    /// </summary>
    void naButton_Click(object sender, EventArgs e)
    {
      if (selectedPreUseCheckUserFormItem == null) return;
      if (selectedPreUseCheckUserFormItem.Answer == (int)CheckStatus.FAIL)
      {
        changeAnswerAlert(sender, e, (int)CheckStatus.NODE);
      }
      else
      {
        changeAnswer(sender, e, (int)CheckStatus.NODE);
      }
    }

    public void failButton_Click(object sender, EventArgs e)
    {
      if (selectedPreUseCheckUserFormItem == null) return;
      changeAnswer(sender, e, (int)CheckStatus.FAIL);
    }

    void passButton_Click(object sender, EventArgs e)
    {
      if (selectedPreUseCheckUserFormItem == null) return;
      changeAnswer(sender, e, (int)CheckStatus.PASS);
    }

    /// <summary>
    /// Shows a yes/no dialog. Yes applies passNA through changeAnswer when it is PASS or NODE; No
    /// leaves the answer as it was.
    /// </summary>
    private void changeAnswerAlert(object sender, EventArgs e, int passNA)
    {
      var resources = this.Resources;
      String yesText = resources.GetString(Resource.String.yes);
      String noText = resources.GetString(Resource.String.no);
      String message = resources.GetString(Resource.String.pre_use_change_answer_message);
      String title = resources.GetString(Resource.String.pre_use_change_answer_title);

      new AlertDialog.Builder(this)
      .SetIcon(Resource.Mipmap.ic_launcher)
      .SetPositiveButton(yesText, (s, ea) =>
      {
        if (passNA == (int)CheckStatus.PASS)
        {
          changeAnswer(sender, e, (int)CheckStatus.PASS);
        }
        else if (passNA == (int)CheckStatus.NODE)
        {
          changeAnswer(sender, e, (int)CheckStatus.NODE);
        }
      })
      .SetNegativeButton(noText, (s, ea) =>
      {
        return;
      })
      .SetMessage(message)
      .SetTitle(title)
      .Show();
    }

    /// <summary>
    /// Records changeTo on the selected item and marks it ANSWERED. It then updates the count,
    /// opens a capture screen on FAIL and moves the selection to the next unanswered item. After
    /// that it refreshes the completion panels, scrolls the list and sets the N/A button for the
    /// newly selected item. The caller must ensure selectedPreUseCheckUserFormItem is not null.
    /// </summary>
    private void changeAnswer(object sender, EventArgs e, int? changeTo)
    {
      selectedPreUseCheckUserFormItem.Answer = changeTo;
      selectedPreUseCheckUserFormItem.AttemptStatus = (int)CheckStatus.ANSWERED;

      // Issues are dropped for any answer other than FAIL, so an item changed from fail to pass or
      // N/A keeps no defect details.
      if (changeTo != (int)CheckStatus.FAIL && selectedPreUseCheckUserFormItem.Issues != null)
      {
        selectedPreUseCheckUserFormItem.Issues = null;
      }

      if (markedCount < questionCount)
      {
        markedCount++;
      }
      if (IsTablet)
      {
        questionCountLabel.Text = markedCount.ToString() + " " + this.Resources.GetString(Resource.String.of)
           + " " + preUseCheckUserFormItems.Count.ToString() + " " + this.Resources.GetString(Resource.String.items) + " -";
      }
      // A FAIL on a Vehicle item opens the vehicle drawing screen; a FAIL on any other item opens
      // defect capture. Both pass the item through GlobalCache.
      if (changeTo == (int)CheckStatus.FAIL)
      {
        if (selectedPreUseCheckUserFormItem.Type == (int)PreUseCheckUserFormItemTypeEnum.Vehicle)
        {
          ShowCaptureVehicleActivity(selectedPreUseCheckUserFormItem);
        }
        else
        {
          ShowCaptureDefectActivity(selectedPreUseCheckUserFormItem);
        }
      }
      if (preusecheckitemsAdapter == null)
      {
        preusecheckitemsAdapter = preusecheckitemsListView.Adapter as PreUseCheckItemsAdapter;
      }
      // The selection only advances when a row was selected before this answer. If the
      // first-unanswered lookup lands on an item that is already answered, meaning none is left,
      // selection becomes -1.
      if (preUseCheckUserFormItems != null && selectedIndex >= 0)
      {
        selectedIndex = GetUncheckedIndex();

        if (selectedIndex < preUseCheckUserFormItems.Count)
        {
          selectedPreUseCheckUserFormItem = preUseCheckUserFormItems[selectedIndex];

          if (selectedPreUseCheckUserFormItem.AttemptStatus != (int)CheckStatus.UNANSWERED)
          {
            selectedIndex = -1;
          }
        }
        else
        {
          selectedIndex = -1;
        }
        preusecheckitemsAdapter.SetSelectedPosition(selectedIndex);
      }
      // Must run before the list refresh below, because it may clear
      // selectedPreUseCheckUserFormItem when every item is answered.
      CheckAllMarked();

      if (preusecheckitemsAdapter != null)
      {
        preusecheckitemsAdapter.NotifyDataSetChanged();
      }
      if (preusecheckitemsListView != null)
      {
        // Scrolls so the row above the newly selected one stays in view. Example: selectedIndex 5
        // scrolls to 4, and 0 stays at 0 since -1 is replaced. A selectedIndex of -1 gives -2,
        // which is replaced by -1.
        int offsetIndex = (selectedIndex - 1);
        if (offsetIndex < 0)
        {
          offsetIndex = selectedIndex;
        }
        if (offsetIndex >= questionCount)
        {
          offsetIndex = selectedIndex;
        }
        preusecheckitemsListView.SetSelection((int)offsetIndex);

        // When the next item is the vehicle image, the fail button is pressed for it once (not after
        // a fail, whose defect screen is opening); the flag is lowered so later answers do not.
        if (preusecheckitemsAdapter.isVehicleImage)
        {
          preusecheckitemsAdapter.isVehicleImage = false;
          if (changeTo != (int)CheckStatus.FAIL && offsetIndex != -1)
          {
            failButton.PerformClick();
          }
        }
      }
      // N/A is enabled only for the newly selected item when it allows N/A, or when no item is
      // selected; otherwise it is disabled and shown in the lighter colour.
      if (selectedPreUseCheckUserFormItem != null && !selectedPreUseCheckUserFormItem.NAStatus)
      {
        naButton.Enabled = false;
        naButton.SetBackgroundColor(new Color(160, 200, 250));
      }
      else
      {
        naButton.Enabled = true;
        naButton.SetBackgroundColor(new Color(35, 64, 142));
      }
    }

    /// <summary>
    /// Tapping a row shows the in-progress panel and makes that row's item current. It then toggles
    /// the row's second child layout, which holds the answer area. Expanding selects the row;
    /// collapsing clears the selection so the answer buttons do nothing.
    /// </summary>
    private void preusecheckitemsListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
    {
      checkInCompleteLayout.Visibility = ViewStates.Visible;
      checkCompleteLayout.Visibility = ViewStates.Gone;

      if (preusecheckitemsAdapter != null)
      {
        if (preUseCheckUserFormItems == null || e == null || e.Parent == null)
        {
          return;
        }
        selectedPreUseCheckUserFormItem = preUseCheckUserFormItems[e.Position];
        if (selectedPreUseCheckUserFormItem == null)
        {
          return;
        }

        //Selecting an unanswered Vehicle Survey auto starts a fail check
        if (selectedPreUseCheckUserFormItem.Type == (int)PreUseCheckUserFormItemTypeEnum.Vehicle)
        {
          // An unanswered vehicle item is failed at once, which opens the vehicle drawing screen
          // through changeAnswer. The expand/collapse step below still runs afterwards and resets
          // selectedIndex from e.Position.
          if (!selectedPreUseCheckUserFormItem.Answer.HasValue)
          {
            failButton_Click(sender, e);
          }
        }

        LinearLayout ll = e.View as LinearLayout;
        LinearLayout llToBeExpanded = null;
        if (ll != null)
        {
          llToBeExpanded = ll.GetChildAt(1) as LinearLayout;
        }
        if (llToBeExpanded != null)
        {
          if (llToBeExpanded.Visibility == ViewStates.Gone)
          {
            llToBeExpanded.Visibility = ViewStates.Visible;
            preusecheckitemsAdapter.SetSelectedPosition(e.Position);
            selectedIndex = e.Position;
          }
          else
          {
            llToBeExpanded.Visibility = ViewStates.Gone;
            preusecheckitemsAdapter.SetSelectedPosition(-1);
            selectedPreUseCheckUserFormItem = null;
            selectedIndex = -1;
          }
        }
        preusecheckitemsAdapter.NotifyDataSetChanged();
      }
      if (selectedPreUseCheckUserFormItem != null && !selectedPreUseCheckUserFormItem.NAStatus)
      {
        naButton.Enabled = false;
        naButton.SetBackgroundColor(new Color(160, 200, 250));
      }
      else
      {
        naButton.Enabled = true;
        naButton.SetBackgroundColor(new Color(35, 64, 142));
      }
    }

    /// <summary>
    /// The form counts as complete only when the list exists, is non-empty and every item has a
    /// non-null Answer. An empty or missing list keeps the in-progress panel.
    /// </summary>
    private void CheckAllMarked()
    {
      bool AllAnswered = true;
      if (preUseCheckUserFormItems == null)
      {
        AllAnswered = false;
      }
      else
      {
        if (preUseCheckUserFormItems.Count <= 0)
        {
          AllAnswered = false;
        }
        else
        {
          foreach (PreUseCheckUserFormItem item in preUseCheckUserFormItems)
          {
            if (item.Answer == null)
            {
              AllAnswered = false;
              break;
            }
          }
        }
      }

      if (AllAnswered == true)
      {
        checkCompleteLayout.Visibility = ViewStates.Visible;
        checkInCompleteLayout.Visibility = ViewStates.Gone;

        // Clearing the selection on completion stops the answer buttons from changing an item
        // until a row is tapped again.
        if (selectedPreUseCheckUserFormItem != null)
        {
          selectedPreUseCheckUserFormItem = null;
        }
      }
      else
      {
        checkInCompleteLayout.Visibility = ViewStates.Visible;
        checkCompleteLayout.Visibility = ViewStates.Gone;
      }
    }

    /// <summary>
    /// Looks up any item already registered inside a try, so an exception there is only logged. It
    /// then registers this item in GlobalCache and starts defect capture.
    /// </summary>
    public void ShowCaptureDefectActivity(PreUseCheckUserFormItem preUseCheckUserFormItem)
    {
      try
      {
        _ = GlobalCache.Resolve<PreUseCheckUserFormItem>();
      }
      catch (Exception ex)
      {
        ObviLio.Utilities.ConsoleWriter.WriteException(ex);
      }
      GlobalCache.Register<PreUseCheckUserFormItem>(preUseCheckUserFormItem);
      var intent = new Intent(this, typeof(CaptureDefectActivity));
      this.StartActivity(intent);
    }

    /// <summary>
    /// Same cache hand-off as ShowCaptureDefectActivity, but it starts the vehicle drawing screen.
    /// </summary>
    public void ShowCaptureVehicleActivity(PreUseCheckUserFormItem preUseCheckUserFormItem)
    {
      try
      {
        _ = GlobalCache.Resolve<PreUseCheckUserFormItem>();
      }
      catch (Exception ex)
      {
        ObviLio.Utilities.ConsoleWriter.WriteException(ex);
      }
      GlobalCache.Register<PreUseCheckUserFormItem>(preUseCheckUserFormItem);
      var intent = new Intent(this, typeof(VehicleDrawingActivity));
      this.StartActivity(intent);
    }

    /// <summary>
    /// Continues only when the adapter confirms all answers. It saves the item values to the cache,
    /// and the form takes the stored location when location use is allowed (default true) and not
    /// cancelled. Any exception in that step is ignored so the mileage screen still opens.
    /// </summary>
    public void ContinueButtonOnClick(object sender, EventArgs e)
    {
      if (preusecheckitemsAdapter.CheckAllAnswers())
      {
        preusecheckitemsAdapter.SaveItemsValuesToCache();

        try
        {
          if (preUseCheckUserForm == null)
          {
            preUseCheckUserForm = GlobalCache.Resolve<PreUseCheckUserForm>();
          }

          if (preUseCheckUserForm != null
            && SharedPreferences != null
            && SharedPreferences.GetBoolean("PREF_LOCATION_ALLOWED", true)
            && !ObviLio.Utilities.ObviLioSettings.IsLocationCancelled)
          {
            var checkLat = SharedPreferences.GetFloat("PREF_LOCATION_LAT", 0);
            var checkLon = SharedPreferences.GetFloat("PREF_LOCATION_LONG", 0);
            // A latitude or longitude of exactly 0 is treated as no stored fix, so the form's
            // coordinates are left untouched.
            if (checkLat != 0 && checkLon != 0)
            {
              preUseCheckUserForm.Latitude = checkLat;
              preUseCheckUserForm.Longitude = checkLon;
            }
          }
        }
        catch (Exception)
        {
        }

        var intent = new Intent(this.BaseContext, typeof(CaptureVehicleMileageActivity));
        // The title text is passed as an extra to the mileage screen.
        intent.PutExtra("Title", "Capture Mileage");
        this.StartActivity(intent);
      }
      else
      {
        // With answers missing, a single-button dialog explains that every item must be checked,
        // and the screen stays as it is.
        var resources = this.Resources;
        String proceedText = resources.GetString(Resource.String.proceed);
        String message = resources.GetString(Resource.String.all_items_must_be_checked_message);
        String title = resources.GetString(Resource.String.all_items_must_be_checked_title);

        new AlertDialog.Builder(this)
        .SetIcon(Resource.Mipmap.ic_launcher)
        .SetNeutralButton(proceedText, (s, ea) =>
        {
          return;
        })
        .SetMessage(message)
        .SetTitle(title)
        .Show();
      }
    }

    /// <summary>
    /// Each time the screen returns to the foreground, location setup runs and the login check runs
    /// off the UI thread. A logged-out user is sent to LoginActivity; otherwise IsTablet is read
    /// and the rows and completion panels are recomputed.
    /// </summary>
    protected async override void OnResume()
    {
      base.OnResume();

      InitializeLocationManager(1000, true);

      var loggedin = await Task.Factory.StartNew(() =>
      {
        return GALMEREXSettings.IsUserLoggedIn(SharedPreferences);
      });

      // loggedin is the task returned by IsUserLoggedIn; it is awaited, so the UI thread does
      // not wait for it.
      if (!await loggedin == true)
      {
        NavUtils.NavigateUpTo(this, new Intent(this, typeof(LoginActivity)));
      }
      else
      {
        IsTablet = this.Resources.GetBoolean(Resource.Boolean.isToolbarHidden);
        if (preusecheckitemsAdapter != null)
        {
          preusecheckitemsAdapter.NotifyDataSetChanged();
        }

        CheckAllMarked();
      }
    }

    protected override void OnPause()
    {
      base.OnPause();
    }

    /// <summary>
    /// On touch down, asks the list's grandparent view not to intercept touch events so the list
    /// keeps the gesture while scrolling, and releases that on touch up. The event is always passed
    /// to the list itself, and true marks it handled.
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
        default:
          break;
      }
      v.OnTouchEvent(e);
      return true;
    }

    /// <summary>
    /// Back only leaves the screen after the user confirms the cancel dialog; No keeps the check
    /// open.
    /// </summary>
    public override void OnBackPressed()
    {
      var resources = this.Resources;
      String yesText = resources.GetString(Resource.String.yes);
      String noText = resources.GetString(Resource.String.no);
      String message = resources.GetString(Resource.String.cancel_pre_use_check_message1);
      String title = resources.GetString(Resource.String.cancel_pre_use_check_title);

      new AlertDialog.Builder(this)
      .SetIcon(Resource.Mipmap.ic_launcher)
      .SetNeutralButton(yesText, (s, ea) =>
      {
        base.OnBackPressed();
      })
      .SetNegativeButton(noText, (s, ea) =>
      {
      })
      .SetMessage(message)
      .SetTitle(title)
      .Show();
    }
  }
}
