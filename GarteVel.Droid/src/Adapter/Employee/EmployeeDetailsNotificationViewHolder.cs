/*
 * Binds a notification row on top of the shared author and time line from
 * EmployeeDetailsBaseViewHolder. When the message has tracking values, the plain body is hidden
 * and one inflated row per tracking detail is added to lnrAddComment. Otherwise that container is
 * hidden and the body is shown through Utils.HtmlTextWithLink.
 */
using System;
using Android.Support.V4.Content;
using GarteVel.Droid.Helper;
using GarteVel.Helpers;
using GarteVel.Models;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace GarteVel.Droid.Adapter.Employee
{
    public class EmployeeDetailsNotificationViewHolder : EmployeeDetailsBaseViewHolder
    {
        Android.App.Activity _context;
        RecyclerView.Adapter _adapter;

        EmployeeMessageModel _item;

        public LinearLayout lnrAddComment { get; set; }
        public TextView txtBody { get; set; }

        public EmployeeDetailsNotificationViewHolder(View v, Android.App.Activity context, RecyclerView.Adapter adapter)
            : base(v, context, adapter)
        {
            try
            {
                _context = context;
                _adapter = adapter;

                lnrAddComment = v.FindViewById<LinearLayout>(Resource.Id.lnrAddComment);
                txtBody = v.FindViewById<TextView>(Resource.Id.txtBody);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Hides the base BindData instead of overriding it; the adapter reaches it by casting to
        /// this type. It calls the base version first to fill the author and time.
        /// </summary>
        public void BindData(EmployeeMessageModel item)
        {
            try
            {
                base.BindData(item);
                _item = item;
                if (item.Trackingvalue.Count > 0)
                {
                    // Cleared before adding because a recycled holder may still hold rows from an
                    // earlier message. For example, 2 tracking values always leave exactly 2 rows.
                    lnrAddComment.RemoveAllViews();

                    txtBody.Visibility = ViewStates.Gone;
                    lnrAddComment.Visibility = ViewStates.Visible;

                    for (int i = 0; i < item.Trackingvalue.Count; i++)
                    {
                        View rootview = LayoutInflater.From(_context).Inflate(Resource.Layout.NotificationItemCommentLayout, null);
                        TextView[] txtNotificationMsg = new TextView[item.Trackingvalue.Count];
                        txtNotificationMsg[i] = rootview.FindViewById<TextView>(Resource.Id.txtNotificationMsg);
                        txtNotificationMsg[i].Text = item.Trackingvalue[i].TrackingDetail;

                        lnrAddComment.AddView(rootview);
                    }
                }
                else
                {
                    txtBody.Visibility = ViewStates.Visible;
                    lnrAddComment.Visibility = ViewStates.Gone;
                    Utils.HtmlTextWithLink(_context, txtBody, item.Body);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
