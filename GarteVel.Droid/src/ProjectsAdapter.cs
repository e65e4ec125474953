/*
 * Binds a list of ProjectModel items to rows of a ListView, reusing inflated rows through a view
 * holder kept in each row's Tag. Each row shows the name, task count and label, favourite star,
 * owner image, colour bar, up to four follower avatars and a "+N" overflow count. A star tap saves
 * through the host ProjectsActivity's view model, and only after the save succeeds does it flip
 * the local flag and refresh the list. When the adapter is created with isFirst, rows get an entry
 * animation; the first scroll of the list switches the animation argument from the row position to
 * -1.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Android.OS;
using Java.Lang;
using GarteVel.Droid.Fragments;
using GarteVel.Models;
using Android.Graphics.Drawables;
using Android.Support.V4.Content;
using Android.Provider;
using Newtonsoft.Json;
using GarteVel.Helpers;
using Android.Views;
using Android.Support.V7.Widget;
using Square.Picasso;

namespace GarteVel.Droid
{
    /// <summary>
    /// The adapter registers itself as the ListView's scroll listener the first time it inflates a
    /// row, which is how it learns that scrolling has begun.
    /// </summary>
    public class ProjectsAdapter : BaseAdapter<ProjectModel>, Android.Views.View.IOnScrollChangeListener
    {
        Android.App.Activity _context;
        List<ProjectModel> _lstProjects;
        /// <summary>
        /// Holds the highest position animated so far; starting at -1 lets position 0 animate
        /// first.
        /// </summary>
        int lastPosition = -1;
        int _animation_type;
        ListView _lstProject;
        /// <summary>
        /// Stays true until the first scroll callback, and decides whether Utils.Animate receives
        /// the row position or -1.
        /// </summary>
        bool on_attach = true;
        bool _isFirst;

        public ProjectsAdapter(Android.App.Activity context, List<ProjectModel> lstProjects, int animation_type, ListView lstProject, bool isFirst)
        {
            _context = context;
            _lstProjects = lstProjects;
            _animation_type = animation_type;
            _lstProject = lstProject;
            _isFirst = isFirst;
        }
        /// <summary>
        /// Returns null only when the list itself is null; an out-of-range position still throws
        /// from the list.
        /// </summary>
        public override ProjectModel this[int position]
        {
            get
            {
                if (_lstProjects != null)
                {
                    return _lstProjects[position];
                }
                return null;
            }
        }

        /// <summary>
        /// Unlike the indexer, this reads the list without a null check, so a list must be supplied
        /// before the adapter is attached.
        /// </summary>
        public override int Count
        {
            get { return _lstProjects.Count; }
        }

        /// <summary>
        /// The position doubles as the id, so ids follow list order and are not stable when the
        /// list is replaced or reordered.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Keeps a reference to the caller's list rather than copying it, so later changes the
        /// caller makes to that list show up on the next redraw.
        /// </summary>
        public void UpdateItem(List<ProjectModel> lstProjects)
        {
            try
            {
                _lstProjects = lstProjects;
                NotifyDataSetChanged();
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // This lookup sits outside the try, so a bad position surfaces to the ListView instead
            // of being logged.
            ProjectModel project = _lstProjects[position];

            View view = convertView;
            ProjectsViewHolder holder = null;
            try
            {
                // A recycled row carries its holder in Tag; without one, a fresh row is inflated
                // and its child views are looked up once.
                if (view != null)
                    holder = view.Tag as ProjectsViewHolder;

                if (holder == null)
                {
                    holder = new ProjectsViewHolder();
                    view = LayoutInflater.From(_context).Inflate(Resource.Layout.row_projects, null);

                    holder.imgLogo = view.FindViewById<ImageView>(Resource.Id.imgProfile);
                    holder.imgStar = view.FindViewById<ImageView>(Resource.Id.imgStar);
                    LinearLayout lnrProjectMain = view.FindViewById<LinearLayout>(Resource.Id.lnrProjectMain);

                    holder.txtProjectsName = view.FindViewById<TextView>(Resource.Id.txtProjectsName);
                    holder.txtTask = view.FindViewById<TextView>(Resource.Id.txtTask);
                    holder.viewProgress = view.FindViewById<View>(Resource.Id.viewProgress);
                    holder.imgUser1 = view.FindViewById<ImageView>(Resource.Id.imgUser1);
                    holder.imgUser2 = view.FindViewById<ImageView>(Resource.Id.imgUser2);
                    holder.imgUser3 = view.FindViewById<ImageView>(Resource.Id.imgUser3);
                    holder.imgUser4 = view.FindViewById<ImageView>(Resource.Id.imgUser4);
                    holder.txtFollowCount = view.FindViewById<TextView>(Resource.Id.txtFollowCount);

                    holder.txtProjectsName.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal);
                    holder.txtTask.SetTypeface(FontFactory.GetRobotoRegular(_context), TypefaceStyle.Normal);

                    // Removing before adding leaves exactly one star handler on each view, so a
                    // tap saves only once.
                    holder.imgStar.Click -= ImgStar_Click;
                    holder.imgStar.Click += ImgStar_Click;

                    // This runs each time a row is inflated; setting the same listener again
                    // simply replaces it.
                    _lstProject.SetOnScrollChangeListener(this);
                    view.Tag = holder;
                }
                // The position is re-tagged on every bind, because a recycled star may now belong
                // to a different row, and the click handler reads it from here.
                holder.imgStar.Tag = position;
                holder.txtProjectsName.Text = project.Name;
                holder.txtTask.Text = $"{project.TaskCount} {project.LabelTasks}";
                holder.imgStar.SetImageResource(_lstProjects[position].IsFavorite ? Resource.Drawable.ic_star_selected : Resource.Drawable.ic_star);
                Utils.SetRemoteImage(holder.imgLogo, project.UserUrl, true, false, ContextCompat.GetDrawable(_context, Resource.Drawable.ic_user));
                // Color.ParseColor throws on a malformed or null string; the catch below then logs
                // it and returns the row with the remaining fields unbound.
                holder.viewProgress.SetBackgroundColor(Color.ParseColor(project.Color));

                // Every branch sets all five visibilities, because a recycled row may still show
                // the avatars of the project it displayed before.
                if (project.FollowerIds.Count > 0)
                {
                    if (project.FollowerIds.Count == 1)
                    {
                        Utils.SetRemoteImage(holder.imgUser1, project.FollowerIds[0].ImageUrl, true, false, ContextCompat.GetDrawable(_context, Resource.Drawable.ic_user));
                        holder.imgUser1.Visibility = ViewStates.Visible;
                        holder.imgUser2.Visibility = ViewStates.Gone;
                        holder.imgUser3.Visibility = ViewStates.Gone;
                        holder.imgUser4.Visibility = ViewStates.Gone;
                        holder.txtFollowCount.Visibility = ViewStates.Gone;
                    }
                    else if (project.FollowerIds.Count == 2)
                    {
                        Utils.SetRemoteImage(holder.imgUser1, project.FollowerIds[0].ImageUrl, true, false, ContextCompat.GetDrawable(_context, Resource.Drawable.ic_user));
                        Utils.SetRemoteImage(holder.imgUser2, project.FollowerIds[1].ImageUrl, true, false, ContextCompat.GetDrawable(_context, Resource.Drawable.ic_user));
                        holder.imgUser1.Visibility = ViewStates.Visible;
                        holder.imgUser2.Visibility = ViewStates.Visible;
                        holder.imgUser3.Visibility = ViewStates.Gone;
                        holder.imgUser4.Visibility = ViewStates.Gone;
                        holder.txtFollowCount.Visibility = ViewStates.Gone;
                    }
                    else if (project.FollowerIds.Count == 3)
                    {
                        Utils.SetRemoteImage(holder.imgUser1, project.FollowerIds[0].ImageUrl, true, false, ContextCompat.GetDrawable(_context, Resource.Drawable.ic_user));
                        Utils.SetRemoteImage(holder.imgUser2, project.FollowerIds[1].ImageUrl, true, false, ContextCompat.GetDrawable(_context, Resource.Drawable.ic_user));
                        Utils.SetRemoteImage(holder.imgUser3, project.FollowerIds[2].ImageUrl, true, false, ContextCompat.GetDrawable(_context, Resource.Drawable.ic_user));
                        holder.imgUser1.Visibility = ViewStates.Visible;
                        holder.imgUser2.Visibility = ViewStates.Visible;
                        holder.imgUser3.Visibility = ViewStates.Visible;
                        holder.imgUser4.Visibility = ViewStates.Gone;
                        holder.txtFollowCount.Visibility = ViewStates.Gone;
                    }
                    else if (project.FollowerIds.Count >= 4)
                    {
                        Utils.SetRemoteImage(holder.imgUser1, project.FollowerIds[0].ImageUrl, true, false, ContextCompat.GetDrawable(_context, Resource.Drawable.ic_user));
                        Utils.SetRemoteImage(holder.imgUser2, project.FollowerIds[1].ImageUrl, true, false, ContextCompat.GetDrawable(_context, Resource.Drawable.ic_user));
                        Utils.SetRemoteImage(holder.imgUser3, project.FollowerIds[2].ImageUrl, true, false, ContextCompat.GetDrawable(_context, Resource.Drawable.ic_user));
                        Utils.SetRemoteImage(holder.imgUser4, project.FollowerIds[3].ImageUrl, true, false, ContextCompat.GetDrawable(_context, Resource.Drawable.ic_user));
                        holder.imgUser1.Visibility = ViewStates.Visible;
                        holder.imgUser2.Visibility = ViewStates.Visible;
                        holder.imgUser3.Visibility = ViewStates.Visible;
                        holder.imgUser4.Visibility = ViewStates.Visible;
                        holder.txtFollowCount.Visibility = ViewStates.Gone;

                        // Beyond four followers the overflow count appears. For 6 followers the
                        // first four avatars are shown and the text is "+2".
                        if (project.FollowerIds.Count > 4)
                        {
                            holder.txtFollowCount.Text = $"+{project.FollowerIds.Count - 4}";
                            holder.txtFollowCount.Visibility = ViewStates.Visible;
                        }
                    }
                }
                else
                {
                    holder.imgUser1.Visibility = ViewStates.Gone;
                    holder.imgUser2.Visibility = ViewStates.Gone;
                    holder.imgUser3.Visibility = ViewStates.Gone;
                    holder.imgUser4.Visibility = ViewStates.Gone;
                    holder.txtFollowCount.Visibility = ViewStates.Gone;
                }

                // Animation runs only when the adapter was created with isFirst set.
                if (_isFirst)
                {
                    setAnimation(view, position);
                }
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
            return view;
        }

        private void setAnimation(Android.Views.View view, int position)
        {
            try
            {
                // Only positions past the furthest one animated so far get an animation, so
                // scrolling back up does not replay it. On first display rows 0 to 5 animate with
                // their own positions; after a scroll, row 6 is animated with -1 because on_attach
                // is then false.
                if (position > lastPosition)
                {
                    Utils.Animate(view, on_attach ? position : -1, _animation_type);
                    lastPosition = position;
                }
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The row position comes from the star's Tag set during binding. The call passes the
        /// current IsFavorite, before any toggle, to SaveFavoriteAsync. The flag is flipped and the
        /// list redrawn only when that call returns true.
        /// </summary>
        private async void ImgStar_Click(object sender, EventArgs e)
        {
            try
            {
                int pos = (int)(sender as Android.Widget.ImageView).Tag;
                // With no network the tap does nothing and shows no message.
                if (!Utils.IsNetworkAvailable)
                    return;

                // The host activity must be a ProjectsActivity; otherwise the cast yields null and
                // the resulting exception is caught and logged.
                if (await (_context as ProjectsActivity)._projectViewModel.SaveFavoriteAsync(_lstProjects[pos].Id, _lstProjects[pos].IsFavorite))
                {
                    _lstProjects[pos].IsFavorite = !_lstProjects[pos].IsFavorite;
                    NotifyDataSetChanged();
                }
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Any scroll of the registered ListView turns on_attach off for good; nothing in this
        /// adapter turns it back on.
        /// </summary>
        public void OnScrollChange(Android.Views.View v, int scrollX, int scrollY, int oldScrollX, int oldScrollY)
        {
            try
            {
                on_attach = false;
            }
            catch (System.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Derives from Java.Lang.Object so an instance can be stored in View.Tag.
        /// </summary>
        private class ProjectsViewHolder : Java.Lang.Object
        {
            public ImageView imgLogo { get; set; }
            public TextView txtProjectsName { get; set; }
            public TextView txtTask { get; set; }
            public ImageView imgStar { get; set; }
            public View viewProgress { get; set; }
            public ImageView imgUser1 { get; set; }
            public ImageView imgUser2 { get; set; }
            public ImageView imgUser3 { get; set; }
            public ImageView imgUser4 { get; set; }
            public TextView txtFollowCount { get; set; }
        }
    }
}
