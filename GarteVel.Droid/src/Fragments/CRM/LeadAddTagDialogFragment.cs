/*
 * Shows a small dialog where the user types a tag name and creates it through a LeadTagViewModel,
 * then closes and hands the typed name to the caller through CloseData. OnCreateView finds the
 * views, styles them and creates the view model. OnResume attaches the text and click handlers,
 * and OnPause detaches them. While the field is empty, the Add label is drawn with an 80 alpha
 * colour, and a tap on it does nothing. Any exception in these steps is logged and not rethrown.
 */
using System;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using GarteVel.LocalizeStrings;
using GarteVel.ViewModels;

namespace GarteVel.Droid.Fragments.CRM
{

    public class LeadAddTagDialogFragment : Android.Support.V4.App.DialogFragment
    {
        public LeadAddTagDialogFragment()
        {
        }

        TextView txtCancel;
        TextView txtAdd;
        TextInputEditText edtName;
        /// <summary>
        /// Set by the caller before or after showing. It is invoked only after a successful create,
        /// with the entered tag name, and it may be left null.
        /// </summary>
        public Action<string> CloseData;

        public LeadTagViewModel _leadTagViewModel;

        public static LeadAddTagDialogFragment NewInstace()
        {
            return new LeadAddTagDialogFragment();
        }

        public override void OnStart()
        {
            base.OnStart();
            // Runs each time the dialog starts. It makes the window span the screen width with
            // content height, and replaces the default frame with a transparent background inset
            // by 20 pixels on every side, so the layout's own background shows with a margin.
            Dialog.Window.SetLayout(Android.Views.ViewGroup.LayoutParams.MatchParent, Android.Views.ViewGroup.LayoutParams.WrapContent);
            ColorDrawable dialogColor = new ColorDrawable(Android.Graphics.Color.Transparent);
            InsetDrawable inset = new InsetDrawable(dialogColor, 20);
            Dialog.Window.SetBackgroundDrawable(inset);
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.dialog_lead_tag, container, false);
            try
            {
                var txtTitle = view.FindViewById<TextView>(Resource.Id.txtTitle);
                edtName = view.FindViewById<TextInputEditText>(Resource.Id.edtName);
                txtCancel = view.FindViewById<TextView>(Resource.Id.txtCancel);
                txtAdd = view.FindViewById<TextView>(Resource.Id.txtAdd);

                txtTitle.Text = LocalizationResources.AddTag;
                txtTitle.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                edtName.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtCancel.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtAdd.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);

                edtName.SetTextColor(Utils.TopNavBackgroundColor);
                txtCancel.SetTextColor(Utils.TopNavBackgroundColor);
                txtAdd.SetTextColor(Utils.SetBackgroundColorAlpha(80));
                _leadTagViewModel = new LeadTagViewModel();
           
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
                // Handlers are attached here and removed in OnPause, so each pause and resume
                // cycle has exactly one subscription. If OnCreateView failed and left these fields
                // null, the exception is caught and logged, and the dialog gets no handlers.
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

        private void TxtCancel_Click(object sender, EventArgs e)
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

        private void EdtName_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Gives visual feedback only: full colour when text is present, the faded 80 alpha
                // colour when the field is cleared. The empty check in TxtAdd_Click is what
                // actually blocks an empty tag.
                txtAdd.SetTextColor(!string.IsNullOrEmpty(e.Text.ToString()) ? Utils.TopNavBackgroundColor : Utils.SetBackgroundColorAlpha(80));
            }
            catch (Exception ex)
            {
                ex.LogException();

            }

        }

        private async void TxtAdd_Click(object sender, EventArgs e)
        {
            try
            {
                // An empty name does nothing. Without a network, the method returns silently and
                // the dialog stays open.
                if (!string.IsNullOrEmpty(edtName.Text))
                {
                    if (!Utils.IsNetworkAvailable)
                    {
                        return;
                    }

                    // The dialog closes and CloseData fires only when the view model reports true.
                    // On false, the dialog stays open with the text intact so the user can retry.
                    var isTagsUpdated = await _leadTagViewModel.CreateTagAsync(edtName.Text);
                    if (isTagsUpdated)
                    {
                        Dialog.Dismiss();
                        if(CloseData!=null)
                        CloseData(edtName.Text);
                    }

                }
            }
            catch (Exception ex)
            {
                LoadingIndicator.Instance.Dismiss();
                ex.LogException();

            }

        }
    }

}
