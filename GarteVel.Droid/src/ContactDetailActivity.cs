/*
 * Shows one contact's details, with a row of action lines and a two-column grid of activity
 * counts. OnCreate finds and styles the views, then creates the view model with the contact id
 * from the launching intent. Each OnResume attaches the click and refresh handlers and calls
 * ApiCall, which fills the view model with GetItem, binds it, and then starts an API reload that
 * binds again. OnPause removes the same handlers. Every screen method reads the contact through
 * Item, which always comes from the view model, so the view model must exist before any binding or
 * click runs.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.Content;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using GarteVel.Droid.Activity.Contacts;
using GarteVel.ViewModels;

namespace GarteVel.Droid
{
	/// <summary>
	/// Fixed to portrait. Setup happens in OnCreate, handler wiring and data loading happen in each
	/// OnResume, and the edit flow returns through OnActivityResult.
	/// </summary>
	[Activity(ScreenOrientation = ScreenOrientation.Portrait)]
	public class ContactDetailActivity : BaseActivity
	{
		RecyclerView recycleContactDetail;
		ImageView imgUser;
		View viewMobile, viewMail, viewWebsite, viewLocation, viewPhone;
		LinearLayout lnrMobile, lnrMail, lnrWebsite, lnrLocation, lnrPhone;
		TextView txtContactName, txtJobPosition, txtMobile, txtEmail, txtWebsite, txtAddress, txtPhone;
		SwipeRefreshLayout swipeRefreshLayoutContactDetail;
		/// <summary>
		/// Set while a pull-to-refresh load is running, so extra refresh gestures are ignored until
		/// the load or bind finishes.
		/// </summary>
		bool refreshInProgress;

		Button btnGeneratePartnerLedger;

		ContactDetailAdapter _contactDetailAdapter;
		List<ContactInformation> _listContactsInformation;
		/// <summary>
		/// Reads through to the view model on every access, so it reflects whichever load finished
		/// last.
		/// </summary>
		public Models.ContactModel Item { get { return _contactDetailViewModel.Item; } }
		/// <summary>
		/// Taken from the "ContactId" intent extra. It is 0 when the extra is absent.
		/// </summary>
		public int ContactId;
		/// <summary>
		/// Written by BindData from Item.Name each time the contact is bound.
		/// </summary>
		public string ContactName;

		ContactDetailViewModel _contactDetailViewModel;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			// Any failure during setup is logged and not rethrown, so the activity stays open with
			// only the views found before the failure.
			try
			{
				base.OnCreate(savedInstanceState);
				SetContentView(Resource.Layout.ContactDetailLayout);

				var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbarcontactdetail);
				var txtToolbarTitle = FindViewById<TextView>(Resource.Id.toolbar_title);
				SetUpActionBar(toolbar, txtToolbarTitle, Resources.GetString(Resource.String.contact_details));
				txtToolbarTitle.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);

				RelativeLayout rltopnav = FindViewById<RelativeLayout>(Resource.Id.top_nav);
				SetToolRelative(rltopnav);

				imgUser = FindViewById<ImageView>(Resource.Id.imgContactDetailWork);
				txtContactName = FindViewById<TextView>(Resource.Id.txtContactDetailContactName);
				txtJobPosition = FindViewById<TextView>(Resource.Id.txtContactDetailJobPosition);

				TextView txtMobileTitle = FindViewById<TextView>(Resource.Id.txt_mobile_title);
				TextView txtMailTitle = FindViewById<TextView>(Resource.Id.txt_mail_title);
				TextView txtWebsiteTitle = FindViewById<TextView>(Resource.Id.txt_website_title);
				TextView txtLocationTitle = FindViewById<TextView>(Resource.Id.txt_location_title);
				TextView txtPhoneTitle = FindViewById<TextView>(Resource.Id.txt_phone_title);
				TextView txtOpportunitiesTitle = FindViewById<TextView>(Resource.Id.txt_info_opportunity);

				lnrPhone = FindViewById<LinearLayout>(Resource.Id.lnr_phone);
				viewPhone = FindViewById<View>(Resource.Id.viewPhone);
				txtPhone = FindViewById<TextView>(Resource.Id.txtPhoneContactDetail);

				lnrMobile = FindViewById<LinearLayout>(Resource.Id.lnr_mobile);
				lnrMail = FindViewById<LinearLayout>(Resource.Id.lnr_mail);
				lnrWebsite = FindViewById<LinearLayout>(Resource.Id.lnr_website);
				lnrLocation = FindViewById<LinearLayout>(Resource.Id.lnr_location);

				viewMobile = FindViewById<View>(Resource.Id.viewMobile);
				viewMail = FindViewById<View>(Resource.Id.viewMail);
				viewWebsite = FindViewById<View>(Resource.Id.viewWebsite);
				viewLocation = FindViewById<View>(Resource.Id.viewLocation);

				txtMobile = FindViewById<TextView>(Resource.Id.txtMobileContactDetail);
				txtEmail = FindViewById<TextView>(Resource.Id.txtMailContactDetail);
				txtWebsite = FindViewById<TextView>(Resource.Id.txtWebsiteContactDetail);
				txtAddress = FindViewById<TextView>(Resource.Id.txtLocationContactDetail);

				ImageView imgEdit = FindViewById<ImageView>(Resource.Id.imageItemEdit);
				// The edit image is hidden, so editing is reached only through the options menu.
				imgEdit.Visibility = ViewStates.Gone;
				imgEdit.SetImageResource(Resource.Drawable.envelope_icon);

				swipeRefreshLayoutContactDetail = FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefreshContactDetail);
				swipeRefreshLayoutContactDetail.SetColorSchemeColors(Utils.colorSchemes);

				RelativeLayout rlCenter = FindViewById<RelativeLayout>(Resource.Id.rlContactDetailBtnctn);
				rlCenter.Background = GarteVel.Droid.Helper.DrawableUtils.CustomDrawable(Utils.TopNavBackgroundColor, Utils.DpToPixels(0), Utils.DpToPixels(1), (int)Color.White, true);

				recycleContactDetail = FindViewById<RecyclerView>(Resource.Id.recycleInfoItem);

				// Two columns, so the four count tiles built in BindData lay out as a 2x2 grid.
				GridLayoutManager contactLayoutManager = new GridLayoutManager(this, 2);
				contactLayoutManager.Orientation = GridLayoutManager.Vertical;

				recycleContactDetail.SetLayoutManager(contactLayoutManager);
				recycleContactDetail.SetItemAnimator(new DefaultItemAnimator());

				btnGeneratePartnerLedger = FindViewById<Button>(Resource.Id.btngeneratepartnerLedger);
				btnGeneratePartnerLedger.Background = GarteVel.Droid.Helper.DrawableUtils.CustomDrawable(Utils.TopNavBackgroundColor, 5);
				btnGeneratePartnerLedger.Text = LocalizeStrings.LocalizationResources.GeneratePartnerLedger;
				btnGeneratePartnerLedger.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);


				txtContactName.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);
				txtJobPosition.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

				txtMobileTitle.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
				txtMailTitle.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
				txtWebsiteTitle.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
				txtLocationTitle.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
				txtOpportunitiesTitle.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
				txtPhoneTitle.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);

				txtMobile.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
				txtEmail.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
				txtWebsite.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
				txtAddress.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
				txtPhone.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);

				ContactId = Intent.GetIntExtra("ContactId", 0);

				_contactDetailViewModel = new ContactDetailViewModel();
				// RefId must be set here because OnResume, which runs after OnCreate, immediately
				// loads the contact by this id.
				_contactDetailViewModel.RefId = ContactId;
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}

		protected override void OnResume()
		{
			try
			{
				base.OnResume();
				// Each += here is paired with a -= in OnPause. Without the removal, a later resume
				// would attach a second copy and each tap would fire twice. The location row gets
				// no click handler.
				swipeRefreshLayoutContactDetail.Refresh += SwipeRefreshLayoutContactDetail_Refresh;
				btnGeneratePartnerLedger.Click += BtnGeneratePartnerLedger_Click;
				lnrMobile.Click += LnrMobile_Click;
				lnrPhone.Click += LnrPhone_Click;
				lnrMail.Click += LnrMail_Click;
				lnrWebsite.Click += LnrWebsite_Click;
				// Runs on every resume, so returning from the ledger screen reloads the contact as
				// well.
				ApiCall();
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

				swipeRefreshLayoutContactDetail.Refresh -= SwipeRefreshLayoutContactDetail_Refresh;
				btnGeneratePartnerLedger.Click -= BtnGeneratePartnerLedger_Click;
				lnrMobile.Click -= LnrMobile_Click;
				lnrPhone.Click -= LnrPhone_Click;
				lnrMail.Click -= LnrMail_Click;
				lnrWebsite.Click -= LnrWebsite_Click;
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}

		void LnrPhone_Click(object sender, EventArgs e)
		{
			try
			{
				Utils.DialPhone(this, Item.Phone);
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}

		async void SwipeRefreshLayoutContactDetail_Refresh(object sender, EventArgs e)
		{
			try
			{
				// The flag is set before the first await, so a second refresh event during the
				// load sees it and does nothing.
				if (!refreshInProgress)
				{
					refreshInProgress = true;
					swipeRefreshLayoutContactDetail.Refreshing = true;

					try
					{
						// When offline, the screen is only rebound from the view model's current
						// Item, with no network call.
						if (Utils.IsNetworkAvailable)
						{
							await LoadApi();
						}
						else
						{
							BindData();
						}

						refreshInProgress = false;

						// The spinner is stopped only after the load or bind has completed.
						if (swipeRefreshLayoutContactDetail != null)
						{
							swipeRefreshLayoutContactDetail.Refreshing = false;
						}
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

		void BtnGeneratePartnerLedger_Click(object sender, EventArgs e)
		{
			try
			{
				Intent intent = new Intent(this, typeof(PartnerLedgerActivity));
				intent.AddFlags(ActivityFlags.ReorderToFront);
				intent.PutExtra("GeneratePartner", true);
				intent.PutExtra("GenerateId", Item.Id);
				intent.PutExtra("GenerateName", Item.Name);
				// The partner type is chosen from the two flags. Customer and vendor gives Both,
				// customer only gives Customer, vendor only gives Vendor, and neither also gives
				// Customer.
				intent.PutExtra("GenerateEnum", Item.IsCustomer && Item.IsVendor ? (int)Enums.GeneratePartner.Both : Item.IsCustomer ? (int)Enums.GeneratePartner.Customer : Item.IsVendor ? (int)Enums.GeneratePartner.Vendor : (int)Enums.GeneratePartner.Customer);
				StartActivity(intent);
				Utils.EnterAnim(this);
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}

		void ApiCall()
		{
			try
			{
				// GetItem fills Item so the first BindData can show data before the network call.
				_contactDetailViewModel.GetItem();
				BindData();
				// This call is not awaited, so ApiCall returns after the first bind while the
				// reload continues. Its errors are caught and logged inside LoadApi, and BindData
				// runs a second time when the reload completes.
				LoadApi();
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}

		/// <summary>
		/// Awaited by the refresh handler so the spinner stays visible until the API data is bound.
		/// </summary>
		public async Task LoadApi()
		{
			try
			{
				await _contactDetailViewModel.LoadAPIAsync();

				// Rebinds after the API load so the views and count tiles show the refreshed Item.
				BindData();
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}


		void LnrMobile_Click(object sender, EventArgs e)
		{
			try
			{
				Utils.DialPhone(this, Item.Mobile);
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}

		void LnrMail_Click(object sender, EventArgs e)
		{
			try
			{
				Utils.SendEmail(this, Item.Email);
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}

		void LnrWebsite_Click(object sender, EventArgs e)
		{
			try
			{
				// The website value is passed to Utils.OpenWebsite exactly as stored on Item.
				Utils.OpenWebsite(this, Item.Website);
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
				// The avatar is loaded from the remote URL when one is set, with default_user
				// passed as the fallback drawable. Otherwise the default drawable is set directly.
				if (!string.IsNullOrEmpty(Item.ImageUrl))
				{
					Utils.SetRemoteImage(imgUser, Item.ImageUrl, true, false, ContextCompat.GetDrawable(
						this, Resource.Drawable.default_user), 0, 0, 3, 0, Utils.TopNavBackgroundColor);
				}
				else
				{
					imgUser.SetImageResource(Resource.Drawable.default_user);
				}

				if (Item != null)
				{
					txtContactName.Text = Item.Name;
					txtJobPosition.Text = Item.JobPosition;
					ContactName = Item.Name;
					// Each contact line and its paired view are hidden when the value is null or
					// empty. For example, an empty Email collapses both lnrMail and viewMail.
					lnrMobile.Visibility = string.IsNullOrEmpty(Item.Mobile) ? ViewStates.Gone : ViewStates.Visible;
					lnrPhone.Visibility = string.IsNullOrEmpty(Item.Phone) ? ViewStates.Gone : ViewStates.Visible;
					lnrMail.Visibility = string.IsNullOrEmpty(Item.Email) ? ViewStates.Gone : ViewStates.Visible;
					lnrWebsite.Visibility = string.IsNullOrEmpty(Item.Website) ? ViewStates.Gone : ViewStates.Visible;
					lnrLocation.Visibility = string.IsNullOrEmpty(Item.Location) ? ViewStates.Gone : ViewStates.Visible;

					viewMobile.Visibility = string.IsNullOrEmpty(Item.Mobile) ? ViewStates.Gone : ViewStates.Visible;
					viewPhone.Visibility = string.IsNullOrEmpty(Item.Phone) ? ViewStates.Gone : ViewStates.Visible;
					viewMail.Visibility = string.IsNullOrEmpty(Item.Email) ? ViewStates.Gone : ViewStates.Visible;
					viewWebsite.Visibility = string.IsNullOrEmpty(Item.Website) ? ViewStates.Gone : ViewStates.Visible;
					viewLocation.Visibility = string.IsNullOrEmpty(Item.Location) ? ViewStates.Gone : ViewStates.Visible;

					txtMobile.Text = Item.Mobile;
					txtPhone.Text = Item.Phone;
					txtEmail.Text = Item.Email;
					txtWebsite.Text = Item.Website;
					txtAddress.Text = Item.Location;

					// The list and adapter are rebuilt on every bind, with four tiles in a fixed
					// order: opportunities, meetings, sales and invoices. Each count comes from
					// Item. ImageUrl here holds a drawable resource id.
					_listContactsInformation = new List<ContactInformation>()
					{
						new ContactInformation()
						{
							ImageUrl = Resource.Drawable.opportunities_menu_icon,
							Information = Resources.GetString(Resource.String.opportunities),
							InformationColor = new Color(ContextCompat.GetColor(this, Resource.Color.lead_module_ac)),
							InformationCount = Item.OpportunityCount
						},
						new ContactInformation()
						{
							ImageUrl = Resource.Drawable.meetings_menu_icon,
							Information = Resources.GetString(Resource.String.meetings),
							InformationColor = new Color(ContextCompat.GetColor(this, Resource.Color.meeting_module_ac)),
							InformationCount = Item.MeetingCount
						},
						new ContactInformation()
						{
							ImageUrl = Resource.Drawable.sales_menu_icon,
							Information = Resources.GetString(Resource.String.sales),
							InformationColor = new Color(ContextCompat.GetColor(this, Resource.Color.contact_module_ac)),
							InformationCount = Item.SaleOrderCount
						},
						new ContactInformation()
						{
							ImageUrl = Resource.Drawable.invoice_menu_icon,
							Information = Resources.GetString(Resource.String.invoices),
							InformationColor = new Color(ContextCompat.GetColor(this, Resource.Color.task_module_ac)),
							InformationCount = Item.TotalInvoiced
						}
					};

					_contactDetailAdapter = new ContactDetailAdapter(this, _listContactsInformation);
					recycleContactDetail.SetAdapter(_contactDetailAdapter);
				}
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			// The edit item is added only when contact write permission is granted. Without it,
			// the menu has no edit entry and the action_edit case below cannot be reached.
			if (Helpers.ModulePermission.Contact.CanWrite)
			{
				MenuInflater.Inflate(Resource.Menu.EditMenu, menu);
				try
				{
					// Searches the inflated items for the edit entry and enlarges its whole title
					// to 1.1 times the normal size.
					for (int i = 0; i < menu.Size(); i++)
					{
						IMenuItem menuItem = menu.GetItem(i);
						if (menuItem.ItemId == Resource.Id.action_edit)
						{
							SpannableString s = new SpannableString(Resources.GetString(Resource.String.edit));
							var length = s.Length();
							s.SetSpan(new RelativeSizeSpan(1.1f), 0, length, SpanTypes.ExclusiveExclusive);

							menuItem.SetTitle(s);
						}
					}
				}
				catch (Exception ex)
				{
					ex.LogException();
				}
			}
			return base.OnCreateOptionsMenu(menu);
		}


		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			try
			{
				switch (item.ItemId)
				{
					// The toolbar's up arrow behaves exactly like the back button, including the
					// exit animation.
					case Android.Resource.Id.Home:
						OnBackPressed();
						return true;
					case Resource.Id.action_edit:

						Intent intent = new Intent(this, typeof(CreateContactActivity));
						intent.AddFlags(ActivityFlags.ReorderToFront);
						intent.PutExtra("EditContact", true);
						// The full contact is sent as JSON along with its id. Request code 1 must
						// match the check in OnActivityResult.
						intent.PutExtra("ContactObject", Newtonsoft.Json.JsonConvert.SerializeObject(Item));
						intent.PutExtra("ContactId", Item.Id);
						StartActivityForResult(intent, 1);
						Utils.EnterAnim(this);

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

		public override void OnBackPressed()
		{
			try
			{
				// Finish is called after the base back handling, and the exit animation is applied
				// after that.
				base.OnBackPressed();
				Finish();
				Utils.ExitAnim(this);
			}
			catch (Exception ex)
			{
				ex.LogException();
			}
		}

		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			try
			{
				base.OnActivityResult(requestCode, resultCode, data);
				// When an edit finishes with OK, this screen closes instead of reloading.
				if (requestCode == 1 && resultCode == Result.Ok)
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
		/// Does nothing when offline. After a successful delete it closes the screen, and after a
		/// failed delete (false result) it stays open.
		/// </summary>
		async void DeleteContact()
		{
			try
			{
				if (!Utils.IsNetworkAvailable)
				{
					return;
				}
				bool deleted = await _contactDetailViewModel.DeleteContactAsync();
				if (deleted)
				{
					OnBackPressed();
				}
			}
			catch (Exception ex)
			{
				// On an exception, the shared loading indicator is dismissed before logging so it
				// does not stay on screen.
				LoadingIndicator.Instance.Dismiss();
				ex.LogException();

			}
		}
	}
}
