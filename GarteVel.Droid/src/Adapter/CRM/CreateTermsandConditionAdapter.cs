/*
 * Shows the terms and conditions of a quotation being created: the adapter hands each list entry
 * to a holder, which shows its name and its description rendered from HTML. The adapter never
 * removes items itself. A delete tap goes through the host activity's view model by item id and
 * then asks that activity to rebind the list. UpdateItem swaps in a new list and redraws every
 * row. Each holder keeps the last bound item so its delete button knows which id to remove.
 */
namespace GarteVel.Droid.Adapter.CRM
{
    using Android.App;
    using Android.Graphics;
    using Android.Support.V7.Widget;
    using Android.Views;
    using Android.Widget;
    using GarteVel.Models;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Editable terms and conditions list on the create quotation screen; each row has a delete
    /// button.
    /// </summary>
    public class CreateTermsandConditionAdapter : RecyclerView.Adapter
    {
        private Activity _context;
        /// <summary>
        /// Held by reference, so later changes the caller makes to this list appear only after a
        /// notify call such as the one in UpdateItem.
        /// </summary>
        private List<TermsAndConductionModel> _lstTermsConditions;

        public CreateTermsandConditionAdapter(Activity context, List<TermsAndConductionModel> lstTermsConditions)
        {
            try
            {
                _context = context;
                _lstTermsConditions = lstTermsConditions;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The constructor does not check for null, so a null list makes this property throw.
        /// </summary>
        public override int ItemCount => _lstTermsConditions.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                // The as cast gives null for any other holder type, and BindData then throws; the
                // catch only logs it and the row stays unbound. OnCreateViewHolder only creates
                // this holder type, so the cast matches.
                CreateQuotationTermsConditionsViewHolder TermsConditionsViewHolder = holder as CreateQuotationTermsConditionsViewHolder;
                TermsConditionsViewHolder.BindData(_lstTermsConditions[position]);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.create_activity_terms_condition, parent, false);
            // The activity is passed down so the holder can load fonts and reach the quotation
            // screen when a row is deleted.
            return new CreateQuotationTermsConditionsViewHolder(itemView, _context);
        }

        public void UpdateItem(List<TermsAndConductionModel> lstTermsConditions)
        {
            try
            {
                _lstTermsConditions = lstTermsConditions;
                // Rebinds every visible row rather than only the changed ones.
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }

    /// <summary>
    /// One terms row. Delete assumes the host is CreateQuotationActivity.
    /// </summary>
    public class CreateQuotationTermsConditionsViewHolder : RecyclerView.ViewHolder
    {
        private Activity _context;
        /// <summary>
        /// Set only in BindData, so a delete tap before the first bind throws on Item.id and is
        /// only logged.
        /// </summary>
        TermsAndConductionModel Item;

        public ImageView btnDeleteTermsCondition { get; set; }
        public TextView txtNameTermsConditions { get; set; }
        public TextView txtDescriptionTermsCondition { get; set; }

        public CreateQuotationTermsConditionsViewHolder(View view, Activity context) : base(view)
        {
            try
            {
                _context = context;
                btnDeleteTermsCondition = view.FindViewById<ImageView>(Resource.Id.btnDeleteTermsCondition);
                txtNameTermsConditions = view.FindViewById<TextView>(Resource.Id.txtNameTermsConditions);
                txtDescriptionTermsCondition = view.FindViewById<TextView>(Resource.Id.txtDescriptionTermsCondition);
                txtNameTermsConditions.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                txtDescriptionTermsCondition.SetTypeface(FontFactory.GetRobotoMedium(context), TypefaceStyle.Normal);
                // Removing before adding keeps exactly one click handler attached.
                btnDeleteTermsCondition.Click -= BtnDeleteTermsCondition_Click;
                btnDeleteTermsCondition.Click += BtnDeleteTermsCondition_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Removes the item by id through the view model, then asks the activity to rebind the list
        /// so the row disappears. The order matters: rebinding first would still show the deleted
        /// entry.
        /// </summary>
        private void BtnDeleteTermsCondition_Click(object sender, EventArgs e)
        {
            // With any other host activity the cast gives null, the call throws and is only
            // logged, so nothing is deleted.
            try
            {
                (_context as GarteVel.Droid.Activity.CRM.CreateQuotationActivity)._createQuotationViewModel.DeletTermsandConduction(Item.id);
                (_context as GarteVel.Droid.Activity.CRM.CreateQuotationActivity).BindTermsConditionData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void BindData(TermsAndConductionModel _item)
        {
            try
            {
                // Stored so the delete handler removes the entry this row currently shows, not one
                // bound earlier to the reused view.
                Item = _item;
                txtNameTermsConditions.Text = Item.name;
                // Html.FromHtml with flags exists only from API 24. Older devices use the single
                // argument form, which gives the same legacy parsing.
                if ((int)Android.OS.Build.VERSION.SdkInt >= 24)
                {
                    txtDescriptionTermsCondition.TextFormatted = Android.Text.Html.FromHtml(Item.description, Android.Text.FromHtmlOptions.ModeLegacy);
                }
                else
                {
                    txtDescriptionTermsCondition.TextFormatted = Android.Text.Html.FromHtml(Item.description);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
