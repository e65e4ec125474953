/*
 * Shows a full-width searchable reminder list on which several reminders can be chosen, and hands
 * the chosen list back through AddReminderData when Done is tapped. The starting selection arrives
 * serialized under the "Reminders" key of Arguments and is deserialized into _lstAddReminder in
 * OnCreateView. Init loads reminders through a new CreateMeetingModel. BindData hands the
 * selection list to the view model before filtering by the search text, and it reuses one adapter
 * across calls. AddReminder and RemoveReminder change that list and rebind; Cancel closes without
 * reporting anything.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter;
using GarteVel.Models;
using Android.Text;
using Android.Graphics.Drawables;
using Android.Graphics;
using System.Collections.Generic;
using GarteVel.LocalizeStrings;

namespace GarteVel.Droid.Fragments
{
    public class ReminderDialogFragment : DialogFragment
    {
        #region UI Events
        private TextView txtProjectTaxCancel;
        private TextView txtDone;
        private LinearLayout lnrPopupEmpty;
        private EditText edtSearch;
        private RelativeLayout rltLoader;
        private ListView lstReminder;
        private ImageView imgSearchCancel;
        /// <summary>
        /// Invoked only from TxtDone_Click, with _lstAddReminder itself; ?. skips it when it is
        /// unset.
        /// </summary>
        public Action<List<ReminderModel>> AddReminderData;
        #endregion

        #region Private Variable
        private ReminderDialogAdapter reminderDialogAdapter;
        private GarteVel.ViewModels.CreateMeetingModel _createMeetingViewModel;
        /// <summary>
        /// The working selection: filled from Arguments, edited by AddReminder and RemoveReminder,
        /// and assigned to the view model on each BindData, so the view model holds the same list
        /// instance that those edits change.
        /// </summary>
        private List<ReminderModel> _lstAddReminder;
        #endregion

        #region Overriden Methods
        /// <summary>
        /// The bundle goes into Arguments, which Android keeps when it recreates the fragment, so
        /// the starting selection survives recreation; AddReminderData, a plain field, does not.
        /// </summary>
        public static ReminderDialogFragment NewInstace(Bundle bundle)
        {
            return new ReminderDialogFragment()
            {
                Arguments = bundle
            };
        }

        /// <summary>
        /// Full width, height wrapping the content, and a transparent background inset 20 pixels on
        /// each side so the window does not touch the screen edges.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
            //change dialog fragment size as per the requirement

            //100 percent window size width
            Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            ColorDrawable drawable = new ColorDrawable(Color.Transparent);
            InsetDrawable insetDrawable = new InsetDrawable(drawable, 20);
            Dialog.Window.SetBackgroundDrawable(insetDrawable);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.layout_list_dialog_search_with_text, container, false);
            try
            {
                var txtTitle = view.FindViewById<TextView>(Resource.Id.LblPopuTitle);

                RelativeLayout rltMainView = view.FindViewById<RelativeLayout>(Resource.Id.RltMain);

                lnrPopupEmpty = view.FindViewById<LinearLayout>(Resource.Id.LnrPopuEmpty);
                edtSearch = view.FindViewById<EditText>(Resource.Id.edt_search);
                imgSearchCancel = view.FindViewById<ImageView>(Resource.Id.img_cancel);
                RelativeLayout rlt_popuEmpty = view.FindViewById<RelativeLayout>(Resource.Id.RltPopuEmpty);
                lstReminder = view.FindViewById<ListView>(Resource.Id.LstPopuList);
                rltLoader = view.FindViewById<RelativeLayout>(Resource.Id.RltLoader);
                txtDone = view.FindViewById<TextView>(Resource.Id.txt_done);
                txtProjectTaxCancel = view.FindViewById<TextView>(Resource.Id.txt_cancel);

                var lblSearchEmpty = view.FindViewById<TextView>(Resource.Id.LblPopuSearchEmpty);
                lblSearchEmpty.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                lblSearchEmpty.Text = Resources.GetString(Resource.String.err_no_search_item);

                ProgressBar progressbar = view.FindViewById<ProgressBar>(Resource.Id.id_progressbar);
                progressbar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, Android.Graphics.PorterDuff.Mode.Multiply);

                // Starts in the loading state; Init hides the loader on every path.
                rltLoader.Visibility = ViewStates.Visible;
                lnrPopupEmpty.Visibility = ViewStates.Gone;

                // Done is tinted with the same navigation colour applied to the progress spinner.
                txtDone.SetTextColor(Utils.TopNavBackgroundColor);

                _createMeetingViewModel = new GarteVel.ViewModels.CreateMeetingModel();
                txtTitle.Text = Resources.GetString(Resource.String.txt_remainder);
                edtSearch.Hint = Resources.GetString(Resource.String.txt_search);
                edtSearch.SetTypeface(FontFactory.GetRobotoMedium(Activity), TypefaceStyle.Normal);

                // Overrides the no-results text set above, so the empty panel reads
                // err_no_reminder both for no matches and for the offline case in Init.
                lblSearchEmpty.Text = Resources.GetString(Resource.String.err_no_reminder);

                // Without Arguments, _lstAddReminder stays null, and AddReminder and RemoveReminder
                // then throw into their catch blocks.
                if (Arguments != null)
                    _lstAddReminder = Arguments.GetString("Reminders").Deserialize<List<ReminderModel>>();

                // Init is async void and not awaited, so the view is returned while reminders may
                // still be loading.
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
                // Each handler is added on resume and removed on pause, keeping one subscription
                // per visible period; without the removals, Done would fire AddReminderData more
                // than once after a pause and resume.
                txtDone.Click += TxtDone_Click;
                imgSearchCancel.Click += ImgSearchCancel_Click;
                edtSearch.TextChanged += EdtSearch_TextChanged;
                txtProjectTaxCancel.Click += TxtProjectTaxCancel_Click;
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
                txtDone.Click -= TxtDone_Click;
                imgSearchCancel.Click -= ImgSearchCancel_Click;
                edtSearch.TextChanged -= EdtSearch_TextChanged;
                txtProjectTaxCancel.Click -= TxtProjectTaxCancel_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// With no network, Init hides the loader, shows the empty message and returns before
        /// loading. Cached reminders are shown at once and then refreshed in the background, but
        /// that refresh is not rebound. With no cache, the list is bound only after the load.
        /// </summary>
        private async void Init()
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    rltLoader.Visibility = ViewStates.Gone;
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    return;
                }

                // ?. yields null when ReminderItems is null, and null > 0 is false, so a null list
                // takes the else branch just as an empty one does.
                if (_createMeetingViewModel.ReminderItems?.Count > 0)
                {
                    rltLoader.Visibility = ViewStates.Gone;
                    BindData();
                    await _createMeetingViewModel.LoadReminderApiAsync();
                }
                else
                {
                    await _createMeetingViewModel.LoadReminderApiAsync();
                    rltLoader.Visibility = ViewStates.Gone;
                    BindData();
                }
            }
            catch (Exception ex)
            {
                // A failed load only hides the loader; it does not show the empty panel.
                rltLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        private void EdtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Fires on every edit, including the clear made by the cancel icon, so the icon
                // stays visible after clearing.
                imgSearchCancel.Visibility = ViewStates.Visible;
                BindData();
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
                // First tap with text empties the field, which triggers TextChanged and a full
                // rebind; a tap on an empty field hides the keyboard and the icon.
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

        private void BindData()
        {
            try
            {
                // Reassigned on every bind, so the view model holds the current _lstAddReminder,
                // including edits from AddReminder or RemoveReminder.
                _createMeetingViewModel.SelecteReminderIds = _lstAddReminder;
                _createMeetingViewModel.FilterReminderData(edtSearch.Text);
                if (_createMeetingViewModel.ReminderFiltertems.Count > 0)
                {
                    lnrPopupEmpty.Visibility = ViewStates.Gone;
                    lstReminder.Visibility = ViewStates.Visible;
                    // The adapter is built once, on the first bind with items; later binds pass
                    // the new filtered list and this fragment through UpdateItem.
                    if (reminderDialogAdapter == null)
                    {
                        reminderDialogAdapter = new ReminderDialogAdapter(Activity, _createMeetingViewModel.ReminderFiltertems, this);
                        lstReminder.Adapter = reminderDialogAdapter;
                    }
                    else
                    {
                        reminderDialogAdapter.UpdateItem(_createMeetingViewModel.ReminderFiltertems, this);
                    }
                }
                else
                {
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    lstReminder.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Appends without checking for an existing entry, so adding the same reminder twice leaves
        /// two entries with that Id; the list is then rebound to show the change.
        /// </summary>
        public void AddReminder(ReminderModel addReminder)
        {
            try
            {
                _lstAddReminder.Add(addReminder);
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void RemoveReminder(ReminderModel removeReminder)
        {
            try
            {
                // Matches by Id rather than by reference and removes only the first match; for
                // example, with Ids [3, 5, 3], removing Id 3 leaves [5, 3]. With no match,
                // FindIndex returns -1 and nothing is removed, but the list is still rebound.
                var indexDelete = _lstAddReminder.FindIndex(x => x.Id.Equals(removeReminder.Id));
                if (indexDelete != -1)
                    _lstAddReminder.RemoveAt(indexDelete);

                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Dismisses before invoking AddReminderData; the callback receives the edited list, or
        /// null if there were no Arguments.
        /// </summary>
        public void TxtDone_Click(object sender, EventArgs e)
        {
            try
            {
                Dialog.Dismiss();
                AddReminderData?.Invoke(_lstAddReminder);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Closes without invoking AddReminderData, so the additions and removals made in the
        /// dialog are not handed back.
        /// </summary>
        private void TxtProjectTaxCancel_Click (object sender, EventArgs e)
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
