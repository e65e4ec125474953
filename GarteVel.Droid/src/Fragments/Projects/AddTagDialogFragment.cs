/*
 * Shows a dialog where the user types a tag name and adds it. OnCreateView inflates and styles the
 * views and creates the TaskTagViewModel. OnResume attaches the text and click handlers, and
 * OnPause detaches them. While the dialog is in the foreground, typing recolors the Add label.
 * Tapping Add sends the name to the view model, and only a successful result closes the dialog and
 * passes the name to the CloseData callback.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Widget;
using GarteVel.LocalizeStrings;
using GarteVel.ViewModels;
using System;
using _Android = global::Android;

namespace GarteVel.Droid.Fragments.Projects
{
    public class AddTagDialogFragment : Android.Support.V4.App.DialogFragment
    {
        #region Declaration

        private TextView txtCancel;
        private TextView txtAdd;
        private TextInputEditText edtName;

        /// <summary>
        /// Set by the caller; invoked with the entered tag name only after the tag was created and
        /// the dialog dismissed.
        /// </summary>
        public Action<string> CloseData;

        public TaskTagViewModel _taskTagViewModel;
        #endregion

        #region "Methods"

        /// <summary>
        /// Plain factory; no Arguments bundle is set, so nothing is restored from Arguments when
        /// the fragment is rebuilt.
        /// </summary>
        public static AddTagDialogFragment NewInstace()
        {
            var frag = new AddTagDialogFragment();
            return frag;
        }

        public override void OnStart()
        {
            base.OnStart();

            // The dialog is stretched to full width, and its height follows the content.
            Dialog.Window.SetLayout(
                ViewGroup.LayoutParams.MatchParent,
                ViewGroup.LayoutParams.WrapContent);

            var colorDrawable = new ColorDrawable(Android.Graphics.Color.Transparent);
            // A transparent background inset by 20 pixels on each side leaves a margin around the
            // full-width dialog.
            var inset = new InsetDrawable(colorDrawable, 20);
            Dialog.Window.SetBackgroundDrawable(inset);

        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View rootView = inflater.Inflate(Resource.Layout.row_add_tag, container, false);
            try
            {

                var txtHeader = (TextView)rootView.FindViewById(Resource.Id.txtHeader);
                edtName = (TextInputEditText)rootView.FindViewById(Resource.Id.edtName);
                txtCancel = (TextView)rootView.FindViewById(Resource.Id.txtCancel);
                txtAdd = (TextView)rootView.FindViewById(Resource.Id.txtAdd);

                txtHeader.Text = LocalizationResources.AddTag;

                _taskTagViewModel = new TaskTagViewModel();

                txtHeader.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                edtName.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtCancel.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtAdd.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);

                edtName.SetTextColor(Utils.TopNavBackgroundColor);
                txtCancel.SetTextColor(Utils.TopNavBackgroundColor);
                // Add starts in the Utils.SetBackgroundColorAlpha(80) color because the name field
                // starts empty; EdtName_TextChanged swaps it as text comes and goes.
                txtAdd.SetTextColor(Utils.SetBackgroundColorAlpha(80));

            }
            catch (Exception ex)
            {
                ex.LogException();
            }

            return rootView;

        }
        public override void OnResume()
        {
            try
            {
                base.OnResume();
                // Handlers are attached here and removed in OnPause, so they fire only while the
                // fragment is resumed.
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

        #region "Event Method"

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

        private void EdtName_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            try
            {
                // Non-empty text gives Add the TopNavBackgroundColor; clearing the field returns
                // it to the alpha-80 color.
                if (!string.IsNullOrEmpty((e.Text).ToString()))
                {
                    txtAdd.SetTextColor(Utils.TopNavBackgroundColor);
                }
                else
                    txtAdd.SetTextColor(Utils.SetBackgroundColorAlpha(80));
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
                // An empty name does nothing, and a false result from CreateTagAsync leaves the
                // dialog open for another try.
                if (!string.IsNullOrEmpty(edtName.Text))
                {
                    var result = await _taskTagViewModel.CreateTagAsync(edtName.Text);
                    if (result)
                    {
                        Dialog.Dismiss();
                        CloseData?.Invoke(edtName.Text);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure dismisses the shared LoadingIndicator before logging.
                LoadingIndicator.Instance.Dismiss();
                ex.LogException();
            }
        }

        #endregion


        #endregion
    }
}
