/*
 * Collects a new tag name in a dialog and creates the tag through a view model when Add is tapped.
 * The window fills the screen width and sits on a transparent, inset background. Click and text
 * handlers are attached in OnResume and removed in OnPause, so they are live only while the dialog
 * is in the foreground. The Add label stays dimmed while the box is empty. After a successful
 * create, the dialog closes and CloseData receives the name. Exceptions in each step are logged,
 * not rethrown.
 */
using System;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Plugin.FirebasePushNotification;

namespace GarteVel.Droid.Fragments.Employee
{
    public class EmployeeAddDialogFragment : DialogFragment
    {
        #region UI
        TextView txtCancel;
        TextView txtAdd;
        Android.Support.Design.Widget.TextInputEditText edtName;
        #endregion

        #region Events
        /// <summary>
        /// Optional callback set by the caller. It is invoked with the entered name only when
        /// CreateTagAsync returns true, after the dialog has been dismissed.
        /// </summary>
        public Action<string> CloseData;
        #endregion
        /// <summary>
        /// Takes no arguments and sets no Bundle, so the caller assigns CloseData on the returned
        /// instance.
        /// </summary>
        public static EmployeeAddDialogFragment NewInstace()
        {
            var fragment = new EmployeeAddDialogFragment();
            return fragment;
        }
        /// <summary>
        /// Created in OnCreateView and used by TxtAdd_Click to create the tag.
        /// </summary>
        GarteVel.ViewModels.EmployeeTagViewModel _employeeTagViewModel;

        #region Init Methods

        public override void OnStart()
        {
            base.OnStart();
            // Full width and content height. The 20-pixel inset on a transparent drawable leaves a
            // margin around the dialog.
            Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            var color = new ColorDrawable(Color.Transparent);
            var inset = new InsetDrawable(color, 20);
            Dialog.Window.SetBackgroundDrawable(inset);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.employeetag_dialog_fragment, container, false);
            // A failure here is logged, and the partly set-up view is still returned.
            try
            {
                var txtTitle = view.FindViewById<TextView>(Resource.Id.txtTitle);
                edtName = view.FindViewById<Android.Support.Design.Widget.TextInputEditText>(Resource.Id.edt_name);
                txtCancel = view.FindViewById<TextView>(Resource.Id.txtCancel);
                txtAdd = view.FindViewById<TextView>(Resource.Id.txtAdd);

                txtTitle.Text = GarteVel.LocalizeStrings.LocalizationResources.AddTag;

                _employeeTagViewModel = new GarteVel.ViewModels.EmployeeTagViewModel();

                txtTitle.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                edtName.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtCancel.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtAdd.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);

                txtCancel.SetTextColor(Utils.TopNavBackgroundColor);
                // An alpha of 80 dims Add at first, matching the empty-text branch of
                // EdtName_TextChanged.
                txtAdd.SetTextColor(Utils.SetBackgroundColorAlpha(80));

            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return view;
        }
        #endregion

        #region overriden Events
        public override void OnResume()
        {
            try
            {
                base.OnResume();
                // Each subscription is paired with a removal in OnPause, so resuming again does
                // not attach the handlers twice.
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
        #endregion

        #region Events

        void TxtCancel_Click(object sender, EventArgs e)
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

        void EdtName_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            try
            {
                // e.Text holds the box's whole current text, so the colour follows whether the box
                // is empty or not.
                if (!string.IsNullOrEmpty(e.Text.ToString()))
                {
                    txtAdd.SetTextColor(Utils.TopNavBackgroundColor);
                }
                else
                {
                    txtAdd.SetTextColor(Utils.SetBackgroundColorAlpha(80));
                }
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
                // An empty name does nothing. Without a network, the method returns without a
                // message.
                if (!string.IsNullOrEmpty(edtName.Text))
                {
                    if (!Utils.IsNetworkAvailable)
                    {
                        return;
                    }
                    var result = await _employeeTagViewModel.CreateTagAsync(edtName.Text);
                    if(result)
                    {
                        // The dialog is dismissed first, then the callback reads the name from the
                        // still-referenced edit box.
                        Dialog.Dismiss();
                        CloseData?.Invoke(edtName.Text);
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure the shared loading indicator is dismissed so it does not stay on
                // screen, then the exception is logged.
                LoadingIndicator.Instance.Dismiss();
                ex.LogException();
            }
        }
        #endregion
    }
}
