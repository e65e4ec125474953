/*
 * A dialog that asks for a tag name and creates the tag through MeetingTagViewModel. OnStart sizes
 * the window, and OnCreateView styles the views and builds the view model. Handlers are attached
 * in OnResume and detached in OnPause. The Add label is dimmed while the name is empty. Tapping it
 * with a name while online calls CreateTagAsync, and on success the dialog closes and hands the
 * name to CloseData.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Helper;
using GarteVel.LocalizeStrings;
using GarteVel.Models;
using GarteVel.ViewModels;
using System;

namespace GarteVel.Droid.Fragments.Meeting
{
    public class MeetingAddTagDialogFragment : DialogFragment
    {
        TextView txtCancel, txtAdd;
        TextInputEditText edtName;

        /// <summary>
        /// The callback receives the tag name and is invoked only after CreateTagAsync reports
        /// success.
        /// </summary>
        public Action<string> CloseData;

        MeetingTagViewModel _meetingTagViewModel;

        public static MeetingAddTagDialogFragment NewInstace()
        {
            var dialog = new MeetingAddTagDialogFragment();
            return dialog;
        }

        public override void OnStart()
        {
            base.OnStart();
            // The width matches the parent and the height wraps the content.
            Dialog.Window.SetLayout(WindowManagerLayoutParams.MatchParent, WindowManagerLayoutParams.WrapContent);
            var d = new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent);
            // The transparent background is inset by 20 pixels on each side, leaving a margin
            // between the dialog content and the window edges.
            var inset = new Android.Graphics.Drawables.InsetDrawable(d, 20);
            Dialog.Window.SetBackgroundDrawable(inset);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.create_taskaddtagdialog, container, false);
            try
            {
                var txtHeading = view.FindViewById<TextView>(Resource.Id.txtHeading);
                edtName = view.FindViewById<TextInputEditText>(Resource.Id.edtName);
                txtCancel = view.FindViewById<TextView>(Resource.Id.txtCancel);
                txtAdd = view.FindViewById<TextView>(Resource.Id.txtAdd);

                txtHeading.Text = LocalizationResources.AddTag;

                txtHeading.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                edtName.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtCancel.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtAdd.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);

                edtName.SetTextColor(Utils.TopNavBackgroundColor);
                txtCancel.SetTextColor(Utils.TopNavBackgroundColor);
                // Add starts dimmed at alpha 80 because the name field starts empty, and
                // EdtName_TextChanged toggles it from here.
                txtAdd.SetTextColor(Utils.SetBackgroundColorAlpha(80));

                _meetingTagViewModel = new MeetingTagViewModel();
                _meetingTagViewModel.FilterData("");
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
                edtName.TextChanged += EdtName_TextChanged;
                txtCancel.Click += TxtCancel_Click;
                txtAdd.Click += TxtAdd_Click;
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
                edtName.TextChanged -= EdtName_TextChanged;
                txtCancel.Click -= TxtCancel_Click;
                txtAdd.Click -= TxtAdd_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        void TxtCancel_Click(object sender, System.EventArgs e)
        {
            try
            {
                Dialog.Dismiss();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }


        void EdtName_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // This changes colour only and does not disable the label, so TxtAdd_Click
                // performs its own empty check.
                txtAdd.SetTextColor(!string.IsNullOrEmpty(e.Text.ToString()) ? Utils.TopNavBackgroundColor : Utils.SetBackgroundColorAlpha(80));

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        async void TxtAdd_Click(object sender, EventArgs e)
        {
            try
            {
                // An empty name or no network leaves the dialog open without any message.
                if (!string.IsNullOrEmpty(edtName.Text))
                {
                    if (!Utils.IsNetworkAvailable)
                        return;

                    bool isSuccess = await _meetingTagViewModel.CreateTagAsync(edtName.Text);
                    if (isSuccess)
                    {
                        // The dialog is dismissed before the callback runs, and the name is still
                        // read from the field for the callback.
                        Dialog.Dismiss();
                        CloseData?.Invoke(edtName.Text);
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure the shared loading indicator is dismissed, the exception is logged
                // and the dialog stays open.
                LoadingIndicator.Instance.Dismiss();
                ex.LogException();
            }
        }
    }
}
