/*
 * Shows a searchable dialog list of round-off options and hands the chosen option string back
 * through the AddApplyRoundOff callback. A caller builds it with NewInstace, passing the option
 * currently in use, and sets AddApplyRoundOff before showing it. OnCreateView finds the views of
 * the shared Common layout, creates a CreateQuotationViewModel and calls BindData. BindData
 * filters the view model's items by the search box text and then fills the list or shows the empty
 * panel. Each edit in the search box runs BindData again. The adapter is given this fragment, and
 * AddApplyRoundOffPosition closes the dialog before passing the chosen string to the callback.
 */
using System;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using GarteVel.ViewModels;
using Android.Widget;
using GarteVel.Droid.Adapter;
using GarteVel.Models;
using Android.Text;
using Android.Graphics.Drawables;
using Android.Content;
using Android.Graphics;
using GarteVel.Helpers;

namespace GarteVel.Droid.Fragments
{
    public class ApplyRoundOffDialogFragment : DialogFragment
    {
        private TextView txtProjectDialogCancel;
        private LinearLayout lnrPopupEmpty;
        private EditText edtSearch;
        private RelativeLayout rltLoader;
        private ListView lstApplyRoundoff;
        private ImageView imgSearchCancel;
        /// <summary>
        /// Receives the chosen option string. The caller sets it, and it is lost when the system
        /// re-creates the fragment, which OnCreateView checks for.
        /// </summary>
        public Action<string> AddApplyRoundOff;

        /// <summary>
        /// Built on the first BindData that finds items and reused afterwards, so later searches
        /// only pass new items to it.
        /// </summary>
        ApplyRoundOffDialogAdapter applyRoundOffDialogAdapter;
        /// <summary>
        /// Created anew in every OnCreateView; BindData reads its filtered items.
        /// </summary>
        public CreateQuotationViewModel _createQuotationViewModel;
        /// <summary>
        /// The option in use when the dialog opened; it is passed to the adapter on every bind.
        /// </summary>
        private string _applyRoundOffText;

        /// <summary>
        /// The current option text is kept on the instance, not in Arguments. A fragment the system
        /// re-creates gets null here and closes itself.
        /// </summary>
        public static ApplyRoundOffDialogFragment NewInstace(string applyRoundOffText)
        {
            return new ApplyRoundOffDialogFragment { _applyRoundOffText = applyRoundOffText };
        }

        public override void OnStart()
        {
            base.OnStart();
            // The window fills the screen width and its height fits the content; this runs after
            // base.OnStart, when the dialog and its window are in place.
            this.Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            ColorDrawable cd = new ColorDrawable(Color.Transparent);
            // A transparent background inset by 20 pixels on each side leaves a margin around the
            // content of the full-width window.
            InsetDrawable insetDrawable = new InsetDrawable(cd, 20);
            this.Dialog.Window.SetBackgroundDrawable(insetDrawable);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The Common layout is also used by the fiscal position dialog, so the ids below are
            // its generic ones.
            View rootView = inflater.Inflate(Resource.Layout.Common, container, false);

            // Any failure during setup is logged, and the partly set-up view is still returned.
            try
            {
                // A recreated dialog has lost its AddApplyRoundOff callback, so it closes itself.
                if (AddApplyRoundOff == null) Dismiss();
                // Setup below still runs after a Dismiss call, because the method does not return
                // early.
                TextView textProjectHeader = rootView.FindViewById<TextView>(Resource.Id.txtCommonHeader);
                txtProjectDialogCancel = rootView.FindViewById<TextView>(Resource.Id.txtCommonDialogCancel);
                RelativeLayout rltContainer = rootView.FindViewById<RelativeLayout>(Resource.Id.rltCommonContainer);
                lnrPopupEmpty = rootView.FindViewById<LinearLayout>(Resource.Id.lnrCommonempty);
                edtSearch = rootView.FindViewById<EditText>(Resource.Id.edtCommonSearch);
                imgSearchCancel = rootView.FindViewById<ImageView>(Resource.Id.imgCommonSearchCancel);
                RelativeLayout rltEmptyLayout = rootView.FindViewById<RelativeLayout>(Resource.Id.rltCommonempty);
                lstApplyRoundoff = rootView.FindViewById<ListView>(Resource.Id.lstCommon);
                rltLoader = rootView.FindViewById<RelativeLayout>(Resource.Id.RLTLoader);
                // Nothing is loaded over the network here, so the loader stays hidden; only
                // BindData shows the empty panel.
                rltLoader.Visibility = ViewStates.Gone;
                lnrPopupEmpty.Visibility = ViewStates.Gone;

                TextView noFound = rootView.FindViewById<TextView>(Resource.Id.txtNoFound);
                noFound.SetTypeface(FontFactory.GetRobotoRegular(this.Activity), TypefaceStyle.Normal);
                noFound.Text = Resources.GetString(Resource.String.CommonNotFound);

                ProgressBar progressBar = rootView.FindViewById<ProgressBar>(Resource.Id.prgService);
                progressBar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

                _createQuotationViewModel = new CreateQuotationViewModel();
                textProjectHeader.Text = LocalizeStrings.LocalizationResources.ApplyRoundOff;
                edtSearch.Hint = Resources.GetString(Resource.String.CommonSearch);
                edtSearch.SetTypeface(FontFactory.GetRobotoMedium(this.Activity), TypefaceStyle.Normal);

                // Fills the list once with the current search text, before OnResume attaches the
                // TextChanged handler.
                BindData();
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
                // Handlers are added here and removed in OnPause, so a resume after a pause leaves
                // one subscription instead of two.
                edtSearch.TextChanged += EdtSearch_TextChanged;
                imgSearchCancel.Click += ImgSearchCancel_Click;
                txtProjectDialogCancel.Click += TxtProjectDialogCancel_Click;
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
                edtSearch.TextChanged -= EdtSearch_TextChanged;
                imgSearchCancel.Click -= ImgSearchCancel_Click;
                txtProjectDialogCancel.Click -= TxtProjectDialogCancel_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }


        /// <summary>
        /// A tap while the box holds text clears it, which fires TextChanged, shows the icon again
        /// and rebinds the unfiltered list. A tap on an empty box hides the keyboard and the cancel
        /// icon.
        /// </summary>
        private void ImgSearchCancel_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(edtSearch.Text))
                {
                    Utils.HideKeyboard(edtSearch);
                    imgSearchCancel.Visibility = ViewStates.Gone;
                }
                else
                {
                    edtSearch.Text = string.Empty;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Every edit, including clearing the box, shows the cancel icon and filters the list
        /// again.
        /// </summary>
        private void EdtSearch_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            try
            {
                imgSearchCancel.Visibility = ViewStates.Visible;
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void TxtProjectDialogCancel_Click(object sender, EventArgs e)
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

        /// <summary>
        /// The view model is filtered first and ApplyRoundOffFilterItems is read afterwards; with
        /// no matches the empty panel replaces the list.
        /// </summary>
        public void BindData()
        {
            try
            {
                _createQuotationViewModel.ApplyRoundOffFilterData(edtSearch.Text);

                if (_createQuotationViewModel.ApplyRoundOffFilterItems.Count > 0)
                {
                    lnrPopupEmpty.Visibility = ViewStates.Gone;
                    lstApplyRoundoff.Visibility = ViewStates.Visible;

                    RelativeLayout.LayoutParams layoutParams = (RelativeLayout.LayoutParams)lstApplyRoundoff.LayoutParameters;

                    // With more than two items the list height is fixed at Utils.DpToPixels(170),
                    // so the list scrolls inside the dialog; with fewer the list wraps its
                    // content. For example, three matches give the fixed height and two give wrap
                    // content.
                    if (_createQuotationViewModel.ApplyRoundOffFilterItems.Count > 2)
                    {
                        layoutParams.Height = Utils.DpToPixels(170);
                    }
                    else
                    {
                        layoutParams.Height = ViewGroup.LayoutParams.WrapContent;
                    }

                    lstApplyRoundoff.LayoutParameters = layoutParams;

                    // The first bind creates the adapter and later binds call UpdateItem with the
                    // new filtered items, the same option text and this fragment.
                    if (applyRoundOffDialogAdapter == null)
                    {
                        applyRoundOffDialogAdapter = new ApplyRoundOffDialogAdapter(Activity, _createQuotationViewModel.ApplyRoundOffFilterItems, _applyRoundOffText, this);
                        lstApplyRoundoff.Adapter = applyRoundOffDialogAdapter;
                    }
                    else
                    {
                        applyRoundOffDialogAdapter.UpdateItem(_createQuotationViewModel.ApplyRoundOffFilterItems, _applyRoundOffText, this);
                    }
                }
                else
                {
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    lstApplyRoundoff.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Closes the dialog first and then passes the chosen string to AddApplyRoundOff; if no
        /// callback is set, the dialog only closes.
        /// </summary>
        public void AddApplyRoundOffPosition(string addApplyRoundOff)
        {
            try
            {
                Dialog.Dismiss();
                AddApplyRoundOff?.Invoke(addApplyRoundOff);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
