/*
 * Binds the part shared by every message row: the author's avatar, the author's name and a time
 * line. The constructor finds those three views and sets their fonts. BindData then fills them
 * from an EmployeeMessageModel, and subclasses call it before binding their own views. The
 * activity passed in supplies the fonts and the placeholder drawable.
 */
using System;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using GarteVel.Droid.Activity.Employee;
using GarteVel.Helpers;
using GarteVel.Models;
using Android.Widget;
using GarteVel.Droid.Helper;

namespace GarteVel.Droid.Adapter.Employee
{
    public class EmployeeDetailsBaseViewHolder : RecyclerView.ViewHolder
    {
        Android.App.Activity _context;
        RecyclerView.Adapter _adapter;
        EmployeeMessageModel _item;

        public ImageView imgAssignIcon { get; set; }
        public TextView txtUserName { get; set; }
        public TextView txtTime { get; set; }
        public EmployeeDetailsBaseViewHolder(View v, Android.App.Activity context, RecyclerView.Adapter adapter) : base(v)
        {
            try
            {
                _context = context;
                _adapter = adapter;
                imgAssignIcon = v.FindViewById<ImageView>(Resource.Id.imgAssignIcon);
                txtUserName = v.FindViewById<TextView>(Resource.Id.txtUserName);
                txtTime = v.FindViewById<TextView>(Resource.Id.txtTime);

                txtUserName.SetTypeface(FontFactory.GetRobotoMedium(context), Android.Graphics.TypefaceStyle.Normal);
                txtTime.SetTypeface(FontFactory.GetRobotoRegular(context), Android.Graphics.TypefaceStyle.Normal);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The time line reads "subtype • relative time" when SubTypeDescription is set. Otherwise
        /// it shows the create date and time, formatted with Utils.DateFormat and Utils.TimeFormat
        /// and joined by the same bullet. This method is not virtual, so a subclass's own BindData
        /// runs only when it is called through the subclass type.
        /// </summary>
        public void BindData(EmployeeMessageModel item)
        {
            try
            {
                _item = item;
                txtUserName.Text = item.AuthorUserName;

                if (!string.IsNullOrEmpty(item.SubTypeDescription))
                {
                    txtTime.Text = string.Format("{0} • {1}", item.SubTypeDescription, GarteVel.Helpers.Utility.GetRelativeTime(item.CreateDate));
                }
                else
                {
                    txtTime.Text = string.Format("{0} • {1}", item.CreateDate.ToString(Utils.DateFormat), item.CreateDate.ToString(Utils.TimeFormat));
                }

                // Without an author image URL, the no-user drawable is shown directly.
                if (!string.IsNullOrEmpty(item.AuthorUserUrl))
                {
                    Utils.SetRemoteImage(imgAssignIcon, item.AuthorUserUrl, true, false, ContextCompat.GetDrawable(_context, Resource.Drawable.ic_nouserimage), 0, 0, 3, 0);
                }
                else
                {
                    imgAssignIcon.SetImageResource(Resource.Drawable.ic_nouserimage);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

        }
    }
}
