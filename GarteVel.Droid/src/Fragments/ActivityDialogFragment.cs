/*
 * Shows a searchable dialog list of activities and returns the picked UserSearchModel through the
 * AddActivityData callback. OnCreateView looks up the views, creates a ScheduleViewModel and
 * starts Init, which awaits GetActivityList. GetActivityList picks a cached ResIdModel id by model
 * name, loads the activities for it, hides the loader and calls BindData. BindData filters by the
 * current search text and then either fills or refreshes an adapter that is given this fragment,
 * or shows the empty panel; every text change runs it again. Event handlers are attached in
 * OnResume and detached in OnPause, and AddActivity closes the dialog before invoking the
 * callback.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using GarteVel.Droid.Adapter;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.ViewModels;
using Fragment = Android.Support.V4.App.Fragment;
using DialogFragment = Android.Support.V4.App.DialogFragment;

namespace GarteVel.Droid.Fragments
{
    public class ActivityDialogFragment : DialogFragment
    {
        private TextView txtProjectDialogCancel;
        private LinearLayout lnrPopupEmpty;
        private ImageView imgSearchCancel;
        private EditText edtSearch;
        private RelativeLayout rltLoader;
        private ListView lstActivity;
        /// <summary>
        /// Set by the caller after NewInstace; AddActivity calls it with the picked item, and
        /// OnCreateView dismisses the dialog when it is still null.
        /// </summary>
        public Action<UserSearchModel> AddActivityData;
        private ActivityDialogAdapter activitydialogadapter;
        /// <summary>
        /// Created anew in each OnCreateView; it holds the loaded activities and the filtered
        /// ActivityFiltertems list that BindData binds.
        /// </summary>
        private ScheduleViewModel _scheduleViewModel;
        /// <summary>
        /// Selects the model name for the lookup in GetActivityList; if both flags are true the
        /// quotation flag wins, and with neither set the "crm.lead" entry is used.
        /// </summary>
        private bool _isFromQuotation;
        private bool _isFromInvoice;
        /// <summary>
        /// Handed to the view model as SelectActivityId before each filter; 0 when the caller
        /// passes none.
        /// </summary>
        private int _activityId;
        /// <summary>
        /// Stores the options straight in fields rather than in an arguments Bundle, so a fragment
        /// the system recreates starts with false, false and 0.
        /// </summary>
        public static ActivityDialogFragment NewInstace(bool isFromQuotation = false, bool isFromInvoice = false, int activityId = 0)
        {
            return new ActivityDialogFragment
            {
                _isFromQuotation = isFromQuotation,
                _isFromInvoice = isFromInvoice,
                _activityId = activityId
            };
        }

        public override void OnStart()
        {
            base.OnStart();
            //the following provides the dialog with more space
            Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent,ViewGroup.LayoutParams.WrapContent);
            // A transparent fill inset by 20 pixels on every side, so the full-width window keeps
            // a 20-pixel margin around the layout.
            ColorDrawable back = new ColorDrawable(Color.Transparent);
            InsetDrawable inset = new InsetDrawable(back,20);
            Dialog.Window.SetBackgroundDrawable(inset);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the DialogFragment adds the returned view to its
            // dialog itself.
            var view = inflater.Inflate(Resource.Layout.activity_dialog,container,false);
            // A failure in any lookup below is logged, and the partly set-up view is still
            // returned.
            try
            {
                // A recreated dialog has lost its AddActivityData callback, so it closes itself.
                if (AddActivityData == null) Dismiss();
                var txtDialogTitle = view.FindViewById<TextView>(Resource.Id.txtProjectDialogTitle);
                txtProjectDialogCancel = view.FindViewById<TextView>(Resource.Id.txtProjectDialogCancel);
                var lnrMain = view.FindViewById<RelativeLayout>(Resource.Id.lnrProjectDialogMain);
                lnrPopupEmpty = view.FindViewById<LinearLayout>(Resource.Id.lnrPopupEmpty);
                edtSearch = view.FindViewById<EditText>(Resource.Id.edtSearch);
                imgSearchCancel = view.FindViewById<ImageView>(Resource.Id.imgSearchCancel);
                var rltSearch = view.FindViewById<RelativeLayout>(Resource.Id.rltSearch);
                lstActivity = view.FindViewById<ListView>(Resource.Id.lstProject);
                rltLoader = view.FindViewById<RelativeLayout>(Resource.Id.rltLoader);
                var txtEmpty = view.FindViewById<TextView>(Resource.Id.txtEmpty);
                txtEmpty.SetTypeface(FontFactory.GetRobotoMedium(Activity), TypefaceStyle.Normal);
                txtEmpty.Text = Resources.GetString(Resource.String.no_activities);
                var progressBarLoader = view.FindViewById<ProgressBar>(Resource.Id.progress_bar);
                // Tints the spinner with the top navigation colour by multiplying it into the
                // drawable's pixels.
                progressBarLoader.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);
                // The loader shows from creation until GetActivityList finishes.
                rltLoader.Visibility = ViewStates.Visible;
                _scheduleViewModel = new ScheduleViewModel();
                txtDialogTitle.Text = LocalizationResources.Activity;
                edtSearch.Hint = Resources.GetString(Resource.String.edt_hint_Search);
                edtSearch.SetTypeface(FontFactory.GetRobotoMedium(Activity), TypefaceStyle.Normal);
                // Init is async void and not awaited, so OnCreateView returns while the list is
                // still loading.
                Init();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return view;
        }

        public override void OnResume()
        {
            try
            {
                base.OnResume();
                // Subscribing here and unsubscribing in OnPause keeps one handler of each kind
                // while the dialog is resumed, however often it pauses and resumes.
                edtSearch.TextChanged += EdtSearch_TextChanged;
                imgSearchCancel.Click += ImgSearchCancel_Click;
                txtProjectDialogCancel.Click+= TxtProjectDialogCancel_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        
        public override void OnPause()
        {
            try
            {
                base.OnPause();
                edtSearch.TextChanged -= EdtSearch_TextChanged;
                imgSearchCancel.Click -= ImgSearchCancel_Click;
                txtProjectDialogCancel.Click -= TxtProjectDialogCancel_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private async void Init()
        {
            try
            {
                await GetActivityList(); 
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void ImgSearchCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // Two-step clear: when there is text, a tap empties the box, which fires
                // TextChanged and refilters with an empty string; when the box is already empty,
                // the next tap hides the keyboard and the icon.
                if (string.IsNullOrEmpty(edtSearch.Text))
                {
                    Utils.HideKeyboard(edtSearch);
                    imgSearchCancel.Visibility = ViewStates.Gone;
                }
                else
                    edtSearch.Text = string.Empty;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void EdtSearch_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            try
            {
                // Any change, including clearing to empty, shows the cancel icon; only
                // ImgSearchCancel_Click hides it.
                imgSearchCancel.Visibility = ViewStates.Visible;
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private async System.Threading.Tasks.Task GetActivityList()
        {
            try
            {
                // Without a network nothing is loaded; the loader is hidden and the empty message
                // shown.
                if (!Utils.IsNetworkAvailable)
                {
                    rltLoader.Visibility = ViewStates.Gone;
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    return;
                }

                // All cached ResIdModel entries; the one whose Model matches the chosen name
                // supplies the id passed to the load.
                var lstMenu = DataManager<ResIdModel>.Instance.GetAll();
                // Example: opened with isFromInvoice true and isFromQuotation false, the Id of the
                // "account.invoice" entry is loaded.
                await _scheduleViewModel.LoadActivityApiAsync(_isFromQuotation ? lstMenu.FirstOrDefault(x => x.Model.Equals("sale.order")).Id : _isFromInvoice ?
                    lstMenu.FirstOrDefault(x => x.Model.Equals("account.invoice")).Id : lstMenu.FirstOrDefault(x => x.Model.Equals("crm.lead")).Id);
                // Reached only after the load completes; an exception jumps to the catch and skips
                // BindData.
                rltLoader.Visibility = ViewStates.Gone;
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void BindData()
        {
            try
            {
                // Set again on every bind, so the view model has the preselected id each time
                // FilterActivityData rebuilds the filtered list.
                _scheduleViewModel.SelectActivityId = _activityId;
                _scheduleViewModel.FilterActivityData(edtSearch.Text);
                if (_scheduleViewModel.ActivityFiltertems.Count > 0)
                {
                    lnrPopupEmpty.Visibility = ViewStates.Gone;
                    lstActivity.Visibility = ViewStates.Visible;
                    // The adapter is built once, on the first non-empty result; later binds hand
                    // it the new filtered list through UpdateItem instead of replacing it.
                    if (activitydialogadapter == null)
                    {
                        activitydialogadapter = new ActivityDialogAdapter(Activity, _scheduleViewModel.ActivityFiltertems, this);
                        lstActivity.Adapter = activitydialogadapter;
                    }
                    else
                        activitydialogadapter.UpdateItem(_scheduleViewModel.ActivityFiltertems, this);
                }
                else
                {
                    // No matches: the list is hidden and the empty panel with the no-activities
                    // text is shown, while the existing adapter is kept for the next non-empty
                    // result.
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    lstActivity.Visibility = ViewStates.Gone;
                }
            }

            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void AddActivity(UserSearchModel addActivity)
        {
            try
            {
                // The dialog closes before the callback runs; with no callback set, picking just
                // closes it.
                Dialog.Dismiss();
                AddActivityData?.Invoke(addActivity);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void TxtProjectDialogCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // Closes the dialog without invoking AddActivityData.
                Dialog.Dismiss();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
