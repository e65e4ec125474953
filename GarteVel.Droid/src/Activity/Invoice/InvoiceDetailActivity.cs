/*
 * Shows one invoice's details and a bottom sheet of actions for it (validate, print, register
 * payment, credit notes, reset to draft, cancel). OnCreate builds the views, gives the view model
 * the "InvoiceId" extra as RefId and calls LoadInvoice. LoadInvoice fetches the invoice, sets the
 * toolbar title and creates an InvoiceLineViewModel. LoadApi then fetches the lines and calls
 * BindData, SetEditableView and SetBottomSheet, so an invoice load has to come before any binding.
 * _invoiceModel mirrors _viewModel.Item and is reassigned after every load. The public action
 * methods collapse the sheet first and then either call the view model or start another activity,
 * whose result or the next OnResume triggers a reload.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Android.Support.Design.Widget;
using Android.Support.V4.Content;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using GarteVel.Droid.Adapter;
using GarteVel.Droid.Adapter.Invoice;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using GarteVel.Models;

using GarteVel.ViewModels;
using Java.IO;
using Newtonsoft.Json;
using Plugin.CurrentActivity;

namespace GarteVel.Droid.Activity.Invoice
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]

    public class InvoiceDetailActivity : BaseActivity
    {
        LinearLayout lnrLoader;
        RecyclerView recyclerViewInvoiceDetails;
        RecyclerView recyclerBottomSheet;
        SwipeRefreshLayout swipeRefreshInvoiceDetail;
        /// <summary>
        /// Controls the action sheet. With a peek height of zero, the collapsed state hides it
        /// completely, so only the FAB and overlay handlers make it visible.
        /// </summary>
        BottomSheetBehavior _bottomSheetBehavior;
        TextView txtTitleToolbar;
        FloatingActionButton fabLeadMore;
        View overlayView;

        /// <summary>
        /// Holds the loaded invoice (Item), the customer and the Show* flags that decide which
        /// bottom-sheet actions are listed. RefId is set once in OnCreate from the intent.
        /// </summary>
        public InvoiceDetailViewModel _viewModel;
        /// <summary>
        /// Both permissions are requested together in PermissionDialog, but only the read
        /// permission is checked before asking.
        /// </summary>
        readonly string[] PermissionsStorage = { Android.Manifest.Permission.ReadExternalStorage, Android.Manifest.Permission.WriteExternalStorage };


        BottomSheetAdapter bottomSheetAdapter;
        InvoiceModel _invoiceModel;
        InvoiceDetailsAdapter invoiceDetailsAdapter;
        /// <summary>
        /// Request code for RegisterPaymentActivity. A successful result reloads the invoice, while
        /// request code 1 (the edit screen) closes this activity instead.
        /// </summary>
        private const int RegisterPaymentId = 2;
        /// <summary>
        /// Keeps a second swipe gesture from starting another reload while one is still awaiting.
        /// </summary>
        bool refreshInProgress;
        /// <summary>
        /// Invoice state string from the caller's intent. It is lowercased and compared with draft
        /// in both OnCreateOptionsMenu and SetEditableView. A missing extra makes those calls
        /// throw, and the exception is only logged.
        /// </summary>
        string _invoiceState;
        /// <summary>
        /// Must equal the local StoragePermissionRequestCode in PermissionDialog, because
        /// OnRequestPermissionsResult matches the result against this constant to start printing.
        /// </summary>
        private const int RequestGalleryId = 1;
        private const int tagListCode = 5;
        /// <summary>
        /// Assigned only when the invoice menu is inflated. It starts hidden and SetEditableView
        /// reveals it once data has loaded.
        /// </summary>
        IMenuItem editMenu;
        /// <summary>
        /// Recreated on every LoadInvoice with the invoice just fetched. Its Items and Invoice feed
        /// the detail adapter in BindData.
        /// </summary>
        private InvoiceLineViewModel _invoiceLineViewModel;
        /// <summary>
        /// Used both by the notification builder and, on API 26 and later, to create the channel
        /// the print notification is posted to.
        /// </summary>
        string channelId = "channel-01";
        string channelName = "Channel Name";
        /// <summary>
        /// Because this is async void, Android carries on with the lifecycle as soon as LoadInvoice
        /// first awaits. OnResume can therefore run while this load is still pending.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.InvoiceDetailLayout);
                Android.Support.V7.Widget.Toolbar toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                txtTitleToolbar = FindViewById<TextView>(Resource.Id.txtTitleToolbar);
                SetUpActionBar(toolbar, txtTitleToolbar, "");
                txtTitleToolbar.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                RelativeLayout relDetail = FindViewById<RelativeLayout>(Resource.Id.relDetail);
                SetToolRelative(relDetail);
                recyclerViewInvoiceDetails = FindViewById<RecyclerView>(Resource.Id.recyclerViewInvoiceDetails);
                swipeRefreshInvoiceDetail = FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefreshInvoiceDetail);
                swipeRefreshInvoiceDetail.SetColorSchemeColors(Utils.colorSchemes);

                recyclerViewInvoiceDetails.SetLayoutManager(new LinearLayoutManager(this));

                lnrLoader = FindViewById<LinearLayout>(Resource.Id.lnrLoader);
                ProgressBar Loader = FindViewById<ProgressBar>(Resource.Id.Loader);
                Loader.IndeterminateDrawable.SetColorFilter(Utils.TopNavBackgroundColor, PorterDuff.Mode.Multiply);
                fabLeadMore = FindViewById<FloatingActionButton>(Resource.Id.fabLeadMore);
                fabLeadMore.SetColorFilter(Color.White);
                fabLeadMore.BackgroundTintList = ColorStateList.ValueOf(Utils.TopNavBackgroundColor);
                fabLeadMore.SetRippleColor(ColorStateList.ValueOf(Utils.TopNavBackgroundColor));
                overlayView = FindViewById<View>(Resource.Id.overlayView);
                LinearLayout bottomSheetInvoice = FindViewById<LinearLayout>(Resource.Id.bottomSheetInvoice);
                recyclerBottomSheet = FindViewById<RecyclerView>(Resource.Id.recyclerBottomSheet);
                recyclerBottomSheet.SetLayoutManager(new LinearLayoutManager(this));


                // Starting collapsed with peek height 0 keeps the sheet fully off-screen until
                // FabLeadMore_Click expands it. The callback object also receives the FAB and
                // overlay.
                _bottomSheetBehavior = BottomSheetBehavior.From(bottomSheetInvoice);
                _bottomSheetBehavior.SetBottomSheetCallback(new BottomSheetStateChange(this, fabLeadMore, overlayView));
                _bottomSheetBehavior.State = BottomSheetBehavior.StateCollapsed;
                _bottomSheetBehavior.PeekHeight = 0;

                // A missing "InvoiceId" extra gives RefId 0.
                _viewModel = new InvoiceDetailViewModel { RefId = Intent.GetIntExtra("InvoiceId", 0) };
                var invoiceId = Intent.GetIntExtra("InvoiceId", 0);
                _invoiceState = Intent.GetStringExtra("InvoiceState");

                // The loader stays visible until LoadInvoice or LoadApi hides it, whether the
                // device is offline, the load succeeds or it throws.
                lnrLoader.Visibility = ViewStates.Visible;
                await LoadInvoice(true);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Handlers are attached here and removed in OnPause, so each resume subscribes exactly
        /// once instead of stacking duplicates. ApiCall then refreshes every time the screen
        /// returns to the foreground, for example after the credit-notes or schedule screens
        /// started without a result.
        /// </summary>
        protected override async void OnResume()
        {
            try
            {
                base.OnResume();
                swipeRefreshInvoiceDetail.Refresh += SwipeRefreshInvoiceDetail_Refresh;
                overlayView.Click += OverlayView_Click;
                fabLeadMore.Click += FabLeadMore_Click;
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
                swipeRefreshInvoiceDetail.Refresh -= SwipeRefreshInvoiceDetail_Refresh;
                overlayView.Click -= OverlayView_Click;
                fabLeadMore.Click -= FabLeadMore_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Collapses the sheet and hides the dimming overlay. Every action method and the back
        /// handler also call it with null arguments, which is fine because neither argument is
        /// read.
        /// </summary>
        private void OverlayView_Click(object sender, System.EventArgs e)
        {
            try
            {
                _bottomSheetBehavior.State = BottomSheetBehavior.StateCollapsed;
                overlayView.Visibility = ViewStates.Gone;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Expands the sheet and shows the overlay over the detail list. Tapping the overlay routes
        /// back to OverlayView_Click.
        /// </summary>
        private void FabLeadMore_Click(object sender, EventArgs e)
        {
            try
            {
                _bottomSheetBehavior.State = BottomSheetBehavior.StateExpanded;
                overlayView.Visibility = ViewStates.Visible;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        void TxtWriteComment_Click(object sender, EventArgs e)
        {
            try
            {
                var intent = new Intent(this, typeof(Activity.CRM.SendMessageActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.PutExtra("LeadId", _invoiceModel.Id);
                intent.PutExtra("DetailsModel", "InvoiceDetails");
                intent.PutExtra("ObjInvoice", JsonConvert.SerializeObject(_invoiceModel));
                StartActivity(intent);
                Utils.EnterBottomAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// If the view model has no invoice yet, a full load runs and the method returns. Otherwise
        /// it first rebinds from the cached Item so content shows at once, then starts LoadInvoice
        /// without awaiting it, so the refreshed data arrives after ApiCall returns.
        /// </summary>
        private async System.Threading.Tasks.Task ApiCall()
        {
            try
            {
                if (_viewModel.Item == null)
                {
                    await LoadInvoice(true);
                    return;
                }
                _invoiceModel = _viewModel.Item;
                BindData();
                SetBottomSheet();
                LoadInvoice(true);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        void ReloadAPI()
        {
            try
            {
                _viewModel.GetFollowers();
                _invoiceModel = _viewModel.Item;
                LoadInvoice(true);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Online, this reloads from the API. Offline, it only rebinds the cached data. LoadInvoice
        /// catches its own exceptions, so execution always reaches the lines that clear
        /// refreshInProgress and stop the spinner.
        /// </summary>
        async void SwipeRefreshInvoiceDetail_Refresh(object sender, System.EventArgs e)
        {
            try
            {
                if (!refreshInProgress)
                {
                    refreshInProgress = true;
                    swipeRefreshInvoiceDetail.Refreshing = true;


                    if (Utils.IsNetworkAvailable)
                    {
                        await LoadInvoice(true);
                    }
                    else
                    {
                        BindData();
                    }

                    refreshInProgress = false;
                    // Guards against the layout being gone by the time the awaited load returns.
                    if (swipeRefreshInvoiceDetail != null)
                    {
                        swipeRefreshInvoiceDetail.Refreshing = false;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }


        /// <summary>
        /// The menu is inflated only when not in invoice-type mode and the state lowercases to
        /// "draft", so "Draft" and "DRAFT" both qualify. The edit item is restyled to 1.1× text
        /// size over its whole title and hidden. SetEditableView shows it after the invoice loads,
        /// so editing is not offered before data exists.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            try
            {
                if (!Utils.IsInvoiceType && _invoiceState.ToLower() == "draft")
                {
                    this.MenuInflater.Inflate(Resource.Menu.menu_invoice_detail, menu);
                    // editMenu takes the item at index 0, which SetEditableView later makes
                    // visible. The loop below locates the edit item by its id.
                    editMenu = menu.GetItem(0);
                    for (int i = 0; i < menu.Size(); i++)
                    {
                        IMenuItem menuItem = menu.GetItem(i);
                        if (menuItem.ItemId == Resource.Id.menu_edit)
                        {
                            SpannableString s = new SpannableString(Resources.GetString(Resource.String.editlabel));
                            int length = s.Length();
                            s.SetSpan(new RelativeSizeSpan(1.1f), 0, length, SpanTypes.ExclusiveExclusive);
                            menuItem.SetTitle(s);
                            menuItem.SetVisible(false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }




            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// While the action sheet is open (IsFabExpanded), the first back press only collapses it.
        /// Otherwise the activity finishes with the exit animation.
        /// </summary>
        public override void OnBackPressed()
        {
            try
            {
                if (IsFabExpanded)
                {
                    OverlayView_Click(null, null);
                    return;
                }
                base.OnBackPressed();
                this.Finish();
                Utils.ExitAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The toolbar home button behaves like back. Edit opens CreateInvoiceActivity with the
        /// invoice as JSON and request code 1, whose Ok result closes this screen in
        /// OnActivityResult.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            try
            {
                switch (item.ItemId)
                {
                    case Android.Resource.Id.Home:
                        OnBackPressed();
                        return true;
                    case Resource.Id.menu_edit:
                        {
                            var intent = new Intent(this, typeof(CreateInvoiceActivity));
                            intent.AddFlags(ActivityFlags.ClearTop);
                            intent.PutExtra("Invoices", JsonConvert.SerializeObject(_invoiceModel));
                            intent.PutExtra("IsEditQuotation", true);
                            StartActivityForResult(intent, 1);
                            Utils.EnterAnim(this);
                            return true;
                        }

                    default:
                        return base.OnOptionsItemSelected(item);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
                return base.OnOptionsItemSelected(item);
            }
        }

        /// <summary>
        /// Request code 1 (edit saved) closes this screen. RegisterPaymentId reloads the invoice so
        /// new payment state and sheet flags show. Any other code, or a non-Ok result, does nothing
        /// here.
        /// </summary>
        protected override async void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            try
            {
                base.OnActivityResult(requestCode, resultCode, data);
                if (requestCode == 1 && resultCode == Result.Ok)
                {
                    OnBackPressed();
                }
                else if (requestCode == RegisterPaymentId && resultCode == Result.Ok)
                {
                    await LoadInvoice(true);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Only the first grant result, the read permission, decides whether printing starts. If
        /// the request is interrupted and grantResults is empty, indexing throws and the exception
        /// is just logged.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            try
            {
                if (requestCode == RequestGalleryId)
                {
                    if (grantResults[0] == Permission.Granted)
                    {
                        Print();
                    }
                    else
                    {
                        Utils.ToastMessage(this, Resources.GetString(Resource.String.earlierpermission));
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Offline, the loader is hidden and the previously bound data is left as is. Online, the
        /// invoice is fetched and the title chosen: a non-empty InvoiceNumber is formatted into
        /// invoicelabel; without a number, a state matching the localized cancel text
        /// (case-insensitive) shows quotationlabel, and anything else shows draftlabel. The flow
        /// then continues into LoadApi for the lines.
        /// </summary>
        private async System.Threading.Tasks.Task LoadInvoice(bool showLoader = true)
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    lnrLoader.Visibility = ViewStates.Gone;
                    return;
                }

                await _viewModel.LoadApiAsync();
                _invoiceModel = _viewModel.Item;
                if (!string.IsNullOrEmpty(_invoiceModel.InvoiceNumber))
                {
                    txtTitleToolbar.Text = string.Format(Resources.GetString(Resource.String.invoicelabel), _invoiceModel.InvoiceNumber);
                }
                else
                {
                    if (_viewModel.Item.State.EqualsIgnoreCase(Resources.GetString(Resource.String.cancel)))
                    {
                        txtTitleToolbar.Text = Resources.GetString(Resource.String.quotationlabel);
                    }
                    else
                    {
                        txtTitleToolbar.Text = Resources.GetString(Resource.String.draftlabel);
                    }
                }

                // A fresh line view model per load ensures BindData shows lines belonging to the
                // invoice just fetched, not a previous one.
                _invoiceLineViewModel = new InvoiceLineViewModel()
                {
                    Invoice = _invoiceModel
                };

                await LoadApi();
            }
            catch (Exception ex)
            {
                lnrLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        /// <summary>
        /// Offline, the current state is bound without rebuilding the sheet. Online, the lines are
        /// fetched first, the loader is hidden, then the list, edit menu and sheet are refreshed in
        /// that order. On failure only the loader is hidden and nothing is rebound.
        /// </summary>
        async System.Threading.Tasks.Task LoadApi()
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    lnrLoader.Visibility = ViewStates.Gone;
                    BindData();
                    SetEditableView();

                    return;
                }
                await _invoiceLineViewModel.LoadApiAsync();

                lnrLoader.Visibility = ViewStates.Gone;
                BindData();
                SetEditableView();
                SetBottomSheet();


            }
            catch (Exception ex)
            {
                lnrLoader.Visibility = ViewStates.Gone;
                ex.LogException();
            }
        }

        /// <summary>
        /// Reveals the edit item for draft invoices. The condition mirrors the one that inflated
        /// the menu, so editMenu normally exists when it is reached. If it does not, the resulting
        /// exception is logged.
        /// </summary>
        void SetEditableView()
        {
            try
            {
                if (_invoiceState.ToLower() == Resources.GetString(Resource.String.draft))
                {
                    editMenu.SetVisible(true);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Creates the detail adapter once and afterwards updates it in place, keeping the
        /// RecyclerView's adapter instance stable. It reads _invoiceLineViewModel, so it depends on
        /// LoadInvoice having run. With no invoice loaded, the screen closes through OnBackPressed.
        /// </summary>
        void BindData()
        {
            try
            {
                if (_viewModel.Item != null)
                {
                    if (invoiceDetailsAdapter == null)
                    {
                        invoiceDetailsAdapter = new InvoiceDetailsAdapter(this, _viewModel.Item, _viewModel.Customer, _invoiceLineViewModel.Items, _invoiceLineViewModel.Invoice);
                        recyclerViewInvoiceDetails.SetAdapter(invoiceDetailsAdapter);
                    }
                    else
                    {
                        invoiceDetailsAdapter.UpdateItem(_viewModel.Item, _viewModel.Customer, _invoiceLineViewModel.Items, _invoiceLineViewModel.Invoice); ;
                    }
                }
                else
                {
                    OnBackPressed();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Rebuilds the action list from scratch on each call. Every entry needs invoice write
        /// permission plus its view-model flag. Invoice-type mode can offer only Print. Otherwise
        /// the order is Validate, Print, RegisterPayment, AddNote, DraftReset, Cancel. For example,
        /// with write access and only ShowPrint and ShowCancel true, the sheet lists Print then
        /// Cancel. The Id from BottomSheetIcon identifies each action. An empty list is still
        /// bound, leaving an empty sheet.
        /// </summary>
        void SetBottomSheet()
        {
            try
            {
                List<BottomSheet> objSheet = new List<BottomSheet>();

                if (!Utils.IsInvoiceType && ModulePermission.Invoice.CanWrite && _viewModel.ShowValidate)
                {
                    objSheet.Add(new BottomSheet() { Id = (int)BottomSheetIcon.Validate, Name = Resources.GetString(Resource.String.validatelabel), NameColor = new Color(ContextCompat.GetColor(this, Resource.Color.confirm_background)), Description = LocalizationResources.ValidateInvoice, Image = Resource.Drawable.validate });
                }
                if (ModulePermission.Invoice.CanWrite && _viewModel.ShowPrint)
                {
                    objSheet.Add(new BottomSheet() { Id = (int)BottomSheetIcon.Print, Name = Resources.GetString(Resource.String.printlabel), NameColor = new Color(ContextCompat.GetColor(this, Resource.Color.material_colorAccent)), Description = LocalizationResources.PrintDescription, Image = Resource.Drawable.print });
                }
                if (!Utils.IsInvoiceType)
                {
                    if (ModulePermission.Invoice.CanWrite && _viewModel.ShowRegisterPayment)
                    {
                        objSheet.Add(new BottomSheet() { Id = (int)BottomSheetIcon.RegisterPayment, Name = Resources.GetString(Resource.String.registerpaymentlabel), NameColor = new Color(ContextCompat.GetColor(this, Resource.Color.invoice_registerpayment_background)), Description = LocalizationResources.RegisterPayment, Image = Resource.Drawable.register_payment });
                    }
                    if (ModulePermission.Invoice.CanWrite && _viewModel.ShowAddCreditNotes)
                    {
                        objSheet.Add(new BottomSheet() { Id = (int)BottomSheetIcon.AddNote, Name = Resources.GetString(Resource.String.addcreditnoteslabel), NameColor = new Color(ContextCompat.GetColor(this, Resource.Color.invoice_addnote_background)), Description = LocalizationResources.AddCreditNotes, Image = Resource.Drawable.add_note });
                    }
                    if (ModulePermission.Invoice.CanWrite && _viewModel.ShowResetToDraft)
                    {
                        objSheet.Add(new BottomSheet() { Id = (int)BottomSheetIcon.DraftReset, Name = Resources.GetString(Resource.String.resettodraft), NameColor = new Color(ContextCompat.GetColor(this, Resource.Color.invoice_addnote_background)), Description = LocalizationResources.InvoiceResetToDraft, Image = Resource.Drawable.Draft });
                    }
                    if (ModulePermission.Invoice.CanWrite && _viewModel.ShowCancel)
                    {
                        objSheet.Add(new BottomSheet() { Id = (int)BottomSheetIcon.Cancel, Name = Resources.GetString(Resource.String.cancel), NameColor = new Color(ContextCompat.GetColor(this, Resource.Color.cancel_background)), Description = LocalizationResources.cancelorder, Image = Resource.Drawable.cancel });
                    }
                }
                // Reuses the adapter after the first build so repeated calls after each action
                // only swap its items.
                if (bottomSheetAdapter == null)
                {
                    bottomSheetAdapter = new BottomSheetAdapter(this, objSheet);
                    recyclerBottomSheet.SetAdapter(bottomSheetAdapter);
                }
                else
                {
                    bottomSheetAdapter.UpdateItem(objSheet);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Below API 23, storage permissions are granted at install time, so printing starts
        /// directly. From 23 on, PermissionDialog checks and requests them at runtime first.
        /// </summary>
        public void PrintInvoice()
        {
            try
            {
                OverlayView_Click(null, null);
                if ((int)Build.VERSION.SdkInt < 23)
                {
                    Print();
                }
                else
                {
                    PermissionDialog();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The PDF is written under the current activity's FilesDir, falling back to external
        /// storage if no current activity is known, in GarteVel/PDFFolder. Slashes are stripped
        /// from the invoice number so it cannot form subfolders; for example, "INV/2/7" becomes
        /// InvoiceINV27.pdf. An existing directory is left untouched by CreateDirectory. A null
        /// InvoiceNumber would throw at Replace and only be logged.
        /// </summary>
        public async void Print()
        {
            try
            {
                OverlayView_Click(null, null);
                string extstoragedir;
                if (CrossCurrentActivity.Current.Activity != null)
                {
                    extstoragedir = CrossCurrentActivity.Current.Activity.FilesDir.AbsolutePath + "/GarteVel/";
                }
                else
                {
                    extstoragedir = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath + "/GarteVel/";
                }
                string pdfpath = System.IO.Path.Combine(extstoragedir, "PDFFolder");
                System.IO.Directory.CreateDirectory(pdfpath);
                string filePath = System.IO.Path.Combine(pdfpath, string.Format("Invoice{0}.pdf", _invoiceModel.InvoiceNumber.Replace("/", string.Empty)));

                File filenotifypath = new Java.IO.File(filePath);


                bool saved = false;
                // The view model writes the PDF to filePath and reports whether it succeeded. Only
                // a true result opens the viewer and posts a notification.
                bool issaved = await _viewModel.Print(filePath);
                saved = issaved;





                if (saved)
                {
                    Android.Content.Intent pdfViewIntent = new Android.Content.Intent();
                    pdfViewIntent.SetAction(Android.Content.Intent.ActionView);
                    // FileProvider turns the private path into a content URI. The authority must
                    // match a provider declared with packageName + ".provider". The read-grant
                    // flag lets the external PDF viewer open it.
                    var uri = Android.Support.V4.Content.FileProvider.GetUriForFile(this, this.ApplicationContext.PackageName + ".provider", filenotifypath);
                    pdfViewIntent.SetDataAndType(uri, "application/pdf");
                    pdfViewIntent.AddFlags(ActivityFlags.GrantReadUriPermission);
                    StartActivity(pdfViewIntent);
                    // The same view intent is wrapped for the notification, so tapping it reopens
                    // the PDF.
                    var pendingIntent = PendingIntent.GetActivity(this, 0, pdfViewIntent, 0);

                    var builder = new Android.Support.V4.App.NotificationCompat.Builder(this, channelId)
                    .SetContentTitle("Download completed")
                    .SetContentText(string.Format("Invoice{0}.pdf", _invoiceModel.InvoiceNumber.Replace("/", string.Empty)))
                    .SetSmallIcon(Resource.Mipmap.icon)
                    .SetContentIntent(pendingIntent);
                    // Build the notification:
                    Notification notification = builder.Build();
                    notification.Flags |= NotificationFlags.AutoCancel; // Dismiss the notification from the notification area when the user clicks on it

                    // Get the notification manager:
                    NotificationManager notificationManager = (NotificationManager)GetSystemService(Context.NotificationService);
                    // Notification channels exist only from API 26. Creating a channel with the
                    // same id on each print updates it rather than adding a duplicate.
                    if ((int)Build.VERSION.SdkInt >= 26)
                    {
                        NotificationChannel channel = new NotificationChannel(channelId, channelName, NotificationImportance.High);
                        channel.SetShowBadge(true);
                        notificationManager.CreateNotificationChannel(channel);
                    }
                    // A fixed notification id means each new print replaces the previous download
                    // notification instead of adding another.
                    notificationManager.Notify(1337, notification);
                }
                // Rebuilds the sheet from the view model's current flags whether or not saving
                // succeeded.
                SetBottomSheet();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Passes the invoice and partner ids, and uses RegisterPaymentId so a successful payment
        /// reloads this screen in OnActivityResult.
        /// </summary>
        public void RegisterPayment()
        {
            try
            {
                OverlayView_Click(null, null);
                var intent = new Intent(this, typeof(RegisterPaymentActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.PutExtra("InvoiceId", _invoiceModel.Id);
                intent.PutExtra("PartnerId", _invoiceModel.PartnerId);
                StartActivityForResult(intent, RegisterPaymentId);
                Utils.EnterAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Uses RefId from the intent rather than the loaded model's Id. The screen starts without
        /// a result, so the refresh on return comes from OnResume's ApiCall.
        /// </summary>
        public void AddCreaditNotes()
        {
            try
            {
                OverlayView_Click(null, null);
                var intent = new Intent(this, typeof(CreditNotesActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.PutExtra("InvoiceId", _viewModel.RefId);
                StartActivity(intent);
                Utils.EnterAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// After the view model resets the state, only the sheet is rebuilt. The detail list and
        /// title keep their old binding until the next reload from OnResume or a swipe.
        /// </summary>
        public async void ResetToDraft()
        {
            try
            {
                OverlayView_Click(null, null);
                await _viewModel.ResetToDraft();
                SetBottomSheet();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Same pattern as ResetToDraft: the sheet reflects the new flags at once, while the detail
        /// list waits for the next reload.
        /// </summary>
        public async void Validate()
        {
            try
            {
                OverlayView_Click(null, null);
                await _viewModel.Validate();
                SetBottomSheet();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Same pattern: the view model cancels, then only the action list is refreshed.
        /// </summary>
        public async void Cancel()
        {
            try
            {
                OverlayView_Click(null, null);
                await _viewModel.Cancel();
                SetBottomSheet();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Opens the shared scheduling screen with the invoice id under "leadId" and IsInvoice set,
        /// so that screen treats it as an invoice.
        /// </summary>
        public void ScheduleActivity()
        {
            try
            {
                OverlayView_Click(null, null);
                var intent = new Intent(this, typeof(Activity.CRM.ScheduleActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.PutExtra("leadId", _invoiceModel.Id);
                intent.PutExtra("IsInvoice", true);
                StartActivity(intent);
                Utils.EnterAnim(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Only the read permission is checked. If it is held, printing starts right away.
        /// Otherwise both storage permissions are requested with code 1, which
        /// OnRequestPermissionsResult matches through RequestGalleryId to call Print once granted.
        /// </summary>
        void PermissionDialog()
        {
            try
            {
                const int StoragePermissionRequestCode = 1;
                if (CheckSelfPermission(Android.Manifest.Permission.ReadExternalStorage) == Permission.Granted)
                {
                    Print();
                    return;
                }
                RequestPermissions(PermissionsStorage, StoragePermissionRequestCode);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
