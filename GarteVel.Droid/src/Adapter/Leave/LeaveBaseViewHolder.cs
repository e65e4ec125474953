/*
 * Fills the header shared by leave message rows: the author name, a time line and the author's
 * avatar. The attachment and notification holders derive from it and call its BindData before
 * filling their own views.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.Helpers;
using GarteVel.Models;
using Java.Lang;
using System;
using Android.Graphics;
using Sys = System;

namespace GarteVel.Droid.Adapter.Leave
{
    using Activity = Android.App.Activity;

    public class LeaveBaseViewHolder : RecyclerView.ViewHolder
    {
        Activity _context;
        RecyclerView.Adapter _adapter;
        LeaveMessageModel _item;

        public ImageView imgAssignIcon { get; set; }
        public TextView txtUserName { get; set; }
        public TextView txtTime { get; set; }

        public LeaveBaseViewHolder(View v, Activity context, RecyclerView.Adapter adapter) : base(v)
        {
            try
            {
                _context = context;
                _adapter = adapter;
                imgAssignIcon = v.FindViewById<ImageView>(Resource.Id.imgAssignIcon);

                txtUserName = v.FindViewById<TextView>(Resource.Id.txtUserName);
                txtTime = v.FindViewById<TextView>(Resource.Id.txtTime);

                txtUserName.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                txtTime.SetTypeface(FontFactory.GetRobotoRegular(context), TypefaceStyle.Normal);
            }
            catch (Sys.Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Derived holders call this first, so the header is set before any body content.
        /// </summary>
        public void BindData(LeaveMessageModel item)
        {
            try
            {
                _item = item;
                txtUserName.Text = _item.AuthorUserName;

                // With a subtype description, the line reads that description, a bullet and the
                // relative time, for example "Comment • " followed by the text from
                // GetRelativeTime. Without one, it shows the creation date and time in
                // Utils.DateFormat and Utils.TimeFormat, joined by a bullet.
                if (!string.IsNullOrEmpty(item.SubTypeDescription))
                    txtTime.Text = $"{_item.SubTypeDescription} • {Helpers.Utility.GetRelativeTime(_item.CreateDate)}";
                else
                    txtTime.Text = $"{_item.CreateDate.ToString(Utils.DateFormat)} • {_item.CreateDate.ToString(Utils.TimeFormat)}";

                // An empty or missing URL shows the asterisk drawable directly. Otherwise the
                // remote image is loaded with the same drawable passed as its last argument.
                if (!string.IsNullOrEmpty(item.AuthorUserUrl))
                    Utils.SetRemoteImage(imgAssignIcon, item.AuthorUserUrl, true, false,
                        ContextCompat.GetDrawable(_context, Resource.Drawable.asterisk));
                else
                    imgAssignIcon.SetImageResource(Resource.Drawable.asterisk);
            }
            catch (Sys.Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
