/*
 * Presents a searchable picker of payment journals inside RegisterPaymentActivity and hands the
 * chosen record to the SelectJournal callback. The data and the filtering live in the host
 * activity's view model. Init loads journals through it, and BindData writes the selected id and
 * the search text into it before reading PaymentFilterJournalItems back into the list. Create the
 * dialog through NewInstace and set SelectJournal before showing it. Without that callback the
 * dialog closes as soon as its view is built. Choosing a record goes through AddJournal, and
 * cancelling only dismisses.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Activity.Invoice;
using GarteVel.Droid.Adapter.Invoice;
using Android.Graphics.Drawables;
using GarteVel.Models;
using Android.Text;
using Android.Graphics;

namespace GarteVel.Droid.Fragments.Invoice
{
    public class JournalDialogFragment : Android.Support.V4.App.DialogFragment
    {
        TextView txtOrderLineCancel;
        LinearLayout lnrPopupEmpty;
        EditText edtSearch;
        RelativeLayout rltLoader;
        ListView lstPriceList;
        ImageView imgSearchCancel;
        private JournalDialogAdapter journalDialogAdapter;
        public Action<BaseTitleModel> SelectJournal;
        /// <summary>
        /// Id of the currently selected journal, copied into the view model on every BindData call.
        /// </summary>
        int _journalId;
        /// <summary>
        /// Create Instance of class
        /// </summary>
        /// <returns>The instace.</returns>
        /// <param name="journalId">Journal identifier.</param>
        public static JournalDialogFragment NewInstace(int journalId)
        {
            // The id lives only on the instance, not in Arguments, so it does not survive the
            // fragment being recreated by the system; a recreated picker closes itself.
            JournalDialogFragment selectPriceFragment = new JournalDialogFragment();
            selectPriceFragment._journalId = journalId;
            return selectPriceFragment;
        }
        public override void OnStart()
        {
            base.OnStart();
            // Full width and content height, on a transparent background inset 20 pixels on each
            // side so a margin surrounds the layout.
            Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            ColorDrawable dw = new ColorDrawable(Color.Transparent);
            InsetDrawable back = new InsetDrawable(dw, 20);
            Dialog.Window.SetBackgroundDrawable(back);
        }
        /// <summary>
        /// Initilaze UI components
        /// </summary>
        /// <param name="inflater">Inflater.</param>
        /// <param name="container">Container.</param>
        /// <param name="savedInstanceState">Saved instance state.</param>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The order-line tax layout is reused for this picker; the title, hint and list
            // content are set below.
            View view = inflater.Inflate(Resource.Layout.layout_orderline_tax, container, false);
            try
            {
                // A recreated dialog has lost its SelectJournal callback, so it closes itself.
                if (SelectJournal == null) Dismiss();
                TextView txtOrderLineTitle = view.FindViewById<TextView>(Resource.Id.txtOrderLineTitle);
                LinearLayout lnrOrderLineTtile = view.FindViewById<LinearLayout>(Resource.Id.lnrOrderLineTtile);
                lnrPopupEmpty = view.FindViewById<LinearLayout>(Resource.Id.lnrPopupEmpty);
                edtSearch = view.FindViewById<EditText>(Resource.Id._edtSearch);
                RelativeLayout rltOrderLineSearch = view.FindViewById<RelativeLayout>(Resource.Id.rltSelectTaxSearch);
                lstPriceList = view.FindViewById<ListView>(Resource.Id.lstOrderLineSelectTax);
                rltLoader = view.FindViewById<RelativeLayout>(Resource.Id.rltLoader);
                txtOrderLineCancel = view.FindViewById<TextView>(Resource.Id.txtOrderLineCancel);
                imgSearchCancel = view.FindViewById<ImageView>(Resource.Id.imgSearchCancel);
                // The loader is shown and the empty view hidden until Init has loaded and bound
                // the data.
                rltLoader.Visibility = ViewStates.Visible;
                lnrPopupEmpty.Visibility = ViewStates.Gone;

                TextView txtLoading = view.FindViewById<TextView>(Resource.Id.txtLoading);
                txtLoading.SetTypeface(FontFactory.GetRobotoRegular(Activity), TypefaceStyle.Normal);
                txtLoading.Text = Resources.GetString(Resource.String.Cloud_List_Data_Loading);
                ProgressBar pgLoader = view.FindViewById<ProgressBar>(Resource.Id.pgLoader);
                pgLoader.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);

                txtOrderLineTitle.Text = Resources.GetString(Resource.String.Cloud_Select_Journal);

                edtSearch.Hint = Resources.GetString(Resource.String.Cloud_Search);
                edtSearch.SetTypeface(FontFactory.GetRobotoMedium(Activity), TypefaceStyle.Normal);
                // Init is async void and not awaited, so it returns at its first await and the
                // view is returned while journals are still loading.
                Init();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return view;
        }
        /// <summary>
        /// This Event call when redirect to page again after done activity
        /// </summary>
        public override void OnResume()
        {
            try
            {
                base.OnResume();
                edtSearch.TextChanged += EdtSearch_TextChanged;
                txtOrderLineCancel.Click += TxtOrderLineCancel_Click;
                imgSearchCancel.Click += ImgSearchCancel_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// This Event call when again redirect to previous page or redirect
        /// another page
        /// </summary>
        public override void OnPause()
        {
            try
            {
                base.OnPause();
                edtSearch.TextChanged -= EdtSearch_TextChanged;
                txtOrderLineCancel.Click -= TxtOrderLineCancel_Click;
                imgSearchCancel.Click -= ImgSearchCancel_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Init method to call api data
        /// </summary>
        async void Init()
        {
            try
            {
                // Both the view model and the isZeroAmount flag come from the host; if the host is
                // not a RegisterPaymentActivity the cast yields null and the resulting exception
                // is caught below.
                await (Activity as RegisterPaymentActivity).viewModel.LoadJournalApiAsync((Activity as RegisterPaymentActivity).isZeroAmount);
                rltLoader.Visibility = ViewStates.Gone;
                BindData();
            }
            catch (Exception ex)
            {
                // The loader is hidden on failure too, so the spinner does not stay up after a
                // failed load; the list is left unbound.
                rltLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        void EdtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Any change, even clearing the box, shows the cancel icon; only a tap on it with
                // an empty box hides it again.
                imgSearchCancel.Visibility = ViewStates.Visible;
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        void ImgSearchCancel_Click(object sender, EventArgs e)
        {
            try
            {
                try
                {
                    // With text present, the first tap clears it, which raises TextChanged and
                    // rebinds with an empty search. With the box already empty, a tap hides the
                    // keyboard and the icon.
                    if (String.IsNullOrEmpty(edtSearch.Text))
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
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// This method call to fill listview data
        /// </summary>
        void BindData()
        {
            try
            {
                (Activity as RegisterPaymentActivity).viewModel.SelectPaymentId = _journalId;
                (Activity as RegisterPaymentActivity).viewModel.CustomerPaymentJournalFilterData(edtSearch.Text);
                // After the view model has been given the selected id and the search text, a count
                // of zero swaps the list for lnrPopupEmpty.
                if ((Activity as RegisterPaymentActivity).viewModel.PaymentFilterJournalItems.Count > 0)
                {
                    lnrPopupEmpty.Visibility = ViewStates.Gone;
                    lstPriceList.Visibility = ViewStates.Visible;
                    // One adapter is created on the first non-empty result; later results are
                    // pushed into it through UpdateItem, so the ListView keeps the same adapter.
                    if (journalDialogAdapter == null)
                    {
                        journalDialogAdapter = new JournalDialogAdapter(Activity, (Activity as RegisterPaymentActivity).viewModel.PaymentFilterJournalItems, this);
                        lstPriceList.Adapter = journalDialogAdapter;
                    }
                    else
                    {
                        journalDialogAdapter.UpdateItem((Activity as RegisterPaymentActivity).viewModel.PaymentFilterJournalItems, this);
                    }
                }
                else
                {
                    lnrPopupEmpty.Visibility = ViewStates.Visible;
                    lstPriceList.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// This Method dismiss popup and return record
        /// </summary>
        /// <param name="addJournal">Add journal.</param>
        public void AddJournal(BaseTitleModel addJournal)
        {
            try
            {
                // The dialog is dismissed before the callback runs; with no callback set, the
                // chosen record is dropped after closing.
                Dialog.Dismiss();
                SelectJournal?.Invoke(addJournal);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// This Event call to dismiss popup
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">EventArgs</param>
        void TxtOrderLineCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // Closes without invoking SelectJournal, so no record is passed back.
                Dialog.Dismiss();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
