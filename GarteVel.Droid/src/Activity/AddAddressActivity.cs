/*
 * Shows a portrait-only form for entering a new postal address or editing one passed in as JSON,
 * and hands the result back to the caller. Country and state are picked in dialog fragments shared
 * under the tag "dialog", whose AddCountryData and AddStateData events feed AddCountry and
 * AddState. Those update SelectedCountry, SelectedState and the ids preselected in the next
 * dialog, and picking a country clears the state. The state picker opens only once a country with
 * a positive Id is chosen. Tapping Save builds or updates an AddressModel, serializes it into the
 * result intent with Result.Ok, and finishes the activity.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using GarteVel.Models;
using Newtonsoft.Json;
using System;
namespace GarteVel.Droid.Activity
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class AddAddressActivity : BaseActivity
    {
        TextView txtState;
        TextView txtCountry;
        TextView txtCountryLabel;
        TextView txtStateLabel;
        RelativeLayout rltStateLayout;
        RelativeLayout rltCountryLayout;
        EditText edtStreet1;
        EditText edtStreet2;
        EditText edtCity;
        EditText edtZipcode;
        /// <summary>
        /// Read once from the intent. It chooses between updating the incoming model in place and
        /// building a new one, and is returned to the caller as "UpdateAddressModel".
        /// </summary>
        bool IsEdit;
        AddressModel addressModel;
        /// <summary>
        /// These ids are passed to the dialogs' NewInstace so each picker opens with the current
        /// choice. AddCountry and AddState set them alongside SelectedCountry and SelectedState.
        /// </summary>
        int _countryId;
        int _stateId;
        /// <summary>
        /// Both are reassigned on every picker click and are not used between clicks.
        /// </summary>
        Android.Support.V4.App.FragmentTransaction fragmentTransaction;
        Android.Support.V4.App.Fragment fragmentPrev;

        /// <summary>
        /// Both start as empty models rather than null, so AddUpdateAddress can read their Id
        /// before the user has picked anything.
        /// </summary>
        CountryModel SelectedCountry = new CountryModel();
        StateModel SelectedState = new StateModel();

        /// <summary>
        /// The whole setup sits in one try block, so an exception is only logged and the views
        /// after the failing step stay unassigned.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.activity_add_address);

                Android.Support.V7.Widget.Toolbar toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                TextView txtTitle = FindViewById<TextView>(Resource.Id.txtTitle);
                SetUpActionBar(toolbar, txtTitle, Resources.GetString(Resource.String.addLocation));


                txtTitle.SetTypeface(FontFactory.GetRobotoBold(this), TypefaceStyle.Normal);

                RelativeLayout toolHeader = FindViewById<RelativeLayout>(Resource.Id.toolHeader);
                SetToolRelative(toolHeader);

                edtStreet1 = FindViewById<EditText>(Resource.Id.edtStreet1);
                edtStreet2 = FindViewById<EditText>(Resource.Id.edtStreet2);
                edtCity = FindViewById<EditText>(Resource.Id.edtCity);
                edtZipcode = FindViewById<EditText>(Resource.Id.edtZipcode);
                rltCountryLayout = FindViewById<RelativeLayout>(Resource.Id.rltCountryLayout);
                rltStateLayout = FindViewById<RelativeLayout>(Resource.Id.rltStateLayout);
                txtState = FindViewById<TextView>(Resource.Id.txtState);
                txtCountry = FindViewById<TextView>(Resource.Id.txtCountry);

                edtStreet1.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                edtStreet2.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                edtCity.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                edtZipcode.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtState.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);
                txtCountry.SetTypeface(FontFactory.GetRobotoMedium(this), TypefaceStyle.Normal);

                txtStateLabel = FindViewById<TextView>(Resource.Id.txtStateLabel);
                txtStateLabel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);
                txtCountryLabel = FindViewById<TextView>(Resource.Id.txtCountryLabel);
                txtCountryLabel.SetTypeface(FontFactory.GetRobotoRegular(this), TypefaceStyle.Normal);


                // Without the extra this defaults to false, so a plain launch opens the screen in
                // add mode.
                IsEdit = Intent.GetBooleanExtra("IsEdit", false);
                if (IsEdit)
                {
                    // Reads the same "AddressModel" key that AddUpdateAddress writes into its
                    // result intent.
                    addressModel = Intent.GetStringExtra("AddressModel").Deserialize<AddressModel>();
                    // Shows the edit title only when GetLocation finds at least one filled street,
                    // city, state or country field; an all-blank model keeps the add title.
                    txtTitle.Text = !GetLocation(addressModel).IsEmpty() ? Resources.GetString(Resource.String.editLocation) : Resources.GetString(Resource.String.addLocation);
                    if (addressModel != null)
                    {
                        edtStreet1.Text = addressModel.Street;
                        edtStreet2.Text = addressModel.Street2;
                        edtCity.Text = addressModel.City;
                        edtZipcode.Text = addressModel.Zipcode;
                        txtState.Text = addressModel.State;
                        // Invisible rather than Gone keeps the label's space in the layout, so the
                        // form does not shift when the label appears later.
                        txtStateLabel.Visibility = !string.IsNullOrEmpty(txtState.Text) ? ViewStates.Visible : ViewStates.Invisible;
                        txtCountry.Text = addressModel.Country;
                        txtCountryLabel.Visibility = !string.IsNullOrEmpty(txtCountry.Text) ? ViewStates.Visible : ViewStates.Invisible;

                        // Seeding the ids keeps the original country and state ids on save when
                        // the user does not re-pick. It also enables the state picker for a
                        // country that is already stored.
                        SelectedState.Id = addressModel.StateId;
                        SelectedCountry.Id = addressModel.CountryId;

                        _countryId = addressModel.CountryId;
                        _stateId = addressModel.StateId;
                    }
                }


            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
        protected override void OnResume()
        {
            try
            {
                base.OnResume();
                // Handlers are attached here and detached in OnPause, so each resume leaves
                // exactly one subscription per layout.
                rltStateLayout.Click += RltStateLayout_Click;
                rltCountryLayout.Click += RltCountryLayout_Click;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
        protected override void OnPause()
        {
            try
            {
                base.OnPause();
                rltStateLayout.Click -= RltStateLayout_Click;
                rltCountryLayout.Click -= RltCountryLayout_Click;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
        /// <summary>
        /// Inflates the done menu, then replaces the Save item's title with a copy scaled to 1.1
        /// times the normal text size.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.done_menu, menu);
            try
            {
                for (int i = 0; i < menu.Size(); i++)
                {
                    IMenuItem menuItem = menu.GetItem(i);
                    if (menuItem.ItemId == Resource.Id.toolDone)
                    {
                        SpannableString s = new SpannableString(Resources.GetString(Resource.String.save));
                        int spanLength = s.Length();
                        // The span covers the whole string, from 0 to its length. With
                        // ExclusiveExclusive, text inserted at either edge would not be enlarged.
                        s.SetSpan(new RelativeSizeSpan(1.1f), 0, spanLength, SpanTypes.ExclusiveExclusive);

                        menuItem.SetTitle(s);
                    }
                }
            }
            catch (Exception e)
            {
                e.LogException();
            }
            return base.OnCreateOptionsMenu(menu);
        }
        /// <summary>
        /// Used for the toolbar home button and after saving. The activity finishes and then runs
        /// the shared exit animation.
        /// </summary>
        public override void OnBackPressed()
        {
            try
            {
                Finish();
                Utils.ExitAnim(this);
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
        /// <summary>
        /// Save and home are consumed here. Other items, or any exception, fall through to the base
        /// handling.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            try
            {
                switch (item.ItemId)
                {
                    case Android.Resource.Id.Home:
                        {
                            OnBackPressed();
                            return true;
                        }
                    case Resource.Id.toolDone:
                        {
                            AddUpdateAddress();
                            return true;
                        }
                    default:
                        {
                            return base.OnOptionsItemSelected(item);
                        }
                }
            }
            catch (Exception e)
            {
                e.LogException();
                return base.OnOptionsItemSelected(item);
            }
        }
        /// <summary>
        /// In edit mode the deserialized model is changed in place, so any of its properties that
        /// this screen does not show go back to the caller unchanged. In add mode a new model is
        /// built from the form alone.
        /// </summary>
        void AddUpdateAddress()
        {
            try
            {
                if (IsEdit)
                {
                    addressModel.Street = edtStreet1.Text;
                    addressModel.Street2 = edtStreet2.Text;
                    addressModel.City = edtCity.Text;
                    addressModel.Zipcode = edtZipcode.Text;
                    addressModel.State = txtState.Text;
                    addressModel.Country = txtCountry.Text;
                    // Selected values start non-null and are only replaced with picker results, so
                    // these checks pass unless a picker delivers null.
                    if (SelectedState != null)
                    {
                        addressModel.StateId = SelectedState.Id;
                    }
                    if (SelectedCountry != null)
                    {
                        addressModel.CountryId = SelectedCountry.Id;
                    }
                }
                else
                {
                    addressModel = new AddressModel
                    {
                        Street = edtStreet1.Text,
                        Street2 = edtStreet2.Text,
                        City = edtCity.Text,
                        Zipcode = edtZipcode.Text,
                        State = txtState.Text,
                        Country = txtCountry.Text,
                        StateId = SelectedState.Id,
                        CountryId = SelectedCountry.Id
                    };
                }

                // SetResult has to run before OnBackPressed calls Finish, or the caller would not
                // receive this intent.
                Intent returnIntent = new Intent();
                returnIntent.PutExtra("AddressModel", JsonConvert.SerializeObject(addressModel));
                returnIntent.PutExtra("UpdateAddressModel", IsEdit);
                SetResult(Result.Ok, returnIntent);

                OnBackPressed();
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
        /// <summary>
        /// Any open "dialog" fragment is removed in the same transaction that shows the new one, so
        /// only one picker is open at a time. AddToBackStack lets the back key dismiss the dialog
        /// instead of the activity.
        /// </summary>
        void RltCountryLayout_Click(object sender, EventArgs e)
        {
            try
            {
                fragmentTransaction = SupportFragmentManager.BeginTransaction();
                fragmentPrev = SupportFragmentManager.FindFragmentByTag("dialog");
                if (fragmentPrev != null)
                {
                    fragmentTransaction.Remove(fragmentPrev);
                }
                fragmentTransaction.AddToBackStack(null);
                var countryDialogFragment = Fragments.CountryDialogFragment.NewInstace(_countryId);
                countryDialogFragment.Show(fragmentTransaction, "dialog");
                // Each click creates a new fragment instance, so this subscription belongs to that
                // dialog only.
                countryDialogFragment.AddCountryData += AddCountry;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        void RltStateLayout_Click(object sender, EventArgs e)
        {
            try
            {
                // An empty SelectedCountry, or one whose Id is zero or less, counts as no country.
                // In that case the user gets a toast instead of the state picker.
                if (SelectedCountry != null && SelectedCountry.Id > 0)
                {
                    fragmentTransaction = SupportFragmentManager.BeginTransaction();
                    fragmentPrev = SupportFragmentManager.FindFragmentByTag("dialog");
                    if (fragmentPrev != null)
                    {
                        fragmentTransaction.Remove(fragmentPrev);
                    }
                    fragmentTransaction.AddToBackStack(null);
                    Bundle bundle = new Bundle();
                    // The chosen country id travels in the bundle under "CountryId" so the state
                    // dialog can receive the country to list states for. The current _stateId is
                    // passed separately as the preselection.
                    bundle.PutInt("CountryId", SelectedCountry.Id);

                    var stateDialogFragment = Fragments.StateDialogFragment.NewInstace(bundle, _stateId);
                    stateDialogFragment.Show(fragmentTransaction, "dialog");
                    stateDialogFragment.AddStateData += AddState;
                }
                else
                {
                    Utils.ToastMessage(this, Resources.GetString(Resource.String.toast_country_first));
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Switching country, for example from one with a stored state to another, clears the state
        /// text. SelectedState is replaced with an empty model, so a state from the old country is
        /// not saved with the new one.
        /// </summary>
        void AddCountry(CountryModel obj)
        {
            try
            {
                _countryId = obj.Id;
                txtCountry.Text = obj.Title;
                // Made visible unconditionally because a picked country always fills the field.
                txtCountryLabel.Visibility = ViewStates.Visible;
                SelectedCountry = obj;
                //for edit purpose
                txtState.Text = string.Empty;
                SelectedState = new StateModel();
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
        /// <summary>
        /// Records the picked state for the form, for the next picker preselection and for
        /// AddUpdateAddress.
        /// </summary>
        void AddState(StateModel obj)
        {
            try
            {
                _stateId = obj.Id;
                txtState.Text = obj.Title;
                txtStateLabel.Visibility = ViewStates.Visible;
                SelectedState = obj;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
        /// <summary>
        /// Joins the filled fields with ", ". For example, Street "1 Main", City "Springfield" and
        /// Country "Ruritania" give "1 Main, Springfield, Ruritania". If Country is empty, the
        /// trailing ", " after the last filled field stays. It is only used to choose the screen
        /// title.
        /// </summary>
        string GetLocation(AddressModel address)
        {
            string location = string.Empty;
            if (!string.IsNullOrEmpty(address.Street))
            {
                location += address.Street + ", ";
            }
            if (!string.IsNullOrEmpty(address.Street2))
            {
                location += address.Street2 + ", ";
            }
            if (!string.IsNullOrEmpty(address.City))
            {
                location += address.City + ", ";
            }
            if (!string.IsNullOrEmpty(address.State))
            {
                location += address.State + ", ";
            }
            if (!string.IsNullOrEmpty(address.Country))
            {
                location += address.Country;
            }
            return location;
        }
    }
}
