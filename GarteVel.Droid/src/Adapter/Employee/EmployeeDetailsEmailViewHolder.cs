/*
 * Binds an email-style employee message: the base holder binds the shared parts, then the body
 * goes to Utils.HtmlTextWithLink for the single description view, and exceptions are logged rather
 * than thrown.
 */
using System;
using Android.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.Models;

namespace GarteVel.Droid.Adapter.Employee
{
    using Activity = Android.App.Activity;
    public class EmployeeDetailsEmailViewHolder : EmployeeDetailsBaseViewHolder
    {
        Activity _context;
        RecyclerView.Adapter _adapter;
        EmployeeMessageModel _item;
        public TextView txtEmailDescription { get; set; }
        public EmployeeDetailsEmailViewHolder(View v, Activity context, RecyclerView.Adapter adapter)
              : base(v, context, adapter)
        {
            try
            {
                _context = context;
                _adapter = adapter;

                txtEmailDescription = v.FindViewById<TextView>(Resource.Id.txtEmailDescription);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Runs the base binding first and then overwrites the description, so a recycled holder
        /// shows the new message's body and not the previous one.
        /// </summary>
        public void BindData(EmployeeMessageModel item)
        {
            try
            {
                base.BindData(item);

                _item = item;

                Utils.HtmlTextWithLink(_context, txtEmailDescription, item.Body);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
