/*
 * Shows a searchable dialog for choosing a project leader from lstProjectLeader and returns the
 * choice through AddProjectLeaderData. OnCreateView looks up the views, sets the title and empty
 * text, creates a CreateProjectViewModel and calls Init. Init runs synchronously: it hides the
 * loader and calls BindData. BindData shows the list through an adapter given this fragment when
 * lstProjectLeader has entries, and the empty panel otherwise; every search text change runs it
 * again. The TextChanged handler is attached in OnResume and removed in OnPause, and
 * AddProjectLeader closes the dialog before invoking the callback.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Text.Method;
using Android.Text.Style;
using GarteVel.Droid.Adapter;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.ViewModels;
using Fragment = Android.Support.V4.App.Fragment;
using DialogFragment = Android.Support.V4.App.DialogFragment;

namespace GarteVel.Droid.Fragments
{
    public class ProjectLeaderDialogFragment : DialogFragment
    {
        private LinearLayout lnrPopupEmpty;
        private EditText edtSearch;
        private RelativeLayout rltLoader;
        private ListView lstLeader;
        /// <summary>
        /// Set by the caller; AddProjectLeader invokes it with the chosen leader, and when it is
        /// null picking only closes the dialog.
        /// </summary>
        public Action<UserSearchModel> AddProjectLeaderData;
        private ProjectLeaderDialogAdapter projectLeaderdialogadapter;
        /// <summary>
        /// Initialised empty, so BindData can read Count from the first bind on.
        /// </summary>
        private List<UserSearchModel> lstProjectLeader = new List<UserSearchModel>();
        public CreateProjectViewModel _createProjectViewModel;
        /// <summary>
        /// Creates the fragment with every field at its default; the caller sets
        /// AddProjectLeaderData afterwards.
        /// </summary>
        public static ProjectLeaderDialogFragment NewInstace()
        {
            return new ProjectLeaderDialogFragment
            {
            };
        }

        public override void OnStart()
        {
            base.OnStart();
            //the following provides the dialog with more space
            Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            ColorDrawable back = new ColorDrawable(Color.Transparent);
            // A transparent fill inset 20 pixels on each side gives the full-width window a
            // 20-pixel margin.
            InsetDrawable inset = new InsetDrawable(back, 20);
            Dialog.Window.SetBackgroundDrawable(inset);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated with attachToRoot false, because the DialogFragment places the view in its
            // dialog.
            var view = inflater.Inflate(Resource.Layout.project_leader_dialog, container, false);
            try
            {
                var txtDialogTitle = view.FindViewById<TextView>(Resource.Id.txtProjectDialogTitle);
                var lnrProjectDialogCancel = view.FindViewById<LinearLayout>(Resource.Id.lnrProjectDialogCancel);
                lnrPopupEmpty = view.FindViewById<LinearLayout>(Resource.Id.lnrPopupEmpty);
                edtSearch = view.FindViewById<EditText>(Resource.Id.edtSearch);
                var rltSearch = view.FindViewById<RelativeLayout>(Resource.Id.rltSearch);
                lstLeader = view.FindViewById<ListView>(Resource.Id.lstProjectLeader);
                rltLoader = view.FindViewById<RelativeLayout>(Resource.Id.rltLoader);
                var txtEmpty = view.FindViewById<TextView>(Resource.Id.txtEmpty);
                txtEmpty.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtEmpty.Text = Resources.GetString(Resource.String.str_leader_empty);
                var progressBarLoader = view.FindViewById<ProgressBar>(Resource.Id.progress_bar);
                progressBarLoader.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);
                // The loader is shown here and hidden again by Init within the same call, before
                // the view is returned.
                rltLoader.Visibility = ViewStates.Visible;
                txtDialogTitle.Text = Resources.GetString(Resource.String.leader);
                _createProjectViewModel = new CreateProjectViewModel();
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
                // Attached on resume and detached on pause, so a resumed dialog does not hold two
                // subscriptions.
                edtSearch.TextChanged += EdtSearch_TextChanged;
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
                // Binds the same list again on each keystroke; the adapter and visibility follow
                // the list's current contents.
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void Init()
        {
            try
            {
                // No asynchronous load happens here, so the loader is hidden before binding.
                rltLoader.Visibility = ViewStates.Gone;
                BindData();
            }
            catch (Exception ex)
            {
                rltLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        private void BindData()
        {
            try
            {
                // With entries, the adapter is created on the first bind and refreshed through
                // UpdateItem afterwards; with none, the list is hidden and the empty panel with
                // the no-leader text is shown.
                if (lstProjectLeader.Count > 0)
                {
                    if (projectLeaderdialogadapter == null)
                    {
                        projectLeaderdialogadapter = new ProjectLeaderDialogAdapter(Activity, lstProjectLeader, this);
                        lstLeader.Adapter = projectLeaderdialogadapter;
                    }
                    else
                        projectLeaderdialogadapter.UpdateItem(lstProjectLeader, this);
                    lnrPopupEmpty.Visibility = ViewStates.Gone;
                    lstLeader.Visibility = ViewStates.Visible;
                }
                else
                {
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    lstLeader.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void AddProjectLeader(UserSearchModel addProjectLeader)
        {
            try
            {
                // Dismissing first means the callback runs after the dialog is already closing; ?.
                // skips the call when no handler was set.
                Dialog.Dismiss();
                AddProjectLeaderData?.Invoke(addProjectLeader);

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
