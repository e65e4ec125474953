using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Adapter;
using GarteVel.LocalizeStrings;
using GarteVel.ViewModels;

namespace GarteVel.Droid.Fragments
{
    public class PaymentTermsDialogFragment : DialogFragment
    {
        TextView txtOrderLineCancel;
        LinearLayout lnrPopupEmpty;
        EditText edtSearch;
        ImageView imgSearchCancel;
        RelativeLayout rltLoader;
        ListView lstPaymentTerms;
        /// <summary>
        /// Receives the picked term; AddPaymentTerms calls it after the dialog closes, and a null
        /// value makes OnCreateView dismiss the dialog straight away.
        /// </summary>
        public Action<Models.BaseTitleModel> AddPaymentTermsData;
        /// <summary>
        /// Built on the first BindData pass that finds items and reused by every later pass.
        /// </summary>
        PaymentTermsDialogAdapter paymentTermsDialogAdapter;
        public CreateQuotationViewModel _createQuotationViewModel;
        /// <summary>
        /// Id of the term already selected; BindData copies it into SelectQuotationId before each
        /// filter pass.
        /// </summary>
        int _paymentId;
        /// <summary>
        /// The id is kept only in a field, not in arguments, so it is lost if the system recreates
        /// the fragment; a recreated picker closes itself.
        /// </summary>
        public static PaymentTermsDialogFragment NewInstace(int paymentId)
        {
            var dlgFrag = new PaymentTermsDialogFragment { _paymentId = paymentId };
            return dlgFrag;
        }


        public override void OnStart()
        {
            base.OnStart();
            // Full screen width, height sized to the content.
            Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

            var color = new ColorDrawable(Color.Transparent);
            // The transparent inset leaves a 20 pixel empty margin on all four sides, so the
            // full-width window does not reach the screen edges.
            var inset = new InsetDrawable(color, 20);
            Dialog.Window.SetBackgroundDrawable(inset);
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the dialog adds the view to its own window.
            View view = inflater.Inflate(Resource.Layout.dialog_search_list, container, false);
            try
            {
                // A recreated dialog has lost its AddPaymentTermsData callback, so it closes itself.
                if (AddPaymentTermsData == null) Dismiss();

                TextView txtTitle = view.FindViewById<TextView>(Resource.Id.txtTitle);
                txtOrderLineCancel = view.FindViewById<TextView>(Resource.Id.txtOrderLineCancel);
                RelativeLayout relSearch = view.FindViewById<RelativeLayout>(Resource.Id.relSearch);
                lnrPopupEmpty = view.FindViewById<LinearLayout>(Resource.Id.lnrPopupEmpty);
                edtSearch = view.FindViewById<EditText>(Resource.Id.edtSearch);
                imgSearchCancel = view.FindViewById<ImageView>(Resource.Id.imgSearchCancel);
                RelativeLayout RltList = view.FindViewById<RelativeLayout>(Resource.Id.RltList);
                lstPaymentTerms = view.FindViewById<ListView>(Resource.Id.lstTrack);
                rltLoader = view.FindViewById<RelativeLayout>(Resource.Id.loading_indicator);
                // Loader is shown here and hidden by Init on both its success and failure paths.
                rltLoader.Visibility = ViewStates.Visible;
                lnrPopupEmpty.Visibility = ViewStates.Gone;
                TextView txtListEmpty = view.FindViewById<TextView>(Resource.Id.txtListEmpty);
                txtListEmpty.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtListEmpty.Text = Resources.GetString(Resource.String.no_data_available_aa);
                ProgressBar progressBar = view.FindViewById<ProgressBar>(Resource.Id.progressBar);
                progressBar.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);
                // A fresh view model per created view, so each new view loads the terms from the
                // API again.
                _createQuotationViewModel = new CreateQuotationViewModel();
                edtSearch.Hint = Resources.GetString(Resource.String.SearchHere1);
                edtSearch.SetTypeface(FontFactory.GetRobotoMedium(Activity), TypefaceStyle.Normal);
                txtTitle.Text = LocalizationResources.PaymentTerms;
                // Init is async void and returns at its first await, so the view is returned while
                // the load runs; its exceptions are caught inside Init.
                Init();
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
                // Subscribing here and unsubscribing in OnPause stops a handler being added twice
                // when the dialog is paused and resumed.
                edtSearch.TextChanged += EdtSearch_TextChanged;
                imgSearchCancel.Click += ImgSearchCancel_Click;
                txtOrderLineCancel.Click += TxtOrderLineCancel_Click;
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
                txtOrderLineCancel.Click -= TxtOrderLineCancel_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        async void Init()
        {
            try
            {
                // Unlike a reset-then-load sequence, this goes straight to the load; BindData runs
                // only after it returns.
                await _createQuotationViewModel.LoadPaymentTermsApiAsync();
                rltLoader.Visibility = ViewStates.Gone;
                BindData();
            }
            catch (Exception ex)
            {
                // On failure BindData is skipped, so the empty message stays hidden.
                rltLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        /// <summary>
        /// Two-step clear: with text "ab" a tap empties the box, which raises TextChanged, shows
        /// the icon again and rebinds with an empty filter; a second tap on the empty box hides the
        /// keyboard and the icon.
        /// </summary>
        void ImgSearchCancel_Click(object sender, EventArgs e)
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

        void EdtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {

                // Every change, even clearing to empty, shows the icon; only ImgSearchCancel_Click
                // hides it.
                imgSearchCancel.Visibility = ViewStates.Visible;
                // Filtering runs on each change, so typing "ab" runs one pass for "a" and one for
                // "ab".
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        void BindData()
        {
            try
            {
                // The selected id is set before each filter pass, so the filtered items are built
                // against it.
                _createQuotationViewModel.SelectQuotationId = _paymentId;
                _createQuotationViewModel.CustomerFilterData(edtSearch.Text);

                // No matches show the empty message and hide the list; the adapter keeps its
                // previous items.
                if (_createQuotationViewModel.QuotationFiltertems.Count > 0)
                {
                    lnrPopupEmpty.Visibility = ViewStates.Gone;
                    lstPaymentTerms.Visibility = ViewStates.Visible;
                    if (paymentTermsDialogAdapter == null)
                    {
                        // The fragment itself is passed to the adapter together with the filtered
                        // items.
                        paymentTermsDialogAdapter = new PaymentTermsDialogAdapter(Activity, _createQuotationViewModel.QuotationFiltertems, this);
                        lstPaymentTerms.Adapter = paymentTermsDialogAdapter;
                    }
                    else
                    {
                        // Later passes give the new items to the existing adapter rather than
                        // replacing the ListView's adapter.
                        paymentTermsDialogAdapter.UpdateItem(_createQuotationViewModel.QuotationFiltertems, this);
                    }
                }
                else
                {
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    lstPaymentTerms.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Public entry for a picked term: the dialog is dismissed first, then the callback runs;
        /// with no callback set it only closes.
        /// </summary>
        public void AddPaymentTerms(Models.BaseTitleModel addPaymentTerms)
        {
            try
            {
                Dialog.Dismiss();
                AddPaymentTermsData?.Invoke(addPaymentTerms);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Closes without calling AddPaymentTermsData, so the caller receives no term.
        /// </summary>
        void TxtOrderLineCancel_Click(object sender, EventArgs e)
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
    }

}
