/*
 * Shows a small progress dialog with a title given to NewInstance. The user cannot close it with
 * the back key, so the caller must dismiss it when its work is done.
 */
using System;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.ViewModels;

namespace GarteVel.Droid.Fragments
{
    public class LoaderDialogFragment : DialogFragment
    {
        #region --Properties--
        string _title;
        #endregion

        #region --Constructor--
        public static LoaderDialogFragment NewInstance(string title)
        {
            // The title lives only in a field, so a fragment recreated by the system has a null
            // title.
            return new LoaderDialogFragment() { _title = title };
        }
        #endregion

        #region --SetDialog
        public override void OnStart()
        {
            base.OnStart();

            // The window wraps its content, and the transparent background is inset by 20 pixels
            // on each side.
            Dialog.Window.SetLayout(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            ColorDrawable colorDrawableRoot = new ColorDrawable(Color.Transparent);
            Dialog.Window.SetBackgroundDrawable(new InsetDrawable(colorDrawableRoot, 20));
            // Set on the Dialog in OnStart, so the back key does not close the loader and only
            // code that dismisses it can.
            Dialog.SetCancelable(false);
        }
        #endregion

        #region --OnCreateView--
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.PopupLoader, container, false);
            try
            {
                TextView txtTitle = view.FindViewById<TextView>(Resource.Id.txtTitle);
                ProgressBar prgLoader = view.FindViewById<ProgressBar>(Resource.Id.progressDialog);
                txtTitle.Text = _title;
                // Tints the spinner with the navigation bar colour by multiplying that colour into
                // the indeterminate drawable.
                prgLoader.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return view;
        }
        #endregion
    }
}
