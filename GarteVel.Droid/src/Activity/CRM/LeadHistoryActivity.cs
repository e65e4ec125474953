/*
 * Shows the message history of a lead or, when started with the IsOpportunity extra, of an
 * opportunity, quotation or invoice chosen by the WhichLead extra. OnCreate reads the intent
 * extras and seeds a LeadHistoryViewModel with the id and the deserialized record. OnResume
 * attaches the refresh and attachment handlers and calls ApiCall. ApiCall either shows cached
 * items at once and refreshes in the background, or shows the loader and waits for the first load.
 * LoadApi fetches through the view model and ends in BindData, which fills the adapter for the
 * current record type or shows the empty view. OnPause detaches the handlers that OnResume
 * attached, so repeated resumes do not stack duplicate subscriptions.
 */
namespace GarteVel.Droid.Activity.CRM
{
    using System;
    using System.Threading.Tasks;
    using Android.App;
    using Android.Content;
    using Android.Content.PM;
    using Android.Graphics;
    using Android.OS;
    using Android.Support.V4.Widget;
    using Android.Support.V7.Widget;
    using Android.Views;
    using Android.Widget;
    using GarteVel.Droid.Adapter.CRM;
    using GarteVel.Droid.Adapter.CRM.Quotation;
    using GarteVel.Droid.Adapter.Invoice;
    using GarteVel.Models;
    using GarteVel.ViewModels;
    using Newtonsoft.Json;
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class LeadHistoryActivity : BaseActivity
    {
        private LinearLayout lnrEmptyView;
        private LinearLayout lnrLoader;
        private RecyclerView recyclerViewLeadHistory;
        private SwipeRefreshLayout swipeRefreshLayoutHistory;
        /// <summary>
        /// Used only on the plain lead path; it is pointed at the view model's LeadMessageItems
        /// list, and the lead adapter is built from this field rather than from the view model.
        /// </summary>
        private System.Collections.Generic.List<LeadMessageModel> _lstLeadMessage;
        private LeadHistoryAdapter _leadHistoryAdapter;
        private LeadHistoryViewModel _leadHistoryViewModel;
        private OpportunityDetailsHistoryAdapter _opportunityDetailsHistoryAdapter;
        private QuotationDetailsHistoryAdapter _quotationDetailsHistoryAdapter;
        private InvoiceDetailsHistoryAdapter _invoiceDetailsHistoryAdapter;
        /// <summary>
        /// Set while a swipe refresh is running so a second pull cannot start an overlapping load.
        /// </summary>
        private bool refreshInProgress;
        /// <summary>
        /// Selects between the plain lead path (false) and the three record types picked by
        /// leadType (true).
        /// </summary>
        private bool isFromOpportunity;
        /// <summary>
        /// Taken from the LeadDetail extra; it is 0 when the extra is absent.
        /// </summary>
        private int _leadId;
        /// <summary>
        /// Assigned only when isFromOpportunity is true, so on the lead path it stays null and
        /// every switch on it falls through to default.
        /// </summary>
        private string leadType;
        private OpportunityModel _objOpportunitydetails;
        private QuotationModel _objQuotationdetails;
        private InvoiceModel _objInvoice;
        private RelativeLayout rltAttachments;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                // Create your application here
                SetContentView(Resource.Layout.activityLeadHistory);

                #region Initialization

                var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                var textViewToolbarTitle = FindViewById<TextView>(Resource.Id.textViewToolbarTitle);
                SetUpActionBar(toolbar, textViewToolbarTitle, Resources.GetString(Resource.String.history));
                textViewToolbarTitle.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);

                recyclerViewLeadHistory = FindViewById<RecyclerView>(Resource.Id.recyclerViewLeadHistory);
                swipeRefreshLayoutHistory = FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefreshLayoutHistory);
                swipeRefreshLayoutHistory.SetColorSchemeColors(Utils.colorSchemes);
                recyclerViewLeadHistory.SetLayoutManager(new LinearLayoutManager(this));

                lnrLoader = FindViewById<LinearLayout>(Resource.Id.lnrLoader);
                lnrEmptyView = FindViewById<LinearLayout>(Resource.Id.lnrEmptyView);

                ImageView imgEmptyView = FindViewById<ImageView>(Resource.Id.imgEmptyView);
                imgEmptyView.SetColorFilter(Utils.TopNavBackgroundColor);

                var progressLoader = FindViewById<ProgressBar>(Resource.Id.progressBarLoader);
                progressLoader.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, Android.Graphics.PorterDuff.Mode.Multiply);

                // The attachments row is forced visible here; its click opens the message composer
                // for the current record.
                rltAttachments = FindViewById<RelativeLayout>(Resource.Id.rltAttachments);
                rltAttachments.Visibility = ViewStates.Visible;

                TextView txtNoDATA = FindViewById<TextView>(Resource.Id.txtNoDATA);
                txtNoDATA.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

                #endregion

                #region Intent

                // Both extras fall back to defaults, 0 and false, so a bare intent opens the plain
                // lead history for id 0.
                _leadId = Intent.GetIntExtra("LeadDetail", 0);
                isFromOpportunity = Intent.GetBooleanExtra("IsOpportunity", false);

                if (isFromOpportunity)
                {
                    // Only the exact values Opportunity, Quotation and Invoice are recognised; any
                    // other value or null leaves all three record models null and makes the later
                    // switches do nothing.
                    leadType = Intent.GetStringExtra("WhichLead");

                    switch (leadType)
                    {
                        case "Opportunity":
                            // The record arrives as a JSON string extra and is turned back into a
                            // model with the Deserialize extension.
                            _objOpportunitydetails = Intent.GetStringExtra("objOpportunity").Deserialize<OpportunityModel>();
                            break;

                        case "Quotation":
                            _objQuotationdetails = Intent.GetStringExtra("objQuotation").Deserialize<QuotationModel>();
                            break;

                        case "Invoice":
                            _objInvoice = Intent.GetStringExtra("objInvoice").Deserialize<InvoiceModel>();
                            break;

                        default:
                            break;
                    }
                }
                // RefId always carries the intent's lead id; the record model for the selected
                // type is attached to the view model in the switch below.
                _leadHistoryViewModel = new LeadHistoryViewModel
                {
                    RefId = _leadId
                };
                // On the lead path leadType is null, and a C# switch on a null string goes to
                // default, so only RefId is set.
                switch (leadType)
                {
                    case "Opportunity":
                        _leadHistoryViewModel.OpportunityItem = _objOpportunitydetails;
                        break;

                    case "Quotation":
                        _leadHistoryViewModel.Quotationtem = _objQuotationdetails;
                        break;

                    case "Invoice":
                        _leadHistoryViewModel.InvoiceItem = _objInvoice;
                        break;

                    default:
                        break;
                }

                #endregion
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Runs on every resume, including a return from SendMessageActivity, so the history is
        /// reloaded each time the screen comes back into view.
        /// </summary>
        protected async override void OnResume()
        {
            try
            {
                base.OnResume();

                #region Events

                // Handlers are attached here and removed in OnPause; without the removal each
                // resume would add one more subscription and a single pull would start several
                // refreshes.
                swipeRefreshLayoutHistory.Refresh += SwipeRefreshLayoutHistory_Refresh;
                rltAttachments.Click += RltAttachments_Click;

                #endregion

                await ApiCall();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        protected override void OnPause()
        {
            try
            {
                base.OnPause();

                #region Events

                swipeRefreshLayoutHistory.Refresh -= SwipeRefreshLayoutHistory_Refresh;
                rltAttachments.Click -= RltAttachments_Click;

                #endregion
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Closes the activity and plays the exit transition after the base back handling.
        /// </summary>
        public override void OnBackPressed()
        {
            try
            {
                base.OnBackPressed();
                Finish();
                Utils.ExitAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            try
            {
                int id = item.ItemId;
                // The toolbar Up button goes through OnBackPressed so it finishes the screen with
                // the same exit animation as the back key.
                if (id == Android.Resource.Id.Home)
                {
                    OnBackPressed();
                    return true;
                }
                return base.OnOptionsItemSelected(item);
            }
            catch (Exception ex)
            {
                ex.LogException();
                return base.OnOptionsItemSelected(item);
            }
        }

        #region User Define Methods

        /// <summary>
        /// Picks the first-load or cached path per record type. When the matching message list is
        /// empty, the loader is shown and the load is awaited. Otherwise the cached items are bound
        /// at once and LoadApi runs without being awaited. For example, on a second resume with 5
        /// opportunity messages already held, the 5 are shown immediately and then replaced when
        /// the fetch finishes.
        /// </summary>
        private async Task ApiCall()
        {
            try
            {
                if (isFromOpportunity)
                {
                    switch (leadType)
                    {
                        case "Opportunity":
                            if (_leadHistoryViewModel.OpportunityMessageItems.Count == 0)
                            {
                                lnrLoader.Visibility = ViewStates.Visible;
                                await LoadApi();
                            }
                            else
                            {
                                BindData();
                                // Deliberately not awaited so the cached list stays usable during
                                // the fetch; LoadApi catches and logs its own exceptions.
                                LoadApi();
                            }
                            break;

                        case "Quotation":
                            if (_leadHistoryViewModel.QuotationMessageItems.Count == 0)
                            {
                                lnrLoader.Visibility = ViewStates.Visible;
                                await LoadApi();
                            }
                            else
                            {
                                BindData();
                                LoadApi();
                            }
                            break;

                        case "Invoice":
                            if (_leadHistoryViewModel.InvoiceMessageItems.Count == 0)
                            {
                                lnrLoader.Visibility = ViewStates.Visible;
                                await LoadApi();
                            }
                            else
                            {
                                BindData();
                                LoadApi();
                            }
                            break;

                        default:
                            break;
                    }
                }
                else
                {
                    // Reads LeadMessageItems directly, so that list must be non-null on a fresh
                    // view model; the same holds for the three record lists above.
                    if (_leadHistoryViewModel.LeadMessageItems.Count == 0)
                    {
                        lnrLoader.Visibility = ViewStates.Visible;
                        await LoadApi();
                    }
                    else
                    {
                        // The field must be set before BindData because the lead adapter reads
                        // _lstLeadMessage, not the view model.
                        _lstLeadMessage = _leadHistoryViewModel.LeadMessageItems;
                        BindData();
                        LoadApi();
                    }
                }
            }
            catch (Exception ex)
            {
                lnrLoader.Visibility = ViewStates.Visible;
                ex.LogException();
            }
        }
        /// <summary>
        /// Opens SendMessageActivity for the current record. ClearTop is added to each intent, and
        /// the DetailsModel string tells the target which kind of record it received. The
        /// opportunity case passes the intent's lead id. The quotation and invoice cases pass the
        /// Id of their deserialized model, so those models must be present.
        /// </summary>
        private void RltAttachments_Click(object sender, EventArgs e)
        {
            try
            {
                if (isFromOpportunity)
                {
                    switch (leadType)
                    {
                        case "Opportunity":
                            var intentMessageOp = new Intent(this, typeof(SendMessageActivity));
                            intentMessageOp.AddFlags(ActivityFlags.ClearTop);
                            intentMessageOp.PutExtra("LeadId", _leadId);
                            intentMessageOp.PutExtra("DetailsModel", "OpportunityDetails");
                            // The record travels as a JSON string, the same form OnCreate reads
                            // its own record extras in.
                            intentMessageOp.PutExtra("ObjOpportunity", Newtonsoft.Json.JsonConvert.SerializeObject(_objOpportunitydetails));
                            StartActivity(intentMessageOp);
                            Utils.EnterBottomAnim(this);

                            break;

                        case "Quotation":
                            var intentMessageQo = new Intent(this, typeof(SendMessageActivity));
                            intentMessageQo.AddFlags(ActivityFlags.ClearTop);
                            intentMessageQo.PutExtra("LeadId", _objQuotationdetails.Id);
                            intentMessageQo.PutExtra("DetailsModel", "QuotationDetails");
                            intentMessageQo.PutExtra("ObjQuotation", Newtonsoft.Json.JsonConvert.SerializeObject(_objQuotationdetails));
                            StartActivity(intentMessageQo);
                            Utils.EnterBottomAnim(this);
                            break;

                        case "Invoice":
                            var intentMessageIn = new Intent(this, typeof(SendMessageActivity));
                            intentMessageIn.AddFlags(ActivityFlags.ClearTop);
                            intentMessageIn.PutExtra("LeadId", _objInvoice.Id);
                            intentMessageIn.PutExtra("DetailsModel", "InvoiceDetails");
                            intentMessageIn.PutExtra("ObjInvoice", Newtonsoft.Json.JsonConvert.SerializeObject(_objInvoice));
                            StartActivity(intentMessageIn);
                            Utils.EnterBottomAnim(this);
                            break;

                        default:
                            break;
                    }
                }
                else
                {
                    // The plain lead case sends only the id and the LeadDetails marker, with no
                    // serialized model.
                    var intentMessage = new Intent(this, typeof(SendMessageActivity));
                    intentMessage.AddFlags(ActivityFlags.ClearTop);
                    intentMessage.PutExtra("LeadId", _leadId);
                    intentMessage.PutExtra("DetailsModel", "LeadDetails");
                    StartActivity(intentMessage);
                    Utils.EnterBottomAnim(this);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Pull-to-refresh handler. Online it reloads through LoadApi; offline it only rebinds what
        /// the view model already holds, so the list stays as it was.
        /// </summary>
        private async void SwipeRefreshLayoutHistory_Refresh(object sender, EventArgs e)
        {
            try
            {
                // Pulls that arrive while a refresh is still running are ignored instead of
                // queued.
                if (!refreshInProgress)
                {
                    refreshInProgress = true;
                    swipeRefreshLayoutHistory.Refreshing = true;
                    try
                    {
                        if (Utils.IsNetworkAvailable)
                            await LoadApi();
                        else
                            BindData();
                        // LoadApi and BindData catch their own exceptions, so this reset of the
                        // flag and the spinner is normally reached even when the fetch fails.
                        refreshInProgress = false;
                        if (swipeRefreshLayoutHistory != null)
                            swipeRefreshLayoutHistory.Refreshing = false;
                    }
                    catch (Exception ex)
                    {
                        ex.LogException();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Fetches through the view model and then rebinds. When offline it only hides the loader
        /// and returns, leaving the current list untouched. Opportunity and quotation fetch the
        /// record before its messages, one after the other. Invoice fetches messages only. The lead
        /// path fetches the lead, then its messages, and then repoints _lstLeadMessage at the
        /// refreshed list.
        /// </summary>
        private async Task LoadApi()
        {
            try
            {
                // Without a network the early return skips BindData, so a first visit offline
                // leaves neither the list nor the empty view changed from the layout's defaults.
                if (!Utils.IsNetworkAvailable)
                {
                    lnrLoader.Visibility = ViewStates.Gone;
                    return;
                }

                if (isFromOpportunity)
                {
                    switch (leadType)
                    {
                        case "Opportunity":
                            await _leadHistoryViewModel.LoadOpportunityAsync();
                            await _leadHistoryViewModel.LoadOpportunityMessageAsync();
                            break;

                        case "Quotation":
                            await _leadHistoryViewModel.LoadQuotationApiAsync();
                            await _leadHistoryViewModel.LoadQuotationMessageAsync();
                            break;

                        case "Invoice":
                            await _leadHistoryViewModel.LoadInvoiceMessageAsync();
                            break;

                        default:
                            break;
                    }
                }
                else
                {
                    await _leadHistoryViewModel.LoadLeadAsync();
                    await _leadHistoryViewModel.LoadMessageAsync();
                    // Re-read after loading because the view model may hold a new list object
                    // after the fetch, and the lead adapter is fed from this field.
                    _lstLeadMessage = _leadHistoryViewModel.LeadMessageItems;
                }

                // The loader is hidden before binding so the list or the empty view replaces it in
                // the same pass.
                lnrLoader.Visibility = ViewStates.Gone;

                BindData();
            }
            catch (Exception ex)
            {
                lnrLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }
        /// <summary>
        /// Binds whichever message list belongs to the current type, or shows the empty view. A
        /// list that is null makes its ?.Count &gt; 0 test false, so it counts as empty.
        /// </summary>
        private void BindData()
        {
            try
            {
                // The list is shown when any one of the record message lists, or the lead message
                // list, has items; only the list for the current leadType is then bound. For
                // example, a quotation screen with 3 quotation messages passes on the second
                // clause and binds those 3.
                if ((isFromOpportunity && _leadHistoryViewModel.OpportunityMessageItems?.Count > 0) ||
                    (isFromOpportunity && _leadHistoryViewModel.QuotationMessageItems?.Count > 0) ||
                    (isFromOpportunity && _leadHistoryViewModel.InvoiceMessageItems?.Count > 0) ||
                    _leadHistoryViewModel.LeadMessageItems?.Count > 0)
                {
                    lnrEmptyView.Visibility = ViewStates.Gone;
                    recyclerViewLeadHistory.Visibility = ViewStates.Visible;
                    if (isFromOpportunity)
                    {
                        switch (leadType)
                        {
                            case "Opportunity":
                                // Each adapter is created and attached once; later binds hand it
                                // the new list through UpdateItem rather than replacing the
                                // RecyclerView's adapter.
                                if (_opportunityDetailsHistoryAdapter == null)
                                {
                                    _opportunityDetailsHistoryAdapter = new OpportunityDetailsHistoryAdapter(this, _leadHistoryViewModel.OpportunityMessageItems);
                                    recyclerViewLeadHistory.SetAdapter(_opportunityDetailsHistoryAdapter);
                                }
                                else
                                {
                                    _opportunityDetailsHistoryAdapter.UpdateItem(_leadHistoryViewModel.OpportunityMessageItems);
                                }
                                break;

                            case "Quotation":
                                if (_quotationDetailsHistoryAdapter == null)
                                {
                                    _quotationDetailsHistoryAdapter = new QuotationDetailsHistoryAdapter(this, _leadHistoryViewModel.QuotationMessageItems);
                                    recyclerViewLeadHistory.SetAdapter(_quotationDetailsHistoryAdapter);
                                }
                                else
                                {
                                    _quotationDetailsHistoryAdapter.UpdateItem(_leadHistoryViewModel.QuotationMessageItems);
                                }
                                break;

                            case "Invoice":
                                if (_invoiceDetailsHistoryAdapter == null)
                                {
                                    _invoiceDetailsHistoryAdapter = new InvoiceDetailsHistoryAdapter(this, _leadHistoryViewModel.InvoiceMessageItems);
                                    recyclerViewLeadHistory.SetAdapter(_invoiceDetailsHistoryAdapter);
                                }
                                else
                                {
                                    _invoiceDetailsHistoryAdapter.UpdateItem(_leadHistoryViewModel.InvoiceMessageItems);
                                }
                                break;

                            default:
                                break;
                        }
                    }
                    else
                    {
                        // The lead adapter is refreshed through UpdateItems with _lstLeadMessage.
                        if (_leadHistoryAdapter == null)
                        {
                            _leadHistoryAdapter = new LeadHistoryAdapter(this, _lstLeadMessage);
                            recyclerViewLeadHistory.SetAdapter(_leadHistoryAdapter);
                        }
                        else
                        {
                            _leadHistoryAdapter.UpdateItems(_lstLeadMessage);
                        }
                    }
                }
                else
                {
                    EmptyView();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Swaps the list for the empty-state layout; BindData shows the list again once any
        /// message list has items.
        /// </summary>
        private void EmptyView()
        {
            try
            {
                lnrEmptyView.Visibility = ViewStates.Visible;
                recyclerViewLeadHistory.Visibility = ViewStates.Gone;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        #endregion
    }
}
