/*
 * Hosts one selection fragment in the single frameMeeting container, chosen in OnCreate from
 * boolean intent extras, with integer id extras passed to it as the preselected value. The chosen
 * fragment is kept in f. The done check is wired in OnResume and removed in OnPause; it reads the
 * selection back from the taxes, attendee or attribute-value fragment, puts it in the result
 * intent as JSON, and leaves through OnBackPressed. Back and the toolbar Home item also leave
 * through OnBackPressed, which finishes with a bottom exit animation. Each override and the click
 * handler catch and log their own exceptions.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using Android.Widget;
using Android.Support.V7.Widget;
using GarteVel.Droid.Adapter;
using GarteVel.Models;
using GarteVel.Helpers;
using SRecyclerView = Android.Support.V7.Widget.RecyclerView;
using Android.Views;
using GarteVel.Droid.Helper;
using System.Collections.Generic;
using Square.Picasso;
using Android.Graphics;
using Android.Support.V4.Content;
using Android.Content.PM;
using Plugin.Connectivity;
using Android.Support.V4.App;
using GarteVel.Droid.Fragments.CRM;
using FragmentX = Android.Support.V4.App.Fragment;
using Android.Support.V4.View;
using Android.Text.Style;
using Android.Text;
using GarteVel.Droid.Fragments;
using GarteVel.Droid.Fragments.Meeting;
using Android.Support.V4.Widget;
using Android.Support.Design.Widget;
using Android.Provider;
using Android.Graphics.Drawables;
using GarteVel.Droid.Fragments.Contacts;
using Newtonsoft.Json;

namespace GarteVel.Droid.Activity
{
    /// <summary>
    /// Single host for many pickers; the first true flag in the if chain decides which fragment is
    /// shown, so if several flags are set, earlier branches win.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class ProductTaxActivity: BaseActivity
    {
        /// <summary>
        /// The picker fragment currently shown; ImgDone_Click reads its selection back by checking
        /// its type.
        /// </summary>
        Android.Support.V4.App.Fragment f;
        /// <summary>
        /// Not every flag picks a branch: IsContact and IsQuotation go to the sales person picker,
        /// IsProductAttribute and _isBranchShow to the product picker, and isFromQuotation to the
        /// customer picker.
        /// </summary>
        private bool IsTax,IsProduct, IsProject,IsTask,IsManager,IsCoach,IsSalesPerson,IsContact,IsQuotation,IsCompany,IsProjectLeader,IsAssignTo,IsCustomer,IsInvoice,IsDelivery,IsUserDialog,IsAttendee,_isBranchShow,isFromQuotation, IsMasterProduct,IsAttributeValue,IsProductAttribute;
        /// <summary>
        /// These lists only carry the caller's JSON into the fragment bundle in OnCreate;
        /// ImgDone_Click reads the selection from the fragment's own fields, not from these.
        /// </summary>
        List<BaseTitleModel> _lstAddCustomeTaxes,_lstAttendees;
        List<MasterDomain> _lstMasterDomain;
        List<BaseTitleModel> _lstAttributeValues;
        /// <summary>
        /// Branches that neither show nor hide this view (manager, sales person, company, customer,
        /// user, master product) leave it at the layout's default visibility.
        /// </summary>
        private ImageView imgDone;
        /// <summary>
        /// Id extras default to 0 when absent; the fragments receive 0 for "nothing preselected".
        /// </summary>
        int SalesId,CustomerId,AssignTo,DeliveryId,InvoiceId,CompanyNameId,ProductId,ProjectLeaderId,ProjectId,taskId,ManagerId,CoachId,projectId,_branchId,MasterProductId;


        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);               
                SetContentView(Resource.Layout.ProductTaxsLayout);

                var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
				var txtTitle = FindViewById<TextView>(Resource.Id.txtTitle);
				// Title starts empty and is set by the chosen branch; if no flag matches, the
				// screen stays untitled with an empty frame.
				SetUpActionBar(toolbar, txtTitle, "");
                // Set after SetUpActionBar so this back icon replaces whatever indicator that call
                // installs.
                SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_back);
                txtTitle.SetTypeface(FontFactory.GetRobotoBold(this), Android.Graphics.TypefaceStyle.Normal);
                imgDone = FindViewById<ImageView>(Resource.Id.imgDone);
                imgDone.SetImageResource(Resource.Drawable.icon_checked);
                // Extra keys are case-sensitive and not uniform: most begin with lowercase "is",
                // but the branch and quotation flags are read from "IsBranch" and
                // "IsFromQuotation", and the attribute-value flag from "isAttributesValue".
                IsTax = Intent.GetBooleanExtra("isTax", false);
                IsProduct = Intent.GetBooleanExtra("isProduct", false);
                IsProject = Intent.GetBooleanExtra("isProject", false);
                IsProductAttribute = Intent.GetBooleanExtra("isProductAttribute", false);
                IsTask = Intent.GetBooleanExtra("isTask", false);
                IsManager = Intent.GetBooleanExtra("isManager", false);
                IsCoach = Intent.GetBooleanExtra("isCoach", false);
                IsSalesPerson = Intent.GetBooleanExtra("isSalesPerson", false);
                IsContact = Intent.GetBooleanExtra("isContact", false);
                IsQuotation = Intent.GetBooleanExtra("isQuotation", false);
                IsCompany = Intent.GetBooleanExtra("isCompany", false);
                IsProjectLeader = Intent.GetBooleanExtra("isProjectLeader", false);
                IsAssignTo = Intent.GetBooleanExtra("isAssignTo", false);
                IsCustomer = Intent.GetBooleanExtra("isCustomer", false);
                IsInvoice = Intent.GetBooleanExtra("isInvoice", false);
                IsDelivery = Intent.GetBooleanExtra("isDelivery", false);
                IsUserDialog = Intent.GetBooleanExtra("isUserDialog", false);
                IsAttendee = Intent.GetBooleanExtra("isAttendee", false);
                IsMasterProduct = Intent.GetBooleanExtra("isMasterProduct", false);
                IsAttributeValue = Intent.GetBooleanExtra("isAttributesValue", false);
                _isBranchShow = Intent.GetBooleanExtra("IsBranch", false);
                isFromQuotation= Intent.GetBooleanExtra("IsFromQuotation", false);
                // Id keys have mixed casing too, e.g. "projectleaderId" and "MasterproductId"; a
                // caller that puts "masterProductId" leaves MasterProductId at 0.
                CustomerId = Intent.GetIntExtra("customerId", 0);
                DeliveryId = Intent.GetIntExtra("deliveryId", 0);
                InvoiceId = Intent.GetIntExtra("invoiceId", 0);
                CompanyNameId = Intent.GetIntExtra("companyId", 0);
                ProductId = Intent.GetIntExtra("productId", 0);
                SalesId = Intent.GetIntExtra("salesId", 0);
                AssignTo = Intent.GetIntExtra("assignTo", 0);
                ProjectLeaderId = Intent.GetIntExtra("projectleaderId", 0);
                ProjectId = Intent.GetIntExtra("projectId", 0);
                taskId = Intent.GetIntExtra("taskId", 0);
                ManagerId = Intent.GetIntExtra("managerId", 0);
                MasterProductId = Intent.GetIntExtra("MasterproductId", 0);
                CoachId = Intent.GetIntExtra("coachId", 0);
                _branchId = Intent.GetIntExtra("BranchId", 0);

                // Only the tax, attendee and attribute-value pickers show the done check, because
                // only they return a result through ImgDone_Click.
                if (IsTax)
                {
                    txtTitle.Text = Resources.GetString(Resource.String.TitleTaxes);
                    imgDone.Visibility = ViewStates.Visible;
                    // The taxes list is deserialized and reserialized into a fresh bundle, so the
                    // fragment gets a normalized copy of the caller's JSON.
                    _lstAddCustomeTaxes = Intent?.GetStringExtra("Taxes").Deserialize<List<BaseTitleModel>>();
                    Bundle bundle = new Bundle();
                    bundle.PutString("Taxes", JsonConvert.SerializeObject(_lstAddCustomeTaxes));
                    f = OrderLineTaxesDialogFragment.NewInstace(bundle);
                    // Replace swaps out anything already in frameMeeting, and Commit only
                    // schedules the transaction, so f is assigned before the fragment is attached;
                    // every branch uses this same container.
                    SupportFragmentManager.BeginTransaction().Replace(Resource.Id.frameMeeting, f).Commit();
                }
                else if (IsProduct)
                {
                    txtTitle.Text = Resources.GetString(Resource.String.TitleProduct);
                    imgDone.Visibility = ViewStates.Gone;
                    // Unlike the taxes branch this calls JsonConvert directly, so a missing
                    // "isMasterDomain" extra passes null to the deserializer, which throws and is
                    // caught below, leaving no fragment.
                    _lstMasterDomain = Newtonsoft.Json.JsonConvert.DeserializeObject<List<MasterDomain>>(Intent?.GetStringExtra("isMasterDomain"));
                    Bundle bundle = new Bundle();
                    bundle.PutString("isMasterDomain", JsonConvert.SerializeObject(_lstMasterDomain));
                    // The product picker gets the preselected id and the attribute and branch
                    // flags as direct arguments; only the master-domain list travels through the
                    // bundle.
                    f = GarteVel.Droid.Fragments.CRM.InvoiceLineProductDialogFragment.NewInstance(ProductId, IsProductAttribute, _branchId, _isBranchShow,bundle); 
                    SupportFragmentManager.BeginTransaction().Replace(Resource.Id.frameMeeting, f).Commit();
                }
                else if (IsProject)
                {
                    txtTitle.Text = Resources.GetString(Resource.String.TitleProject);
                    imgDone.Visibility = ViewStates.Gone;
                    // ProjectId is 0 when the caller put no "projectId" extra.
                    f = GarteVel.Droid.Fragments.ProjectDialogFragment.NewInstace(ProjectId);
                    SupportFragmentManager.BeginTransaction().Replace(Resource.Id.frameMeeting, f).Commit();
                }
                else if (IsTask)
                {
                    txtTitle.Text = Resources.GetString(Resource.String.TitleProjectTask);
                    // Reads "projectId" a second time into the lowercase field; the value equals
                    // ProjectId read above.
                    projectId = (Intent?.GetIntExtra("projectId", 0)).Value;
                    imgDone.Visibility = ViewStates.Gone;
                    // The task picker gets both the project id and the preselected task id.
                    f = GarteVel.Droid.Fragments.TaskDialogFragment.NewInstace(projectId,taskId);
                    SupportFragmentManager.BeginTransaction().Replace(Resource.Id.frameMeeting, f).Commit();
                }
                else if(IsManager||IsCoach)
                {
                    // Manager takes precedence over Coach for the title; the fragment itself is
                    // told only IsManager, so false means coach.
                    if(IsManager)
                    txtTitle.Text = Resources.GetString(Resource.String.Manager);
                    else if(IsCoach)
                    txtTitle.Text = Resources.GetString(Resource.String.Coach);
                    f = GarteVel.Droid.Fragments.ManagerDialogFragment.NewInstace(IsManager, ManagerId, CoachId);
                    SupportFragmentManager.BeginTransaction().Replace(Resource.Id.frameMeeting, f).Commit();
                }
                else if(IsSalesPerson|| IsProjectLeader || IsAssignTo)
                {
                    // Title precedence is sales person, then project leader, then assign to, but
                    // all three flags go to the fragment; with IsProjectLeader and IsAssignTo both
                    // true, the title reads Project_Leader and the fragment sees both as true.
                    if (IsSalesPerson)
                        txtTitle.Text = Resources.GetString(Resource.String.SalesPerson);
                    else if (IsProjectLeader)
                        txtTitle.Text = Resources.GetString(Resource.String.Project_Leader);
                    else if(IsAssignTo)
                        txtTitle.Text = Resources.GetString(Resource.String.Assign_To);
                    // All three preselected ids are passed whichever role is active, so a role
                    // whose id extra was absent arrives as 0.
                    f = CompanySalesPersonDialogFragment.NewInstace(IsSalesPerson,IsContact,IsQuotation, IsProjectLeader, IsAssignTo, SalesId, ProjectLeaderId, AssignTo);
                    SupportFragmentManager.BeginTransaction().Replace(Resource.Id.frameMeeting, f).Commit();
                }
                else if(IsCompany)
                {
                    txtTitle.Text = Resources.GetString(Resource.String.Company);
                    f = ComapanyDialogFragment.NewInstace(CompanyNameId);
                    SupportFragmentManager.BeginTransaction().Replace(Resource.Id.frameMeeting, f).Commit();
                }
                else if(IsCustomer || IsInvoice || IsDelivery)
                {
                    // Title precedence is customer, then invoice address, then delivery address;
                    // with IsInvoice and IsDelivery both true, the title is Invoice_address while
                    // the fragment gets both flags and all three ids.
                    if (IsCustomer)
                        txtTitle.Text = Resources.GetString(Resource.String.Customer);
                    else if(IsInvoice)
                        txtTitle.Text = Resources.GetString(Resource.String.Invoice_address);
                    else if (IsDelivery)
                        txtTitle.Text = Resources.GetString(Resource.String.Delivery_address);
                    f = CustomerDialogFragment.NewInstace(IsCustomer, isFromQuotation, IsInvoice, IsDelivery, CustomerId, InvoiceId, DeliveryId);
                    SupportFragmentManager.BeginTransaction().Replace(Resource.Id.frameMeeting, f).Commit();
                }
                else if(IsUserDialog)
                {
                    // Uses the same SalesPerson title and SalesId as the sales person branch, but
                    // is reached only when IsSalesPerson, IsProjectLeader and IsAssignTo are all
                    // false.
                    txtTitle.Text = Resources.GetString(Resource.String.SalesPerson);
                    f = UserDialogFragment.NewInstace(SalesId);
                    SupportFragmentManager.BeginTransaction().Replace(Resource.Id.frameMeeting, f).Commit();
                }
                else if(IsAttendee)
                {
                    txtTitle.Text = Resources.GetString(Resource.String.Attendee);
                    imgDone.Visibility = ViewStates.Visible;
                    _lstAttendees = Intent?.GetStringExtra("Attendees").Deserialize<List<BaseTitleModel>>();
                    Bundle bundle = new Bundle();
                    bundle.PutString("Attendees", JsonConvert.SerializeObject(_lstAttendees));
                    f = AttendeesDialogFragment.NewInstace(bundle);
                    SupportFragmentManager.BeginTransaction().Replace(Resource.Id.frameMeeting, f).Commit();
                }
                else if(IsMasterProduct)
                {
                    txtTitle.Text = Resources.GetString(Resource.String.ProductMaster);
                    f = GarteVel.Droid.Fragments.CRM.MasterProductDialogFragment.NewInstace(MasterProductId);
                    SupportFragmentManager.BeginTransaction().Replace(Resource.Id.frameMeeting, f).Commit();
                }
                else if(IsAttributeValue)
                {
                    txtTitle.Text = Resources.GetString(Resource.String.AttributesValue);
                    imgDone.Visibility = ViewStates.Visible;
                    // As in the product branch, JsonConvert is called directly, so a missing
                    // "AttributesValues" or "AttributesValuesIDs" extra throws into the catch
                    // below before any fragment is placed.
                    _lstAttributeValues = JsonConvert.DeserializeObject<List<BaseTitleModel>>(Intent?.GetStringExtra("AttributesValues"));
                    // Attribute value ids are kept as loosely typed nested lists and passed
                    // through unchanged as JSON.
                    var lstAttributeValueIDs= JsonConvert.DeserializeObject<List<List<Object>>>(Intent?.GetStringExtra("AttributesValuesIDs"));
                    Bundle bundle = new Bundle();
                    bundle.PutString("AttributesValues", JsonConvert.SerializeObject(_lstAttributeValues));
                    bundle.PutString("AttributesValuesIDs", JsonConvert.SerializeObject(lstAttributeValueIDs));
                    f = AttributeValueDialogFragment.NewInstace(bundle);
                    SupportFragmentManager.BeginTransaction().Replace(Resource.Id.frameMeeting, f).Commit();
                }
            }
            catch (Exception ex)
            {
                // A failure here leaves the activity open with only the steps that ran before it;
                // the title, done check and fragment may be unset.
                ex.LogException();
            }
        }

        /// <summary>
        /// Handlers attach in OnResume and detach in OnPause so resuming never adds a second Click
        /// subscription.
        /// </summary>
        protected override void OnResume()
        {
            try
            {
                base.OnResume();
                imgDone.Click += ImgDone_Click;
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
                imgDone.Click -= ImgDone_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Returns the picker's current selection to the caller with Result.Ok; for other fragment
        /// types the intent carries no extras but is still Ok.
        /// </summary>
        private void ImgDone_Click(object sender, EventArgs e)
        {
            try
            {
                Intent dataIntent = new Intent();
                // Each branch's extra key must match what the launching screen reads; note
                // attendees come back under "Attendee", not "Attendees".
                if (f is GarteVel.Droid.Fragments.CRM.OrderLineTaxesDialogFragment)
                {
                    // The fragment's public list is read at the moment of the tap, so the result
                    // holds whatever the picker has collected by then.
                    var lstAddCustomerTaxes = (f as OrderLineTaxesDialogFragment)._lstAddCustomerTaxes;
                    dataIntent.PutExtra("Taxes", JsonConvert.SerializeObject(lstAddCustomerTaxes));
                }
                else if(f== f as GarteVel.Droid.Fragments.Meeting.AttendeesDialogFragment)
                {
                    var lstAddAttendees = (f as GarteVel.Droid.Fragments.Meeting.AttendeesDialogFragment)._lstAddAttendees;
                    dataIntent.PutExtra("Attendee", JsonConvert.SerializeObject(lstAddAttendees));
                }
                else if(f==f as GarteVel.Droid.Fragments.CRM.AttributeValueDialogFragment)
                {
                    // Only the values go back; the ids list passed in under "AttributesValuesIDs"
                    // is not returned to the caller.
                    var lstAttributeValues = (f as GarteVel.Droid.Fragments.CRM.AttributeValueDialogFragment)._lstAttributesValue;
                    dataIntent.PutExtra("AttributesValues", JsonConvert.SerializeObject(lstAttributeValues));
                }
                // SetResult must come before OnBackPressed, which finishes the activity; a result
                // set afterwards would not be delivered.
                SetResult(Result.Ok,dataIntent);
                OnBackPressed();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

		public override void OnBackPressed()
		{
			try
			{
				// Finish, then the bottom exit animation that matches how this picker slides in.
				base.OnBackPressed();
				Finish();
                Utils.ExitBottomAnim(this);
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
				var id = item.ItemId;
				// Leaving through Home or hardware back calls no SetResult, so the caller gets
				// Android's default canceled result and any selection in the picker is dropped.
				if (id == Android.Resource.Id.Home)
				{
					OnBackPressed();
					return true;
				}

				return base.OnOptionsItemSelected(item);
			}
			catch (Exception ex)
			{
				// If routing fails, the base implementation still decides whether the item counts
				// as handled.
				ex.LogException();
				return base.OnOptionsItemSelected(item);
			}
		}
	}
}
