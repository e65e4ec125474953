/*
 * Shows a searchable list of attendees for a meeting and keeps track of which ones are selected.
 * OnCreateView finds the views, shows the loader and reads the current selection from the
 * "Attendees" argument. It then starts Init, which loads attendees through CreateMeetingModel.
 * BindData is the single place that rebuilds the visible list, from the search text and the
 * selection. Typing, the clear icon, AddAttendee and RemoveAttendee all lead back into BindData.
 * Handlers are attached in OnResume and detached in OnPause.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter.Meeting;
using GarteVel.Droid.Helper;
using GarteVel.Models;
using GarteVel.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GarteVel.Droid.Fragments.Meeting
{
    public class AttendeesDialogFragment : BaseFragment
    {
        LinearLayout lnrPopupEmpty;
        EditText edtSearch;
        RelativeLayout rltLoader;

        ListView lstAttendees;

        AttendeesDialogAdapter attendeesDialogAdapter;

        CreateMeetingModel _createMeetingModel;

        ImageView imgSearchCancel;

        public Action<List<AllAttendeesModel>> AddTaxesData;
        /// <summary>
        /// The selection list is filled only from the "Attendees" argument, so it stays null when
        /// the fragment has no arguments.
        /// </summary>
        public List<AllAttendeesModel> _lstAddAttendees;

        /// <summary>
        /// OnCreateView expects the bundle to carry an "Attendees" string that deserializes to the
        /// selection list.
        /// </summary>
        public static AttendeesDialogFragment NewInstace(Bundle bundle)
        {
            var fragment = new AttendeesDialogFragment() { Arguments = bundle };
            return fragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.attendeesdialog, container, false);
            try
            {
                var txtHeading = view.FindViewById<TextView>(Resource.Id.txtHeading);
                var lnrHeader = view.FindViewById<LinearLayout>(Resource.Id.lnrHeader);
                lnrPopupEmpty = view.FindViewById<LinearLayout>(Resource.Id.lnrPopupEmpty);
                edtSearch = view.FindViewById<EditText>(Resource.Id.edtSearch);
                var rltMainView = view.FindViewById<RelativeLayout>(Resource.Id.rltMainView);
                var rltSearchView = view.FindViewById<RelativeLayout>(Resource.Id.rltSearchView);
                lstAttendees = view.FindViewById<ListView>(Resource.Id.lstAttendees);
                rltLoader = view.FindViewById<RelativeLayout>(Resource.Id.rltLoader);
                imgSearchCancel = view.FindViewById<ImageView>(Resource.Id.imgSearchCancel);

                var txtEmpty = view.FindViewById<TextView>(Resource.Id.txtEmpty);
                txtEmpty.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtEmpty.Text = Resources.GetString(Resource.String.GarteVel_Empty_AttendeeName);

                var progressbar = view.FindViewById<ProgressBar>(Resource.Id.progressbar);
                progressbar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

                // The loader stays visible and the empty panel hidden until Init or
                // GetAttendeeList finishes the first load.
                rltLoader.Visibility = ViewStates.Visible;
                lnrPopupEmpty.Visibility = ViewStates.Gone;

                lnrHeader.SetBackgroundColor(Utils.TopNavBackgroundColor);
                rltSearchView.Background = DrawableUtils.CustomDrawable(Color.Transparent, 5, 0, (int)Color.White);

                // A new model is built on every view creation, so Init's quick path runs only if
                // the constructor already fills AttendeeItems.
                _createMeetingModel = new CreateMeetingModel();
                txtHeading.Text = Resources.GetString(Resource.String.GarteVel_Attendees);
                edtSearch.Hint = Resources.GetString(Resource.String.GarteVel_Reminder_Search);
                edtSearch.SetTypeface(FontFactory.GetRobotoBold(Activity), TypefaceStyle.Normal);

                if (Arguments != null)
                    _lstAddAttendees = Arguments?.GetString("Attendees").Deserialize<List<AllAttendeesModel>>();

                // Init is async void, so this method returns the view before the attendee fetch
                // completes.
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
                // Pairing this with the removal in OnPause keeps handlers from stacking up across
                // repeated resumes.
                edtSearch.TextChanged += EdtSearch_TextChanged;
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
                imgSearchCancel.Click -= ImgSearchCancel_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// If attendees are already held, the loader is hidden and they are bound at once while a
        /// refresh runs in the background. Otherwise the fetch is awaited, and it hides the loader
        /// itself.
        /// </summary>
        async void Init()
        {
            try
            {
                if (_createMeetingModel.AttendeeItems?.Count > 0)
                {
                    rltLoader.Visibility = ViewStates.Gone;
                    BindData();
                    // This call is not awaited, so its failures are handled only by
                    // GetAttendeeList's own catch.
                    GetAttendeeList();
                }
                else
                    await GetAttendeeList();
            }
            catch (Exception ex)
            {
                rltLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }
        /// <summary>
        /// Every edit re-filters the list and reveals the clear icon.
        /// </summary>
        void EdtSearch_TextChanged(object sender, TextChangedEventArgs e)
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
        /// The clear icon works in two steps. With text present, a tap empties the box, which fires
        /// TextChanged again and keeps the icon visible. On an already empty box, a tap hides the
        /// icon and the keyboard.
        /// </summary>
        void ImgSearchCancel_Click(object sender, EventArgs e)
        {
            try
            {
                if (String.IsNullOrEmpty(edtSearch.Text))
                {
                    imgSearchCancel.Visibility = ViewStates.Gone;
                    Utils.HideKeyboard(edtSearch);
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

        async Task GetAttendeeList()
        {
            try
            {

                // When offline it returns early, after hiding the loader and binding what is held.
                if (!Utils.IsNetworkAvailable)
                {
                    rltLoader.Visibility = ViewStates.Gone;
                    BindData();
                    return;
                }

                // The loader is hidden only after the call returns. On failure the catch hides it
                // and leaves the list as last bound.
                await _createMeetingModel.GetSearchAttendeeNameApiAsync();
                rltLoader.Visibility = ViewStates.Gone;
                BindData();
            }
            catch (Exception ex)
            {
                rltLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }
        void BindData()
        {
            try
            {
                // The selection is pushed into the model before filtering, so each rebind reflects
                // the latest adds and removes.
                _createMeetingModel.SelectAttendeeIds = _lstAddAttendees;
                _createMeetingModel.AttendeeReminderData(edtSearch.Text);

                // An empty filter result, for example a search that matches nobody, swaps the list
                // for the empty-state panel.
                if (_createMeetingModel.AttendeeFiltertems.Count > 0)
                {
                    lnrPopupEmpty.Visibility = ViewStates.Gone;
                    lstAttendees.Visibility = ViewStates.Visible;
                    // The adapter is created once and then updated in place, so the ListView keeps
                    // one adapter. The adapter also receives this fragment.
                    if (attendeesDialogAdapter == null)
                    {
                        attendeesDialogAdapter = new AttendeesDialogAdapter(Activity, _createMeetingModel.AttendeeFiltertems, this);
                        lstAttendees.Adapter = attendeesDialogAdapter;
                    }
                    else
                        attendeesDialogAdapter.UpdateItem(_createMeetingModel.AttendeeFiltertems, this);

                }
                else
                {
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    lstAttendees.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void AddAttendee(AllAttendeesModel addAttendees)
        {
            try
            {
                // There is no duplicate check, so adding the same attendee twice leaves two
                // entries.
                _lstAddAttendees.Add(addAttendees);
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void RemoveAttendee(AllAttendeesModel removeAttendees)
        {
            try
            {
                // Attendees are matched by Id, so a different instance with the same Id counts as
                // a match. Only the first match is removed. An unknown Id changes nothing but
                // still triggers a rebind.
                var index = _lstAddAttendees.FindIndex(x => x.Id.Equals(removeAttendees.Id));
                if (index != -1)
                {
                    _lstAddAttendees.RemoveAt(index);
                }
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
