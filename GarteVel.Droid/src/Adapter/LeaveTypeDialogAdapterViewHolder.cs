/*
 * Holds the title text view and check icon for one leave-type row; it derives from
 * Java.Lang.Object so it can be stored in a view's Tag.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Lang;

using GarteVel.Models;
using GarteVel.Droid.Fragments;

namespace GarteVel.Droid.Adapter
{
    class LeaveTypeDialogAdapterViewHolder : Java.Lang.Object
    {
        //Declare Variables...
        public TextView txtLeaveType { get; set; }
        public ImageView imgSelect { get; set; }
    }
}
