/*
 * Shows a searchable list of projects and returns the one picked to the host activity's caller as
 * an activity result. OnCreateView styles the popup, creates a SearchProjectTaskViewModel and
 * starts Init, which loads projects once when the network is available and then calls BindData.
 * BindData filters by the search text with _projectId as SelectProjectId and shows either the list
 * or the empty panel. It also reruns on every search edit while the fragment is resumed.
 * AddProject serializes the chosen ProjectModel to JSON under the extra key "projectModel", sets
 * Result.Ok and finishes the activity.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using GarteVel.Droid;
using GarteVel.Droid.Adapter;
using GarteVel.Droid.Helper;
using GarteVel.ViewModels;

namespace GarteVel.Droid.Fragments
{
    public class ProjectDialogFragment : BaseFragment
    {
        private LinearLayout lnrPopupEmpty;
        private EditText edtSearch;
        private RelativeLayout rltLoader;
        private ListView lstProjects;
        public Action<Models.ProjectModel> AddProjectData;
        private ProjectDialogAdapter projectDialogAdapter;

        SearchProjectTaskViewModel _searchProjectTaskViewModel;
        private ImageView imgSearchCancel;
        /// <summary>
        /// Assigned only through NewInstace's initializer rather than the fragment arguments, so it
        /// reads 0 after the framework recreates the fragment. BindData passes it as
        /// SelectProjectId.
        /// </summary>
        private int _projectId;

        public static ProjectDialogFragment NewInstace(int projectId)
        {
            return new ProjectDialogFragment { _projectId = projectId };
        }

        #region InheritedMethods

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.add_project_layout, container, false);

            try
            {
                TextView txtPopupTitle = view.FindViewById<TextView>(Resource.Id.txtPopupTitle);
                LinearLayout lnrPopupTitle = view.FindViewById<LinearLayout>(Resource.Id.lnrPopupTitle);
                lnrPopupEmpty = view.FindViewById<LinearLayout>(Resource.Id.lnrPopupEmpty);
                edtSearch = view.FindViewById<EditText>(Resource.Id.edtSearch);
                RelativeLayout rltSearch = view.FindViewById<RelativeLayout>(Resource.Id.rltSearch);
                RelativeLayout rltMain = view.FindViewById<RelativeLayout>(Resource.Id.rltMain);
                lstProjects = view.FindViewById<ListView>(Resource.Id.lstProjects);
                rltLoader = view.FindViewById<RelativeLayout>(Resource.Id.rltLoader);
                imgSearchCancel = view.FindViewById<ImageView>(Resource.Id.imgSearchCancel);

                TextView txtPopupEmptyMessage = view.FindViewById<TextView>(Resource.Id.txtPopupEmptyMessage);
                txtPopupEmptyMessage.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtPopupEmptyMessage.Text = Resources.GetString(Droid.Resource.String.EmptyProjects);

                ProgressBar pgLoader = view.FindViewById<ProgressBar>(Resource.Id.pgLoader);
                pgLoader.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

                // The title strip uses the same colour that tints the progress bar above.
                lnrPopupTitle.SetBackgroundColor(Utils.TopNavBackgroundColor);
                rltMain.Background = DrawableUtils.CustomDrawable(Color.Transparent, 5, 0, Android.Graphics.Color.White, false);
                // The loader stays visible until Init finishes.
                rltLoader.Visibility = ViewStates.Visible;
                // Stays hidden until Init decides: the offline path shows it directly, and
                // otherwise BindData chooses between it and the list.
                lnrPopupEmpty.Visibility = ViewStates.Gone;

                _searchProjectTaskViewModel = new SearchProjectTaskViewModel();

                edtSearch.Hint = Resources.GetString(Resource.String.Search); ;
                edtSearch.SetTypeface(FontFactory.GetRobotoBold(Activity), TypefaceStyle.Normal);
                txtPopupTitle.Text = LocalizeStrings.LocalizationResources.SelectProjectNameTitle;
                // Init is async void, so OnCreateView returns the view at once while the load
                // continues with the loader visible.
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
                // Added here and removed in OnPause so subscriptions never stack across resume
                // cycles.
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

        #endregion

        #region Private Methods

        /// <summary>
        /// Loads the project list once; with no network it hides the loader, shows the empty
        /// message and returns before the API call.
        /// </summary>
        private async void Init()
        {
            try
            {
                // On the offline path BindData never runs, so no adapter is created and the empty
                // message stays the only content until the view is created again.
                if (!Utils.IsNetworkAvailable)
                {
                    rltLoader.Visibility = ViewStates.Gone;
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    return;
                }
                await _searchProjectTaskViewModel.LoadProjectAPIAsync();
                // The loader is hidden before binding, so it is already gone even if BindData
                // fails; BindData logs its own failures.
                rltLoader.Visibility = ViewStates.Gone;
                BindData();
            }
            catch (Exception ex)
            {
                // After a failed load the loader is hidden but the empty panel also stays hidden,
                // so the popup shows neither a list nor a message.
                rltLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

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
        /// A first tap on non-empty text clears it, and the resulting TextChanged rebinds the
        /// unfiltered list and shows the icon again. A tap on an empty field hides the icon and the
        /// keyboard.
        /// </summary>
        private void ImgSearchCancel_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(edtSearch.Text))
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

        /// <summary>
        /// Sets SelectProjectId before FilterProjectData on every call, then shows
        /// FilterProjectItems: any count above zero shows the list and zero shows the empty panel.
        /// The adapter is built once with this fragment and afterwards refreshed through
        /// UpdateItem.
        /// </summary>
        private void BindData()
        {
            try
            {
                _searchProjectTaskViewModel.SelectProjectId = _projectId;
            _searchProjectTaskViewModel.FilterProjectData(edtSearch.Text);
            if (_searchProjectTaskViewModel.FilterProjectItems.Count > 0)
            {
                lnrPopupEmpty.Visibility = ViewStates.Gone;
                lstProjects.Visibility = ViewStates.Visible;
                if (projectDialogAdapter == null)
                {
                    projectDialogAdapter = new ProjectDialogAdapter(Activity, _searchProjectTaskViewModel.FilterProjectItems, this);
                    lstProjects.Adapter = projectDialogAdapter;
                }
                else
                {
                    projectDialogAdapter.UpdateItem(_searchProjectTaskViewModel.FilterProjectItems, this);
                }
            }
            else
            {
                lnrPopupEmpty.Visibility = ViewStates.Visible;
                lstProjects.Visibility = ViewStates.Gone;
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
        /// Public so code holding this fragment can report a choice. The intent becomes the result
        /// for whatever started the host activity for a result, and that receiver must read the
        /// "projectModel" extra and deserialize it as a ProjectModel. The activity finishes right
        /// after, closing the picker.
        /// </summary>
        public void AddProject(GarteVel.Models.ProjectModel projectModel)
        {
            try
            {
                Intent intent = new Intent();
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.PutExtra("projectModel", Newtonsoft.Json.JsonConvert.SerializeObject(projectModel));
                Activity.SetResult(Android.App.Result.Ok, intent);
                Activity.Finish();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        #endregion

    }
}
