/*
 * Presents a department picker dialog whose list is filtered by the text typed in its search box.
 * OnCreateView binds the views, creates a CreateEmployeeViewModel and starts Init, which fetches
 * departments when the view model has none and then calls BindData. BindData reruns on every
 * search edit and switches between the list and the empty panel. The search and cancel handlers
 * are attached only between OnResume and OnPause. A chosen department reaches the caller through
 * AddDepartment, which closes the dialog and passes the model to AddDepartmentData, so whoever
 * opens the dialog must set that callback before showing it.
 */
using System;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter;
using GarteVel.Droid.Helper;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.ViewModels;

namespace GarteVel.Droid.Fragments
{
    public class DepartmentDialogFragment : DialogFragment
    {
        private TextView txtProjectDialogCancel;
        private LinearLayout lnrPopupEmpty;
        private EditText edtSearch;
        private ImageView imgSearchCancel;
        private RelativeLayout rltLoader;
        private ListView lstDepartment;
        /// <summary>
        /// AddDepartment invokes this with the chosen model after dismissing. Being a plain field,
        /// it is not kept when the framework recreates the fragment.
        /// </summary>
        public Action<UserSearchModel> AddDepartmentData;
        private DepartmentDialogAdapter departmentDialogAdapter;

        CreateEmployeeViewModel _createEmployeeViewModel;
        /// <summary>
        /// Set only by the object initializer in NewInstace, not saved in the fragment arguments,
        /// so a fragment recreated by the framework sees 0 here. BindData passes it to the view
        /// model as SelectFilterId on every pass.
        /// </summary>
        private int _departmentId;

        public static DepartmentDialogFragment NewInstace(int departmentId)
        {
            return new DepartmentDialogFragment { _departmentId = departmentId };
        }

        /// <summary>
        /// Runs each time the dialog starts. The window takes the full screen width and wraps its
        /// content height, and its transparent background is inset by 20 pixels on every side,
        /// which leaves a margin around the content.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();

            Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            ColorDrawable d = new ColorDrawable(Android.Graphics.Color.Transparent);
            InsetDrawable insetDrawable = new InsetDrawable(d, 20);
            Dialog.Window.SetBackgroundDrawable(insetDrawable);
        }

        #region InheritedMethods

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.add_department_layout, container, false);

            try
            {
                // A recreated dialog has lost its AddDepartmentData callback, so it closes itself.
                if (AddDepartmentData == null) Dismiss();
                // Dismiss does not stop this method, so a dismissed dialog still looks up its
                // views and still runs Init.
                TextView txtPopupTitle = view.FindViewById<TextView>(Resource.Id.txtPopupTitle);
                txtProjectDialogCancel = view.FindViewById<TextView>(Resource.Id.txtProjectDialogCancel);
                RelativeLayout rltToolbar = view.FindViewById<RelativeLayout>(Resource.Id.rltToolbar);
                lnrPopupEmpty = view.FindViewById<LinearLayout>(Resource.Id.lnrPopupEmpty);
                edtSearch = view.FindViewById<EditText>(Resource.Id.edtSearch);
                RelativeLayout rltSearch = view.FindViewById<RelativeLayout>(Resource.Id.rltSearch);
                lstDepartment = view.FindViewById<ListView>(Resource.Id.lstProjects);
                rltLoader = view.FindViewById<RelativeLayout>(Resource.Id.rltLoader);
                imgSearchCancel = view.FindViewById<ImageView>(Resource.Id.imgSearchCancel);

                TextView txtPopupEmptyMessage = view.FindViewById<TextView>(Resource.Id.txtPopupEmptyMessage);
                txtPopupEmptyMessage.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtPopupEmptyMessage.Text = Resources.GetString(Droid.Resource.String.EmptyDepartment);

                ProgressBar pgLoader = view.FindViewById<ProgressBar>(Resource.Id.pgLoader);
                pgLoader.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

                // The loader is hidden once Init finishes, whether or not a fetch happened.
                rltLoader.Visibility = ViewStates.Visible;

                _createEmployeeViewModel = new CreateEmployeeViewModel();

                txtPopupTitle.Text = LocalizationResources.Department;
                edtSearch.Hint = Resources.GetString(Resource.String.Search); ;
                edtSearch.SetTypeface(FontFactory.GetRobotoMedium(Activity), TypefaceStyle.Normal);
                // Init is async void, so this call returns at its first await. The view is
                // returned with the loader still showing, and the list fills in when the load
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
                // Adding here and removing in OnPause keeps each handler attached once per resume.
                // Repeated resume and pause cycles therefore never stack duplicate subscriptions,
                // which would rebind or dismiss more than once per event.
                edtSearch.TextChanged += EdtSearch_TextChanged;
                imgSearchCancel.Click += ImgSearchCancel_Click;
                txtProjectDialogCancel.Click += TxtProjectDialogCancel_Click;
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

        #endregion

        #region Private Methods

        /// <summary>
        /// This has no network check; the loader is hidden when Init ends, even after a failed
        /// fetch. The fetch runs when either Item is null or Items is empty.
        /// </summary>
        private async void Init()
        {
            try
            {
                // The || short-circuits, so Items is not read when Item is null. If
                // LoadDepartmentApiAsync throws, BindData is skipped and only the finally block
                // runs, so no list is bound.
                if (_createEmployeeViewModel.Item == null || _createEmployeeViewModel.Items.Count == 0)
                {
                    await _createEmployeeViewModel.LoadDepartmentApiAsync();
                }
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            finally
            {
                rltLoader.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Clearing takes two taps. The first empties the text, which raises TextChanged, rebinds
        /// with an empty filter and shows this icon again. A tap on an already empty field hides
        /// the keyboard and the icon.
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

        private void EdtSearch_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            try
            {
                // Every change, including clearing to empty, shows the cancel icon; only
                // ImgSearchCancel_Click hides it.
                imgSearchCancel.Visibility = ViewStates.Visible;
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Shared by Init and the search handler. SelectFilterId is set before FilterData so the
        /// filter sees the preselected id, and then Filtertems decides the view: with 3 matches the
        /// list shows and the empty panel hides, with 0 the reverse.
        /// </summary>
        private void BindData()
        {
            try
            {
                _createEmployeeViewModel.SelectFilterId = _departmentId;
                _createEmployeeViewModel.FilterData(edtSearch.Text);
                if (_createEmployeeViewModel.Filtertems.Count > 0)
                {
                    lnrPopupEmpty.Visibility = ViewStates.Gone;
                    lstDepartment.Visibility = ViewStates.Visible;
                    // The adapter is built once and given this fragment; later passes hand it the
                    // new list through UpdateItem instead of replacing ListView.Adapter. If the
                    // first pass has no matches, creation waits for a pass that has some.
                    if (departmentDialogAdapter == null)
                    {
                        departmentDialogAdapter = new DepartmentDialogAdapter(Activity, _createEmployeeViewModel.Filtertems, this);
                        lstDepartment.Adapter = departmentDialogAdapter;
                    }
                    else
                    {
                        departmentDialogAdapter.UpdateItem(_createEmployeeViewModel.Filtertems, this);
                    }
                }
                else
                {
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    lstDepartment.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        #endregion

        #region Notification Action

        /// <summary>
        /// Public so code holding this fragment can report a selection. The dialog closes first and
        /// then the callback runs; if no callback is set, the null-conditional call does nothing.
        /// </summary>
        public void AddDepartment(UserSearchModel addDepartment)
        {
            try
            {
                Dialog.Dismiss();
                AddDepartmentData?.Invoke(addDepartment);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Closes without a selection, so AddDepartmentData is never called on this path.
        /// </summary>
        private void TxtProjectDialogCancel_Click(object sender, EventArgs e)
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
