/*
 * Receives the date a user confirms in a DatePickerDialog and records it as the end of a date
 * range. The constructor captures the views and the shared view model, and the dialog then calls
 * OnDateSet. OnDateSet stores the date in the view model's item both as a formatted string and as
 * a DateTime, then shows the string in the text view.
 */
using System;
using System.Security.Cryptography;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Database;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Webkit;
using Android.Widget;
using Android.Util;
using GarteVel.ViewModels;
using Environment = System.Environment;
using Uri = Android.Net.Uri;
using Android.Support.V4.Content;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Color = Android.Graphics.Color;
using String = System.String;
using Formatting = Newtonsoft.Json.Formatting;
using Android.Support.Design.Widget;
using Square.Picasso;
using Plugin.Connectivity;

namespace GarteVel.Droid.Activity.Contacts
{
    //=======================================EndDate=========================================//
    public class EndDate : Java.Lang.Object, DatePickerDialog.IOnDateSetListener
    {
        TextView _txtEndDate;
        DateTime _endDateValue;
        TextView _txtEndDateLabel;
        PartnerLedgerViewModel _partnerLedgerViewModel;

        public EndDate(TextView txtEndDate, DateTime endDateValue, TextView txtEndDateLabel, PartnerLedgerViewModel partnerLedgerViewModel)
        {
            _txtEndDate = txtEndDate;
            _endDateValue = endDateValue;
            _txtEndDateLabel = txtEndDateLabel;
            _partnerLedgerViewModel = partnerLedgerViewModel;
        }
        //-----------------------OnDateSet-----------------------//
        public void OnDateSet(DatePicker view, int year, int month, int dayOfMonth)
        {
            // Any failure is logged here instead of being passed back to the dialog's callback.
            try
            {
                // DatePicker months are zero-based, so month 0 becomes January (1).
                DateTime date = new DateTime(year, month + 1, dayOfMonth);
                _partnerLedgerViewModel._item._date_to = date.ToString(Utils.DateFormat);
                _partnerLedgerViewModel._item.date_to = date;
                _txtEndDate.Text = _partnerLedgerViewModel._item._date_to;
                // DateTime is a value type, so this updates only the listener's own copy, not the
                // caller's variable.
                _endDateValue = date;
                // The label is visible only while the date text is non-empty.
                _txtEndDateLabel.Visibility = (string.IsNullOrEmpty(_txtEndDate.Text)) ? ViewStates.Invisible : ViewStates.Visible;
            }
            catch (Exception ex) { ex.LogException(); }
        }
    }
}
