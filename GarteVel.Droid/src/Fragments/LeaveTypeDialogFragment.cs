/*
 * Presents leave types in a searchable dialog and reports the one picked through AddLeaveTypeData.
 * A caller builds it with NewInstace and assigns the callback before showing it. OnCreateView
 * looks up the views, creates a CreateLeaveViewModel and starts Init, which awaits GetLeaveType,
 * hides the loader and calls BindData. BindData narrows FilterLeaveTypes to the search text and
 * shows the list through a single adapter, or the empty panel when nothing matches; typing reruns
 * it. A pick arrives in AddLeaveType, which closes the dialog and forwards the item.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter;
using GarteVel.Models;
using GarteVel.ViewModels;
using System;

namespace GarteVel.Droid.Fragments
{
    public class LeaveTypeDialogFragment : DialogFragment
    {
        #region Variables
        TextView txtOrderLineCancel;
        LinearLayout lnrPopupEmpty;
        EditText edtSearch;
        ImageView imgSearchCancel;
        RelativeLayout rltLoader;
        /// <summary>
        /// Called with the chosen leave type by AddLeaveType; if still null when the view is
        /// created, the dialog dismisses itself.
        /// </summary>
        public System.Action<BaseTitleModel> AddLeaveTypeData;
        ListView lstLeaveTypes;
        /// <summary>
        /// Built lazily on the first non-empty BindData result, then refreshed with UpdateItem
        /// instead of being replaced.
        /// </summary>
        LeaveTypeDialogAdapter leaveTypesDialogAdapter;
        /// <summary>
        /// New instance per OnCreateView; it owns the loaded leave types and the FilterLeaveTypes
        /// list the UI shows.
        /// </summary>
        public CreateLeaveViewModel _createLeaveViewModel;
        /// <summary>
        /// Written into SelectLeaveId each time BindData runs, ahead of filtering.
        /// </summary>
        private int _leaveTypeId;
        #endregion
        /// <summary>
        /// The id is kept only in this instance field, not in a Bundle, so a fragment the system
        /// recreates after a configuration change starts with it at zero and closes itself.
        /// </summary>
        public static LeaveTypeDialogFragment NewInstace(int leaveTypeId)
        {
            var dialogFragment = new LeaveTypeDialogFragment { _leaveTypeId = leaveTypeId };
            return dialogFragment;
        }
        #region Override Methods
        public override void OnStart()
        {
            base.OnStart();
            // The window exists by OnStart, so the size is set here: match parent in width, wrap
            // content in height.
            Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            Color backgroundColor = new Color();
            // Alpha 0 on an otherwise zero Color yields a transparent background.
            backgroundColor.A = 0;
            ColorDrawable colorDrawable = new ColorDrawable(backgroundColor);
            // Insetting the transparent drawable by 20 pixels per side keeps the content away from
            // the screen edges.
            InsetDrawable insetDrawable = new InsetDrawable(colorDrawable, 20);
            Dialog.Window.SetBackgroundDrawable(insetDrawable);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(2131427463, container, false);
            try
            {
                // A recreated dialog has lost its AddLeaveTypeData callback, so it closes itself.
                if (AddLeaveTypeData == null) Dismiss();
                // Dismiss only schedules closing; the lookups and Init below still run.
                TextView titleTxt = view.FindViewById<TextView>(2131231853);
                txtOrderLineCancel = view.FindViewById<TextView>(2131232007);
                RelativeLayout titleLayout = view.FindViewById<RelativeLayout>(2131231585);
                lnrPopupEmpty = view.FindViewById<LinearLayout>(2131231297);
                edtSearch = view.FindViewById<EditText>(2131230946);
                imgSearchCancel = view.FindViewById<ImageView>(2131231122);
                RelativeLayout rltSearch = view.FindViewById<RelativeLayout>(2131231543);
                lstLeaveTypes = view.FindViewById<ListView>(2131231363);
                rltLoader = view.FindViewById<RelativeLayout>(2131231544);
                // The loader is shown and the empty panel hidden until the load completes, so no
                // empty state appears too early.
                rltLoader.Visibility = ViewStates.Visible;
                lnrPopupEmpty.Visibility = ViewStates.Gone;
                TextView txtNodata = view.FindViewById<TextView>(2131231884);
                txtNodata.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtNodata.Text = Resources.GetString(2131624088);
                ProgressBar progressbar = view.FindViewById<ProgressBar>(2131231410);
                // Tints the indeterminate spinner with the top-bar colour using Multiply.
                progressbar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);
                _createLeaveViewModel = new CreateLeaveViewModel();
                titleTxt.Text = LocalizeStrings.LocalizationResources.LeaveType;
                edtSearch.Hint = Resources.GetString(2131624517);
                edtSearch.SetTypeface(FontFactory.GetRobotoMedium(Activity), TypefaceStyle.Normal);
                // Async void call: it returns at the first await and the view is returned before
                // the leave types arrive.
                Init();
            }
            catch (Exception ex)
            {
                // An exception in setup is logged and swallowed, and the partly set up view is
                // still returned.
                ex.LogException();
            }
            return view;
        }

        public override void OnResume()
        {
            try
            {
                base.OnResume();
                // Subscribed on resume and unsubscribed in OnPause, which keeps each handler
                // attached once and silent while the dialog is paused.
                edtSearch.TextChanged += EdtSearch_TextChanged;
                txtOrderLineCancel.Click += TxtOrderLineCancel_Click;
                imgSearchCancel.Click += ImgSearchCancel_Click;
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
                txtOrderLineCancel.Click -= TxtOrderLineCancel_Click;
                imgSearchCancel.Click -= ImgSearchCancel_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion
        #region Methods

        /// <summary>
        /// After the await, execution continues on the UI thread, so views can be changed here.
        /// Either way the loader is hidden, but only a successful GetLeaveType leads to BindData;
        /// after a failure the list and empty panel keep their initial state.
        /// </summary>
        private async void Init()
        {
            try
            {
                await _createLeaveViewModel.GetLeaveType();
                rltLoader.Visibility = ViewStates.Gone;
                BindData();
            }
            catch (Exception ex)
            {
                rltLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }
        /// <summary>
        /// With text in the box a tap only clears it; that raises TextChanged, which shows the icon
        /// again and rebinds the full list. A tap on the already empty box hides the keyboard and
        /// the icon.
        /// </summary>
        private void ImgSearchCancel_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(edtSearch.Text))
                {
                    Utils.HideKeyboard(edtSearch);
                    imgSearchCancel.Visibility = ViewStates.Gone;
                }
                else
                {
                    edtSearch.Text = string.Empty;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Fires on any edit, clearing included, so the icon becomes visible and the list is
        /// refiltered each time.
        /// </summary>
        private void EdtSearch_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            try
            {
                imgSearchCancel.Visibility = ViewStates.Visible;
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Filters leave types by the current search text and switches between list and empty
        /// panel. For example, text that matches nothing makes FilterLeaveTypes.Count 0, hiding the
        /// list and showing the panel; the adapter's old items remain until a later match updates
        /// them.
        /// </summary>
        private void BindData()
        {
            try
            {
                // Assigned on every pass so the view model has the id before FilterData runs.
                _createLeaveViewModel.SelectLeaveId = _leaveTypeId;
                _createLeaveViewModel.FilterData(edtSearch.Text);
                if (_createLeaveViewModel.FilterLeaveTypes.Count > 0)
                {
                    lnrPopupEmpty.Visibility = ViewStates.Gone;
                    lstLeaveTypes.Visibility = ViewStates.Visible;
                    if (leaveTypesDialogAdapter == null)
                    {
                        // The adapter receives this fragment along with the filtered leave types.
                        leaveTypesDialogAdapter = new LeaveTypeDialogAdapter(Activity, _createLeaveViewModel.FilterLeaveTypes, this);
                        lstLeaveTypes.Adapter = leaveTypesDialogAdapter;
                    }
                    else
                    {
                        leaveTypesDialogAdapter.UpdateItem(_createLeaveViewModel.FilterLeaveTypes, this);
                    }
                }
                else
                {
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    lstLeaveTypes.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The dialog is dismissed first and the callback invoked afterwards; a null callback is
        /// skipped.
        /// </summary>
        public void AddLeaveType(BaseTitleModel addLeaveType)
        {
            try
            {
                Dialog.Dismiss();
                AddLeaveTypeData?.Invoke(addLeaveType);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Closes the dialog without calling AddLeaveTypeData, so no leave type is reported.
        /// </summary>
        private void TxtOrderLineCancel_Click(object sender, EventArgs e)
        {
            try
            {
                Dialog.Dismiss();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        #endregion
    }
}
