/*
 * Lists opportunity stages as tappable labels, highlighting selected stages and placing a next
 * arrow after every stage except the last. The adapter binds each stage and its position into a
 * holder and then sets the arrow's visibility. A tap on a label asks the hosting
 * LeadsOpportunityDetailActivity's view model to move the opportunity to that stage, so the
 * activity passed in must be of that type. UpdateItems replaces the stage list and redraws all
 * rows.
 */
namespace GarteVel.Droid.Adapter.CRM
{
    using System;
    using Android.App;
    using Android.Content;
    using Android.Graphics;
    using Android.Support.V4.Content;
    using Android.Support.V7.Widget;
    using Android.Views;
    using Android.Widget;
    using GarteVel.Models;
    using System.Collections.Generic;
    using Com.Balysv.Materialripple;

    public class LeadsOpportunityStageAdapter : RecyclerView.Adapter
    {
        private Activity _context;
        private List<OpportunityStageModel> _lstOpportunityStage;

        public LeadsOpportunityStageAdapter(Activity context, List<OpportunityStageModel> lstOpportunityStage)
        {
            try
            {
                _context = context;                _lstOpportunityStage = lstOpportunityStage;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override int ItemCount => _lstOpportunityStage.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                LeadsOpportunityStageHolder leadsOpportunityStageHolder = holder as LeadsOpportunityStageHolder;
                // The arrow is set in both branches below because a recycled holder keeps whatever
                // visibility the previous row left on it.
                leadsOpportunityStageHolder.BindData(_lstOpportunityStage[position], position);

                // Only the final stage drops its arrow. With three stages, positions 0 and 1 show
                // it and position 2 does not.
                if (position == _lstOpportunityStage.Count - 1)
                {
                    leadsOpportunityStageHolder.imgNext.Visibility = ViewStates.Gone;
                }
                else
                {
                    leadsOpportunityStageHolder.imgNext.Visibility = ViewStates.Visible;
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.lead_opportunity_stage_item, parent, false);
            // The adapter passes itself to each holder, which stores it alongside the activity.
            return new LeadsOpportunityStageHolder(itemView, _context, this);
        }

        /// <summary>
        /// The list is replaced by reference and every row is rebound, so selection colors and the
        /// last-row arrow are recomputed.
        /// </summary>
        public void UpdateItems(List<OpportunityStageModel> lstOpportunityStage)
        {
            try
            {
                _lstOpportunityStage = lstOpportunityStage;
                NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }

    public class LeadsOpportunityStageHolder : RecyclerView.ViewHolder
    {
        private Activity _context;
        private LeadsOpportunityStageAdapter _leadsOpportunityStageAdapter;
        public TextView txtStage { get; set; }
        public ImageView imgNext { get; set; }
        /// <summary>
        /// Item and position come from the latest BindData call and are what the tap handler sends;
        /// before any bind they are null and zero.
        /// </summary>
        OpportunityStageModel item;
        int _position;

        public LeadsOpportunityStageHolder(View view, Activity context, LeadsOpportunityStageAdapter leadsOpportunityStageAdapter) : base(view)
        {
            try
            {
                _context = context;
                _leadsOpportunityStageAdapter = leadsOpportunityStageAdapter;
                txtStage = view.FindViewById<TextView>(Resource.Id.txtStage);
                imgNext = view.FindViewById<ImageView>(Resource.Id.imgNext);
                // Unsubscribing before subscribing keeps a single click handler on the label.
                txtStage.SetTypeface(FontFactory.GetRobotoMedium(_context), TypefaceStyle.Normal); txtStage.Click -= TxtStage_Click;
                txtStage.Click += TxtStage_Click;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The stage change request is awaited before the activity updates its stage display with
        /// the tapped id and position. The display updates only when the stage change succeeded.
        /// </summary>
        private async void TxtStage_Click(object sender, EventArgs e)
        {
            try
            {
                bool is_Stage_Change = await (_context as GarteVel.Droid.Activity.CRM.LeadsOpportunityDetailActivity)._opportunityViewModel.ChangeStageAsync(item.Id);
                if (is_Stage_Change)
                {
                    (_context as GarteVel.Droid.Activity.CRM.LeadsOpportunityDetailActivity).LeadStageValue(item.Id, _position);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void BindData(OpportunityStageModel _item, int position)
        {
            try
            {
                item = _item;
                _position = position;

                // The stage id is also stored on the label's Tag.
                txtStage.Tag = item.Id;
                txtStage.Text = item.Title;
                // Selected stages take the top navigation color. Every other stage is reset to the
                // default text color, which a reused holder needs after it has shown a selected
                // stage.
                if (item.IsSelected)
                {
                    txtStage.SetTextColor(Utils.TopNavBackgroundColor);
                }
                else
                {
                    txtStage.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(_context, Resource.Color.primary_material_light)));
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
