/*
 * Runs a partner ledger screen for one partner whose id, name and customer type arrive as intent
 * extras. The user sets the report filters: posted or all entries, the reconciled flag, and a
 * start and end date. The partner and the selected journals are shown as chips. OnCreate stores
 * the extras in the view model and the partner lists, then awaits LoadApi, which loads the view
 * model data and journals and calls BindData to copy that state into the widgets. Click handlers,
 * attached in OnResume and removed in OnPause, write straight back into
 * _partnerLedgerViewModel._item. Print reads _item to request a PDF, save it, open it and post a
 * notification.
 */
using Android.App;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Widget;
using GarteVel.Helpers;
using System;
using Android.Runtime;
using Android.Support.Design.Widget;
using System.Linq;
using Android.Graphics;
using System.IO;
using System.Threading.Tasks;
using MaterialChipView;
using GarteVel.ViewModels;
using GarteVel.Models;
using Plugin.CurrentActivity;
using System.Collections.Generic;
using Android.Views.InputMethods;
using Java.IO;
using Android.Views;
using Android.Content;
using Android.Text;
using Android.Text.Style;
using Com.Google.Android.Flexbox;
using GarteVel.Droid;
using GarteVel;
using Android.Support.V4.Content;
using Android.Support.V4.App;
using Plugin.FirebasePushNotification;
using Android.Net;

namespace GarteVel.Droid.Activity.Contacts
{
    /// <summary>
    /// Locked to portrait. The activity is itself the start-date picker's listener through
    /// IOnDateSetListener, so OnDateSet below only ever receives start dates; end dates go to a
    /// separate EndDate listener.
    /// </summary>
    [global::Android.App.ActivityAttribute(ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    public class PartnerLedgerActivity : BaseActivity, DatePickerDialog.IOnDateSetListener
    {
        RadioButton allPostedEntires, allEntries;
        TextView txtPartnersValue, txtStartDateLabel, txtStartDate, txtEndDateLabel, txtEndDate;
        ImageView imgCheck;
        RelativeLayout rltStartDateLayout, rltEndDateLayout;
        View parnterflexEmptyView, journalsflexEmptyView;
        FlexboxLayout parnterFlexLayout, journalsFlexLayout;
        DatePickerDialog startDatePickerDialog;
        DatePickerDialog endDateDatePickerDialog;
        string startDate;
        /// <summary>
        /// Chosen once in OnCreate from the "GenerateEnum" extra. BindData uses it to pick which
        /// partner value to show, and Print sends its enum name as result_selection.
        /// </summary>
        patnerLedgerResultSelection _customerType;
        /// <summary>
        /// Both permissions are requested together under RequestGalleryId, but PermissionDialog
        /// only checks the read permission before printing.
        /// </summary>
        private readonly string[] PermissionsStorage = {
            Android.Manifest.Permission.ReadExternalStorage,
            Android.Manifest.Permission.WriteExternalStorage
        };
        /// <summary>
        /// Channel id and name are used to create the channel only on API 26 and above, while the
        /// notification builder is given channelId on every version.
        /// </summary>
        private string channelId = "channel-01";
        private string channelName = "Channel Name";
        /// <summary>
        /// Filled in OnCreate with the single id from the "GenerateId" extra, which is 0 when the
        /// extra is missing. Print sends this list as partner_ids.
        /// </summary>
        private List<int> _PatnerID = new List<int>();
        /// <summary>
        /// Holds the one partner name from the intent, which may be null if the extra is absent.
        /// SetPatnersView turns each entry into a chip.
        /// </summary>
        private List<string> _PatnerName = new List<string>();
        /// <summary>
        /// Shared state: _item carries every filter value that the click handlers and date pickers
        /// edit and that Print later turns into the request.
        /// </summary>
        public PartnerLedgerViewModel _partnerLedgerViewModel;
        /// <summary>
        /// Request code for the storage permission request; OnRequestPermissionsResult only acts on
        /// this code.
        /// </summary>
        const int RequestGalleryId = 1;
        /// <summary>
        /// Path of the PDF being downloaded. It is set before the download and turned into a
        /// content URI once the download succeeds.
        /// </summary>
        private Java.IO.File fileNotifyPath;
        LinearLayout lnrReconciled;
        DateTime endDateValue;
        /// <summary>
        /// Partner name from the "GenerateName" extra, reused in the PDF file name (with "/"
        /// stripped) and in the notification text.
        /// </summary>
        string PatnerName;

        /// <summary>
        /// async void, so any failure, including one from the awaited LoadApi, is caught and logged
        /// here instead of crashing. The views must be found and the view model created before the
        /// date dialogs are built, because the end-date listener receives both. Because LoadApi is
        /// awaited, OnCreate can return and OnResume can run before BindData has filled the
        /// widgets.
        /// </summary>
        protected async override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.Contacts_PartnerLedger);

                var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                var toolbarTitle = FindViewById<TextView>(Resource.Id.toolbar_title);

                SetUpActionBar(toolbar, toolbarTitle, Resources.GetString(Resource.String.menuPartnerLedger));
                toolbarTitle.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
                RelativeLayout rltContactList = FindViewById<RelativeLayout>(Resource.Id.rltConatctList);
                SetToolRelative(rltContactList);

                var txtTargetMoves = FindViewById<TextView>(Resource.Id.txtTargetMoves);
                allPostedEntires = FindViewById<RadioButton>(Resource.Id.allPostedEntires);
                allEntries = FindViewById<RadioButton>(Resource.Id.allEntries);
                var txtPartners = FindViewById<TextView>(Resource.Id.txtPartners);
                txtPartnersValue = FindViewById<TextView>(Resource.Id.txtPartnersValue);
                lnrReconciled = FindViewById<LinearLayout>(Resource.Id.lnrReconciled);
                var txtReconciled = FindViewById<TextView>(Resource.Id.txtReconciled);
                imgCheck = FindViewById<ImageView>(Resource.Id.imgCheck);
                // The tick icon is tinted with the top navigation colour, matching the radio
                // button tint set below.
                imgCheck.SetColorFilter(Utils.TopNavBackgroundColor);
                var txtDateSelection = FindViewById<TextView>(Resource.Id.txtDateSelection);
                parnterFlexLayout = FindViewById<FlexboxLayout>(Resource.Id.parnterFlexLayout);
                parnterflexEmptyView = FindViewById<View>(Resource.Id.parnterflexEmptyView);
                rltStartDateLayout = FindViewById<RelativeLayout>(Resource.Id.rltStartDateLayout);
                txtStartDateLabel = FindViewById<TextView>(Resource.Id.txtStartDateLabel);
                txtStartDate = FindViewById<TextView>(Resource.Id.txtStartDate);
                var imgStartDate = FindViewById<ImageView>(Resource.Id.imgStartDate);
                rltEndDateLayout = FindViewById<RelativeLayout>(Resource.Id.rltEndDateLayout);
                txtEndDateLabel = FindViewById<TextView>(Resource.Id.txtEndDateLabel);
                txtEndDate = FindViewById<TextView>(Resource.Id.txtEndDate);
                var imgEndDate = FindViewById<ImageView>(Resource.Id.imgEndDate);
                var txtJournals = FindViewById<TextView>(Resource.Id.txtJournals);
                journalsFlexLayout = FindViewById<FlexboxLayout>(Resource.Id.journalsFlexLayout);
                journalsflexEmptyView = FindViewById<View>(Resource.Id.journalsflexEmptyView);

                // wrap, flex start, stretch, divider in the middle
                parnterFlexLayout.FlexWrap = 1;
                parnterFlexLayout.AlignItems = 0;
                parnterFlexLayout.AlignContent = 4;
                parnterFlexLayout.SetShowDivider(2);

                journalsFlexLayout.FlexWrap = 1;
                journalsFlexLayout.AlignItems = 0;
                journalsFlexLayout.AlignContent = 4;
                journalsFlexLayout.SetShowDivider(2);

                allPostedEntires.ButtonTintList = Android.Content.Res.ColorStateList.ValueOf(Utils.TopNavBackgroundColor);
                allEntries.ButtonTintList = Android.Content.Res.ColorStateList.ValueOf(Utils.TopNavBackgroundColor);

                txtTargetMoves.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                allPostedEntires.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                allEntries.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtPartners.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtPartnersValue.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtReconciled.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtDateSelection.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtStartDateLabel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtStartDate.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtEndDateLabel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtEndDate.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtJournals.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

                // Created before any intent values are read, because RefId and the end-date
                // listener below both need it.
                _partnerLedgerViewModel = new PartnerLedgerViewModel();

                var IsCustomSearch = Intent.GetBooleanExtra("GeneratePartner", false);
                // Defaults to 0 when the extra is missing; the same value becomes the view model's
                // RefId and the only entry in _PatnerID.
                var id = Intent.GetIntExtra("GenerateId", 0);

                _partnerLedgerViewModel.RefId = id;
                _PatnerID.Add(id);

                PatnerName = Intent.GetStringExtra("GenerateName");
                // Mapping: 0 gives customer, 1 gives supplier and 2 gives customer_supplier. Any
                // other number falls back to customer, and so does a missing extra, since it reads
                // as 0.
                var customerType = Intent.GetIntExtra("GenerateEnum", 0);
                if (customerType == 0)
                    _customerType = patnerLedgerResultSelection.customer;
                else if (customerType == 1)
                    _customerType = patnerLedgerResultSelection.supplier;
                else if (customerType == 2)
                    _customerType = patnerLedgerResultSelection.customer_supplier;
                else
                    _customerType = patnerLedgerResultSelection.customer;
                _PatnerName.Add(PatnerName);

                // Both pickers first open on today. DatePickerDialog counts months from zero, so
                // c.Month - 1 turns March (3) into 2, and OnDateSet adds the 1 back.
                var c = DateTime.Now;
                startDatePickerDialog = new DatePickerDialog(this, Resource.Style.datepickerTheme, this, c.Year, c.Month - 1, c.Day);
                // The end picker gets its own listener object built from the end-date text views,
                // endDateValue and the view model, so the activity's OnDateSet never handles end
                // dates.
                endDateDatePickerDialog = new DatePickerDialog(this, Resource.Style.datepickerTheme, new EndDate(txtEndDate, endDateValue, txtEndDateLabel, _partnerLedgerViewModel), c.Year, c.Month - 1, c.Day);

                // Loads server data and binds it. Without a network connection nothing is bound
                // and the widgets keep their layout defaults.
                await LoadApi();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Handlers are attached on every resume and removed on every pause. Each one therefore
        /// stays subscribed exactly once; removing the detach in OnPause would make clicks fire
        /// several times after each pause and resume cycle.
        /// </summary>
        protected override void OnResume()
        {
            try
            {
                base.OnResume();
                rltStartDateLayout.Click += RltStartDateLayout_Click;
                rltEndDateLayout.Click += RltEndDateLayout_Click;
                allPostedEntires.Click += AllPostedEntires_Click;
                allEntries.Click += AllEntries_Click;
                lnrReconciled.Click += LnrReconciled_Click;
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
                rltStartDateLayout.Click -= RltStartDateLayout_Click;
                rltEndDateLayout.Click -= RltEndDateLayout_Click;
                allPostedEntires.Click -= AllPostedEntires_Click;
                allEntries.Click -= AllEntries_Click;
                lnrReconciled.Click -= LnrReconciled_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Only the title styling is inside the try block, so a failure while inflating the print
        /// menu is not caught here.
        /// </summary>
        public override bool OnCreateOptionsMenu(global::Android.Views.IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.print, menu);
            try
            {
                for (int i = 0; i < menu.Size(); i++)
                {
                    IMenuItem mi = menu.GetItem(i);

                    if (mi.ItemId == Resource.Id.itmPrint)
                    {
                        // The span covers the whole title, from 0 to its length, and scales it to
                        // 1.1 times its size. ExclusiveExclusive keeps text inserted at either
                        // edge from inheriting the larger size.
                        SpannableString s = new SpannableString(Resources.GetString(Resource.String.print));
                        var menuLength = s.Length();
                        s.SetSpan(new RelativeSizeSpan(1.1f),
                        0, menuLength, SpanTypes.ExclusiveExclusive);
                        mi.SetTitle(s);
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
        /// Order matters: the view model data loads first, then the journals, and only then
        /// BindData, so binding sees both. With no network the method returns before any of this.
        /// </summary>
        private async Task LoadApi()
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    return;
                }
                await _partnerLedgerViewModel.LoadAPIAsync();
                await LoadjournalsApi();
                BindData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Public and able to run alone, so it repeats the network check. Failures are logged and
        /// swallowed, and LoadApi still goes on to bind.
        /// </summary>
        public async Task LoadjournalsApi()
        {
            try
            {
                if (!Utils.IsNetworkAvailable)
                {
                    return;
                }
                await _partnerLedgerViewModel.Getjournals();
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
                // Each radio button is checked only when TargetMove equals its value; any other
                // TargetMove leaves both unchecked.
                allPostedEntires.Checked = _partnerLedgerViewModel._item.TargetMove == patnerLedgerTargetMoves.posted ? true : false;
                allEntries.Checked = _partnerLedgerViewModel._item.TargetMove == patnerLedgerTargetMoves.all ? true : false;
                // The query is lazy and runs again for each FirstOrDefault call. If no partner
                // matches _customerType, or the first match is null or empty, the text becomes
                // empty.
                var partnerValues = _partnerLedgerViewModel._Patners.Where(x => x.type == _customerType).Select(x => x.value);
                txtPartnersValue.Text = !string.IsNullOrEmpty(partnerValues.FirstOrDefault()) ? partnerValues.FirstOrDefault() : string.Empty;
                // imgCheck.Selected holds the reconciled state that picks the ticked or plain
                // checkbox drawable.
                imgCheck.Selected = _partnerLedgerViewModel._item.reconciled;
                imgCheck.SetImageResource(imgCheck.Selected ? Resource.Drawable.checkbox_ticked : Resource.Drawable.checkbox);
                // Whether the string field _date_from is empty decides if a date is shown; the
                // text itself comes from the DateTime date_from formatted with Utils.DateFormat.
                // The label is made Invisible rather than Gone, so it keeps its space in the
                // layout.
                txtStartDate.Text = string.IsNullOrEmpty(_partnerLedgerViewModel._item._date_from) ? string.Empty : _partnerLedgerViewModel._item.date_from.ToString(Utils.DateFormat);
                txtStartDateLabel.Visibility = !string.IsNullOrEmpty(txtStartDate.Text) ? ViewStates.Visible : ViewStates.Invisible;
                txtEndDate.Text = string.IsNullOrEmpty(_partnerLedgerViewModel._item._date_to) ? string.Empty : _partnerLedgerViewModel._item.date_to.ToString(Utils.DateFormat);
                txtEndDateLabel.Visibility = !string.IsNullOrEmpty(txtEndDate.Text) ? ViewStates.Visible : ViewStates.Invisible;
                SetPatnersView();
                SetJournalView();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Rebuilds the partner chips from scratch. RemoveAllViews runs first so repeated calls do
        /// not add duplicates. Each chip sits in its own wrap-content RelativeLayout with 5 dp
        /// padding on every side, which spaces the chips inside the flexbox. The empty placeholder
        /// shows when the list is empty or null.
        /// </summary>
        private void SetPatnersView()
        {
            try
            {
                if (_PatnerName != null)
                {
                    parnterFlexLayout.RemoveAllViews();
                    parnterflexEmptyView.Visibility = _PatnerName.Any() ? ViewStates.Gone : ViewStates.Visible;
                    for (int i = 0; i < _PatnerName.Count; i++)
                    {
                        RelativeLayout rl = new RelativeLayout(this);
                        RelativeLayout.LayoutParams rlp = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                        rl.LayoutParameters = rlp;
                        rl.SetPadding(Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5));

                        Chip chip = new Chip(this);
                        RelativeLayout.LayoutParams p = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                        chip.LayoutParameters = p;
                        chip.ChipText = _PatnerName[i];
                        chip.TextColor = (int)Color.White;
                        chip.BackgroundColor = (int)Color.Gray;
                        chip.StrokeSize = 1;
                        chip.StrokeColor = (int)Color.Gray;
                        // The tag is the chip's index in _PatnerName, not a partner id.
                        chip.Tag = i;
                        rl.AddView(chip);

                        parnterFlexLayout.AddView(rl);
                    }
                }
                else
                {
                    parnterflexEmptyView.Visibility = ViewStates.Visible;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Same chip-building pattern as SetPatnersView, fed by the view model's selected journals.
        /// Here each chip's tag is the journal id rather than a list index.
        /// </summary>
        private void SetJournalView()
        {
            try
            {
                if (_partnerLedgerViewModel._SelectedJournal != null)
                {
                    journalsFlexLayout.RemoveAllViews();
                    journalsflexEmptyView.Visibility = _partnerLedgerViewModel._SelectedJournal.Any() ? ViewStates.Gone : ViewStates.Visible;
                    for (int i = 0; i < _partnerLedgerViewModel._SelectedJournal.Count; i++)
                    {
                        RelativeLayout rl = new RelativeLayout(this);
                        RelativeLayout.LayoutParams rlp = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                        rl.LayoutParameters = rlp;
                        rl.SetPadding(Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5), Utils.DpToPixels(5));

                        Chip chip = new Chip(this);
                        RelativeLayout.LayoutParams p = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                        chip.LayoutParameters = p;
                        chip.ChipText = _partnerLedgerViewModel._SelectedJournal[i].display_name;
                        chip.TextColor = (int)Color.White;
                        chip.BackgroundColor = (int)Color.Gray;
                        chip.StrokeSize = 1;
                        chip.StrokeColor = (int)Color.Gray;
                        chip.Tag = _partnerLedgerViewModel._SelectedJournal[i].id;
                        rl.AddView(chip);

                        journalsFlexLayout.AddView(rl);
                    }
                }
                else
                {
                    journalsflexEmptyView.Visibility = ViewStates.Visible;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// The toolbar Home button is routed here as well, so both ways of leaving run the same
        /// Finish and exit animation sequence.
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


        /// <summary>
        /// Home goes back and the print item starts the permission-gated print flow. Other items,
        /// and any exception, fall through to the base implementation.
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
                    case Resource.Id.itmPrint:
                        PrintPartner();
                        return true;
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
        /// Only the RequestGalleryId request is handled. The first result, for read storage (the
        /// first entry in PermissionsStorage), decides whether Print runs; a denial shows a toast
        /// and nothing is printed.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            try
            {
                if (requestCode == RequestGalleryId)
                {
                    if (grantResults[0] == Android.Content.PM.Permission.Granted)
                    {
                        Print();
                    }
                    else
                    {
                        Utils.ToastMessage(this, Resources.GetString(Resource.String.permissionDenied));
                    }

                    return;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Runtime permissions exist from API 23 on. Below that, storage permissions are granted at
        /// install, so printing starts at once.
        /// </summary>
        private void PrintPartner()
        {
            try
            {
                if ((int)Android.OS.Build.VERSION.SdkInt < 23)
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
        /// If read storage is already granted, printing starts at once. Otherwise both storage
        /// permissions are requested, and the answer arrives asynchronously in
        /// OnRequestPermissionsResult, which calls Print on a grant.
        /// </summary>
        private void PermissionDialog()
        {
            try
            {
                const int requestId = 1;
                if (this.CheckSelfPermission(Android.Manifest.Permission.ReadExternalStorage) == Android.Content.PM.Permission.Granted)
                {
                    Print();
                }
                else
                {
                    RequestPermissions(PermissionsStorage, RequestGalleryId);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Two server steps run in order: CreateAPIAsync registers the report with the request, and
        /// only if it returns true is a file path built and Print asked to download the PDF to it.
        /// Only after a successful download is the viewer opened and the notification posted. This
        /// is async void, so errors are logged rather than passed to the menu handler.
        /// </summary>
        private async void Print()
        {
            try
            {
                Models.Request.PartnerLedgerRequest.CreatePartnerLedgerRequest request = new Models.Request.PartnerLedgerRequest.CreatePartnerLedgerRequest();
                // The enum names of TargetMove and _customerType are sent as text.
                request.target_move = _partnerLedgerViewModel._item.TargetMove.ToString();
                request.result_selection = _customerType.ToString();
                request.reconciled = _partnerLedgerViewModel._item.reconciled;
                request.partner_ids = _PatnerID;
                // Dates are sent in Utils.YearFormat, not the display format. A null string field
                // sends an empty string instead of a date.
                request.date_from = _partnerLedgerViewModel._item._date_from != null ? _partnerLedgerViewModel._item.date_from.ToString(Utils.YearFormat) : "";
                request.date_to = _partnerLedgerViewModel._item._date_to != null ? _partnerLedgerViewModel._item.date_to.ToString(Utils.YearFormat) : "";
                request.journal_ids = _partnerLedgerViewModel._item.Journal_Id_List;
                if (await _partnerLedgerViewModel.CreateAPIAsync(request))
                {
                    string root;
                    // The PDF goes under "/GarteVel/PDFFolder" in the current activity's private
                    // files directory. Only when no current activity is known does it go to
                    // external storage. CreateDirectory does nothing if the folder already exists.
                    if (CrossCurrentActivity.Current.Activity != null)
                    {
                        root = CrossCurrentActivity.Current.Activity.FilesDir.AbsolutePath + "/GarteVel/";
                    }
                    else
                    {
                        root = global::Android.OS.Environment.ExternalStorageDirectory.AbsolutePath + "/GarteVel/";
                    }
                    var PDFfolder = System.IO.Path.Combine(root, "PDFFolder");
                    Directory.CreateDirectory(PDFfolder);
                    // Slashes are removed so they cannot act as path separators; for example,
                    // partner "A/B Ltd" with print id "INV/7" gives "PartnerLedger-AB
                    // Ltd-INV7.pdf". If PatnerName is null, Replace throws and the error is logged
                    // before any download.
                    var file = System.IO.Path.Combine(PDFfolder, string.Format("PartnerLedger-{0}-{1}.pdf", PatnerName.Replace("/", string.Empty), _partnerLedgerViewModel.PrintId.ToString().Replace("/", string.Empty)));
                    fileNotifyPath = new Java.IO.File(file);
                    if (await _partnerLedgerViewModel.Print(request, file))
                    {
                        Intent intent = new Intent();
                        intent.SetAction(Intent.ActionView);
                        // The FileProvider authority is the package name plus ".provider" and must
                        // match the provider declared for the app. GrantReadUriPermission lets the
                        // external PDF viewer read the content URI.
                        Android.Net.Uri photoURI = FileProvider.GetUriForFile(this, ApplicationContext.PackageName + ".provider", fileNotifyPath);
                        intent.SetDataAndType(photoURI, "application/pdf");
                        intent.AddFlags(ActivityFlags.GrantReadUriPermission);
                        StartActivity(intent);

                        // The same view intent is wrapped here, so tapping the notification opens
                        // the PDF again.
                        var pIntent = PendingIntent.GetActivity(this, 0, intent, 0);

                        var build = new NotificationCompat.Builder(this, channelId);
                        var notification = build.SetContentTitle("Download completed")
                            .SetContentText(string.Format("PartnerLedger-{0}-{1}.pdf", PatnerName, _partnerLedgerViewModel.PrintId.ToString().Replace("/", string.Empty)))
                            .SetSmallIcon(Resource.Mipmap.Icon)
                            .SetContentIntent(pIntent)
                            .Build();

                        // AutoCancel removes the notification once it is tapped.
                        notification.Flags |= NotificationFlags.AutoCancel;

                        NotificationManager notificationManager = (NotificationManager)GetSystemService(NotificationService);

                        // Notification channels are required from API 26. Creating a channel whose
                        // id already exists does not add a second one, so this runs on every
                        // print.
                        if ((int)global::Android.OS.Build.VERSION.SdkInt >= 26)
                        {
                            NotificationChannel notificationChannel = new NotificationChannel(channelId, channelName, NotificationImportance.High);
                            notificationChannel.SetShowBadge(true);
                            notificationManager.CreateNotificationChannel(notificationChannel);
                        }
                        // A fixed notification id, so each new download notification replaces the
                        // previous one instead of stacking.
                        notificationManager.Notify(1337, notification);
                    }

                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Like the other click handlers, this writes straight into _item; nothing is sent to the
        /// server until Print builds its request from it.
        /// </summary>
        private void AllPostedEntires_Click(object sender, EventArgs e)
        {
            try
            {
                allPostedEntires.Checked = true;
                _partnerLedgerViewModel._item.TargetMove = patnerLedgerTargetMoves.posted;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        private void AllEntries_Click(object sender, EventArgs e)
        {
            try
            {
                allEntries.Checked = true;
                _partnerLedgerViewModel._item.TargetMove = patnerLedgerTargetMoves.all;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// Each tap flips the row's Selected state, and that state is stored as the reconciled flag
        /// sent by Print.
        /// </summary>
        private void LnrReconciled_Click(object sender, EventArgs e)
        {
            try
            {
                lnrReconciled.Selected = !lnrReconciled.Selected;
                _partnerLedgerViewModel._item.reconciled = lnrReconciled.Selected;
                imgCheck.SetImageResource(imgCheck.Selected ? Resource.Drawable.checkbox_ticked : Resource.Drawable.checkbox);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        /// <summary>
        /// When a start date is already shown, the picker is rebuilt so it opens on that date.
        /// Otherwise the dialog built in OnCreate, opening on today, or the one last rebuilt here
        /// is shown.
        /// </summary>
        private void RltStartDateLayout_Click(object sender, EventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(txtStartDate.Text))
                {
                    var text = txtStartDate.Text;
                    // The label text was written with Utils.DateFormat. It must stay
                    // parseable by DateTime.Parse under the current culture, otherwise the parse
                    // throws, is logged, and the picker does not open.
                    var date = DateTime.Parse(text);
                    // Month is made zero-based again for the dialog, matching the + 1 in
                    // OnDateSet.
                    startDatePickerDialog = new DatePickerDialog(this, Resource.Style.datepickerTheme, this, date.Year, date.Month - 1, date.Day);
                }

                startDatePickerDialog.Show();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Receives only start dates, because the end picker has its own listener. The month
        /// arrives zero-based, so month 0 becomes January (1). Both the DateTime and its
        /// Utils.DateFormat text are stored in _item, and BindData and Print use the text to tell
        /// whether a start date was chosen.
        /// </summary>
        public void OnDateSet(DatePicker view, int year, int month, int dayOfMonth)
        {
            try
            {
                DateTime date = new DateTime(year, month + 1, dayOfMonth);
                startDate = date.ToString(Utils.DateFormat);
                _partnerLedgerViewModel._item.date_from = date;
                _partnerLedgerViewModel._item._date_from = date.ToString(Utils.DateFormat);
                txtStartDate.Text = _partnerLedgerViewModel._item._date_from;
                txtStartDateLabel.Visibility = !string.IsNullOrEmpty(txtStartDate.Text) ? ViewStates.Visible : ViewStates.Invisible;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Same pattern as the start date: when an end date is shown, a new dialog with a new
        /// EndDate listener opens on it, and the same parse requirement on the displayed text
        /// applies. Otherwise the dialog built in OnCreate is reused.
        /// </summary>
        private void RltEndDateLayout_Click(object sender, EventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(txtEndDate.Text))
                {
                    var text = txtEndDate.Text;
                    var date = DateTime.Parse(text);
                    endDateDatePickerDialog = new DatePickerDialog(this, Resource.Style.datepickerTheme, new EndDate(txtEndDate, endDateValue, txtEndDateLabel, _partnerLedgerViewModel), date.Year, date.Month - 1, date.Day);
                }

                endDateDatePickerDialog.Show();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
